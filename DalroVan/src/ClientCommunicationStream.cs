/*
 * Adapts an IVCPSDKWrapper client to the NamedPipeCommunicationStream base class. ConnectAsyncImpl
 * attaches the wrapper's SOLTARIXEvent, connects, and, if the link is up, starts a connection
 * poll. DisconnectAsyncImpl stops that poll, detaches the event and then disconnects the wrapper.
 * Events pushed by the wrapper go to OnMessageReceived, while SendMessageAsyncImpl and
 * ReadMessageAsyncImpl pass straight through to the wrapper's send and receive calls.
 */
using DdmCommon;
using DdmCommon.CommunicationStream;
using DdmCommon.Exceptions;
using DorreTia;

namespace DalroVan
{
    /// <summary>
    /// This is a torlato OSD SDK adapter which is for client side using
    /// </summary>
    public class ClientCommunicationStream : NamedPipeCommunicationStream
    {
        private IVCPSDKWrapper _client;
        private System.Threading.Timer? _connectionCheckTimer;


        public ClientCommunicationStream(IVCPSDKWrapper client)
        {
            _client = client;
            // Default pipe name; ConnectAsyncImpl restores it if a caller has set NamedPipeName to
            // null or empty.
            NamedPipeName = "VCPNamedPipe";
        }

        public override bool IsConnected { get => _client?.IsConnected() ?? false; }

        /// <summary>
        /// callback
        /// </summary>
        protected override async Task ConnectAsyncImpl(int timeout, CancellationToken cancellationToken)
        {
            // Subscribed before the connect call, so any event the wrapper raises during it
            // already reaches the handler. Each path that ends unconnected removes the handler
            // again, so a later attempt adds only one.
            _client.SOLTARIXEvent += _client_SOLTARIXEvent;
            if (string.IsNullOrEmpty(NamedPipeName)) NamedPipeName = "VCPNamedPipe";
            try
            {
                await _client.ConnectAsync(NamedPipeName, timeout).ConfigureAwait(false);
            }
            catch
            {
                _client.SOLTARIXEvent -= _client_SOLTARIXEvent;
                throw;
            }

            Logger.LogLine(LogLevel.Debug, $"[SKVM][WA][CLT][ConnectAsyncImpl] IsConnected={IsConnected}");
            if (IsConnected)
            {
                // Due time zero runs the first check at once and then every five seconds.
                // CheckConnection reports BrokenConnection through OnErrorOccurred on each tick
                // that finds the link down.
                _connectionCheckTimer = new System.Threading.Timer(CheckConnection, null, TimeSpan.Zero, TimeSpan.FromSeconds(5));
            }
            else
            {
                _client.SOLTARIXEvent -= _client_SOLTARIXEvent;
            }
        }

        /// <summary>
        /// callback
        /// </summary>
        protected override async Task DisconnectAsyncImpl()
        {
            Logger.LogLine(LogLevel.Debug, $"[SKVM][WA][CLT][DisconnectAsyncImpl]");
            // Change(-1, 0) cancels further ticks before Dispose, so no new check is scheduled
            // while the wrapper is being disconnected.
            _connectionCheckTimer?.Change(-1, 0);
            _connectionCheckTimer?.Dispose();

            _client.SOLTARIXEvent -= _client_SOLTARIXEvent;

            await _client.DisconnectAsync();
        }

        private void CheckConnection(object? state)
        {
            if (!IsConnected)
            {
                OnErrorOccurred(new BrokenConnection());
            }
        }

        protected override async Task SendMessageAsyncImpl(string message, CancellationToken cancellationToken)
        {
            await _client.SendMessageAsync(message).ConfigureAwait(false);
        }

        protected override async Task<string> ReadMessageAsyncImpl(CancellationToken cancellationToken)
        {
            var message = await _client.ReceiveMessageAsync().ConfigureAwait(false);

            return message;
        }


        private void _client_SOLTARIXEvent(object? sender, string ddmEvent)
        {
            // Null payloads are dropped here rather than passed to OnMessageReceived.
            if (ddmEvent != null)
            {
                OnMessageReceived(ddmEvent);
            }
        }
    }
}
