using System.Diagnostics;

namespace Torritix.TechHub.Sdk.Common.Utilities;

/// <summary>
/// Measures how long a piece of work takes; <see cref="ExecutionTimeSpan"/> holds the time of the last measurement.
/// </summary>
public class Performance
{
    public TimeSpan ExecutionTimeSpan { get; private set; }

    public T MeasureExecution<T>(Func<T> work)
    {
        var start = Stopwatch.GetTimestamp();
        try
        {
            return work();
        }
        finally
        {
            ExecutionTimeSpan = Stopwatch.GetElapsedTime(start);
        }
    }

    public async Task<T> MeasureExecutionAsync<T>(Func<Task<T>> work)
    {
        var start = Stopwatch.GetTimestamp();
        try
        {
            return await work().ConfigureAwait(false);
        }
        finally
        {
            ExecutionTimeSpan = Stopwatch.GetElapsedTime(start);
        }
    }

    public Task MeasureExecutionAsync(Func<Task> work) =>
        MeasureExecutionAsync(async () =>
        {
            await work().ConfigureAwait(false);
            return true;
        });
}
