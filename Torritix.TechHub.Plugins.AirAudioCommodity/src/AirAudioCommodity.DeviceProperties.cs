/*
 * Serves read-only properties of an air-audio device to the commodity plugin framework. Every
 * getter resolves the requested item to a device object through DeviceAt(item) and reads one
 * property from it, or from that device's parent physical device. It then returns the value in an
 * already-completed task. Each handler is registered by its CommoditySupport attribute as a Get
 * operation on a named IAirAudioCommodity member, and each allows concurrent calls. No handler
 * here writes state, so the calls need no set order.
 */
namespace Torritix.TechHub.Plugins
{
    using Torritix.TechHub.Common.Peripheral;
    using Torritix.TechHub.Common.PluginInterfaces.Commodity;
    using Torritix.TechHub.Common.Utilities.BaseClasses;
    using Torritix.TechHub.Commodity.Peripheral;
    using Torritix.TechHub.Sdk.Common.Identifiers;
    using PelneVio.Common.Enums;
    using System.Text.RegularExpressions;
    using System.Threading;
    using System.Threading.Tasks;

    public partial class AirAudioCommodity : BaseCommoditySupportPlugin
    {
        #region IAirAudioCommodity

        /// <summary>
        /// The attribute binds this method to a Get of IAirAudioCommodity.DeviceType and lets the
        /// framework run it alongside other calls. The value is read synchronously, and
        /// Task.FromResult wraps it, so there is no await and no point where cancellation is
        /// checked. The getters below follow the same pattern. The string form of Type is returned
        /// rather than the value itself.
        /// </summary>
        [CommoditySupport(typeof(IAirAudioCommodity), CommodityOperation.Get, nameof(IAirAudioCommodity.DeviceType), AllowConcurrentCalls = true)]
        public Task<string> GetDeviceTypeAsync(ItemId item, CancellationToken e)
        {
            return Task.FromResult(DeviceAt(item).Type.ToString());
        }

        /// <summary>
        /// Builds a dotted version string from the numeric firmware version instead of returning
        /// the number.
        /// </summary>
        [CommoditySupport(typeof(IAirAudioCommodity), CommodityOperation.Get, nameof(IAirAudioCommodity.FirmwareVersion), AllowConcurrentCalls = true)]
        public Task<string> GetFirmwareVersionAsync(ItemId item, CancellationToken e)
        {
            string version = Regex.Replace(DeviceAt(item).FirmwareVersion.ToString("X4"), ".{1}", "$0.")[0..^1];
            return Task.FromResult(version);
        }

        /// <summary>
        /// The model number goes out in its string form.
        /// </summary>
        [CommoditySupport(typeof(IAirAudioCommodity), CommodityOperation.Get, nameof(IAirAudioCommodity.ModelNumber), AllowConcurrentCalls = true)]
        public Task<string> GetModelNumberAsync(ItemId item, CancellationToken e)
        {
            return Task.FromResult(DeviceAt(item).ModelNumber.ToString());
        }

        /// <summary>
        /// The instance number and the instance id below are returned as ints, with no conversion.
        /// </summary>
        [CommoditySupport(typeof(IAirAudioCommodity), CommodityOperation.Get, nameof(IAirAudioCommodity.InstanceNumber), AllowConcurrentCalls = true)]
        public Task<int> GetInstanceNumberAsync(ItemId item, CancellationToken e)
        {
            return Task.FromResult(DeviceAt(item).InstanceNumber);
        }

        [CommoditySupport(typeof(IAirAudioCommodity), CommodityOperation.Get, nameof(IAirAudioCommodity.InstanceId), AllowConcurrentCalls = true)]
        public Task<int> GetInstanceIdAsync(ItemId item, CancellationToken e)
        {
            return Task.FromResult(DeviceAt(item).InstanceId);
        }

        /// <summary>
        /// Reports the type of the device's ParentPhysicalDevice, not of the device itself, by
        /// reading through that parent reference.
        /// </summary>
        [CommoditySupport(typeof(IAirAudioCommodity), CommodityOperation.Get, nameof(IAirAudioCommodity.ParentDeviceType), AllowConcurrentCalls = true)]
        public Task<string> GetParentDeviceTypeAsync(ItemId item, CancellationToken e)
        {
            return Task.FromResult(DeviceAt(item).ParentPhysicalDevice.Type.ToString());
        }

        /// <summary>
        /// This is a plain flag read. GetBatteryLevelAsync below reads BatteryLevel without
        /// consulting this flag.
        /// </summary>
        [CommoditySupport(typeof(IAirAudioCommodity), CommodityOperation.Get, nameof(IAirAudioCommodity.IsBatteryLevelSupported), AllowConcurrentCalls = true)]
        public Task<bool> GetIsBatteryLevelSupportedAsync(ItemId item, CancellationToken e)
        {
            return Task.FromResult(DeviceAt(item).IsBatteryLevelSupported);
        }

        [CommoditySupport(typeof(IAirAudioCommodity), CommodityOperation.Get, nameof(IAirAudioCommodity.BatteryLevel), AllowConcurrentCalls = true)]
        public Task<int> GetBatteryLevelAsync(ItemId item, CancellationToken e)
        {
            return Task.FromResult(DeviceAt(item).BatteryLevel);
        }

        /// <summary>
        /// This is the device-wide battery status as a string. The left, right and case statuses
        /// further down each read their own separate property.
        /// </summary>
        [CommoditySupport(typeof(IAirAudioCommodity), CommodityOperation.Get, nameof(IAirAudioCommodity.DeviceBatteryStatus), AllowConcurrentCalls = true)]
        public Task<string> GetDeviceBatteryStatusAsync(ItemId item, CancellationToken e)
        {
            return Task.FromResult(DeviceAt(item).BatteryStatus.ToString());
        }

        /// <summary>
        /// The left, right and case levels are three independent device properties, returned as
        /// ints. No level here is derived from another.
        /// </summary>
        [CommoditySupport(typeof(IAirAudioCommodity), CommodityOperation.Get, nameof(IAirAudioCommodity.BatteryLevelLeft), AllowConcurrentCalls = true)]
        public Task<int> GetBatteryLevelLeftAsync(ItemId item, CancellationToken e)
        {
            return Task.FromResult(DeviceAt(item).BatteryLevelLeft);
        }

        [CommoditySupport(typeof(IAirAudioCommodity), CommodityOperation.Get, nameof(IAirAudioCommodity.BatteryLevelRight), AllowConcurrentCalls = true)]
        public Task<int> GetBatteryLevelRightAsync(ItemId item, CancellationToken e)
        {
            return Task.FromResult(DeviceAt(item).BatteryLevelRight);
        }

        [CommoditySupport(typeof(IAirAudioCommodity), CommodityOperation.Get, nameof(IAirAudioCommodity.BatteryLevelCase), AllowConcurrentCalls = true)]
        public Task<int> GetBatteryLevelCaseAsync(ItemId item, CancellationToken e)
        {
            return Task.FromResult(DeviceAt(item).BatteryLevelCase);
        }

        /// <summary>
        /// The per-part battery statuses are converted with ToString, in the same way as the
        /// device-wide status.
        /// </summary>
        [CommoditySupport(typeof(IAirAudioCommodity), CommodityOperation.Get, nameof(IAirAudioCommodity.BatteryStatusLeft), AllowConcurrentCalls = true)]
        public Task<string> GetBatteryStatusLeftAsync(ItemId item, CancellationToken e)
        {
            return Task.FromResult(DeviceAt(item).BatteryStatusLeft.ToString());
        }

        [CommoditySupport(typeof(IAirAudioCommodity), CommodityOperation.Get, nameof(IAirAudioCommodity.BatteryStatusRight), AllowConcurrentCalls = true)]
        public Task<string> GetBatteryStatusRightAsync(ItemId item, CancellationToken e)
        {
            return Task.FromResult(DeviceAt(item).BatteryStatusRight.ToString());
        }

        [CommoditySupport(typeof(IAirAudioCommodity), CommodityOperation.Get, nameof(IAirAudioCommodity.BatteryStatusCase), AllowConcurrentCalls = true)]
        public Task<string> GetBatteryStatusCaseAsync(ItemId item, CancellationToken e)
        {
            return Task.FromResult(DeviceAt(item).BatteryStatusCase.ToString());
        }

        /// <summary>
        /// The device property read here is spelled TotalNumberOfPaiedHostName; it is returned as
        /// an int.
        /// </summary>
        [CommoditySupport(typeof(IAirAudioCommodity), CommodityOperation.Get, nameof(IAirAudioCommodity.TotalNumberOfPairedHostName), AllowConcurrentCalls = true)]
        public Task<int> GetTotalNumberOfPairedHostNameAsync(ItemId item, CancellationToken e)
        {
            return Task.FromResult(DeviceAt(item).TotalNumberOfPaiedHostName);
        }

        [CommoditySupport(typeof(IAirAudioCommodity), CommodityOperation.Get, nameof(IAirAudioCommodity.MaxAllowedPairedHost), AllowConcurrentCalls = true)]
        public Task<int> GetMaxAllowedPairedHostAsync(ItemId item, CancellationToken e)
        {
            return Task.FromResult(DeviceAt(item).TotalNumberOfPaiedHostName);
        }

        /// <summary>
        /// The pairing status, maximum pairing slots and paired device count come from a
        /// DongleModel built around the parent physical device, not from the device itself. A new
        /// DongleModel is created on every call, and none is kept in this class.
        /// </summary>
        [CommoditySupport(typeof(IAirAudioCommodity), CommodityOperation.Get, nameof(IAirAudioCommodity.PairingStatusName), AllowConcurrentCalls = true)]
        public Task<string> GetPairingStatusAsync(ItemId item, CancellationToken e)
        {
            return Task.FromResult(new DongleModel(DeviceAt(item).ParentPhysicalDevice).PairingStatus);
        }

        /// <summary>
        /// The DongleModel is built the same way here, and only its MaxPairingSlots value is
        /// returned.
        /// </summary>
        [CommoditySupport(typeof(IAirAudioCommodity), CommodityOperation.Get, nameof(IAirAudioCommodity.MaxPairingSlots), AllowConcurrentCalls = true)]
        public Task<int> GetMaxPairingSlotsAsync(ItemId item, CancellationToken e)
        {
            return Task.FromResult(new DongleModel(DeviceAt(item).ParentPhysicalDevice).MaxPairingSlots);
        }

        /// <summary>
        /// The DongleModel is built again here, and only its PairedDeviceCount value is returned.
        /// </summary>
        [CommoditySupport(typeof(IAirAudioCommodity), CommodityOperation.Get, nameof(IAirAudioCommodity.PairedDeviceCount), AllowConcurrentCalls = true)]
        public Task<int> GetPairedDeviceCountAsync(ItemId item, CancellationToken e)
        {
            return Task.FromResult(new DongleModel(DeviceAt(item).ParentPhysicalDevice).PairedDeviceCount);
        }

        /// <summary>
        /// Paired host names are exposed as three fixed slots, each backed by its own device
        /// property. Each string is returned as the device holds it.
        /// </summary>
        [CommoditySupport(typeof(IAirAudioCommodity), CommodityOperation.Get, nameof(IAirAudioCommodity.PairedHostName1), AllowConcurrentCalls = true)]
        public Task<string> GetPairedHostName1Async(ItemId item, CancellationToken e)
        {
            return Task.FromResult(DeviceAt(item).PairedHostName1);
        }

        [CommoditySupport(typeof(IAirAudioCommodity), CommodityOperation.Get, nameof(IAirAudioCommodity.PairedHostName2), AllowConcurrentCalls = true)]
        public Task<string> GetPairedHostName2Async(ItemId item, CancellationToken e)
        {
            return Task.FromResult(DeviceAt(item).PairedHostName2);
        }

        [CommoditySupport(typeof(IAirAudioCommodity), CommodityOperation.Get, nameof(IAirAudioCommodity.PairedHostName3), AllowConcurrentCalls = true)]
        public Task<string> GetPairedHostName3Async(ItemId item, CancellationToken e)
        {
            return Task.FromResult(DeviceAt(item).PairedHostName3);
        }

        /// <summary>
        /// The serial number is already a string on the device, so it is passed through without
        /// formatting.
        /// </summary>
        [CommoditySupport(typeof(IAirAudioCommodity), CommodityOperation.Get, nameof(IAirAudioCommodity.SerialNumber), AllowConcurrentCalls = true)]
        public Task<string> GetSerialNumberAsync(ItemId item, CancellationToken e)
        {
            return Task.FromResult(DeviceAt(item).SerialNumber);
        }

        /// <summary>
        /// The case firmware version uses the same dotted hex formatting as the device firmware
        /// version above.
        /// </summary>
        [CommoditySupport(typeof(IAirAudioCommodity), CommodityOperation.Get, nameof(IAirAudioCommodity.FirmwareVersionCase), AllowConcurrentCalls = true)]
        public Task<string> GetFirmwareVersionCaseAsync(ItemId item, CancellationToken e)
        {
            string versionCase = Regex.Replace(DeviceAt(item).FirmwareVersionCase.ToString("X4"), ".{1}", "$0.")[0..^1];
            return Task.FromResult(versionCase);
        }

        /// <summary>
        /// The case serial number is a separate string property and is returned unchanged.
        /// </summary>
        [CommoditySupport(typeof(IAirAudioCommodity), CommodityOperation.Get, nameof(IAirAudioCommodity.SerialNumberCase), AllowConcurrentCalls = true)]
        public Task<string> GetSerialNumberCaseAsync(ItemId item, CancellationToken e)
        {
            return Task.FromResult(DeviceAt(item).SerialNumberCase);
        }

        /// <summary>
        /// The auto power-off flag and the interval below are separate reads. The interval getter
        /// does not check the flag first.
        /// </summary>
        [CommoditySupport(typeof(IAirAudioCommodity), CommodityOperation.Get, nameof(IAirAudioCommodity.IsAutoPowerOffEnabled), AllowConcurrentCalls = true)]
        public Task<bool> GetIsAutoPowerOffEnabledAsync(ItemId item, CancellationToken e)
        {
            return Task.FromResult(DeviceAt(item).IsAutoPowerOffEnabled);
        }

        [CommoditySupport(typeof(IAirAudioCommodity), CommodityOperation.Get, nameof(IAirAudioCommodity.AutoPowerOffInterval), AllowConcurrentCalls = true)]
        public Task<int> GetAutoPowerOffIntervalAsync(ItemId item, CancellationToken e)
        {
            // The interval is returned as an int exactly as the device reports it, with no unit
            // conversion.
            return Task.FromResult(DeviceAt(item).AutoPowerOffInterval);
        }

        /// <summary>
        /// Both gesture-control getters call a device method rather than read a property. Whatever
        /// byte array that method returns is passed straight to the caller, and this layer adds no
        /// copying.
        /// </summary>
        [CommoditySupport(typeof(IAirAudioCommodity), CommodityOperation.Get, nameof(IAirAudioCommodity.GestureControlAssignedActionList), AllowConcurrentCalls = true)]
        public Task<byte[]> GetGestureControlAssignedActionListAsync(ItemId item, CancellationToken e)
        {
            return Task.FromResult(DeviceAt(item).GetGestureControlAssignedActions());
        }

        [CommoditySupport(typeof(IAirAudioCommodity), CommodityOperation.Get, nameof(IAirAudioCommodity.GestureControlSupportedActions), AllowConcurrentCalls = true)]
        public Task<byte[]> GetGestureControlSupportedActionsAsync(ItemId item, CancellationToken e)
        {
            // This is the list of gesture actions the device supports, in contrast with the
            // assigned actions above.
            return Task.FromResult(DeviceAt(item).GetGestureControlSupportedActions());
        }

        /// <summary>
        /// The IsReady and IsDirty device state flags are read directly, with no refresh or wait
        /// before returning.
        /// </summary>
        [CommoditySupport(typeof(IAirAudioCommodity), CommodityOperation.Get, nameof(IAirAudioCommodity.IsReady), AllowConcurrentCalls = true)]
        public Task<bool> GetIsReadyAsync(ItemId item, CancellationToken e)
        {
            return Task.FromResult(DeviceAt(item).IsReady);
        }

        [CommoditySupport(typeof(IAirAudioCommodity), CommodityOperation.Get, nameof(IAirAudioCommodity.IsDirty), AllowConcurrentCalls = true)]
        public Task<bool> GetIsDirtyAsync(ItemId item, CancellationToken e)
        {
            return Task.FromResult(DeviceAt(item).IsDirty);
        }

        /// <summary>
        /// The "Supported" getters report device capabilities. The matching setting getters further
        /// down, MicNoiseCancellation, Sidetone and BusyLight, do not check these capability flags
        /// before reading.
        /// </summary>
        [CommoditySupport(typeof(IAirAudioCommodity), CommodityOperation.Get, nameof(IAirAudioCommodity.IsMicNoiseCancellationSupported), AllowConcurrentCalls = true)]
        public Task<bool> GetIsMicNoiseCancellationSupportedAsync(ItemId item, CancellationToken e)
        {
            return Task.FromResult(DeviceAt(item).IsMicNoiseCancellationSupported);
        }

        [CommoditySupport(typeof(IAirAudioCommodity), CommodityOperation.Get, nameof(IAirAudioCommodity.IsSidetoneSupported), AllowConcurrentCalls = true)]
        public Task<bool> GetIsSidetoneSupportedAsync(ItemId item, CancellationToken e)
        {
            return Task.FromResult(DeviceAt(item).IsSidetoneSupported);
        }

        [CommoditySupport(typeof(IAirAudioCommodity), CommodityOperation.Get, nameof(IAirAudioCommodity.IsBusyLightSupported), AllowConcurrentCalls = true)]
        public Task<bool> GetIsBusyLightSupportedAsync(ItemId item, CancellationToken e)
        {
            return Task.FromResult(DeviceAt(item).IsBusyLightSupported);
        }

        [CommoditySupport(typeof(IAirAudioCommodity), CommodityOperation.Get, nameof(IAirAudioCommodity.IsVoiceGuidanceSupported), AllowConcurrentCalls = true)]
        public Task<bool> GetIsVoiceGuidanceSupportedAsync(ItemId item, CancellationToken e)
        {
            return Task.FromResult(DeviceAt(item).IsVoiceGuidanceSupported);
        }

        /// <summary>
        /// The presets and equalizer capability flags are plain reads with no related logic in this
        /// class.
        /// </summary>
        [CommoditySupport(typeof(IAirAudioCommodity), CommodityOperation.Get, nameof(IAirAudioCommodity.IsPresetsSupported), AllowConcurrentCalls = true)]
        public Task<bool> GetIsPresetsSupportedAsync(ItemId item, CancellationToken e)
        {
            return Task.FromResult(DeviceAt(item).IsPresetsSupported);
        }

        [CommoditySupport(typeof(IAirAudioCommodity), CommodityOperation.Get, nameof(IAirAudioCommodity.IsEqualizerSupported), AllowConcurrentCalls = true)]
        public Task<bool> GetIsEqualizerSupportedAsync(ItemId item, CancellationToken e)
        {
            return Task.FromResult(DeviceAt(item).IsEqualizerSupported);
        }

        /// <summary>
        /// The connection type is returned as a HeadsetConnectionType enum value rather than as a
        /// string, unlike Type and the battery statuses.
        /// </summary>
        [CommoditySupport(typeof(IAirAudioCommodity), CommodityOperation.Get, nameof(IAirAudioCommodity.ConnectionType), AllowConcurrentCalls = true)]
        public Task<HeadsetConnectionType> GetConnectionTypeAsync(ItemId item, CancellationToken e)
        {
            return Task.FromResult(DeviceAt(item).ConnectionType);
        }

        /// <summary>
        /// The ANC capability flag comes back as a plain bool read.
        /// </summary>
        [CommoditySupport(typeof(IAirAudioCommodity), CommodityOperation.Get, nameof(IAirAudioCommodity.IsANCSupported), AllowConcurrentCalls = true)]
        public Task<bool> GetIsANCSupportedAsync(ItemId item, CancellationToken e)
        {
            return Task.FromResult(DeviceAt(item).IsANCSupported);
        }

        /// <summary>
        /// This returns the current mic noise-cancellation setting. MicNCIncoming below is a
        /// separate device property with its own getter.
        /// </summary>
        [CommoditySupport(typeof(IAirAudioCommodity), CommodityOperation.Get, nameof(IAirAudioCommodity.MicNoiseCancellation), AllowConcurrentCalls = true)]
        public Task<bool> GetMicNoiseCancellationAsync(ItemId item, CancellationToken e)
        {
            return Task.FromResult(DeviceAt(item).MicNoiseCancellation);
        }

        [CommoditySupport(typeof(IAirAudioCommodity), CommodityOperation.Get, nameof(IAirAudioCommodity.MicNCIncoming), AllowConcurrentCalls = true)]
        public Task<bool> GetMicNCIncomingAsync(ItemId item, CancellationToken e)
        {
            return Task.FromResult(DeviceAt(item).MicNCIncoming);
        }

        /// <summary>
        /// The sidetone setting is read regardless of what GetIsSidetoneSupportedAsync reports.
        /// </summary>
        [CommoditySupport(typeof(IAirAudioCommodity), CommodityOperation.Get, nameof(IAirAudioCommodity.Sidetone), AllowConcurrentCalls = true)]
        public Task<bool> GetSidetoneAsync(ItemId item, CancellationToken e)
        {
            return Task.FromResult(DeviceAt(item).Sidetone);
        }

        /// <summary>
        /// The busy-light setting is read regardless of what GetIsBusyLightSupportedAsync reports.
        /// </summary>
        [CommoditySupport(typeof(IAirAudioCommodity), CommodityOperation.Get, nameof(IAirAudioCommodity.BusyLight), AllowConcurrentCalls = true)]
        public Task<bool> GetBusyLightAsync(ItemId item, CancellationToken e)
        {
            return Task.FromResult(DeviceAt(item).BusyLight);
        }

        #endregion
    }
}
