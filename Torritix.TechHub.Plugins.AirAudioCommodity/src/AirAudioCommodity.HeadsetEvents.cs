/*
 * Turns headset state changes into commodity events and lets callers subscribe to those events by
 * name. Each private On…Changed method takes one new value and the device's Id converted to a
 * string, wraps them in an event-specific args object, and passes that object with the device and
 * an event name to InvokeEvent. Each public Add…Async method carries a CommoditySupport attribute
 * naming IAirAudioCommodity, the EnableEventSubscription operation and one event. It registers a
 * handler under that event name with the shared _eventHandlers field and returns the resulting
 * subscription id task. Both the raising side and the subscribing side build event names with
 * nameof over IAirAudioCommodity members, so the same member always yields the same string.
 */
using Torritix.TechHub.Commodity.Peripheral;
using Torritix.TechHub.Common.Attributes;
using Torritix.TechHub.Common.Peripheral;
using Torritix.TechHub.Common.PluginInterfaces.Commodity;
using Torritix.TechHub.Common.Utilities.BaseClasses;
using Torritix.TechHub.Sdk.Common.Identifiers;
using JalraRix.DPeM.Broker;
using System;
using System.Threading;
using System.Threading.Tasks;
using static Torritix.TechHub.Common.Utilities.BaseClasses.BaseCommoditySupport;

namespace Torritix.TechHub.Plugins
{
    public partial class AirAudioCommodity
        : BaseCommoditySupportPlugin
    {
        /// <summary>
        /// Raises SelectedPresetChanged with an int preset value. The value is not range-checked
        /// here and is passed through as received, so a preset of 3 reaches the args as 3.
        /// </summary>
        private void OnSelectedPresetChanged(ILogicalDeviceHeadset device, int newSelectedPreset)
        {
            // nameof is evaluated at compile time to the bare member name, here
            // SelectedPresetChanged. Renaming that interface member therefore changes the event
            // key everywhere it is written this way.
            InvokeEvent<SelectedPresetChangedArgs>(device, nameof(IAirAudioCommodity.SelectedPresetChanged), new SelectedPresetChangedArgs(device.Id.ToString(), newSelectedPreset));
        }

        /// <summary>
        /// Like the other bool notifications in this file, this forwards the new flag without
        /// comparing it to a previous value. If the caller invokes it twice with false, two events
        /// are raised.
        /// </summary>
        private void OnVoiceGuidanceChanged(ILogicalDeviceHeadset device, bool newVoiceGuidance)
        {
            // The device itself goes to InvokeEvent as the first argument, but the args object
            // carries only its Id as a string. Code that reads the args gets an identifier, not
            // the device instance.
            InvokeEvent<VoiceGuidanceChangedArgs>(device, nameof(IAirAudioCommodity.VoiceGuidanceChanged), new VoiceGuidanceChangedArgs(device.Id.ToString(), newVoiceGuidance));
        }

        private void OnBusyLightChanged(ILogicalDeviceHeadset device, bool newBusyLight)
        {
            InvokeEvent<BusyLightChangedArgs>(device, nameof(IAirAudioCommodity.BusyLightChanged), new BusyLightChangedArgs(device.Id.ToString(), newBusyLight));
        }

        private void OnSidetoneChanged(ILogicalDeviceHeadset device, bool newSidetone)
        {
            InvokeEvent<SidetoneChangedArgs>(device, nameof(IAirAudioCommodity.SidetoneChanged), new SidetoneChangedArgs(device.Id.ToString(), newSidetone));
        }

        /// <summary>
        /// Uses the same device-id-plus-value pattern for the MicNCIncoming flag. It is raised
        /// under a different event name from MicNoiseCancellationChanged below, so the two keys
        /// stay distinct.
        /// </summary>
        private void OnMicNCIncomingChanged(ILogicalDeviceHeadset device, bool newMicNCIncoming)
        {
            InvokeEvent<MicNCIncomingChangedArgs>(device, nameof(IAirAudioCommodity.MicNCIncomingChanged), new MicNCIncomingChangedArgs(device.Id.ToString(), newMicNCIncoming));
        }

        private void OnMicNoiseCancellationChanged(ILogicalDeviceHeadset device, bool newMicNoiseCancellation)
        {
            InvokeEvent<MicNoiseCancellationChangedArgs>(device, nameof(IAirAudioCommodity.MicNoiseCancellationChanged), new MicNoiseCancellationChangedArgs(device.Id.ToString(), newMicNoiseCancellation));
        }

        /// <summary>
        /// IsDirtyChanged and the three IsGestureControlDirty variants further down are separate
        /// event names, each with its own args type. A whole-device dirty flag and the per-side
        /// gesture flags therefore travel independently.
        /// </summary>
        private void OnIsDirtyChanged(ILogicalDeviceHeadset device, bool newIsDirty)
        {
            InvokeEvent<IsDirtyChangedArgs>(device, nameof(IAirAudioCommodity.IsDirtyChanged), new IsDirtyChangedArgs(device.Id.ToString(), newIsDirty));
        }

        /// <summary>
        /// The matching AddIsReadyChangedEventAsync below registers under the same
        /// nameof(IAirAudioCommodity.IsReadyChanged) string used here.
        /// </summary>
        private void OnIsReadyChanged(ILogicalDeviceHeadset device, bool newIsReady)
        {
            InvokeEvent<IsReadyChangedArgs>(device, nameof(IAirAudioCommodity.IsReadyChanged), new IsReadyChangedArgs(device.Id.ToString(), newIsReady));
        }

        /// <summary>
        /// Reports connection state for the device as a whole. The Left and Right variants that
        /// follow report each side under its own method and event name.
        /// </summary>
        private void OnIsConnectedChanged(ILogicalDeviceHeadset device, bool newIsConnected)
        {
            InvokeEvent<IsConnectedChangedArgs>(device, nameof(IAirAudioCommodity.IsConnectedChanged), new IsConnectedChangedArgs(device.Id.ToString(), newIsConnected));
        }

        private void OnIsConnectedLeftChanged(ILogicalDeviceHeadset device, bool newIsConnectedLeft)
        {
            InvokeEvent<IsConnectedLeftChangedArgs>(device, nameof(IAirAudioCommodity.IsConnectedLeftChanged), new IsConnectedLeftChangedArgs(device.Id.ToString(), newIsConnectedLeft));
        }

        private void OnIsConnectedRightChanged(ILogicalDeviceHeadset device, bool newIsConnectedRight)
        {
            InvokeEvent<IsConnectedRightChangedArgs>(device, nameof(IAirAudioCommodity.IsConnectedRightChanged), new IsConnectedRightChangedArgs(device.Id.ToString(), newIsConnectedRight));
        }

        /// <summary>
        /// The args type here is IsMultipleWiredHeadsetsConnectedChangedArgs while the event name
        /// is IsMultipleWiredAudioConnectedChanged. A text search for one of the two names will not
        /// find the other.
        /// </summary>
        private void OnIsMultipleWiredAudioConnectedChanged(ILogicalDeviceHeadset device, bool newIsMultipleWiredAudioConnected)
        {
            InvokeEvent<IsMultipleWiredHeadsetsConnectedChangedArgs>(device, nameof(IAirAudioCommodity.IsMultipleWiredAudioConnectedChanged), new IsMultipleWiredHeadsetsConnectedChangedArgs(device.Id.ToString(), newIsMultipleWiredAudioConnected));
        }

        /// <summary>
        /// One of the two methods that carry an int rather than a bool. The new handle id is copied
        /// into the args as given, so an id of 0 or a negative number is forwarded unchanged.
        /// </summary>
        private void OnDeviceHandleIdChanged(ILogicalDeviceHeadset device, int newDeviceHandleId)
        {
            InvokeEvent<DeviceHandleIdChangedArgs>(device, nameof(IAirAudioCommodity.DeviceHandleIdChanged), new DeviceHandleIdChangedArgs(device.Id.ToString(), newDeviceHandleId));
        }

        private void OnIsAutoPowerOffSupportedChanged(ILogicalDeviceHeadset device, bool newIsAutoPowerOffSupported)
        {
            InvokeEvent<IsAutoPowerOffSupportedChangedArgs>(device, nameof(IAirAudioCommodity.IsAutoPowerOffSupportedChanged), new IsAutoPowerOffSupportedChangedArgs(device.Id.ToString(), newIsAutoPowerOffSupported));
        }

        /// <summary>
        /// First of three gesture-control dirty events: overall, then Left, then Right. Each is
        /// raised under its own name.
        /// </summary>
        private void OnIsGestureControlDirtyChanged(ILogicalDeviceHeadset device, bool newIsGestureControlDirty)
        {
            InvokeEvent<IsGestureControlDirtyChangedArgs>(device, nameof(IAirAudioCommodity.IsGestureControlDirtyChanged), new IsGestureControlDirtyChangedArgs(device.Id.ToString(), newIsGestureControlDirty));
        }

        private void OnIsGestureControlDirtyLeftChanged(ILogicalDeviceHeadset device, bool newIsGestureControlDirtyLeft)
        {
            InvokeEvent<IsGestureControlDirtyLeftChangedArgs>(device, nameof(IAirAudioCommodity.IsGestureControlDirtyLeftChanged), new IsGestureControlDirtyLeftChangedArgs(device.Id.ToString(), newIsGestureControlDirtyLeft));
        }

        /// <summary>
        /// Right-side counterpart of the two methods above. All three build their args from
        /// device.Id.ToString(), so each event identifies the device by the same string form.
        /// </summary>
        private void OnIsGestureControlDirtyRightChanged(ILogicalDeviceHeadset device, bool newIsGestureControlDirtyRight)
        {
            InvokeEvent<IsGestureControlDirtyRightChangedArgs>(device, nameof(IAirAudioCommodity.IsGestureControlDirtyRightChanged), new IsGestureControlDirtyRightChangedArgs(device.Id.ToString(), newIsGestureControlDirtyRight));
        }

        /// <summary>
        /// The attribute's third argument and the key passed to AddEventAsync are the same nameof
        /// expression. When adding another subscription method, keep them identical so the declared
        /// event and the registered handler refer to the same name.
        /// </summary>
        [CommoditySupport(typeof(IAirAudioCommodity), CommodityOperation.EnableEventSubscription, nameof(IAirAudioCommodity.Connected))]
        public Task<CommodityEventSubscriptionId> AddConnectedAsync(ItemId item, IObserver<EventArgs> observer, CancellationToken e)
        {
            // The lambda discards the sender s and passes only args to observer.OnNext. Nothing in
            // these methods calls OnCompleted or OnError on the observer. Because the method is
            // not async, the task from AddEventAsync is returned as is; an exception thrown
            // synchronously by AddEventAsync reaches the caller directly instead of being stored
            // in a task.
            return _eventHandlers.AddEventAsync(item, nameof(IAirAudioCommodity.Connected), (s, args) => observer.OnNext(args));
        }

        [CommoditySupport(typeof(IAirAudioCommodity), CommodityOperation.EnableEventSubscription, nameof(IAirAudioCommodity.Disconnected))]
        public Task<CommodityEventSubscriptionId> AddDisconnectedAsync(ItemId item, IObserver<EventArgs> observer, CancellationToken e)
        {
            // Same registration as Connected, using the Disconnected key. The observer sees
            // whatever it receives typed only as EventArgs, so consumers must cast to read
            // event-specific data.
            return _eventHandlers.AddEventAsync(item, nameof(IAirAudioCommodity.Disconnected), (s, args) => observer.OnNext(args));
        }

        [CommoditySupport(typeof(IAirAudioCommodity), CommodityOperation.EnableEventSubscription, nameof(IAirAudioCommodity.PeripheralServiceStatusChanged))]
        public Task<CommodityEventSubscriptionId> AddPeripheralServiceStatusChangedEventAsync(ItemId item, IObserver<EventArgs> observer, CancellationToken e)
        {
            // The item argument goes to AddEventAsync unchanged, alongside the event name. It is
            // the only value here, besides the observer, that distinguishes one subscription from
            // another.
            return _eventHandlers.AddEventAsync(item, nameof(IAirAudioCommodity.PeripheralServiceStatusChanged), (s, args) => observer.OnNext(args));
        }

        [CommoditySupport(typeof(IAirAudioCommodity), CommodityOperation.EnableEventSubscription, nameof(IAirAudioCommodity.FirmwareVersionChanged))]
        public Task<CommodityEventSubscriptionId> AddFirmwareVersionChangedEventAsync(ItemId item, IObserver<EventArgs> observer, CancellationToken e)
        {
            return _eventHandlers.AddEventAsync(item, nameof(IAirAudioCommodity.FirmwareVersionChanged), (s, args) => observer.OnNext(args));
        }

        /// <summary>
        /// Battery events come in overall, Left, Right and Case forms for both level and status,
        /// which makes eight methods with eight distinct event names. Subscribing to
        /// BatteryLevelChanged alone does not register for the per-side or case keys.
        /// </summary>
        [CommoditySupport(typeof(IAirAudioCommodity), CommodityOperation.EnableEventSubscription, nameof(IAirAudioCommodity.BatteryLevelChanged))]
        public Task<CommodityEventSubscriptionId> AddBatteryLevelChangedEventAsync(ItemId item, IObserver<EventArgs> observer, CancellationToken e)
        {
            return _eventHandlers.AddEventAsync(item, nameof(IAirAudioCommodity.BatteryLevelChanged), (s, args) => observer.OnNext(args));
        }

        [CommoditySupport(typeof(IAirAudioCommodity), CommodityOperation.EnableEventSubscription, nameof(IAirAudioCommodity.BatteryStatusChanged))]
        public Task<CommodityEventSubscriptionId> AddBatteryStatusChangedEventAsync(ItemId item, IObserver<EventArgs> observer, CancellationToken e)
        {
            return _eventHandlers.AddEventAsync(item, nameof(IAirAudioCommodity.BatteryStatusChanged), (s, args) => observer.OnNext(args));
        }

        [CommoditySupport(typeof(IAirAudioCommodity), CommodityOperation.EnableEventSubscription, nameof(IAirAudioCommodity.BatteryLevelLeftChanged))]
        public Task<CommodityEventSubscriptionId> AddBatteryLevelLeftChangedEventAsync(ItemId item, IObserver<EventArgs> observer, CancellationToken e)
        {
            // Per-side battery level, registered under its own key. A subscriber that wants both
            // earbuds must call this method and the Right variant below.
            return _eventHandlers.AddEventAsync(item, nameof(IAirAudioCommodity.BatteryLevelLeftChanged), (s, args) => observer.OnNext(args));
        }

        [CommoditySupport(typeof(IAirAudioCommodity), CommodityOperation.EnableEventSubscription, nameof(IAirAudioCommodity.BatteryLevelRightChanged))]
        public Task<CommodityEventSubscriptionId> AddBatteryLevelRightChangedEventAsync(ItemId item, IObserver<EventArgs> observer, CancellationToken e)
        {
            return _eventHandlers.AddEventAsync(item, nameof(IAirAudioCommodity.BatteryLevelRightChanged), (s, args) => observer.OnNext(args));
        }

        [CommoditySupport(typeof(IAirAudioCommodity), CommodityOperation.EnableEventSubscription, nameof(IAirAudioCommodity.BatteryLevelCaseChanged))]
        public Task<CommodityEventSubscriptionId> AddBatteryLevelCaseChangedEventAsync(ItemId item, IObserver<EventArgs> observer, CancellationToken e)
        {
            // Case battery level uses a separate key from the earbud levels. Its registration
            // follows the same pattern: name, handler, returned subscription id task.
            return _eventHandlers.AddEventAsync(item, nameof(IAirAudioCommodity.BatteryLevelCaseChanged), (s, args) => observer.OnNext(args));
        }

        [CommoditySupport(typeof(IAirAudioCommodity), CommodityOperation.EnableEventSubscription, nameof(IAirAudioCommodity.BatteryStatusLeftChanged))]
        public Task<CommodityEventSubscriptionId> AddBatteryStatusLeftChangedEventAsync(ItemId item, IObserver<EventArgs> observer, CancellationToken e)
        {
            return _eventHandlers.AddEventAsync(item, nameof(IAirAudioCommodity.BatteryStatusLeftChanged), (s, args) => observer.OnNext(args));
        }

        [CommoditySupport(typeof(IAirAudioCommodity), CommodityOperation.EnableEventSubscription, nameof(IAirAudioCommodity.BatteryStatusRightChanged))]
        public Task<CommodityEventSubscriptionId> AddBatteryStatusRightChangedEventAsync(ItemId item, IObserver<EventArgs> observer, CancellationToken e)
        {
            return _eventHandlers.AddEventAsync(item, nameof(IAirAudioCommodity.BatteryStatusRightChanged), (s, args) => observer.OnNext(args));
        }

        [CommoditySupport(typeof(IAirAudioCommodity), CommodityOperation.EnableEventSubscription, nameof(IAirAudioCommodity.BatteryStatusCaseChanged))]
        public Task<CommodityEventSubscriptionId> AddBatteryStatusCaseChangedEventAsync(ItemId item, IObserver<EventArgs> observer, CancellationToken e)
        {
            return _eventHandlers.AddEventAsync(item, nameof(IAirAudioCommodity.BatteryStatusCaseChanged), (s, args) => observer.OnNext(args));
        }

        [CommoditySupport(typeof(IAirAudioCommodity), CommodityOperation.EnableEventSubscription, nameof(IAirAudioCommodity.PairedHostNameChanged))]
        public Task<CommodityEventSubscriptionId> AddPairedHostNameChangedEventAsync(ItemId item, IObserver<EventArgs> observer, CancellationToken e)
        {
            // Each call creates a new lambda capturing this observer. Subscribing the same
            // observer twice therefore registers two distinct delegates; whether both fire depends
            // on how AddEventAsync stores them.
            return _eventHandlers.AddEventAsync(item, nameof(IAirAudioCommodity.PairedHostNameChanged), (s, args) => observer.OnNext(args));
        }

        [CommoditySupport(typeof(IAirAudioCommodity), CommodityOperation.EnableEventSubscription, nameof(IAirAudioCommodity.InstanceNumberChanged))]
        public Task<CommodityEventSubscriptionId> AddInstanceNumberChangedEventAsync(ItemId item, IObserver<EventArgs> observer, CancellationToken e)
        {
            return _eventHandlers.AddEventAsync(item, nameof(IAirAudioCommodity.InstanceNumberChanged), (s, args) => observer.OnNext(args));
        }

        [CommoditySupport(typeof(IAirAudioCommodity), CommodityOperation.EnableEventSubscription, nameof(IAirAudioCommodity.IsReadyChanged))]
        public Task<CommodityEventSubscriptionId> AddIsReadyChangedEventAsync(ItemId item, IObserver<EventArgs> observer, CancellationToken e)
        {
            // Subscribes to the same IsReadyChanged key that OnIsReadyChanged above passes to
            // InvokeEvent.
            return _eventHandlers.AddEventAsync(item, nameof(IAirAudioCommodity.IsReadyChanged), (s, args) => observer.OnNext(args));
        }

        [CommoditySupport(typeof(IAirAudioCommodity), CommodityOperation.EnableEventSubscription, nameof(IAirAudioCommodity.IsDirtyChanged))]
        public Task<CommodityEventSubscriptionId> AddIsDirtyChangedEventAsync(ItemId item, IObserver<EventArgs> observer, CancellationToken e)
        {
            return _eventHandlers.AddEventAsync(item, nameof(IAirAudioCommodity.IsDirtyChanged), (s, args) => observer.OnNext(args));
        }

        [CommoditySupport(typeof(IAirAudioCommodity), CommodityOperation.EnableEventSubscription, nameof(IAirAudioCommodity.MicNoiseCancellationChanged))]
        public Task<CommodityEventSubscriptionId> AddMicNoiseCancellationChangedEventAsync(ItemId item, IObserver<EventArgs> observer, CancellationToken e)
        {
            return _eventHandlers.AddEventAsync(item, nameof(IAirAudioCommodity.MicNoiseCancellationChanged), (s, args) => observer.OnNext(args));
        }

        [CommoditySupport(typeof(IAirAudioCommodity), CommodityOperation.EnableEventSubscription, nameof(IAirAudioCommodity.MicNCIncomingChanged))]
        public Task<CommodityEventSubscriptionId> AddMicNCIncomingChangedEventAsync(ItemId item, IObserver<EventArgs> observer, CancellationToken e)
        {
            return _eventHandlers.AddEventAsync(item, nameof(IAirAudioCommodity.MicNCIncomingChanged), (s, args) => observer.OnNext(args));
        }

        [CommoditySupport(typeof(IAirAudioCommodity), CommodityOperation.EnableEventSubscription, nameof(IAirAudioCommodity.SidetoneChanged))]
        public Task<CommodityEventSubscriptionId> AddSidetoneChangedEventAsync(ItemId item, IObserver<EventArgs> observer, CancellationToken e)
        {
            return _eventHandlers.AddEventAsync(item, nameof(IAirAudioCommodity.SidetoneChanged), (s, args) => observer.OnNext(args));
        }

        [CommoditySupport(typeof(IAirAudioCommodity), CommodityOperation.EnableEventSubscription, nameof(IAirAudioCommodity.BusyLightChanged))]
        public Task<CommodityEventSubscriptionId> AddBusyLightChangedEventAsync(ItemId item, IObserver<EventArgs> observer, CancellationToken e)
        {
            return _eventHandlers.AddEventAsync(item, nameof(IAirAudioCommodity.BusyLightChanged), (s, args) => observer.OnNext(args));
        }

        [CommoditySupport(typeof(IAirAudioCommodity), CommodityOperation.EnableEventSubscription, nameof(IAirAudioCommodity.VoiceGuidanceChanged))]
        public Task<CommodityEventSubscriptionId> AddVoiceGuidanceChangedEventAsync(ItemId item, IObserver<EventArgs> observer, CancellationToken e)
        {
            return _eventHandlers.AddEventAsync(item, nameof(IAirAudioCommodity.VoiceGuidanceChanged), (s, args) => observer.OnNext(args));
        }

        [CommoditySupport(typeof(IAirAudioCommodity), CommodityOperation.EnableEventSubscription, nameof(IAirAudioCommodity.SelectedPresetChanged))]
        public Task<CommodityEventSubscriptionId> AddSelectedPresetChangedEventAsync(ItemId item, IObserver<EventArgs> observer, CancellationToken e)
        {
            // Uses the same key as OnSelectedPresetChanged, which builds a
            // SelectedPresetChangedArgs. If such args reach this handler, the observer sees them
            // typed as EventArgs.
            return _eventHandlers.AddEventAsync(item, nameof(IAirAudioCommodity.SelectedPresetChanged), (s, args) => observer.OnNext(args));
        }

        [CommoditySupport(typeof(IAirAudioCommodity), CommodityOperation.EnableEventSubscription, nameof(IAirAudioCommodity.SidetoneLevelChanged))]
        public Task<CommodityEventSubscriptionId> AddSidetoneLevelChangedEventAsync(ItemId item, IObserver<EventArgs> observer, CancellationToken e)
        {
            return _eventHandlers.AddEventAsync(item, nameof(IAirAudioCommodity.SidetoneLevelChanged), (s, args) => observer.OnNext(args));
        }

        [CommoditySupport(typeof(IAirAudioCommodity), CommodityOperation.EnableEventSubscription, nameof(IAirAudioCommodity.MuteStatusChanged))]
        public Task<CommodityEventSubscriptionId> AddMuteStatusChangedEventAsync(ItemId item, IObserver<EventArgs> observer, CancellationToken e)
        {
            return _eventHandlers.AddEventAsync(item, nameof(IAirAudioCommodity.MuteStatusChanged), (s, args) => observer.OnNext(args));
        }

        [CommoditySupport(typeof(IAirAudioCommodity), CommodityOperation.EnableEventSubscription, nameof(IAirAudioCommodity.BandsGainChanged))]
        public Task<CommodityEventSubscriptionId> AddBandsGainChangedEventAsync(ItemId item, IObserver<EventArgs> observer, CancellationToken e)
        {
            // Registers under BandsGainChanged. This adapter does not inspect the args, so any
            // EventArgs instance handed to the handler is forwarded unchanged to observer.OnNext.
            return _eventHandlers.AddEventAsync(item, nameof(IAirAudioCommodity.BandsGainChanged), (s, args) => observer.OnNext(args));
        }
    }
}
