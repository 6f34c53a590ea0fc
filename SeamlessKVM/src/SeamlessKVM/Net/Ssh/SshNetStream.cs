/*
 * Makes a shell channel usable as a blocking Stream: reads wait on an AutoResetEvent until the
 * channel signals data, an error or closure. Channel events only set flags and signal the event.
 * Read, Write and Flush check the flags first and throw IOException once any flag is set. Close
 * runs once: it detaches the handlers, wakes a blocked reader, and closes the shell stream and the
 * SSH client it came from.
 */
using App.Kvm;
using Renci.SshNet;
using Renci.SshNet.Common;
using System;
using System.IO;
using System.Threading;

namespace SeamlessKVM.Net.Ssh
{
    /// <summary>
    /// An extend of original Stream(ShellStrem), implement Stream.Read which blocks until there are data received.
    /// </summary>
    class SshNetStream : Stream
    {
        private SshNetClient? _client;
        private ShellStream? _stream;
        /// <summary>
        /// True when an error was received, Close has started, or the channel disconnected; the
        /// double negation reduces to an OR of the three flags.
        /// </summary>
        private bool _errorReceivedOrClosedOrDisconnected => !(!_errorReceived && !_closed) || _disconnected;
        private object _streamLock = new();
        /// <summary>
        /// Auto-reset, so each Set releases one waiting Read; Close sets it to null after closing
        /// it.
        /// </summary>
        private AutoResetEvent? _dataReceived = new(false);
        private bool _errorReceived = false;
        private bool _closed = false;
        private bool _disconnected = false;
        private readonly object _closedLock = new();
        public EventHandler? ChannelClosed;

        /// <summary>
        /// Captured from the client at construction, so log messages still name the endpoints after
        /// Close has cleared _client.
        /// </summary>
        string _toString = string.Empty;

        public SshNetStream(SshNetClient client)
        {
            _client = client;
            _stream = client.CreateShellStream();
            _stream.ErrorOccurred += OnErrorReceived;
            _stream.DataReceived += OnDataReceived;
            // Both OnDisconnected and OnChannelClosed run for the same Closed event.
            _stream.Closed += OnDisconnected;
            _stream.Closed += OnChannelClosed;

            _toString = _client.ToString();
        }

        /// <summary>
        /// Returns the inner shell stream, which bypasses the blocking read, the flag checks and
        /// _streamLock.
        /// </summary>
        public Stream GetStream()
        {
            return _stream!;
        }

        /// <summary>
        /// The capability and position members throw NotSupportedException rather than returning
        /// false, so code that probes CanRead or CanSeek gets an exception.
        /// </summary>
        public override long Position {
            get => throw new NotSupportedException();
            set => throw new NotSupportedException();
        }

        public override bool CanWrite {
            get => throw new NotSupportedException();
        }

        public override bool CanRead {
            get => throw new NotSupportedException();
        }

        public override long Length {
            get => throw new NotSupportedException();
        }

        public override bool CanSeek {
            get => throw new NotSupportedException();
        }

        public override int Read(byte[] buffer, int offset, int count)
        {
            if (_errorReceivedOrClosedOrDisconnected)
                throw new IOException();

            // Waits only when fewer than count bytes are buffered, and only for one signal, so the
            // read that follows can still return fewer than count bytes. The flags are rechecked
            // because the wake-up may come from an error, a disconnect or Close.
            if (_stream!.Length < count) {
                _dataReceived!.WaitOne();
                if (_errorReceivedOrClosedOrDisconnected)
                    throw new IOException();
            }
            return _stream.Read(buffer, offset, count);
        }

        public override void Write(byte[] buffer, int offset, int count)
        {
            if (_errorReceivedOrClosedOrDisconnected)
                throw new IOException();

            // _streamLock serialises Write and Flush; Read does not take it.
            lock (_streamLock) {
                _stream!.Write(buffer, offset, count);
            }
        }

        public override void SetLength(long value)
        {
            throw new NotSupportedException();
        }

        public override long Seek(long offset, SeekOrigin origin)
        {
            throw new NotSupportedException();
        }

        public override void Flush()
        {
            if (_errorReceivedOrClosedOrDisconnected)
                throw new IOException();

            lock (_streamLock) {
                _stream!.Flush();
            }
        }

        public override void Close()
        {
            // _closedLock makes a second or concurrent Close return early, so the teardown below
            // runs once.
            lock (_closedLock) {
                if (_closed) {
                    SKvmLogger.Debug($"SshNetStream is closing or closed({_toString})");
                    return;
                }
                else
                    _closed = true;
            }

            SKvmLogger.Debug($"SshNetStream closing({_toString})");
            _stream!.ErrorOccurred -= OnErrorReceived;
            _stream.DataReceived -= OnDataReceived;
            _stream!.Closed -= OnDisconnected;
            _stream.Closed -= OnChannelClosed;
            // Signalling before closing the event releases a Read blocked in WaitOne, which then
            // sees _closed and throws.
            _dataReceived?.Set();
            _dataReceived?.Close();
            _dataReceived = null;
            _stream!.Close();
            _stream = null;
            _client?.Close();
            _client = null;
            base.Close();

            SKvmLogger.Debug($"SshNetStream closed({_toString})");
        }

        private void OnErrorReceived(object? sender, ExceptionEventArgs args)
        {
            if (_errorReceivedOrClosedOrDisconnected) return;

            SKvmLogger.Debug(args.Exception, $"Error received({_toString})");
            _errorReceived = true;
            _dataReceived?.Set();
        }

        private void OnDataReceived(object? sender, ShellDataEventArgs args)
        {
            if (_errorReceivedOrClosedOrDisconnected) return;

            _dataReceived?.Set();
        }

        private void OnDisconnected(object? sender, EventArgs args)
        {
            if (_errorReceivedOrClosedOrDisconnected) return;

            SKvmLogger.Debug($"Session disconnected({_toString})");
            _disconnected = true;
            _dataReceived?.Set();
        }

        private void OnChannelClosed(object? sender, EventArgs args)
        {
            // Unlike the other handlers, this one has no early return, so ChannelClosed
            // subscribers are notified even after an error or Close. The catch covers a wait
            // handle that has already been closed.
            SKvmLogger.Debug($"Channel closed({_toString})");
            _disconnected = true;
            try {
                _dataReceived?.Set();
            } catch (ObjectDisposedException e) {
                SKvmLogger.Error(e, $"OnChannelClosed error _client={_toString} {e.Message}");
            }
            ChannelClosed?.Invoke(this, EventArgs.Empty);
        }

        public override string ToString()
        {
            return _toString;
        }
    }
}
