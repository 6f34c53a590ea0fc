/*
 * Exposes one global item through the commodity plugin framework and maps the broker client's
 * settings manager onto it as Get and Set operations and change notifications. The constructor
 * subscribes to the broker client's status, starts the impersonator and looks for the
 * IPlatinumSDKService plugin. While a client is connected, each settings-changed event is
 * re-raised through InvokeEvent into _eventHandlers, keyed by item and event name, where callers
 * registered through the Add methods receive it and leave through the Remove methods. Telemetry
 * events go to the SDK plugin instead, whose reported condition is cached under a lock. Getters
 * return fixed defaults and setters do nothing while no client is connected.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Threading;
using Torritix.Client.Framework.Common;
using Torritix.TechHub.Commodity.Peripheral;
using Torritix.TechHub.Common;
using Torritix.TechHub.Common.Attributes;
using Torritix.TechHub.Common.PluginInterfaces.Commodity;
using Torritix.TechHub.Common.Peripheral;
using Torritix.TechHub.Common.Utilities.BaseClasses;
using Torritix.TechHub.Sdk.Common.Identifiers;
using SOLTARIX.SA.Common;
using JalraRix.DPeM.Broker;
using PelneVio.Common.Enums;
using Torritix.Client.Framework.Interfaces;
using Torritix.Client.Framework.Common.PluginConditions;

namespace Torritix.TechHub.Plugins
{
    /// <summary>
    /// Registers the class with the plugin host using the id, name and description constants below;
    /// attribute arguments must be compile-time constants, which is why these are const fields.
    /// </summary>
    [DtpPluginAttribute(
        DtpPluginId,
        PluginName,
        PluginDescription
        )]
    public class GlobalPeripheralCommodity : BaseCommoditySupportPlugin
    {
        private const string DtpPluginId = "{8B8810F3-B076-4AED-8106-1802941B330C}";
        private const string PluginName = "Torritix Global Peripheral Commodity";
        /// <summary>
        /// Passed to the base constructor; the _log used throughout this class is inherited from
        /// the base class.
        /// </summary>
        private const string LogId = "GlobalPCmmdty";
        private const string PluginDescription = "Handle Global Peripheral commodities core properties and events.";
        /// <summary>
        /// The only item this commodity reports: every settings notification is raised against it,
        /// and the enumerator and support checker are built on it.
        /// </summary>
        private readonly ItemId GlobalItemId = new ItemId("TorritixPeripheral.GlobalPeripheral");
        /// <summary>
        /// Holds a one-element array of GlobalItemId, set in the constructor, so the enumerator and
        /// the support checker always agree on the same single item.
        /// </summary>
        private readonly IEnumerable<ItemId> SupportedItemId;
        /// <summary>
        /// Registry behind every subscription: the Add methods store callbacks in it, the Remove
        /// methods drop them by id, and InvokeEvent dispatches through it.
        /// </summary>
        private readonly EventHandlerIndex _eventHandlers;
        private readonly IAgent _agent;
        /// <summary>
        /// Guards writes to _PlatinumPluginCondition, which happen on thread-pool tasks started by
        /// GetCurrentPlatinumSDKPluginCondition.
        /// </summary>
        private readonly object _PlatinumPluginConditionLock = new object();
        /// <summary>
        /// Stays null until the plugin manager reports a started IPlatinumSDKService; once set,
        /// InitializePlatinumSDKPlugin returns early and never replaces it.
        /// </summary>
        private IPlatinumSDKService _PlatinumSDKPlugin;
        /// <summary>
        /// Last condition reported by the SDK plugin; only error and running conditions are stored,
        /// and other condition types leave the previous value in place.
        /// </summary>
        private PluginCondition _PlatinumPluginCondition;
        /// <summary>
        /// Non-null exactly while a client is connected; getters and setters read through it, so
        /// clearing it switches them to defaults and no-ops.
        /// </summary>
        private IClient _client;
        /// <summary>
        /// Captured on connect so that disconnect unsubscribes from the same instance it subscribed
        /// to; it is not cleared on disconnect, but getters and setters go through _client instead.
        /// </summary>
        private ISettingsManager SettingsManager { get; set; }

        public GlobalPeripheralCommodity(IAgent agent) : base(LogId)
        {
            SupportedItemId = new[] { GlobalItemId };           
            _agent = agent;
            _eventHandlers = new EventHandlerIndex(_log);

            // Subscribed before the impersonator starts, so a status change raised during or after
            // start reaches Client_StatusEvent.
            JalraRix.DPeM.Broker.Client.StatusEvent += Client_StatusEvent;

            // May return null; a non-null client is treated below as already running and connected
            // straight away.
            IClient client = JalraRix.DPeM.Broker.Client.StartImpersonator();

            // With no agent the constructor stops here, so the SDK plugin is never looked up and a
            // client returned by the impersonator is not connected; only later status events can
            // connect one.
            if (_agent == null)
            {
                return;
            }

            // Catches the SDK plugin if it starts after this constructor, since the lookup below
            // only finds plugins that are already started.
            _agent.PluginManager.PluginsStarted += PluginManagerOnPluginsStarted;
            InitializePlatinumSDKPlugin();

            // OnClientConnected ignores calls while a client is held, so a Running status event
            // arriving after this call does not subscribe the handlers twice.
            if (client != null)
            {
                OnClientConnected(client);
            }
        }

        /// <summary>
        /// Running with a non-null client connects; any other status, or a null client,
        /// disconnects, which is harmless when nothing is connected.
        /// </summary>
        private void Client_StatusEvent(ClientStatus status, IClient client)
        {
            if (status == ClientStatus.Running && client != null)
            {
                OnClientConnected(client);
            }
            else
            {
                OnClientDisconnected();
            }

            // Raised on every status event, even when the connection state did not change, and
            // only after connect or disconnect so that subscribers reading settings in their
            // handler see the updated _client.
            this.InvokeEvent<PeripheralServiceStatusChangedArgs>(new ItemId(GlobalItemId.ToString()), "PeripheralServiceStatusChanged", new PeripheralServiceStatusChangedArgs(status.ToString()));        
        }

        /// <summary>
        /// Only the first client is taken: while _client is set, further calls return without doing
        /// anything, which keeps each handler subscribed once.
        /// </summary>
        private void OnClientConnected(IClient client)
        {
            if (_client == null)
            {
                _log.Info($"Client is connected.");
                _client = client;
                SettingsManager = _client.SettingsManager;

                // Each settings-changed event is routed to a handler below that re-raises the new
                // value to subscribers of GlobalItemId.
                SettingsManager.IsLockKeyNotificationsEnabledChanged += OnIsLockKeyNotificationsEnabledChanged;
                SettingsManager.IsBatteryNotificationsEnabledChanged += OnIsBatteryNotificationsEnabledChanged;
                SettingsManager.IsPresenceDetectionSensnorStateNotificationsEnabledChanged += OnIsPresenceDetectionSensnorStateNotificationsEnabledChanged;
                SettingsManager.IsMuteStatusNotificationsEnabledChanged += OnIsMuteStatusNotificationsEnabledChanged;
                SettingsManager.IsAnalyticsEnabledChanged += OnIsAnalyticsEnabledChanged;
                SettingsManager.IsQuickAccessMenuEnabledChanged += OnIsQuickAccessMenuEnabledChanged;
                SettingsManager.IsQuickAccessMenuOSDEnabledChanged += OnIsQuickAccessMenuOSDEnabledChanged;
                // Telemetry is not re-raised to subscribers; it is forwarded to the SDK plugin by
                // SettingsManager_TelemetryEvent.
                SettingsManager.TelemetryEvent += SettingsManager_TelemetryEvent;
                SettingsManager.IsZoomMeetingActiveChanged += OnIsZoomMeetingActiveChanged;
                SettingsManager.IsTeamsMeetingActiveChanged += OnIsTeamsMeetingActiveChanged;
            }
        }

        /// <summary>
        /// Forwards a tag and value pair to the SDK plugin; if the plugin has not been found yet,
        /// the event is only logged and is dropped, not queued.
        /// </summary>
        private void SettingsManager_TelemetryEvent(string EventTag, string EventValue)
        {
            if (_PlatinumSDKPlugin != null)
            {
                _PlatinumSDKPlugin.UpdateEventValue(EventTag, EventValue);
                _log.Info($"PlatinumSDK TelemetryEvent submited: ET:{EventTag}, EV:{EventValue}");
            }
            else
            {
                _log.Info("Platinum SDK Plugin not found.");
            }
        }

        /// <summary>
        /// Does nothing unless a client is connected, then removes exactly the handlers
        /// OnClientConnected added. The two lists must stay in step: a handler added on connect but
        /// not removed here would be attached again on the next connect and fire twice.
        /// </summary>
        private void OnClientDisconnected()
        {
            if (_client != null)
            {
                _log.Info($"Client is disconnected.");
                SettingsManager.IsLockKeyNotificationsEnabledChanged -= OnIsLockKeyNotificationsEnabledChanged;
                SettingsManager.IsBatteryNotificationsEnabledChanged -= OnIsBatteryNotificationsEnabledChanged;
                SettingsManager.IsPresenceDetectionSensnorStateNotificationsEnabledChanged -= OnIsPresenceDetectionSensnorStateNotificationsEnabledChanged;
                SettingsManager.IsMuteStatusNotificationsEnabledChanged -= OnIsMuteStatusNotificationsEnabledChanged;
                SettingsManager.IsAnalyticsEnabledChanged -= OnIsAnalyticsEnabledChanged;
                SettingsManager.IsQuickAccessMenuEnabledChanged -= OnIsQuickAccessMenuEnabledChanged;
                SettingsManager.IsQuickAccessMenuOSDEnabledChanged -= OnIsQuickAccessMenuOSDEnabledChanged;
                SettingsManager.TelemetryEvent -= SettingsManager_TelemetryEvent;
                SettingsManager.IsZoomMeetingActiveChanged -= OnIsZoomMeetingActiveChanged;
                SettingsManager.IsTeamsMeetingActiveChanged -= OnIsTeamsMeetingActiveChanged;
                // Clearing _client makes getters fall back to defaults and setters do nothing, and
                // lets the next Running status connect again.
                _client = null;
            }
        }

        /// <summary>
        /// Each change handler wraps the new value in its own args type and raises it under an
        /// event name that must match the string used by the matching Add method and attribute, or
        /// subscribers never receive it.
        /// </summary>
        private void OnIsQuickAccessMenuOSDEnabledChanged(bool newValue)
        {
            this.InvokeEvent<IsQuickAccessMenuOSDEnabledChangedArgs>(GlobalItemId, "IsQuickAccessMenuOSDEnabledChanged", new IsQuickAccessMenuOSDEnabledChangedArgs(newValue));
        }

        private void OnIsQuickAccessMenuEnabledChanged(bool newValue)
        {
            this.InvokeEvent<IsQuickAccessMenuEnabledChangedArgs>(GlobalItemId, "IsQuickAccessMenuEnabledChanged", new IsQuickAccessMenuEnabledChangedArgs(newValue));
        }

        private void OnIsAnalyticsEnabledChanged(bool newValue)
        {
            this.InvokeEvent<IsAnalyticsEnabledChangedArgs>(GlobalItemId, "IsAnalyticsEnabledChanged", new IsAnalyticsEnabledChangedArgs(newValue));
        }

        private void OnIsMuteStatusNotificationsEnabledChanged(bool newValue)
        {
            this.InvokeEvent<IsMuteStatusNotificationsEnabledChangedArgs>(GlobalItemId, "IsMuteStatusNotificationsEnabledChanged", new IsMuteStatusNotificationsEnabledChangedArgs(newValue));
        }

        /// <summary>
        /// Same forwarding as the other handlers; the event name here is spelled exactly as in the
        /// Add and Remove attributes, and the three must stay identical.
        /// </summary>
        private void OnIsPresenceDetectionSensnorStateNotificationsEnabledChanged(bool newValue)
        {
            this.InvokeEvent<IsPresenceDetectionSensnorStateNotificationsEnabledChangedArgs>(GlobalItemId, "IsPresenceDetectionSensnorStateNotificationsEnabledChanged", new IsPresenceDetectionSensnorStateNotificationsEnabledChangedArgs(newValue));
        }

        private void OnIsBatteryNotificationsEnabledChanged(bool newValue)
        {
            this.InvokeEvent<IsBatteryNotificationsEnabledChangedArgs>(GlobalItemId, "IsBatteryNotificationsEnabledChanged", new IsBatteryNotificationsEnabledChangedArgs(newValue));
        }

        private void OnIsLockKeyNotificationsEnabledChanged(bool newValue)
        {
            this.InvokeEvent<IsLockKeyNotificationsEnabledChangedArgs>(GlobalItemId, "IsLockKeyNotificationsEnabledChanged", new IsLockKeyNotificationsEnabledChangedArgs(newValue));
        }

        /// <summary>
        /// The two meeting-active handlers forward the same way, but their values can only be read
        /// and observed here, since this class exposes no Set operation for them.
        /// </summary>
        private void OnIsZoomMeetingActiveChanged(bool newValue)
        {
            this.InvokeEvent<IsZoomMeetingActiveChangedArgs>(GlobalItemId, "IsZoomMeetingActiveChanged", new IsZoomMeetingActiveChangedArgs(newValue));
        }

        private void OnIsTeamsMeetingActiveChanged(bool newValue)
        {
            this.InvokeEvent<IsTeamsMeetingActiveChangedArgs>(GlobalItemId, "IsTeamsMeetingActiveChanged", new IsTeamsMeetingActiveChangedArgs(newValue));
        }

        /// <summary>
        /// Repeats the constructor's agent wiring before calling the base start.
        /// InitializePlatinumSDKPlugin returns early once the plugin is found, so calling it here
        /// as well does no repeat lookup.
        /// </summary>
        protected void OnStartPlugin()
        {
            if (_agent == null)
            {
                return;
            }

            _agent.PluginManager.PluginsStarted += PluginManagerOnPluginsStarted;
            InitializePlatinumSDKPlugin();
            base.OnStartPlugin();
        }

        /// <summary>
        /// Looks only among started plugins; when none is found the field stays null and the lookup
        /// is retried when PluginsStarted reports an IPlatinumSDKService.
        /// </summary>
        private void InitializePlatinumSDKPlugin()
        {
            if (_PlatinumSDKPlugin != null || _agent == null) return;

            _PlatinumSDKPlugin = _agent.PluginManager.FindPluginByType<IPlatinumSDKService>(PluginResolution.Started);

            // The type test is also false for null, so a failed lookup skips the subscription.
            // When it passes, the change handler is attached before the current condition is read,
            // so a change between the two steps still triggers a read.
            if (_PlatinumSDKPlugin is IFrameworkPluginConditionNotification pluginConditionNotification)
            {
                pluginConditionNotification.PluginConditionChangeHandler += PluginCondition_PluginConditionChangeHandler;
                GetCurrentPlatinumSDKPluginCondition();
            }
        }

        /// <summary>
        /// Ignores the event arguments and reads the current condition again, so the cached value
        /// always comes from the plugin itself.
        /// </summary>
        private void PluginCondition_PluginConditionChangeHandler(object sender, EventArgs e)
        {
            GetCurrentPlatinumSDKPluginCondition();
        }

        /// <summary>
        /// Starts the read on the thread pool and does not wait for it, so the caller returns at
        /// once and any exception from CurrentConditionAsync stays inside that task.
        /// </summary>
        private void GetCurrentPlatinumSDKPluginCondition()
        {
            Task.Run(async () =>
            {
                if (_PlatinumSDKPlugin != null)
                {
                    if (_PlatinumSDKPlugin is IFrameworkPluginConditionNotification pluginConditionNotification)
                    {
                        var pluginCondition = await pluginConditionNotification.CurrentConditionAsync();

                        // Several change notifications can start overlapping tasks; the lock keeps
                        // each write whole, but whichever task takes the lock last decides the
                        // stored value. For example, error then running in quick succession can
                        // leave either one stored.
                        lock (_PlatinumPluginConditionLock)
                        {

                            if (pluginCondition is PluginErrorCondition errorCondition)
                            {
                                _log.Info("GetCurrentPlatinumSDKPluginCondition - Platinum Plugin is in an error condition");
                                _PlatinumPluginCondition = pluginCondition;
                            }
                            else if (pluginCondition is PluginRunningCondition runingCondition)
                            {
                                _log.Info("GetCurrentPlatinumSDKPluginCondition - Platinum Plugin Plugin is in a running condition");
                                _PlatinumPluginCondition = pluginCondition;
                            }
                        }
                    }
                    else
                    {
                        Console.WriteLine("Plugin does not implement IFrameworkPluginConditionNotification.");
                    }
                }
            });
        }
        /// <summary>
        /// Null-safe on both the args and ChangedPlugins. An empty list, or one without an
        /// IPlatinumSDKService, does nothing; otherwise the lookup runs again, which is a no-op
        /// once the plugin is held.
        /// </summary>
        private void PluginManagerOnPluginsStarted(object sender, PluginsStartedEventArgs e)
        {
            if (e != null && (e.ChangedPlugins?.Any() ?? false) && e.ChangedPlugins.OfType<IPlatinumSDKService>().Any())
            {
                InitializePlatinumSDKPlugin();
            }
        }

        /// <summary>
        /// Each Add method stores the observer under the given item and the event name from its
        /// attribute, and returns the id that the matching Remove method takes. The cancellation
        /// token is not used.
        /// </summary>
        [CommoditySupport(
           typeof(IGlobalPeripheralCommodity),
           CommodityOperation.Notification,
           "PeripheralServiceStatusChanged")]
        public Task<CommodityEventSubscriptionId> AddPeripheralServiceStatusChangedEventAsync(
          ItemId item,
          IObserver<EventArgs> observer,
          CancellationToken e)
        {
            // The stored callback drops the sender and passes the event args to the observer's
            // OnNext; OnError and OnCompleted are never called from here.
            return _eventHandlers.AddEventAsync(item, "PeripheralServiceStatusChanged", (s, x) => observer.OnNext(x));
        }

        [CommoditySupport(
            typeof(IGlobalPeripheralCommodity),
            CommodityOperation.Notification,
            "IsLockKeyNotificationsEnabledChanged")]
        public Task<CommodityEventSubscriptionId> AddIsLockKeyNotificationsEnabledEventAsync(
         ItemId item,
         IObserver<EventArgs> observer,
         CancellationToken e)
        {
            // The event name string must match the one raised by
            // OnIsLockKeyNotificationsEnabledChanged.
            return _eventHandlers.AddEventAsync(item, "IsLockKeyNotificationsEnabledChanged", (s, x) => observer.OnNext(x));
        }

        [CommoditySupport(
           typeof(IGlobalPeripheralCommodity),
           CommodityOperation.Notification,
           "IsBatteryNotificationsEnabledChanged")]
        public Task<CommodityEventSubscriptionId> AddIsBatteryNotificationsEnabledChangedEventAsync(
          ItemId item,
          IObserver<EventArgs> observer,
          CancellationToken e)
        {
            return _eventHandlers.AddEventAsync(item, "IsBatteryNotificationsEnabledChanged", (s, x) => observer.OnNext(x));
        }

        [CommoditySupport(
           typeof(IGlobalPeripheralCommodity),
           CommodityOperation.Notification,
           "IsPresenceDetectionSensnorStateNotificationsEnabledChanged")]
        public Task<CommodityEventSubscriptionId> AddIsPresenceDetectionSensnorStateNotificationsEnabledChangedEventAsync(
          ItemId item,
          IObserver<EventArgs> observer,
          CancellationToken e)
        {
            // A mismatch between this string and the handler's would leave this subscription
            // silent without any error.
            return _eventHandlers.AddEventAsync(item, "IsPresenceDetectionSensnorStateNotificationsEnabledChanged", (s, x) => observer.OnNext(x));
        }

        [CommoditySupport(
          typeof(IGlobalPeripheralCommodity),
          CommodityOperation.Notification,
          "IsMuteStatusNotificationsEnabledChanged")]
        public Task<CommodityEventSubscriptionId> AddIsMuteStatusNotificationsEnabledChangedEventAsync(
          ItemId item,
          IObserver<EventArgs> observer,
          CancellationToken e)
        {
            return _eventHandlers.AddEventAsync(item, "IsMuteStatusNotificationsEnabledChanged", (s, x) => observer.OnNext(x));
        }

        [CommoditySupport(
         typeof(IGlobalPeripheralCommodity),
         CommodityOperation.Notification,
         "IsAnalyticsEnabledChanged")]
        public Task<CommodityEventSubscriptionId> AddIsAnalyticsEnabledChangedEventAsync(
          ItemId item,
          IObserver<EventArgs> observer,
          CancellationToken e)
        {
            return _eventHandlers.AddEventAsync(item, "IsAnalyticsEnabledChanged", (s, x) => observer.OnNext(x));
        }

        [CommoditySupport(
        typeof(IGlobalPeripheralCommodity),
        CommodityOperation.Notification,
        "IsQuickAccessMenuEnabledChanged")]
        public Task<CommodityEventSubscriptionId> AddIsQuickAccessMenuEnabledChangedEventAsync(
          ItemId item,
          IObserver<EventArgs> observer,
          CancellationToken e)
        {
            return _eventHandlers.AddEventAsync(item, "IsQuickAccessMenuEnabledChanged", (s, x) => observer.OnNext(x));
        }

        [CommoditySupport(
       typeof(IGlobalPeripheralCommodity),
       CommodityOperation.Notification,
       "IsQuickAccessMenuOSDEnabledChanged")]
        public Task<CommodityEventSubscriptionId> AddIsQuickAccessMenuOSDEnabledChangedEventAsync(
         ItemId item,
         IObserver<EventArgs> observer,
         CancellationToken e)
        {
            // Same pattern; the string here pairs with OnIsQuickAccessMenuOSDEnabledChanged.
            return _eventHandlers.AddEventAsync(item, "IsQuickAccessMenuOSDEnabledChanged", (s, x) => observer.OnNext(x));
        }

        [CommoditySupport(
          typeof(IGlobalPeripheralCommodity),
          CommodityOperation.Notification,
          "IsZoomMeetingActiveChanged")]
        public Task<CommodityEventSubscriptionId> AddIsZoomMeetingActiveChangedAsync(
          ItemId item,
          IObserver<EventArgs> observer,
          CancellationToken e)
        {
            return _eventHandlers.AddEventAsync(item, "IsZoomMeetingActiveChanged", (s, x) => observer.OnNext(x));
        }

        [CommoditySupport(
        typeof(IGlobalPeripheralCommodity),
        CommodityOperation.Notification,
        "IsTeamsMeetingActiveChanged")]
        public Task<CommodityEventSubscriptionId> AddIsTeamsMeetingActiveChangedAsync(
          ItemId item,
          IObserver<EventArgs> observer,
          CancellationToken e)
        {
            // Pairs with OnIsTeamsMeetingActiveChanged; like every Add method, it returns the
            // registry's task directly.
            return _eventHandlers.AddEventAsync(item, "IsTeamsMeetingActiveChanged", (s, x) => observer.OnNext(x));
        }

        /// <summary>
        /// Each Remove method passes only the subscription id on; the event name in the attribute
        /// selects which method the host calls but is not used in the removal.
        /// </summary>
        [CommoditySupport(
            typeof(IGlobalPeripheralCommodity),
            CommodityOperation.Unsubscribe,
            "PeripheralServiceStatusChanged")]
        public Task RemovePeripheralServiceStatusChangedEventAsync(
            CommodityEventSubscriptionId subscription,
            CancellationToken e)
        {
            return _eventHandlers.RemoveEventAsync(subscription);
        }

        [CommoditySupport(
            typeof(IGlobalPeripheralCommodity),
            CommodityOperation.Unsubscribe,
            "IsLockKeyNotificationsEnabledChanged")]
        public Task RemoveIsLockKeyNotificationsEnabledChangedEventAsync(
            CommodityEventSubscriptionId subscription,
            CancellationToken e)
        {
            // Same as the other Remove methods: the id returned by the matching Add method alone
            // identifies the registration.
            return _eventHandlers.RemoveEventAsync(subscription);
        }

        [CommoditySupport(
           typeof(IGlobalPeripheralCommodity),
           CommodityOperation.Unsubscribe,
           "IsBatteryNotificationsEnabledChanged")]
        public Task RemoveIsBatteryNotificationsEnabledChangedEventAsync(
            CommodityEventSubscriptionId subscription,
            CancellationToken e)
        {
            return _eventHandlers.RemoveEventAsync(subscription);
        }

        [CommoditySupport(
           typeof(IGlobalPeripheralCommodity),
           CommodityOperation.Unsubscribe,
           "IsPresenceDetectionSensnorStateNotificationsEnabledChanged")]
        public Task RemoveIsPresenceDetectionSensnorStateNotificationsEnabledChangedEventAsync(
            CommodityEventSubscriptionId subscription,
            CancellationToken e)
        {
            return _eventHandlers.RemoveEventAsync(subscription);
        }

        [CommoditySupport(
           typeof(IGlobalPeripheralCommodity),
           CommodityOperation.Unsubscribe,
           "IsMuteStatusNotificationsEnabledChanged")]
        public Task RemoveIsMuteStatusNotificationsEnabledChangedEventAsync(
            CommodityEventSubscriptionId subscription,
            CancellationToken e)
        {
            return _eventHandlers.RemoveEventAsync(subscription);
        }

        [CommoditySupport(
         typeof(IGlobalPeripheralCommodity),
         CommodityOperation.Unsubscribe,
         "IsAnalyticsEnabledChanged")]
        public Task RemoveIsAnalyticsEnabledChangedEventAsync(
            CommodityEventSubscriptionId subscription,
            CancellationToken e)
        {
            return _eventHandlers.RemoveEventAsync(subscription);
        }

        [CommoditySupport(
        typeof(IGlobalPeripheralCommodity),
        CommodityOperation.Unsubscribe,
        "IsQuickAccessMenuEnabledChanged")]
        public Task RemoveIsQuickAccessMenuEnabledChangedEventAsync(
            CommodityEventSubscriptionId subscription,
            CancellationToken e)
        {
            return _eventHandlers.RemoveEventAsync(subscription);
        }

        [CommoditySupport(
       typeof(IGlobalPeripheralCommodity),
       CommodityOperation.Unsubscribe,
       "IsQuickAccessMenuOSDEnabledChanged")]
        public Task RemoveIsQuickAccessMenuOSDEnabledChangedEventAsync(
            CommodityEventSubscriptionId subscription,
            CancellationToken e)
        {
            return _eventHandlers.RemoveEventAsync(subscription);
        }

        [CommoditySupport(
          typeof(IGlobalPeripheralCommodity),
          CommodityOperation.Unsubscribe,
          "IsZoomMeetingActiveChanged")]
        public Task RemoveIsZoomMeetingActiveChangedAsync(
            CommodityEventSubscriptionId subscription,
            CancellationToken e)
        {
            return _eventHandlers.RemoveEventAsync(subscription);
        }

        [CommoditySupport(
        typeof(IGlobalPeripheralCommodity),
        CommodityOperation.Unsubscribe,
        "IsTeamsMeetingActiveChanged")]
        public Task RemoveIsTeamsMeetingActiveChangedAsync(
            CommodityEventSubscriptionId subscription,
            CancellationToken e)
        {
            // Last of the Remove methods; the cancellation token is ignored here too.
            return _eventHandlers.RemoveEventAsync(subscription);
        }

        /// <summary>
        /// Returns the one-item sequence as an already-completed task; it is built once in the
        /// constructor, so concurrent calls all see the same item.
        /// </summary>
        [ItemEnumerator(typeof(IGlobalPeripheralCommodity), AllowConcurrentCalls = true)]
        public Task<IEnumerable<ItemId>> ItemEnumeratorAsync(CancellationToken e)
        {
            return Task.FromResult(SupportedItemId);
        }

        [OperationSupportChecker(typeof(IGlobalPeripheralCommodity), AllowConcurrentCalls = true)]
        public ValueTask<bool> SupportCheckerAsync(ItemId item, string memberName, CommodityOperation operation, CancellationToken e)
        {
            // The member name and operation are not checked, so the answer depends only on whether
            // the item equals GlobalItemId.
            return ValueTask.FromResult(SupportedItemId.Any(x => x == item));
        }


        /// <summary>
        /// Each getter reads the live settings manager through _client; while disconnected it
        /// returns a fixed default. For example, with _client null this returns true, as do the
        /// battery, mute, analytics and both quick-access getters.
        /// </summary>
        [CommoditySupport(typeof(IGlobalPeripheralCommodity), CommodityOperation.Get, "IsLockKeyNotificationsEnabled", AllowConcurrentCalls = true)]
        public Task<bool> GetIsLockKeyNotificationsEnabledAsync(ItemId item, CancellationToken e)
        {
            return Task.FromResult(_client?.SettingsManager.IsLockKeyNotificationsEnabled ?? true);
        }

        [CommoditySupport(typeof(IGlobalPeripheralCommodity), CommodityOperation.Get, "IsBatteryNotificationsEnabled", AllowConcurrentCalls = true)]
        public Task<bool> GetIsBatteryNotificationsEnabledAsync(ItemId item, CancellationToken e)
        {
            return Task.FromResult(_client?.SettingsManager.IsBatteryNotificationsEnabled ?? true);
        }

        [CommoditySupport(typeof(IGlobalPeripheralCommodity), CommodityOperation.Get, "IsPresenceDetectionSensnorStateNotificationsEnabled", AllowConcurrentCalls = true)]
        public Task<bool> GetIsPresenceDetectionSensnorStateNotificationsEnabledAsync(ItemId item, CancellationToken e)
        {
            // Unlike most getters, this one defaults to false while no client is connected.
            return Task.FromResult(_client?.SettingsManager.IsPresenceDetectionSensnorStateNotificationsEnabled ?? false);
        }

        [CommoditySupport(typeof(IGlobalPeripheralCommodity), CommodityOperation.Get, "IsMuteStatusNotificationsEnabled", AllowConcurrentCalls = true)]
        public Task<bool> GetIsMuteStatusNotificationsEnabledAsync(ItemId item, CancellationToken e)
        {
            return Task.FromResult(_client?.SettingsManager.IsMuteStatusNotificationsEnabled ?? true);
        }

        [CommoditySupport(typeof(IGlobalPeripheralCommodity), CommodityOperation.Get, "IsAnalyticsEnabled", AllowConcurrentCalls = true)]
        public Task<bool> GetIsAnalyticsEnabledAsync(ItemId item, CancellationToken e)
        {
            return Task.FromResult(_client?.SettingsManager.IsAnalyticsEnabled ?? true);
        }

        [CommoditySupport(typeof(IGlobalPeripheralCommodity), CommodityOperation.Get, "IsQuickAccessMenuEnabled", AllowConcurrentCalls = true)]
        public Task<bool> GetIsQuickAccessMenuEnabledAsync(ItemId item, CancellationToken e)
        {
            return Task.FromResult(_client?.SettingsManager.IsQuickAccessMenuEnabled ?? true);
        }

        [CommoditySupport(typeof(IGlobalPeripheralCommodity), CommodityOperation.Get, "IsQuickAccessMenuOSDEnabled", AllowConcurrentCalls = true)]
        public Task<bool> GetIsQuickAccessMenuOSDEnabledAsync(ItemId item, CancellationToken e)
        {
            return Task.FromResult(_client?.SettingsManager.IsQuickAccessMenuOSDEnabled ?? true);
        }

        [CommoditySupport(typeof(IGlobalPeripheralCommodity), CommodityOperation.Get, "IsZoomMeetingActive", AllowConcurrentCalls = true)]
        public Task<bool> GetIsZoomMeetingActiveAsync(ItemId item, CancellationToken e)
        {
            // Both meeting-active getters default to false while disconnected.
            return Task.FromResult(_client?.SettingsManager.IsZoomMeetingActive ?? false);
        }

        [CommoditySupport(typeof(IGlobalPeripheralCommodity), CommodityOperation.Get, "IsTeamsMeetingActive", AllowConcurrentCalls = true)]
        public Task<bool> GetIsTeamsMeetingActiveAsync(ItemId item, CancellationToken e)
        {
            return Task.FromResult(_client?.SettingsManager.IsTeamsMeetingActive ?? false);
        }

        /// <summary>
        /// Each setter writes through to the settings manager when connected; while disconnected,
        /// the value is discarded and the task still completes normally. Subscribers hear of a
        /// change only through the settings manager's changed event handled above, not from here.
        /// </summary>
        [CommoditySupport(typeof(IGlobalPeripheralCommodity), CommodityOperation.Set, "IsLockKeyNotificationsEnabled")]
        public async Task SetIsLockKeyNotificationsEnabledAsync(ItemId item, bool newValue, CancellationToken e)
        {
            _client?.SettingsManager.SetIsLockKeyNotificationsEnabled(newValue);
            // Gives the async method an await; the method still finishes synchronously.
            await Task.CompletedTask;
        }

        [CommoditySupport(typeof(IGlobalPeripheralCommodity), CommodityOperation.Set, "IsBatteryNotificationsEnabled")]
        public async Task SetIsBatteryNotificationsEnabledAsync(ItemId item, bool newValue, CancellationToken e)
        {
            _client?.SettingsManager.SetIsBatteryNotificationsEnabled(newValue);
            await Task.CompletedTask;
        }

        [CommoditySupport(typeof(IGlobalPeripheralCommodity), CommodityOperation.Set, "IsPresenceDetectionSensnorStateNotificationsEnabled")]
        public async Task SetIsPresenceDetectionSensnorStateNotificationsEnabledAsync(ItemId item, bool newValue, CancellationToken e)
        {
            _client?.SettingsManager.SetIsPresenceDetectionSensnorStateNotificationsEnabled(newValue);
            await Task.CompletedTask;
        }

        [CommoditySupport(typeof(IGlobalPeripheralCommodity), CommodityOperation.Set, "IsMuteStatusNotificationsEnabled")]
        public async Task SetIsMuteStatusNotificationsEnabledAsync(ItemId item, bool newValue, CancellationToken e)
        {
            _client?.SettingsManager.SetIsMuteStatusNotificationsEnabled(newValue);
            await Task.CompletedTask;
        }

        [CommoditySupport(typeof(IGlobalPeripheralCommodity), CommodityOperation.Set, "IsAnalyticsEnabled")]
        public async Task SetIsAnalyticsEnabledAsync(ItemId item, bool newValue, CancellationToken e)
        {
            _client?.SettingsManager.SetIsAnalyticsEnabled(newValue);
            await Task.CompletedTask;
        }

        [CommoditySupport(typeof(IGlobalPeripheralCommodity), CommodityOperation.Set, "IsQuickAccessMenuEnabled")]
        public async Task SetIsQuickAccessMenuEnabledAsync(ItemId item, bool newValue, CancellationToken e)
        {
            _client?.SettingsManager.SetIsQuickAccessMenuEnabled(newValue);
            await Task.CompletedTask;
        }

        [CommoditySupport(typeof(IGlobalPeripheralCommodity), CommodityOperation.Set, "IsQuickAccessMenuOSDEnabled")]
        public async Task SetIsQuickAccessMenuOSDEnabledAsync(ItemId item, bool newValue, CancellationToken e)
        {
            _client?.SettingsManager.SetIsQuickAccessMenuOSDEnabled(newValue);
            // The meeting-active flags have Get and notification entries only, so this is the last
            // setter.
            await Task.CompletedTask;
        }
        /// <summary>
        /// Single path from every change handler and from the status event into _eventHandlers; the
        /// constraint keeps the args assignable to the EventArgs the observers receive.
        /// </summary>
        private void InvokeEvent<TEventArgs>(ItemId item, string eventName, TEventArgs eventArgs)
            where TEventArgs : EventArgs
        {
            _eventHandlers.InvokeEvent(item, eventName, eventArgs);
        }
    }
}
