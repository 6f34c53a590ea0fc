namespace Torritix.TechHub.Sdk.Common.Utilities.Extensions;

public static class TaskExtensions
{
    /// <summary>
    /// A source cancelled when this one or the given token is.
    /// </summary>
    public static CancellationTokenSource LinkToken(this CancellationTokenSource source, CancellationToken token) =>
        CancellationTokenSource.CreateLinkedTokenSource(source.Token, token);

    /// <summary>
    /// Waits for the task and throws its own exception, not an aggregate.
    /// </summary>
    public static void Synchronize(this Task task) => task.GetAwaiter().GetResult();

    public static T Synchronize<T>(this Task<T> task) => task.GetAwaiter().GetResult();

    /// <summary>
    /// Enters the semaphore and gives the handle that leaves it when disposed.
    /// </summary>
    public static Disposable DisposableWait(this SemaphoreSlim semaphore, CancellationToken ct) =>
        semaphore.DisposableWait(Timeout.InfiniteTimeSpan, ct);

    public static async Task<Disposable> DisposableWaitAsync(this SemaphoreSlim semaphore, CancellationToken ct)
    {
        await semaphore.WaitAsync(ct).ConfigureAwait(false);
        return new Disposable(() => semaphore.Release());
    }

    /// <summary>
    /// Enters the semaphore within the timeout, else throws <see cref="TimeoutException"/>.
    /// </summary>
    public static Disposable DisposableWait(this SemaphoreSlim semaphore, TimeSpan timeout, CancellationToken ct)
    {
        if (!semaphore.Wait(timeout, ct))
        {
            throw new TimeoutException($"The semaphore could not be entered within {timeout}");
        }

        return new Disposable(() => semaphore.Release());
    }

    /// <summary>
    /// Calls every handler of the delegate with the sender and arguments; an exception of one handler stops neither
    /// the others nor the caller.
    /// </summary>
    public static void SafeInvoke<T>(this Delegate handler, object sender, T args)
    {
        foreach (var single in handler?.GetInvocationList() ?? [])
        {
            try
            {
                single.DynamicInvoke(sender, args);
            }
            catch (Exception)
            {
                // A failing subscriber is its own concern.
            }
        }
    }
}

/// <summary>
/// Runs an action once, when disposed.
/// </summary>
public sealed class Disposable(Action onDispose) : IDisposable
{
    private Action _onDispose = onDispose;

    public void Dispose() => Interlocked.Exchange(ref _onDispose, null)?.Invoke();
}

public static class TimeExtensions
{
    /// <summary>
    /// Nanoseconds since the Unix epoch.
    /// </summary>
    public static long ToNanoTime(this DateTime time) =>
        (time.ToUniversalTime() - DateTime.UnixEpoch).Ticks * 100;

    public static long ToNanoTime(this DateTimeOffset time) => time.UtcDateTime.ToNanoTime();
}
