/*
 * Declares a small read/write/close stream contract and adapts a plain Stream to it by forwarding
 * each call. The span overloads are default interface methods that copy through a pooled array
 * into the array-based overloads, so implementers only write the array forms.
 */
using System;
using System.Buffers;
using System.IO;

namespace SeamlessKVM.Net.Ssh
{

    public interface IStreamWrapper
    {
        void Write(byte[] buffer, int offset, int count);
        void Write(ReadOnlySpan<byte> buffer)
        {
            // The rented array can be longer than requested, so the explicit span length, not
            // tmpBuffer.Length, bounds both the copy and the write.
            var tmpBuffer = ArrayPool<byte>.Shared.Rent(buffer.Length);
            try {
                buffer.CopyTo(tmpBuffer);
                Write(tmpBuffer, 0, buffer.Length);
            } finally {
                ArrayPool<byte>.Shared.Return(tmpBuffer);
            }
        }
        int Read(byte[] buffer, int offset, int count);
        int Read(Span<byte> buffer)
        {
            var tmpBuffer = ArrayPool<byte>.Shared.Rent(buffer.Length);
            try {
                var size = Read(tmpBuffer, 0, buffer.Length);
                // The unsigned compare rejects both a negative size and one larger than the span
                // in a single test: -1 becomes 4294967295 and fails.
                if ((uint)size > (uint)buffer.Length) {
                    throw new IOException();
                }
                new ReadOnlySpan<byte>(tmpBuffer, 0, size).CopyTo(buffer);
                return size;
            } finally {
                ArrayPool<byte>.Shared.Return(tmpBuffer);
            }
        }
        void Close();
        void Flush();
        event EventHandler? ChannelClosed;
        Stream GetStream();
    }

    /// <summary>
    /// Forwards every call to the wrapped stream without buffering; ChannelClosed is raised only
    /// through OnChannelClosed.
    /// </summary>
    public class SshNetStreamWrapper : IStreamWrapper
    {
        private readonly Stream _stream;
        public Stream GetStream()
        {
            return _stream;
        }

        public SshNetStreamWrapper(Stream stream)
        {
            _stream = stream;
        }

        public void Write(byte[] buffer, int offset, int count)
        {
            _stream.Write(buffer, offset, count);
        }

        public void Close()
        {
            _stream.Close();
        }

        public int Read(byte[] buffer, int offset, int count)
        {
            return _stream.Read(buffer, offset, count);
        }
        public event EventHandler? ChannelClosed;
        protected virtual void OnChannelClosed()
        {
            ChannelClosed?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Implemented explicitly, so Flush is reachable only through an IStreamWrapper reference.
        /// </summary>
        void IStreamWrapper.Flush()
        {
            _stream.Flush();
        }
    }
}
