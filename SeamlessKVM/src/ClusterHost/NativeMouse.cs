using ShareMouseUtility.KVM;
using System.Diagnostics;
using System.Runtime.InteropServices;
using App.Kvm;

namespace ClusterHost
{
    /// <summary>
    /// Thin static wrappers over user32 input calls; moves are checked against the screen working
    /// areas, and each move reports the new position to CursorTracker.
    /// </summary>
    class NativeMouse
    {
        const int MOUSEEVENTF_MOVE = 0x0001;
        const int MOUSEEVENTF_LEFTDOWN = 0x0002;
        const int MOUSEEVENTF_LEFTUP = 0x0004;
        const int MOUSEEVENTF_RIGHTDOWN = 0x0008;
        const int MOUSEEVENTF_RIGHTUP = 0x0010;
        const int MOUSEEVENTF_MIDDLEDOWN = 0x0020;
        const int MOUSEEVENTF_MIDDLEUP = 0x0040;
        const int MOUSEEVENTF_WHEEL = 0x0800;

        [DllImport("user32.dll", EntryPoint = "mouse_event", CharSet = CharSet.Auto, CallingConvention = CallingConvention.StdCall)]
        [DefaultDllImportSearchPaths(DllImportSearchPath.System32)]
        static extern void mouse_event(int dwFlags, int dx, int dy, int dwData, uint dwExtraInfo);

        [DllImport("user32.dll", SetLastError = true)]
        [DefaultDllImportSearchPaths(DllImportSearchPath.System32)]
        static extern bool BlockInput(bool fBlockIt);

        [DllImport("user32.dll", SetLastError = true)]
        [DefaultDllImportSearchPaths(DllImportSearchPath.System32)]
        [return: MarshalAs(System.Runtime.InteropServices.UnmanagedType.Bool)]
        static extern bool SetCursorPos(int x, int y);
        [DllImport("user32.dll")]
        [DefaultDllImportSearchPaths(DllImportSearchPath.System32)]
        [return: MarshalAs(System.Runtime.InteropServices.UnmanagedType.Bool)]
        static extern bool GetCursorPos(out NativePoint lpPoint);

        [DllImport("user32.dll")]
        [DefaultDllImportSearchPaths(DllImportSearchPath.System32)]
        [return: MarshalAs(System.Runtime.InteropServices.UnmanagedType.Bool)]
        static extern bool ShowSystemCursor(bool show);

        [DllImport("kernel32.dll", SetLastError = false)]
        [DefaultDllImportSearchPaths(DllImportSearchPath.System32)]
        static extern uint GetLastError();

        [DllImport("user32.dll", SetLastError = false)]
        [DefaultDllImportSearchPaths(DllImportSearchPath.System32)]
        [return: MarshalAs(System.Runtime.InteropServices.UnmanagedType.I4)]
        static extern int ShowCursor(bool show);

        [DllImport("shcore.dll")]
        [DefaultDllImportSearchPaths(DllImportSearchPath.System32)]
        [return: MarshalAs(System.Runtime.InteropServices.UnmanagedType.I4)]
        static extern int GetProcessDpiAwareness(IntPtr hprocess, out DpiAwareness awareness);

        [DllImport("shcore.dll")]
        [DefaultDllImportSearchPaths(DllImportSearchPath.System32)]
        [return: MarshalAs(System.Runtime.InteropServices.UnmanagedType.I4)]
        static extern int SetProcessDpiAwareness(DpiAwareness awareness);

        public enum DpiAwareness
        {
            Process_DPI_Unaware = 0,
            Process_System_DPI_Aware = 1,
            Process_Per_Monitor_DPI_Aware = 2
        }

        /// <summary>
        /// Gets Position of Mouse
        /// </summary>
        public static NativePoint GetCursorPosition()
        {
            NativePoint p;
            GetCursorPos(out p);
            return p;
        }

        /// <summary>
        /// Move to a relative mouse position 
        /// </summary>
        /// <param name="relativeX">relative x position</param>
        /// <param name="relativeY">relative y position</param>
        public static void MoveBy(int relativeX, int relativeY)
        {
            // Despite its name this is the current cursor position in screen pixels.
            var cellSize = System.Windows.Forms.Cursor.Position;

            // Target is checked before moving; for example, at (100,200) with a delta of (5,-3)
            // the check is done on (105,197).
            int x = cellSize.X + relativeX;
            int y = cellSize.Y + relativeY;

            // Make sure we don't move the mouse when the new position is out of all screens.
            var isInScreens = IsInScreens(x, y);
            if (!isInScreens)
            {
                SKvmLogger.Error($"MoveBy: new position ({x}, {y}) is outside of all screens.");
                return;
            }

            // move mouse
            SetCursorPos(x, y);

            // update the cursor boundry
            CursorTracker.Update(x, y);
        }

        public static void MoveTo(int absoluteX, int absoluteY)
        {
            var isInScreens = IsInScreens(absoluteX, absoluteY);
            if (!isInScreens)
            {
                SKvmLogger.Error($"MoveTo: ({absoluteX}, {absoluteY}) is outside of all screens.");
                return;
            }

            // Only used for logging; the awareness result does not change how the call below
            // behaves.
            var result = GetProcessDpiAwareness(Process.GetCurrentProcess().Handle, out var awareness);
            SKvmLogger.Debug($"GetProcessDpiAwareness={awareness}, result=0x{result:X}");

            var success = false;
            int retryTimes = 3;
            // Up to three attempts; CursorTracker is updated even if all of them fail.
            while (!success && retryTimes > 0)
            {
                success = SetCursorPos(absoluteX, absoluteY);
                if (!success)
                {
                    var errorCode = Marshal.GetLastWin32Error();
                    var error = GetLastError();
                    SKvmLogger.Error($"SetCursorPos({absoluteX}, {absoluteY}) failed. Error={error} ErrorCode={errorCode}");
                }
                retryTimes--;
            }

            // update the cursor boundry
            CursorTracker.Update(absoluteX, absoluteY);
        }

        static bool IsInScreens(int x, int y)
        {
            var listScreen = System.Windows.Forms.Screen.AllScreens;
            // Screen.AllScreens is used as given; an empty array falls through to the "outside"
            // result.
            if (listScreen == null)
            {
                SKvmLogger.Error($"No screens detected.");
                return false;
            }
            foreach (var screen in listScreen)
            {
                // Bounds are inclusive at Right and Bottom, which lie one pixel past the area, and
                // the taskbar region is excluded because WorkingArea is used.
                if (x >= screen.WorkingArea.Left && x <= screen.WorkingArea.Right
                    && y >= screen.WorkingArea.Top && y <= screen.WorkingArea.Bottom)
                {
                    return true;
                }
            }
            SKvmLogger.Error($"({x}, {y}) is outside of all screens.");
            return false;
        }

        /// <summary>
        /// The coordinates go to a call without MOUSEEVENTF_MOVE, so they do not move the cursor;
        /// the press happens where the cursor already is.
        /// </summary>
        public static void LeftDown(int absoluteX, int absoluteY)
        {
            mouse_event(MOUSEEVENTF_LEFTDOWN, absoluteX, absoluteY, 0, 0);
        }

        public static void LeftUp()
        {
            mouse_event(MOUSEEVENTF_LEFTUP, 0, 0, 0, 0);
        }

        public static void RightDown(int absoluteX, int absoluteY)
        {
            mouse_event(MOUSEEVENTF_RIGHTDOWN, absoluteX, absoluteY, 0, 0);
        }

        public static void RightUp()
        {
            mouse_event(MOUSEEVENTF_RIGHTUP, 0, 0, 0, 0);
        }

        public static void MiddleDown(int absoluteX, int absoluteY)
        {
            mouse_event(MOUSEEVENTF_MIDDLEDOWN, absoluteX, absoluteY, 0, 0);
        }

        public static void MiddleUp()
        {
            mouse_event(MOUSEEVENTF_MIDDLEUP, 0, 0, 0, 0);
        }

        public static void MoveWheel(int relativeDelta)
        {
            // A zero delta is skipped, since it would scroll nothing.
            if (relativeDelta == 0)
            {
                SKvmLogger.Error($"MoveWheel: delta is zero, no wheel movement to perform.");
                return;
            }
            // The delta goes in dwData; a positive value scrolls away from the user.
            mouse_event(MOUSEEVENTF_WHEEL, 0, 0, relativeDelta, 0);
        }

        public static void DisableUserInput()
        {
            // BlockInput succeeds only from an elevated process; its result is ignored.
            BlockInput(true);
        }

        public static void EnableUserInput()
        {
            BlockInput(false);
        }

        public static void ShowMouseCursor()
        {
            SKvmLogger.Verbose("Show cursor");
            // ShowCursor works on a display counter, and the cursor shows only while the counter
            // is zero or above, so calls repeat until it is.
            while (ShowCursor(true) < 0) { }
            var showResult = ShowSystemCursor(true);
            if (!showResult)
            {
                SKvmLogger.Error("ShowSystemCursor failed");
            }
        }

        public static void HideMouseCursor()
        {
            SKvmLogger.Verbose("Hide cursor");
            ShowSystemCursor(false);
            // Keeps lowering the counter until it is negative, whatever its starting depth.
            while (ShowCursor(false) >= 0) { }
            CursorTracker.Update();
        }
    }

}
