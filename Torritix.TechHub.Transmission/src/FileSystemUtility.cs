using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;

namespace Torritix.TechHub.Transmission;

/// <summary>
/// Deletes a file and retries while the filesystem reports transient IO errors; returns quietly
/// when the file is already gone.
/// </summary>
internal class FileSystemUtility
{
    /// <summary>
    /// Asynchronously deletes a file
    /// </summary>
    /// <param name="path">the file to delete</param>
    /// <param name="ct">the cancellation token for the operation</param>
    internal virtual async Task FileDeleteAsync(string path, CancellationToken ct)
    {
        ct.ThrowIfCancellationRequested();

        int retryCount = 0;
        while (File.Exists(path))
        {
            try
            {
                // The Delete operation is an atomic filesystem operation, so if it fails we will
                // retry until we either delete it or fail for more than our threshold 20*500 = 10 seconds
                await Task.Run(() =>
                {
                    File.Delete(path);
                }, ct).ConfigureAwait(false);
                break;
            }
            // Catch only errors that are transient
            // DirectoryNotFoundException and FileNotFoundException are subtypes of IOException so we're okay here.
            catch (IOException)
            {
                // After the 21st IOException the last exception is rethrown, so with 500 ms
                // between tries the wait is bounded at about 10 seconds.
                if (++retryCount > 20)
                {
                    throw;
                }
                else
                {
                    // Cancelling during this wait throws OperationCanceledException instead of
                    // rethrowing the IOException.
                    await Task.Delay(500, ct).ConfigureAwait(false);
                }
            }
        }
    }
}
