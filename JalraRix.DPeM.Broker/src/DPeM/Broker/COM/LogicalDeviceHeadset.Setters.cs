/*
 * Exposes headset state and settings by passing each call straight to the wrapped COM object:
 * properties read from it on every access and setters write one value to it. Nothing is cached,
 * validated or range-checked here, so the COM object alone decides how bad input is handled.
 */
namespace JalraRix.DPeM.Broker.COM
{
    internal partial class LogicalDeviceHeadset : ILogicalDeviceHeadset
    {
        /// <summary>
        /// This is read anew on each access, so two reads can differ if the device changes in
        /// between.
        /// </summary>
        public int WearDetectionQuickPause => _comObject.wearDetectionQuickPause;

        public bool IsWearDetectionAnswerCallsEnabled => _comObject.isWearDetectionAnswerCallsEnabled;

        public string SerialNumber => _comObject.serialNumber;

        public bool IsBoomMicSupported => _comObject.isBoomMicSupported;

        public bool BoomMic => _comObject.boomMic;

        public bool IsConnected => _comObject.isConnected;

        /// <summary>
        /// This does not consult IsBoomMicSupported first, so callers that care should check
        /// support before calling.
        /// </summary>
        public void SetBoomMic(bool value)
        {
            _comObject.boomMic = value;
        }

        public void SetMicNoiseCancellation(bool value)
        {
            _comObject.micNoiseCancellation = value;
        }

        public void SetSidetone(bool value)
        {
            _comObject.sidetone = value;
        }

        public void SetBusyLight(bool value)
        {
            _comObject.busyLight = value;
        }

        public void SetVoiceGuidance(bool value)
        {
            _comObject.voiceGuidance = value;
        }

        public void SetSelectedPreset(int value)
        {
            _comObject.selectedPreset = value;
        }

        public void SetSidetoneLevel(int value)
        {
            _comObject.sidetoneLevel = value;
        }

        /// <summary>
        /// The band index is passed through unchecked; an invalid index behaves however the COM
        /// object decides.
        /// </summary>
        public int GetBandsGain(int index)
        {
            return _comObject.getBandsGain(index);
        }

        public void SetBandsGain(int index, int value)
        {
            _comObject.setBandsGain(index, value);
        }

        /// <summary>
        /// The mode is a plain integer with no range enforced here.
        /// </summary>
        public void SetAncMode(int value)
        {
            _comObject.ancMode = value;
        }

        public void SetAncGain(int value)
        {
            _comObject.ancGain = value;
        }

        public void SetIsWearDetectionEnabled(bool value)
        {
            _comObject.isWearDetectionEnabled = value;
        }

        public void SetIsWearDetectionPauseMusicEnabled(bool value)
        {
            _comObject.isWearDetectionPauseMusicEnabled = value;
        }

        public void SetIsWearDetectionMuteMicEnabled(bool value)
        {
            _comObject.isWearDetectionMuteMicEnabled = value;
        }
    }


}
