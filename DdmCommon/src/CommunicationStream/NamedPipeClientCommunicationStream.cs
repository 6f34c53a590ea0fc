/*
 * Client end of a local named pipe that supplies the connect, send, read and disconnect steps
 * NamedPipeCommunicationStream calls. Each message travels as a 4-byte length prefix followed by
 * that many UTF-8 bytes, and each read rebuilds one whole message from the same framing. The pipe
 * stream is created on connect and closed and dropped on disconnect, and IsConnected reads false
 * while no stream exists.
 */
using System;
using System.IO;
using System.IO.Pipes;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace DdmCommon.CommunicationStream
{
    public class NamedPipeClientCommunicationStream : NamedPipeCommunicationStream
    {
        NamedPipeClientStream _client = null;
        string _pipeName; // injection from constructor

        public NamedPipeClientCommunicationStream(string pipeName)
        {
            _pipeName = pipeName;
        }

        public override bool IsConnected { get => _client?.IsConnected == true; }

        protected override async Task ConnectAsyncImpl(int timeout, CancellationToken cancellationToken)
        {
            // The server name "." means the local machine, and Asynchronous lets the awaited reads
            // and writes proceed without holding a thread; ConnectAsync throws TimeoutException if
            // no server accepts within timeout milliseconds.
            _client = new NamedPipeClientStream(".", _pipeName, PipeDirection.InOut, PipeOptions.WriteThrough | PipeOptions.Asynchronous);
            await _client.ConnectAsync(timeout, cancellationToken).ConfigureAwait(false);
        }

        protected override Task DisconnectAsyncImpl()
        {
            _client?.Close();
            _client?.Dispose();
            _client = null;
            return Task.CompletedTask;
        }

        protected override async Task SendMessageAsyncImpl(string message, CancellationToken cancellationToken)
        {
            var dataBytes = Encoding.UTF8.GetBytes(message);
            // BitConverter gives the int's 4 bytes in the machine's byte order, so both ends must
            // share it; "hi" encodes to 2 bytes and goes out as 6 bytes in all.
            var lengthBytes = BitConverter.GetBytes(dataBytes.Length);
            await _client.WriteAsync(lengthBytes, 0, 4, cancellationToken).ConfigureAwait(false);
            await _client.WriteAsync(dataBytes, 0, dataBytes.Length, cancellationToken).ConfigureAwait(false);
            await _client.FlushAsync(cancellationToken).ConfigureAwait(false);
        }

        protected override async Task<string> ReadMessageAsyncImpl(CancellationToken cancellationToken)
        {
            // structure Length:4Bytes; Data;
            var lengthBytes = new byte[4];
            // A partial read is continued, and a closed pipe throws EndOfStreamException.
            await _client.ReadExactlyAsync(lengthBytes, 0, 4, cancellationToken).ConfigureAwait(false);
            var dataLength = BitConverter.ToInt32(lengthBytes, 0);
            // A negative prefix cannot be a byte count and would make the buffer allocation below
            // fail.
            if (dataLength < 0)
                throw new InvalidDataException($"Invalid message length {dataLength}");
            using var dataStream = new MemoryStream();
            // Chunks are capped at 81920 bytes, so a 200000-byte body arrives in reads of at most
            // 81920, 81920 and 36160 bytes, while length 0 skips the loop and yields an empty
            // string.
            var buffer = new byte[Math.Min(dataLength, 81920)];
            var remaining = dataLength;
            while (remaining > 0)
            {
                var read = await _client.ReadAsync(buffer, 0, Math.Min(buffer.Length, remaining), cancellationToken).ConfigureAwait(false);
                // Zero bytes read means the pipe has ended, so the loop stops instead of spinning.
                if (read == 0)
                    break;
                dataStream.Write(buffer, 0, read);
                remaining -= read;
            }
            // GetBuffer returns the backing array, which can be longer than the data written, so
            // only Length bytes are decoded.
            var data = Encoding.UTF8.GetString(dataStream.GetBuffer(), 0, (int)dataStream.Length);
            return data;
        }
    }
}
