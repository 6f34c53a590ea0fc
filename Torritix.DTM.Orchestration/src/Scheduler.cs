using Torritix.Client.Framework.Plugin.Scheduler.Interfaces;

namespace Torritix.DTM.Orchestration;

/// <summary>
/// The orchestrator's runs on the agent's scheduler: at start-up, in the morning, at midday and at local midnight.
/// Disposing it removes them.
/// </summary>
public sealed class Scheduler(IScheduler scheduler) : IDisposable
{
    public static readonly TimeOnly MidnightEventTime = new(0, 0);
    public static readonly TimeOnly MorningEventTime = new(7, 30);
    public static readonly TimeOnly MiddayEventTime = new(12, 0);

    private readonly List<IDisposable> _registrations = new();

    public void ScheduleOnStartupEvent(Action<SchedulerInvocationDetails> handler) =>
        _registrations.Add(scheduler.ScheduleOnStartup("DTM Orchestrator start-up", handler));

    public void ScheduleMorningEvent(Action<SchedulerInvocationDetails> handler) =>
        _registrations.Add(scheduler.ScheduleDaily("DTM Orchestrator morning", MorningEventTime, handler));

    public void ScheduleMiddayEvent(Action<SchedulerInvocationDetails> handler) =>
        _registrations.Add(scheduler.ScheduleDaily("DTM Orchestrator midday", MiddayEventTime, handler));

    public void ScheduleMidnightEvent(Action<SchedulerInvocationDetails> handler) =>
        _registrations.Add(scheduler.ScheduleDaily("DTM Orchestrator midnight", MidnightEventTime, handler));

    public void Dispose()
    {
        _registrations.ForEach(r => r.Dispose());
        _registrations.Clear();
    }
}
