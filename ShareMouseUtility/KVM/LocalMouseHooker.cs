using System.Runtime.InteropServices;
using System.Windows.Forms;
using static ShareMouseUtility.KVM.NativeInput;

namespace ShareMouseUtility.KVM
{
    /// <summary>
    /// Low-level mouse hook that hands moves, buttons and wheel turns to one handler; what the handler
    /// takes is swallowed. Input this program injected is passed on untouched.
    /// </summary>
    public class LocalMouseHooker
    {
        private readonly IMouseHookHandler _handler;
        private readonly HookProc _proc;
        private nint _hook;

        public LocalMouseHooker(IMouseHookHandler handler)
        {
            _handler = handler;
            _proc = HookCallback;
        }

        public void Hook()
        {
            if (_hook != 0) return;
            _hook = SetWindowsHookEx(WH_MOUSE_LL, _proc, GetModuleHandle(null), 0);
        }

        public void Unhook()
        {
            if (_hook == 0) return;
            UnhookWindowsHookEx(_hook);
            _hook = 0;
        }

        private nint HookCallback(int code, nint wParam, nint lParam)
        {
            if (code >= 0 && _handler != null)
            {
                var data = Marshal.PtrToStructure<MSLLHOOKSTRUCT>(lParam);
                if (data.dwExtraInfo != InjectedMarker && Dispatch((int)wParam, data))
                    return 1;
            }
            return CallNextHookEx(_hook, code, wParam, lParam);
        }

        private bool Dispatch(int message, MSLLHOOKSTRUCT data)
        {
            short wheel = (short)(data.mouseData >> 16);
            MouseButtons xButton = wheel == 1 ? MouseButtons.XButton1 : MouseButtons.XButton2;
            return message switch
            {
                WM_MOUSEMOVE => _handler.MouseMove(data.x, data.y),
                WM_LBUTTONDOWN => _handler.MouseButton(MouseButtons.Left, true),
                WM_LBUTTONUP => _handler.MouseButton(MouseButtons.Left, false),
                WM_RBUTTONDOWN => _handler.MouseButton(MouseButtons.Right, true),
                WM_RBUTTONUP => _handler.MouseButton(MouseButtons.Right, false),
                WM_MBUTTONDOWN => _handler.MouseButton(MouseButtons.Middle, true),
                WM_MBUTTONUP => _handler.MouseButton(MouseButtons.Middle, false),
                WM_XBUTTONDOWN => _handler.MouseButton(xButton, true),
                WM_XBUTTONUP => _handler.MouseButton(xButton, false),
                WM_MOUSEWHEEL => _handler.MouseWheel(wheel, false),
                WM_MOUSEHWHEEL => _handler.MouseWheel(wheel, true),
                _ => false,
            };
        }
    }
}
