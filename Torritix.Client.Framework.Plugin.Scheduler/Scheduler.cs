using Torritix.Client.Framework.Common.Annotations;
using Torritix.Client.Framework.Common.PluginConditions;
using Torritix.Client.Framework.Interfaces;
using Torritix.Client.Framework.Plugin.Scheduler.Interfaces;
using Torritix.TechHub.Sdk.Common.Utilities.Extensions;

namespace Torritix.Client.Framework.Plugin.Scheduler;

/// <summary>
/// The agent's scheduler: start-up tasks run once the plugin has started (at once for those scheduled later), daily
/// tasks on a timer at their next local time of day. A daily run that comes more than a minute after its time (the
/// machine slept through it) runs as <see cref="ExecutionType.Missed"/>.
/// </summary>
[Plugin("{354F7252-4D27-47F0-9219-E83877FBE6DF}", "Client Scheduler Plugin", Version = "3.6.7.9056", Description = "Runs tasks at start-up and at local times of day")]
[PublishedInterface(typeof(IScheduler))]
public class Scheduler : BaseAgentPlugin, IScheduler
{
    private static readonly TimeSpan MissedAfter = TimeSpan.FromMinutes(1);
    private readonly object _sync = new();
    private readonly List<(string Name, Action<SchedulerInvocationDetails> Task)> _startupTasks = new();
    private readonly List<Timer> _timers = new();
    private bool _started;

    public Scheduler(IAgent agent)
        : base(agent, "Scheduler")
    {
    }

    public IDisposable ScheduleOnStartup(string name, Action<SchedulerInvocationDetails> task)
    {
        var entry = (name, task);
        lock (_sync)
        {
            if (!_started)
            {
                _startupTasks.Add(entry);
                return new Disposable(() => { lock (_sync) { _startupTasks.Remove(entry); } });
            }
        }

        Run(name, task, ExecutionType.Scheduled, DateTime.UtcNow);
        return new Disposable(() => { });
    }

    public IDisposable ScheduleDaily(string name, TimeOnly localTime, Action<SchedulerInvocationDetails> task)
    {
        DateTime intended = default;
        Timer timer = null;
        void Arm()
        {
            var now = DateTime.Now;
            var next = now.Date + localTime.ToTimeSpan();
            intended = (next > now ? next : next.AddDays(1)).ToUniversalTime();
            timer.Change(intended - DateTime.UtcNow, Timeout.InfiniteTimeSpan);
        }

        timer = new Timer(_ =>
        {
            var late = DateTime.UtcNow - intended;
            Run(name, task, late > MissedAfter ? ExecutionType.Missed : ExecutionType.Scheduled, intended);
            Arm();
        });
        lock (_sync)
        {
            _timers.Add(timer);
        }

        Arm();
        Log.Info($"{name} runs every day at {localTime}");
        return new Disposable(() => { lock (_sync) { _timers.Remove(timer); } timer.Dispose(); });
    }

    protected override void OnPluginStarting()
    {
        List<(string Name, Action<SchedulerInvocationDetails> Task)> startupTasks;
        lock (_sync)
        {
            _started = true;
            startupTasks = _startupTasks.ToList();
            _startupTasks.Clear();
        }

        PluginCondition = new PluginRunningCondition();
        foreach (var (name, task) in startupTasks)
        {
            Run(name, task, ExecutionType.Scheduled, DateTime.UtcNow);
        }
    }

    protected override void OnPluginStopping()
    {
        lock (_sync)
        {
            _timers.ForEach(t => t.Dispose());
            _timers.Clear();
        }
    }

    private void Run(string name, Action<SchedulerInvocationDetails> task, ExecutionType executionType, DateTime intendedUtc)
    {
        Log.Info($"Running {name} ({executionType})");
        Task.Run(() =>
        {
            try
            {
                task(new SchedulerInvocationDetails { ExecutionType = executionType, IntendedExecutionTimeUTC = intendedUtc });
            }
            catch (Exception ex)
            {
                Log.Error(ex, $"{name} failed");
            }
        });
    }
}
