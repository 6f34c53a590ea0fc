/*
 * Exposes webcam commodity operations to the plugin host: unsubscribe handlers for each webcam
 * event, an item enumerator, a support checker and per-device property getters. Each removal
 * method is bound by its CommoditySupport attribute to one IWebcamCommodity event and hands the
 * subscription id to the shared _eventHandlers registry. Item listing, support checking and the
 * two device-list getters each build a new PeripheralListFormatter from PeripheralItem and the
 * current peripheral list of _deviceFilterManager, so that field must be set before they can
 * succeed. The per-device getters resolve the item through DeviceAt and then read, cast or
 * reformat one property of the returned device.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Torritix.TechHub.Common.PluginInterfaces.Commodity;
using Torritix.TechHub.Common.Peripheral;
using Torritix.TechHub.Common.Utilities.BaseClasses;
using Torritix.TechHub.Commodity.Peripheral;
using Torritix.TechHub.Peripheral.Common;
using Torritix.TechHub.Sdk.Common.Identifiers;
using Torritix.TechHub.Sdk.Common.Utilities;
using PelneVio.Common.Enums;
using JalraRix.DPeM.Broker;
using Newtonsoft.Json.Linq;

namespace Torritix.TechHub.Plugins
{
    /**
     * This commodity plugin provides Webcam properties via SOLTARIX Broker
     * Any WebcamCommodity functions will be supported
     **/

    public partial class WebcamCommodity : BaseCommoditySupportPlugin
    {
        /// <summary>
        /// Each Remove method below takes the subscription id issued when its event was added,
        /// passes it to _eventHandlers.RemoveEventAsync and returns that task unchanged; the nameof
        /// argument ties the attribute to one interface member, so renaming that member breaks
        /// compilation here instead of leaving a stale string.
        /// </summary>
        [CommoditySupport(typeof(IWebcamCommodity), CommodityOperation.RemoveEvents, nameof(IWebcamCommodity.AutoWhiteBalanceChanged))]
        public Task RemoveAutoWhiteBalanceChangedEventAsync(CommodityEventSubscriptionId subscription, CancellationToken e)
        {
            return _eventHandlers.RemoveEventAsync(subscription);
        }

        [CommoditySupport(typeof(IWebcamCommodity), CommodityOperation.RemoveEvents, nameof(IWebcamCommodity.IsAutoFramingOnChanged))]
        public Task RemoveIsAutoFramingOnChangedEventAsync(CommodityEventSubscriptionId subscription, CancellationToken e)
        {
            return _eventHandlers.RemoveEventAsync(subscription);
        }

        [CommoditySupport(typeof(IWebcamCommodity), CommodityOperation.RemoveEvents, nameof(IWebcamCommodity.AutoFramingSensitivityChanged))]
        public Task RemoveAutoFramingSensitivityChangedEventAsync(CommodityEventSubscriptionId subscription, CancellationToken e)
        {
            return _eventHandlers.RemoveEventAsync(subscription);
        }

        [CommoditySupport(typeof(IWebcamCommodity), CommodityOperation.RemoveEvents, nameof(IWebcamCommodity.AutoFramingFrameSizeChanged))]
        public Task RemoveAutoFramingFrameSizeChangedEventAsync(CommodityEventSubscriptionId subscription, CancellationToken e)
        {
            return _eventHandlers.RemoveEventAsync(subscription);
        }

        [CommoditySupport(typeof(IWebcamCommodity), CommodityOperation.RemoveEvents, nameof(IWebcamCommodity.IsAutoFramingTransitionOnChanged))]
        public Task RemoveIsAutoFramingTransitionOnChangedEventAsync(CommodityEventSubscriptionId subscription, CancellationToken e)
        {
            return _eventHandlers.RemoveEventAsync(subscription);
        }

        [CommoditySupport(typeof(IWebcamCommodity), CommodityOperation.RemoveEvents, nameof(IWebcamCommodity.FieldOfViewChanged))]
        public Task RemoveFieldOfViewChangedEventAsync(CommodityEventSubscriptionId subscription, CancellationToken e)
        {
            return _eventHandlers.RemoveEventAsync(subscription);
        }

        [CommoditySupport(typeof(IWebcamCommodity), CommodityOperation.RemoveEvents, nameof(IWebcamCommodity.IsHDROnChanged))]
        public Task RemoveIsHDROnChangedEventAsync(CommodityEventSubscriptionId subscription, CancellationToken e)
        {
            return _eventHandlers.RemoveEventAsync(subscription);
        }

        [CommoditySupport(typeof(IWebcamCommodity), CommodityOperation.RemoveEvents, nameof(IWebcamCommodity.SerialNumberChanged))]
        public Task RemoveSerialNumberChangedEventAsync(CommodityEventSubscriptionId subscription, CancellationToken e)
        {
            return _eventHandlers.RemoveEventAsync(subscription);
        }

        /// <summary>
        /// These three Zoom handlers end in ChangedAsync rather than the ChangedEventAsync used by
        /// every other removal method here, so code that builds these method names must not assume
        /// the Event suffix.
        /// </summary>
        [CommoditySupport(typeof(IWebcamCommodity), CommodityOperation.RemoveEvents, nameof(IWebcamCommodity.IsZoomMeetingActiveChanged))]
        public Task RemoveIsZoomMeetingActiveChangedAsync(CommodityEventSubscriptionId subscription, CancellationToken e)
        {
            return _eventHandlers.RemoveEventAsync(subscription);
        }

        [CommoditySupport(typeof(IWebcamCommodity), CommodityOperation.RemoveEvents, nameof(IWebcamCommodity.IsZoomScreenShareActiveChanged))]
        public Task RemoveIsZoomScreenShareActiveChangedAsync(CommodityEventSubscriptionId subscription, CancellationToken e)
        {
            return _eventHandlers.RemoveEventAsync(subscription);
        }

        [CommoditySupport(typeof(IWebcamCommodity), CommodityOperation.RemoveEvents, nameof(IWebcamCommodity.ZoomMeetingTypeChanged))]
        public Task RemoveZoomMeetingTypeChangedAsync(CommodityEventSubscriptionId subscription, CancellationToken e)
        {
            return _eventHandlers.RemoveEventAsync(subscription);
        }

        [CommoditySupport(typeof(IWebcamCommodity), CommodityOperation.RemoveEvents, nameof(IWebcamCommodity.SupportedResolutionsChanged))]
        public Task RemoveSupportedResolutionsChangedEventAsync(CommodityEventSubscriptionId subscription, CancellationToken e)
        {
            return _eventHandlers.RemoveEventAsync(subscription);
        }

        [CommoditySupport(typeof(IWebcamCommodity), CommodityOperation.RemoveEvents, nameof(IWebcamCommodity.IsAllSupportedResolutionsFoundChanged))]
        public Task RemoveIsAllSupportedResolutionsFoundChangedEventAsync(CommodityEventSubscriptionId subscription, CancellationToken e)
        {
            return _eventHandlers.RemoveEventAsync(subscription);
        }

        [CommoditySupport(typeof(IWebcamCommodity), CommodityOperation.RemoveEvents, nameof(IWebcamCommodity.IsWindowsHelloCapabilityVerifiedChanged))]
        public Task RemoveIsWindowsHelloCapabilityVerifiedChangedEventAsync(CommodityEventSubscriptionId subscription, CancellationToken e)
        {
            return _eventHandlers.RemoveEventAsync(subscription);
        }
        [CommoditySupport(typeof(IWebcamCommodity), CommodityOperation.RemoveEvents, nameof(IWebcamCommodity.IsProximitySensorEnableChanged))]
        public Task RemoveIsProximitySensorEnableChangedEventAsync(CommodityEventSubscriptionId subscription, CancellationToken e)
        {
            return _eventHandlers.RemoveEventAsync(subscription);
        }

        [CommoditySupport(typeof(IWebcamCommodity), CommodityOperation.RemoveEvents, nameof(IWebcamCommodity.IsPrioritizeExternalWebcamChanged))]
        public Task RemoveIsPrioritizeExternalWebcamChangedEventAsync(CommodityEventSubscriptionId subscription, CancellationToken e)
        {
            return _eventHandlers.RemoveEventAsync(subscription);
        }

        [CommoditySupport(typeof(IWebcamCommodity), CommodityOperation.RemoveEvents, nameof(IWebcamCommodity.WALTimeChanged))]
        public Task RemoveWALTimeChangedEventAsync(CommodityEventSubscriptionId subscription, CancellationToken e)
        {
            return _eventHandlers.RemoveEventAsync(subscription);
        }

        [CommoditySupport(typeof(IWebcamCommodity), CommodityOperation.RemoveEvents, nameof(IWebcamCommodity.IsWalkAwayLockEnableChanged))]
        public Task RemoveIsWalkAwayLockEnableChangedEventAsync(CommodityEventSubscriptionId subscription, CancellationToken e)
        {
            return _eventHandlers.RemoveEventAsync(subscription);
        }

        [CommoditySupport(typeof(IWebcamCommodity), CommodityOperation.RemoveEvents, nameof(IWebcamCommodity.IsWakeonApproachEnableChanged))]
        public Task RemoveIsWakeonApproachEnableChangedEventAsync(CommodityEventSubscriptionId subscription, CancellationToken e)
        {
            return _eventHandlers.RemoveEventAsync(subscription);
        }

        [CommoditySupport(typeof(IWebcamCommodity), CommodityOperation.RemoveEvents, nameof(IWebcamCommodity.SnoozeLengthChanged))]
        public Task RemoveSnoozeLengthChangedEventAsync(CommodityEventSubscriptionId subscription, CancellationToken e)
        {
            return _eventHandlers.RemoveEventAsync(subscription);
        }

        [CommoditySupport(typeof(IWebcamCommodity), CommodityOperation.RemoveEvents, nameof(IWebcamCommodity.SnoozeChanged))]
        public Task RemoveSnoozeChangedEventAsync(CommodityEventSubscriptionId subscription, CancellationToken e)
        {
            return _eventHandlers.RemoveEventAsync(subscription);
        }


        [CommoditySupport(typeof(IWebcamCommodity), CommodityOperation.RemoveEvents, nameof(IWebcamCommodity.DeviceNameChanged))]
        public Task RemoveDeviceNameChangedEventAsync(CommodityEventSubscriptionId subscription, CancellationToken e)
        {
            return _eventHandlers.RemoveEventAsync(subscription);
        }

        [CommoditySupport(typeof(IWebcamCommodity), CommodityOperation.RemoveEvents, nameof(IWebcamCommodity.BgBlurChanged))]
        public Task RemoveBgBlurChangedEventAsync(CommodityEventSubscriptionId subscription, CancellationToken e)
        {
            return _eventHandlers.RemoveEventAsync(subscription);
        }

        [CommoditySupport(typeof(IWebcamCommodity), CommodityOperation.RemoveEvents, nameof(IWebcamCommodity.IsBgBlurOnChanged))]
        public Task RemoveIsBgBlurOnChangedEventAsync(CommodityEventSubscriptionId subscription, CancellationToken e)
        {
            return _eventHandlers.RemoveEventAsync(subscription);
        }
        
        [CommoditySupport(typeof(IWebcamCommodity), CommodityOperation.RemoveEvents, nameof(IWebcamCommodity.CurrentSelectedResolutionChanged))]
        public Task RemoveCurrentSelectedResolutionChangedEventAsync(CommodityEventSubscriptionId subscription, CancellationToken e)
        {
            return _eventHandlers.RemoveEventAsync(subscription);
        }

        /// <summary>
        /// Marked AllowConcurrentCalls; the work only reads the current peripheral list and writes
        /// no state in this class.
        /// </summary>
        [ItemEnumerator(typeof(IWebcamCommodity), AllowConcurrentCalls = true)]
        public Task<IEnumerable<ItemId>> ItemEnumeratorAsync(CancellationToken e)
        {
            // ItemEnumerator runs synchronously before Task.FromResult, so a not-ready client
            // surfaces as an exception thrown by this call itself, not as a faulted task.
            return Task.FromResult(ItemEnumerator());
        }

        private IEnumerable<ItemId> ItemEnumerator()
        {
            // A null _deviceFilterManager means the client is not set up yet; enumeration refuses
            // with NotSupportedException instead of returning an empty list.
            if (_deviceFilterManager is null)
            {
                throw new NotSupportedException("Client is not ready");
            }

            // A new formatter is built from whatever GetPeripheralList returns at this moment, so
            // nothing is cached between calls and the ids reflect the list as it stands now.
            return new PeripheralListFormatter(PeripheralItem, _deviceFilterManager.GetPeripheralList()).GetItemIdList();
        }

        [OperationSupportChecker(typeof(IWebcamCommodity), AllowConcurrentCalls = true)]
        public ValueTask<bool> SupportCheckerAsync(ItemId item, string memberName, CommodityOperation operation, CancellationToken e)
        {
            // Unlike the enumerator and the device-list getters, the checker does not throw when
            // the client is not ready: it logs an error and answers false for every item.
            if (_deviceFilterManager is null)
            {
                _log.Error("Client is not ready");
                return ValueTask.FromResult(false);
            }

            // An item counts as supported when it is in the same id list the enumerator would
            // return right now, compared with ItemId equality through Contains.
            return ValueTask.FromResult(new PeripheralListFormatter(PeripheralItem, _deviceFilterManager.GetPeripheralList()).GetItemIdList().Contains(item));
        }

        [CommoditySupport(typeof(IWebcamCommodity), CommodityOperation.Get, nameof(IWebcamCommodity.DeviceItems), AllowConcurrentCalls = true)]
        public Task<string[]> GetDeviceItemsAsync(ItemId item, CancellationToken e)
        {
            if (_deviceFilterManager is null)
            {
                throw new NotSupportedException("Client is not ready");
            }

            // Only the collection item named by PeripheralItem is accepted, compared by its string
            // form; a per-device item id is rejected with NotSupportedException.
            if (item.ToString() != PeripheralItem)
            {
                throw new NotSupportedException($"Invalid Item: {item}");
            }
            return Task.FromResult(new PeripheralListFormatter(PeripheralItem, _deviceFilterManager.GetPeripheralList()).GetDeviceItems());
        }

        [CommoditySupport(typeof(IWebcamCommodity), CommodityOperation.Get, nameof(IWebcamCommodity.DeviceItemsEx), AllowConcurrentCalls = true)]
        public Task<JArray> GetDeviceItemsExAsync(ItemId item, CancellationToken e)
        {
            if (_deviceFilterManager is null)
            {
                throw new NotSupportedException("Client is not ready");
            }

            if (item.ToString() != PeripheralItem)
            {
                throw new NotSupportedException($"Invalid Item: {item}");
            }

            // The formatter produces the extended per-device entries from the same peripheral list
            // used for the plain string array above.
            var deviceItemsEx = new PeripheralListFormatter(PeripheralItem, _deviceFilterManager.GetPeripheralList()).GetDeviceItemsEx();
            // JArray.FromObject serialises those entries through Newtonsoft.Json into a JSON
            // array, which is what the DeviceItemsEx member returns.
            return Task.FromResult(JArray.FromObject(deviceItemsEx));
        }

        [CommoditySupport(typeof(IWebcamCommodity), CommodityOperation.Get, nameof(IWebcamCommodity.InterfaceType), AllowConcurrentCalls = true)]
        public Task<DeviceInterfaceType> GetInterfaceTypeAsync(ItemId item, CancellationToken e)
        {
            // From here down the getters call DeviceAt to map the item id to its device object, so
            // an id DeviceAt cannot resolve is handled the same way by each of them.
            return Task.FromResult(DeviceAt(item).InterfaceType);

        }

        [CommoditySupport(typeof(IWebcamCommodity), CommodityOperation.Get, nameof(IWebcamCommodity.DeviceName), AllowConcurrentCalls = true)]
        public Task<string> GetDeviceNameAsync(ItemId item, CancellationToken e)
        {
            return Task.FromResult(DeviceAt(item).Name);
        }

        [CommoditySupport(typeof(IWebcamCommodity), CommodityOperation.Get, nameof(IWebcamCommodity.DeviceId), AllowConcurrentCalls = true)]
        public Task<string> GetDeviceIdAsync(ItemId item, CancellationToken e)
        {
            // Id is converted with ToString so the caller gets a string form of the identifier.
            return Task.FromResult(DeviceAt(item).Id.ToString());
        }

        [CommoditySupport(typeof(IWebcamCommodity), CommodityOperation.Get, nameof(IWebcamCommodity.CloudDeviceType), AllowConcurrentCalls = true)]
        public Task<string> GetCloudDeviceTypeAsync(ItemId item, CancellationToken e)
        {
            // The reverse of the device-list getters: the collection item named by PeripheralItem
            // is rejected, and only per-device ids go on to the model lookup.
            if (item.ToString() == PeripheralItem)
            {
                throw new NotSupportedException($"Invalid Item: {item}");
            }
            var modelNumber = DeviceAt(item).ModelNumber;
            // The device model number is the key into ModelToCloudTypeMap; a hit returns the
            // mapped cloud type as a string.
            if (ModelToCloudTypeMap.TryGetValue(modelNumber, out CloudDeviceType cloudType))
            {
                return Task.FromResult(cloudType.ToString());
            }
            else
            {
                // A model missing from the map is not an error; the string form of
                // default(CloudDeviceType) is returned instead of throwing.
                return Task.FromResult(default(CloudDeviceType).ToString());
            }
        }

        [CommoditySupport(typeof(IWebcamCommodity), CommodityOperation.Get, nameof(IWebcamCommodity.PluginId), AllowConcurrentCalls = true)]
        public Task<string> GetPluginIdAsync(ItemId item, CancellationToken e)
        {
            return Task.FromResult(DeviceAt(item).PluginId);
        }

        [CommoditySupport(typeof(IWebcamCommodity), CommodityOperation.Get, nameof(IWebcamCommodity.ODMId), AllowConcurrentCalls = true)]
        public Task<int> GetODMIdAsync(ItemId item, CancellationToken e)
        {
            // ODMId is passed through as the integer the device holds, with no string conversion.
            return Task.FromResult(DeviceAt(item).ODMId);
        }

        [CommoditySupport(typeof(IWebcamCommodity), CommodityOperation.Get, nameof(IWebcamCommodity.DeviceType), AllowConcurrentCalls = true)]
        public Task<string> GetDeviceTypeAsync(ItemId item, CancellationToken e)
        {
            // The device Type is returned as its string form rather than the raw value.
            return Task.FromResult(DeviceAt(item).Type.ToString());
        }

        [CommoditySupport(typeof(IWebcamCommodity), CommodityOperation.Get, nameof(IWebcamCommodity.FirmwareVersion), AllowConcurrentCalls = true)]
        public Task<string> GetFirmwareVersionAsync(ItemId item, CancellationToken e)
        {
            // FirmwareVersion is formatted as at least four uppercase hex digits, the regex
            // appends a dot after every character, and Substring keeps length*2-1 characters to
            // drop the final dot. Example: 0x01A2 becomes "01A2", then "0.1.A.2.", then "0.1.A.2";
            // a value needing five digits, such as 0x12345, gives "1.2.3.4.5".
            return Task.FromResult(System.Text.RegularExpressions.Regex.Replace(DeviceAt(item).FirmwareVersion.ToString("X4"), ".{1}", "$0.").Substring(0, DeviceAt(item).FirmwareVersion.ToString("X4").Length * 2 - 1));
        }

        [CommoditySupport(typeof(IWebcamCommodity), CommodityOperation.Get, nameof(IWebcamCommodity.ModelNumber), AllowConcurrentCalls = true)]
        public Task<string> GetModelNumberAsync(ItemId item, CancellationToken e)
        {
            // The raw model number as a string, the same value used above as the
            // ModelToCloudTypeMap key.
            return Task.FromResult(DeviceAt(item).ModelNumber.ToString());
        }

        [CommoditySupport(typeof(IWebcamCommodity), CommodityOperation.Get, nameof(IWebcamCommodity.InstanceNumber), AllowConcurrentCalls = true)]
        public Task<int> GetInstanceNumberAsync(ItemId item, CancellationToken e)
        {
            // The explicit cast to ILogicalDevice3 throws InvalidCastException if the resolved
            // device does not implement that interface.
            return Task.FromResult(((ILogicalDevice3)DeviceAt(item)).InstanceNumber);
        }

        [CommoditySupport(typeof(IWebcamCommodity), CommodityOperation.Get, nameof(IWebcamCommodity.InstanceId), AllowConcurrentCalls = true)]
        public Task<int> GetInstanceIdAsync(ItemId item, CancellationToken e)
        {
            // Same ILogicalDevice3 cast as the instance number getter, reading InstanceId instead.
            return Task.FromResult(((ILogicalDevice3)DeviceAt(item)).InstanceId);
        }

        [CommoditySupport(typeof(IWebcamCommodity), CommodityOperation.Get, nameof(IWebcamCommodity.PhysicalDeviceFirmwareVersion), AllowConcurrentCalls = true)]
        public Task<string> GetPhysicalDeviceFirmwareVersionAsync(ItemId item, CancellationToken e)
        {
            // Casts to ILogicalDevice to reach the parent physical device; its firmware version is
            // returned with plain ToString, not the dotted hex form produced by
            // GetFirmwareVersionAsync.
            return Task.FromResult(((ILogicalDevice)DeviceAt(item)).ParentPhysicalDevice.FirmwareVersion.ToString());
        }

        [CommoditySupport(typeof(IWebcamCommodity), CommodityOperation.Get, nameof(IWebcamCommodity.DeviceSymbolicLink), AllowConcurrentCalls = true)]
        public Task<string> GetDeviceSymbolicLinkAsync(ItemId item, CancellationToken e)
        {
            // The symbolic link, parent instance id and ESI flag below are returned as the device
            // object holds them, with no formatting.
            return Task.FromResult(DeviceAt(item).DeviceSymbolicLink);
        }

        [CommoditySupport(typeof(IWebcamCommodity), CommodityOperation.Get, nameof(IWebcamCommodity.ParentDevInstanceId), AllowConcurrentCalls = true)]
        public Task<string> GetParentDevInstanceIdAsync(ItemId item, CancellationToken e)
        {
            return Task.FromResult(DeviceAt(item).ParentDevInstanceId);
        }

        [CommoditySupport(typeof(IWebcamCommodity), CommodityOperation.Get, nameof(IWebcamCommodity.IsESISupported), AllowConcurrentCalls = true)]
        public Task<bool> GetIsESISupportedAsync(ItemId item, CancellationToken e)
        {
            return Task.FromResult(DeviceAt(item).IsESISupported);
        }
    }
}
