using Torritix.Client.Framework.Plugin.Scheduler.Interfaces;
using Torritix.TechHub.Sdk.Common.Utilities.Logging;

namespace Torritix.Client.Framework.Plugin.Scheduler;

public class DelayedTaskFactory : IDelayedTaskFactory
{
    public async Task RunWithRandomDelay(string name, Func<Task> task, TimeSpan initialDelay, TimeSpan randomDelay, IDtpLog log, CancellationToken ct)
    {
        var delay = initialDelay + TimeSpan.FromMilliseconds(Random.Shared.NextDouble() * randomDelay.TotalMilliseconds);
        log?.Trace($"{name} runs in {delay}");
        await Task.Delay(delay, ct).ConfigureAwait(false);
        await task().ConfigureAwait(false);
    }
}
