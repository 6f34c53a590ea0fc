/*
 * Turns system device-change and resume notifications into a single delayed
 * MonitorInfoChangeRaised event. Event_StartUp finds the system notification plugin, subscribes
 * the two handlers and starts both listeners, and Event_CloseDown disposes them. Both handlers
 * filter their events and then call RaiseMonitorInfoChangeTask. That method coalesces bursts:
 * while one delayed task is pending, further requests are dropped. When the delay completes, the
 * pending-task field is cleared before the event is raised.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using Torritix.TechHub.Plugins.SystemNotification;
using Torritix.TechHub.Plugins.SystemNotification.Events;
using Torritix.TechHub.Sdk.Exceptions;
using Torritix.TechHub.Sdk.Common.Utilities.Logging;

namespace Torritix.TechHub.Plugins;

public partial class MonitorInfoRetriever
{
    /// <summary>
    /// The event carries only the time of the request that started the task; requests that arrive
    /// while the task is pending are discarded along with their times.
    /// </summary>
    private void RaiseMonitorInfoChangeTask(DateTimeOffset collectionTimeUtc)
    {
        if (_raiseMonitorInfoChangeTask != null)
        {
            // ignore the request with an existing task in process
            return;
        }

        _raiseMonitorInfoChangeTask = Task.Run(async () =>
        {
            _log.Trace("event trace").Debug("RaiseMonitorInfoChangeTask: Run _raiseMonitorInfoChangeTask ...");

            // Run in 5 seconds intervals for some monitor removal test cases, where it failed to notify update if it runs too frequently if the interval is 1 second, 
            // the collection reports the change before the monitor goes away
            for (int seconds = 0; seconds <= 5 && !_cancellationToken.IsCancellationRequested; seconds++)
            {
                // With seconds running from 0 through 5, the loop waits up to six one-second
                // steps, about six seconds in all. It checks cancellation between steps so that
                // shutdown is not held for the full delay.
                await Task.Delay(1000);
            }

        }, _cancellationToken).ContinueWith((t) =>
        {
            _log.Trace("event trace").Debug("RaiseMonitorInfoChangeTask: Ran _raiseMonitorInfoChangeTask to completion");
            // Cleared before the event is raised, so a device event that arrives while subscribers
            // are handling it starts a new delayed notification instead of being ignored.
            _raiseMonitorInfoChangeTask = null;

            // always raise MonitorInfoChangeRaised with a null checking in the consumer of the event
            this.MonitorInfoChangeRaised?.Invoke(this, new IMonitorInfoRetriever.MonitorInfoRaisedEventArgs(null, null, collectionTimeUtc));
        }, _cancellationToken, TaskContinuationOptions.OnlyOnRanToCompletion, TaskScheduler.Default);
    }

    private void DeviceChangeEventHandler(DeviceChangeEvent e)
    {
        // Only insertions and removals lead to a notification; any other type is logged as an
        // internal error.
        if (e.Type is not DeviceChangeEvent.EventType.Insertion and not DeviceChangeEvent.EventType.Removal)
        {
            _log.Error("internal error").Debug("DeviceChangeEvent type is not Insertion or Removal");
            return;
        }

        // The class ID must be a key of the table built in the constructor, which holds only the
        // monitor device interface GUID.
        if (!this._monitorDevInterfaceClassDictionary.TryGetValue(e.ClassId, out _))
        {
            _log.Error("internal error").Debug($"received a Device Interface Class Guid {e.ClassId} that does not belong to any monitor");
            return;
        }

        _log.Trace("event trace").Debug($"{nameof(DeviceChangeEvent)}.{nameof(DeviceChangeEvent.EventType)}: {e.Type} occurred at utc={e.OccurrenceTime}");
        this.RaiseMonitorInfoChangeTask((DateTimeOffset)e.OccurrenceTime);
    }

    private void SuspendResumeNotificationEventHandler(SuspendResumeNotificationEvent e)
    {
        // Only the resume half of suspend/resume triggers a notification.
        if (e.Type != SuspendResumeNotificationEvent.SuspendResumeType.Resumed)
        {
            return;
        }

        _log.Trace("event trace").Debug($"on resume event occurred at utc={e.OccurrenceTime}");
        this.RaiseMonitorInfoChangeTask((DateTimeOffset)e.OccurrenceTime);
    }

    private void Event_StartUp()
    {
        // Each supported pair becomes an interface class plus a name filter, so the listener is
        // given IsMatchingDevice bound to the expected name, which is DISPLAY.
        var userArgument = new DeviceChangeEvent.UserArgument(_supportedDeviceList
            .Select(dev => (dev.Item1, new Func<string, bool>(rawName => IsMatchingDevice(rawName, dev.Item2))))
            .ToList());

        // step records the last stage begun, so the log names the stage that threw.
        string? step = null;
        try
        {
            step = "finding SNS";
            var pluginSns = _agent.PluginManager.FindPlugin<ISystemNotificationSupport>() ?? throw new PluginNotReadyException(@"plugin of ISystemNotificationSupport is not found");
            step = "subscribe for DeviceChangeEvent";
            _monitorEventListener = pluginSns.GetEventListener<DeviceChangeEvent>(this.DeviceChangeEventHandler, userArgument);
            step = "subscribe for SuspendResumeNotificationEvent";
            _resumeEventListener = pluginSns.GetEventListener<SuspendResumeNotificationEvent>(this.SuspendResumeNotificationEventHandler);
            _resumeEventListener.SetDelayInterval(TimeSpan.FromSeconds(20));
        }
        catch (Exception ex)
        {
            _log.Error(@"MonitorCollector: failed to " + step).Debug(ex);
        }

        // Started outside the try: a listener created before a later step failed still runs, and
        // one never created stays null and is skipped.
        _monitorEventListener?.RunAsync();
        _resumeEventListener?.RunAsync();

        // A path such as \\?\DISPLAY#ABC1234#4&x&0&UID1#{...} has its first backslash after the
        // leading pair at position 3. The text after it splits on '#' into DISPLAY, ABC1234 and so
        // on, and only the first part is compared, ignoring case, with the expected name. Paths
        // lacking the leading pair, the later backslash, text after that backslash or a '#' are
        // rejected.
        bool IsMatchingDevice(string rawName, string expectedName)
        {
            int separatorIndex = -1;
            if (rawName.StartsWith(@"\\") && rawName.Length > 2)
            {
                separatorIndex = rawName.IndexOf('\\', 2);
            }

            if (separatorIndex < 0 || separatorIndex + 1 >= rawName.Length)
            {
                _log.Trace("invalid device path received: " + rawName);
                return false;
            }

            var nameParts = rawName[(separatorIndex + 1)..].Split('#');
            if (nameParts.Length < 2)
            {
                _log.Error("invalid device name").Debug("device name: " + rawName);
                return false;
            }

            return string.Equals(nameParts[0], expectedName, StringComparison.OrdinalIgnoreCase);
        }
    }

    private void Event_CloseDown()
    {
        // Each listener is disposed in its own try, so a failure with one does not stop disposal
        // of the other; both fields are nulled afterwards either way.
        try
        {
            _monitorEventListener?.Dispose();
        }
        catch (Exception ex)
        {
            _log.Error(@"MonitorCollector: failed to unsubscribe DeviceChangeEvent").Debug(ex);
        }

        try
        {
            this._resumeEventListener?.Dispose();
        }
        catch (Exception ex)
        {
            _log.Error(@"MonitorCollector: failed to unsubscribe SuspendResumeNotificationEvent").Debug(ex);
        }

        _monitorEventListener = null;
        _resumeEventListener = null;
    }
}
