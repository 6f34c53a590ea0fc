/*
 * Defines the listener and stream types the SSH server code works with. A listener is started,
 * hands out one stream per accepted connection, and is stopped. The stream is a Stream that only
 * reads, writes and flushes, and it reports a remote close through CloseReceived.
 */
using App.Kvm;
using System;
using System.IO;
using System.Net;

namespace SeamlessKVM.Net.Ssh
{
    internal abstract class SshListener
    {
        public abstract void Start();
        public abstract SshListenerStream AcceptSocket();

        public abstract void Stop();
    }

    /// <summary>
    /// Only Read, Write and Flush do work. The Can* properties, Length, Position, Seek, SetLength,
    /// GetStream and the ChannelClosed event all throw NotImplementedException, so callers must use
    /// CloseReceived and must not query those members.
    /// </summary>
    internal abstract class SshListenerStream : Stream, IStreamWrapper
    {
        public EventHandler<EventArgs> CloseReceived;
        public IPEndPoint LocalEp { get; set; }
        public IPEndPoint RemoteEp { get; set; }

        event EventHandler IStreamWrapper.ChannelClosed
        {
            add
            {
                throw new NotImplementedException();
            }

            remove
            {
                throw new NotImplementedException();
            }
        }

        public override bool CanRead => throw new NotImplementedException();

        public override bool CanSeek => throw new NotImplementedException();

        public override bool CanWrite => throw new NotImplementedException();

        public override long Length => throw new NotImplementedException();

        public override long Position { get => throw new NotImplementedException(); set => throw new NotImplementedException(); }

        public abstract override void Flush();

        public abstract override int Read(byte[] buffer, int offset, int count);

        public override long Seek(long offset, SeekOrigin origin)
        {
            throw new NotImplementedException();
        }

        public override void SetLength(long value)
        {
            throw new NotImplementedException();
        }

        public abstract override void Write(byte[] buffer, int offset, int count);

        public Stream GetStream()
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// AppendLine ends the text with a line break, so the close message in DevTunnelsSshStream
        /// puts its closing parenthesis on a new line.
        /// </summary>
        public override String ToString()
        {
            var sb = new System.Text.StringBuilder();
            sb.AppendLine($"local={SKvmLogger.BuildPrivacyText(new PrivacyValue[] { new PrivacyValue(LocalEp) })} remote={SKvmLogger.BuildPrivacyText(new PrivacyValue[] { new PrivacyValue(RemoteEp) })}");
            return sb.ToString();
        }
    }
}
