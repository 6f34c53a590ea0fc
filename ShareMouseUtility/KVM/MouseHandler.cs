using System.Diagnostics;
using System.Globalization;
using System.IO.Pipes;
using System.Security.Cryptography;
using System.Text;
using System.Windows.Forms;
using Serilog;
using ShareMouseUtility.Security;
using static ShareMouseUtility.KVM.NativeInput;

namespace ShareMouseUtility.KVM
{
    /// <summary>
    /// A helper's end of the display manager's service link (the display manager's end is SeamlessKVM's
    /// ServicePipeManager). The helper serves "{key}\{own pid}", which the display manager writes its
    /// id hash, its RSA public key and then its commands to; it writes to "{key}\{display manager
    /// pid}" its own binary hash, the session key wrapped with that RSA key and then its events. Both
    /// sides send length-prefixed text; after the key exchange each message is a SessionCipher text.
    /// Commands are "term:action,dx,dy,specific" with the mouse event flags as actions; events are
    /// "injected,action,dx,dy,specific" and are sent, and swallowed here, while the display manager
    /// has redirect on.
    /// </summary>
    public class MouseHandler : IMouseHookHandler, IKeyboardHookHandler
    {
        private const int ACTION_MOVE = 1, ACTION_WHEEL = 2048, ACTION_ABSOLUTE = 32768, ACTION_KEYDOWN = 65280,
            ACTION_KEYUP = 65282, ACTION_SYSKEYDOWN = 65284, ACTION_SYSKEYUP = 65288, ACTION_REDIRECT_ON = 65024,
            ACTION_REDIRECT_OFF = 65025, ACTION_KEY_EXPIRY = 257;
        private const string DisplayManagerProcess = "DDM";

        private readonly IKeyManagement _keyManagement;
        private readonly LocalMouseHooker _mouseHooker;
        private readonly LocalKeyboardHooker _keyboardHooker;
        private readonly object _sendLock = new object();
        private string _key;
        private string _folder;
        private volatile bool _running;
        private volatile bool _redirect;
        private NamedPipeClientStream _client;
        private SessionCipher _cipher;

        public MouseHandler(IKeyManagement keyManagement)
        {
            _keyManagement = keyManagement;
            _mouseHooker = new LocalMouseHooker(this);
            _keyboardHooker = new LocalKeyboardHooker(this, null);
        }

        /// <summary>
        /// Serves the link under the given key and hooks this desktop's input (call on a thread with a
        /// message loop). The helper names itself by folder, the one that Ipc's pipe server checks it
        /// against for that link; by default its own.
        /// </summary>
        public void Start(string key, string folder = null)
        {
            if (_running) return;
            _key = key;
            _folder = folder ?? AppContext.BaseDirectory;
            _running = true;
            _mouseHooker.Hook();
            _keyboardHooker.Hook();
            new Thread(ServerThread) { IsBackground = true, Name = "MouseHandler " + key }.Start();
        }

        /// <summary>Tells the display manager that the keys were renewed, so it renews them to its online clients.</summary>
        public void OnKeysRenewed(object sender, DateTime time)
        {
            SendEvent(ACTION_KEY_EXPIRY, 0, 0, time.ToString("O", CultureInfo.InvariantCulture));
        }

        private void ServerThread()
        {
            while (_running)
            {
                try
                {
                    using (var server = new NamedPipeServerStream($@"{_key}\{Environment.ProcessId}", PipeDirection.In, 1, PipeTransmissionMode.Byte, PipeOptions.WriteThrough))
                    {
                        server.WaitForConnection();
                        Log.Debug("MouseHandler: display manager connected on " + _key);
                        ConnectClient();
                        string message;
                        while (_running && (message = ReadMessage(server)) != null)
                            OnMessage(message);
                    }
                }
                catch (Exception ex)
                {
                    Log.Debug("MouseHandler: link " + _key + " closed, " + ex.Message);
                }
                _redirect = false;
                CloseClient();
            }
        }

        private void ConnectClient()
        {
            if (!ProcessLocator.GetProcessId(DisplayManagerProcess, Process.GetCurrentProcess().SessionId, out int pid))
                throw new InvalidOperationException("display manager not running");
            var client = new NamedPipeClientStream(".", $@"{_key}\{pid}", PipeDirection.Out, PipeOptions.WriteThrough);
            client.Connect(10000);
            lock (_sendLock)
            {
                _client = client;
                _cipher = null;
                var self = Process.GetCurrentProcess();
                WriteMessage(ComputeSha256Hex(_folder.ToLower().Trim() + self.ProcessName + self.Id));
            }
        }

        private void CloseClient()
        {
            lock (_sendLock)
            {
                _client?.Dispose();
                _client = null;
                _cipher = null;
            }
        }

        /// <summary>The first texts are the display manager's id hash (skipped) and its RSA public key; then commands.</summary>
        private void OnMessage(string message)
        {
            string command;
            lock (_sendLock)
            {
                if (_cipher == null)
                {
                    if (!message.StartsWith("<RSAKeyValue>")) return;
                    var cipher = new SessionCipher();
                    WriteMessage(cipher.CreateKey(message));
                    _cipher = cipher;
                    return;
                }
                command = _cipher.Decrypt(message);
            }
            Execute(command);
        }

        private void Execute(string command)
        {
            var fields = command.Substring(command.IndexOf(':') + 1).Split(',');
            if (fields.Length != 4 || !int.TryParse(fields[0], out int action) || !int.TryParse(fields[1], out int dx) ||
                !int.TryParse(fields[2], out int dy))
            {
                Log.Debug("MouseHandler: unrecognized command " + command);
                return;
            }
            int.TryParse(fields[3], out int specific);
            switch (action)
            {
                case ACTION_ABSOLUTE:
                    SetCursorPos(dx, dy);
                    CursorTracker.Update(dx, dy);
                    break;
                case ACTION_KEYDOWN:
                    KeyboardInjector.KeyDown((byte)specific);
                    break;
                case ACTION_KEYUP:
                    KeyboardInjector.KeyUp((byte)specific);
                    break;
                case ACTION_REDIRECT_ON:
                    _redirect = true;
                    break;
                case ACTION_REDIRECT_OFF:
                    _redirect = false;
                    break;
                case ACTION_KEY_EXPIRY:
                    _keyManagement?.Start();
                    break;
                case ACTION_MOVE:
                case 2: case 4: case 8: case 16: case 32: case 64:
                case ACTION_WHEEL:
                    mouse_event((uint)action, dx, dy, specific, InjectedMarker);
                    break;
            }
        }

        private bool SendEvent(int action, int dx, int dy, string specific)
        {
            try
            {
                lock (_sendLock)
                {
                    if (_cipher == null) return false;
                    WriteMessage(_cipher.Encrypt($"false,{action},{dx},{dy},{specific}"));
                    return true;
                }
            }
            catch (Exception ex)
            {
                Log.Debug("MouseHandler: send failed, " + ex.Message);
                return false;
            }
        }

        private bool Redirect(int action, int dx, int dy, int specific) =>
            _redirect && SendEvent(action, dx, dy, specific.ToString());

        public bool MouseMove(int x, int y) => Redirect(ACTION_ABSOLUTE, x, y, 0);

        public bool MouseButton(MouseButtons button, bool down) => button switch
        {
            MouseButtons.Left => Redirect(down ? 2 : 4, 0, 0, 0),
            MouseButtons.Right => Redirect(down ? 8 : 16, 0, 0, 0),
            MouseButtons.Middle => Redirect(down ? 32 : 64, 0, 0, 0),
            _ => false,
        };

        public bool MouseWheel(int delta, bool horizontal) => false;

        public bool KeyDown(Keys key) => Redirect(ACTION_KEYDOWN, 0, 0, (int)key);

        public bool KeyUp(Keys key) => Redirect(ACTION_KEYUP, 0, 0, (int)key);

        public bool SysKeyDown(Keys key) => Redirect(ACTION_SYSKEYDOWN, 0, 0, (int)key);

        public bool SysKeyUp(Keys key) => Redirect(ACTION_SYSKEYUP, 0, 0, (int)key);

        private void WriteMessage(string text)
        {
            var body = Encoding.Default.GetBytes(text);
            _client.Write(BitConverter.GetBytes(body.Length), 0, 4);
            _client.Write(body, 0, body.Length);
            _client.Flush();
        }

        /// <summary>One length-prefixed message; null when the pipe closed.</summary>
        private static string ReadMessage(Stream stream)
        {
            var length = new byte[4];
            if (stream.ReadAtLeast(length, 4, false) < 4) return null;
            var body = new byte[BitConverter.ToInt32(length, 0)];
            if (stream.ReadAtLeast(body, body.Length, false) < body.Length) return null;
            return Encoding.Default.GetString(body);
        }

        private static string ComputeSha256Hex(string text) =>
            Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(text))).ToLowerInvariant();
    }
}
