using System.Diagnostics;

namespace Torritix.TechHub.Sdk.ClientCoreExtensions;

/// <summary>
/// A process started by <see cref="ProcessRunner"/>.
/// </summary>
public interface IAsyncProcess
{
    Task WaitForExitAsync();

    Task Kill();
}

/// <summary>
/// Starts programs of one folder without a window and hands their output lines to the caller.
/// </summary>
public class ProcessRunner(string directory)
{
    /// <summary>
    /// Starts <paramref name="fileName"/> from the runner's folder; null when it does not start.
    /// </summary>
    public Task<IAsyncProcess> RunProcess(string fileName, string arguments, DataReceivedEventHandler outputHandler,
        DataReceivedEventHandler errorHandler, CancellationToken cancellationToken)
    {
        var process = new Process
        {
            StartInfo = new ProcessStartInfo(Path.Combine(directory, fileName), arguments)
            {
                UseShellExecute = false,
                CreateNoWindow = true,
                RedirectStandardOutput = outputHandler != null,
                RedirectStandardError = errorHandler != null,
            },
        };
        if (outputHandler != null)
        {
            process.OutputDataReceived += outputHandler;
        }

        if (errorHandler != null)
        {
            process.ErrorDataReceived += errorHandler;
        }

        try
        {
            cancellationToken.ThrowIfCancellationRequested();
            process.Start();
        }
        catch (Exception)
        {
            process.Dispose();
            return Task.FromResult<IAsyncProcess>(null);
        }

        if (outputHandler != null)
        {
            process.BeginOutputReadLine();
        }

        if (errorHandler != null)
        {
            process.BeginErrorReadLine();
        }

        return Task.FromResult<IAsyncProcess>(new AsyncProcess(process));
    }

    private sealed class AsyncProcess(Process process) : IAsyncProcess
    {
        public async Task WaitForExitAsync()
        {
            await process.WaitForExitAsync().ConfigureAwait(false);
            process.Dispose();
        }

        public async Task Kill()
        {
            try
            {
                process.Kill(entireProcessTree: true);
                await process.WaitForExitAsync().ConfigureAwait(false);
            }
            catch (InvalidOperationException)
            {
                // The process has already exited.
            }
        }
    }
}
