using System.Windows.Forms;
using App.Kvm;
using ClusterHost;
using SeamlessKVM.Common;
using SeamlessKVM.Common.Proto;
using SeamlessKVM.Service;
using SeamlessKVM.Utils;
using ShareMouseUtility;
using ShareMouseUtility.Pipe;

namespace AuthHandlers
{
    /// <summary>
    /// The service links over the desktop pipe (the input helper) and the logon pipe (the logon
    /// helper, which renews the keys). Commands use the pipe's "action,dx,dy,specific" layout with
    /// the mouse event flags as actions (1 move, 2/4 left, 8/16 right, 32/64 middle, 2048 wheel,
    /// 32768 absolute), key actions 65280 down and 65282 up, and two redirect actions.
    /// </summary>
    internal class ShareMouseServiceConnection : IShareMouseServiceConnection
    {
        private const int ACTION_MOVE = 1, ACTION_LEFTDOWN = 2, ACTION_LEFTUP = 4, ACTION_RIGHTDOWN = 8, ACTION_RIGHTUP = 16,
            ACTION_MIDDLEDOWN = 32, ACTION_MIDDLEUP = 64, ACTION_WHEEL = 2048, ACTION_ABSOLUTE = 32768,
            ACTION_KEYDOWN = 65280, ACTION_KEYUP = 65282, ACTION_REDIRECT_ON = 65024, ACTION_REDIRECT_OFF = 65025,
            ACTION_KEY_EXPIRY = 257;

        private readonly ClusterController _core;
        private readonly ServiceMessageDispatcher _dispatcher;
        private readonly ServiceWatcher _watcher = new ServiceWatcher();
        private readonly object _lock = new object();
        private ServicePipeManager _pipe;
        private ServicePipeManager _logonPipe;

        public ShareMouseServiceConnection(ClusterController core, KeyboardInputHandler keyboardHandler, BoundaryBase mouseHandler, IHotkeyHandler hotkeyHandler)
        {
            _core = core;
            _dispatcher = new ServiceMessageDispatcher(core, mouseHandler, keyboardHandler, new ServiceTimeHandler(core), hotkeyHandler);
            _watcher.StatusUpdated += (_, status) => _core.RaiseServiceStatusUpdated(status);
        }

        public void Start()
        {
            lock (_lock)
            {
                if (_pipe == null)
                {
                    _pipe = new ServicePipeManager(_core, PipeNames.DESKTOP, _dispatcher);
                    _pipe.ErrorRestart += OnErrorRestart;
                    _logonPipe = new ServicePipeManager(_core, PipeNames.LOGON, _dispatcher);
                    _logonPipe.ErrorRestart += OnErrorRestart;
                }
                _pipe.Start();
                _logonPipe.Start();
            }
            _watcher.CheckServiceStatus();
        }

        public void Stop()
        {
            lock (_lock)
            {
                _pipe?.Stop();
                _logonPipe?.Stop();
            }
        }

        public SKvmServiceStatusForUi GetStatus() => _watcher.ServiceStatus;

        /// <summary>Tells the logon helper, whose key management renews the keys, when they expire.</summary>
        public void RenewKeys(DateTime expiry) => _logonPipe?.SendTimedCommand(ACTION_KEY_EXPIRY, expiry);

        public void Send(CommandKeyboard cmd, Keys key)
        {
            var action = cmd.Type == CommandKeyboard.Types.SubType.Keydown ? ACTION_KEYDOWN : ACTION_KEYUP;
            _pipe?.SendRawCommand(action, 0, 0, (int)key);
        }

        public void Send(CommandMouse cmd)
        {
            var action = cmd.Type switch
            {
                CommandMouse.Types.SubType.Move => ACTION_MOVE,
                CommandMouse.Types.SubType.LeftDown => ACTION_LEFTDOWN,
                CommandMouse.Types.SubType.LeftUp => ACTION_LEFTUP,
                CommandMouse.Types.SubType.RightDown => ACTION_RIGHTDOWN,
                CommandMouse.Types.SubType.RightUp => ACTION_RIGHTUP,
                CommandMouse.Types.SubType.MiddleDown => ACTION_MIDDLEDOWN,
                CommandMouse.Types.SubType.MiddleUp => ACTION_MIDDLEUP,
                CommandMouse.Types.SubType.Wheel => ACTION_WHEEL,
                _ => 0,
            };
            if (action != 0) _pipe?.SendRawCommand(action, cmd.Dx, cmd.Dy, cmd.Delta);
        }

        public void SetCursor(int x, int y) => _pipe?.SendRawCommand(ACTION_ABSOLUTE, x, y, 0);

        public void EnableRedirect() => _pipe?.SendActionCommand(ACTION_REDIRECT_ON);

        public void DisableRedirect() => _pipe?.SendActionCommand(ACTION_REDIRECT_OFF);

        /// <summary>Asks the service to restart its helpers; false lets the pipe restart itself.</summary>
        private bool OnErrorRestart(object sender, ServiceCommand command)
        {
            if (command == ServiceCommand.StopProcess) return false;
            return new ServiceControlUtils(ServiceNames.SHARE_MOUSE_SERVICE).Execute((int)command);
        }
    }
}
