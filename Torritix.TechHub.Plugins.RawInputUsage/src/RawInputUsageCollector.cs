/*
 * Collects raw input device usage by subscribing, on start, to usage events from a system
 * notification plugin and buffering each event in a list. When the framework invokes the
 * collection method, the buffered events are merged into one record and the buffer is cleared:
 * event intervals are summed into the sampling interval, and per-device usage times are grouped
 * and summed by device type. OnStart must find the notification plugin before the listener can be
 * registered, and OnStop disposes that listener. The event callback and the collection method
 * share one lock, so no event is added while the buffer is merged and cleared.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Torritix.Client.Framework.Common;
using Torritix.Client.Framework.Interfaces;
using Torritix.TechHub.Common;
using Torritix.TechHub.Common.Attributes;
using Torritix.TechHub.Common.Utilities.BaseClasses;
using Torritix.TechHub.Sdk.Common.Utilities.Logging;
using Torritix.TechHub.Datatypes;
using Torritix.TechHub.Metadata;
using Torritix.TechHub.Plugins.SystemNotification;
using Torritix.TechHub.Plugins.SystemNotification.Events;
using Torritix.TechHub.Sdk.Common.Identifiers;
using Torritix.TechHub.Sdk.Common.Utilities.Extensions;
using Torritix.TechHub.Sdk.Metadata;
using Google.Protobuf.WellKnownTypes;

namespace Torritix.TechHub.Plugins
{
    [DtpPlugin(Id, Name, Description)]
    [PluginRequires(Id = "{b06f1a67-adc4-44e2-9cb8-d178e3d5f0c5}", Version = "3.6.7.9056")]
    public class RawInputUsageCollector : BaseCollectorPlugin
    {
        private const string Id = "{26c271f2-fc44-4d32-8917-42ce9375d92c}";
        private const string Name = "RawInputUsage Collector Plugin";
        private const string LogId = "RawInputUsage";
        private const string Description = "Collect the usage of raw input";
        /// <summary>
        /// Guards _cachedAllEvents between the event callback and the collection method.
        /// </summary>
        private object _lock = new();

        private readonly DatatypeId _datatypeId = (new RawInputUsageInfo()).Metadata.DatatypeId;
        private readonly ItemId _rawInputItemId = new ItemId(LogId);
        private ISystemNotificationSupport _sns = null;

        private IEventListener _rawInputEventListener = null;

        /// <summary>
        /// Holds the events received since the last collection and is emptied by each collection.
        /// </summary>
        private readonly List<RawInputUsageEvent> _cachedAllEvents = new();

        // Error message if collection failed.
        internal const string ErrorMessage = "Failure during the collection of rawinput usage information.";

        public RawInputUsageCollector(IAgent agent)
            : base(LogId)
        {
            _agent = agent;
            // The `as` cast yields null when the value is missing or is not a string array, so the
            // switchable log is installed only when the flag is actually passed.
            string[] args = agent.DynamicValueGet("args") as string[];
            if (args is not null && args.Contains("UseSwitchLogger"))
            {
                _log = new SwitchableLog(_log,
                     new PrivilegedLog(_log),
                     SwitchableLog.SwitchWhenNotSystemContext);
                _log.Debug("SwitchableLog is used for " + Name);
            }
        }

        private void AcquireListener()
        {
            // Makes repeated calls no-ops while a listener is held.
            if (_rawInputEventListener is not null) return;
            try
            {
                _log.Trace($"{nameof(RawInputUsageCollector)}: register {nameof(RawInputUsageEvent)} at {DateTime.Now}");
                _rawInputEventListener = _sns.GetEventListener<RawInputUsageEvent>(OnRawInputUsageEvent);
                _rawInputEventListener.RunAsync();
            }
            catch (Exception ex)
            {
                // Registration failures are logged, not rethrown, so OnStart still reaches
                // base.OnStart without a listener.
                _log.Error($"{nameof(RawInputUsageCollector)}: failed to register {typeof(RawInputUsageEvent)}").Debug(ex);
            }
        }

        public override void OnStart()
        {
            using (DebugEx.TraceEntryAndExit($"{nameof(RawInputUsageCollector)}.{nameof(OnStart)}"))
            {
                _sns = _agent.PluginManager.FindPlugin<ISystemNotificationSupport>();
                // Throws before any registration, because AcquireListener dereferences _sns.
                if (_sns is null) throw new Exception($"plugin of {nameof(ISystemNotificationSupport)} is not available");
                AcquireListener();
                base.OnStart();
            }
        }

        public void OnRawInputUsageEvent(RawInputUsageEvent @event)
        {
            lock (_lock)
            {
                _cachedAllEvents.Add(@event);
            }
        }

        private void RelinquishListener()
        {
            if (_rawInputEventListener is null) return;
            try
            {
                _log.Trace($"{nameof(RawInputUsageCollector)}: deregister {nameof(RawInputUsageEvent)} at {DateTime.Now}");
                _rawInputEventListener.Dispose();
                // Reset so that a later OnStart can register a fresh listener. This is reached
                // only when Dispose does not throw.
                _rawInputEventListener = null;
            }
            catch (Exception ex)
            {
                _log.Error($"{nameof(RawInputUsageCollector)}: failed to deregister {nameof(RawInputUsageEvent)}").Debug(ex);
            }
        }

        public override void OnStop()
        {
            using (DebugEx.TraceEntryAndExit($"{nameof(RawInputUsageCollector)}.{nameof(OnStop)}"))
            {
                RelinquishListener();
                base.OnStop();
            }
        }

        [CollectionMethod]
        private List<CollectionDatatypeItem<RawInputUsageInfo>> CollectRawInputUsageInfo(ItemId itemId, CancellationToken cancellationToken)
        {
            // Only one item exists. A specific id other than it is rejected, while a non-specific
            // id returns that single merged item.
            if (itemId.IsSpecific && itemId != _rawInputItemId) throw new ArgumentOutOfRangeException($"the item '{itemId}' does not exist");

            lock (_lock)
            {
                // Example: two buffered events with intervals of 30 s and 60 s give a
                // SamplingInterval of 90 s. With no events it is zero and Data stays empty.
                var mergeInfo = new RawInputUsageInfo()
                {
                    SamplingInterval = Duration.FromTimeSpan(_cachedAllEvents.Aggregate(TimeSpan.Zero, (TimeSpan sum, RawInputUsageEvent e) => sum + e.Interval))
                };

                // Flattens every event's (device type, time) pairs, drops undefined types and sums
                // per type. Example: an event with (Keyboard 5 s, Mouse 2 s) and another with
                // (Keyboard 3 s, Undefined 1 s) yield Keyboard 8 s and Mouse 2 s.
                _cachedAllEvents.SelectMany(e => e.TotalTimeOfUsingDevice)
                    .Where(e => e.Item1 != RawInputUsageEvent.DeviceType.DtUndefined)
                    .GroupBy(usageTuple => usageTuple.Item1)
                    .Select(group => new { DeviceType = group.Key, TotalTime = group.Aggregate(TimeSpan.Zero, (TimeSpan sum, (RawInputUsageEvent.DeviceType, TimeSpan) item) => sum + item.Item2) })
                    .ForEach(result => mergeInfo.Data.Add(new RawInputUsageData()
                    {
                        Type = MapDeviceType(result.DeviceType),
                        TotalUsage = Duration.FromTimeSpan(result.TotalTime)
                    }));

                var cdis = new List<CollectionDatatypeItem<RawInputUsageInfo>>();
                cdis.Add(new(mergeInfo, _rawInputItemId, DateTimeOffset.UtcNow));
                // Cleared inside the same lock after the merge, so the next collection covers only
                // newer events and none are counted twice.
                _cachedAllEvents.Clear();
                return cdis;
            }
        }

        /// <summary>
        /// Any device type without a mapping, including new enum values, maps to Unknown.
        /// </summary>
        internal static RawInputType MapDeviceType(RawInputUsageEvent.DeviceType dt)
        {
            // DtPointer becomes Touchpad. DtUndefined never arrives here from the collection
            // method because it is filtered out first, but a direct call would map it to Unknown.
            return dt switch
            {
                RawInputUsageEvent.DeviceType.DtKeyboard => RawInputType.Keyboard,
                RawInputUsageEvent.DeviceType.DtMouse => RawInputType.Mouse,
                RawInputUsageEvent.DeviceType.DtPointer => RawInputType.Touchpad,
                RawInputUsageEvent.DeviceType.DtTouchscreen => RawInputType.Touchscreen,
                _ => RawInputType.Unknown,
            };
        }
    }
}
