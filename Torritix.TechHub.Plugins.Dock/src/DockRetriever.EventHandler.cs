/*
 * Turns operating-system device and power notifications into dock events for subscribers.
 * Event_StartUp registers a device-change listener and a suspend/resume listener. Both handlers
 * sleep for a registry-configured delay, then dispatch to the insertion, removal or resume logic.
 * That logic runs on thread-pool tasks, and each task first waits on the startup-collection gate.
 * The tasks then refresh the connected-path set through CollectDockInfoEvents and raise
 * DockInfoRaised and DockStateEventRaised. Paired tasks are ordered by reset events: the
 * collecting task signals, and the delivering task waits for that signal before it reads the
 * refreshed data. A separate loop re-announces every connected path as OnGoing once per report
 * interval.
 */
using Torritix.TechHub.Datatypes;
using Torritix.TechHub.Plugins.SystemNotification;
using Torritix.TechHub.Plugins.SystemNotification.Events;
using Torritix.TechHub.Sdk.Common.Identifiers;
using Torritix.TechHub.Sdk.Exceptions;
using Google.Protobuf.WellKnownTypes;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using static Torritix.TechHub.Plugins.SystemNotification.Events.DeviceChangeEvent;
using static Torritix.TechHub.Plugins.SystemNotification.Events.SuspendResumeNotificationEvent;

namespace Torritix.TechHub.Plugins
    {
    public partial class DockRetriever
        {
        #pragma warning disable IDE0060 // Remove unused parameter
        /// <summary>
        /// Accepts a device interface path only if it starts with two backslashes and has at least
        /// one character after the next backslash. The text after that backslash is split on '#',
        /// and its first two pieces, joined by a backslash, must equal expectedName ignoring case.
        /// For example, \\?\HID#VID_1234&amp;PID_5678#7&amp;abc#{guid} gives index 3, pieces HID
        /// and VID_1234&amp;PID_5678, and the name HID\VID_1234&amp;PID_5678. Pieces beyond the
        /// second are ignored.
        /// </summary>
        private bool MatchDeviceName(string rawName, string expectedName)
            {
            int index = 0;

            if (rawName.StartsWith(@"\\") && rawName.Length > 2)
                {
                // The search starts at 2 to skip the leading pair, so index lands on the separator
                // after the first path element.
                index = rawName.IndexOf('\\', 2);

                // A missing separator and a separator that ends the string both reject the path,
                // since nothing would be left to split.
                if (index >= 0 && index + 1 < rawName.Length)
                    {
                    // Good
                    }
                else
                    {
                    _log.Debug($"{nameof(DockRetriever)}.{nameof(MatchDeviceName)}: invalid device interface path (device name) received: {rawName}");
                    return false;
                    }
                }
            else
                {
                _log.Debug($"{nameof(DockRetriever)}.{nameof(MatchDeviceName)}: invalid device interface path (device name) received: {rawName}");
                return false;
                }

            string[] splits = rawName.Substring(index + 1).Split('#');

            // length above 2 is ignored
            if (splits.Length < 2)
                {
                // A path with no '#' gives a single piece and cannot form the two-part name, so it
                // is logged as an error and rejected.
                _log.Error($"{nameof(DockRetriever)}.{nameof(MatchDeviceName)}: invalid device interface path (device name): {rawName}");

                return false;
                }

            string name = splits[0] + '\\' + splits[1];

            return string.Equals(name, expectedName, StringComparison.OrdinalIgnoreCase);
            }
        #pragma warning restore IDE0060

        /// <summary>
        /// Device interface class GUIDs used as keys in _dockDevInterfaceClassDictionary and
        /// _supportedDeviceList.
        /// </summary>
        private static readonly Guid GUID_DEVINTERFACE_HID = new Guid("4D1E55B2-F16F-11CF-88CB-001111000030");
        private static readonly Guid GUID_DEVINTERFACE_USB_HUB = new Guid("F18A0E88-C30C-11D0-8815-00A0C906BED8");

        /// <summary>
        /// Item id for DockInfo items, built from the marketing name with a fixed prefix.
        /// </summary>
        public static ItemId ToDockInfoItemId(string marketingName) => new ItemId("Dock_" + marketingName);
        /// <summary>
        /// Upper-casing maps every casing of the same path to one item id, in line with the
        /// case-insensitive path set. path must not be null.
        /// </summary>
        public static ItemId ToDockStateEventItemId(string path) => new ItemId("DockEvent_" + path.ToUpper());

        private void Event_StartUp()
            {
            using (_ = DebugEx.TraceEntryAndExit())
                {
                // Pairs each supported class GUID with a predicate that runs MatchDeviceName
                // against that entry's expected name. The device-change listener receives these
                // pairs as its user argument.
                DeviceChangeEvent.UserArgument userArgument = new DeviceChangeEvent.UserArgument(
                                                                _supportedDeviceList.Select(
                                                                    dev =>
                                                                        new ValueTuple<Guid, Func<string, bool>>(
                                                                            dev.Item1,
                                                                            rawName => MatchDeviceName(rawName, dev.Item2)
                                                                            )
                                                                        ).ToList()
                                                                );

                // Holds the step being attempted, so the catch block can report which one failed.
                string snsInstructionFinished = null;

                try
                    {
                    snsInstructionFinished = "finding SNS";
                    // A missing notification plugin is turned into an exception so it reaches the
                    // same catch and log as the other failures.
                    ISystemNotificationSupport sns = _agent.PluginManager.FindPlugin<ISystemNotificationSupport>()
                                                        ?? throw new PluginNotReadyException("plugin of ISystemNotificationSupport is not found");

                    snsInstructionFinished = $"subscribe for {nameof(DeviceChangeEvent)}";
                    _dockEventListener = sns.GetEventListener<DeviceChangeEvent>(DeviceChangeEventHandler,
                        userArgument
                    );

                    snsInstructionFinished = $"subscribe for {nameof(SuspendResumeNotificationEvent)}";
                    _resumeEventListener = sns.GetEventListener<SuspendResumeNotificationEvent>(SuspendResumeNotificationEventHandler
                    );
                    _resumeEventListener.SetDelayInterval(TimeSpan.FromSeconds(20));
                    }
                catch (Exception ex)
                    {
                    // Errors are logged, not rethrown, so startup continues with whichever
                    // listeners were created before the failure.
                    _log.Error($"{nameof(DockRetriever)}.{nameof(Event_StartUp)}: failed to {snsInstructionFinished}, unexpceted error: {ex.Message}");
                    }

                // The null checks start only the listeners that were created. A failure at the
                // resume step still leaves the device-change listener running.
                _dockEventListener?.RunAsync();
                _resumeEventListener?.RunAsync();

                // Not awaited. The method blocks on the startup gate before its first await, so
                // this call can hold Event_StartUp for up to 30 seconds, until
                // OnDockCollectorPluginStartup signals.
                PeriodicReportStateAsync();
                }
            }

        private void Event_CloseDown()
            {
            // Each listener is disposed in its own try block, so a failure on the first does not
            // stop the second. A listener that was never created is null, and the cast plus ?.
            // skips it.
            try
                {
                ((IDisposable)_dockEventListener)?.Dispose();
                }
            catch (Exception ex)
                {
                _log.Error($"{nameof(DockRetriever)}.{nameof(Event_CloseDown)}: failed to unsubscribe {nameof(DeviceChangeEvent)}, unexpceted error: {ex.Message}");
                }

            try
                {
                ((IDisposable)_resumeEventListener)?.Dispose();
                }
            catch (Exception ex)
                {
                _log.Error($"{nameof(DockRetriever)}.{nameof(Event_CloseDown)}: failed to unsubscribe {nameof(SuspendResumeNotificationEvent)}, unexpceted error: {ex.Message}");
                }

            // The fields are cleared even when disposal failed.
            _dockEventListener = null;
            _resumeEventListener = null;
            }

        /// <summary>
        /// Waits once for the startup collection, then loops with no exit. Each _reportInterval
        /// (one hour) it raises an OnGoing DockStateEvent for every connected path. A timeout on
        /// the wait only logs, and the loop still starts; cancellation of the wait ends the method
        /// before the loop.
        /// </summary>
        private async Task PeriodicReportStateAsync()
            {
            try
                {
                if (!_collectDockInfoOnStartupCompleted.Wait(_timeout30Seconds, _cancellationToken))
                    {
                    _log.Error($"{nameof(DockRetriever)}.{nameof(PeriodicReportStateAsync)}: failed to collect {nameof(DockInfo)} items after waiting {_timeout30Seconds} seconds on plugin startup");
                    }
                }
            catch (OperationCanceledException)
                {
                _log.Debug($"{nameof(DockRetriever)}.{nameof(PeriodicReportStateAsync)}: _collectDockInfoOnStartupCompleted operation is canceled");
                return;
                }
            catch (Exception ex)
                {
                _log.Error($"{nameof(DockRetriever)}.{nameof(PeriodicReportStateAsync)}: {nameof(_collectDockInfoOnStartupCompleted)} unexpected error: {ex.Message}");
                }

            while (true)
                {
                // The first reports go out one interval after the wait, not immediately.
                await Task.Delay(_reportInterval);

                // The set is enumerated under the same lock that OnDockRemoval and OnResume take
                // before changing or diffing it.
                lock (_connectedDockDevicePaths)
                    {
                    // Every event in one pass shares this timestamp.
                    DateTimeOffset now = DateTimeOffset.UtcNow;

                    foreach (string path in _connectedDockDevicePaths)
                        {
                        ItemId itemId = ToDockStateEventItemId(path);

                        // CreateDockStateEvent derives the class GUID and class name from the last
                        // '#' segment of this path.
                        DockStateEvent dockState = CreateDockStateEvent(
                                                    DockStateEvent.Types.DockStateType.OnGoing,
                                                    path, // full path from previous event
                                                    now
                                                    );

                        // A subscriber exception is logged per path, so the remaining paths are
                        // still reported.
                        try
                            {
                            DockStateEventRaised?.Invoke(this, new IDockRetriever.DockStateEventRaisedEventArgs(itemId, dockState, now));
                            }
                        catch (Exception ex)
                            {
                            _log.Error($"{nameof(DockRetriever)}.{nameof(PeriodicReportStateAsync)}: in delivering {nameof(DockStateEvent)} unexpected error: {ex.Message}");
                            }
                        }

                    }
                }
            }

        /// <summary>
        /// Reads the collection delay from an integer value under HKLM. A missing key, a missing
        /// value, or a value of another type (for which as int? yields null) gives zero. The value
        /// is read on every call, so a change applies to the next event. For example, a DWORD of 15
        /// gives a 15-second delay.
        /// </summary>
        private static TimeSpan GetDelayTimeOfCollection()
            {
            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(DockCollectionBehaviorConfigKey))
                {
                if(key is null)
                    {
                    return TimeSpan.Zero;
                    }

                int? seconds = key?.GetValue(DelayTimeOfCollection) as int?;

                return seconds.HasValue ? TimeSpan.FromSeconds(seconds.Value) : TimeSpan.Zero;
                }
            }

        /// <summary>
        /// Builds a state event holding the path upper-cased in invariant culture, the timestamp,
        /// and the current collection delay in seconds. It then fills the class GUID and class name
        /// from the path's last '#' segment.
        /// </summary>
        private DockStateEvent CreateDockStateEvent(DockStateEvent.Types.DockStateType dockStateType, string dockDeviceInterfacePath, DateTimeOffset utcTime)
            {
            DockStateEvent dockStateEvent = new DockStateEvent
                {
                DevicePath = dockDeviceInterfacePath.ToUpper(CultureInfo.InvariantCulture),
                StateType = dockStateType,
                Timestamp = Timestamp.FromDateTimeOffset(utcTime),
                DelayTimeOfCollectionInSecond = GetDelayTimeOfCollection().TotalSeconds
                };

            // The DeviceClassGuid and DeviceClass are for Dock devices
            string[] splits = dockDeviceInterfacePath.Split('#');
            // Split always returns at least one piece, so the check rests on TryParse. A trailing
            // segment in braces, such as {guid}, parses because TryParse accepts the braced form.
            if (splits.Length > 0 && Guid.TryParse(splits.Last(), out Guid guid))
                {
                // Guid.ToString() gives the hyphenated form without braces, so the stored GUID has
                // no braces even if the path did.
                dockStateEvent.DeviceClassGuid = guid.ToString().ToUpper();
                // A GUID missing from the dictionary leaves DeviceClass null while DeviceClassGuid
                // is still set.
                dockStateEvent.DeviceClass = _dockDevInterfaceClassDictionary.TryGetValue(guid, out string deviceClass) ? deviceClass : null;
                }
            else
                {
                // For a path without a parseable GUID, the event is still returned, only without
                // the class fields.
                _log.Error($"{nameof(DockRetriever)}.{nameof(CreateDockStateEvent)}: invalid dock device interface path (dock device name), does not contain a legal Device Class GUID");
                }

            return dockStateEvent;
            }

        /// <summary>
        /// Starts, without awaiting, the first collection after the registry delay. When it
        /// finishes it sets _collectDockInfoOnStartupCompleted, which stays set and opens the gate
        /// every other handler waits on. An exception from the collection skips Set, so waiters
        /// fall through only when their timeouts expire.
        /// </summary>
        private void OnDockCollectorPluginStartup()
            {
            using (DebugEx.DebugEntryAndExit())
                {
                Task.Run(async () =>
                {
                    using (DebugEx.DebugEntryAndExit($"{nameof(Task)}.{nameof(Task.Run)}()"))
                        {
                        await Task.Delay(GetDelayTimeOfCollection()).ConfigureAwait(false);

                        // Besides returning the items, this call replaces
                        // _connectedDockDevicePaths, the set that the hourly reports enumerate.
                        List<IDockRetriever.DockInfoRaisedEventArgs> dockInfoItems = CollectDockInfoEvents();

                        // A null result from the retriever counts as zero items.
                        int count = dockInfoItems?.Count ?? 0;

                        _log.Trace($"{nameof(CollectDockInfoEvents)} got {count} {nameof(DockInfo)} item(s)").Debug();

                        _collectDockInfoOnStartupCompleted.Set();
                        }

                });
                }
            }

        /// <summary>
        /// Runs two tasks in parallel. One refreshes the dock data and raises DockInfo for the
        /// inserted device. The other raises the Insertion state event only after the first
        /// signals, or after 60 seconds.
        /// </summary>
        private void OnDockInsertion(DeviceChangeEvent e)
            {
            using (DebugEx.DebugEntryAndExit())
                {
                // Deliver DockInfo
                Task.Run(() =>
                {
                    using (DebugEx.DebugEntryAndExit($"{nameof(Task)}.{nameof(Task.Run)}(): {nameof(DockInfo)}"))
                        {
                        try
                            {
                            // A timeout here only logs, and the collection still proceeds; only
                            // cancellation stops the task.
                            if(!_collectDockInfoOnStartupCompleted.Wait(_timeout30Seconds, _cancellationToken))
                                {
                                _log.Error($"{nameof(DockRetriever)}.{nameof(OnDockInsertion)}.{nameof(Task)}.{nameof(Task.Run)}(): {nameof(DockInfo)}: failed " +
                                    $"to get dock device interface path after waiting {_timeout30Seconds} seconds on plugin startup");
                                }
                            }
                        catch (OperationCanceledException)
                            {
                            _log.Debug($"{nameof(DockRetriever)}.{nameof(OnDockInsertion)}.{nameof(Task)}.{nameof(Task.Run)}(): " +
                                $"{nameof(DockInfo)}: {nameof(_collectDockInfoOnStartupCompleted)} operation is canceled");
                            return;
                            }
                        catch (Exception ex)
                            {
                            _log.Error($"{nameof(DockRetriever)}.{nameof(OnDockInsertion)}.{nameof(Task)}.{nameof(Task.Run)}(): {nameof(DockInfo)}: " +
                                $"{nameof(_collectDockInfoOnStartupCompleted)} unexpected error: {ex.Message}");
                            }

                        // This collection refreshes _connectedDockDevicePaths, so the new dock
                        // joins the set used by the hourly reports.
                        List<IDockRetriever.DockInfoRaisedEventArgs> dockInfoItems = CollectDockInfoEvents() ?? new List<IDockRetriever.DockInfoRaisedEventArgs>();

                        _log.Debug($"{nameof(DockRetriever)}.{nameof(OnDockInsertion)}.{nameof(Task)}.{nameof(Task.Run)}(): " +
                            $"{nameof(DockInfo)}: {nameof(CollectDockInfoEvents)} got {dockInfoItems.Count} {nameof(DockInfo)} item(s)");

                        // Signalled before DockInfo is delivered, so the state-event task is
                        // released as soon as the set is refreshed, not after subscribers run. The
                        // AutoResetEvent stays set until one waiter consumes it, so the order
                        // works whichever task gets here first.
                        _collectDockInfoOnInsertionCompleted.Set();

                        foreach (IDockRetriever.DockInfoRaisedEventArgs item in dockInfoItems)
                            {
                            _log.Debug($"{nameof(DockRetriever)}.{nameof(OnDockInsertion)}.{nameof(Task)}.{nameof(Task.Run)}(): {nameof(DockInfo)}:\r\n" +
                                $"{nameof(DockInfo)}.{nameof(DockInfo.DevicePath)}: {item.Data?.DevicePath}\r\n" +
                                $"{nameof(DeviceChangeEvent)}.{nameof(DeviceChangeEvent.DeviceName)}: {(e?.DeviceName)}");

                            // Only the item whose DevicePath equals the event's device name,
                            // ignoring case, is delivered; the others are skipped.
                            if (!string.Equals(item.Data?.DevicePath, (e?.DeviceName), StringComparison.OrdinalIgnoreCase))
                                {
                                _log.Trace("DevicePath mismatch: GetDockInfoFromAPI/iDiag " + item.Data?.DevicePath + " and EventDockInfo " + e?.DeviceName).Debug();
                                continue;
                                }

                            try
                                {
                                DockInfoRaised?.Invoke(this, item);
                                }
                            catch (Exception ex)
                                {
                                _log.Error($"{nameof(DockRetriever)}.{nameof(OnDockInsertion)}.{nameof(Task)}.{nameof(Task.Run)}(): {nameof(DockInfo)}: " +
                                    $"in delivering {nameof(DockInfo)} unexpected error: {ex.Message}");
                                }

                            // Returns after the first match, so at most one DockInfo is raised per
                            // insertion. If no item matches, none is raised.
                            return;
                            }
                        }
                });

                // Deliver DockStateEvent
                Task.Run(() =>
                {
                    using (DebugEx.DebugEntryAndExit($"{nameof(Task)}.{nameof(Task.Run)}(): {nameof(DockStateEvent)}"))
                        {
                        try
                            {
                            if (!_collectDockInfoOnStartupCompleted.Wait(_timeout30Seconds, _cancellationToken))
                                {
                                _log.Error($"{nameof(DockRetriever)}.{nameof(OnDockInsertion)}.{nameof(Task)}.{nameof(Task.Run)}(): {nameof(DockStateEvent)}: failed " +
                                    $"to get dock device interface path after waiting {_timeout30Seconds} seconds on plugin startup");
                                }
                            }
                        catch (OperationCanceledException)
                            {
                            _log.Debug($"{nameof(DockRetriever)}.{nameof(OnDockInsertion)}.{nameof(Task)}.{nameof(Task.Run)}(): " +
                                $"{nameof(DockStateEvent)}: {nameof(_collectDockInfoOnStartupCompleted)} operation is canceled");
                            return;
                            }
                        catch (Exception ex)
                            {
                            _log.Error($"{nameof(DockRetriever)}.{nameof(OnDockInsertion)}.{nameof(Task)}.{nameof(Task.Run)}(): {nameof(DockStateEvent)}: " +
                                $"{nameof(_collectDockInfoOnStartupCompleted)} unexpected error: {ex.Message}");
                            }

                        try
                            {
                            // Waits for the collection task's signal so the state event follows
                            // the refresh. After 60 seconds it logs and raises the event anyway.
                            if (!_collectDockInfoOnInsertionCompleted.WaitOne(_timeout60Seconds))
                                {
                                _log.Error($"{nameof(DockRetriever)}.{nameof(OnDockInsertion)}.{nameof(Task)}.{nameof(Task.Run)}(): {nameof(DockStateEvent)}: failed to collect {nameof(DockInfo)} " +
                                    $"items after waiting {_timeout60Seconds} seconds on dock insertion");
                                }
                            }
                        catch (Exception ex)
                            {
                            _log.Error($"{nameof(DockRetriever)}.{nameof(OnDockInsertion)}.{nameof(Task)}.{nameof(Task.Run)}(): {nameof(DockStateEvent)}: " +
                                $"{nameof(_collectDockInfoOnInsertionCompleted)} unexpected error: {ex.Message}");
                            }

                        ItemId itemId = ToDockStateEventItemId(e?.DeviceName);

                        DockStateEvent dockState = CreateDockStateEvent(
                                DockStateEvent.Types.DockStateType.Insertion,
                                e?.DeviceName,
                                e.OccurrenceTime
                                );

                        try
                            {
                            DockStateEventRaised?.Invoke(this, new IDockRetriever.DockStateEventRaisedEventArgs(itemId, dockState, e.OccurrenceTime));
                            _log.Debug($"{nameof(DockRetriever)}.{nameof(OnDockInsertion)}.{nameof(Task)}.{nameof(Task.Run)}(): {nameof(DockStateEvent)} Raised");
                            }
                        catch (Exception ex)
                            {
                            _log.Error($"{nameof(DockRetriever)}.{nameof(OnDockInsertion)}.{nameof(Task)}.{nameof(Task.Run)}(): {nameof(DockStateEvent)}: " +
                                $"in delivering {nameof(DockStateEvent)} unexpected error: {ex.Message}");
                            }
                        }
                });
                }
            }

        /// <summary>
        /// Drops the path from the connected set right away, before the delayed task, so the next
        /// hourly report no longer includes it. Removing a path that is not in the set does
        /// nothing.
        /// </summary>
        private void OnDockRemoval(DeviceChangeEvent e)
            {
            using (DebugEx.DebugEntryAndExit())
                {
                lock (_connectedDockDevicePaths)
                    {
                    _connectedDockDevicePaths.Remove(e?.DeviceName);
                    }

                Task.Run(() =>
                {
                    using (DebugEx.DebugEntryAndExit($"{nameof(Task)}.{nameof(Task.Run)}(): {nameof(DockStateEvent)}"))
                        {
                        try
                            {
                            // A removal raises no DockInfo, so only the startup gate is waited on
                            // before the state event.
                            if (!_collectDockInfoOnStartupCompleted.Wait(_timeout30Seconds, _cancellationToken))
                                {
                                _log.Error($"{nameof(DockRetriever)}.{nameof(OnDockRemoval)}.{nameof(Task)}.{nameof(Task.Run)}(): {nameof(DockStateEvent)}: failed " +
                                    $"to collect {nameof(DockInfo)} items after waiting {_timeout30Seconds} seconds on plugin startup");
                                }
                            }
                        catch (OperationCanceledException)
                            {
                            _log.Debug($"{nameof(DockRetriever)}.{nameof(OnDockRemoval)}.{nameof(Task)}.{nameof(Task.Run)}(): " +
                                $"{nameof(DockStateEvent)}: {nameof(_collectDockInfoOnStartupCompleted)} operation is canceled");
                            return;
                            }
                        catch (Exception ex)
                            {
                            _log.Error($"{nameof(DockRetriever)}.{nameof(OnDockRemoval)}.{nameof(Task)}.{nameof(Task.Run)}() {nameof(DockStateEvent)}: " +
                                $"{nameof(_collectDockInfoOnStartupCompleted)} unexpected error: {ex.Message}");
                            }

                        ItemId itemId = ToDockStateEventItemId(e?.DeviceName);

                        DockStateEvent dockState = CreateDockStateEvent(
                                DockStateEvent.Types.DockStateType.Removal,
                                e?.DeviceName,
                                e.OccurrenceTime
                                );

                        try
                            {
                            DockStateEventRaised?.Invoke(this, new IDockRetriever.DockStateEventRaisedEventArgs(itemId, dockState, e.OccurrenceTime));
                            }
                        catch (Exception ex)
                            {
                            _log.Error($"{nameof(DockRetriever)}.{nameof(OnDockRemoval)}.{nameof(Task)}.{nameof(Task.Run)}(): {nameof(DockStateEvent)}: " +
                                $"in delivering {nameof(DockStateEvent)} unexpected error: {ex.Message}");
                            }
                        }
                });
                }
            }

        /// <summary>
        /// Snapshots the connected paths before sleep, recollects, and diffs the two sets. Paths
        /// only in the new set raise DockInfo; each path that changed raises an Insertion or
        /// Removal state event. ResumeHandlerCompleted fires last.
        /// </summary>
        private void OnResume(DateTime utcEventOccurrenceTime)
            {
            using (DebugEx.DebugEntryAndExit())
                {
                // The collection task below reassigns this captured local, and the delivery task
                // reads it only after the resume signal, so it sees the refreshed list. Until
                // then, the empty list makes lookups find nothing.
                List<IDockRetriever.DockInfoRaisedEventArgs> dockInfoItems = new List<IDockRetriever.DockInfoRaisedEventArgs>(); //must not be null
                HashSet<string> oldConnectedDockDevicePaths;

                lock (_connectedDockDevicePaths)
                    {
                    // Copying under the lock, with a case-insensitive comparer, keeps this
                    // snapshot fixed when the collection task later replaces the shared set.
                    oldConnectedDockDevicePaths = _connectedDockDevicePaths.ToHashSet(StringComparer.OrdinalIgnoreCase);

                    foreach (string path in oldConnectedDockDevicePaths)
                        {
                        _log.Trace($"oldConnectedDockDevicePaths: {path}");
                        }
                    }

                // Collect DockInfo
                Task.Run(() =>
                {
                    using (DebugEx.DebugEntryAndExit($"{nameof(Task)}.{nameof(Task.Run)}(): CollectDockInfo"))
                        {
                        try
                            {
                            if (!_collectDockInfoOnStartupCompleted.Wait(_timeout30Seconds, _cancellationToken))
                                {
                                _log.Error($"{nameof(DockRetriever)}.{nameof(OnResume)}.{nameof(Task)}.{nameof(Task.Run)}(): CollectDockInfo: failed " +
                                    $"to get dock device interface path after waiting {_timeout30Seconds} seconds on plugin startup");
                                }
                            }
                        catch (OperationCanceledException)
                            {
                            _log.Debug($"{nameof(DockRetriever)}.{nameof(OnResume)}.{nameof(Task)}.{nameof(Task.Run)}(): " +
                                $"CollectDockInfo: {nameof(_collectDockInfoOnStartupCompleted)} operation is canceled");
                            return;
                            }
                        catch (Exception ex)
                            {
                            _log.Error($"{nameof(DockRetriever)}.{nameof(OnResume)}.{nameof(Task)}.{nameof(Task.Run)}(): CollectDockInfo: " +
                                $"{nameof(_collectDockInfoOnStartupCompleted)} unexpected error: {ex.Message}");
                            }

                        dockInfoItems = CollectDockInfoEvents() ?? new List<IDockRetriever.DockInfoRaisedEventArgs>();

                        _log.Debug($"{nameof(DockRetriever)}.{nameof(OnResume)}.{nameof(Task)}.{nameof(Task.Run)}() CollectDockInfo: " +
                            $"{nameof(CollectDockInfoEvents)} got {dockInfoItems.Count} {nameof(DockInfo)} item(s)");

                        // Signals the delivery task only after dockInfoItems and the connected set
                        // have both been refreshed.
                        _collectDockInfoOnResumeCompleted.Set();
                        }
                });

                // Deliver DockStateEvent as well as DockInfo
                Task.Run(() =>
               {
                   using (DebugEx.DebugEntryAndExit($"{nameof(Task)}.{nameof(Task.Run)}(): Insert/Remove"))
                       {
                       try
                           {
                           // This task waits 60 seconds on the startup gate, unlike the 30 used
                           // elsewhere; a timeout only logs.
                           if (!_collectDockInfoOnStartupCompleted.Wait(_timeout60Seconds, _cancellationToken))
                               {
                               _log.Error($"{nameof(DockRetriever)}.{nameof(OnResume)}.{nameof(Task)}.{nameof(Task.Run)}(): Insert/Remove: failed to collect {nameof(DockInfo)} " +
                                   $"items after waiting {_timeout60Seconds} seconds on plugin startup");
                               }

                           _log.Debug($"{nameof(DockRetriever)}.{nameof(OnResume)}.{nameof(Task)}.{nameof(Task.Run)}(): Insert/Remove: {nameof(_collectDockInfoOnStartupCompleted)} completed.");
                           }
                       catch (OperationCanceledException)
                           {
                           _log.Debug($"{nameof(DockRetriever)}.{nameof(OnResume)}.{nameof(Task)}.{nameof(Task.Run)}(): Insert/Remove: " +
                               $"{nameof(_collectDockInfoOnStartupCompleted)} operation is canceled");
                           return;
                           }
                       catch (Exception ex)
                           {
                           _log.Error($"{nameof(DockRetriever)}.{nameof(OnResume)}.{nameof(Task)}.{nameof(Task.Run)}(): Insert/Remove: " +
                               $"{nameof(_collectDockInfoOnStartupCompleted)} unexpected error: {ex.Message}");
                           }

                       try
                           {
                           // Unlike the insertion path, a timeout here returns. No DockInfo, no
                           // state event and no ResumeHandlerCompleted is raised for this resume.
                           if (!_collectDockInfoOnResumeCompleted.WaitOne(_timeout60Seconds))
                               {
                               _log.Error($"{nameof(DockRetriever)}.{nameof(OnResume)}.{nameof(Task)}.{nameof(Task.Run)}(): Insert/Remove: failed to collect {nameof(DockInfo)} " +
                                   $"items after waiting {_timeout60Seconds} seconds on resume");
                               return;
                               }
                           }
                       catch (Exception ex)
                           {
                           _log.Error($"{nameof(DockRetriever)}.{nameof(OnResume)}.{nameof(Task)}.{nameof(Task.Run)}(): Insert/Remove: " +
                               $"{nameof(_collectDockInfoOnResumeCompleted)} unexpected error: {ex.Message}");
                           }

                       List<(string Path, DockStateEvent.Types.DockStateType Type)> dockChangeList;

                       lock (_connectedDockDevicePaths)
                           {
                           // Insertions are paths in the refreshed set but not in the snapshot;
                           // removals are the reverse. For example, old {A, B} and new {B, C} give
                           // C as an Insertion, then A as a Removal. Paths present in both raise
                           // nothing.
                           dockChangeList = _connectedDockDevicePaths.Except(oldConnectedDockDevicePaths, StringComparer.OrdinalIgnoreCase).Select(path 
                               => (path, DockStateEvent.Types.DockStateType.Insertion)).ToList();

                           dockChangeList.AddRange(oldConnectedDockDevicePaths.Except(_connectedDockDevicePaths, StringComparer.OrdinalIgnoreCase).Select(path 
                               => (path, DockStateEvent.Types.DockStateType.Removal)));

                           foreach ((string dockDevicePath, DockStateEvent.Types.DockStateType type) in dockChangeList)
                               {
                               _log.Debug($"{nameof(DockRetriever)}.{nameof(OnResume)}.{nameof(Task)}.{nameof(Task.Run)}(): Insert/Remove: dockChangeList: {dockDevicePath} {type}");

                               if (type == DockStateEvent.Types.DockStateType.Insertion)
                                   {
                                   // DockInfo is raised only for an inserted path that has a
                                   // matching collected item; the state event below is raised
                                   // either way.
                                   IDockRetriever.DockInfoRaisedEventArgs dockInfoItem = dockInfoItems.FirstOrDefault(dockInfoItem 
                                       => string.Equals(dockInfoItem.Data?.DevicePath, dockDevicePath, StringComparison.OrdinalIgnoreCase));

                                   if (dockInfoItem is not null)
                                       {
                                       try
                                           {
                                           DockInfoRaised?.Invoke(this, dockInfoItem);
                                           _log.Debug($"{nameof(DockRetriever)}.{nameof(OnResume)}.{nameof(Task)}.{nameof(Task.Run)}(): Insert/Remove: {nameof(DockInfo)} Raised");
                                           }
                                       catch (Exception ex)
                                           {
                                           _log.Error($"{nameof(DockRetriever)}.{nameof(OnResume)}.{nameof(Task)}.{nameof(Task.Run)}(): Insert/Remove: " + 
                                               $"in delivering {nameof(DockInfo)} unexpected error: {ex.Message}");
                                           }
                                       }
                                   }

                               ItemId itemId = ToDockStateEventItemId(dockDevicePath);
                               // SpecifyKind marks the value as UTC without shifting it. The
                               // DateTimeOffset therefore gets a zero offset instead of the local
                               // offset that an Unspecified or Local kind would give.
                               DateTimeOffset eventTime = new DateTimeOffset(DateTime.SpecifyKind(utcEventOccurrenceTime, DateTimeKind.Utc));

                               DockStateEvent dockState = CreateDockStateEvent(
                                       type,
                                       dockDevicePath,
                                       eventTime
                                       );

                               try
                                   {
                                   DockStateEventRaised?.Invoke(this, new IDockRetriever.DockStateEventRaisedEventArgs(itemId, dockState, eventTime));
                                   _log.Debug($"{nameof(DockRetriever)}.{nameof(OnResume)}.{nameof(Task)}.{nameof(Task.Run)}(): Insert/Remove: {nameof(DockStateEvent)} Raised");
                                   }
                               catch (Exception ex)
                                   {
                                   _log.Error($"{nameof(DockRetriever)}.{nameof(OnResume)}.{nameof(Task)}.{nameof(Task.Run)}(): Insert/Remove: " +
                                       $"in delivering {nameof(DockStateEvent)} unexpected error: {ex.Message}");
                                   }
                               }
                           }

                       // Raised after the diff has been delivered, even when nothing changed, and
                       // with the original event time.
                       ResumeHandlerCompleted?.Invoke(this, utcEventOccurrenceTime);

                       }
               });
                }
            }

        /// <summary>
        /// Ignores event types other than Insertion and Removal, and class GUIDs missing from
        /// _dockDevInterfaceClassDictionary. It then blocks the calling thread for the registry
        /// delay before dispatching.
        /// </summary>
        private void DeviceChangeEventHandler(DeviceChangeEvent e)
            {
            switch(e.Type)
                {
                case DeviceChangeEvent.EventType.Insertion:
                case DeviceChangeEvent.EventType.Removal:
                    break;
                default:
                    _log.Debug($"{nameof(DockRetriever)}.{nameof(DeviceChangeEventHandler)}: {nameof(DeviceChangeEvent)}.{nameof(DeviceChangeEvent.Type)} " +
                        $"is not {nameof(DeviceChangeEvent.EventType.Insertion)} or {nameof(DeviceChangeEvent.EventType.Removal)}");
                    return;
                }

            // The dictionary lists both the HID and USB hub classes, which is wider than the
            // single HID entry in _supportedDeviceList.
            if (!_dockDevInterfaceClassDictionary.TryGetValue(e.ClassId, out string deviceClass))
                {
                _log.Debug($"{nameof(DockRetriever)}.{nameof(DeviceChangeEventHandler)}: received a Device Interface Class Guid {e.ClassId} " +
                    $"that does not belong to Torritix dock");
                return;
                }

            TimeSpan delay = GetDelayTimeOfCollection();

            _log.Debug($"{nameof(DockRetriever)}.{nameof(DeviceChangeEventHandler)}: wait for {delay.TotalMilliseconds.ToString(CultureInfo.InvariantCulture)} ms");
            // Wait() blocks the notification callback synchronously for the whole delay. With no
            // value configured, the delay is zero.
            Task.Delay(delay).Wait();

            // Handle insertion and removal separately
            if (e.Type == DeviceChangeEvent.EventType.Insertion)
                {
                OnDockInsertion(e);
                }
            else
                {
                OnDockRemoval(e);
                }
            }

        /// <summary>
        /// Only Resume is handled; suspend and other types return at once. The same registry delay
        /// blocks this thread before OnResume.
        /// </summary>
        private void SuspendResumeNotificationEventHandler(SuspendResumeNotificationEvent e)
            {
            if (e.Type != SuspendResumeType.Resume)
                {
                return;
                }

            TimeSpan delay = GetDelayTimeOfCollection();

            _log.Debug($"{nameof(DockRetriever)}.{nameof(SuspendResumeNotificationEventHandler)}: wait for {delay.TotalMilliseconds.ToString(CultureInfo.InvariantCulture)} ms");
            Task.Delay(delay).Wait();

            OnResume(e.OccurrenceTime);
            }
        }
    }
