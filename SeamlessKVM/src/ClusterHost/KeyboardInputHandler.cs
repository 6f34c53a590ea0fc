using System.Windows.Forms;
using App.Kvm;
using SeamlessKVM.Common.Proto;
using ShareMouseUtility.KVM;

namespace ClusterHost
{
    /// <summary>
    /// Sends the local keys to the active remote client while this client is not the active one.
    /// Keys are passed through while this client is active, and injected keys always are.
    /// </summary>
    internal class KeyboardInputHandler : IKeyboardHookHandler
    {
        private readonly IAppController _core;
        private volatile bool _redirect;
        private readonly HashSet<Keys> _sentDown = new HashSet<Keys>();

        public KeyboardInputHandler(IAppController core)
        {
            _core = core;
        }

        /// <summary>Follows the cluster's active client: keys go remote only while another client is active.</summary>
        public void UpdateClient()
        {
            _redirect = _core.GetCluster()?.IsActive() == false;
        }

        /// <summary>Stops sending and releases on the remote side the keys it still holds down.</summary>
        public void Clear()
        {
            List<Keys> held;
            lock (_sentDown)
            {
                held = _sentDown.ToList();
                _sentDown.Clear();
            }
            if (_redirect)
                foreach (var key in held)
                    _core.SendKeyboardCommand(CommandKeyboard.Types.SubType.Keyup, key);
            _redirect = _core.GetCluster()?.IsActive() == false;
        }

        public bool OnKeyDown(Keys key, bool injected) => !injected && Send(CommandKeyboard.Types.SubType.Keydown, key);
        public bool OnKeyUp(Keys key, bool injected) => !injected && Send(CommandKeyboard.Types.SubType.Keyup, key);
        public bool OnSysKeyDown(Keys key, bool injected) => OnKeyDown(key, injected);
        public bool OnSysKeyUp(Keys key, bool injected) => OnKeyUp(key, injected);

        public bool KeyDown(Keys key) => OnKeyDown(key, false);
        public bool KeyUp(Keys key) => OnKeyUp(key, false);
        public bool SysKeyDown(Keys key) => OnSysKeyDown(key, false);
        public bool SysKeyUp(Keys key) => OnSysKeyUp(key, false);

        private bool Send(CommandKeyboard.Types.SubType type, Keys key)
        {
            if (!_redirect) return false;
            lock (_sentDown)
            {
                if (type == CommandKeyboard.Types.SubType.Keydown) _sentDown.Add(key);
                else _sentDown.Remove(key);
            }
            _core.SendKeyboardCommand(type, key);
            return true;
        }
    }
}
