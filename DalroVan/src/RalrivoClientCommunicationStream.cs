/*
 * Talks to a named-pipe server directly through NamedPipeClientStream, carrying messages as raw
 * UTF-8 bytes with no length prefix or delimiter. ConnectAsyncImpl opens the pipe on the local
 * machine and starts a five-second connection poll. SendMessageAsyncImpl writes and waits for the
 * server to drain the pipe, and ReadMessageAsyncImpl returns what one read delivers.
 * DisconnectAsyncImpl writes the literal text Disconnect before closing.
 */
using DdmCommon;
using DdmCommon.CommunicationStream;
using DdmCommon.Exceptions;
using System.IO.Pipes;
using System.Text;

namespace DalroVan
{
    public class RalrivoClientCommunicationStream : NamedPipeCommunicationStream
    {
        private NamedPipeClientStream? _client;
        private System.Threading.Timer? _connectionCheckTimer;
        private string _pipeName;
        private readonly Decoder _decoder = Encoding.UTF8.GetDecoder();

        public RalrivoClientCommunicationStream(string pipeName)
        {
            _pipeName = pipeName;
        }

        public override bool IsConnected { get => _client?.IsConnected ?? false; }

        protected override async Task ConnectAsyncImpl(int timeout, CancellationToken cancellationToken)
        {
            // "." is the local machine; the pipe is opened in both directions so the same stream
            // both sends and reads.
            _client = new NamedPipeClientStream(".", _pipeName, PipeDirection.InOut, PipeOptions.WriteThrough | PipeOptions.Asynchronous);
            await _client.ConnectAsync(timeout, cancellationToken).ConfigureAwait(false);

            _connectionCheckTimer = new System.Threading.Timer(CheckConnection, null, TimeSpan.Zero, TimeSpan.FromSeconds(5));
        }

        protected override async Task DisconnectAsyncImpl()
        {
            // Notify server
            try
            {
                // The disconnect notice is sent first. The finally block stops the timer and
                // closes the pipe even when that write fails, for example because the server
                // already left.
                await SendDisconnectAsync();
            }
            finally
            {
                // Stop checking connection loop
                _connectionCheckTimer?.Change(-1, 0);
                _connectionCheckTimer?.Dispose();

                // Close
                _client?.Close();
                _client?.Dispose();
                // With the field null, IsConnected reports false.
                _client = null;
            }
        }

        private async Task SendDisconnectAsync()
        {
            var message = $"Disconnect";
            var dataBytes = Encoding.UTF8.GetBytes(message);
            await _client!.WriteAsync(dataBytes, 0, dataBytes.Length).ConfigureAwait(false);
            await _client.FlushAsync().ConfigureAwait(false);
            // WaitForPipeDrain blocks until the server has read every byte written, so the call
            // returns only after delivery, not just after buffering.
            _client.WaitForPipeDrain();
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
            var dataBytes = Encoding.UTF8.GetBytes(message);
            await _client!.WriteAsync(dataBytes, 0, dataBytes.Length, cancellationToken).ConfigureAwait(false);
            await _client.FlushAsync(cancellationToken).ConfigureAwait(false);
            _client.WaitForPipeDrain();
        }

        protected override async Task<string> ReadMessageAsyncImpl(CancellationToken cancellationToken)
        {
            // A single read returns at most 2048 bytes; a longer message arrives over several
            // reads, and the decoder keeps a UTF-8 character split at that boundary for the next.
            var dataBytes = new byte[2048];
            var byteRead =  await _client!.ReadAsync(dataBytes, 0, dataBytes.Length, cancellationToken).ConfigureAwait(false);
            // A zero-byte read, as when the server closes the pipe, yields an empty string (or a
            // replacement character for a character the server left incomplete).
            var chars = new char[Encoding.UTF8.GetMaxCharCount(dataBytes.Length)];
            // The chars buffer is sized with GetMaxCharCount, so a full 2048-byte read plus any
            // character held over in the decoder fits.
            var message = new string(chars, 0, _decoder.GetChars(dataBytes, 0, byteRead, chars, 0, byteRead == 0));

            return message;
        }
    }
}
