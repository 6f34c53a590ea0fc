/*
 * Exposes headset settings and capability flags as read-only properties that forward to the
 * matching lower-camel-case member of _comObject on every read, so nothing is cached here and each
 * read reflects the wrapped object's current state.
 */
using System.Runtime.CompilerServices;
using Microsoft.CSharp.RuntimeBinder;

namespace JalraRix.DPeM.Broker.COM
{
    internal partial class LogicalDeviceHeadset : ILogicalDeviceHeadset
    {
        public bool IsWearDetectionAnswerCallsSupported => _comObject.isWearDetectionAnswerCallsSupported;

        public bool IsMicNCIncomingSupported => _comObject.isMicNCIncomingSupported;

        public bool MicNoiseCancellation => _comObject.micNoiseCancellation;

        public bool MicNCIncoming => _comObject.micNCIncoming;

        public bool Sidetone => _comObject.sidetone;

        public bool BusyLight => _comObject.busyLight;

        public bool VoiceGuidance => _comObject.voiceGuidance;

        /// <summary>
        /// The raw int from _comObject is passed through without any range check or mapping to
        /// named presets.
        /// </summary>
        public int SelectedPreset => _comObject.selectedPreset;

        public int SidetoneLevel => _comObject.sidetoneLevel;

        public bool MuteStatus => _comObject.muteStatus;

        /// <summary>
        /// The mode arrives as a bare int, and no translation to named modes happens here.
        /// </summary>
        public int AncMode => _comObject.ancMode;

        public int AncGain => _comObject.ancGain;

        public bool IsWearDetectionEnabled => _comObject.isWearDetectionEnabled;

        public bool IsWearDetectionPauseMusicEnabled => _comObject.isWearDetectionPauseMusicEnabled;

        public bool IsWearDetectionMuteMicEnabled => _comObject.isWearDetectionMuteMicEnabled;

        public int WearDetectionSensitivity => _comObject.wearDetectionSensitivity;
    }
}
