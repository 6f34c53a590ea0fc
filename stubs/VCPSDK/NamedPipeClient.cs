// Stand-in for the host display application's client library (VCPSDK.dll), which the display
// manager loads by path (030's DynamicVCPSDKWrapper). It carries the protocol's JSON messages to
// the host's named pipe in length-prefixed frames: a 4-byte length, then UTF-8 text.
using System.IO.Pipes;
using System.Text;

namespace VCPSDK
{
    public class EventArgsjson : EventArgs
    {
        public string jsonString { get; set; }
    }

    public class NamedPipeClient
    {
        public delegate void VCPEventHandler(object sender, EventArgsjson e);

        /// <summary>
        /// Raised for messages the host pushes outside a read; this stand-in hands every message
        /// out through DDPMtoNKVM, so it is never raised.
        /// </summary>
        public event VCPEventHandler SOLTARIXEvent;

        private readonly string _pipeName;
        private NamedPipeClientStream _pipe;
        private readonly SemaphoreSlim _writeLock = new SemaphoreSlim(1, 1);

        public NamedPipeClient(string pipeName)
        {
            _pipeName = pipeName;
        }

        public async Task ConnectAsync(int timeout)
        {
            _pipe = new NamedPipeClientStream(".", _pipeName, PipeDirection.InOut, PipeOptions.Asynchronous);
            await _pipe.ConnectAsync(timeout).ConfigureAwait(false);
        }

        public bool IsConnected() => _pipe?.IsConnected == true;

        /// <summary>
        /// Sends one message to the host.
        /// </summary>
        public async Task NKVMtoSOLTARIX(string message)
        {
            var data = Encoding.UTF8.GetBytes(message);
            await _writeLock.WaitAsync().ConfigureAwait(false);
            try
            {
                await _pipe.WriteAsync(BitConverter.GetBytes(data.Length)).ConfigureAwait(false);
                await _pipe.WriteAsync(data).ConfigureAwait(false);
                await _pipe.FlushAsync().ConfigureAwait(false);
            }
            finally
            {
                _writeLock.Release();
            }
        }

        /// <summary>
        /// Waits for the host's next message.
        /// </summary>
        public async Task<string> DDPMtoNKVM()
        {
            var length = new byte[4];
            await _pipe.ReadExactlyAsync(length).ConfigureAwait(false);
            var data = new byte[BitConverter.ToInt32(length, 0)];
            await _pipe.ReadExactlyAsync(data).ConfigureAwait(false);
            return Encoding.UTF8.GetString(data);
        }

        /// <summary>
        /// Sends a reply to a command that the host sent.
        /// </summary>
        public void VCPEvent(string response) => NKVMtoSOLTARIX(response).GetAwaiter().GetResult();

        public void Disconnect()
        {
            _pipe?.Dispose();
            _pipe = null;
        }
    }
}
