/*
 * Exposes headset devices to the commodity host through three groups of handlers: many event
 * unsubscribers, a pair of item enumerator and support checker, and property getters. Every
 * unsubscriber passes its subscription id to the shared `_eventHandlers` registry. The enumerator,
 * the support checker and the two device-list getters each build a fresh `PeripheralListFormatter`
 * from `PeripheralItem` and `_deviceFilterManager`'s current peripheral list, so they reflect the
 * latest device set with no caching. These handlers require `_deviceFilterManager` to be set
 * first; until then they throw or report the item as unsupported. Per-device getters resolve their
 * target through `DeviceAt` and do not check readiness themselves.
 */
using PelneVio.Common.Enums;
using Torritix.TechHub.Common.Attributes;
using Torritix.TechHub.Common.Peripheral;
using Torritix.TechHub.Common.PluginInterfaces.Commodity;
using Torritix.TechHub.Common.Utilities.BaseClasses;
using Torritix.TechHub.Commodity.Peripheral;
using Torritix.TechHub.Peripheral.Common;
using Torritix.TechHub.Sdk.Common.Identifiers;

using Newtonsoft.Json.Linq;

namespace Torritix.TechHub.Plugins;


public partial class AirAudioCommodity : BaseCommoditySupportPlugin
{
    /// <summary>
    /// The body takes no event name, so every remover here behaves the same way: the subscription
    /// id alone tells `_eventHandlers` which handler to drop, and the attribute string is the only
    /// thing tying the method to a particular event. The cancellation token is accepted but never
    /// passed on.
    /// </summary>
    [CommoditySupport(typeof(IAirAudioCommodity), CommodityOperation.UnsubscribeEvent, "IsDirtyChanged")]
    public Task RemoveIsDirtyChangedEventAsync(CommodityEventSubscriptionId subscription, CancellationToken e) => _eventHandlers.RemoveEventAsync(subscription);
    [CommoditySupport(typeof(IAirAudioCommodity), CommodityOperation.UnsubscribeEvent, "MicNoiseCancellationChanged")]
    public Task RemoveMicNoiseCancellationChangedEventAsync(CommodityEventSubscriptionId subscription, CancellationToken e) => _eventHandlers.RemoveEventAsync(subscription);
    [CommoditySupport(typeof(IAirAudioCommodity), CommodityOperation.UnsubscribeEvent, "MicNCIncomingChanged")]
    public Task RemoveMicNCIncomingChangedEventAsync(CommodityEventSubscriptionId subscription, CancellationToken e) => _eventHandlers.RemoveEventAsync(subscription);
    [CommoditySupport(typeof(IAirAudioCommodity), CommodityOperation.UnsubscribeEvent, "SidetoneChanged")]
    public Task RemoveSidetoneChangedEventAsync(CommodityEventSubscriptionId subscription, CancellationToken e) => _eventHandlers.RemoveEventAsync(subscription);
    [CommoditySupport(typeof(IAirAudioCommodity), CommodityOperation.UnsubscribeEvent, "BusyLightChanged")]
    public Task RemoveBusyLightChangedEventAsync(CommodityEventSubscriptionId subscription, CancellationToken e) => _eventHandlers.RemoveEventAsync(subscription);
    [CommoditySupport(typeof(IAirAudioCommodity), CommodityOperation.UnsubscribeEvent, "VoiceGuidanceChanged")]
    public Task RemoveVoiceGuidanceChangedEventAsync(CommodityEventSubscriptionId subscription, CancellationToken e) => _eventHandlers.RemoveEventAsync(subscription);
    [CommoditySupport(typeof(IAirAudioCommodity), CommodityOperation.UnsubscribeEvent, "SelectedPresetChanged")]
    public Task RemoveSelectedPresetChangedEventAsync(CommodityEventSubscriptionId subscription, CancellationToken e) => _eventHandlers.RemoveEventAsync(subscription);
    [CommoditySupport(typeof(IAirAudioCommodity), CommodityOperation.UnsubscribeEvent, "SidetoneLevelChanged")]
    public Task RemoveSidetoneLevelChangedEventAsync(CommodityEventSubscriptionId subscription, CancellationToken e) => _eventHandlers.RemoveEventAsync(subscription);
    [CommoditySupport(typeof(IAirAudioCommodity), CommodityOperation.UnsubscribeEvent, "MuteStatusChanged")]
    public Task RemoveMuteStatusChangedEventAsync(CommodityEventSubscriptionId subscription, CancellationToken e) => _eventHandlers.RemoveEventAsync(subscription);
    [CommoditySupport(typeof(IAirAudioCommodity), CommodityOperation.UnsubscribeEvent, "BandsGainChanged")]
    public Task RemoveBandsGainChangedEventAsync(CommodityEventSubscriptionId subscription, CancellationToken e) => _eventHandlers.RemoveEventAsync(subscription);
    [CommoditySupport(typeof(IAirAudioCommodity), CommodityOperation.UnsubscribeEvent, "AncModeChanged")]
    public Task RemoveAncModeChangedEventAsync(CommodityEventSubscriptionId subscription, CancellationToken e) => _eventHandlers.RemoveEventAsync(subscription);
    [CommoditySupport(typeof(IAirAudioCommodity), CommodityOperation.UnsubscribeEvent, "AncGainChanged")]
    public Task RemoveAncGainChangedEventAsync(CommodityEventSubscriptionId subscription, CancellationToken e) => _eventHandlers.RemoveEventAsync(subscription);
    [CommoditySupport(typeof(IAirAudioCommodity), CommodityOperation.UnsubscribeEvent, "WearDetectionChanged")]
    public Task RemoveWearDetectionChangedEventAsync(CommodityEventSubscriptionId subscription, CancellationToken e) => _eventHandlers.RemoveEventAsync(subscription);
    [CommoditySupport(typeof(IAirAudioCommodity), CommodityOperation.UnsubscribeEvent, "IsWearDetectionMuteMicEnabledChanged")]
    public Task RemoveIsWearDetectionMuteMicEnabledChangedEventAsync(CommodityEventSubscriptionId subscription, CancellationToken e) => _eventHandlers.RemoveEventAsync(subscription);
    [CommoditySupport(typeof(IAirAudioCommodity), CommodityOperation.UnsubscribeEvent, "IsWearDetectionPauseMusicEnabledChanged")]
    public Task RemoveIsWearDetectionPauseMusicEnabledChangedEventAsync(CommodityEventSubscriptionId subscription, CancellationToken e) => _eventHandlers.RemoveEventAsync(subscription);
    [CommoditySupport(typeof(IAirAudioCommodity), CommodityOperation.UnsubscribeEvent, "WearDetectionSensitivityChanged")]
    public Task RemoveWearDetectionSensitivityChangedEventAsync(CommodityEventSubscriptionId subscription, CancellationToken e) => _eventHandlers.RemoveEventAsync(subscription);
    [CommoditySupport(typeof(IAirAudioCommodity), CommodityOperation.UnsubscribeEvent, "WearDetectionQuickPauseChanged")]
    public Task RemoveWearDetectionQuickPauseChangedEventAsync(CommodityEventSubscriptionId subscription, CancellationToken e) => _eventHandlers.RemoveEventAsync(subscription);
    [CommoditySupport(typeof(IAirAudioCommodity), CommodityOperation.UnsubscribeEvent, "IsWearDetectionAnswerCallsEnabledChanged")]
    public Task RemoveIsWearDetectionAnswerCallsEnabledChangedEventAsync(CommodityEventSubscriptionId subscription, CancellationToken e) => _eventHandlers.RemoveEventAsync(subscription);
    [CommoditySupport(typeof(IAirAudioCommodity), CommodityOperation.UnsubscribeEvent, "IsBoomMicSupportedChanged")]
    public Task RemoveIsBoomMicSupportedChangedEventAsync(CommodityEventSubscriptionId subscription, CancellationToken e) => _eventHandlers.RemoveEventAsync(subscription);
    [CommoditySupport(typeof(IAirAudioCommodity), CommodityOperation.UnsubscribeEvent, "BoomMicChanged")]
    public Task RemoveBoomMicChangedEventAsync(CommodityEventSubscriptionId subscription, CancellationToken e) => _eventHandlers.RemoveEventAsync(subscription);
    [CommoditySupport(typeof(IAirAudioCommodity), CommodityOperation.UnsubscribeEvent, "SerialNumberChanged")]
    public Task RemoveSerialNumberChangedEventAsync(CommodityEventSubscriptionId subscription, CancellationToken e) => _eventHandlers.RemoveEventAsync(subscription);
    [CommoditySupport(typeof(IAirAudioCommodity), CommodityOperation.UnsubscribeEvent, "SerialNumberCaseChanged")]
    public Task RemoveSerialNumberCaseChangedEventAsync(CommodityEventSubscriptionId subscription, CancellationToken e) => _eventHandlers.RemoveEventAsync(subscription);
    [CommoditySupport(typeof(IAirAudioCommodity), CommodityOperation.UnsubscribeEvent, "IsAutoPowerOffEnabledChanged")]
    public Task RemoveIsAutoPowerOffEnabledChangedEventAsync(CommodityEventSubscriptionId subscription, CancellationToken e) => _eventHandlers.RemoveEventAsync(subscription);
    [CommoditySupport(typeof(IAirAudioCommodity), CommodityOperation.UnsubscribeEvent, "AutoPowerOffIntervalChanged")]
    public Task RemoveAutoPowerOffIntervalChangedEventAsync(CommodityEventSubscriptionId subscription, CancellationToken e) => _eventHandlers.RemoveEventAsync(subscription);
    [CommoditySupport(typeof(IAirAudioCommodity), CommodityOperation.UnsubscribeEvent, "GestureControlAssignedActionChanged")]
    public Task RemoveGestureControlAssignedActionChangedEventAsync(CommodityEventSubscriptionId subscription, CancellationToken e) => _eventHandlers.RemoveEventAsync(subscription);
    /// <summary>
    /// The three connection events (overall, left and right) are separate subscriptions, so a
    /// caller that subscribed to all three must unsubscribe from each one with its own id.
    /// </summary>
    [CommoditySupport(typeof(IAirAudioCommodity), CommodityOperation.UnsubscribeEvent, "IsConnectedChanged")]
    public Task RemoveIsConnectedChangedEventAsync(CommodityEventSubscriptionId subscription, CancellationToken e) => _eventHandlers.RemoveEventAsync(subscription);
    [CommoditySupport(typeof(IAirAudioCommodity), CommodityOperation.UnsubscribeEvent, "IsConnectedLeftChanged")]
    public Task RemoveIsConnectedLeftChangedEventAsync(CommodityEventSubscriptionId subscription, CancellationToken e) => _eventHandlers.RemoveEventAsync(subscription);
    [CommoditySupport(typeof(IAirAudioCommodity), CommodityOperation.UnsubscribeEvent, "IsConnectedRightChanged")]
    public Task RemoveIsConnectedRightChangedEventAsync(CommodityEventSubscriptionId subscription, CancellationToken e) => _eventHandlers.RemoveEventAsync(subscription);
    [CommoditySupport(typeof(IAirAudioCommodity), CommodityOperation.UnsubscribeEvent, "IsMultipleWiredAudioConnectedChanged")]
    public Task RemoveIsMultipleWiredAudioConnectedChangedEventAsync(CommodityEventSubscriptionId subscription, CancellationToken e) => _eventHandlers.RemoveEventAsync(subscription);
    [CommoditySupport(typeof(IAirAudioCommodity), CommodityOperation.UnsubscribeEvent, "DeviceHandleIdChanged")]
    public Task RemoveDeviceHandleIdChangedEventAsync(CommodityEventSubscriptionId subscription, CancellationToken e) => _eventHandlers.RemoveEventAsync(subscription);
    [CommoditySupport(typeof(IAirAudioCommodity), CommodityOperation.UnsubscribeEvent, "IsAutoPowerOffSupportedChanged")]
    public Task RemoveIsAutoPowerOffSupportedChangedEventAsync(CommodityEventSubscriptionId subscription, CancellationToken e) => _eventHandlers.RemoveEventAsync(subscription);
    [CommoditySupport(typeof(IAirAudioCommodity), CommodityOperation.UnsubscribeEvent, "FirmwareVersionCaseChanged")]
    public Task RemoveFirmwareVersionCaseChangedEventAsync(CommodityEventSubscriptionId subscription, CancellationToken e) => _eventHandlers.RemoveEventAsync(subscription);
    [CommoditySupport(typeof(IAirAudioCommodity), CommodityOperation.UnsubscribeEvent, "IsGestureControlDirtyChanged")]
    public Task RemoveIsGestureControlDirtyChangedEventAsync(CommodityEventSubscriptionId subscription, CancellationToken e) => _eventHandlers.RemoveEventAsync(subscription);
    /// <summary>
    /// The left and right gesture-dirty events follow the same per-side split as the connection
    /// events and need their own subscription ids to be removed.
    /// </summary>
    [CommoditySupport(typeof(IAirAudioCommodity), CommodityOperation.UnsubscribeEvent, "IsGestureControlDirtyLeftChanged")]
    public Task RemoveIsGestureControlDirtyLeftChangedEventAsync(CommodityEventSubscriptionId subscription, CancellationToken e) => _eventHandlers.RemoveEventAsync(subscription);
    /// <summary>
    /// To add a new event here, write a one-line delegation like the others; its attribute string
    /// must name that event, because nothing in the body distinguishes it.
    /// </summary>
    [CommoditySupport(typeof(IAirAudioCommodity), CommodityOperation.UnsubscribeEvent, "IsGestureControlDirtyRightChanged")]
    public Task RemoveIsGestureControlDirtyRightChangedEventAsync(CommodityEventSubscriptionId subscription, CancellationToken e) => _eventHandlers.RemoveEventAsync(subscription);

    /// <summary>
    /// Concurrent calls are allowed because each call builds its own formatter over a freshly
    /// fetched list and writes no shared state in this method.
    /// </summary>
    [ItemEnumerator(typeof(IAirAudioCommodity), AllowConcurrentCalls = true)]
    public Task<IEnumerable<ItemId>> ItemEnumeratorAsync(CancellationToken e)
    {
        // Before the filter manager exists, enumeration fails with an exception rather than
        // returning an empty list, so callers can tell "not ready" apart from "no devices".
        if (_deviceFilterManager == null)
        {
            throw new NotSupportedException("Client is not ready");
        }
        // The ids produced here are the same set that `SupportCheckerAsync` tests membership
        // against, so both methods agree on which items exist at a given moment.
        return Task.FromResult(new PeripheralListFormatter(PeripheralItem, _deviceFilterManager.GetPeripheralList()).GetItemIdList());
    }

    /// <summary>
    /// `memberName` and `operation` are ignored: an item either supports every member and operation
    /// on this interface or none, depending only on whether it is in the current item list.
    /// </summary>
    [OperationSupportChecker(typeof(IAirAudioCommodity), AllowConcurrentCalls = true)]
    public ValueTask<bool> SupportCheckerAsync(ItemId item, string memberName, CommodityOperation operation, CancellationToken e)
    {
        // Unlike the enumerator and the list getters, this check logs and answers false instead of
        // throwing, so an early support query reports "unsupported" rather than raising an error.
        if (_deviceFilterManager == null)
        {
            _log.Error("Client is not ready");
            return ValueTask.FromResult(false);
        }
        // The whole item-id list is rebuilt for each check, so the cost grows with the number of
        // peripherals. A device removed between enumeration and this call is reported as
        // unsupported.
        return ValueTask.FromResult(new PeripheralListFormatter(PeripheralItem, _deviceFilterManager.GetPeripheralList()).GetItemIdList().Contains(item));
    }

    // Operation

    [CommoditySupport(typeof(IAirAudioCommodity), CommodityOperation.Get, "DeviceItems", AllowConcurrentCalls = true)]
    public Task<string[]> GetDeviceItemsAsync(ItemId item, CancellationToken e)
    {
        // Same readiness guard as the enumerator: with no filter manager, the list cannot be built
        // and the call throws.
        if (_deviceFilterManager == null)
        {
            throw new NotSupportedException("Client is not ready");
        }
        // Only the aggregate peripheral item may ask for the device list, and the match is on its
        // string form. For example, a call made with an individual device's id throws
        // NotSupportedException here.
        if (item.ToString() != PeripheralItem)
        {
            throw new NotSupportedException($"Invalid Item: {item}");
        }
        // The formatter's string form of each device is returned as-is in a completed task; no I/O
        // happens, despite the async signature.
        return Task.FromResult(new PeripheralListFormatter(PeripheralItem, _deviceFilterManager.GetPeripheralList()).GetDeviceItems());
    }

    /// <summary>
    /// Extended counterpart of `DeviceItems`, guarded by the same two checks, which returns richer
    /// per-device data instead of strings.
    /// </summary>
    [CommoditySupport(typeof(IAirAudioCommodity), CommodityOperation.Get, "DeviceItemsEx", AllowConcurrentCalls = true)]
    public Task<JArray> GetDeviceItemsExAsync(ItemId item, CancellationToken e)
    {
        if (_deviceFilterManager == null)
        {
            throw new NotSupportedException("Client is not ready");
        }
        if (item.ToString() != PeripheralItem)
        {
            throw new NotSupportedException($"Invalid Item: {item}");
        }
        // `JArray.FromObject` serializes whatever `GetDeviceItemsEx` returns using Newtonsoft's
        // default settings, so the JSON shape follows that result's public members.
        return Task.FromResult(JArray.FromObject(new PeripheralListFormatter(PeripheralItem, _deviceFilterManager.GetPeripheralList()).GetDeviceItemsEx()));
    }

    /// <summary>
    /// This getter and the ones after it leave lookup, including what happens for an unknown or
    /// aggregate item, to `DeviceAt`. They add no readiness check of their own.
    /// </summary>
    [CommoditySupport(typeof(IAirAudioCommodity), CommodityOperation.Get, "InterfaceType", AllowConcurrentCalls = true)]
    public Task<DeviceInterfaceType> GetInterfaceTypeAsync(ItemId item, CancellationToken e) => Task.FromResult(DeviceAt(item).InterfaceType);

    [CommoditySupport(typeof(IAirAudioCommodity), CommodityOperation.Get, "DeviceName", AllowConcurrentCalls = true)]
    public Task<string> GetDeviceNameAsync(ItemId item, CancellationToken e) => Task.FromResult(DeviceAt(item).Name);

    /// <summary>
    /// The device id is converted to text with `ToString`, so its format is whatever that id type
    /// produces.
    /// </summary>
    [CommoditySupport(typeof(IAirAudioCommodity), CommodityOperation.Get, "DeviceId", AllowConcurrentCalls = true)]
    public Task<string> GetDeviceIdAsync(ItemId item, CancellationToken e) => Task.FromResult(DeviceAt(item).Id.ToString());

    /// <summary>
    /// The one per-device getter with its own item check, the reverse of the list getters: here the
    /// aggregate item is refused before `DeviceAt` is called.
    /// </summary>
    [CommoditySupport(typeof(IAirAudioCommodity), CommodityOperation.Get, "CloudDeviceType", AllowConcurrentCalls = true)]
    public Task<string> GetCloudDeviceTypeAsync(ItemId item, CancellationToken e)
    {
        if (item.ToString() == PeripheralItem)
        {
            throw new NotSupportedException($"Invalid Item: {item}");
        }
        var modelNumber = DeviceAt(item).ModelNumber;
        // An unknown model number is not an error: if `ModelToCloudTypeMap` has no entry for it,
        // the caller gets the text of `CloudDeviceType.None`. A mapped model gets its mapped
        // value's name.
        return Task.FromResult(ModelToCloudTypeMap.TryGetValue(modelNumber, out var cloudDeviceType) ? cloudDeviceType.ToString() : CloudDeviceType.None.ToString());
    }

    /// <summary>
    /// Returns the plugin id recorded on the resolved device, passed through unchanged.
    /// </summary>
    [CommoditySupport(typeof(IAirAudioCommodity), CommodityOperation.Get, "PluginId", AllowConcurrentCalls = true)]
    public Task<string> GetPluginIdAsync(ItemId item, CancellationToken e) => Task.FromResult(DeviceAt(item).PluginId);

    /// <summary>
    /// Returns the device's `ODMId` as an integer, with no conversion or check on its value.
    /// </summary>
    [CommoditySupport(typeof(IAirAudioCommodity), CommodityOperation.Get, "ODMId", AllowConcurrentCalls = true)]
    public Task<int> GetODMIdAsync(ItemId item, CancellationToken e) => Task.FromResult(DeviceAt(item).ODMId);
}
