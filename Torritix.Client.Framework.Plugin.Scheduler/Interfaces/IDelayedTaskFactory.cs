using Torritix.TechHub.Sdk.Common.Utilities.Logging;

namespace Torritix.Client.Framework.Plugin.Scheduler.Interfaces;

/// <summary>
/// Runs a task after an initial delay plus a random part of a further delay, so that many machines spread their work.
/// </summary>
public interface IDelayedTaskFactory
{
    Task RunWithRandomDelay(string name, Func<Task> task, TimeSpan initialDelay, TimeSpan randomDelay, IDtpLog log, CancellationToken ct);
}
