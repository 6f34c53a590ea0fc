/*
 * Runs an async operation from synchronous code, blocking the caller for at most timeout
 * milliseconds. The work starts on the thread pool, so it does not resume on the caller's
 * synchronization context. A timeout surfaces as TimeoutException, and a failure rethrows the
 * operation's own exception.
 */
using DorreTia;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace DdmCommon.Utilities
{
    public class SyncOverAsync : ISyncOverAsync
    {
        public void Run(Func<Task> asyncOperation, int timeout)
        {
            try
            {
                // The token ends only the wait, and the start if it fires first. The operation
                // never receives it, so after a timeout it keeps running.
                var timeoutSource = new CancellationTokenSource(timeout);
                var task = Task.Run(async () 
                    => await asyncOperation.Invoke().ConfigureAwait(false), timeoutSource.Token);
                task.Wait(timeoutSource.Token);
            }
            catch (OperationCanceledException)
            {
                throw new TimeoutException($"SyncOverAsync.Run timeout {timeout}");
            }
            catch (AggregateException e) when (e.InnerException != null)
            {
                Logger.LogLine(LogLevel.ERROR, $"[SKVM][SyncOverAsync][Run] error {e.InnerException.Message}");
                // Rethrowing the inner exception lets callers catch the operation's own type
                // instead of AggregateException.
                throw e.InnerException;
            }
        }

        public T Run<T>(Func<Task<T>> asyncOperation, int timeout)
        {
            T ret;

            try
            {
                var timeoutSource = new CancellationTokenSource(timeout);
                var task = Task.Run(async ()
                    => await asyncOperation.Invoke().ConfigureAwait(false), timeoutSource.Token);
                task.Wait(timeoutSource.Token);
                ret = task.Result;
            }
            catch (OperationCanceledException)
            {
                throw new TimeoutException($"SyncOverAsync.Run<T> timeout {timeout}");
            }
            catch (AggregateException e) when (e.InnerException != null)
            {
                Logger.LogLine(LogLevel.ERROR, $"[SKVM][SyncOverAsync][Run<T>] error {e.InnerException.Message}");
                throw e.InnerException;
            }

            return ret;
        }
    }
}
