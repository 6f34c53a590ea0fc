/*
 * Looks up one monitor's rectangles and DPI from the native monitor list that
 * ClassMonitorControllerBase holds, and finds which monitor the mouse cursor is on. Each instance
 * lookup reads the controller's MonitorInfos entry at the given position and takes its Index as
 * text. It then scans MonitorHandle_info for a device name that contains that number as a whole
 * number, using ContainsWholeNumber. Most lookups return a six-element array laid out as width,
 * height, left, top, right, bottom, which stays all zeros when nothing matches. Static helpers
 * report monitors that share an Index or iMST value, and they read the same controller singleton.
 */
using DorreTia.Monitor;
using System;
using System.Collections.Generic;
using System.Linq;
using static DorreTia.Utility.NativeStructures;

namespace DorreTia.Utility
{
    /// <summary>
    /// Turns a monitor index from ClassMonitorControllerBase into rectangles from the native
    /// monitor list, matched by the monitor's Index as a whole number in the device name.
    /// </summary>
    public class CalMonitorLocation
    {
        /// <summary>
        /// Returned by the instance lookups when MonitorInfos is null or the index check fails, so
        /// those callers share this one array rather than getting a fresh one; nothing in this
        /// class writes to it.
        /// </summary>
        public int[] MonitorLocation = new int[6];
        /// <summary>
        /// These six static fields are written only by SpecMonitorInfo and are shared by every
        /// instance, so they always hold the last monitor that SpecMonitorInfo matched.
        /// </summary>
        public static int mBounds_X = 0;
        public static int mBounds_Y = 0;
        public static int mBounds_X2 = 0;
        public static int mBounds_Y2 = 0;

        public static int mWorkingArea_W = 0;
        public static int mWorkingArea_H = 0;

        private ClassMonitorControllerBase ClassMonitorControllerBaseInstance;
        /// <summary>
        /// Uses the controller's CurrentMonitorIdx rather than a parameter. The loop has no break,
        /// so if several device names match, the last one wins; if none match, the array stays all
        /// zeros.
        /// </summary>
        public int[] CurrentMonitorInfo()
        {
            int[] MonitorLocation = new int[6];
            ClassMonitorControllerBaseInstance = ClassMonitorControllerBase.GetInstance();
            if (ClassMonitorControllerBaseInstance.MonitorInfos != null)
            {
                int monitorInfoIndex = ClassMonitorControllerBaseInstance.CurrentMonitorIdx;
                try
                {
                    foreach (ClassMonitorControllerBase.MonitorInfoEx mHI in ClassMonitorControllerBaseInstance.MonitorHandle_info)
                    {
                        string DeviceName = new string(mHI.szDevice).Trim('\0');
                        // The Index must stand as a whole number in the device name, so Index 1
                        // does not match "DISPLAY12".
                        if (ContainsWholeNumber(DeviceName, ClassMonitorControllerBaseInstance.MonitorInfos[monitorInfoIndex].Index.ToString()))
                        {
                            // Width and height come from rcWork, the work area, not the full
                            // monitor rectangle that GetScreenArea uses.
                            int iWorkingArea_W = Math.Abs(mHI.rcWork.right - mHI.rcWork.left);
                            int iWorkingArea_H = Math.Abs(mHI.rcWork.bottom - mHI.rcWork.top);
                            MonitorLocation[0] = iWorkingArea_W;
                            MonitorLocation[1] = iWorkingArea_H;
                            MonitorLocation[2] = mHI.rcWork.left;
                            MonitorLocation[3] = mHI.rcWork.top;
                            MonitorLocation[4] = mHI.rcWork.right;
                            MonitorLocation[5] = mHI.rcWork.bottom;
                        }
                    }
                } catch (Exception ex)
                {
                    // Any exception from the lookup or the scan is logged here, and the method
                    // still returns the array as filled so far.
                    Logger.LogLine(LogLevel.Official, "[EasyArrange] CurrentMonitorInfo, get monitor location & bounds error: " + ex.Message);
                }
            }
            return MonitorLocation;
        }

        /// <summary>
        /// Tries each place the digits occur and accepts the first one with no digit on either
        /// side. For "\\.\DISPLAY12" and "1", the only hit is followed by '2', so the search moves
        /// on from i + 1, finds nothing, and returns false; for "2" in "\\.\DISPLAY2" it returns
        /// true.
        /// </summary>
        internal static bool ContainsWholeNumber(string text, string number)
        {
            for (int i = text.IndexOf(number); i >= 0; i = text.IndexOf(number, i + 1))
            {
                int end = i + number.Length;
                bool digitBefore = i > 0 && char.IsDigit(text[i - 1]);
                bool digitAfter = end < text.Length && char.IsDigit(text[end]);
                if (!digitBefore && !digitAfter)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Works like GetSpecificMonitorInfo, but also stores the matched work area in the shared
        /// static fields. With no break, the last matching device overwrites the earlier ones.
        /// </summary>
        public int[] SpecMonitorInfo(int monitorIdx)
        {
            string msg;
            int monitorInfoIndex = 0;
            int[] MonitorLocation = new int[6];

            ClassMonitorControllerBaseInstance = ClassMonitorControllerBase.GetInstance();
            // Only the upper bound is compared here. A position that still falls outside the array
            // throws inside the try below and is logged.
            if (ClassMonitorControllerBaseInstance.MonitorInfos == null || ClassMonitorControllerBaseInstance.MonitorInfos.Length < monitorIdx)
                return this.MonitorLocation;

            monitorInfoIndex = monitorIdx;

            try
            {
                foreach (ClassMonitorControllerBase.MonitorInfoEx mHI in ClassMonitorControllerBaseInstance.MonitorHandle_info)
                {
                    string DeviceName = new string(mHI.szDevice).Trim('\0');
                    if (ContainsWholeNumber(DeviceName, ClassMonitorControllerBaseInstance.MonitorInfos[monitorInfoIndex].Index.ToString()))
                    {
                        // The difference is taken before the absolute value. For a work area from
                        // -1920 to 0 this gives 0 - (-1920) = 1920.
                        mWorkingArea_W = Math.Abs(mHI.rcWork.right - mHI.rcWork.left);
                        mWorkingArea_H = Math.Abs(mHI.rcWork.bottom - mHI.rcWork.top);

                        // This repeats the Math.Abs already applied on the two lines above and
                        // does not change the values.
                        mWorkingArea_W = Math.Abs(mWorkingArea_W);
                        mWorkingArea_H = Math.Abs(mWorkingArea_H);

                        mBounds_X = mHI.rcWork.left;
                        mBounds_Y = mHI.rcWork.top;
                        mBounds_X2 = mHI.rcWork.right;
                        mBounds_Y2 = mHI.rcWork.bottom;

                        MonitorLocation[0] = mWorkingArea_W;
                        MonitorLocation[1] = mWorkingArea_H;
                        MonitorLocation[2] = mBounds_X;
                        MonitorLocation[3] = mBounds_Y;
                        MonitorLocation[4] = mBounds_X2;
                        MonitorLocation[5] = mBounds_Y2;
                    }
                }
                // Built from the static fields, so if nothing matched in this call the text shows
                // values from an earlier call.
                msg = string.Format("SpecMonitorInfo Bounds: {0},{1} , W/H: {2}x{3}", mBounds_X, mBounds_Y, mWorkingArea_W, mWorkingArea_H);

            } catch (Exception ex)
            {
                Logger.LogLine(LogLevel.Debug, "SpecMonitorInfo, get monitor location & bounds error:: " + ex.Message);
            }
            return MonitorLocation;
        }

        /// <summary>
        /// Fills the array from the matched monitor's work area (rcWork) and logs each match at
        /// Official level. A later match overwrites an earlier one.
        /// </summary>
        public int[] GetSpecificMonitorInfo(int monitorIdx)
        {
            int monitorInfoIndex = 0;
            int[] MonitorLocation = new int[6];

            ClassMonitorControllerBaseInstance = ClassMonitorControllerBase.GetInstance();
            if (ClassMonitorControllerBaseInstance.MonitorInfos == null || ClassMonitorControllerBaseInstance.MonitorInfos.Length < monitorIdx)
                return this.MonitorLocation;

            monitorInfoIndex = monitorIdx;
            try
            {
                foreach (ClassMonitorControllerBase.MonitorInfoEx mHI in ClassMonitorControllerBaseInstance.MonitorHandle_info)
                {
                    string DeviceName = new string(mHI.szDevice).Trim('\0');
                    if (ContainsWholeNumber(DeviceName, ClassMonitorControllerBaseInstance.MonitorInfos[monitorInfoIndex].Index.ToString()))
                    {
                        int tempWorkingArea_W = Math.Abs(mHI.rcWork.right - mHI.rcWork.left);
                        int tempWorkingArea_H = Math.Abs(mHI.rcWork.bottom - mHI.rcWork.top);

                        MonitorLocation[0] = tempWorkingArea_W;
                        MonitorLocation[1] = tempWorkingArea_H;
                        MonitorLocation[2] = mHI.rcWork.left;
                        MonitorLocation[3] = mHI.rcWork.top;
                        MonitorLocation[4] = mHI.rcWork.right;
                        MonitorLocation[5] = mHI.rcWork.bottom;

                        Logger.LogLine(LogLevel.Official, $"GetSpecificMonitorInfo bounds: [{mHI.rcWork.left},{mHI.rcWork.top},{mHI.rcWork.right},{mHI.rcWork.bottom}]. width:{MonitorLocation[0]}, height:{MonitorLocation[1]}");
                    }
                }

            }
            catch (Exception ex)
            {
                Logger.LogLine(LogLevel.Official, "GetSpecificMonitorInfo error. " + ex.ToString());
            }
            return MonitorLocation;
        }

        /// <summary>
        /// Finds the native device that matches the given position, then the WinForms Screen with
        /// the same device name. It reads that screen's effective horizontal DPI and converts it
        /// through CalMouseLocation.DPImapping. The result is 0 when nothing matches or the checks
        /// fail.
        /// </summary>
        public float GetSpecificMonitorDPI(int monitorIdx)
        {
            int monitorInfoIndex = 0;
            float dpiPercentage = 0;

            ClassMonitorControllerBaseInstance = ClassMonitorControllerBase.GetInstance();
            if (ClassMonitorControllerBaseInstance.MonitorInfos == null || ClassMonitorControllerBaseInstance.MonitorInfos.Length < monitorIdx)
                return 0;

            monitorInfoIndex = monitorIdx;
            try
            {
                foreach (ClassMonitorControllerBase.MonitorInfoEx mHI in ClassMonitorControllerBaseInstance.MonitorHandle_info)
                {
                    string DeviceName = new string(mHI.szDevice).Trim('\0');
                    if (ContainsWholeNumber(DeviceName, ClassMonitorControllerBaseInstance.MonitorInfos[monitorInfoIndex].Index.ToString()))
                    {

                        foreach (System.Windows.Forms.Screen screen in System.Windows.Forms.Screen.AllScreens)
                        {
                            if (screen.DeviceName.Equals(DeviceName))
                            {                               
                                screen.GetDpi(DpiType.Effective, out uint correntDpiX, out uint correntDpiY);
                                // The raw DPI X value is the lookup key. For example, a screen
                                // reporting 144 reads DPImapping[144]. Only the horizontal value
                                // is used.
                                dpiPercentage = CalMouseLocation.DPImapping[Convert.ToInt32(correntDpiX)];
                            }
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                // If the mapping lookup or the native calls throw, the exception is logged. The
                // method then returns 0 or the value set by an earlier match.
                Logger.LogLine(LogLevel.Debug, "GetSpecificMonitorDPI() error: " + ex.ToString());
            }
            return dpiPercentage;
        }

        /// <summary>
        /// Puts a 1x1 rectangle at the cursor and scores each monitor rectangle it overlaps. It
        /// returns the position in MonitorInfos of the best-scoring entry, or -1.
        /// </summary>
        public static int FindMonitorIdxByMousePoint_Deprecated()
        {
            int iMaxArea = -1, iMonitorID = -1;

            Win32Point w32Mouse_Point = new Win32Point();

            NativeMethods.GetCursorPos(ref w32Mouse_Point);

            System.Drawing.Rectangle mouseRect = new System.Drawing.Rectangle(); // Create a rectangle around the current cursor position               

            mouseRect.X = w32Mouse_Point.X;
            mouseRect.Y = w32Mouse_Point.Y;
            mouseRect.Width = 1;
            mouseRect.Height = 1;

            if (ClassMonitorControllerBase.GetInstance().MonitorInfos == null)
                return iMonitorID;

            if (ClassMonitorControllerBase.GetInstance().MonitorInfos.Length == 0)
                return iMonitorID;

            System.Drawing.Rectangle window = new System.Drawing.Rectangle(mouseRect.X, mouseRect.Y, mouseRect.Width, mouseRect.Height);
            System.Drawing.Rectangle intersect = new System.Drawing.Rectangle();

            try
            {
                foreach (ClassMonitorControllerBase.MonitorInfoEx mHI in ClassMonitorControllerBase.GetInstance().MonitorHandle_info)
                {
                    // Reset for each native device, so the value counts positions within
                    // MonitorInfos, not native devices.
                    int iInNumber = 0; // Monitor ID, index of the source array, monitor count 0, 1, 2 ......
                    string DeviceName = new string(mHI.szDevice).Trim('\0');
                    foreach (MonitorInfo monitorInf in ClassMonitorControllerBase.GetInstance().MonitorInfos)
                    {
                        // find iMonitor Index by device name
                        if (ContainsWholeNumber(DeviceName, monitorInf.Index.ToString()))
                        {
                            // Built from rcMonitor as x, y, width, height. For left 1920 and right
                            // 3840, the width is 1920.
                            System.Drawing.Rectangle iMon = new System.Drawing.Rectangle(mHI.rcMonitor.left, mHI.rcMonitor.top,
                                      mHI.rcMonitor.right - mHI.rcMonitor.left,
                                      mHI.rcMonitor.bottom - mHI.rcMonitor.top);

                            if (window.IntersectsWith(iMon))
                            {
                                intersect = System.Drawing.Rectangle.Intersect(window, iMon);
                                // The score is the overlap's width plus its height. With a 1x1
                                // cursor rectangle, any overlap scores 2. Because the check below
                                // uses >=, the last overlapping monitor wins a tie.
                                int iArea = intersect.Width + intersect.Height;
                                if (iArea >= iMaxArea)
                                {
                                    iMaxArea = iArea;
                                    iMonitorID = iInNumber;
                                }
                            }
                        }
                        iInNumber++;
                    }
                }
                return iMonitorID;
            }
            catch (Exception ex)
            {
                TryCacheLogger.LogLine("FindAppMonitor error: " + ex.Message);
                return iMonitorID;
            }

        }

        /// <summary>
        /// 去找到滑鼠目前所在螢幕
        /// </summary>
        /// <returns></returns>
        public static int FindMonitorIdxByMousePoint()
        {
            Win32Point w32Mouse_Point = new Win32Point();
            NativeMethods.GetCursorPos(ref w32Mouse_Point);

            System.Drawing.Point mouseLocation = new System.Drawing.Point(w32Mouse_Point.X, w32Mouse_Point.Y);

            if (ClassMonitorControllerBase.GetInstance().MonitorInfos == null)
                return -1;

            if (ClassMonitorControllerBase.GetInstance().MonitorInfos.Length == 0)
                return -1;

            try
            {
                System.Windows.Forms.Screen[] monitors = System.Windows.Forms.Screen.AllScreens;
                foreach (System.Windows.Forms.Screen mHI in monitors)
                {
                    int iInNumber = 0; // Monitor ID, index of the source array, monitor count 0, 1, 2 ......
                    // System.Windows.Forms.Screen 的 Bounds 是邏輯座標,iMon跟rcMonitor差不多意思
                    ClassMonitorControllerBase.Rect iMon = new ClassMonitorControllerBase.Rect { left = mHI.Bounds.X, top = mHI.Bounds.Y };
                    // Right and bottom are inclusive edges. For X 0 and width 1920, right is 1919,
                    // so a cursor at 1920 belongs to the next screen.
                    iMon.right = iMon.left + mHI.Bounds.Width - 1;
                    iMon.bottom = iMon.top + mHI.Bounds.Height - 1;

                    string DeviceName = mHI.DeviceName;

                    foreach (MonitorInfo monitorInf in ClassMonitorControllerBase.GetInstance().MonitorInfos)
                    {
                        if (DeviceName.Equals(monitorInf.deviceName))
                        {
                            if (mouseLocation.X >= iMon.left && mouseLocation.X <= iMon.right && mouseLocation.Y >= iMon.top && mouseLocation.Y <= iMon.bottom)
                            {
                                return iInNumber;
                            }
                        }

                        // Counts every MonitorInfos entry, matched or not, so the returned value
                        // is that entry's position in the array.
                        iInNumber++;
                    }
                }

                return -1;
            }
            catch (Exception ex)
            {
                Logger.LogLine(LogLevel.Official, "FindAppInMonitorID_Fast error: " + ex.Message);
                return -1;
            }
        }

        /// <summary>
        /// Returns true when at least two MonitorInfos entries share the same Index. It returns
        /// false for a null or empty list.
        /// </summary>
        public static bool IsDuplicateDisplay()
        {
            MonitorInfo[] monitorInfos = ClassMonitorControllerBase.GetInstance().MonitorInfos;
            List<string> deviceNameList = new List<string>();
            if (monitorInfos != null)
                if (monitorInfos.Length != 0)
                {
                    // The Select(y => y) leaves each group as it is. Only the number of groups
                    // with more than one member matters here.
                    var duplicateNameResult = monitorInfos.GroupBy(x => x.Index)
                        .Where(g => g.Count() > 1)
                        .Select(y => y).ToList();
                    if (duplicateNameResult.Count > 0)
                        return true;
                }
            return false;
        }

        /// <summary>
        /// Returns every entry whose Index is shared with another entry, grouped together. It
        /// returns an empty list when no Index repeats, and null when MonitorInfos is null or
        /// empty, so callers must tell the two apart.
        /// </summary>
        public static List<MonitorInfo> getDuplicateDisplay()
        {
            MonitorInfo[] monitorInfos = ClassMonitorControllerBase.GetInstance().MonitorInfos;
            List<MonitorInfo> result = new List<MonitorInfo>();

            if (monitorInfos != null)
                if (monitorInfos.Length != 0)
                {
                    var duplicateNameResult = monitorInfos.GroupBy(x => x.Index)
                        .Where(g => g.Count() > 1)
                        .Select(y => y).ToList();

                    if (duplicateNameResult.Count > 0)
                    {
                        foreach (var item in duplicateNameResult)
                        {
                            foreach (var display in item)
                            {
                                result.Add(display);
                            }
                        }
                    }
                    return result;
                }

            return null;
        }

        /// <summary>
        /// Same as getDuplicateDisplay, but grouped by iMST instead of Index. For example, three
        /// entries with iMST values 5, 5 and 7 return the two entries with 5.
        /// </summary>
        public static List<MonitorInfo> getiMSTDisplay()
        {
            MonitorInfo[] monitorInfos = ClassMonitorControllerBase.GetInstance().MonitorInfos;
            List<MonitorInfo> result = new List<MonitorInfo>();

            if (monitorInfos != null)
                if (monitorInfos.Length != 0)
                {
                    var duplicateNameResult = monitorInfos.GroupBy(x => x.iMST)
                        .Where(g => g.Count() > 1)
                        .Select(y => y).ToList();

                    if (duplicateNameResult.Count > 0)
                    {
                        foreach (var item in duplicateNameResult)
                        {
                            foreach (var display in item)
                            {
                                result.Add(display);
                            }
                        }
                    }
                    return result;
                }
            return null;
        }

        /// <summary>
        /// Unlike the work-area lookups, this reads rcMonitor, the full monitor rectangle. It also
        /// stops at the first matching device, because of the break below.
        /// </summary>
        public int[] GetScreenArea(int monitorIdx)
        {
            int monitorInfoIndex = 0;
            int[] MonitorLocation = new int[6];
            ClassMonitorControllerBaseInstance = ClassMonitorControllerBase.GetInstance();
            if (ClassMonitorControllerBaseInstance.MonitorInfos == null || ClassMonitorControllerBaseInstance.MonitorInfos.Length < monitorIdx)
                return this.MonitorLocation;

            monitorInfoIndex = monitorIdx;
            try
            {
                foreach (ClassMonitorControllerBase.MonitorInfoEx mHI in ClassMonitorControllerBaseInstance.MonitorHandle_info)
                {
                    string DeviceName = new string(mHI.szDevice).Trim('\0');
                    if (ContainsWholeNumber(DeviceName, ClassMonitorControllerBaseInstance.MonitorInfos[monitorInfoIndex].Index.ToString()))
                    {
                        int tempMonitorArea_W = Math.Abs(mHI.rcMonitor.right - mHI.rcMonitor.left);
                        int tempMonitorArea_H = Math.Abs(mHI.rcMonitor.bottom - mHI.rcMonitor.top);

                        MonitorLocation[0] = tempMonitorArea_W;
                        MonitorLocation[1] = tempMonitorArea_H;
                        MonitorLocation[2] = mHI.rcMonitor.left;
                        MonitorLocation[3] = mHI.rcMonitor.top;
                        MonitorLocation[4] = mHI.rcMonitor.right;
                        MonitorLocation[5] = mHI.rcMonitor.bottom;
                        Logger.LogLine(LogLevel.Official, $"GetScreenArea bounds: [{mHI.rcMonitor.left},{mHI.rcMonitor.top},{mHI.rcMonitor.right},{mHI.rcMonitor.bottom}]. width:{MonitorLocation[0]}, height:{MonitorLocation[1]}");
                        break;
                    }
                }

            }
            catch (Exception ex)
            {
                Logger.LogLine(LogLevel.Official, "GetScreenArea error. " + ex.ToString());
            }
            return MonitorLocation;
        }        

    }
}
