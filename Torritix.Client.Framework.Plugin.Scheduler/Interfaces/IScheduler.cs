namespace Torritix.Client.Framework.Plugin.Scheduler.Interfaces;

/// <summary>
/// Why a scheduled task runs: at its time, after its time had passed (the machine slept or the agent was busy), or
/// as a catch-up that its owner asked for.
/// </summary>
public enum ExecutionType
{
    Scheduled,
    Missed,
    Catchup,
}

/// <summary>
/// What the scheduler hands a task when it runs it.
/// </summary>
public class SchedulerInvocationDetails
{
    public ExecutionType ExecutionType { get; set; }

    public DateTime IntendedExecutionTimeUTC { get; set; }
}

/// <summary>
/// The agent's scheduler plugin: runs a task once the scheduler has started, or every day at a local time of day.
/// Disposing what a call returns removes the task.
/// </summary>
public interface IScheduler
{
    IDisposable ScheduleOnStartup(string name, Action<SchedulerInvocationDetails> task);

    IDisposable ScheduleDaily(string name, TimeOnly localTime, Action<SchedulerInvocationDetails> task);
}
