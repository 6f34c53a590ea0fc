/*
 * Holds the static state for window layout arrangement and the checks that feed it. SpanMode
 * compares each monitor with monitor 0 by model-name digits, resolution, position and DPI, and
 * stores the result in spanMonitorList. isSpanMode runs that check under a lock and sets
 * bSpanEnable and spanInit, which getSpanRatio and getOrientation then read. getRctList and
 * getRecommendedRecentList build layout ID lists from the MRU stored under model name, service tag
 * and desktop ID. Virtual desktop calls are sent to one of three handlers chosen by Windows
 * version and build. RctList must exist before getRctList runs, and layoutOrientation must be
 * sized by InitOrientation before getOrientation fills it.
 */
using System.Runtime.CompilerServices;
using DorreTia.Monitor;
using System.Diagnostics;
using System.Drawing;
using System.Security.Principal;
using System.Windows;
using System.Windows.Interop;
using Microsoft.Win32;
using System.Text.RegularExpressions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using System.Runtime;

namespace DorreTia.Utility
{
    public class ClassEASetting
    {
        private static Guid vDesktopID;
        public const int defaultOutline = 5;

        public static bool EAMode { get; set; } = false;
        public static int SelectedLayoutID { get; set; } = 0;
        public static List<int[]> spanMonitorList { get; set; }
        public static int[] spanRect { get; set; }
        public static bool bSpanEnable { get; set; } = false;
        public static string[] layoutOrientation { get; set; }

        //For telemetry
        public static List<TelemetryEAInfo> TelemetryEAInfos { get; set; }

        //For Recommended and recent list
        public static List<int> RecommendedRecentList { get; set; }
        public static List<int> RctList { get; set; }

        public static int mX_gap = 1;
        public static int mY_gap = 1;

        //For getting Window version 
        public static string GetWindowsVersion()
        {
            int major = Environment.OSVersion.Version.Major;
            int minor = Environment.OSVersion.Version.Minor;
            int build = Environment.OSVersion.Version.Build;

            // Windows 11 also reports major 10 and minor 0, so build 22000 is where "11" begins:
            // build 19045 gives "10" and 22631 gives "11". Any other major or minor yields a
            // message string, which matches neither "10" nor "11" in the callers below.
            if (major == 10 && minor == 0)
            {
                return build < 22000 ? "10" : "11";
            }
            else
            {
                return "Unsupported Windows version.";
            }
        }

        public static int GetWindowsBuildVersion()
        {
            return Environment.OSVersion.Version.Build;
        }

        /// <summary>
        /// Returns the MVID of the given monitor only when the MST flag is set and the index is not
        /// -1. Otherwise it returns one fixed ID string, so non-MST monitors share one key. Any
        /// exception, such as an index outside MonitorInfos, is logged and gives an empty string.
        /// </summary>
        public static string getVirtualDesktopID(bool iMSTStatus, int monitorIndex)
        {
            try
            {
                if (iMSTStatus)
                {
                    if (monitorIndex != -1)
                    {
                        string dsplyDev = ClassMonitorControllerBase.GetInstance().MonitorInfos[monitorIndex].MVID;
                        return dsplyDev;
                    }
                }
                return "AAAAAAAA-AAAA-AAAA-AAAA-AAAAAAAAAAAA";
            }
            catch (Exception ex)
            {
                Logger.LogLine(LogLevel.Debug, "[EasyArrange] getVirtualDesktopID() error: " + ex.ToString());
                return "";
            }
        }

        public static int getVirtualDesktopIndex()
        {
            int vDesktopIndex = 0;
            return vDesktopIndex;
        }


        /// <summary>
        /// Asks the handler that matches the OS for the index of the current virtual desktop. Build
        /// 22000 itself goes to the 21H2 handler and later builds to VirtualDesktopHandler11. An
        /// unrecognised version or any exception gives -1, and the exception is not logged.
        /// </summary>
        public static int getVirtualDesktopIndex_()
        {
            try
            {
                string tmpOSVersion = GetWindowsVersion();

                int vDesktopIndex;

                if (tmpOSVersion.Equals("10"))
                {
                    VirtualDesktopHandler.Desktop current = VirtualDesktopHandler.Desktop.Current;
                    vDesktopIndex = VirtualDesktopHandler.Desktop.FromDesktop(current);
                }
                else if (tmpOSVersion.Equals("11"))
                {
                    if (GetWindowsBuildVersion() <= 22000)
                    {
                        VirtualDesktopHandler11_21H2.Desktop current = VirtualDesktopHandler11_21H2.Desktop.Current;
                        vDesktopIndex = VirtualDesktopHandler11_21H2.Desktop.FromDesktop(current);
                    }
                    else
                    {
                        VirtualDesktopHandler11.Desktop current = VirtualDesktopHandler11.Desktop.Current;
                        vDesktopIndex = VirtualDesktopHandler11.Desktop.FromDesktop(current);
                    }
                }
                else
                {
                    vDesktopIndex = -1;
                }

                Logger.LogLine(LogLevel.Debug, "[EasyArrange] vDesktopIndex: " + vDesktopIndex.ToString());
                return vDesktopIndex;
            }
            catch (Exception)
            {
                return -1;
            }
        }

        /// <summary>
        /// Passes hWnd to the current desktop's MoveActiveWindow, using the same version dispatch
        /// as getVirtualDesktopIndex_. On an unrecognised version nothing happens, and exceptions
        /// are logged and swallowed.
        /// </summary>
        public static void MoveActiveWindow(IntPtr hWnd)
        {
            try
            {

                string tmpOSVersion = GetWindowsVersion();

                if (tmpOSVersion.Equals("10"))
                {
                    VirtualDesktopHandler.Desktop current = VirtualDesktopHandler.Desktop.Current;
                    current.MoveActiveWindow(hWnd);
                }
                else if (tmpOSVersion.Equals("11"))
                {
                    // On Windows 11, build 22000 and below uses the 21H2 handler, matching
                    // getVirtualDesktopIndex_.
                    if (GetWindowsBuildVersion() <= 22000)
                    {
                        VirtualDesktopHandler11_21H2.Desktop current = VirtualDesktopHandler11_21H2.Desktop.Current;
                        current.MoveActiveWindow(hWnd);
                    }
                    else
                    {
                        VirtualDesktopHandler11.Desktop current = VirtualDesktopHandler11.Desktop.Current;
                        current.MoveActiveWindow(hWnd);
                    }
                }

            }
            catch (Exception ex)
            {
                Logger.LogLine(LogLevel.Official, "[MoveActiveWindow]" + ex.ToString());
            }
        }

        //For confirm if the device is support span mode
        public static List<int[]> SpanMode()
        {
            // Monitor 0 is the first entry, and monitor j is added only if four checks against
            // monitor 0 all pass. Their leading model-name digits must match, and their width and
            // height must both be equal. Their tops must be within 20 pixels (or, failing that,
            // their lefts), with edges touching exactly. Their DPI values must be equal.
            bool isSameWidth = false;
            bool isSameHeight = false;
            bool isArranged = false;
            bool isSameDPI = false;
            bool isSelfConsecutive = false;


            // These tolerances are in pixels. errorX bounds the difference in tops for a
            // side-by-side pair, and errorY bounds the difference in lefts for a stacked pair.
            // Both are used again in the validation after the loop.
            int errorX = 20;
            int errorY = 20;

            int iCount = 0;

            // The static list is replaced on every call, so readers see only the latest result.
            // With fewer than two monitors it stays empty and is returned that way.
            spanMonitorList = new List<int[]>();

            if (ClassMonitorControllerBase.GetInstance().MonitorInfos != null && ClassMonitorControllerBase.GetInstance().MonitorInfos.Length != 0)
            {
                iCount = ClassMonitorControllerBase.GetInstance().MonitorInfos.Length;
            }
            MonitorInfo[] origMonitorInfos = ClassMonitorControllerBase.GetInstance().MonitorInfos;
            CalMonitorLocation monitorLocation = new CalMonitorLocation();
            if (iCount >= 2)
            {
                spanMonitorList.Clear();
                int i = 0;     //i is main monitor

                // Monitor 0's area is fetched once and used as the reference for every j. The
                // array is [width, height, left, top], as the Rectangle built from it below shows.
                int[] mainMointorInfo = monitorLocation.GetScreenArea(i);
                spanMonitorList.Add(mainMointorInfo);
                Logger.LogLine(LogLevel.Official, "[EasyArrange] (Main) Add span list: " + origMonitorInfos[i].name);

                for (int j = 1; j < iCount; j++)
                {
                    // All flags are reset for each monitor. After the loop, isSelfConsecutive
                    // therefore holds only the result for the last monitor examined, and it is
                    // false if that monitor failed the placement check.
                    isSameWidth = false;
                    isSameHeight = false;
                    isArranged = false;
                    isSameDPI = false;
                    isSelfConsecutive = false;
                    int[] appInfo = monitorLocation.GetScreenArea(j);
                    string mainMonitormmInfo;
                    // Keeps only the digits of each name, and the first two are compared. For
                    // example "AB2723C" gives "2723" and then "27". A name with fewer than two
                    // digits is compared with the digits it has.
                    getStrInt(origMonitorInfos[i].name, out mainMonitormmInfo);
                    string appInMonitormmInfo;
                    getStrInt(origMonitorInfos[j].name, out appInMonitormmInfo);

                    mainMonitormmInfo = mainMonitormmInfo.Substring(0, Math.Min(2, mainMonitormmInfo.Length));
                    appInMonitormmInfo = appInMonitormmInfo.Substring(0, Math.Min(2, appInMonitormmInfo.Length));
                    string mainPhysicalSize = String.Format("[EasyArrange] {0}: {1}", origMonitorInfos[i].name, mainMonitormmInfo);
                    string appInPhysicalSize = String.Format("[EasyArrange] {0}: {1}", origMonitorInfos[j].name, appInMonitormmInfo);
                    Logger.LogLine(LogLevel.Official, "[EasyArrange] ===Physical size of monitiors===");
                    Logger.LogLine(LogLevel.Official, mainPhysicalSize);
                    Logger.LogLine(LogLevel.Official, appInPhysicalSize);
                    if (mainMonitormmInfo.Equals(appInMonitormmInfo))
                    {
                        isSameWidth = true;
                        Logger.LogLine(LogLevel.Official, "[EasyArrange] Size: Pass");
                    }
                    else
                    {
                        Logger.LogLine(LogLevel.Official, "[EasyArrange] Size: Fail");
                    }

                    string mainWHInfo = String.Format("[EasyArrange] {0}: {1}x{2}", origMonitorInfos[i].name, mainMointorInfo[0], mainMointorInfo[1]);
                    string appInWHInfo = String.Format("[EasyArrange] {0}: {1}x{2}", origMonitorInfos[j].name, appInfo[0], appInfo[1]);
                    Logger.LogLine(LogLevel.Official, "[EasyArrange] ===Resolution of monitiors===");
                    Logger.LogLine(LogLevel.Official, mainWHInfo);
                    Logger.LogLine(LogLevel.Official, appInWHInfo);

                    // isSameHeight is set only when both width and height match, and a width
                    // mismatch logs neither Pass nor Fail. For example, 2560x1440 against
                    // 2560x1080 logs Fail, while 1920x1080 against 2560x1440 logs nothing.
                    if (mainMointorInfo[0].Equals(appInfo[0]))
                    {
                        if (mainMointorInfo[1].Equals(appInfo[1]))
                        {
                            isSameHeight = true;
                            Logger.LogLine(LogLevel.Official, "[EasyArrange] Resolution: Pass");
                        }
                        else
                        {
                            Logger.LogLine(LogLevel.Official, "[EasyArrange] Resolution: Fail");
                        }
                    }

                    Rectangle mainRect = new Rectangle(mainMointorInfo[2], mainMointorInfo[3], mainMointorInfo[0], mainMointorInfo[1]);
                    Rectangle appInRect = new Rectangle(appInfo[2], appInfo[3], appInfo[0], appInfo[1]);

                    string mainMLInfo = String.Format("[EasyArrange] {0}: {1}", origMonitorInfos[i].name, mainRect);
                    string appInMLInfo = String.Format("[EasyArrange] {0}: {1}", origMonitorInfos[j].name, appInRect);
                    Logger.LogLine(LogLevel.Official, "[EasyArrange] ===Location of monitiors===");
                    Logger.LogLine(LogLevel.Official, mainMLInfo);
                    Logger.LogLine(LogLevel.Official, appInMLInfo);

                    // Example: main is at (0,0) sized 1920x1080 and j is at (1920,10) with the
                    // same size. TopError is 10, which is within 20, and main.Right 1920 equals
                    // j.Left, so the pair is horizontal and consecutive.
                    int TopError = Math.Abs(mainRect.Top - appInRect.Top);
                    int LeftError = Math.Abs(mainRect.Left - appInRect.Left);

                    // A monitor whose top is within 20 never reaches the vertical test, even if
                    // its side edges do not touch. In that case isArranged stays false and the
                    // monitor is not added.
                    if (Math.Abs(TopError) <= errorX) //horizontal arrange same height < X
                    {
                        if (mainRect.Right == appInRect.Left || mainRect.Left == appInRect.Right) // consecutive arrange
                        {
                            isArranged = true;
                            isSelfConsecutive = true;
                            Logger.LogLine(LogLevel.Official, "[EasyArrange] Consecutive arrange: Pass");
                        }
                        Logger.LogLine(LogLevel.Official, "[EasyArrange] Horizontal arrange: Pass");
                    }
                    else if (LeftError <= errorY) //vertical arrange same left < y
                    {
                        if (mainRect.Bottom == appInRect.Top || mainRect.Top == appInRect.Bottom) // consecutive arrange
                        {
                            isArranged = true;
                            Logger.LogLine(LogLevel.Official, "[EasyArrange] Consecutive arrange: Pass");
                        }
                        Logger.LogLine(LogLevel.Official, "[EasyArrange] Vertical arrange: Pass");
                    }
                    else
                    {
                        Logger.LogLine(LogLevel.Official, "[EasyArrange] Horizontal and Vertical arrange: Fail");
                        // A monitor placed neither way is skipped before the DPI lookup and is
                        // never added.
                        continue;
                    }

                    float mainDPI = monitorLocation.GetSpecificMonitorDPI(i);
                    float appInDPI = monitorLocation.GetSpecificMonitorDPI(j);

                    string mainDPIInfo = String.Format("[EasyArrange] {0}: {1}", origMonitorInfos[i].name, mainDPI);
                    string appInDPIInfo = String.Format("[EasyArrange] {0}: {1}", origMonitorInfos[j].name, appInDPI);

                    Logger.LogLine(LogLevel.Official, "[EasyArrange] ===DPI of monitiors===");
                    Logger.LogLine(LogLevel.Official, mainDPIInfo);
                    Logger.LogLine(LogLevel.Official, appInDPIInfo);

                    // The DPI values are floats compared with exact equality.
                    if (mainDPI == appInDPI)
                    {
                        isSameDPI = true;
                        Logger.LogLine(LogLevel.Official, "[EasyArrange] DPI: Pass");
                    }
                    else
                    {
                        isSameDPI = false;
                        Logger.LogLine(LogLevel.Official, "[EasyArrange] DPI: Fail");
                    }

                    if (isSameWidth && isSameHeight && isArranged && isSameDPI)
                    {
                        Logger.LogLine(LogLevel.Official, "[EasyArrange] Add span list: " + origMonitorInfos[j].name);
                        // Accepted monitors are added through GetSpecificMonitorInfo, whereas
                        // entry 0 came from GetScreenArea.
                        spanMonitorList.Add(monitorLocation.GetSpecificMonitorInfo(j));
                    }
                }

                spanMonitorList = spanMonitorList.Distinct().ToList(); // remove dupilcate elment
                // When iCount is at least 2, the list always holds monitor 0's entry, so index 0
                // is in range here.
                int[] refArr = spanMonitorList[0];

                // The branch taken depends on the last monitor examined. In the horizontal case,
                // no entry's element 3 may exceed the reference's absolute element 3 by more than
                // 20, and entries are then sorted by element 2; the other case swaps the roles of
                // elements 2 and 3. Any failure clears the whole list, e.g. a reference element 3
                // of 0 accepts 15 but a value of 25 empties the list.
                if (isSelfConsecutive)
                {
                    bool isWidthValid = true;
                    for (int k = 1; k < spanMonitorList.Count; k++)
                    {
                        int[] current = spanMonitorList[k];
                        if (current[3] > Math.Abs(refArr[3]) + errorX)
                        {
                            isWidthValid = false;
                            break;
                        }
                    }
                    if (isWidthValid)
                    {
                        spanMonitorList = spanMonitorList.OrderBy(arr => arr[2]).ToList();
                    }
                    else
                    {
                        spanMonitorList.Clear(); // Empty the array
                    }
                }
                else
                {
                    bool isHeightValid = true;
                    for (int k = 1; k < spanMonitorList.Count; k++)
                    {
                        int[] current = spanMonitorList[k];
                        if (current[2] > Math.Abs(refArr[2]) + errorY)
                        {
                            isHeightValid = false;
                            break;
                        }
                    }
                    if (isHeightValid)
                    {
                        spanMonitorList = spanMonitorList.OrderBy(arr => arr[3]).ToList();
                    }
                    else
                    {
                        spanMonitorList.Clear(); // Empty the array
                    }
                }
            }
            else
            {
                Logger.LogLine(LogLevel.Official, "[EasyArrange] SpanMode() Not support span mode");
            }

            return spanMonitorList;
        }

        /// <summary>
        /// checkSpanLock serialises isSpanMode, and spanInit records that a span check has run at
        /// least once.
        /// </summary>
        public static readonly object checkSpanLock = new object();
        public static bool spanInit = false;


        /// <summary>
        /// Span is supported only if every connected monitor made it into the list, so 3 monitors
        /// need 3 entries from SpanMode. With forcecheck false, the method returns true as soon as
        /// any earlier call has set spanInit, whatever that call found, and does not rerun
        /// SpanMode.
        /// </summary>
        public static bool isSpanMode(bool forcecheck = true)
        {
            lock (checkSpanLock)
            {
                if (!forcecheck)
                    if (spanInit)
                    {
                        Logger.LogLine(LogLevel.Official, "[EasyArrange] SpanMode() already inintialize");
                        return true;
                    }

                int iCount = 0;
                if (ClassMonitorControllerBase.GetInstance().MonitorInfos != null && ClassMonitorControllerBase.GetInstance().MonitorInfos.Length != 0)
                {
                    iCount = ClassMonitorControllerBase.GetInstance().MonitorInfos.Length;
                }

                // This local list shadows the static spanMonitorList, in which SpanMode has
                // already stored its result.
                List<int[]> spanMonitorList = SpanMode();
                spanMonitorList = spanMonitorList.Distinct().ToList(); // remove dupilcate elment
                if (spanMonitorList != null && spanMonitorList.Count > 0 && iCount == spanMonitorList.Count)
                {
                    // bSpanEnable follows the user setting only when span is supported. Otherwise
                    // it is turned off.
                    if (DDMUserSettings.isEASpan())
                        bSpanEnable = true;
                    else
                        bSpanEnable = false;
                    spanInit = true;
                    return true;
                }

                // When span is unsupported, bSpanEnable is forced off, which disables the span
                // branches of getSpanRatio and getOrientation.
                bSpanEnable = false;
                spanInit = true;
                return false;
            }
        }

        /// <summary>
        /// Returns the name of the monitor at CurrentMonitorIdx, or an empty string when
        /// MonitorInfos is null or the name is empty. An out-of-range index throws.
        /// </summary>
        public static string getModelName()
        {
            if (ClassMonitorControllerBase.GetInstance().MonitorInfos == null)
                return "";

            // getModelName would load when load main window and get current monitor index
            int iCurrentMointorIndex = ClassMonitorControllerBase.GetInstance().CurrentMonitorIdx;
            string tmpModelName = ClassMonitorControllerBase.GetInstance().MonitorInfos[iCurrentMointorIndex].name;
            if (string.IsNullOrEmpty(tmpModelName))
                return "";

            return tmpModelName;
        }

        /// <summary>
        /// Works like getModelName, but for the monitor index passed in.
        /// </summary>
        public static string getSpecificModelName(int appInMonitorIdx)
        {
            if (ClassMonitorControllerBase.GetInstance().MonitorInfos == null)
                return "";
            string tmpModelName = ClassMonitorControllerBase.GetInstance().MonitorInfos[appInMonitorIdx].name;
            if (string.IsNullOrEmpty(tmpModelName))
                return "";

            return tmpModelName;
        }

        public static string getServiceTag()
        {
            if (ClassMonitorControllerBase.GetInstance().MonitorInfos == null)
                return "";

            // Keeps the text after the last '.'. With no '.', LastIndexOf gives -1 and the whole
            // string is kept. For example, "AB.CD.XY12" gives "XY12", and a trailing '.' gives an
            // empty string.
            string tmpSerialNum = ClassMonitorControllerBase.GetInstance().GetCurrSerialNum();
            tmpSerialNum = tmpSerialNum.Substring(tmpSerialNum.LastIndexOf(".") + 1);
            if (string.IsNullOrEmpty(tmpSerialNum))
                return "";

            return tmpSerialNum;
        }

        public static string getSpecificServiceTag(int appInMonitorIdx)
        {
            if (ClassMonitorControllerBase.GetInstance().MonitorInfos == null)
                return "";

            // Applies the same trimming as getServiceTag to the DeviceID of the given monitor.
            string tmpSerialNum = ClassMonitorControllerBase.GetInstance().MonitorInfos[appInMonitorIdx].DeviceID;
            tmpSerialNum = tmpSerialNum.Substring(tmpSerialNum.LastIndexOf(".") + 1);
            if (string.IsNullOrEmpty(tmpSerialNum))
                return "";

            return tmpSerialNum;
        }

        #region for recommended list and recent list
        /// <summary>
        /// Rebuilds RctList as 0 followed by the stored MRU layout IDs in their stored order.
        /// RctList must already exist, because it is cleared rather than created. The MRU key is
        /// built from the model name, service tag and desktop ID, with the MST flag taken from the
        /// selected monitor.
        /// </summary>
        public static void getRctList()
        {
            RctList.Clear();
            RctList.Add(0); // "Custermization" 

            List<int> _lastLayoutList = new List<int>();
            int selectedMonitor = ClassMonitorInfo.GetInstance().iCurrentMonitorSelectIndex;
            bool bIsMST = ClassMonitorControllerBase.GetInstance().MonitorInfos[selectedMonitor].iMST;
            _lastLayoutList = DDMMonitorSettings.getLayoutMRU(getModelName(), getServiceTag(), getVirtualDesktopID(bIsMST, selectedMonitor));

            if (_lastLayoutList != null && _lastLayoutList.Count > 0)
            {
                for (int i = 0; i < _lastLayoutList.Count; i++)
                {
                    RctList.Add(_lastLayoutList[i]);
                }
            }
        }

        /// <summary>
        /// The recent IDs end up at indexes 1 to n in the MRU's stored order, ahead of the
        /// remaining defaults, with no duplicates. Example: MRU [5, 8] is reversed to [8, 5]. 8
        /// moves from its default slot to index 1, then 5 is inserted at index 1, giving [0, 5, 8,
        /// 1, 2, 3, 4, 9, ...].
        /// </summary>
        public static void getRecommendedRecentList()
        {
            //1. Get default recommended list
            RecommendedRecentList = new List<int> { 0, 1, 2, 3, 4, 8, 9, 14, 6, 7, 10, 11 };// "Customization", "Three", "Two column", "Two row", "Left focus", "Right focus", "2 x N Grip", "Picture-in-Picture", "Grip1", "Grip2", "Grip3", "Grip4"

            //2. Get recent list
            int selectedMonitor = ClassMonitorInfo.GetInstance().iCurrentMonitorSelectIndex;
            bool bIsMST = ClassMonitorControllerBase.GetInstance().MonitorInfos[selectedMonitor].iMST;
            List<int> _lastLayoutList = DDMMonitorSettings.getLayoutMRU(getModelName(), getServiceTag(), getVirtualDesktopID(bIsMST, selectedMonitor));
            
            // A null MRU is treated as empty, which leaves the default list unchanged.
            int[] monitorLayoutMRU = (_lastLayoutList ?? new List<int>()).ToArray();
            //Fill last layout layoutID to index 0
            Array.Reverse(monitorLayoutMRU);

            if(monitorLayoutMRU.ToList().Count > 0) 
            { 
                foreach (int layoutID in monitorLayoutMRU)
                {
                    if (!RecommendedRecentList.Contains(layoutID))
                    {
                        //4. Add to Recommended list
                        RecommendedRecentList.Insert(1, layoutID);
                    }
                    else
                    {
                        // 5. Modify Order of recommended list
                        int index = RecommendedRecentList.FindIndex(r => r == layoutID);
                        // Removing before reinserting keeps each ID in the list once. An MRU entry
                        // of 0 would be found at index 0 and moved to index 1, which shifts the
                        // entry previously at index 1 to index 0.
                        RecommendedRecentList.RemoveAt(index);
                        RecommendedRecentList.Insert(1, layoutID);
                    }
                }
            }
        }

        #endregion
        //For orientation
        private static void getStrInt(string msg, out string intStr)
        {
            // Deletes every non-digit character, so input without digits gives an empty string. A
            // null input makes Regex.Replace throw.
            intStr = Regex.Replace(msg, "[^0-9]", "");
        }

        /*
        1. Get Parameter_info from ea  { spanWidth , spanHeight }
        2. Get current monitor size
        3. _ratio = Parameter_info/span    (if parameter_info/span < 1 then _ratio = span/Parameter_info;
        4. return _ratioW , _ratioH;
        */
        public static void getSpanRatio(int spanWidth, int spanHeight, ref float _ratioW, ref float _ratioH)
        {
            // Ratios are set only in span mode; otherwise the caller's values pass through
            // unchanged. Both operands are ints, so the quotient is truncated before it becomes a
            // float. A span of 3840 over a 1920 monitor gives 2, while 1920 over 3840 gives 0, so
            // the inverse 3840/1920 = 2 is used instead.
            if (bSpanEnable && DDMUserSettings.isEASpan())
            {
                CalMonitorLocation monitorLocation = new CalMonitorLocation();
                int[] mainMonitorArray = monitorLocation.CurrentMonitorInfo();
                _ratioW = spanWidth / mainMonitorArray[0];
                if (_ratioW == 0)
                {
                    _ratioW = mainMonitorArray[0] / spanWidth;
                } 
                _ratioH = spanHeight / mainMonitorArray[1];
                if (_ratioH == 0)
                {
                    _ratioH = mainMonitorArray[1] / spanHeight;
                }    
            }

        }

        /// <summary>
        /// Stores in layoutOrientation[monitorIndex] the image folder for the monitor's shape:
        /// horizontal when element 0 is at least element 1, vertical otherwise. In span mode,
        /// monitor 0's shape decides for every index. layoutOrientation must already cover
        /// monitorIndex.
        /// </summary>
        public static void getOrientation(int monitorIndex) // also including span mode for lazy
        {
            if (ClassMonitorControllerBase.GetInstance().MonitorInfos != null && ClassMonitorInfo.GetInstance().monitorInfos != null)
            {
                string tmpLayoutEAimg = "";
                if (bSpanEnable && DDMUserSettings.isEASpan())
                {
                    CalMonitorLocation monitorLocation = new CalMonitorLocation();
                    int[] mainMointorInfo = monitorLocation.GetSpecificMonitorInfo(0);
                    // A square monitor, such as 1080x1080, counts as horizontal.
                    if (mainMointorInfo[0] > mainMointorInfo[1]) //width > heught
                    {
                        tmpLayoutEAimg = "EAlayoutImgHorizontal\\";
                    }
                    else if (mainMointorInfo[0] == mainMointorInfo[1])
                    {
                        tmpLayoutEAimg = "EAlayoutImgHorizontal\\";
                    }
                    else
                    {
                        tmpLayoutEAimg = "EAlayoutImgVertical\\";
                    }
                }
                else
                {
                    CalMonitorLocation monitorLocation = new CalMonitorLocation();
                    int[] appInMonitorInfo = monitorLocation.GetSpecificMonitorInfo(monitorIndex);
                    if (appInMonitorInfo[0] > appInMonitorInfo[1]) //width > heught
                    {
                        tmpLayoutEAimg = "EAlayoutImgHorizontal\\";
                    }
                    else if (appInMonitorInfo[0] == appInMonitorInfo[1])
                    {
                        tmpLayoutEAimg = "EAlayoutImgHorizontal\\";
                    }
                    else
                    {
                        tmpLayoutEAimg = "EAlayoutImgVertical\\";
                    }
                }

                if (!string.IsNullOrEmpty(tmpLayoutEAimg))
                {
                    layoutOrientation[monitorIndex] = tmpLayoutEAimg;
                }
            }
        }

        public static void InitOrientation()
        {
            if (ClassMonitorControllerBase.GetInstance().MonitorInfos != null)
            {
                // Creates one null slot per monitor and discards earlier orientations. If
                // MonitorInfos is null, the old array is kept.
                layoutOrientation = new string[ClassMonitorControllerBase.GetInstance().MonitorInfos.Length];
            }      
        }

        //Disable EA if the current application is included in NoGapAppMapping 
        public static List<string> NoGapAppMapping = new List<string> { "Microsoft Office", "Microsoft Visual Studio", "SourceTree" , "Teams" , "Notepad++" , "LINE", "Torritix Peripheral Manager" , "WWAHost" , "mspaint" , "wordpad", "7zFM"}; 
    }

    /// <summary>
    /// Holds the layout-change telemetry for one monitor. After Initial, the list has one entry per
    /// monitor, indexed like MonitorInfos.
    /// </summary>
    public class TelemetryEAInfo
    {
        public string ModelName = "";
        public string ServiceTag = "";
        public bool IsChangeLayout = false;
        public int preActiveLayout = 0;
        public int newActiveLayout = 0;

        public static void Initial()
        {
            try
            {
                // The list is replaced before MonitorInfos is read. If MonitorInfos is null, the
                // resulting exception is logged and an empty list remains.
                ClassEASetting.TelemetryEAInfos = new List<TelemetryEAInfo>();
                if (ClassMonitorControllerBase.GetInstance().MonitorInfos.Length != 0)
                {
                    for (int monitorCount = 0; monitorCount < ClassMonitorControllerBase.GetInstance().MonitorInfos.Length; monitorCount++)
                    {
                        TelemetryEAInfo thisInfo = new TelemetryEAInfo();
                        ClassEASetting.TelemetryEAInfos.Add(thisInfo);
                    }

                }
            }
            catch (Exception ex)
            {
                Logger.LogLine(LogLevel.Official, "[TelemetryEAInfo Initial]" + ex.ToString());
            }
        }
    }
}
