/*
 * Exposes webcam commodity events in two directions. The private On...Changed handlers take a new
 * int or bool value, wrap it in a typed args object, and pass it to InvokeEvent under a fixed
 * event name. The public Add...Async methods are each tagged with CommoditySupport for the
 * Subscribe operation of IWebcamCommodity. Each one registers a per-item callback with the shared
 * _eventHandlers registry and returns that registry's subscription id task. Every callback passes
 * the EventArgs it receives to the caller's observer through OnNext and ignores the sender. In
 * each Add method the attribute's event name and the name given to AddEventAsync are spelled the
 * same.
 */
using Torritix.TechHub.Commodity.Peripheral;
using Torritix.TechHub.Common;
using Torritix.TechHub.Common.Attributes;
using Torritix.TechHub.Common.PluginInterfaces.Commodity;
using Torritix.TechHub.Common.Utilities.BaseClasses;
using Torritix.TechHub.Sdk.Common.Identifiers;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Torritix.TechHub.Plugins
{
    /// <summary>
    /// Handle Webcam Plugin for commodity core properties and events.
    /// </summary>
    public partial class WebcamCommodity : BaseCommoditySupportPlugin
    {
        /// <summary>
        /// Raises the commodity event for EsiAdapter WALLockCountdown
        /// </summary>
        private void OnWALLockCountdownChanged(int newValue)
        {
            // newValue goes into the args unchanged, so a countdown of 5 reaches InvokeEvent as 5.
            // The name, Esi_ prefix included, is the same string that
            // AddWALLockCountdownChangedEventAsync registers.
            InvokeEvent("Esi_WALLockCountdownChanged", new Esi_WALLockCountdownChangedArgs(newValue));
        }

        /// <summary>
        /// Raises the commodity event for EsiAdapter IsWALLockCountdownStarted
        /// </summary>
        private void OnIsWALLockCountdownStartedChanged(bool newValue)
        {
            // The name "Esi_IsWALLockCountdownStartedChanged" is the same string that
            // AddIsWALLockCountdownStartedChangedEventAsync registers. Changing only one of the
            // two would put them out of step.
            InvokeEvent("Esi_IsWALLockCountdownStartedChanged", new Esi_IsWALLockCountdownStartedChangedArgs(newValue));
        }

        /// <summary>
        /// Raises the commodity event for EsiAdapter WALSnoozeTimeLeftInSeconds
        /// </summary>
        private void OnWALSnoozeTimeLeftInSecondsChanged(int newValue)
        {
            // This name has no Esi_ prefix, unlike the two countdown events above. It is the
            // string that AddWALSnoozeTimeLeftInSecondsChangedEventAsync registers.
            InvokeEvent("WALSnoozeTimeLeftInSecondsChanged", new WALSnoozeTimeLeftInSecondsChangedArgs(newValue));
        }

        /// <summary>
        /// Raises the commodity event for EsiAdapter IsCameraSensorCovered
        /// </summary>
        private void OnIsCameraSensorCoveredChanged(bool newValue)
        {
            // The name keeps the Esi_ prefix and is the one
            // AddIsCameraSensorCoveredChangedEventAsync registers. The bool is wrapped in the args
            // as given.
            InvokeEvent("Esi_IsCameraSensorCoveredChanged", new Esi_IsCameraSensorCoveredChangedArgs(newValue));
        }

        /// <summary>
        /// Raises the commodity event for EsiAdapter ZoomMeetingType
        /// </summary>
        private void OnZoomMeetingTypeChanged(int newValue)
        {
            // The int goes straight into the args with no range check, so any value, negative ones
            // included, is raised as given.
            InvokeEvent("ZoomMeetingTypeChanged", new ZoomMeetingTypeChangedArgs(newValue));
        }

        /// <summary>
        /// Raises the commodity event for EsiAdapter IsZoomScreenShareActive
        /// </summary>
        private void OnIsZoomScreenShareActiveChanged(bool newValue)
        {
            // newValue is a bool, so the args carry only the new state. No previous value travels
            // with it.
            InvokeEvent("IsZoomScreenShareActiveChanged", new IsZoomScreenShareActiveChangedArgs(newValue));
        }

        /// <summary>
        /// Raises the commodity event for EsiAdapter IsZoomMeetingActive
        /// </summary>
        private void OnIsZoomMeetingActiveChanged(bool newValue)
        {
            // One new args object is built per call from newValue and raised under a name without
            // the Esi_ prefix.
            InvokeEvent("IsZoomMeetingActiveChanged", new IsZoomMeetingActiveChangedArgs(newValue));
        }

        /// <summary>
        /// Raises the commodity event for EsiAdapter IsProximitySensorEnable
        /// </summary>
        private void OnIsProximitySensorEnableChanged(bool newValue)
        {
            // The event name keeps the "Enable" spelling used in the method name. Anything that
            // matches on this event has to use exactly this string.
            InvokeEvent("IsProximitySensorEnableChanged", new IsProximitySensorEnableChangedArgs(newValue));
        }

        /// <summary>
        /// Raises the commodity event for EsiAdapter IsPrioritizeExternalWebcam
        /// </summary>
        private void OnIsPrioritizeExternalWebcamChanged(bool newValue)
        {
            // False is raised the same way as true. This method does no filtering, so two calls
            // with the same value raise two events.
            InvokeEvent("IsPrioritizeExternalWebcamChanged", new IsPrioritizeExternalWebcamChangedArgs(newValue));
        }

        /// <summary>
        /// Raises the commodity event for EsiAdapter WALTime
        /// </summary>
        private void OnWALTimeChanged(int newValue)
        {
            // The int is forwarded as is. Nothing here fixes a unit or a range for it, so the args
            // hold whatever number the caller passed.
            InvokeEvent("WALTimeChanged", new WALTimeChangedArgs(newValue));
        }

        /// <summary>
        /// Raises the commodity event for EsiAdapter IsWalkAwayLockEnable
        /// </summary>
        private void OnIsWalkAwayLockEnableChanged(bool newValue)
        {
            // Each call builds a fresh args instance, so no args object is shared between two
            // raises of this event.
            InvokeEvent("IsWalkAwayLockEnableChanged", new IsWalkAwayLockEnableChangedArgs(newValue));
        }

        /// <summary>
        /// Raises the commodity event for EsiAdapter IsWakeonApproachEnable
        /// </summary>
        private void OnIsWakeonApproachEnableChanged(bool newValue)
        {
            // The name keeps the lower-case "on" of the method name. A listener spelling it
            // "WakeOnApproach" would not match this string.
            InvokeEvent("IsWakeonApproachEnableChanged", new IsWakeonApproachEnableChangedArgs(newValue));
        }

        /// <summary>
        /// Raises the commodity event for EsiAdapter SnoozeLength
        /// </summary>
        private void OnSnoozeLengthChanged(int newValue)
        {
            // The int passes through without validation, so a length of 0 is raised the same way
            // as any other value.
            InvokeEvent("SnoozeLengthChanged", new SnoozeLengthChangedArgs(newValue));
        }

        /// <summary>
        /// Raises the commodity event for EsiAdapter Snooze
        /// </summary>
        private void OnSnoozeChanged(int newValue)
        {
            // The last value handler in the file. It has the same shape as the others: wrap
            // newValue in the args, then raise it once under its name.
            InvokeEvent("SnoozeChanged", new SnoozeChangedArgs(newValue));
        }

        /// <summary>
        /// Triggered when Webcam peripheral is connected.
        /// </summary>

        [CommoditySupport(typeof(IWebcamCommodity), CommodityOperation.Subscribe, "Connected")]
        public Task<CommodityEventSubscriptionId> AddConnectedAsync(
            ItemId item,
            IObserver<EventArgs> observer,
            CancellationToken e)
                => _eventHandlers.AddEventAsync(item, "Connected", (object? s, EventArgs o) =>
                {
                    // The sender s is dropped and o is forwarded unchanged, so the observer sees
                    // only the args the event was raised with. The method is expression-bodied and
                    // returns the AddEventAsync task without awaiting it.
                    observer.OnNext(o);
                });
        /// <summary>
        /// Triggered when Webcam peripheral is disconnected.
        /// </summary>

        [CommoditySupport(typeof(IWebcamCommodity), CommodityOperation.Subscribe, "Disconnected")]
        public Task<CommodityEventSubscriptionId> AddDisconnectedAsync(
            ItemId item,
            IObserver<EventArgs> observer,
            CancellationToken e)
                => _eventHandlers.AddEventAsync(item, "Disconnected", (object? s, EventArgs o) =>
                {
                    // The lambda captures this call's observer. Two subscriptions for the same
                    // item therefore get separate callbacks, each reporting to its own observer.
                    observer.OnNext(o);
                });
        /// <summary>
        /// Triggered when Webcam peripheral service is changed.
        /// </summary>

        [CommoditySupport(typeof(IWebcamCommodity), CommodityOperation.Subscribe, "PeripheralServiceStatusChanged")]
        public Task<CommodityEventSubscriptionId> AddPeripheralServiceStatusChangedEventAsync(
            ItemId item,
            IObserver<EventArgs> observer,
            CancellationToken e)
                => _eventHandlers.AddEventAsync(item, "PeripheralServiceStatusChanged", (object? s, EventArgs o) =>
                {
                    // Only OnNext is called. This callback never signals completion or an error to
                    // the observer.
                    observer.OnNext(o);
                });
        /// <summary>
        /// Triggered when Webcam firmware version is changed.
        /// </summary>

        [CommoditySupport(typeof(IWebcamCommodity), CommodityOperation.Subscribe, "FirmwareVersionChanged")]
        public Task<CommodityEventSubscriptionId> AddFirmwareVersionChangedEventAsync(
            ItemId item,
            IObserver<EventArgs> observer,
            CancellationToken e)
                => _eventHandlers.AddEventAsync(item, "FirmwareVersionChanged", (object? s, EventArgs o) =>
                {
                    // The attribute's third argument and the name given to AddEventAsync are both
                    // "FirmwareVersionChanged". Renaming one without the other would make them
                    // disagree.
                    observer.OnNext(o);
                });
        /// <summary>
        /// Triggered when Webcam IsCameraSensorCovered is changed.
        /// </summary>

        [CommoditySupport(typeof(IWebcamCommodity), CommodityOperation.Subscribe, "Esi_IsCameraSensorCoveredChanged")]
        public Task<CommodityEventSubscriptionId> AddIsCameraSensorCoveredChangedEventAsync(
            ItemId item,
            IObserver<EventArgs> observer,
            CancellationToken e)
                => _eventHandlers.AddEventAsync(item, "Esi_IsCameraSensorCoveredChanged", (object? s, EventArgs o) =>
                {
                    // This registration uses the Esi_-prefixed name, the same one
                    // OnIsCameraSensorCoveredChanged passes to InvokeEvent.
                    observer.OnNext(o);
                });
        /// <summary>
        /// Triggered when Webcam WALSnoozeTimeLeftInSeconds is changed.
        /// </summary>

        [CommoditySupport(typeof(IWebcamCommodity), CommodityOperation.Subscribe, "WALSnoozeTimeLeftInSecondsChanged")]
        public Task<CommodityEventSubscriptionId> AddWALSnoozeTimeLeftInSecondsChangedEventAsync(
            ItemId item,
            IObserver<EventArgs> observer,
            CancellationToken e)
                => _eventHandlers.AddEventAsync(item, "WALSnoozeTimeLeftInSecondsChanged", (object? s, EventArgs o) =>
                {
                    // The registered name matches the one OnWALSnoozeTimeLeftInSecondsChanged
                    // raises, which also has no Esi_ prefix.
                    observer.OnNext(o);
                });
        /// <summary>
        /// Triggered when Webcam IsWALLockCountdownStarted is changed.
        /// </summary>

        [CommoditySupport(typeof(IWebcamCommodity), CommodityOperation.Subscribe, "Esi_IsWALLockCountdownStartedChanged")]
        public Task<CommodityEventSubscriptionId> AddIsWALLockCountdownStartedChangedEventAsync(
            ItemId item,
            IObserver<EventArgs> observer,
            CancellationToken e)
                => _eventHandlers.AddEventAsync(item, "Esi_IsWALLockCountdownStartedChanged", (object? s, EventArgs o) =>
                {
                    // The registered name matches OnIsWALLockCountdownStartedChanged, so the args
                    // it builds from a bool are the EventArgs type this observer takes.
                    observer.OnNext(o);
                });
        /// <summary>
        /// Triggered when Webcam WALLockCountdown is changed.
        /// </summary>

        [CommoditySupport(typeof(IWebcamCommodity), CommodityOperation.Subscribe, "Esi_WALLockCountdownChanged")]
        public Task<CommodityEventSubscriptionId> AddWALLockCountdownChangedEventAsync(
            ItemId item,
            IObserver<EventArgs> observer,
            CancellationToken e)
                => _eventHandlers.AddEventAsync(item, "Esi_WALLockCountdownChanged", (object? s, EventArgs o) =>
                {
                    // This pairs with OnWALLockCountdownChanged. o arrives typed as EventArgs, so
                    // an observer wanting the int must cast it to the specific args type.
                    observer.OnNext(o);
                });
        /// <summary>
        /// Triggered when Webcam MicEnumerationOn is changed.
        /// </summary>

        [CommoditySupport(typeof(IWebcamCommodity), CommodityOperation.Subscribe, "IsMicEnumerationOnChanged")]
        public Task<CommodityEventSubscriptionId> AddIsMicEnumerationOnChangedEventAsync(
            ItemId item,
            IObserver<EventArgs> observer,
            CancellationToken e)
                => _eventHandlers.AddEventAsync(item, "IsMicEnumerationOnChanged", (object? s, EventArgs o) =>
                {
                    // The method name says "Mic" but the registered event is
                    // "IsMicEnumerationOnChanged". The attribute and AddEventAsync both use that
                    // exact string.
                    observer.OnNext(o);
                });
        /// <summary>
        /// Triggered when Webcam CurrentSelectedPresetId is changed.
        /// </summary>

        [CommoditySupport(typeof(IWebcamCommodity), CommodityOperation.Subscribe, "CurrentSelectedPresetIdChanged")]
        public Task<CommodityEventSubscriptionId> AddCurrentSelectedPresetIdChangedEventAsync(
            ItemId item,
            IObserver<EventArgs> observer,
            CancellationToken e)
                => _eventHandlers.AddEventAsync(item, "CurrentSelectedPresetIdChanged", (object? s, EventArgs o) =>
                {
                    // The callback does no work of its own beyond OnNext. Any cost or exception
                    // comes from the observer and surfaces inside the event dispatch.
                    observer.OnNext(o);
                });
        /// <summary>
        /// Triggered when Webcam CustomPresetAdded is changed.
        /// </summary>

        [CommoditySupport(typeof(IWebcamCommodity), CommodityOperation.Subscribe, "CustomPresetAdded")]
        public Task<CommodityEventSubscriptionId> AddCustomPresetAddedEventAsync(
            ItemId item,
            IObserver<EventArgs> observer,
            CancellationToken e)
                => _eventHandlers.AddEventAsync(item, "CustomPresetAdded", (object? s, EventArgs o) =>
                {
                    // "CustomPresetAdded" has no "Changed" suffix. Callers looking up this event
                    // have to use that exact string.
                    observer.OnNext(o);
                });
        /// <summary>
        /// Triggered when Webcam CustomPresetRemoved is changed.
        /// </summary>

        [CommoditySupport(typeof(IWebcamCommodity), CommodityOperation.Subscribe, "CustomPresetRemoved")]
        public Task<CommodityEventSubscriptionId> AddCustomPresetRemovedEventAsync(
            ItemId item,
            IObserver<EventArgs> observer,
            CancellationToken e)
                => _eventHandlers.AddEventAsync(item, "CustomPresetRemoved", (object? s, EventArgs o) =>
                {
                    // This mirrors the Added subscription above but with the "CustomPresetRemoved"
                    // name. The two are registered separately and reach separate observers.
                    observer.OnNext(o);
                });
        /// <summary>
        /// Triggered when Webcam Priority is changed.
        /// </summary>

        [CommoditySupport(typeof(IWebcamCommodity), CommodityOperation.Subscribe, "PriorityChanged")]
        public Task<CommodityEventSubscriptionId> AddPriorityChangedEventAsync(
            ItemId item,
            IObserver<EventArgs> observer,
            CancellationToken e)
                => _eventHandlers.AddEventAsync(item, "PriorityChanged", (object? s, EventArgs o) =>
                {
                    // The item argument is passed through to AddEventAsync, so the registration is
                    // tied to that item rather than to the plugin as a whole.
                    observer.OnNext(o);
                });
        /// <summary>
        /// Triggered when Webcam IsFocusOn is changed.
        /// </summary>

        [CommoditySupport(typeof(IWebcamCommodity), CommodityOperation.Subscribe, "IsFocusOnChanged")]
        public Task<CommodityEventSubscriptionId> AddIsFocusOnChangedEventAsync(
            ItemId item,
            IObserver<EventArgs> observer,
            CancellationToken e)
                => _eventHandlers.AddEventAsync(item, "IsFocusOnChanged", (object? s, EventArgs o) =>
                {
                    // o is forwarded as the same reference the event delivered, not a copy made
                    // here.
                    observer.OnNext(o);
                });
        /// <summary>
        /// Triggered when Webcam FocusValue is changed.
        /// </summary>

        [CommoditySupport(typeof(IWebcamCommodity), CommodityOperation.Subscribe, "FocusChanged")]
        public Task<CommodityEventSubscriptionId> AddFocusChangedEventAsync(
            ItemId item,
            IObserver<EventArgs> observer,
            CancellationToken e)
                => _eventHandlers.AddEventAsync(item, "FocusChanged", (object? s, EventArgs o) =>
                {
                    // The method is named for Focus but registers "FocusChanged", a different name
                    // from the "IsFocusOnChanged" subscription just above.
                    observer.OnNext(o);
                });
        /// <summary>
        /// Triggered when Webcam Pan is changed.
        /// </summary>

        [CommoditySupport(typeof(IWebcamCommodity), CommodityOperation.Subscribe, "PanChanged")]
        public Task<CommodityEventSubscriptionId> AddPanChangedEventAsync(
            ItemId item,
            IObserver<EventArgs> observer,
            CancellationToken e)
                => _eventHandlers.AddEventAsync(item, "PanChanged", (object? s, EventArgs o) =>
                {
                    // Each call returns a new subscription id task from _eventHandlers. Awaiting
                    // it gives the id for this one registration.
                    observer.OnNext(o);
                });
        /// <summary>
        /// Triggered when Webcam TiltChanged is changed.
        /// </summary>

        [CommoditySupport(typeof(IWebcamCommodity), CommodityOperation.Subscribe, "TiltChanged")]
        public Task<CommodityEventSubscriptionId> AddTiltChangedEventAsync(
            ItemId item,
            IObserver<EventArgs> observer,
            CancellationToken e)
                => _eventHandlers.AddEventAsync(item, "TiltChanged", (object? s, EventArgs o) =>
                {
                    // Here the event name and the method name share the "TiltChanged" text. The
                    // attribute repeats the same string.
                    observer.OnNext(o);
                });
        /// <summary>
        /// Triggered when Webcam ZoomChanged is changed.
        /// </summary>

        [CommoditySupport(typeof(IWebcamCommodity), CommodityOperation.Subscribe, "ZoomChanged")]
        public Task<CommodityEventSubscriptionId> AddZoomChangedEventAsync(
            ItemId item,
            IObserver<EventArgs> observer,
            CancellationToken e)
                => _eventHandlers.AddEventAsync(item, "ZoomChanged", (object? s, EventArgs o) =>
                {
                    // "ZoomChanged" is a different string from "ZoomMeetingTypeChanged", which
                    // OnZoomMeetingTypeChanged raises. The two do not match each other.
                    observer.OnNext(o);
                });
        /// <summary>
        /// Triggered when Webcam Brightness is changed.
        /// </summary>

        [CommoditySupport(typeof(IWebcamCommodity), CommodityOperation.Subscribe, "BrightnessChanged")]
        public Task<CommodityEventSubscriptionId> AddBrightnessChangedEventAsync(
            ItemId item,
            IObserver<EventArgs> observer,
            CancellationToken e)
                => _eventHandlers.AddEventAsync(item, "BrightnessChanged", (object? s, EventArgs o) =>
                {
                    // The callback's parameter types, object? and EventArgs, fix the delegate
                    // shape that AddEventAsync receives in every Add method here.
                    observer.OnNext(o);
                });
        /// <summary>
        /// Triggered when Webcam Contrast is changed.
        /// </summary>

        [CommoditySupport(typeof(IWebcamCommodity), CommodityOperation.Subscribe, "ContrastChanged")]
        public Task<CommodityEventSubscriptionId> AddContrastChangedEventAsync(
            ItemId item,
            IObserver<EventArgs> observer,
            CancellationToken e)
                => _eventHandlers.AddEventAsync(item, "ContrastChanged", (object? s, EventArgs o) =>
                {
                    // The sender is ignored, so an observer cannot tell from this call where the
                    // event came from. It only receives the args.
                    observer.OnNext(o);
                });
        /// <summary>
        /// Triggered when Webcam AntiFlicker is changed.
        /// </summary>

        [CommoditySupport(typeof(IWebcamCommodity), CommodityOperation.Subscribe, "AntiFlickerChanged")]
        public Task<CommodityEventSubscriptionId> AddAntiFlickerChangedEventAsync(
            ItemId item,
            IObserver<EventArgs> observer,
            CancellationToken e)
                => _eventHandlers.AddEventAsync(item, "AntiFlickerChanged", (object? s, EventArgs o) =>
                {
                    // This has the same one-line forward as the other subscriptions and registers
                    // under "AntiFlickerChanged".
                    observer.OnNext(o);
                });
        /// <summary>
        /// Triggered when Webcam Saturation is changed.
        /// </summary>

        [CommoditySupport(typeof(IWebcamCommodity), CommodityOperation.Subscribe, "SaturationChanged")]
        public Task<CommodityEventSubscriptionId> AddSaturationChangedEventAsync(
            ItemId item,
            IObserver<EventArgs> observer,
            CancellationToken e)
                => _eventHandlers.AddEventAsync(item, "SaturationChanged", (object? s, EventArgs o) =>
                {
                    // The attribute names IWebcamCommodity as the commodity type, which links this
                    // subscription to that interface's "SaturationChanged" event.
                    observer.OnNext(o);
                });
        /// <summary>
        /// Triggered when Webcam Sharpness is changed.
        /// </summary>

        [CommoditySupport(typeof(IWebcamCommodity), CommodityOperation.Subscribe, "SharpnessChanged")]
        public Task<CommodityEventSubscriptionId> AddSharpnessChangedEventAsync(
            ItemId item,
            IObserver<EventArgs> observer,
            CancellationToken e)
                => _eventHandlers.AddEventAsync(item, "SharpnessChanged", (object? s, EventArgs o) =>
                {
                    // Once this subscription is registered, every "SharpnessChanged" delivery for
                    // the item calls OnNext once on this observer.
                    observer.OnNext(o);
                });
        /// <summary>
        /// Triggered when Webcam IsAutoWhiteBalanceOn is changed.
        /// </summary>

        [CommoditySupport(typeof(IWebcamCommodity), CommodityOperation.Subscribe, "IsAutoWhiteBalanceOnChanged")]
        public Task<CommodityEventSubscriptionId> AddIsAutoWhiteBalanceOnChangedEventAsync(
            ItemId item,
            IObserver<EventArgs> observer,
            CancellationToken e)
                => _eventHandlers.AddEventAsync(item, "IsAutoWhiteBalanceOnChanged", (object? s, EventArgs o) =>
                {
                    // This is one of two white balance subscriptions. This one registers the
                    // on/off name "IsAutoWhiteBalanceOnChanged".
                    observer.OnNext(o);
                });
        /// <summary>
        /// Triggered when Webcam AutoWhiteBalance is changed.
        /// </summary>

        [CommoditySupport(typeof(IWebcamCommodity), CommodityOperation.Subscribe, "AutoWhiteBalanceChanged")]
        public Task<CommodityEventSubscriptionId> AddAutoWhiteBalanceChangedEventAsync(
            ItemId item,
            IObserver<EventArgs> observer,
            CancellationToken e)
                => _eventHandlers.AddEventAsync(item, "AutoWhiteBalanceChanged", (object? s, EventArgs o) =>
                {
                    // This is the value counterpart of the subscription above.
                    // "AutoWhiteBalanceChanged" is its own name, registered with its own callback.
                    observer.OnNext(o);
                });
        /// <summary>
        /// Triggered when Webcam IsAutoFramingOn is changed.
        /// </summary>

        [CommoditySupport(typeof(IWebcamCommodity), CommodityOperation.Subscribe, "IsAutoFramingOnChanged")]
        public Task<CommodityEventSubscriptionId> AddIsAutoFramingOnChangedEventAsync(
            ItemId item,
            IObserver<EventArgs> observer,
            CancellationToken e)
                => _eventHandlers.AddEventAsync(item, "IsAutoFramingOnChanged", (object? s, EventArgs o) =>
                {
                    // This is the first of four auto framing subscriptions. Each uses a distinct
                    // name and creates its own closure over its observer.
                    observer.OnNext(o);
                });
        /// <summary>
        /// Triggered when Webcam AutoFramingSensitivity is changed.
        /// </summary>

        [CommoditySupport(typeof(IWebcamCommodity), CommodityOperation.Subscribe, "AutoFramingSensitivityChanged")]
        public Task<CommodityEventSubscriptionId> AddAutoFramingSensitivityChangedEventAsync(
            ItemId item,
            IObserver<EventArgs> observer,
            CancellationToken e)
                => _eventHandlers.AddEventAsync(item, "AutoFramingSensitivityChanged", (object? s, EventArgs o) =>
                {
                    // The name is "AutoFramingSensitivityChanged". The attribute and the
                    // AddEventAsync call must keep matching it.
                    observer.OnNext(o);
                });
        /// <summary>
        /// Triggered when Webcam AutoFramingFrameSize is changed.
        /// </summary>

        [CommoditySupport(typeof(IWebcamCommodity), CommodityOperation.Subscribe, "AutoFramingFrameSizeChanged")]
        public Task<CommodityEventSubscriptionId> AddAutoFramingFrameSizeChangedEventAsync(
            ItemId item,
            IObserver<EventArgs> observer,
            CancellationToken e)
                => _eventHandlers.AddEventAsync(item, "AutoFramingFrameSizeChanged", (object? s, EventArgs o) =>
                {
                    // The registered name "AutoFramingFrameSizeChanged" appears twice in this
                    // method, once in the attribute and once in the AddEventAsync call.
                    observer.OnNext(o);
                });
        /// <summary>
        /// Triggered when Webcam IsAutoFramingTransitionOn is changed.
        /// </summary>

        [CommoditySupport(typeof(IWebcamCommodity), CommodityOperation.Subscribe, "IsAutoFramingTransitionOnChanged")]
        public Task<CommodityEventSubscriptionId> AddIsAutoFramingTransitionOnChangedEventAsync(
            ItemId item,
            IObserver<EventArgs> observer,
            CancellationToken e)
                => _eventHandlers.AddEventAsync(item, "IsAutoFramingTransitionOnChanged", (object? s, EventArgs o) =>
                {
                    // The bool-style name "IsAutoFramingTransitionOnChanged" follows the same
                    // Is...OnChanged pattern as the focus and white balance flags.
                    observer.OnNext(o);
                });
        /// <summary>
        /// Triggered when Webcam FieldOfView is changed.
        /// </summary>

        [CommoditySupport(typeof(IWebcamCommodity), CommodityOperation.Subscribe, "FieldOfViewChanged")]
        public Task<CommodityEventSubscriptionId> AddFieldOfViewChangedEventAsync(
            ItemId item,
            IObserver<EventArgs> observer,
            CancellationToken e)
                => _eventHandlers.AddEventAsync(item, "FieldOfViewChanged", (object? s, EventArgs o) =>
                {
                    // This is the last subscription in the class. Like every other one, it
                    // forwards o to OnNext and returns the registry's task directly.
                    observer.OnNext(o);
                });
    }
}
