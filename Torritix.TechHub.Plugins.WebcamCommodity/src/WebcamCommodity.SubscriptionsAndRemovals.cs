/*
 * Exposes the webcam interface's change notifications as subscribe and unsubscribe operations for
 * this plugin. Each add method registers a handler with the shared _eventHandlers under the
 * interface event's name for a given item, and returns the task that yields a
 * CommodityEventSubscriptionId. The handler forwards the event argument to the caller's observer
 * and drops the sender. Each remove method hands a previously issued id back to the same
 * _eventHandlers, so a caller must keep the id from an add call to unsubscribe later. Every method
 * carries a CommoditySupport attribute naming IWebcamCommodity, the operation kind and an
 * interface member, and returns the handler store's task directly.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Torritix.TechHub.Common.Peripheral;
using Torritix.TechHub.Common.Utilities.BaseClasses;
using Torritix.TechHub.Commodity.Peripheral;
using Torritix.TechHub.Common.PluginInterfaces.Commodity;
using Torritix.TechHub.Sdk.Common.Identifiers;

namespace Torritix.TechHub.Plugins
{

    public partial class WebcamCommodity : BaseCommoditySupportPlugin
    {
		/// <summary>
		/// Every add method below carries this attribute with IWebcamCommodity, EventAdd and the
		/// interface member. Both the attribute and the AddEventAsync call get the name through
		/// nameof, so renaming the interface event changes both strings together. The key is always
		/// the member's exact simple name, for example "IsHDROnChanged".
		/// </summary>
		[CommoditySupport(typeof(IWebcamCommodity), CommodityOperation.EventAdd, nameof(IWebcamCommodity.IsHDROnChanged))]
        public Task<CommodityEventSubscriptionId> AddIsHDROnChangedEventAsync(ItemId item, IObserver<EventArgs> observer, CancellationToken e)
        {
            // Traced: a handler raised with sender s and argument o calls observer.OnNext(o), and
            // s is dropped; OnError and OnCompleted are never called from here. The task from
            // AddEventAsync is returned without await, so a synchronous exception from
            // AddEventAsync leaves this method directly instead of arriving inside a faulted task.
            // The CommodityEventSubscriptionId that the task yields is the caller's only handle
            // for unsubscribing.
            return _eventHandlers.AddEventAsync(item, nameof(IWebcamCommodity.IsHDROnChanged), (s, o) => observer.OnNext(o));
        }

		[CommoditySupport(typeof(IWebcamCommodity), CommodityOperation.EventAdd, nameof(IWebcamCommodity.SerialNumberChanged))]
        public Task<CommodityEventSubscriptionId> AddSerialNumberChangedEventAsync(ItemId item, IObserver<EventArgs> observer, CancellationToken e)
        {
            // The observer is not checked here. A null observer is accepted when subscribing, and
            // the lambda would throw NullReferenceException only when the handler first runs,
            // inside whatever invokes it.
            return _eventHandlers.AddEventAsync(item, nameof(IWebcamCommodity.SerialNumberChanged), (s, o) => observer.OnNext(o));
        }

		/// <summary>
		/// This method name lacks the Event suffix its neighbours use. Only the attribute and the
		/// nameof string bind it to IsZoomMeetingActiveChanged, so the method name can differ
		/// without changing which event is registered.
		/// </summary>
		[CommoditySupport(typeof(IWebcamCommodity), CommodityOperation.EventAdd, nameof(IWebcamCommodity.IsZoomMeetingActiveChanged))]
        public Task<CommodityEventSubscriptionId> AddIsZoomMeetingActiveChangedAsync(ItemId item, IObserver<EventArgs> observer, CancellationToken e)
        {
            return _eventHandlers.AddEventAsync(item, nameof(IWebcamCommodity.IsZoomMeetingActiveChanged), (s, o) => observer.OnNext(o));
        }

		[CommoditySupport(typeof(IWebcamCommodity), CommodityOperation.EventAdd, nameof(IWebcamCommodity.IsZoomScreenShareActiveChanged))]
        public Task<CommodityEventSubscriptionId> AddIsZoomScreenShareActiveChangedAsync(ItemId item, IObserver<EventArgs> observer, CancellationToken e)
        {
            return _eventHandlers.AddEventAsync(item, nameof(IWebcamCommodity.IsZoomScreenShareActiveChanged), (s, o) => observer.OnNext(o));
        }

		[CommoditySupport(typeof(IWebcamCommodity), CommodityOperation.EventAdd, nameof(IWebcamCommodity.ZoomMeetingTypeChanged))]
        public Task<CommodityEventSubscriptionId> AddZoomMeetingTypeChangedAsync(ItemId item, IObserver<EventArgs> observer, CancellationToken e)
        {
            // Each call builds a fresh lambda that captures this observer. Nothing here looks for
            // an earlier subscription of the same item and event, so calling twice passes two
            // separate handlers and returns two tasks.
            return _eventHandlers.AddEventAsync(item, nameof(IWebcamCommodity.ZoomMeetingTypeChanged), (s, o) => observer.OnNext(o));
        }

		[CommoditySupport(typeof(IWebcamCommodity), CommodityOperation.EventAdd, nameof(IWebcamCommodity.SupportedResolutionsChanged))]
        public Task<CommodityEventSubscriptionId> AddSupportedResolutionsChangedEventAsync(ItemId item, IObserver<EventArgs> observer, CancellationToken e)
        {
            return _eventHandlers.AddEventAsync(item, nameof(IWebcamCommodity.SupportedResolutionsChanged), (s, o) => observer.OnNext(o));
        }

		[CommoditySupport(typeof(IWebcamCommodity), CommodityOperation.EventAdd, nameof(IWebcamCommodity.IsAllSupportedResolutionsFoundChanged))]
        public Task<CommodityEventSubscriptionId> AddIsAllSupportedResolutionsFoundChangedEventAsync(ItemId item, IObserver<EventArgs> observer, CancellationToken e)
        {
            // nameof yields only the simple member name, here
            // "IsAllSupportedResolutionsFoundChanged" without the interface prefix. A same-named
            // member on another interface would therefore pass the identical string to
            // _eventHandlers.
            return _eventHandlers.AddEventAsync(item, nameof(IWebcamCommodity.IsAllSupportedResolutionsFoundChanged), (s, o) => observer.OnNext(o));
        }

		[CommoditySupport(typeof(IWebcamCommodity), CommodityOperation.EventAdd, nameof(IWebcamCommodity.IsWindowsHelloCapabilityVerifiedChanged))]
        public Task<CommodityEventSubscriptionId> AddIsWindowsHelloCapabilityVerifiedChangedEventAsync(ItemId item, IObserver<EventArgs> observer, CancellationToken e)
        {
            return _eventHandlers.AddEventAsync(item, nameof(IWebcamCommodity.IsWindowsHelloCapabilityVerifiedChanged), (s, o) => observer.OnNext(o));
        }

		[CommoditySupport(typeof(IWebcamCommodity), CommodityOperation.EventAdd, nameof(IWebcamCommodity.IsProximitySensorEnableChanged))]
        public Task<CommodityEventSubscriptionId> AddIsProximitySensorEnableChangedEventAsync(ItemId item, IObserver<EventArgs> observer, CancellationToken e)
        {
            return _eventHandlers.AddEventAsync(item, nameof(IWebcamCommodity.IsProximitySensorEnableChanged), (s, o) => observer.OnNext(o));
        }

		[CommoditySupport(typeof(IWebcamCommodity), CommodityOperation.EventAdd, nameof(IWebcamCommodity.IsPrioritizeExternalWebcamChanged))]
        public Task<CommodityEventSubscriptionId> AddIsPrioritizeExternalWebcamChangedEventAsync(ItemId item, IObserver<EventArgs> observer, CancellationToken e)
        {
            return _eventHandlers.AddEventAsync(item, nameof(IWebcamCommodity.IsPrioritizeExternalWebcamChanged), (s, o) => observer.OnNext(o));
        }

		[CommoditySupport(typeof(IWebcamCommodity), CommodityOperation.EventAdd, nameof(IWebcamCommodity.WALTimeChanged))]
        public Task<CommodityEventSubscriptionId> AddWALTimeChangedEventAsync(ItemId item, IObserver<EventArgs> observer, CancellationToken e)
        {
            return _eventHandlers.AddEventAsync(item, nameof(IWebcamCommodity.WALTimeChanged), (s, o) => observer.OnNext(o));
        }

		[CommoditySupport(typeof(IWebcamCommodity), CommodityOperation.EventAdd, nameof(IWebcamCommodity.IsWalkAwayLockEnableChanged))]
        public Task<CommodityEventSubscriptionId> AddIsWalkAwayLockEnableChangedEventAsync(ItemId item, IObserver<EventArgs> observer, CancellationToken e)
        {
            return _eventHandlers.AddEventAsync(item, nameof(IWebcamCommodity.IsWalkAwayLockEnableChanged), (s, o) => observer.OnNext(o));
        }

		[CommoditySupport(typeof(IWebcamCommodity), CommodityOperation.EventAdd, nameof(IWebcamCommodity.IsWakeonApproachEnableChanged))]
        public Task<CommodityEventSubscriptionId> AddIsWakeonApproachEnableChangedEventAsync(ItemId item, IObserver<EventArgs> observer, CancellationToken e)
        {
            return _eventHandlers.AddEventAsync(item, nameof(IWebcamCommodity.IsWakeonApproachEnableChanged), (s, o) => observer.OnNext(o));
        }

		[CommoditySupport(typeof(IWebcamCommodity), CommodityOperation.EventAdd, nameof(IWebcamCommodity.SnoozeLengthChanged))]
        public Task<CommodityEventSubscriptionId> AddSnoozeLengthChangedEventAsync(ItemId item, IObserver<EventArgs> observer, CancellationToken e)
        {
            return _eventHandlers.AddEventAsync(item, nameof(IWebcamCommodity.SnoozeLengthChanged), (s, o) => observer.OnNext(o));
        }

		[CommoditySupport(typeof(IWebcamCommodity), CommodityOperation.EventAdd, nameof(IWebcamCommodity.SnoozeChanged))]
        public Task<CommodityEventSubscriptionId> AddSnoozeChangedEventAsync(ItemId item, IObserver<EventArgs> observer, CancellationToken e)
        {
            return _eventHandlers.AddEventAsync(item, nameof(IWebcamCommodity.SnoozeChanged), (s, o) => observer.OnNext(o));
        }

		[CommoditySupport(typeof(IWebcamCommodity), CommodityOperation.EventAdd, nameof(IWebcamCommodity.DeviceNameChanged))]
        public Task<CommodityEventSubscriptionId> AddDeviceNameChangedEventAsync(ItemId item, IObserver<EventArgs> observer, CancellationToken e)
        {
            return _eventHandlers.AddEventAsync(item, nameof(IWebcamCommodity.DeviceNameChanged), (s, o) => observer.OnNext(o));
        }

		[CommoditySupport(typeof(IWebcamCommodity), CommodityOperation.EventAdd, nameof(IWebcamCommodity.IsBgBlurOnChanged))]
        public Task<CommodityEventSubscriptionId> AddIsBgBlurOnChangedEventAsync(ItemId item, IObserver<EventArgs> observer, CancellationToken e)
        {
            return _eventHandlers.AddEventAsync(item, nameof(IWebcamCommodity.IsBgBlurOnChanged), (s, o) => observer.OnNext(o));
        }

		[CommoditySupport(typeof(IWebcamCommodity), CommodityOperation.EventAdd, nameof(IWebcamCommodity.BgBlurChanged))]
        public Task<CommodityEventSubscriptionId> AddBgBlurChangedEventAsync(ItemId item, IObserver<EventArgs> observer, CancellationToken e)
        {
            return _eventHandlers.AddEventAsync(item, nameof(IWebcamCommodity.BgBlurChanged), (s, o) => observer.OnNext(o));
        }

		[CommoditySupport(typeof(IWebcamCommodity), CommodityOperation.EventAdd, nameof(IWebcamCommodity.CurrentSelectedResolutionChanged))]
        public Task<CommodityEventSubscriptionId> AddCurrentSelectedResolutionChangedEventAsync(ItemId item, IObserver<EventArgs> observer, CancellationToken e)
        {
            // Like every add method here, it forwards the item unchanged. Next to the event name,
            // the item is the only per-device value passed to _eventHandlers.
            return _eventHandlers.AddEventAsync(item, nameof(IWebcamCommodity.CurrentSelectedResolutionChanged), (s, o) => observer.OnNext(o));
        }

		/// <summary>
		/// Remove methods carry EventRemove and an interface member name, but the body never uses
		/// that name. The subscription id alone is handed to _eventHandlers.
		/// </summary>
		[CommoditySupport(typeof(IWebcamCommodity), CommodityOperation.EventRemove, nameof(IWebcamCommodity.Connected))]
        public Task RemoveConnectedEventAsync(CommodityEventSubscriptionId subscription, CancellationToken e)
        {
            // Example: an id returned by AddSnoozeChangedEventAsync and passed here produces the
            // same RemoveEventAsync(id) call that any other remove method in this file would make,
            // because every remove body is identical. This method does not check whether the id
            // was already removed or never issued; RemoveEventAsync decides what happens then.
            return _eventHandlers.RemoveEventAsync(subscription);
        }

		[CommoditySupport(typeof(IWebcamCommodity), CommodityOperation.EventRemove, nameof(IWebcamCommodity.Disconnected))]
        public Task RemoveDisconnectedEventAsync(CommodityEventSubscriptionId subscription, CancellationToken e)
        {
            return _eventHandlers.RemoveEventAsync(subscription);
        }

		[CommoditySupport(typeof(IWebcamCommodity), CommodityOperation.EventRemove, nameof(IWebcamCommodity.PeripheralServiceStatusChanged))]
        public Task RemovePeripheralServiceStatusChangedEventAsync(CommodityEventSubscriptionId subscription, CancellationToken e)
        {
            // As with the add methods, the task is returned without await. A caller awaiting it
            // observes the completion or failure of RemoveEventAsync itself.
            return _eventHandlers.RemoveEventAsync(subscription);
        }

		[CommoditySupport(typeof(IWebcamCommodity), CommodityOperation.EventRemove, nameof(IWebcamCommodity.FirmwareVersionChanged))]
        public Task RemoveFirmwareVersionChangedEventAsync(CommodityEventSubscriptionId subscription, CancellationToken e)
        {
            return _eventHandlers.RemoveEventAsync(subscription);
        }

		[CommoditySupport(typeof(IWebcamCommodity), CommodityOperation.EventRemove, nameof(IWebcamCommodity.Esi_IsCameraSensorCoveredChanged))]
        public Task RemoveIsCameraSensorCoveredChangedEventAsync(CommodityEventSubscriptionId subscription, CancellationToken e)
        {
            // The attribute names Esi_IsCameraSensorCoveredChanged with its prefix, while the
            // method name drops it. For removal, the event is identified only by this attribute
            // metadata, since the call itself ignores it.
            return _eventHandlers.RemoveEventAsync(subscription);
        }

		[CommoditySupport(typeof(IWebcamCommodity), CommodityOperation.EventRemove, nameof(IWebcamCommodity.WALSnoozeTimeLeftInSecondsChanged))]
        public Task RemoveWALSnoozeTimeLeftInSecondsChangedEventAsync(CommodityEventSubscriptionId subscription, CancellationToken e)
        {
            return _eventHandlers.RemoveEventAsync(subscription);
        }

		[CommoditySupport(typeof(IWebcamCommodity), CommodityOperation.EventRemove, nameof(IWebcamCommodity.Esi_IsWALLockCountdownStartedChanged))]
        public Task RemoveIsWALLockCountdownStartedChangedEventAsync(CommodityEventSubscriptionId subscription, CancellationToken e)
        {
            return _eventHandlers.RemoveEventAsync(subscription);
        }

		[CommoditySupport(typeof(IWebcamCommodity), CommodityOperation.EventRemove, nameof(IWebcamCommodity.Esi_WALLockCountdownChanged))]
        public Task RemoveWALLockCountdownChangedEventAsync(CommodityEventSubscriptionId subscription, CancellationToken e)
        {
            return _eventHandlers.RemoveEventAsync(subscription);
        }

		[CommoditySupport(typeof(IWebcamCommodity), CommodityOperation.EventRemove, nameof(IWebcamCommodity.IsMicEnumerationOnChanged))]
        public Task RemoveIsMicEnumerationOnChangedEventAsync(CommodityEventSubscriptionId subscription, CancellationToken e)
        {
            return _eventHandlers.RemoveEventAsync(subscription);
        }

		[CommoditySupport(typeof(IWebcamCommodity), CommodityOperation.EventRemove, nameof(IWebcamCommodity.CurrentSelectedPresetIdChanged))]
        public Task RemoveCurrentSelectedPresetIdChangedEventAsync(CommodityEventSubscriptionId subscription, CancellationToken e)
        {
            // The preset-id event is removed the same way as the others. Only the subscription id
            // matters, not which preset or item the original registration named.
            return _eventHandlers.RemoveEventAsync(subscription);
        }

		[CommoditySupport(typeof(IWebcamCommodity), CommodityOperation.EventRemove, nameof(IWebcamCommodity.CustomPresetAdded))]
        public Task RemoveCustomPresetAddedEventAsync(CommodityEventSubscriptionId subscription, CancellationToken e)
        {
            // This only ends delivery of the CustomPresetAdded notification for one subscription.
            // It adds or removes no preset.
            return _eventHandlers.RemoveEventAsync(subscription);
        }

		[CommoditySupport(typeof(IWebcamCommodity), CommodityOperation.EventRemove, nameof(IWebcamCommodity.CustomPresetRemoved))]
        public Task RemoveCustomPresetRemovedEventAsync(CommodityEventSubscriptionId subscription, CancellationToken e)
        {
            return _eventHandlers.RemoveEventAsync(subscription);
        }

		[CommoditySupport(typeof(IWebcamCommodity), CommodityOperation.EventRemove, nameof(IWebcamCommodity.PriorityChanged))]
        public Task RemovePriorityChangedEventAsync(CommodityEventSubscriptionId subscription, CancellationToken e)
        {
            return _eventHandlers.RemoveEventAsync(subscription);
        }

		[CommoditySupport(typeof(IWebcamCommodity), CommodityOperation.EventRemove, nameof(IWebcamCommodity.IsFocusOnChanged))]
        public Task RemoveIsFocusOnChangedEventAsync(CommodityEventSubscriptionId subscription, CancellationToken e)
        {
            return _eventHandlers.RemoveEventAsync(subscription);
        }

		[CommoditySupport(typeof(IWebcamCommodity), CommodityOperation.EventRemove, nameof(IWebcamCommodity.FocusChanged))]
        public Task RemoveFocusChangedEventAsync(CommodityEventSubscriptionId subscription, CancellationToken e)
        {
            return _eventHandlers.RemoveEventAsync(subscription);
        }

		[CommoditySupport(typeof(IWebcamCommodity), CommodityOperation.EventRemove, nameof(IWebcamCommodity.PanChanged))]
        public Task RemovePanChangedEventAsync(CommodityEventSubscriptionId subscription, CancellationToken e)
        {
            // The body does not depend on the event named in the attribute, so the Pan, Tilt and
            // Zoom remove methods differ only in their names and attribute metadata.
            return _eventHandlers.RemoveEventAsync(subscription);
        }

		[CommoditySupport(typeof(IWebcamCommodity), CommodityOperation.EventRemove, nameof(IWebcamCommodity.TiltChanged))]
        public Task RemoveTiltChangedEventAsync(CommodityEventSubscriptionId subscription, CancellationToken e)
        {
            return _eventHandlers.RemoveEventAsync(subscription);
        }

		[CommoditySupport(typeof(IWebcamCommodity), CommodityOperation.EventRemove, nameof(IWebcamCommodity.ZoomChanged))]
        public Task RemoveZoomChangedEventAsync(CommodityEventSubscriptionId subscription, CancellationToken e)
        {
            return _eventHandlers.RemoveEventAsync(subscription);
        }

		[CommoditySupport(typeof(IWebcamCommodity), CommodityOperation.EventRemove, nameof(IWebcamCommodity.BrightnessChanged))]
        public Task RemoveBrightnessChangedEventAsync(CommodityEventSubscriptionId subscription, CancellationToken e)
        {
            return _eventHandlers.RemoveEventAsync(subscription);
        }

		[CommoditySupport(typeof(IWebcamCommodity), CommodityOperation.EventRemove, nameof(IWebcamCommodity.ContrastChanged))]
        public Task RemoveContrastChangedEventAsync(CommodityEventSubscriptionId subscription, CancellationToken e)
        {
            // A caller holding ids from several subscriptions must make one remove call per id.
            // Each call passes exactly one subscription to RemoveEventAsync.
            return _eventHandlers.RemoveEventAsync(subscription);
        }

		[CommoditySupport(typeof(IWebcamCommodity), CommodityOperation.EventRemove, nameof(IWebcamCommodity.AntiFlickerChanged))]
        public Task RemoveAntiFlickerChangedEventAsync(CommodityEventSubscriptionId subscription, CancellationToken e)
        {
            return _eventHandlers.RemoveEventAsync(subscription);
        }

		[CommoditySupport(typeof(IWebcamCommodity), CommodityOperation.EventRemove, nameof(IWebcamCommodity.SaturationChanged))]
        public Task RemoveSaturationChangedEventAsync(CommodityEventSubscriptionId subscription, CancellationToken e)
        {
            return _eventHandlers.RemoveEventAsync(subscription);
        }

		[CommoditySupport(typeof(IWebcamCommodity), CommodityOperation.EventRemove, nameof(IWebcamCommodity.SharpnessChanged))]
        public Task RemoveSharpnessChangedEventAsync(CommodityEventSubscriptionId subscription, CancellationToken e)
        {
            return _eventHandlers.RemoveEventAsync(subscription);
        }

		[CommoditySupport(typeof(IWebcamCommodity), CommodityOperation.EventRemove, nameof(IWebcamCommodity.IsAutoWhiteBalanceOnChanged))]
        public Task RemoveIsAutoWhiteBalanceOnChangedEventAsync(CommodityEventSubscriptionId subscription, CancellationToken e)
        {
            // No observer appears in any remove method. The observer captured at add time is
            // reached only through the handler registered with _eventHandlers, so in this file
            // these remove calls are the only path that ends delivery to it.
            return _eventHandlers.RemoveEventAsync(subscription);
        }
    }
}
