using Torritix.TechHub.Sdk.Exceptions;

namespace Torritix.TechHub.Sdk.Common.Utilities.Logging
{
    /// <summary>
    /// Log lines that name the source folder they come from.
    /// </summary>
    public static class SourceLogExtensions
    {
        public static IDtpLog Trace(this IDtpLog log, string message, string sourceFilePath) => log.Trace($"[{Path.GetFileName(sourceFilePath)}] {message}");

        public static IDtpLog Error(this IDtpLog log, string message, string sourceFilePath) => log.Error($"[{Path.GetFileName(sourceFilePath)}] {message}");
    }
}

namespace Torritix.TechHub.Sdk.Common.Utilities.Extensions
{
    public static class TimedSemaphoreExtensions
    {
        /// <summary>
        /// Waits for the semaphore at most <paramref name="timeout"/>; disposing the result releases it.
        /// </summary>
        public static async Task<Disposable> DisposableWaitAsync(this SemaphoreSlim semaphore, TimeSpan timeout, CancellationToken ct) =>
            await semaphore.WaitAsync(timeout, ct).ConfigureAwait(false)
                ? new Disposable(() => semaphore.Release())
                : throw new TimeoutException($"The lock was not free within {timeout}");
    }
}

namespace Torritix.TechHub.Sdk.Exceptions
{
    /// <summary>
    /// Data of this machine that a request needed could not be read.
    /// </summary>
    public class LocalDataException(string message) : DtpException(message);
}
