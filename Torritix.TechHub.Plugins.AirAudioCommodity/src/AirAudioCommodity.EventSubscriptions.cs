/*
 * Exposes the air-audio commodity's event subscribe and unsubscribe operations by handing each
 * request to the shared _eventHandlers object. Each Add method registers a handler under a fixed
 * event-name string for the given item. That handler is a lambda that drops the sender and passes
 * only the event arguments to the caller's observer through OnNext. AddEventAsync returns a
 * CommodityEventSubscriptionId, and that id is what a caller later gives to a Remove method.
 * Remove methods pass only that id to RemoveEventAsync, so the name in their CommoditySupport
 * attribute plays no part in choosing what is removed.
 */
using Torritix.TechHub.Commodity.Peripheral;
using Torritix.TechHub.Common;
using Torritix.TechHub.Common.Attributes;
using Torritix.TechHub.Common.Peripheral;
using Torritix.TechHub.Common.PluginInterfaces.Commodity;
using Torritix.TechHub.Common.Utilities.BaseClasses;
using Torritix.TechHub.Peripheral.Common;
using Torritix.TechHub.Sdk.Common.Identifiers;
using System.Timers;

namespace Torritix.TechHub.Plugins
{
    public partial class AirAudioCommodity : BaseCommoditySupportPlugin
    {
        #region Events

        #region AncModeChanged

        /// <inheritdoc />
        [CommoditySupport(typeof(IAirAudioCommodity),
            CommodityOperation.Events,
            "AncModeChanged")]
        public Task<CommodityEventSubscriptionId> AddAncModeChangedEventAsync(ItemId item,
            IObserver<EventArgs> observer,
            CancellationToken e)
        {
            // The string literal, not the method name, decides which raised event reaches this
            // observer. The lambda discards the sender s and forwards only the args @as to
            // observer.OnNext.
            return _eventHandlers.AddEventAsync(item, "AncModeChanged", (s, @as) => observer.OnNext(@as));
        }

        #endregion
        #region AncGainChanged

        /// <inheritdoc />
        [CommoditySupport(typeof(IAirAudioCommodity),
            CommodityOperation.Events,
            "AncGainChanged")]
        public Task<CommodityEventSubscriptionId> AddAncGainChangedEventAsync(ItemId item,
            IObserver<EventArgs> observer,
            CancellationToken e)
        {
            // The lambda captures observer, so the observer stays reachable through this handler
            // for as long as _eventHandlers holds it.
            return _eventHandlers.AddEventAsync(item, "AncGainChanged", (s, @as) => observer.OnNext(@as));
        }

        #endregion
        #region WearDetectionChanged

        /// <inheritdoc />
        [CommoditySupport(typeof(IAirAudioCommodity),
            CommodityOperation.Events,
            "WearDetectionChanged")]
        public Task<CommodityEventSubscriptionId> AddWearDetectionChangedEventAsync(ItemId item,
            IObserver<EventArgs> observer,
            CancellationToken e)
        {
            // The EventArgs instance the handler receives is handed to OnNext as is, with no copy
            // or type conversion here.
            return _eventHandlers.AddEventAsync(item, "WearDetectionChanged", (s, @as) => observer.OnNext(@as));
        }

        #endregion
        #region IsWearDetectionMuteMicEnabledChanged

        /// <inheritdoc />
        [CommoditySupport(typeof(IAirAudioCommodity),
            CommodityOperation.Events,
            "IsWearDetectionMuteMicEnabledChanged")]
        public Task<CommodityEventSubscriptionId> AddIsWearDetectionMuteMicEnabledEventAsync(ItemId item,
            IObserver<EventArgs> observer,
            CancellationToken e)
        {
            // The method name lacks the Changed suffix, but the attribute and the AddEventAsync
            // call both use the full IsWearDetectionMuteMicEnabledChanged string. Renaming the
            // method alone does not change which event is subscribed.
            return _eventHandlers.AddEventAsync(item, "IsWearDetectionMuteMicEnabledChanged", (s, @as) => observer.OnNext(@as));
        }

        #endregion
        #region IsWearDetectionPauseMusicEnabledChanged

        /// <inheritdoc />
        [CommoditySupport(typeof(IAirAudioCommodity),
            CommodityOperation.Events,
            "IsWearDetectionPauseMusicEnabledChanged")]
        public Task<CommodityEventSubscriptionId> AddIsWearDetectionPauseMusicEnabledChangedEventAsync(ItemId item,
            IObserver<EventArgs> observer,
            CancellationToken e)
        {
            // The task from AddEventAsync is returned without await. Whatever result or fault it
            // carries reaches the caller unchanged, and this method adds no async state machine.
            return _eventHandlers.AddEventAsync(item, "IsWearDetectionPauseMusicEnabledChanged", (s, @as) => observer.OnNext(@as));
        }

        #endregion
        #region WearDetectionSensitivityChanged

        /// <inheritdoc />
        [CommoditySupport(typeof(IAirAudioCommodity),
            CommodityOperation.Events,
            "WearDetectionSensitivityChanged")]
        public Task<CommodityEventSubscriptionId> AddWearDetectionSensitivityChangedEventAsync(ItemId item,
            IObserver<EventArgs> observer,
            CancellationToken e)
        {
            // Args are forwarded as the EventArgs base type. Any value carried by a derived args
            // type has to be read by the observer, because this lambda does not inspect it.
            return _eventHandlers.AddEventAsync(item, "WearDetectionSensitivityChanged", (s, @as) => observer.OnNext(@as));
        }

        #endregion
        #region WearDetectionQuickPauseChanged

        /// <inheritdoc />
        [CommoditySupport(typeof(IAirAudioCommodity),
            CommodityOperation.Events,
            "WearDetectionQuickPauseChanged")]
        public Task<CommodityEventSubscriptionId> AddWearDetectionQuickPauseChangedEventAsync(ItemId item,
            IObserver<EventArgs> observer,
            CancellationToken e)
        {
            // item selects the device and the literal selects the event. OnNext is called once for
            // each invocation of the handler.
            return _eventHandlers.AddEventAsync(item, "WearDetectionQuickPauseChanged", (s, @as) => observer.OnNext(@as));
        }

        #endregion
        #region IsWearDetectionAnswerCallsEnabledChanged

        /// <inheritdoc />
        [CommoditySupport(typeof(IAirAudioCommodity),
            CommodityOperation.Events,
            "IsWearDetectionAnswerCallsEnabledChanged")]
        public Task<CommodityEventSubscriptionId> AddIsWearDetectionAnswerCallsEnabledChangedEventAsync(ItemId item,
            IObserver<EventArgs> observer,
            CancellationToken e)
        {
            // Only OnNext is ever called on the observer here. An observer that waits for
            // OnCompleted or OnError before cleaning up gets neither through this subscription.
            return _eventHandlers.AddEventAsync(item, "IsWearDetectionAnswerCallsEnabledChanged", (s, @as) => observer.OnNext(@as));
        }

        #endregion
        #region IsBoomMicSupportedChanged

        /// <inheritdoc />
        [CommoditySupport(typeof(IAirAudioCommodity),
            CommodityOperation.Events,
            "IsBoomMicSupportedChanged")]
        public Task<CommodityEventSubscriptionId> AddIsBoomMicSupportedChangedEventAsync(ItemId item,
            IObserver<EventArgs> observer,
            CancellationToken e)
        {
            // item is passed to AddEventAsync untouched, with no validation in this method.
            return _eventHandlers.AddEventAsync(item, "IsBoomMicSupportedChanged", (s, @as) => observer.OnNext(@as));
        }

        #endregion
        #region BoomMicChanged

        /// <inheritdoc />
        [CommoditySupport(typeof(IAirAudioCommodity),
            CommodityOperation.Events,
            "BoomMicChanged")]
        public Task<CommodityEventSubscriptionId> AddBoomMicChangedEventAsync(ItemId item,
            IObserver<EventArgs> observer,
            CancellationToken e)
        {
            // A null observer is not rejected here. The lambda would throw NullReferenceException
            // only when it is invoked for a raised event.
            return _eventHandlers.AddEventAsync(item, "BoomMicChanged", (s, @as) => observer.OnNext(@as));
        }

        #endregion
        #region SerialNumberChanged

        /// <inheritdoc />
        [CommoditySupport(typeof(IAirAudioCommodity),
            CommodityOperation.Events,
            "SerialNumberChanged")]
        public Task<CommodityEventSubscriptionId> AddSerialNumberChangedEventAsync(ItemId item,
            IObserver<EventArgs> observer,
            CancellationToken e)
        {
            // The device serial number and the case serial number are separate names. To follow
            // both values, subscribe to this event and to SerialNumberCaseChanged.
            return _eventHandlers.AddEventAsync(item, "SerialNumberChanged", (s, @as) => observer.OnNext(@as));
        }

        #endregion
        #region SerialNumberCaseChanged

        /// <inheritdoc />
        [CommoditySupport(typeof(IAirAudioCommodity),
            CommodityOperation.Events,
            "SerialNumberCaseChanged")]
        public Task<CommodityEventSubscriptionId> AddSerialNumberCaseChangedEventAsync(ItemId item,
            IObserver<EventArgs> observer,
            CancellationToken e)
        {
            // An observer registered here receives only events raised under this exact name, not
            // SerialNumberChanged ones.
            return _eventHandlers.AddEventAsync(item, "SerialNumberCaseChanged", (s, @as) => observer.OnNext(@as));
        }

        #endregion
        #region IsAutoPowerOffEnabledChanged

        /// <inheritdoc />
        [CommoditySupport(typeof(IAirAudioCommodity),
            CommodityOperation.Events,
            "IsAutoPowerOffEnabledChanged")]
        public Task<CommodityEventSubscriptionId> AddIsAutoPowerOffEnabledChangedEventAsync(ItemId item,
            IObserver<EventArgs> observer,
            CancellationToken e)
        {
            // The subscription id inside the returned task is the only handle for undoing this
            // registration, so the caller must keep it for a Remove call.
            return _eventHandlers.AddEventAsync(item, "IsAutoPowerOffEnabledChanged", (s, @as) => observer.OnNext(@as));
        }

        #endregion
        #region AutoPowerOffIntervalChanged

        /// <inheritdoc />
        [CommoditySupport(typeof(IAirAudioCommodity),
            CommodityOperation.Events,
            "AutoPowerOffIntervalChanged")]
        public Task<CommodityEventSubscriptionId> AddAutoPowerOffIntervalChangedEventAsync(ItemId item,
            IObserver<EventArgs> observer,
            CancellationToken e)
        {
            // This name is separate from IsAutoPowerOffEnabledChanged. An observer of one receives
            // nothing raised under the other.
            return _eventHandlers.AddEventAsync(item, "AutoPowerOffIntervalChanged", (s, @as) => observer.OnNext(@as));
        }

        #endregion
        #region GestureControlAssignedActionChanged

        /// <inheritdoc />
        [CommoditySupport(typeof(IAirAudioCommodity),
            CommodityOperation.Events,
            "GestureControlAssignedActionChanged")]
        public Task<CommodityEventSubscriptionId> AddGestureControlAssignedActionChangedEventAsync(ItemId item,
            IObserver<EventArgs> observer,
            CancellationToken e)
        {
            // The sender s is dropped, so an observer that needs to know the device must keep the
            // item it subscribed with.
            return _eventHandlers.AddEventAsync(item, "GestureControlAssignedActionChanged", (s, @as) => observer.OnNext(@as));
        }

        #endregion
        #region IsConnectedChanged

        /// <inheritdoc />
        [CommoditySupport(typeof(IAirAudioCommodity),
            CommodityOperation.Events,
            "IsConnectedChanged")]
        public Task<CommodityEventSubscriptionId> AddIsConnectedChangedEventAsync(ItemId item,
            IObserver<EventArgs> observer,
            CancellationToken e)
        {
            // This combined connection event is separate from the left and right variants below,
            // and each needs its own subscription.
            return _eventHandlers.AddEventAsync(item, "IsConnectedChanged", (s, @as) => observer.OnNext(@as));
        }

        #endregion
        #region IsConnectedLeftChanged

        /// <inheritdoc />
        [CommoditySupport(typeof(IAirAudioCommodity),
            CommodityOperation.Events,
            "IsConnectedLeftChanged")]
        public Task<CommodityEventSubscriptionId> AddIsConnectedLeftChangedEventAsync(ItemId item,
            IObserver<EventArgs> observer,
            CancellationToken e)
        {
            // Left-side connection changes are forwarded the same way as IsConnectedRightChanged.
            return _eventHandlers.AddEventAsync(item, "IsConnectedLeftChanged", (s, @as) => observer.OnNext(@as));
        }

        #endregion
        #region IsConnectedRightChanged

        /// <inheritdoc />
        [CommoditySupport(typeof(IAirAudioCommodity),
            CommodityOperation.Events,
            "IsConnectedRightChanged")]
        public Task<CommodityEventSubscriptionId> AddIsConnectedRightChangedEventAsync(ItemId item,
            IObserver<EventArgs> observer,
            CancellationToken e)
        {
            // Nothing at compile time ties this literal to the attribute's string. A typo in
            // either one goes unnoticed by the compiler.
            return _eventHandlers.AddEventAsync(item, "IsConnectedRightChanged", (s, @as) => observer.OnNext(@as));
        }

        #endregion
        #region IsMultipleWiredAudioConnectedChanged

        /// <inheritdoc />
        [CommoditySupport(typeof(IAirAudioCommodity),
            CommodityOperation.Events,
            "IsMultipleWiredAudioConnectedChanged")]
        public Task<CommodityEventSubscriptionId> AddIsMultipleWiredAudioConnectedChangedEventAsync(ItemId item,
            IObserver<EventArgs> observer,
            CancellationToken e)
        {
            // A new lambda is created on each call. Subscribing one observer twice therefore gives
            // AddEventAsync two distinct handler delegates.
            return _eventHandlers.AddEventAsync(item, "IsMultipleWiredAudioConnectedChanged", (s, @as) => observer.OnNext(@as));
        }

        #endregion
        #region DeviceHandleIdChanged

        /// <inheritdoc />
        [CommoditySupport(typeof(IAirAudioCommodity),
            CommodityOperation.Events,
            "DeviceHandleIdChanged")]
        public Task<CommodityEventSubscriptionId> AddDeviceHandleIdChangedEventAsync(ItemId item,
            IObserver<EventArgs> observer,
            CancellationToken e)
        {
            // To unsubscribe from handle-id changes later, use the returned id, not the observer.
            return _eventHandlers.AddEventAsync(item, "DeviceHandleIdChanged", (s, @as) => observer.OnNext(@as));
        }

        #endregion
        #region IsAutoPowerOffSupportedChanged

        /// <inheritdoc />
        [CommoditySupport(typeof(IAirAudioCommodity),
            CommodityOperation.Events,
            "IsAutoPowerOffSupportedChanged")]
        public Task<CommodityEventSubscriptionId> AddIsAutoPowerOffSupportedChangedEventAsync(ItemId item,
            IObserver<EventArgs> observer,
            CancellationToken e)
        {
            // This support flag is a separate name from IsAutoPowerOffEnabledChanged and
            // AutoPowerOffIntervalChanged, and each takes its own subscription.
            return _eventHandlers.AddEventAsync(item, "IsAutoPowerOffSupportedChanged", (s, @as) => observer.OnNext(@as));
        }

        #endregion
        #region FirmwareVersionCaseChanged

        /// <inheritdoc />
        [CommoditySupport(typeof(IAirAudioCommodity),
            CommodityOperation.Events,
            "FirmwareVersionCaseChanged")]
        public Task<CommodityEventSubscriptionId> AddFirmwareVersionCaseChangedEventAsync(ItemId item,
            IObserver<EventArgs> observer,
            CancellationToken e)
        {
            // Case firmware-version changes are registered under this name alone. An observer here
            // receives no other firmware event.
            return _eventHandlers.AddEventAsync(item, "FirmwareVersionCaseChanged", (s, @as) => observer.OnNext(@as));
        }

        #endregion
        #region IsGestureControlDirtyChanged

        /// <inheritdoc />
        [CommoditySupport(typeof(IAirAudioCommodity),
            CommodityOperation.Events,
            "IsGestureControlDirtyChanged")]
        public Task<CommodityEventSubscriptionId> AddIsGestureControlDirtyChangedEventAsync(ItemId item,
            IObserver<EventArgs> observer,
            CancellationToken e)
        {
            // The combined dirty flag has its own name. The left and right flags below are
            // separate events with separate subscriptions.
            return _eventHandlers.AddEventAsync(item, "IsGestureControlDirtyChanged", (s, @as) => observer.OnNext(@as));
        }

        #endregion
        #region IsGestureControlDirtyLeftChanged

        /// <inheritdoc />
        [CommoditySupport(typeof(IAirAudioCommodity),
            CommodityOperation.Events,
            "IsGestureControlDirtyLeftChanged")]
        public Task<CommodityEventSubscriptionId> AddIsGestureControlDirtyLeftChangedEventAsync(ItemId item,
            IObserver<EventArgs> observer,
            CancellationToken e)
        {
            // The left gesture-control dirty flag is forwarded exactly like the combined flag.
            return _eventHandlers.AddEventAsync(item, "IsGestureControlDirtyLeftChanged", (s, @as) => observer.OnNext(@as));
        }

        #endregion
        #region IsGestureControlDirtyRightChanged

        /// <inheritdoc />
        [CommoditySupport(typeof(IAirAudioCommodity),
            CommodityOperation.Events,
            "IsGestureControlDirtyRightChanged")]
        public Task<CommodityEventSubscriptionId> AddIsGestureControlDirtyRightChangedEventAsync(ItemId item,
            IObserver<EventArgs> observer,
            CancellationToken e)
        {
            // Every Add method in this class repeats the same lambda form. Changing how args reach
            // observers means editing each one of them.
            return _eventHandlers.AddEventAsync(item, "IsGestureControlDirtyRightChanged", (s, @as) => observer.OnNext(@as));
        }

        #endregion
        #endregion

        #region Remove

        #region Connected

        /// <inheritdoc />
        [CommoditySupport(typeof(IAirAudioCommodity),
            CommodityOperation.Remove,
            "Connected")]
        public Task RemoveConnectedEventAsync(CommodityEventSubscriptionId subscription, CancellationToken e)
        {
            // Only the subscription id is passed. The attribute's Connected name does not reach
            // RemoveEventAsync, so the id alone decides what is removed.
            return _eventHandlers.RemoveEventAsync(subscription);
        }

        #endregion

        #region Disconnected

        /// <inheritdoc />
        [CommoditySupport(typeof(IAirAudioCommodity),
            CommodityOperation.Remove,
            "Disconnected")]
        public Task RemoveDisconnectedEventAsync(CommodityEventSubscriptionId subscription, CancellationToken e)
        {
            // The body is identical to every other Remove method here. An id obtained from a
            // different event's Add method still goes to the same RemoveEventAsync call.
            return _eventHandlers.RemoveEventAsync(subscription);
        }

        #endregion
        #region PeripheralServiceStatusChanged

        /// <inheritdoc />
        [CommoditySupport(typeof(IAirAudioCommodity),
            CommodityOperation.Remove,
            "PeripheralServiceStatusChanged")]
        public Task RemovePeripheralServiceStatusChangedEventAsync(CommodityEventSubscriptionId subscription, CancellationToken e)
        {
            // The task from RemoveEventAsync is returned directly, so the removal's completion or
            // failure reaches the caller unchanged.
            return _eventHandlers.RemoveEventAsync(subscription);
        }

        #endregion
        #region FirmwareVersionChanged

        /// <inheritdoc />
        [CommoditySupport(typeof(IAirAudioCommodity),
            CommodityOperation.Remove,
            "FirmwareVersionChanged")]
        public Task RemoveFirmwareVersionChangedEventAsync(CommodityEventSubscriptionId subscription, CancellationToken e)
        {
            // No check here ties subscription to a firmware event; it is passed through as given.
            return _eventHandlers.RemoveEventAsync(subscription);
        }

        #endregion
        #region BatteryLevelChanged

        /// <inheritdoc />
        [CommoditySupport(typeof(IAirAudioCommodity),
            CommodityOperation.Remove,
            "BatteryLevelChanged")]
        public Task RemoveBatteryLevelChangedEventAsync(CommodityEventSubscriptionId subscription, CancellationToken e)
        {
            // This method does not decide what happens for an id that was already removed or never
            // issued. RemoveEventAsync does.
            return _eventHandlers.RemoveEventAsync(subscription);
        }

        #endregion
        #region BatteryStatusChanged

        /// <inheritdoc />
        [CommoditySupport(typeof(IAirAudioCommodity),
            CommodityOperation.Remove,
            "BatteryStatusChanged")]
        public Task RemoveBatteryStatusChangedEventAsync(CommodityEventSubscriptionId subscription, CancellationToken e)
        {
            // Battery status and battery level subscriptions go through the same id-only path, and
            // nothing here tells them apart.
            return _eventHandlers.RemoveEventAsync(subscription);
        }

        #endregion
        #region BatteryLevelLeftChanged

        /// <inheritdoc />
        [CommoditySupport(typeof(IAirAudioCommodity),
            CommodityOperation.Remove,
            "BatteryLevelLeftChanged")]
        public Task RemoveBatteryLevelLeftChangedEventAsync(CommodityEventSubscriptionId subscription, CancellationToken e)
        {
            // The CommoditySupport name labels this method for the left battery level. The id
            // picks the subscription.
            return _eventHandlers.RemoveEventAsync(subscription);
        }

        #endregion
        #region BatteryLevelRightChanged

        /// <inheritdoc />
        [CommoditySupport(typeof(IAirAudioCommodity),
            CommodityOperation.Remove,
            "BatteryLevelRightChanged")]
        public Task RemoveBatteryLevelRightChangedEventAsync(CommodityEventSubscriptionId subscription, CancellationToken e)
        {
            // The body is the same as the left battery level removal. Only the attribute's name
            // string differs.
            return _eventHandlers.RemoveEventAsync(subscription);
        }

        #endregion
        #region BatteryLevelCaseChanged

        /// <inheritdoc />
        [CommoditySupport(typeof(IAirAudioCommodity),
            CommodityOperation.Remove,
            "BatteryLevelCaseChanged")]
        public Task RemoveBatteryLevelCaseChangedEventAsync(CommodityEventSubscriptionId subscription, CancellationToken e)
        {
            // Case battery level removal follows the same path. subscription reaches
            // RemoveEventAsync exactly as the caller supplied it.
            return _eventHandlers.RemoveEventAsync(subscription);
        }

        #endregion
        #region BatteryStatusLeftChanged

        /// <inheritdoc />
        [CommoditySupport(typeof(IAirAudioCommodity),
            CommodityOperation.Remove,
            "BatteryStatusLeftChanged")]
        public Task RemoveBatteryStatusLeftChangedEventAsync(CommodityEventSubscriptionId subscription, CancellationToken e)
        {
            // Left battery status removal. The operation kind in the attribute is Remove, which is
            // what sets these methods apart from the Events-tagged Add methods.
            return _eventHandlers.RemoveEventAsync(subscription);
        }

        #endregion
        #region BatteryStatusRightChanged

        /// <inheritdoc />
        [CommoditySupport(typeof(IAirAudioCommodity),
            CommodityOperation.Remove,
            "BatteryStatusRightChanged")]
        public Task RemoveBatteryStatusRightChangedEventAsync(CommodityEventSubscriptionId subscription, CancellationToken e)
        {
            // Right battery status removal goes straight to RemoveEventAsync with no extra
            // bookkeeping in this class.
            return _eventHandlers.RemoveEventAsync(subscription);
        }

        #endregion
        #region BatteryStatusCaseChanged

        /// <inheritdoc />
        [CommoditySupport(typeof(IAirAudioCommodity),
            CommodityOperation.Remove,
            "BatteryStatusCaseChanged")]
        public Task RemoveBatteryStatusCaseChangedEventAsync(CommodityEventSubscriptionId subscription, CancellationToken e)
        {
            // Case battery status removal. Like every Remove here, it keeps no state of its own
            // about subscriptions.
            return _eventHandlers.RemoveEventAsync(subscription);
        }

        #endregion
        #region PairedHostNameChanged

        /// <inheritdoc />
        [CommoditySupport(typeof(IAirAudioCommodity),
            CommodityOperation.Remove,
            "PairedHostNameChanged")]
        public Task RemovePairedHostNameChangedEventAsync(CommodityEventSubscriptionId subscription, CancellationToken e)
        {
            // Paired host name removal is id-only. The name in the attribute does not reach
            // RemoveEventAsync.
            return _eventHandlers.RemoveEventAsync(subscription);
        }

        #endregion
        #region InstanceNumberChanged

        /// <inheritdoc />
        [CommoditySupport(typeof(IAirAudioCommodity),
            CommodityOperation.Remove,
            "InstanceNumberChanged")]
        public Task RemoveInstanceNumberChangedEventAsync(CommodityEventSubscriptionId subscription, CancellationToken e)
        {
            // Instance number removal returns the task from RemoveEventAsync without awaiting it.
            return _eventHandlers.RemoveEventAsync(subscription);
        }

        #endregion
        #region IsReadyChanged

        /// <inheritdoc />
        [CommoditySupport(typeof(IAirAudioCommodity),
            CommodityOperation.Remove,
            "IsReadyChanged")]
        public Task RemoveIsReadyChangedEventAsync(CommodityEventSubscriptionId subscription, CancellationToken e)
        {
            // IsReady removal ends the Remove group. Adding a new removable event means adding a
            // method of this shape with its own CommoditySupport name.
            return _eventHandlers.RemoveEventAsync(subscription);
        }

        #endregion
        #endregion
    }
}
