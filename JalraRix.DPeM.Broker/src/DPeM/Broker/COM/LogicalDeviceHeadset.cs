/*
 * Exposes a headset's state and feature-support flags by reading them from a late-bound COM object
 * each time a property is accessed, with nothing cached in between.
 */
using PelneVio.Common.Enums;

namespace JalraRix.DPeM.Broker.COM;

internal partial class LogicalDeviceHeadset : ILogicalDeviceHeadset
{
    /// <summary>
    /// Bound at run time, so each member name below is resolved only when its property is read, and
    /// a name the object lacks fails at that point rather than at compile time.
    /// </summary>
    private readonly dynamic _comObject;

    public LogicalDeviceHeadset(dynamic comObject)
    {
        _comObject = comObject;
    }

    public int DeviceHandleId => _comObject.deviceHandleId;
    public bool IsReady => _comObject.isReady;
    public bool IsDirty => _comObject.isDirty;
    public bool IsMicNoiseCancellationSupported => _comObject.isMicNoiseCancellationSupported;
    public bool IsSidetoneSupported => _comObject.isSidetoneSupported;
    public bool IsBusyLightSupported => _comObject.isBusyLightSupported;
    public bool IsVoiceGuidanceSupported => _comObject.isVoiceGuidanceSupported;
    public bool IsPresetsSupported => _comObject.isPresetsSupported;
    public bool IsEqualizerSupported => _comObject.isEqualizerSupported;
    /// <summary>
    /// The cast does not check that the raw value names a defined member of the enum, so an unknown
    /// value passes through as is.
    /// </summary>
    public HeadsetConnectionType ConnectionType => (HeadsetConnectionType)_comObject.connectionType;
    public bool IsANCSupported => _comObject.isANCSupported;
    public bool IsWearDetectionSupported => _comObject.isWearDetectionSupported;
    public bool IsWearDetectionSensitivitySupported => _comObject.isWearDetectionSensitivitySupported;
    public bool IsWearDetectionPauseMusicSupported => _comObject.isWearDetectionPauseMusicSupported;
    public bool IsWearDetectionMuteMicSupported => _comObject.isWearDetectionMuteMicSupported;
    public bool IsWearDetectionQuickPauseSupported => _comObject.isWearDetectionQuickPauseSupported;
}
