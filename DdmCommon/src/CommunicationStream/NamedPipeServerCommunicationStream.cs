/*
 * Server end of a local named pipe that supplies the connect, send, read and disconnect steps of
 * NamedPipeCommunicationStream. Connecting replaces any earlier server stream with a fresh one,
 * limited to a single instance in byte mode, and waits for one client. Messages use the same
 * 4-byte length prefix plus UTF-8 body as the client end, so each side can read what the other
 * writes.
 */
using DorreTia;
using System;
using System.IO;
using System.IO.Pipes;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace DdmCommon.CommunicationStream
{
    public class NamedPipeServerCommunicationStream : NamedPipeCommunicationStream
    {
        NamedPipeServerStream _server = null;
        string _pipeName; // injection from constructor

        public NamedPipeServerCommunicationStream(string pipeName)
        {
            _pipeName = pipeName;
        }

        public override bool IsConnected { get => _server?.IsConnected == true; }

        protected override async Task ConnectAsyncImpl(int timeout, CancellationToken cancellationToken)
        {
            // Disposing the old stream first frees the pipe name, since with a maximum of one
            // instance a second live server under the same name could not be created.
            _server?.Dispose();
            _server = new NamedPipeServerStream(_pipeName, PipeDirection.InOut, 1, PipeTransmissionMode.Byte, PipeOptions.WriteThrough | PipeOptions.Asynchronous);
            // Waits until a client connects or the base class cancels the token, which
            // DisconnectAsync does.
            await _server.WaitForConnectionAsync(cancellationToken).ConfigureAwait(false);
        }

        protected override Task DisconnectAsyncImpl()
        {
            // Disconnect is only called on a connected pipe, because on an unconnected one it
            // throws InvalidOperationException.
            if (_server?.IsConnected == true)
                _server.Disconnect();
            _server?.Close();
            _server?.Dispose();
            _server = null;
            return Task.CompletedTask;
        }

        protected override async Task SendMessageAsyncImpl(string message, CancellationToken cancellationToken)
        {
            var dataBytes = Encoding.UTF8.GetBytes(message);
            // The prefix is the raw 4-byte int in machine byte order, so a 300-byte body is sent
            // as 304 bytes.
            var lengthBytes = BitConverter.GetBytes(dataBytes.Length);
            await _server.WriteAsync(lengthBytes, 0, 4, cancellationToken).ConfigureAwait(false);
            await _server.WriteAsync(dataBytes, 0, dataBytes.Length, cancellationToken).ConfigureAwait(false);
            await _server.FlushAsync(cancellationToken).ConfigureAwait(false);
        }

        protected override async Task<string> ReadMessageAsyncImpl(CancellationToken cancellationToken)
        {
            // structure Length:4Bytes; Data;
            var lengthBytes = new byte[4]; 
            // A partial read is continued, and a closed pipe throws EndOfStreamException.
            await _server.ReadExactlyAsync(lengthBytes, 0, 4, cancellationToken).ConfigureAwait(false);
            var dataLength = BitConverter.ToInt32(lengthBytes, 0);
            // A negative prefix cannot be a byte count and would make the buffer allocation below
            // fail.
            if (dataLength < 0)
                throw new InvalidDataException($"Invalid message length {dataLength}");
            using var dataStream = new MemoryStream();
            // Chunks are capped at 81920 bytes; a length of 0 skips the loop and returns an empty
            // string.
            var buffer = new byte[Math.Min(dataLength, 81920)];
            var remaining = dataLength;
            while (remaining > 0)
            {
                var read = await _server.ReadAsync(buffer, 0, Math.Min(buffer.Length, remaining), cancellationToken).ConfigureAwait(false);
                // Zero bytes read means the client is gone, so reading stops.
                if (read == 0)
                    break;
                dataStream.Write(buffer, 0, read);
                remaining -= read;
            }
            // Only Length bytes of the backing array are decoded, since GetBuffer can return extra
            // unused capacity.
            var data = Encoding.UTF8.GetString(dataStream.GetBuffer(), 0, (int)dataStream.Length);
            return data;
        }
    }
}
