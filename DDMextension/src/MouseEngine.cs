using System.Diagnostics;
using System.Runtime.InteropServices;

namespace DDMExtension
{
    /// <summary>
    /// A low-level mouse hook (WH_MOUSE_LL) that hands each mouse message to the callbacks
    /// registered for its kind.
    /// </summary>
    public class MouseEngine : IDisposable
    {
        public enum CallbackType
        {
            WM_MOUSEMOVE = 0x0200,
            WM_LBUTTONDOWN = 0x0201,
            WM_LBUTTONUP = 0x0202,
            WM_RBUTTONDOWN = 0x0204,
            WM_RBUTTONUP = 0x0205,
            WM_MOUSEWHEEL = 0x020A,
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct POINT
        {
            public int x;
            public int y;
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct MSLLHOOKSTRUCT
        {
            public POINT pt;
            public uint mouseData;
            public uint flags;
            public uint time;
            public IntPtr dwExtraInfo;
        }

        private delegate IntPtr LowLevelMouseProc(int nCode, IntPtr wParam, IntPtr lParam);

        [DllImport("user32.dll", SetLastError = true)]
        private static extern IntPtr SetWindowsHookEx(int idHook, LowLevelMouseProc lpfn, IntPtr hMod, uint dwThreadId);

        [DllImport("user32.dll", SetLastError = true)]
        private static extern bool UnhookWindowsHookEx(IntPtr hhk);

        [DllImport("user32.dll")]
        private static extern IntPtr CallNextHookEx(IntPtr hhk, int nCode, IntPtr wParam, IntPtr lParam);

        [DllImport("kernel32.dll", CharSet = CharSet.Unicode)]
        private static extern IntPtr GetModuleHandle(string lpModuleName);

        [DllImport("user32.dll")]
        private static extern bool GetCursorPos(out POINT lpPoint);

        private const int WH_MOUSE_LL = 14;
        private readonly Dictionary<CallbackType, List<Action<MSLLHOOKSTRUCT>>> _callbacks = new();
        private readonly object _lock = new object();
        private readonly LowLevelMouseProc _proc;
        private IntPtr _hook = IntPtr.Zero;

        public MouseEngine()
        {
            _proc = HookCallback;
        }

        public static System.Windows.Point GetMousePosition()
        {
            GetCursorPos(out POINT p);
            return new System.Windows.Point(p.x, p.y);
        }

        public Task RegisterCallback(CallbackType type, Action<MSLLHOOKSTRUCT> callback)
        {
            lock (_lock)
            {
                if (!_callbacks.TryGetValue(type, out var list))
                    _callbacks[type] = list = new List<Action<MSLLHOOKSTRUCT>>();
                if (!list.Contains(callback))
                    list.Add(callback);
                if (_hook == IntPtr.Zero)
                {
                    using var module = Process.GetCurrentProcess().MainModule;
                    _hook = SetWindowsHookEx(WH_MOUSE_LL, _proc, GetModuleHandle(module.ModuleName), 0);
                }
            }
            return Task.CompletedTask;
        }

        public Task UnregisterCallback(CallbackType type, Action<MSLLHOOKSTRUCT> callback)
        {
            lock (_lock)
            {
                if (_callbacks.TryGetValue(type, out var list))
                    list.Remove(callback);
                if (_callbacks.Values.All(l => l.Count == 0))
                    Unhook();
            }
            return Task.CompletedTask;
        }

        public Task UnHookAsync()
        {
            lock (_lock)
            {
                _callbacks.Clear();
                Unhook();
            }
            return Task.CompletedTask;
        }

        private IntPtr HookCallback(int nCode, IntPtr wParam, IntPtr lParam)
        {
            if (nCode >= 0)
            {
                var data = Marshal.PtrToStructure<MSLLHOOKSTRUCT>(lParam);
                List<Action<MSLLHOOKSTRUCT>> targets = null;
                lock (_lock)
                {
                    if (_callbacks.TryGetValue((CallbackType)(int)wParam, out var list))
                        targets = list.ToList();
                }
                targets?.ForEach(cb => cb(data));
            }
            return CallNextHookEx(_hook, nCode, wParam, lParam);
        }

        private void Unhook()
        {
            if (_hook != IntPtr.Zero)
            {
                UnhookWindowsHookEx(_hook);
                _hook = IntPtr.Zero;
            }
        }

        public void Dispose()
        {
            lock (_lock)
                Unhook();
        }
    }
}
