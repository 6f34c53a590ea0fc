using System.Runtime.InteropServices;
using System.Windows.Forms;
using static ShareMouseUtility.KVM.NativeInput;

namespace ShareMouseUtility.KVM
{
    /// <summary>
    /// Low-level keyboard hook. Each key goes to the hotkey handler first, then to the input handler;
    /// a key either of them takes is swallowed. Keys this program injected are passed on untouched.
    /// </summary>
    public class LocalKeyboardHooker
    {
        private readonly IKeyboardHookHandler _handler;
        private IKeyboardHookHandler _hotkeyHandler;
        private readonly HookProc _proc;
        private nint _hook;

        public LocalKeyboardHooker(IKeyboardHookHandler handler, IKeyboardHookHandler hotkeyHandler)
        {
            _handler = handler;
            _hotkeyHandler = hotkeyHandler;
            _proc = HookCallback;
        }

        /// <summary>Replaces the handler that sees each key first.</summary>
        public void SetHotkeyHandler(IKeyboardHookHandler hotkeyHandler)
        {
            _hotkeyHandler = hotkeyHandler;
        }

        public void Hook()
        {
            if (_hook != 0) return;
            _hook = SetWindowsHookEx(WH_KEYBOARD_LL, _proc, GetModuleHandle(null), 0);
        }

        public void Unhook()
        {
            if (_hook == 0) return;
            UnhookWindowsHookEx(_hook);
            _hook = 0;
        }

        private nint HookCallback(int code, nint wParam, nint lParam)
        {
            if (code >= 0)
            {
                var data = Marshal.PtrToStructure<KBDLLHOOKSTRUCT>(lParam);
                if (data.dwExtraInfo != InjectedMarker && Dispatch((int)wParam, (Keys)data.vkCode))
                    return 1;
            }
            return CallNextHookEx(_hook, code, wParam, lParam);
        }

        private bool Dispatch(int message, Keys key)
        {
            foreach (var handler in new[] { _hotkeyHandler, _handler })
            {
                if (handler == null) continue;
                bool handled = message switch
                {
                    WM_KEYDOWN => handler.KeyDown(key),
                    WM_KEYUP => handler.KeyUp(key),
                    WM_SYSKEYDOWN => handler.SysKeyDown(key),
                    WM_SYSKEYUP => handler.SysKeyUp(key),
                    _ => false,
                };
                if (handled) return true;
            }
            return false;
        }
    }
}
