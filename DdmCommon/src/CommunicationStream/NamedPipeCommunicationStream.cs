/*
 * Shared lifecycle for both pipe ends: subclasses supply the raw connect, disconnect, send and
 * framed read, while this class owns the cancellation source, the background read loop and the
 * events. ConnectAsync opens the pipe and starts the loop, which raises MessageReceived for each
 * message until the pipe drops or the token is cancelled. The public methods log failures and
 * report them through ErrorOccurred instead of throwing, and a failed send or read first tears the
 * link down with DisconnectAsync.
 */
using DorreTia;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace DdmCommon.CommunicationStream
{
    public abstract class NamedPipeCommunicationStream : ICommunicationStream
    {
        /// <summary>
        /// One source per connection: created on connect, cancelled and dropped on disconnect, and
        /// its token stops both the read loop and any pending send.
        /// </summary>
        CancellationTokenSource _cancellationTokenSource;
        CancellationToken _readToken;
        protected Task ReadMessagesTask;

        public event EventHandler<bool> ConnectionChanged;
        public event EventHandler<string> MessageReceived;
        public event EventHandler<Exception> ErrorOccurred;

        public string NamedPipeName { get; set; }

        public abstract bool IsConnected { get; }
        protected abstract Task ConnectAsyncImpl(int timeout, CancellationToken cancellationToken);
        protected abstract Task DisconnectAsyncImpl();
        protected abstract Task SendMessageAsyncImpl(string message, CancellationToken cancellationToken);
        protected abstract Task<string> ReadMessageAsyncImpl(CancellationToken cancellationToken);

        public async Task ConnectAsync(int timeout)
        {
            try
            {
                // A fresh source each time, so a token cancelled by an earlier disconnect cannot
                // stop the new connection.
                _cancellationTokenSource = new CancellationTokenSource();
                await ConnectAsyncImpl(timeout, _cancellationTokenSource.Token).ConfigureAwait(false);
                // Set after the pipe connects and before Task.Run, so the loop picks up this
                // connection's token; if connecting throws, no loop is started.
                _readToken = _cancellationTokenSource.Token;
                // The loop runs on the thread pool, so MessageReceived handlers run there and a
                // slow handler delays the next read.
                ReadMessagesTask = Task.Run(() => ReadMessagesLoop());
                ConnectionChanged?.Invoke(this, IsConnected);
            }
            catch (Exception ex)
            {
                // Failures are not rethrown; callers learn of them only through ErrorOccurred and
                // IsConnected.
                Logger.LogLine(LogLevel.L_WARNING, "[SKVM][NPComm] ConnectAsync error " + ex.Message);
                ErrorOccurred?.Invoke(this, ex);
            }
        }

        public async Task DisconnectAsync()
        {
            try
            {
                // Cancelling before closing makes the read loop treat the exception from the
                // closing pipe as a normal stop rather than an error.
                _cancellationTokenSource?.Cancel();
                _cancellationTokenSource?.Dispose();
                _cancellationTokenSource = null;
                await DisconnectAsyncImpl().ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                Logger.LogLine(LogLevel.L_WARNING, "[SKVM][NPComm] DisconnectAsync error " + ex.Message);
                ErrorOccurred?.Invoke(this, ex);
            }
            finally
            {
                // Raised even when disconnecting failed, carrying IsConnected, which is false once
                // the subclass has dropped its stream.
                ConnectionChanged?.Invoke(this, IsConnected);
            }
        }

        public async Task SendMessageAsync(string message)
        {
            try
            {
                // While not connected the message is dropped without any error.
                if (IsConnected)
                    await SendMessageAsyncImpl(message, _cancellationTokenSource.Token).ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                Logger.LogLine(LogLevel.L_WARNING, "[SKVM][NPComm] SendMessageAsync error " + ex.Message);
                try
                {
                    // Tearing down first means ErrorOccurred handlers see ConnectionChanged with
                    // the new state before the send error.
                    await DisconnectAsync().ConfigureAwait(false);
                }
                catch (Exception e)
                {
                    Logger.LogLine(LogLevel.L_WARNING, "[SKVM][NPComm] SendMessageAsync -> DisconnectAsync error " + e.Message);
                }
                OnErrorOccurred(ex);
            }
        }

        protected virtual void OnMessageReceived(string message)
        {
            MessageReceived?.Invoke(this, message);
        }

        protected async Task ReadMessagesLoop()
        {
            // Copied once so that a reconnect, which replaces _readToken, does not change which
            // token this loop obeys.
            var token = _readToken;
            while (IsConnected == true && !token.IsCancellationRequested)
            {
                try
                {
                    var msg = await ReadMessageAsyncImpl(token).ConfigureAwait(false);
                    OnMessageReceived(msg);
                }
                catch (Exception) when (token.IsCancellationRequested)
                {
                    // An exception after cancellation comes from a disconnect in progress, so the
                    // loop ends quietly without reporting it.
                    break;
                }
                catch (Exception ex)
                {
                    Logger.LogLine(LogLevel.L_WARNING, "[SKVM][NPComm] ReceiveMessageAsync error " + ex.Message);
                    try
                    {
                        // DisconnectAsync cancels this loop's token and drops the stream, so the
                        // while condition ends the loop after the error is reported.
                        await DisconnectAsync().ConfigureAwait(false);
                    }
                    catch (Exception e)
                    {
                        Logger.LogLine(LogLevel.L_WARNING, "[SKVM][NPComm] ReceiveMessageAsync -> DisconnectAsync error " + e.Message);
                    }
                    OnErrorOccurred(ex);
                }
            }
        }

        protected virtual void OnErrorOccurred(Exception e)
        {
            ErrorOccurred?.Invoke(this, e);
        }
    }
}
