/*
 * Watches the mouse and, after the cursor pauses on the edge strip of a monitor that has
 * auto-switch USB enabled, writes 0xFF00 to VCP code 0xE7 of that monitor. Each mouse-move
 * callback restarts a one-shot timer. When the timer ticks without a further move, it launches a
 * background worker. The worker finds the cursor's monitor, checks its capabilities, settings and
 * picture-by-picture layout, and picks which edge counts. The static
 * MISCLibrary.IgnoreAutoSwitchUSB flag, guarded by MISCLibrary.LockAutoSwitchUSB, blocks new ticks
 * and a second write while one is under way. Init must run before the first tick, and
 * InvalidateRegisterCallbackStatus decides whether mouse-move callbacks are attached at all.
 */
using DorreTia;
using DorreTia.Monitor;
using DorreTia.UISetting;
using DorreTia.Utility;
using DDMExtension.Utility;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Reflection;
using System.Windows.Threading;

namespace DDMextension.BackGroundWorker
{
    public class AutoSwitchUSBService
    {
        /// <summary>
        /// Width in pixels of the edge strip tested by the border checks; with 2, only the two
        /// outermost pixel columns or rows of a side count.
        /// </summary>
        const int MARGIN = 2;
        /// <summary>
        /// Delay in milliseconds that must pass without another mouse-move restart before the
        /// worker is started.
        /// </summary>
        const int INTERVAL = 1500;
        private const int RECT_SHIFT = 0;
        /// <summary>
        /// Source of the mouse engine used to attach MouseMovedEx; it is assigned only through
        /// InvalidateRegisterCallbackStatus.
        /// </summary>
        private DDMExtension.ApplicationStartUp mainForm;
        BackgroundWorker bw;
        System.Windows.Forms.Timer timer;
        /// <summary>
        /// When true, ticks and StartTimer start no work and bw_DoWork returns at once.
        /// </summary>
        bool bStop = false;
        /// <summary>
        /// Last session switch reason stored by SessionSwitch; it starts as unlock so the worker
        /// acts normally before any switch event arrives.
        /// </summary>
        Microsoft.Win32.SessionSwitchReason m_ssr = Microsoft.Win32.SessionSwitchReason.SessionUnlock;

        public AutoSwitchUSBService()
        { }

        /// <summary>
        /// Builds the worker and the timer and subscribes to session switch events without starting
        /// the timer; it must run before the first tick, because TimerEventProcessor uses bw
        /// without a null check.
        /// </summary>
        internal void Init()
        {
            bw = new BackgroundWorker();
            bw.DoWork += new System.ComponentModel.DoWorkEventHandler(bw_DoWork);
            bw.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(bw_RunWorkerCompleted);
            bw.WorkerSupportsCancellation = true;

            timer = new System.Windows.Forms.Timer();
            timer.Interval = INTERVAL;        
            timer.Tag = "timerMouseStop";
            timer.Tick += new EventHandler(TimerEventProcessor);
            bStop = false;
            InitEvents();

        }

        private void InitEvents()
        {
            // The handler only stores the reason, which bw_DoWork reads on its next run.
            Microsoft.Win32.SystemEvents.SessionSwitch += new Microsoft.Win32.SessionSwitchEventHandler(SessionSwitch);
        }

        /// <summary>
        /// Rebuilds the timer when UnregisterTimer has cleared it, then starts it; stopping first
        /// makes the full INTERVAL count again from this call.
        /// </summary>
        public void RegisterTimer()
        {
            timer?.Stop();

            if (timer == null)
            {
                timer = new System.Windows.Forms.Timer();
                timer.Interval = INTERVAL;
                timer.Tag = "timerMouseStop"; 
                timer.Tick += new EventHandler(TimerEventProcessor);
            }

            timer?.Start();
        }

        /// <summary>
        /// After this, StartTimer and mouse moves do nothing until RegisterTimer builds a new
        /// timer.
        /// </summary>
        public void UnregisterTimer()
        {
            timer?.Stop();
            timer = null;
        }

        /// <summary>
        /// The timer is stopped on every tick, so each start yields at most one worker run. If the
        /// worker is still busy, bStop is set, or a switch is in progress, the tick is only logged
        /// and dropped.
        /// </summary>
        private void TimerEventProcessor(Object sender, EventArgs e)
        {
            System.Windows.Point p = DDMExtension.MouseEngine.GetMousePosition();

            timer.Stop();
            if ((!bStop && !bw.IsBusy) && !MISCLibrary.IgnoreAutoSwitchUSB)
                bw.RunWorkerAsync();
            else
            {
                Logger.LogLine(DorreTia.LogLevel.INFO, $"{this.GetType().Name} {MethodBase.GetCurrentMethod().Name}, bStop={bStop}, bw.IsBusy={bw.IsBusy}, MISCLibrary.IgnoreAutoSwitchUSB={MISCLibrary.IgnoreAutoSwitchUSB}");
            }       


        }
        /// <summary>
        /// Called for every mouse move: stopping and starting again restarts the countdown, so the
        /// tick comes only after INTERVAL ms with no further move. With bStop or
        /// IgnoreAutoSwitchUSB set, the timer is left stopped.
        /// </summary>
        public void StartTimer()
        {
            if (timer != null)
            {
                timer.Stop();
                if (bStop)
                    return;
                else if (MISCLibrary.IgnoreAutoSwitchUSB)
                    return;

                timer.Start();
            }

        }

        /// <summary>
        /// Tests only the rectangle's top-left corner. It is true when that corner lies inside some
        /// monitor but outside the same monitor inset by the given margins. The monitor width here
        /// is right minus left, so the pixel column at rcMonitor.right falls outside both
        /// rectangles. Any exception yields false.
        /// </summary>
        private bool IsRectInsideBorder(Rectangle rect, int iBorderLeft, int iBorderTop, int iBorderRight, int iBorderBottom)
        {
            bool bRet = false;
            
            try
            {
                foreach (ClassMonitorControllerBase.MonitorInfoEx rInfo in ClassMonitorControllerBase.GetInstance().MonitorHandle_info)
                {
                    Rectangle rBig = new Rectangle();
                    Rectangle rSmall = new Rectangle();

                    rBig.X = rInfo.rcMonitor.left;
                    rBig.Y = rInfo.rcMonitor.top;
                    rBig.Width = rInfo.rcMonitor.right - rInfo.rcMonitor.left;
                    rBig.Height = rInfo.rcMonitor.bottom - rInfo.rcMonitor.top;

                    rSmall.X = rInfo.rcMonitor.left + iBorderLeft;
                    rSmall.Y = rInfo.rcMonitor.top + iBorderTop;
                    rSmall.Width = rInfo.rcMonitor.right - iBorderRight - rSmall.X;
                    rSmall.Height = rInfo.rcMonitor.bottom - iBorderBottom - rSmall.Y;

                    if (rBig.Contains(new Point(rect.X, rect.Y)) && !rSmall.Contains(new Point(rect.X, rect.Y)))
                    {
                        bRet = true;
                        Logger.LogLine(LogLevel.INFO, $"{this.GetType().Name} {MethodBase.GetCurrentMethod().Name} isInside, rBig=[{rBig.X}, {rBig.Y}, {rBig.Width}, {rBig.Height}], rSmall=[{rSmall.X}, {rSmall.Y}, {rSmall.Width}, {rSmall.Height}], rect=[{rect.X}, {rect.Y}, {rect.Width}, {rect.Height}]");
                        break;
                    }

                }
            }
            catch { }
            return bRet;
        }

        // OUTSIDE
        private bool IsRectInsideBorder(System.Windows.Point p, int iBorderLeft, int iBorderTop, int iBorderRight, int iBorderBottom)
        {
            // True when the cursor lies on some monitor but inside the strip along a side whose
            // margin is positive; sides with a zero margin add no strip. Example: with rcMonitor
            // left 0, right 1920 and all margins 2, rBig spans x 0..1920 and rSmall spans x
            // 2..1918, so x values 0, 1, 1919 and 1920 count. The first matching monitor ends the
            // search, and an exception yields false.
            bool bRet = false;

            try
            {
                foreach (ClassMonitorControllerBase.MonitorInfoEx rInfo in ClassMonitorControllerBase.GetInstance().MonitorHandle_info)
                {
                    Rectangle rBig = new Rectangle();
                    Rectangle rSmall = new Rectangle();

                    rBig.X = rInfo.rcMonitor.left;
                    rBig.Y = rInfo.rcMonitor.top;
                    // Adding 1 makes rBig include the pixel at rcMonitor.right and
                    // rcMonitor.bottom, since Rectangle.Contains excludes X + Width and Y +
                    // Height.
                    rBig.Width = rInfo.rcMonitor.right - rInfo.rcMonitor.left + 1;
                    rBig.Height = rInfo.rcMonitor.bottom - rInfo.rcMonitor.top + 1;

                    int iBorder = 0;
                    // Rectangle is a struct, so rSmall starts as a copy of rBig and is then shrunk
                    // one side at a time.
                    rSmall = rBig;
                    if (iBorderLeft > 0)
                    {
                        iBorder = iBorderLeft;
                        rSmall.X += iBorder;
                        rSmall.Width -= iBorder;
                    }
                    if (iBorderRight > 0)
                    {
                        iBorder = iBorderRight;
                        rSmall.Width -= iBorder;
                    }
                    if (iBorderTop > 0)
                    {
                        iBorder = iBorderTop;
                        rSmall.Y += iBorder;
                        rSmall.Height -= iBorder;
                    }
                    if (iBorderBottom > 0)
                    {
                        iBorder = iBorderBottom;
                        rSmall.Height -= iBorder;
                    }                    

                    // Fractional cursor coordinates are truncated toward zero before the test.
                    Point pMouse = new Point((int)p.X, (int)p.Y);

                    Logger.LogLine(LogLevel.INFO, $"{this.GetType().Name} {MethodBase.GetCurrentMethod().Name} isInside, rBig=[{rBig.X}, {rBig.Y}, {rBig.Right}, {rBig.Bottom}], rSmall=[{rSmall.X}, {rSmall.Y}, {rSmall.Right}, {rSmall.Bottom}], mouse=[{pMouse.X}, {pMouse.Y}]");

                    // OUTSIDE
                    if (rBig.Contains(pMouse) && !rSmall.Contains(pMouse))
                    {
                        bRet = true;
                        break;
                    }
                }
            }
            catch { }
            return bRet;
        }

        // OUTSIDE
        private bool IsPointInsideBorder2(System.Windows.Point p, int iBorderLeft, int iBorderTop, int iBorderRight, int iBorderBottom)
        {
            bool bRet = false;

            try
            {
                foreach (ClassMonitorControllerBase.MonitorInfoEx rInfo in ClassMonitorControllerBase.GetInstance().MonitorHandle_info)
                {
                }
            }
            catch { }
            return bRet;
        }

        private void bw_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if (bStop)
            {
            }
        }

        /// <summary>
        /// Returns the position in MonitorInfos of the entry whose deviceName equals the name of
        /// the Windows Forms screen holding the cursor. It returns -1 when there are no infos,
        /// nothing matches, or an exception occurs. Screen bounds are made inclusive: a screen at X
        /// 1920 with width 2560 gets right 4479, so x 4479 matches and x 4480 does not.
        /// </summary>
        private int FindAppInMonitorID_Fast(System.Windows.Point p)
        {
            Logger.LogLine(LogLevel.INFO, "Mouse = " + p.X.ToString() + " " + p.Y.ToString());

            if (ClassMonitorControllerBase.GetInstance().MonitorInfos == null)
                return -1;

            if (ClassMonitorControllerBase.GetInstance().MonitorInfos.Length == 0)
                return -1;

            try
            {
                System.Windows.Forms.Screen[] screens = System.Windows.Forms.Screen.AllScreens;
                foreach (var item in screens)
                {
                    // Restarts for each screen, so it counts positions within MonitorInfos, not
                    // screens.
                    int number = 0;

                    ClassMonitorControllerBase.Rect MonRec = new ClassMonitorControllerBase.Rect();
                    MonRec.left = item.Bounds.X;
                    MonRec.top = item.Bounds.Y;
                    MonRec.right = MonRec.left + item.Bounds.Width - 1;
                    MonRec.bottom = MonRec.top + item.Bounds.Height - 1;
                    string szDeviceName = item.DeviceName;
                    Logger.LogLine(LogLevel.INFO, $"{szDeviceName} MonRec (left top right bottom) = ({MonRec.left} {MonRec.top} {MonRec.right} {MonRec.bottom})");

                    foreach (MonitorInfo mi in ClassMonitorControllerBase.GetInstance().MonitorInfos)
                    {
                        Logger.LogLine(LogLevel.INFO, $"mi.Index={mi.Index}, mi.deviceName={mi.deviceName}");
                        if (szDeviceName.Equals(mi.deviceName))
                        {
                            if ((p.X >= MonRec.left) && (p.X <= MonRec.right) && (p.Y >= MonRec.top) && (p.Y <= MonRec.bottom))
                            {
                                return number;
                            }
                        }
                        // Incremented for every entry, matched or not, so it always equals the
                        // loop position.
                        number++;
                    }
                }
            }
            catch (Exception e)
            {
                Logger.LogLine(LogLevel.ERROR, $"FindAppInMonitorID_Fast error: " + e.Message);
            }
            return -1;
        }

        /// <summary>
        /// Picks the MonitorInfos position whose monitor overlaps rect most, scoring each overlap
        /// by the intersection's width plus height. It returns -1 when there are no infos, no
        /// overlap, or an exception.
        /// </summary>
        private int FindAppInMonitorID_Fast(System.Drawing.Rectangle rect)
        {
            int iMaxIntersectArea = -1;
            int iWDDMMonIdx = -1;

            if (ClassMonitorControllerBase.GetInstance().MonitorInfos == null)
                return iWDDMMonIdx;

            if (ClassMonitorControllerBase.GetInstance().MonitorInfos.Length == 0)
                return iWDDMMonIdx;

            Rectangle rBig = new Rectangle(rect.X, rect.Y, rect.Width, rect.Height);
            Rectangle rSmall = new Rectangle();
            try
            {
                foreach (var scrInfo in ClassMonitorControllerBase.GetInstance().MonitorHandle_info)
                {
                    int iNumber = 0;

                    // The device name is a fixed char buffer, so its trailing NUL padding is
                    // removed before matching.
                    string szDevice = new string(scrInfo.szDevice).Trim('\0');                     

                    foreach (MonitorInfo mi in ClassMonitorControllerBase.GetInstance().MonitorInfos)
                    {                            
                        // Whether an entry belongs to this monitor is decided by
                        // CalMonitorLocation.ContainsWholeNumber, given the device name and the
                        // entry's Index as text.
                        if (CalMonitorLocation.ContainsWholeNumber(szDevice, mi.Index.ToString()))
                        {
                            Rectangle r1 = new Rectangle(scrInfo.rcMonitor.left, scrInfo.rcMonitor.top, scrInfo.rcMonitor.right - scrInfo.rcMonitor.left, scrInfo.rcMonitor.bottom - scrInfo.rcMonitor.top);
                            if (rBig.IntersectsWith(r1))
                            {
                                rSmall = Rectangle.Intersect(rBig, r1);
                                int iArea = rSmall.Width + rSmall.Height;
                                // Not-less-than, so on equal scores the later match wins; the
                                // starting value of -1 lets the first overlap be taken.
                                if (!(iArea < iMaxIntersectArea))
                                {
                                    iMaxIntersectArea = iArea;
                                    iWDDMMonIdx = iNumber;
                                }
                            }
                            else
                            {
                                Logger.LogLine(LogLevel.INFO, $"{"MISCEX"} {MethodBase.GetCurrentMethod().Name} IntersectsWith=false, MonRec.X={r1.X}, MonRec.Y={r1.Y}, MonRec.Width={r1.Width}, MonRec.Height={r1.Height}");
                            }
                        }

                        iNumber++;
                    }
                }                

                return iWDDMMonIdx;  
            }
            catch (Exception e)
            {
                TryCacheLogger.LogLine("FindAppMonitor error: " + e.Message);
                return iWDDMMonIdx;
            }
        }

        /// <summary>
        /// Runs on a thread pool thread started by a tick, and each failed step ends the run. First
        /// it finds the cursor's MonitorInfos entry and requires a hotkey setting, E9 in the
        /// capabilities and no iMST. Then it requires the cursor in an edge strip, network KVM off
        /// and auto-switch on for the model and service tag. Finally it checks the
        /// picture-by-picture layout and writes the command.
        /// </summary>
        private void bw_DoWork(object sender, DoWorkEventArgs e)
        {
            if (bStop)
                return;

            System.Windows.Point p = DDMExtension.MouseEngine.GetMousePosition();

            bool bSessionLock = (m_ssr == Microsoft.Win32.SessionSwitchReason.SessionLock);
            // While the session is locked, a cursor position of exactly (0,0) is not acted on.
            if (bSessionLock && (p.X == 0.0 && p.Y == 0.0) )
            {
            }
            else
            {
                int iDDMinMonitorIdx = FindAppInMonitorID_Fast(p);
                // Tested against every monitor with a strip on all four sides; the side-specific
                // checks further down decide which single edge applies.
                bool isInsideBorder = IsRectInsideBorder(p, MARGIN, MARGIN, MARGIN, MARGIN);
                Rectangle monitorArea = new Rectangle();
                int iMonitorIndexAtPosition = FindMonitorIndexAtPosition(p, ref monitorArea);
                Logger.LogLine(LogLevel.INFO, $"{this.GetType().Name} bw_DoWork, DDMinMonitorIdx = {iDDMinMonitorIdx}, isInsideBorder = {isInsideBorder}");

                if (iDDMinMonitorIdx < 0)
                    return;

                // The index came from a separate read of MonitorInfos, so it is checked again
                // against the array read here before use.
                MonitorInfo[] infos = ClassMonitorControllerBase.GetInstance()?.MonitorInfos;
                if (infos == null)
                {
                    Logger.LogLine(LogLevel.INFO, $"{this.GetType().Name} {MethodBase.GetCurrentMethod().Name}, infos == null");
                    return;
                }
                else if ((iDDMinMonitorIdx < 0) || (iDDMinMonitorIdx >= infos.Length))
                {
                    Logger.LogLine(LogLevel.INFO, $"{this.GetType().Name} {MethodBase.GetCurrentMethod().Name} DDMinMonitorIdx illegal, DDMinMonitorIdx={iDDMinMonitorIdx}, infos.Length={infos.Length}");
                    return;
                }

                MonitorInfo info = ClassMonitorControllerBase.GetInstance()?.MonitorInfos[iDDMinMonitorIdx];
                if (info == null)
                {
                    Logger.LogLine(LogLevel.INFO, $"{this.GetType().Name} {MethodBase.GetCurrentMethod().Name}, info == null");
                    return;
                }

                // Only the presence of a setting is required; its contents are not used here.
                HotkeySetting hs = ClassHotkeySetting.GetInstance().GetHotkeySetting(info);
                if (hs == null)
                {
                    Logger.LogLine(LogLevel.INFO, $"{this.GetType().Name} {MethodBase.GetCurrentMethod().Name}, hs == null");
                    return;
                }

                if (!info.CapsDataMap.ContainsKey("E9") || info.iMST)	// 20240119 if not support E9, skip switch
                {
                    return;
                }

                DDMSettingParams param = MonitorInfo.GetDDMSettingParams(info);
                bool bIsAutoSwitchUSB = DDMMonitorSettings.isAutoSwitchUSB(param.model, param.serviceTag);
                Logger.LogLine(LogLevel.INFO, $"{this.GetType().Name} {MethodBase.GetCurrentMethod().Name}, isInsideBorder={isInsideBorder}, DDMNetworkKVMSettings.isNetowrkKVMOn()={DDMNetworkKVMSettings.isNetowrkKVMOn()}, isAutoSwitchUSB={bIsAutoSwitchUSB}");


                // All three conditions must hold, and the settings are reread on each run, so a
                // change takes effect on the next tick.
                if (isInsideBorder && !DDMNetworkKVMSettings.isNetowrkKVMOn() && bIsAutoSwitchUSB)    
                {
                    int value = 0;
                    int id = 0;
                    CLI.GetVCP(info, DorreTia.Monitor.VcpTypes.PIPPBPMode, ref value, ref id);
                    Logger.LogLine(LogLevel.INFO, $"{this.GetType().Name} {MethodBase.GetCurrentMethod().Name} VcpTypes.PIPPBPMode={value}");

                    PIPPBPStructure pippbp;
                    // Only the low byte selects the layout entry; for example, a reading of 0x0124
                    // looks up key 0x24. Unknown values are logged and skipped.
                    if (InputSelectStructure.PIPPBPMode.TryGetValue(value& 0xFF, out pippbp))
                    {                        
                        // Only two-window layouts qualify, and modes 0x21 and 0x22 are excluded
                        // among them.
                        if ((pippbp.windowCount == 2) && (pippbp.mode != 0x21) && (pippbp.mode != 0x22))
                        {
                            CLI.GetVCP(info, DorreTia.Monitor.VcpTypes.InputSelect, ref value, ref id);
                            // The InputSelect reading decides, through MISCEX.IsVCP60HHLLSame,
                            // whether the cursor is treated as being in the main window; that
                            // choice selects the edge below.
                            bool bIsPointInMainWindow = MISCEX.IsVCP60HHLLSame(value);
                            Logger.LogLine(LogLevel.INFO, $"{this.GetType().Name} {MethodBase.GetCurrentMethod().Name} now={value}, bIsPointInMainWindow={bIsPointInMainWindow}");

                            int result = int.MinValue;
                            // Mode 0x2F uses the bottom strip for the main window and the top
                            // strip otherwise, while every other mode uses the right strip or the
                            // left strip. A hit sets result to 0xFF00; int.MinValue means no edge
                            // matched.
                            switch (pippbp.mode) {
                                case 0x2F:  // Dual QSBD, MIOO, Cross, DW-2700
                                    if (bIsPointInMainWindow)
                                    {
                                        if (IsRectInsideBorder(p, 0, 0, 0, MARGIN))  // RECT_BR
                                            result = 0xFF00;
                                    }
                                    else
                                    {
                                        if (IsRectInsideBorder(p, 0, MARGIN, 0, 0))  // RECT_TL
                                            result = 0xFF00;
                                    }
                                    break;
                                default:    
                                    if (bIsPointInMainWindow)
                                    {
                                        if (IsRectInsideBorder(p, 0, 0, MARGIN, 0))  // RECT_BL
                                            result = 0xFF00;
                                    }
                                    else
                                    {
                                        if (IsRectInsideBorder(p, MARGIN, 0, 0, 0))  // RECT_TR
                                            result = 0xFF00;
                                    }
                                    break;
                            }

                            if (result != int.MinValue)
                            {
                                // Checked once before and again inside the lock, so that when two
                                // runs race, the second sees the flag set by the first and
                                // returns.
                                if (MISCLibrary.IgnoreAutoSwitchUSB)
                                {
                                    Logger.LogLine(LogLevel.INFO, $"{this.GetType().Name} {MethodBase.GetCurrentMethod().Name} before lock, MISCLibrary.IgnoreAutoSwitchUSB = true, return");
                                    return;
                                }

                                lock (DorreTia.Utility.MISCLibrary.LockAutoSwitchUSB)
                                {
                                    if (MISCLibrary.IgnoreAutoSwitchUSB)
                                    {
                                        Logger.LogLine(LogLevel.INFO, $"{this.GetType().Name} {MethodBase.GetCurrentMethod().Name} after lock, MISCLibrary.IgnoreAutoSwitchUSB = true, return");
                                        return;
                                    }

                                    // While the flag is set, ticks and StartTimer skip work; the
                                    // finally block clears it even when the write throws.
                                    MISCLibrary.IgnoreAutoSwitchUSB = true;
                                    try
                                    {
                                        try
                                        {
											// Set for the writes and for one second after them,
											// then cleared.
											DDMExtension.ClassMainBackground.lockDisplaySettingsChanged = true;
                                            // Up to three write attempts, and the first success
                                            // ends the loop; a run where all three fail still goes
                                            // through both waits.
                                            int iAutoRetry = 3;
                                            for (int i = 0; i < iAutoRetry; i++)
                                            {
                                                Logger.LogLine(LogLevel.INFO, $"{this.GetType().Name} {MethodBase.GetCurrentMethod().Name} set VCPE7=0xFF00 IN, info.name={info.name}");
												bool bRet1 = DDMExtension.Utility.MISCEX.SetVCP(info, (DorreTia.Monitor.VcpTypes)0xE7, result);
												Logger.LogLine(LogLevel.INFO, $"{this.GetType().Name} {MethodBase.GetCurrentMethod().Name} set VCPE7=0xFF00 OUT, info.name={info.name}");
												if (!bRet1)
                                                {
                                                    Logger.LogLine(LogLevel.INFO, $"{this.GetType().Name} {MethodBase.GetCurrentMethod().Name} auto switch USB error, info.name={info.name}, retry={i}, set VCPE7={result}");
                                                }
                                                else
                                                {
                                                    Logger.LogLine(LogLevel.INFO, $"{this.GetType().Name} {MethodBase.GetCurrentMethod().Name} auto switch USB success, info.name={info.name}, retry={i}, set VCPE7={result}");
                                                    break;
                                                }
                                            }
                                            System.Threading.Thread.Sleep(1000);
											DDMExtension.ClassMainBackground.lockDisplaySettingsChanged = false;
                                            // These extra three seconds keep IgnoreAutoSwitchUSB
                                            // set, so ticks in roughly the four seconds after a
                                            // write are dropped and the monitor is not sent
                                            // another command right away.
                                            System.Threading.Thread.Sleep(3000);
                                        }
                                        catch (Exception ex)
                                        {
                                            Logger.LogLine(LogLevel.INFO, $"{this.GetType().Name} {MethodBase.GetCurrentMethod().Name} exception, e = {ex.Message}");
                                        }            
                                    }
                                    finally
                                    {
                                        MISCLibrary.IgnoreAutoSwitchUSB = false;
                                    }
                                }

                            }
                            else
                            {
                                Logger.LogLine(LogLevel.INFO, $"{this.GetType().Name} {MethodBase.GetCurrentMethod().Name} value == int.MinValue");
                            }
                        }
                    }
                    else
                    {
                        Logger.LogLine(LogLevel.INFO, $"{this.GetType().Name} {MethodBase.GetCurrentMethod().Name} TryGetValue error, now={value}");
                    }
                }
            }
        }

        private void SessionSwitch(object sender, Microsoft.Win32.SessionSwitchEventArgs e)
        {
            m_ssr = e.Reason;
        }

        /// <summary>
        /// Zeroes rcMonitor first so the caller never gets a leftover rectangle. It then sizes the
        /// path and mode arrays from GetDisplayConfigBufferSizes before QueryDisplayConfig fills
        /// them.
        /// </summary>
        private int FindMonitorIndexAtPosition(System.Windows.Point p, ref Rectangle rcMonitor)
        {
            int iRet = -1;
            rcMonitor.X = 0;
            rcMonitor.Y = 0;
            rcMonitor.Width = 0;
            rcMonitor.Height = 0;

            DorreTia.Utility.DisplayConfigStructure.DisplayConfigTopologyId topologyId = default;

            if (NativeMethods.GetDisplayConfigBufferSizes(DorreTia.Utility.DisplayConfigStructure.QueryDisplayFlags.QDC_ONLY_ACTIVE_PATHS, out var pathCount, out var modeCount) == DorreTia.Utility.DisplayConfigStructure.StatusCode.Success)
            {
                // Sized from the active path and mode counts reported just above;
                // QueryDisplayConfig updates both counts by ref.
                DorreTia.Utility.DisplayConfigStructure.DisplayConfigPathInfo[] pathInfos = new DorreTia.Utility.DisplayConfigStructure.DisplayConfigPathInfo[pathCount];
                DorreTia.Utility.DisplayConfigStructure.DisplayConfigModeInfo[] modeInfos = new DorreTia.Utility.DisplayConfigStructure.DisplayConfigModeInfo[modeCount];
                DorreTia.Utility.DisplayConfigStructure.StatusCode err = 0;

                err = NativeMethods.QueryDisplayConfig(DorreTia.Utility.DisplayConfigStructure.QueryDisplayFlags.QDC_DATABASE_CURRENT, ref pathCount, pathInfos, ref modeCount, modeInfos, ref topologyId);
                
                if (err == DorreTia.Utility.DisplayConfigStructure.StatusCode.Success)
                {
                    foreach (var item in pathInfos)
                    {
                    }

                }

            }
            return iRet;
        }


        /// <summary>
        /// True as soon as any monitor has auto-switch enabled in the settings, looked up by its
        /// name and the service tag parsed from its EDID. False when the list is null or empty.
        /// </summary>
        public bool IsAnyAutoSwitchUSBOn()
        {
            bool bRet = false;
            var infos = DDMExtension.Utility.MISCEX.GetMonitorInfos();
            if (infos != null)
            {
                foreach (var item in infos)
                {
                    string szServiceTag = new DorreTia.Utility.EDIDParser().GetServiceTag(item.edid);
                    bool bIsAutoSwitchUSB = DDMMonitorSettings.isAutoSwitchUSB(item.name, szServiceTag);	// 20240119

                    if (bIsAutoSwitchUSB)
                    {
                        bRet = true;
                        break;
                    }
                }

            }

            return bRet;
        }

        /// <summary>
        /// With network KVM on, mouse moves do not restart the timer, so no switch is attempted.
        /// </summary>
        private void MouseMovedEx(DDMExtension.MouseEngine.MSLLHOOKSTRUCT mouseStruct)
        {
            if (!DDMNetworkKVMSettings.isNetowrkKVMOn())
            {
                StartTimer();
            }
        }
        /// <summary>
        /// Re-evaluates whether MouseMovedEx should receive mouse moves, posting the work to the
        /// WPF dispatcher. It always unregisters first and registers again only if some monitor has
        /// auto-switch on. A null form keeps the previously stored one.
        /// </summary>
        public void InvalidateRegisterCallbackStatus(DDMExtension.ApplicationStartUp form = null)
        {
            if (form != null)
                mainForm = form;
            System.Windows.Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(async () =>
            {
                await mainForm?.mMouseEngine?.UnregisterCallback(DDMExtension.MouseEngine.CallbackType.WM_MOUSEMOVE, MouseMovedEx);

                if (IsAnyAutoSwitchUSBOn())
                {
                    await mainForm?.mMouseEngine?.RegisterCallback(DDMExtension.MouseEngine.CallbackType.WM_MOUSEMOVE, MouseMovedEx);
                }
            }));
        }

    }
}
