/*
 * Decides which top-level windows may be moved, then moves them into a target rectangle through
 * the Win32 placement APIs. IsProcessable filters candidates by class name, minimised state,
 * style, ownership and visibility. AdjustRectForSizeWindowToRect can widen the target so that the
 * window's visible frame, rather than its invisible border, meets the target edges.
 * SizeWindowToRect converts the rectangle to work-area coordinates with ScreenToWorkAreaCoords,
 * applies it, and announces the move through the app-to-app channel. The DPI awareness table lets
 * ScreenToWorkAreaCoords decide whether to clamp the rectangle to the monitor.
 */
using DorreTia.Communication;
using DorreTia.Monitor;
using System;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using static DorreTia.Utility.NativeMethods;
using static DorreTia.Utility.NativeStructures;
using System.Collections.Generic;
using System.Linq;

namespace DorreTia.Utility
{
    public class MoveWindowHelper
    {
        /// <summary>
        /// Attribute id passed to DwmGetWindowAttribute to get the visible frame rectangle, which
        /// excludes the invisible resize border.
        /// </summary>
        private const int DWMWA_EXTENDED_FRAME_BOUNDS = 9;

        /// <summary>
        /// The value of the predefined context defining the DPI awareness for the alias is invalid.
        /// </summary>
        public static readonly DPI_AWARENESS_CONTEXT DPI_AWARENESS_CONTEXT_INVALID = (DPI_AWARENESS_CONTEXT)IntPtr.Zero;

        /// <summary>
        /// The value of the predefined context defining the DPI awareness for the alias as being DPI_AWARENESS_UNAWARE.
        /// </summary>
        public static readonly DPI_AWARENESS_CONTEXT DPI_AWARENESS_CONTEXT_UNAWARE = (DPI_AWARENESS_CONTEXT)new IntPtr(-1);

        /// <summary>
        /// The value of the predefined context defining the DPI awareness for the alias as being DPI_AWARENESS_SYSTEM_AWARE
        /// </summary>
        public static readonly DPI_AWARENESS_CONTEXT DPI_AWARENESS_CONTEXT_SYSTEM_AWARE = (DPI_AWARENESS_CONTEXT)new IntPtr(-2);
        
        /// <summary>
        /// The value of the predefined context defining the DPI awareness for the alias as being DPI_AWARENESS_PER_MONITOR_AWARE.
        /// </summary>
        public static readonly DPI_AWARENESS_CONTEXT DPI_AWARENESS_CONTEXT_PER_MONITOR_AWARE = (DPI_AWARENESS_CONTEXT)new IntPtr(-3);
        
        /// <summary>
        /// The value of the predefined context defining the DPI awareness for the alias as being DPI_AWARENESS_PER_MONITOR_AWARE_V2
        /// </summary>
        public static readonly DPI_AWARENESS_CONTEXT DPI_AWARENESS_CONTEXT_PER_MONITOR_AWARE_V2 = (DPI_AWARENESS_CONTEXT)new IntPtr(-4);
        
        /// <summary>
        /// The value of the predefined context defining the DPI awareness for the alias as being DPI_AWARENESS_UNAWARE_GDISCALED
        /// </summary>
        public static readonly DPI_AWARENESS_CONTEXT DPI_AWARENESS_CONTEXT_UNAWARE_GDISCALED = (DPI_AWARENESS_CONTEXT)new IntPtr(-5);

        /// <summary>
        /// GetAwarenessLevel casts index i of this array to AwarenessLevel i, so the order must
        /// match that enum.
        /// </summary>
        public static DPI_AWARENESS_CONTEXT[] DpiAwarenessContexts = 
            new DPI_AWARENESS_CONTEXT[] { 
                DPI_AWARENESS_CONTEXT_UNAWARE, 
                DPI_AWARENESS_CONTEXT_SYSTEM_AWARE, 
                DPI_AWARENESS_CONTEXT_PER_MONITOR_AWARE, 
                DPI_AWARENESS_CONTEXT_PER_MONITOR_AWARE_V2, 
                DPI_AWARENESS_CONTEXT_UNAWARE_GDISCALED };
        
        /// <summary>
        /// lpmi.cbSize must be set to the structure size before the call, as ScreenToWorkAreaCoords
        /// does.
        /// </summary>
        [DefaultDllImportSearchPaths(DllImportSearchPath.System32)]
        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        public static extern bool GetMonitorInfo(IntPtr hMonitor, [In][Out] ClassMonitorControllerBase.MonitorInfoEx lpmi);

        /// <summary>
        /// Returns an HRESULT; callers treat 0 as success and otherwise ignore the frame rectangle.
        /// </summary>
        [DefaultDllImportSearchPaths(DllImportSearchPath.System32)]
        [DllImport("dwmapi.dll")]
        public static extern int DwmGetWindowAttribute(IntPtr hWnd, int dwAttribute, ref RECT pvAttribute, int cbAttribute);

        public static List<string> SplashClassName = new List<string>() { "MsoSplash",};

        /// <summary>
        /// Applies only on OS version 10.0 with a build number below 22000; there it returns true
        /// when any NoGapAppMapping entry occurs as a substring of fullPath. Every other version
        /// returns false.
        /// </summary>
        public static bool IsMicrosoftApplications(string fullPath)
        {
            if (Environment.OSVersion.Version.Major == 10 && Environment.OSVersion.Version.Minor == 0 && Environment.OSVersion.Version.Build < 22000)
            {
                foreach (var value in ClassEASetting.NoGapAppMapping)
                {
                    if (fullPath.Contains(value))
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Treats the desktop window, the shell window, and windows whose class name exactly
        /// matches one of the listed names as system windows.
        /// </summary>
        internal static bool IsSystemWindow(IntPtr window, StringBuilder className)
        {
            string[] windowTypes = new string[] { "SysListView32", "WorkerW", "Shell_TrayWnd", "Shell_SecondaryTrayWnd", "Progman" };

            if (window == GetDesktopWindow())
            {
                return true;
            }
            else if (window == GetShellWindow())
            {
                return true;
            }
            else
            {
                foreach (string windowType in windowTypes)
                {
                    if (windowType.Equals(className.ToString()))
                    {
                        return true;
                    }
                }

                return false;
            }

        }

        /// <summary>
        /// True only when GetWindowPlacement succeeds and reports the maximised show state.
        /// </summary>
        public static bool IsWindowMaximized(IntPtr window)
        {
            WINDOWPLACEMENT placement = new WINDOWPLACEMENT();
            if (GetWindowPlacement(window, ref placement) && placement.ShowCmd == Convert.ToInt32(ShowWindowCmd.SW_SHOWMAXIMIZED))
            {
                return true;
            }
            else
                return false;
        }

        /// <summary>
        /// Returns false if either SetWindowPlacement call fails; the notification is sent only
        /// after both calls succeed.
        /// </summary>
        public static bool SizeWindowToRect(IntPtr window, RECT rect)
        {
            WINDOWPLACEMENT placement = new WINDOWPLACEMENT();
            placement.Length = Marshal.SizeOf(placement);
            bool success;
            
            // Polls at most 5 times, 100 ms apart, while ShowCmd reads minimised, refreshing
            // placement on each round.
            for (int i = 0; i < 5 && placement.ShowCmd == Convert.ToInt32(ShowWindowCmd.SW_SHOWMINIMIZED); i++)
            {
                Thread.Sleep(100);
                GetWindowPlacement(window, ref placement);
            }

            bool visible = IsWindowVisible(window);
            // A hidden window is given SW_HIDE so that applying the placement does not make it
            // appear.
            if (!visible)
            {
                placement.ShowCmd = Convert.ToInt32(ShowWindowCmd.SW_HIDE);
            }
            else
            {
                if (placement.ShowCmd != Convert.ToInt32(ShowWindowCmd.SW_SHOWMINIMIZED) && placement.ShowCmd != Convert.ToInt32(ShowWindowCmd.SW_MINIMIZE))
                {
                    placement.ShowCmd = Convert.ToInt32(ShowWindowCmd.SW_RESTORE);
                }
                if (placement.ShowCmd == Convert.ToInt32(ShowWindowCmd.SW_SHOWMAXIMIZED))
                {
                    placement.ShowCmd = Convert.ToInt32(ShowWindowCmd.SW_RESTORE);
                    placement.Flags &= ~Convert.ToInt32(WindowPlacementFlags.WPF_RESTORETOMAXIMIZED);
                }
            }

            // rcNormalPosition in WINDOWPLACEMENT is in workspace coordinates, so the screen
            // rectangle is shifted by the work-area offset first.
            ScreenToWorkAreaCoords(window, ref rect);
            placement.NormalPosition = rect;
            // With this flag the placement request is posted instead of waited on when the window
            // belongs to another thread.
            placement.Flags |= Convert.ToInt32(WindowPlacementFlags.WPF_ASYNCWINDOWPLACEMENT);

            success = SetWindowPlacement(window, ref placement);
            if (!success)
            {
                return false;
            }

            // The same placement is applied twice, 50 ms apart.
            Thread.Sleep(50);

            success = SetWindowPlacement(window, ref placement);
            if (!success)
            {
                return false;
            }
            else
            {
                // Tells the other application which window was resized; the Job code and key names
                // form the message contract with the receiver.
                CommunityDataStruct resizedtaskval = new CommunityDataStruct();
                resizedtaskval.AddVal("Job", (byte)124);
                resizedtaskval.AddVal("windowHandle", window);

                ClassApp2AppCommunication.GetInstance().Send(resizedtaskval);
            }

            return true;
        }
        /// <summary>
        /// Shifts a screen rectangle by the offset between the work-area origin and the monitor
        /// origin. Example: the work area starts at left 40 and the monitor at 0, so deltaX is 40
        /// and a rect Left of 100 becomes 60. The first pass picks the monitor from the screen
        /// rect. The second pass picks it again from the shifted rect and applies that monitor's
        /// offset to the original rect, so a rect near a monitor border uses the monitor it will
        /// land on.
        /// </summary>
        public static void ScreenToWorkAreaCoords(IntPtr window, ref RECT rect)
        {
            var monitorInfo = new ClassMonitorControllerBase.MonitorInfoEx();
            monitorInfo.cbSize = Marshal.SizeOf(monitorInfo);
            IntPtr monitor = MonitorFromRect(ref rect, 0x00000001);
            bool getMonitorInfoResult = GetMonitorInfo(monitor, monitorInfo);
            int deltaX = monitorInfo.rcWork.left - monitorInfo.rcMonitor.left;
            int deltaY = monitorInfo.rcWork.top - monitorInfo.rcMonitor.top;

            RECT screenRect = rect;
            screenRect.Left -= deltaX;
            screenRect.Right -= deltaX;
            screenRect.Top -= deltaY;
            screenRect.Bottom -= deltaY;

            monitor = MonitorFromRect(ref screenRect, 0x00000001);
            getMonitorInfoResult = GetMonitorInfo(monitor, monitorInfo);
            deltaX = monitorInfo.rcWork.left - monitorInfo.rcMonitor.left;
            deltaY = monitorInfo.rcWork.top - monitorInfo.rcMonitor.top;
            rect.Left -= deltaX;
            rect.Right -= deltaX;
            rect.Top -= deltaY;
            rect.Bottom -= deltaY;
            AwarenessLevel awarenessLevel = GetAwarenessLevel(GetWindowDpiAwarenessContext(window));
            // True for awareness levels ordered below PER_MONITOR_AWARE. Only those windows are
            // clamped to the monitor bounds, with right and bottom pulled in by the same offset.
            bool isAware = awarenessLevel < AwarenessLevel.PER_MONITOR_AWARE;
            if(isAware)
            {
                rect.Left = Math.Max(monitorInfo.rcMonitor.left, rect.Left);
                rect.Right = Math.Min(monitorInfo.rcMonitor.right - deltaX, rect.Right);
                rect.Top = Math.Max(monitorInfo.rcMonitor.top, rect.Top);
                rect.Bottom = Math.Min(monitorInfo.rcMonitor.bottom - deltaY, rect.Bottom);
            }
        }
        /// <summary>
        /// Compares the window's context with each predefined context through
        /// AreDpiAwarenessContextsEqual, because the handle a window reports need not equal the
        /// constant pseudo-handles. A match at index 3, for example, returns (AwarenessLevel)3; no
        /// match gives UNAWARE.
        /// </summary>
        internal static AwarenessLevel GetAwarenessLevel(DPI_AWARENESS_CONTEXT system_returned_value)
        {
            for (int AwarenessLevelIndex = 0; AwarenessLevelIndex < DpiAwarenessContexts.Length; AwarenessLevelIndex++)
                if (AreDpiAwarenessContextsEqual(MoveWindowHelper.DpiAwarenessContexts[AwarenessLevelIndex], system_returned_value))
                    return (AwarenessLevel)AwarenessLevelIndex;

            return AwarenessLevel.UNAWARE;
        }
        /// <summary>
        /// When the no-gap setting is on, grows the target by the invisible border. GetWindowRect
        /// gives bounds that include the border, and the DWM attribute gives the visible frame.
        /// Example: bounds.Left 93 and frame Left 100 give LeftDiff 7, so Left moves 7 to the left;
        /// bounds.Right 1827 and frame Right 1820 give -7, so Right moves 7 to the right. Top is
        /// not adjusted.
        /// </summary>
        public static RECT AdjustRectForSizeWindowToRect(IntPtr TempWnd, RECT rect, IntPtr hwnd)
        {
            RECT bounds = new RECT();
            RECT newrect = rect;
            RECT ExtFrame = new RECT();
            if (DDMUserSettings.isEAWithoutGap())
            {
                GetWindowRect(TempWnd, out bounds);
                int res = DwmGetWindowAttribute(TempWnd, DWMWA_EXTENDED_FRAME_BOUNDS, ref ExtFrame, Marshal.SizeOf(typeof(RECT)));
                if (res == 0)
                {
                    double LeftDiff = ExtFrame.Left - bounds.Left;
                    double RightDiff = ExtFrame.Right - bounds.Right;
                    double BottomDiff = ExtFrame.Bottom - bounds.Bottom;

                    newrect.Left -= (int)LeftDiff;
                    newrect.Right -= (int)RightDiff;
                    newrect.Bottom -= (int)BottomDiff;
                }

                // A window without a sizing border keeps its current size: the result is anchored
                // at newrect's Left and Top, using the width and height from GetWindowRect.
                if ((GetWindowLong(TempWnd, WindowLongFlags.GWL_STYLE) & (int)WindowStyles.WS_SIZEBOX) == 0)
                {
                    newrect.Right = newrect.Left + (bounds.Right - bounds.Left);
                    newrect.Bottom = newrect.Top + (bounds.Bottom - bounds.Top);
                }

            }
            // A non-zero hwnd means rect is in that window's client coordinates; mapping its two
            // corner points to the desktop converts it to screen coordinates.
            if (hwnd != System.IntPtr.Zero)
            {
                MapWindowPoints(hwnd, System.IntPtr.Zero, ref newrect, 2);
            }
            return newrect;
        }
        /// <summary>
        /// Same adjustment as the overload above but without the coordinate mapping, so rect must
        /// already be in screen coordinates.
        /// </summary>
        public static RECT AdjustRectForSizeWindowToRect(IntPtr TempWnd, RECT rect)
        {
            RECT newrect = rect;
            if (DDMUserSettings.isEAWithoutGap())
            {
                RECT bounds = new RECT();
                RECT ExtFrame = new RECT();
                GetWindowRect(TempWnd, out bounds);
                int  res = DwmGetWindowAttribute(TempWnd, DWMWA_EXTENDED_FRAME_BOUNDS, ref ExtFrame, Marshal.SizeOf(typeof(RECT)));
                if (res == 0)
                {
                    double LeftDiff = ExtFrame.Left - bounds.Left;
                    double RightDiff = ExtFrame.Right - bounds.Right;
                    double BottomDiff = ExtFrame.Bottom - bounds.Bottom;

                    newrect.Left -= (int)LeftDiff;
                    newrect.Right -= (int)RightDiff;
                    newrect.Bottom -= (int)BottomDiff;
                }
                if ((GetWindowLong(TempWnd, WindowLongFlags.GWL_STYLE) & (int)WindowStyles.WS_SIZEBOX) == 0)
                {

                    newrect.Right = newrect.Left + (bounds.Right - bounds.Left);
                    newrect.Bottom = newrect.Top + (bounds.Bottom - bounds.Top);
                }
            }
            return newrect;
        }
        /// <summary>
        /// Counts as a visible owner only when the owner exists, is visible, and has non-zero width
        /// and height. If the owner's rectangle cannot be read, it is still counted as visible.
        /// </summary>
        public static bool HasVisibleOwner(IntPtr window)
        {
            IntPtr temp = GetWindow(window, GetWindowCmd.GW_OWNER);
            if (temp == IntPtr.Zero)
            {
                return false;
            }
            else if (!IsWindowVisible(temp))
            {
                return false;
            }
            else
            {
                RECT ownerBounds;

                if (!GetWindowRect(temp, out ownerBounds))
                {
                    return true;
                }
                else
                    return ownerBounds.Top != ownerBounds.Bottom && ownerBounds.Left != ownerBounds.Right;
            }
        }

        /// <summary>
        /// Requires a root-level window that is visible, lacks the tool-window extended style, and
        /// is not a system window according to IsSystemWindow.
        /// </summary>
        public static bool IsStandardWindow(IntPtr window)
        {
            IntPtr window_root = GetAncestor(window, GetAncestorFlags.GA_ROOT);
            bool isRoot = window_root == window;
            if (!isRoot)
            {
                return false;
            }
            int windowStyle = GetWindowLong(window, WindowLongFlags.GWL_STYLE);
            long windowStyleEX = GetWindowLong(window, WindowLongFlags.GWL_EXSTYLE);
            bool isHiddenWindow = (windowStyleEX & Convert.ToInt64(WindowStylesEx.WS_EX_TOOLWINDOW)).Equals(Convert.ToInt64(WindowStylesEx.WS_EX_TOOLWINDOW));
            bool isVisibleWindow = IsWindowVisible(window);
            if (isHiddenWindow || !isVisibleWindow)
            {
                return false;
            }
            else
            {
                int capacity = 256;
                StringBuilder className = new StringBuilder(256);
                GetClassName(window, className, capacity);
                if (IsSystemWindow(window, className))
                {
                    return false;
                }
                else
                    return true;
            }
        }

        /// <summary>
        /// Rejects, in this order: splash screens, minimised windows, non-standard windows, popups
        /// without a full sizing frame and both caption buttons, and windows with a visible owner.
        /// Any window left after these checks is processable.
        /// </summary>
        public static bool IsProcessable(IntPtr window)
        {
            bool isSplashScreen = IsSplashScreen(window);
            if (isSplashScreen)
            {
                return false;
            }
            else
            {
                bool isPlacement = IsIconic(window);
                if (isPlacement)
                {
                    //If return value is nonzero, the window is minimized.
                    //If return value is zero, the window is not minimized.
                    return false;
                }
                else
                {
                    bool isStandardWindow = IsStandardWindow(window);
                    if (!isStandardWindow)
                    {
                        return false;
                    }
                    else
                    {
                        bool isDashboard = (IsPopupWindow(window) && !HasThickFrameAndMinimizeMaximizeButtons(window));
                        if (isDashboard)
                        {
                            return false;
                        }
                        else
                        {
                            bool hasVisibleOwner = HasVisibleOwner(window);
                            if (hasVisibleOwner)
                            {
                                return false;
                            }
                            else
                                return true;

                        }
                    }
                }
            }
        }

        /// <summary>
        /// A failed class-name lookup counts as not a splash screen.
        /// </summary>
        public static bool IsSplashScreen(IntPtr window)
        {
            int capacity = 256;
            StringBuilder className = new StringBuilder(256);
            if (GetClassName(window, className, capacity) == 0)
            {
                //If the function fails, the return value is zero.
                return false;
            }
            return SplashClassName.Contains(className.ToString());
        }

        public static bool IsPopupWindow(IntPtr window)
        {
            int windowStyle = GetWindowLong(window, WindowLongFlags.GWL_STYLE);
            bool isPopup = (windowStyle & Convert.ToInt64(WindowStyles.WS_POPUP)).Equals(Convert.ToInt64(WindowStyles.WS_POPUP));
            return isPopup;
        }

        /// <summary>
        /// All three style bits must be set; a popup missing any of them is rejected by
        /// IsProcessable.
        /// </summary>
        public static bool HasThickFrameAndMinimizeMaximizeButtons(IntPtr window)
        {
            int windowStyle = GetWindowLong(window, WindowLongFlags.GWL_STYLE);
            bool hasThickFrame = (windowStyle & Convert.ToInt64(WindowStyles.WS_SIZEBOX)).Equals(Convert.ToInt64(WindowStyles.WS_SIZEBOX));
            bool hasMinimizeButton = (windowStyle & Convert.ToInt64(WindowStyles.WS_MINIMIZEBOX)).Equals(Convert.ToInt64(WindowStyles.WS_MINIMIZEBOX));
            bool hasMaximizeButton = (windowStyle & Convert.ToInt64(WindowStyles.WS_MAXIMIZEBOX)).Equals(Convert.ToInt64(WindowStyles.WS_MAXIMIZEBOX));
            return (hasThickFrame && hasMinimizeButton && hasMaximizeButton);
        }

        /// <summary>
        /// Compares the current cursor handle with system cursors loaded by id with a null
        /// instance. Those loads return shared handles, so a plain handle comparison works. Returns
        /// true when the cursor is any of the five sizing or moving shapes. cbSize must be set
        /// before GetCursorInfo is called.
        /// </summary>
        public static bool checkCursorType()
        {
            CURSORINFO pci;
            pci = new CURSORINFO();
            pci.cbSize = Marshal.SizeOf(typeof(CURSORINFO));
            GetCursorInfo(ref pci);
            if (LoadCursor(System.IntPtr.Zero, 32645) == pci.hCursor)
            {
                return true; //IDC_SIZENS = "size N S"
            }
            else if (LoadCursor(System.IntPtr.Zero, 32644) == pci.hCursor)
            {
                return true; //IDC_SIZEWE = "size W E"
            }
            else if (LoadCursor(System.IntPtr.Zero, 32643) == pci.hCursor)
            {
                return true; //IDC_SIZENESW = "size NE SW"
            }
            else if (LoadCursor(System.IntPtr.Zero, 32642) == pci.hCursor)
            {
                return true; //IDC_SIZENWSE = "size NW SE"
            }
            else if (LoadCursor(System.IntPtr.Zero, 32646) == pci.hCursor)
            {
                return true; //IDC_SIZEALL = "size all"
            }
            return false;
        }
    }
}
