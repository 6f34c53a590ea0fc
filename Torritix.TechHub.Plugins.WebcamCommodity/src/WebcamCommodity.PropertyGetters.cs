/*
 * Serves webcam property reads and two writes as commodity operations. Each method's
 * CommoditySupport attribute names the IWebcamCommodity property it serves and whether it is a Get
 * or a Set. Most getters find the device for the given ItemId through DeviceAt and return one of
 * its values in an already completed task. The Zoom, snooze, proximity, walk-away-lock,
 * external-webcam and sensor-covered getters read the shared _client settings manager instead,
 * ignore the item, and fall back to false or 0 when _client is null. The selected-resolution
 * getter is the only one that builds a value, serializing the device's current resolution pair to
 * UTF-8 JSON bytes, and no method here checks its cancellation token.
 */
using Torritix.TechHub.Commodity.Peripheral;
using Torritix.TechHub.Common.Attributes;
using Torritix.TechHub.Common.PluginInterfaces.Commodity;
using Torritix.TechHub.Common.Utilities.BaseClasses;
using Torritix.TechHub.Sdk.Common.Identifiers;
using JalraRix.DPeM.Broker;
using System.Text.Json;
namespace Torritix.TechHub.Plugins
{
    /// <summary>
    /// Commodity peripheral plugin for Webcam commodities.
    /// </summary>
    public partial class WebcamCommodity : BaseCommoditySupportPlugin
    {
        /// <summary>
        /// Reads the saturation ceiling from the device that DeviceAt finds for this item. As with
        /// every getter here, the value is wrapped by Task.FromResult, so awaiting it finishes at
        /// once and the token is never looked at.
        /// </summary>
        [CommoditySupport(typeof(IWebcamCommodity), CommodityOperation.Get,  nameof(IWebcamCommodity.SaturationMax), AllowConcurrentCalls = true)]
        public Task<int> GetSaturationMaxAsync(ItemId item, CancellationToken e) => Task.FromResult(DeviceAt(item).SaturationMax);

        /// <summary>
        /// The stepping delta is a separate property from the bound above. A client that needs both
        /// the bound and the step makes two calls, and each one resolves the device again through
        /// DeviceAt.
        /// </summary>
        [CommoditySupport(typeof(IWebcamCommodity), CommodityOperation.Get,  nameof(IWebcamCommodity.SaturationSteppingDelta), AllowConcurrentCalls = true)]
        public Task<int> GetSaturationSteppingDeltaAsync(ItemId item, CancellationToken e) => Task.FromResult(DeviceAt(item).SaturationSteppingDelta);

        /// <summary>
        /// Tilt bounds come straight from the device object. Nothing here clamps or cross-checks
        /// them, so whatever the device reports is passed through unchanged.
        /// </summary>
        [CommoditySupport(typeof(IWebcamCommodity), CommodityOperation.Get,  nameof(IWebcamCommodity.TiltMin), AllowConcurrentCalls = true)]
        public Task<int> GetTiltMinAsync(ItemId item, CancellationToken e) => Task.FromResult(DeviceAt(item).TiltMin);

        [CommoditySupport(typeof(IWebcamCommodity), CommodityOperation.Get,  nameof(IWebcamCommodity.TiltMax), AllowConcurrentCalls = true)]
        public Task<int> GetTiltMaxAsync(ItemId item, CancellationToken e) => Task.FromResult(DeviceAt(item).TiltMax);

        [CommoditySupport(typeof(IWebcamCommodity), CommodityOperation.Get,  nameof(IWebcamCommodity.TiltSteppingDelta), AllowConcurrentCalls = true)]
        public Task<int> GetTiltSteppingDeltaAsync(ItemId item, CancellationToken e) => Task.FromResult(DeviceAt(item).TiltSteppingDelta);

        /// <summary>
        /// The pan getters follow the same pattern as tilt. Each call resolves the device
        /// separately, so reading the minimum and the maximum in two requests does not give one
        /// combined snapshot.
        /// </summary>
        [CommoditySupport(typeof(IWebcamCommodity), CommodityOperation.Get,  nameof(IWebcamCommodity.PanMin), AllowConcurrentCalls = true)]
        public Task<int> GetPanMinAsync(ItemId item, CancellationToken e) => Task.FromResult(DeviceAt(item).PanMin);

        [CommoditySupport(typeof(IWebcamCommodity), CommodityOperation.Get,  nameof(IWebcamCommodity.PanMax), AllowConcurrentCalls = true)]
        public Task<int> GetPanMaxAsync(ItemId item, CancellationToken e) => Task.FromResult(DeviceAt(item).PanMax);

        [CommoditySupport(typeof(IWebcamCommodity), CommodityOperation.Get,  nameof(IWebcamCommodity.PanSteppingDelta), AllowConcurrentCalls = true)]
        public Task<int> GetPanSteppingDeltaAsync(ItemId item, CancellationToken e) => Task.FromResult(DeviceAt(item).PanSteppingDelta);

        /// <summary>
        /// The serial number is nullable. A null from the device is returned as a null result
        /// rather than raising an error.
        /// </summary>
        [CommoditySupport(typeof(IWebcamCommodity), CommodityOperation.Get,  nameof(IWebcamCommodity.SerialNumber), AllowConcurrentCalls = true)]
        public Task<string?> GetSerialNumberAsync(ItemId item, CancellationToken e) => Task.FromResult(DeviceAt(item).SerialNumber);

        /// <summary>
        /// This is paired with SetIsMicEnumerationOnAsync below, which writes through the same
        /// DeviceAt lookup for the item.
        /// </summary>
        [CommoditySupport(typeof(IWebcamCommodity), CommodityOperation.Get,  nameof(IWebcamCommodity.IsMicEnumerationOn), AllowConcurrentCalls = true)]
        public Task<bool> GetIsMicEnumerationOnAsync(ItemId item, CancellationToken e) => Task.FromResult(DeviceAt(item).IsMicEnumerationOn);

        /// <summary>
        /// Unlike the device getters, this reads the client-wide settings manager and ignores the
        /// item, so every item reports the same value. Comparing with true turns a null _client
        /// into false instead of a NullReferenceException.
        /// </summary>
        [CommoditySupport(typeof(IWebcamCommodity), CommodityOperation.Get,  nameof(IWebcamCommodity.IsZoomMeetingActive), AllowConcurrentCalls = true)]
        public Task<bool> GetIsZoomMeetingActiveAsync(ItemId item, CancellationToken e) => Task.FromResult(_client?.SettingsManager.IsZoomMeetingActive == true);

        [CommoditySupport(typeof(IWebcamCommodity), CommodityOperation.Get,  nameof(IWebcamCommodity.IsZoomScreenShareActive), AllowConcurrentCalls = true)]
        public Task<bool> GetIsZoomScreenShareActiveAsync(ItemId item, CancellationToken e) => Task.FromResult(_client?.SettingsManager.IsZoomScreenShareActive == true);

        /// <summary>
        /// Without a client the meeting type falls back to 0 through the null-coalescing operator.
        /// Callers therefore cannot tell a missing client from a reported type of 0.
        /// </summary>
        [CommoditySupport(typeof(IWebcamCommodity), CommodityOperation.Get,  nameof(IWebcamCommodity.ZoomMeetingType), AllowConcurrentCalls = true)]
        public Task<int> GetZoomMeetingTypeAsync(ItemId item, CancellationToken e) => Task.FromResult(_client?.SettingsManager.ZoomMeetingType ?? 0);

        /// <summary>
        /// Priority is read directly from the device, but SetPriorityAsync below writes it through
        /// SetWebcamPresetProperties rather than through a device setter.
        /// </summary>
        [CommoditySupport(typeof(IWebcamCommodity), CommodityOperation.Get,  nameof(IWebcamCommodity.Priority), AllowConcurrentCalls = true)]
        public Task<int> GetPriorityAsync(ItemId item, CancellationToken e) => Task.FromResult(DeviceAt(item).Priority);

        /// <summary>
        /// The focus flag and the focus value are separate properties. GetFocusAsync does not
        /// consult this flag, so the value is returned whether or not focus is on.
        /// </summary>
        [CommoditySupport(typeof(IWebcamCommodity), CommodityOperation.Get, nameof(IWebcamCommodity.IsFocusOn), AllowConcurrentCalls = true)]
        public Task<bool> GetIsFocusOnAsync(ItemId item, CancellationToken e) => Task.FromResult(DeviceAt(item).IsFocusOn);

        [CommoditySupport(typeof(IWebcamCommodity), CommodityOperation.Get, nameof(IWebcamCommodity.Focus), AllowConcurrentCalls = true)]
        public Task<int> GetFocusAsync(ItemId item, CancellationToken e) => Task.FromResult(DeviceAt(item).Focus);

        [CommoditySupport(typeof(IWebcamCommodity), CommodityOperation.Get, nameof(IWebcamCommodity.Pan), AllowConcurrentCalls = true)]
        public Task<int> GetPanAsync(ItemId item, CancellationToken e) => Task.FromResult(DeviceAt(item).Pan);

        [CommoditySupport(typeof(IWebcamCommodity), CommodityOperation.Get, nameof(IWebcamCommodity.Tilt), AllowConcurrentCalls = true)]
        public Task<int> GetTiltAsync(ItemId item, CancellationToken e) => Task.FromResult(DeviceAt(item).Tilt);

        [CommoditySupport(typeof(IWebcamCommodity), CommodityOperation.Get, nameof(IWebcamCommodity.Zoom), AllowConcurrentCalls = true)]
        public Task<int> GetZoomAsync(ItemId item, CancellationToken e) => Task.FromResult(DeviceAt(item).Zoom);

        [CommoditySupport(typeof(IWebcamCommodity), CommodityOperation.Get, nameof(IWebcamCommodity.Brightness), AllowConcurrentCalls = true)]
        public Task<int> GetBrightnessAsync(ItemId item, CancellationToken e) => Task.FromResult(DeviceAt(item).Brightness);

        [CommoditySupport(typeof(IWebcamCommodity), CommodityOperation.Get, nameof(IWebcamCommodity.Contrast), AllowConcurrentCalls = true)]
        public Task<int> GetContrastAsync(ItemId item, CancellationToken e) => Task.FromResult(DeviceAt(item).Contrast);

        [CommoditySupport(typeof(IWebcamCommodity), CommodityOperation.Get, nameof(IWebcamCommodity.AntiFlicker), AllowConcurrentCalls = true)]
        public Task<int> GetAntiFlickerAsync(ItemId item, CancellationToken e) => Task.FromResult(DeviceAt(item).AntiFlicker);

        [CommoditySupport(typeof(IWebcamCommodity), CommodityOperation.Get, nameof(IWebcamCommodity.Saturation), AllowConcurrentCalls = true)]
        public Task<int> GetSaturationAsync(ItemId item, CancellationToken e) => Task.FromResult(DeviceAt(item).Saturation);

        [CommoditySupport(typeof(IWebcamCommodity), CommodityOperation.Get, nameof(IWebcamCommodity.Sharpness), AllowConcurrentCalls = true)]
        public Task<int> GetSharpnessAsync(ItemId item, CancellationToken e) => Task.FromResult(DeviceAt(item).Sharpness);

        /// <summary>
        /// The auto white balance flag and its value come from two device properties, and neither
        /// getter consults the other.
        /// </summary>
        [CommoditySupport(typeof(IWebcamCommodity), CommodityOperation.Get, nameof(IWebcamCommodity.IsAutoWhiteBalanceOn), AllowConcurrentCalls = true)]
        public Task<bool> GetIsAutoWhiteBalanceOnAsync(ItemId item, CancellationToken e) => Task.FromResult(DeviceAt(item).IsAutoWhiteBalanceOn);

        [CommoditySupport(typeof(IWebcamCommodity), CommodityOperation.Get, nameof(IWebcamCommodity.AutoWhiteBalance), AllowConcurrentCalls = true)]
        public Task<int> GetAutoWhiteBalanceAsync(ItemId item, CancellationToken e) => Task.FromResult(DeviceAt(item).AutoWhiteBalance);

        /// <summary>
        /// The auto-framing getters for the flag, sensitivity, frame size and transition each read
        /// one device property on their own.
        /// </summary>
        [CommoditySupport(typeof(IWebcamCommodity), CommodityOperation.Get, nameof(IWebcamCommodity.IsAutoFramingOn), AllowConcurrentCalls = true)]
        public Task<bool> GetIsAutoFramingOnAsync(ItemId item, CancellationToken e) => Task.FromResult(DeviceAt(item).IsAutoFramingOn);

        [CommoditySupport(typeof(IWebcamCommodity), CommodityOperation.Get, nameof(IWebcamCommodity.AutoFramingSensitivity), AllowConcurrentCalls = true)]
        public Task<int> GetAutoFramingSensitivityAsync(ItemId item, CancellationToken e) => Task.FromResult(DeviceAt(item).AutoFramingSensitivity);

        [CommoditySupport(typeof(IWebcamCommodity), CommodityOperation.Get, nameof(IWebcamCommodity.AutoFramingFrameSize), AllowConcurrentCalls = true)]
        public Task<int> GetAutoFramingFrameSizeAsync(ItemId item, CancellationToken e) => Task.FromResult(DeviceAt(item).AutoFramingFrameSize);

        [CommoditySupport(typeof(IWebcamCommodity), CommodityOperation.Get, nameof(IWebcamCommodity.IsAutoFramingTransitionOn), AllowConcurrentCalls = true)]
        public Task<bool> GetIsAutoFramingTransitionOnAsync(ItemId item, CancellationToken e) => Task.FromResult(DeviceAt(item).IsAutoFramingTransitionOn);

        [CommoditySupport(typeof(IWebcamCommodity), CommodityOperation.Get, nameof(IWebcamCommodity.FieldOfView), AllowConcurrentCalls = true)]
        public Task<int> GetFieldOfViewAsync(ItemId item, CancellationToken e) => Task.FromResult(DeviceAt(item).FieldOfView);

        [CommoditySupport(typeof(IWebcamCommodity), CommodityOperation.Get, nameof(IWebcamCommodity.IsHDROn), AllowConcurrentCalls = true)]
        public Task<bool> GetIsHDROnAsync(ItemId item, CancellationToken e) => Task.FromResult(DeviceAt(item).IsHDROn);

        /// <summary>
        /// BgBlur and IsBgBlurOn are read independently. The next method is named with Enable, but
        /// the nameof argument in its attribute binds it to IsBgBlurOn.
        /// </summary>
        [CommoditySupport(typeof(IWebcamCommodity), CommodityOperation.Get, nameof(IWebcamCommodity.BgBlur), AllowConcurrentCalls = true)]
        public Task<int> GetBgBlurAsync(ItemId item, CancellationToken e) => Task.FromResult(DeviceAt(item).BgBlur);

        [CommoditySupport(typeof(IWebcamCommodity), CommodityOperation.Get, nameof(IWebcamCommodity.IsBgBlurOn), AllowConcurrentCalls = true)]
        public Task<bool> GetIsBgBlurEnableAsync(ItemId item, CancellationToken e) => Task.FromResult(DeviceAt(item).IsBgBlurOn);

        /// <summary>
        /// Snooze values, like the other settings-manager reads, are client-wide and do not depend
        /// on the item. A null client yields 0.
        /// </summary>
        [CommoditySupport(typeof(IWebcamCommodity), CommodityOperation.Get, nameof(IWebcamCommodity.Snooze), AllowConcurrentCalls = true)]
        public Task<int> GetSnoozeAsync(ItemId item, CancellationToken e) => Task.FromResult(_client?.SettingsManager.Snooze??0);

        [CommoditySupport(typeof(IWebcamCommodity), CommodityOperation.Get, nameof(IWebcamCommodity.SnoozeLength), AllowConcurrentCalls = true)]
        public Task<int> GetSnoozeLengthAsync(ItemId item, CancellationToken e) => Task.FromResult(_client?.SettingsManager.SnoozeLength ?? 0);

        /// <summary>
        /// The proximity, wake-on-approach and walk-away-lock flags come from the shared settings
        /// and read as false when no client is present.
        /// </summary>
        [CommoditySupport(typeof(IWebcamCommodity), CommodityOperation.Get, nameof(IWebcamCommodity.IsProximitySensorEnable), AllowConcurrentCalls = true)]
        public Task<bool> GetIsProximitySensorEnableAsync(ItemId item, CancellationToken e) => Task.FromResult(_client?.SettingsManager.IsProximitySensorEnable == true);

        [CommoditySupport(typeof(IWebcamCommodity), CommodityOperation.Get, nameof(IWebcamCommodity.IsWakeonApproachEnable), AllowConcurrentCalls = true)]
        public Task<bool> GetIsWakeonApproachEnableAsync(ItemId item, CancellationToken e) => Task.FromResult(_client?.SettingsManager.IsWakeonApproachEnable == true);

        [CommoditySupport(typeof(IWebcamCommodity), CommodityOperation.Get, nameof(IWebcamCommodity.IsWalkAwayLockEnable), AllowConcurrentCalls = true)]
        public Task<bool> GetIsWalkAwayLockEnableAsync(ItemId item, CancellationToken e) => Task.FromResult(_client?.SettingsManager.IsWalkAwayLockEnable == true);

        /// <summary>
        /// WALTime uses the same null-client fallback of 0 as the snooze getters.
        /// </summary>
        [CommoditySupport(typeof(IWebcamCommodity), CommodityOperation.Get, nameof(IWebcamCommodity.WALTime), AllowConcurrentCalls = true)]
        public Task<int> GetWALTimeAsync(ItemId item, CancellationToken e) => Task.FromResult(_client?.SettingsManager.WALTime ?? 0);

        [CommoditySupport(typeof(IWebcamCommodity), CommodityOperation.Get,  nameof(IWebcamCommodity.IsPrioritizeExternalWebcam), AllowConcurrentCalls = true)]
        public Task<bool> GetIsPrioritizeExternalWebcamAsync(ItemId item, CancellationToken e) => Task.FromResult(_client?.SettingsManager.IsPrioritizeExternalWebcam == true);

        /// <summary>
        /// The countdown and sensor-covered states are also taken from the settings manager. They
        /// reflect the client's current values rather than anything tied to the item passed in.
        /// </summary>
        [CommoditySupport(typeof(IWebcamCommodity), CommodityOperation.Get, nameof(IWebcamCommodity.IsWALLockCountdownStarted), AllowConcurrentCalls = true)]
        public Task<bool> GetIsWALLockCountdownStartedAsync(ItemId item, CancellationToken e) => Task.FromResult(_client?.SettingsManager.IsWALLockCountdownStarted == true);

        [CommoditySupport(typeof(IWebcamCommodity), CommodityOperation.Get, nameof(IWebcamCommodity.IsCameraSensorCovered), AllowConcurrentCalls = true)]
        public Task<bool> GetIsCameraSensorCoveredAsync(ItemId item, CancellationToken e) => Task.FromResult(_client?.SettingsManager.IsCameraSensorCovered == true);

        /// <summary>
        /// Returns the selected resolution as UTF-8 JSON bytes rather than a typed value. The
        /// caller has to deserialize a WebcamResolutionDTO from them.
        /// </summary>
        [CommoditySupport(typeof(IWebcamCommodity), CommodityOperation.Get, nameof(IWebcamCommodity.SelectedResolution), AllowConcurrentCalls = true)]
        public Task<byte[]> GetSelectedResolutionAsync(ItemId item, CancellationToken e)
        {
            // Both the resolution list and its current selection may be unset. Each is checked, so
            // a missing value shows up as a NotSupportedException that names the item instead of a
            // NullReferenceException deeper in.
            var supportedResolutions = DeviceAt(item).SupportedResolutions;
            if(supportedResolutions == null)
            {
                throw new NotSupportedException($"SupportedResolutions are not initialized for device item : {item}");
            }
            // CurrentSelected is a pair. Its first and second items become the DTO's two
            // constructor arguments, in that order.
            var currentSelecteResolution = supportedResolutions.CurrentSelected;
            if (currentSelecteResolution == null)
            {
                throw new NotSupportedException($"CurrentSelectedResolution is not initialized for device item : {item}");
            }
            // For example, a current selection of (1920, 1080) becomes WebcamResolutionDTO(1920,
            // 1080). It is serialized with System.Text.Json default options, which keep the DTO's
            // declared property names, and the finished bytes are wrapped in a completed task.
            return Task.FromResult(JsonSerializer.SerializeToUtf8Bytes(new WebcamResolutionDTO(currentSelecteResolution.Item1, currentSelecteResolution.Item2)));
        }

        /// <summary>
        /// Unlike every getter in this class, the setters do not set AllowConcurrentCalls in their
        /// attributes.
        /// </summary>
        [CommoditySupport(typeof(IWebcamCommodity), CommodityOperation.Set, nameof(IWebcamCommodity.IsMicEnumerationOn))]
        public async Task SetIsMicEnumerationOnAsync(ItemId item, bool newValue, CancellationToken e)
        {
            // The device update runs synchronously. Awaiting the completed task only keeps the
            // async signature, and the token is not checked.
            DeviceAt(item).SetIsMicEnumerationOn(newValue);
            await Task.CompletedTask;
        }

        [CommoditySupport(typeof(IWebcamCommodity), CommodityOperation.Set, nameof(IWebcamCommodity.Priority))]
        public async Task SetPriorityAsync(ItemId item, int newValue, CancellationToken e)
        {
            // Priority goes through the preset path with an args object that sets only Priority.
            // The other preset properties are left at their defaults in the args, and
            // SetWebcamPresetProperties decides how to treat them.
            SetWebcamPresetProperties(item, new WebcamPresetPropertiesArgs()
            {
                Priority = newValue
            });
            // The method completes as soon as the preset call returns. Because the method is
            // async, any exception from that call is stored in the returned task instead of being
            // thrown to the caller directly.
            await Task.CompletedTask;
        }
    }
}
