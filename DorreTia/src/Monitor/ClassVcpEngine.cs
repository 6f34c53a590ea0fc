/*
 * Reads and writes DDC/CI VCP feature codes on monitors in two ways: through the Windows monitor
 * configuration calls on a physical monitor handle, or as checksummed byte packets passed to the
 * SDK read and write methods. SetVCP and GetVCP first check the monitor's access level and the
 * display-change flag. They then call SetVCPwithHMonitor or GetVCPwithHMonitor, which serialize
 * bus traffic on one static lock, retry after random delays and write successful results into
 * VCPCacheHandler. After a transaction, callers update the monitor's preset mode and raise app
 * events. When a failure can't be explained by a display change, a brightness read probes the
 * link, and if that also fails a ChangetoLimitedSW job is sent. Static flags for VCP availability,
 * display changes and the SDK index gate these paths, and each flag has its own lock.
 */
using DorreTia.Communication;
using DorreTia.Utility;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading;
using System.Runtime.InteropServices;
using System.Diagnostics;
using System.Windows;

namespace DorreTia.Monitor
{
    public class ClassVcpEngine
    {
        #region 全局區域變數
        /// <summary>
        /// Every DDC/CI transaction in this class, native or SDK packet, runs under this lock. C#
        /// locks are reentrant, so nested calls such as SetVCPwithHMonitor reading PIPPBPMode back,
        /// or SDKSetDDCCI calling SDKGetDDCCI, enter again without deadlock.
        /// </summary>
        static Object lockVCP = new object();
        #endregion

        

        #region ConnectedSDKIndex   

        static object lockSDKIndex = new object();
        /// <summary>
        /// Starts at -1. This class only stores and returns the value, so its meaning is left to
        /// callers.
        /// </summary>
        private static int connectedSDKIndex = -1;

        /// <summary>
        /// Before Mode switch, should check with DP/Aux set.
        /// </summary>
        public static bool isUSBPassthroughFirst { get; set; } = false;
        public static bool isMMSOn { get; set; } = false;

        /// <summary>
		/// 判斷是否支援SDK
		/// </summary>
        /// <returns></returns>
        public static int GetConnectedSDKIndex()
        {
            // Reads under the same lock that SetConnectedSDKIndex holds while it assigns and logs,
            // so a reader never sees a value between those steps.
            lock (lockSDKIndex)
            {
                return connectedSDKIndex;
            }
        }

        public static void SetConnectedSDKIndex(int val)
        {
            lock (lockSDKIndex)
            {
                connectedSDKIndex = val;
                Logger.LogLine(LogLevel.Official, "[SetConnectedSDKIndex]: " + val);
            }
        }

        #endregion

        #region VCPAviable
        /// <summary>
        /// ddc_set, ddc_get and both SDK packet wrappers check this gate. While it is false they
        /// fail at once without touching the monitor, and SetVCP and GetVCP skip the brightness
        /// probe.
        /// </summary>
        public static bool isVCPAviable { get; set; } = false;
        static Object lockVCPAviable = new object();
        public static void SetVCPAviable(bool available)
        {
            lock (lockVCPAviable)
            {
                isVCPAviable = available;
                Logger.LogLine(LogLevel.Official, "[SetVCPAviable]: " + available);
            }
        }

        /// <summary>
        /// 判斷是否支援DDCCI
        /// </summary>
        /// <returns></returns>
        public static bool GetVCPAviable()
        {
            lock (lockVCPAviable)
            {
                return isVCPAviable;
            }
        }
        #endregion

        #region DisplaySettingsChanged
        //ADL2 API不會回報WM_DISPLAYCHANGE message, 因此直接讀取system value
        public static bool isDisplaySettingsChanged { get; set; } = false;
        static Object lockDisplaySettingsChanged = new object();
        /// <summary>
        /// While this is true, SetVCP skips the write and only logs. SetVCP and GetVCP also skip
        /// checkDDCCIconnect, so a failure during a display change is not treated as a lost DDC/CI
        /// link.
        /// </summary>
        public static void SetDisplaySettingsChanged(bool changed)
        {
            lock (lockDisplaySettingsChanged)
            {
                isDisplaySettingsChanged = changed;
                Logger.LogLine(LogLevel.Official, "[SetDisplaySettingsChanged]: " + changed);
            }
        }

        /// <summary>
        /// 判斷顯示設定是否變更
        /// </summary>
        /// <returns></returns>
        public static bool GetDisplaySettingsChanged()
        {
            lock (lockDisplaySettingsChanged)
            {
                return isDisplaySettingsChanged;
            }
        }
        #endregion

        #region 設定顯示器DDC/CI (refernece method)
        ///「監視器配置功能(Monitor Conﬁguration)」API定義
        ///作用：設定指定顯示器用
        ///傳入值：開啟的顯示器Handle、VCP Code碼(10進位)與欲設定值
        ///傳出值：true為成功，false為失敗
        private static bool ddc_set(IntPtr hMonitor, byte vcpCode, uint value)
        {
            // Availability is checked on every call, so a flag cleared by another thread also
            // stops the remaining attempts of a retry loop already under way.
            if (GetVCPAviable() == true)
            {
                // This only logs a warning. The call still goes ahead and blocks the UI thread for
                // the whole bus transaction.
                if (Thread.CurrentThread == Application.Current.Dispatcher.Thread)
                    Logger.LogLine(LogLevel.Debug, "[SetVCP] warning: SetVCP in UI thread, vcpcode:" + vcpCode);

                bool res = NativeMethods.SetVCPFeature(hMonitor, vcpCode, value); //refresh rate 1秒打約43次, 1次約22ms

                if (res == false)
                {
                    // The error code is taken straight after the failed call, before the sleep and
                    // logging that follow.
                    int err = Marshal.GetLastWin32Error(); //get error code
                    // A failed attempt always pauses 100 ms here, before the caller's random retry
                    // delay. Each failure therefore costs at least 100 ms plus that delay.
                    Thread.Sleep(100);
                    Logger.LogLine(LogLevel.Debug, string.Format("[SetVCP] Fail: SetVCPFeature Fail, vcpcode:{0}, value:{1}, last error=0x{2}", vcpCode, value, err.ToString("X")));
                }

                return res;
            }
            else
            {
                Logger.LogLine(LogLevel.Debug, "[SetVCP] Fail: GetVCPAviable false, vcpcode:" + vcpCode);
                return false;
            }
        }

        ///「監視器配置功能(Monitor Conﬁguration)」API定義
        ///作用：取得指定顯示器用
        ///傳入值：開啟的顯示器Handle、VCP Code碼(10進位)與傳出VCPValue結構
        ///傳出值：true為成功，false為失敗
        private static bool ddc_get(IntPtr hMonitor, byte vcpCode, ref int now, ref int max)
        {
            if (GetVCPAviable() == true)
            {               
                if (Thread.CurrentThread == Application.Current.Dispatcher.Thread)
                    Logger.LogLine(LogLevel.Debug, "[GetVCP] warning: GetVCP in UI thread, vcpcode:" + vcpCode);

                // Only a starting value for the native call to fill in. It is not passed back to
                // callers.
                NativeStructures.MC_VCP_CODE_TYPE retrievedCodeType = NativeStructures.MC_VCP_CODE_TYPE.MC_MOMENTARY;
                bool res = NativeMethods.GetVCPFeatureAndVCPFeatureReply(hMonitor, vcpCode, ref retrievedCodeType, ref now, ref max); //refresh rate 1秒打約43次, 1次約22ms

                if (res == false)
                {
                    int err = Marshal.GetLastWin32Error(); //get error code
                    Thread.Sleep(100);
                    Logger.LogLine(LogLevel.Debug, string.Format("[GetVCP] Fail: GetVCP Fail, vcpcode:{0}, last error=0x{1}", vcpCode, err.ToString("X")));
                }

                return res;
            }
            else
            {
                Logger.LogLine(LogLevel.Debug, "[GetVCP] Fail: GetVCPAviable false, vcpcode:" + vcpCode);
                // Only this branch zeroes now and max. After a native failure they keep whatever
                // the native call left in them.
                now = max = 0;
                return false;
            }
        }
        #endregion

        #region 設定顯示器DDC/CI
        private static int cntSetVCPFail = 0;
        private static int cntGetVCPFail = 0;

        /// <summary>
        /// retrytime counts extra attempts after the first, so the default of 3 allows up to 4
        /// writes. With isForced false, the cached Now is compared first: a cached 50 and a value
        /// of 50 return true with no bus traffic.
        /// </summary>
        public static bool SetVCP(MonitorInfo info, VcpTypes vcpcode, int value, int retrytime = 3, bool isForced = true)
        {
            //Only send when value1 != value2, unless it is a forced command
            if (!isForced)
            {
                int cachedValue = info.vcpValues.GetVCPValue(vcpcode).Now;
                if (cachedValue == value)
                    return true;
            }

            if (Thread.CurrentThread == Application.Current.Dispatcher.Thread)
                Logger.LogLine(LogLevel.Debug, "[SetVCP] warning: SetVCP in UI thread, vcpcode:" + vcpcode);
            // A monitor below FullAccess is refused before any bus access, and no link probe runs
            // for it.
            if (info.bLimitedSW != LimitedSWType.FullAccess)
            {
                Logger.LogLine(LogLevel.Official, "[SetVCP]" + info.name + " is LimitedSW: " + vcpcode + ", return false");
                return false;
            }

            bool res = false;
            if (GetDisplaySettingsChanged() == false)
            {
                res = SetVCPwithHMonitor(info.PhysicalMonitor, vcpcode, value, retrytime);
            }
            else
            {
                Logger.LogLine(LogLevel.Official, string.Format("[SetVCP] GetDisplaySettingsChanged:{0}, skip setvcp {1} to {2}", GetDisplaySettingsChanged(), vcpcode, value));
            }

            // A failure starts the brightness probe only while DDC/CI is still marked available
            // and no display change is pending. A success instead runs the cache and event updates
            // below.
            if (res == false && GetVCPAviable() == true && GetDisplaySettingsChanged() == false) //待機時切電腦，此時先收到WM_DISPLAYCHANGE才收到WM_POWERBROADCAST(Resume)，會誤判斷成DDC/CI掉線
            {
                checkDDCCIconnect(info, vcpcode);
            }
            else if (res)
            {
                // For the three color-space codes, FindColorE2Code maps the written value to a
                // preset code. When a code is found it is cached under VCP 0xE2 with int.MinValue
                // as max. PresetMode takes the result even when it is -1.
                if (vcpcode == VcpTypes.ColorSpaceDC || vcpcode == VcpTypes.ColorSpaceF0 || vcpcode == VcpTypes.ColorSpace14)
                {
                    int E2code = ColorPresetModeStruct.FindColorE2Code(info, vcpcode, value);
                    if (E2code != -1)
                        new VCPCacheHandler().SetVCPCache(info.PhysicalMonitor, (VcpTypes)0xE2, E2code, int.MinValue);
                    info.ColorInfos.PresetMode = E2code;
                }

                // GamingWidgetsControls values 0x41 to 0x46 become the preset directly. For
                // example, writing 0x43 sets PresetMode to 0x43, and the event below then fires
                // with 0x43.
                if (vcpcode == VcpTypes.GamingWidgetsControls && value >= 0x41 && value <= 0x46)
                {
                    info.ColorInfos.PresetMode = value;
                }

                // idx is -1 when info is not found in the monitorInfos array. It is passed as the
                // event argument for PresetMode_Updated.
                int idx = Array.IndexOf(ClassMonitorInfo.GetInstance().monitorInfos, info);
                if (vcpcode == VcpTypes.RestoreFactoryColorDefaults) //0x8
                    MISCLibrary.SendTargetJobEvent(TargetJob.PresetMode_Updated, vcpcode, idx);
                // PresetMode_change carries the raw written value, not the mapped preset code. It
                // also fires for GamingWidgetsControls values 0xA1 to 0xA3, which leave PresetMode
                // unchanged above.
                if (vcpcode == VcpTypes.ColorSpaceDC || vcpcode == VcpTypes.ColorSpaceF0 || vcpcode == VcpTypes.ColorSpace14
                    || (vcpcode == VcpTypes.GamingWidgetsControls && ((value >= 0x41 && value <= 0x46) || (value >= 0xa1 && value <= 0xa3))) ||
                    vcpcode == VcpTypes.RestoreFactoryColorDefaults)
                    MISCLibrary.SendTargetJobEvent(TargetJob.PresetMode_change, VcpTypes.None, value);

                // A factory reset of luminance and contrast, or of all settings, is reported as a
                // manual adjustment of this monitor.
                if (vcpcode == VcpTypes.RestoreFactoryLuminanceContrastDefaults || vcpcode == VcpTypes.RestoreFactoryDefaults)
                    MISCLibrary.SendAdjustedByManualEvent(info);

            }

            return res;
        }

        /// <summary>
        /// The default retrytime of 1 allows up to two reads. Unlike SetVCP, this path reads even
        /// while a display change is pending; the change only suppresses the link probe.
        /// </summary>
        public static bool GetVCP(MonitorInfo info, VcpTypes vcpcode, ref int now, ref int max, int retrytime = 1)
        {
            if (Thread.CurrentThread == Application.Current.Dispatcher.Thread)
                Logger.LogLine(LogLevel.Debug, "[GetVCP] warning: GetVCP in UI thread, vcpcode:" + vcpcode);
            if (info.bLimitedSW != LimitedSWType.FullAccess)
            {
                Logger.LogLine(LogLevel.Debug, "[GetVCP]" + info.name + " is LimitedSW: " + vcpcode + ", return false");
                return false;
            }

            bool res = GetVCPwithHMonitor(info.PhysicalMonitor, vcpcode, ref now, ref max, retrytime);

            if (res == false && GetVCPAviable() == true && GetDisplaySettingsChanged() == false) //待機時切電腦，此時先收到WM_DISPLAYCHANGE才收到WM_POWERBROADCAST(Resume)，會誤判斷成DDC/CI掉線
            {
                checkDDCCIconnect(info, vcpcode);
            }

            // This test runs after the link check and looks only at the value in now, not at res.
            // Color-space codes, RestoreFactoryColorDefaults, and GamingWidgetsControls readings
            // of 0x41 to 0x46 or 0xA1 to 0xA3 all set PresetMode to the raw reading and broadcast
            // it.
            if (vcpcode == VcpTypes.ColorSpaceDC || vcpcode == VcpTypes.ColorSpaceF0 || vcpcode == VcpTypes.ColorSpace14 
                || (vcpcode == VcpTypes.GamingWidgetsControls && ((now >= 0x41 && now <= 0x46) || (now >= 0xa1 && now <= 0xa3)) ) ||
                vcpcode == VcpTypes.RestoreFactoryColorDefaults)
            {
                info.ColorInfos.PresetMode = now;
                MISCLibrary.SendTargetJobEvent(TargetJob.PresetMode_change, VcpTypes.None, now);
            }

            return res;
        }

        /// <summary>
        /// The lock is held for the whole sequence, including the sleeps and any follow-up read, so
        /// other DDC/CI calls wait at least 100 ms after each write. Exceptions are logged and
        /// returned as false.
        /// </summary>
        public static bool SetVCPwithHMonitor(IntPtr hMonitor, VcpTypes vcpcode, int value, int retrytime = 3)
        {
            try
            {
                lock (lockVCP)
                {
                    Logger.LogLine(LogLevel.Debug, string.Format("[SetVCPwithHMonitor]vcp:{0}, value:{1} ", vcpcode, value));
                    // The byte cast keeps only the low 8 bits of the enum value. The uint cast
                    // wraps negative values, so -1 becomes 0xFFFFFFFF.
                    bool res = ddc_set(hMonitor, (byte)vcpcode, (uint)value);
                    int cnt = retrytime;

                    // Worked case: with retrytime 3 and every attempt failing, ddc_set runs 1 + 3
                    // = 4 times and the log shows cnt as 2, 1 and 0.
                    while (res == false && cnt > 0)
                    {
                        int retryDelay = MISCLibrary.GenerateRandomRetryValue(); //sleep to another timeslot
                        Thread.Sleep(retryDelay);
                        res = ddc_set(hMonitor, (byte)vcpcode, (uint)value);

                        cnt = cnt - 1;
                        Logger.LogLine(LogLevel.Debug, "[SetVCPwithHMonitor] retrytime:" + cnt + " " + res + ":" + vcpcode + ", val:" + value);
                    }

                    if (res == true)
                    {
                        // The cache changes only on success, so a failed write leaves the earlier
                        // cached value in place.
                        VCPCacheHandler handler = new VCPCacheHandler();
                        handler.SetVCPCache(hMonitor, vcpcode, value);
                    }

                    // Every write pauses a fixed 100 ms here, whether it succeeded or not, while
                    // still holding the lock.
                    Thread.Sleep(100);

                    if (vcpcode == VcpTypes.InputSelect)
                    {
                        if (MISCLibrary.CheckIfiMSTOn(hMonitor) == true)
                        {
                           // Only the low byte of the input value is matched. The listed codes
                           // leave the monitor list alone, and any other input raises ForceRescan.
                           // For example, 0x0113 has low byte 0x13, so no rescan is raised.
                           switch(value & 0xFF)
                            {
                                case 0x0F:
                                case 0x13: //DP1
                                case 0x17: //DP2
                                case 0x19: //DP3
                                case 0x1A: //DP4
                                case 0x1B: //DP5
                                case 0x1C: //DP6
                                case 0x1D: //DP7
                                case 0x1E:
                                    break;
                                default:
                                    ClassMessage.sendMessage2WPF(TargetJob.ForceRescan, 0, 0, null); //rescan monitor
                                    break;
                            }      
                        }
                    }
                    else if (vcpcode == VcpTypes.PIPPBPMode && value != 1 && value != 2 && InputSelectStructure.PIPPBPMode.ContainsKey(value))
                    {
                        // This branch is for PIPPBPMode values other than 1 and 2 that appear in
                        // InputSelectStructure.PIPPBPMode. After 100 ms the mode is read back, and
                        // the UI is closed unless both the written and the read value are 33 or
                        // 34. Writing 33 and reading 34 keeps it open; writing 33 and reading 1
                        // closes it.
                        Thread.Sleep(100);
                        int now = 0;
                        int max = 0;
                        GetVCPwithHMonitor(hMonitor, VcpTypes.PIPPBPMode, ref now, ref max);
                        if ((((now == 33) || (now == 34)) && ((value == 33) || (value == 34))) == false)
                        {
                            //If not in FW, should send msg to close UI
                            closeUI();
                        }
                    }
                    else if (vcpcode == VcpTypes.PIPPBPVideoSwap && value == 2)
                    {
                        // Writing PIPPBPVideoSwap with value 2 holds the lock for one more second
                        // before returning.
                        Thread.Sleep(1000); //FW specific, should sleep for some ms
                    }

                    // After InputSelect, PIPPBPVideoSwap or codes 0xE7 to 0xE9,
                    // MISCLibrary.IsAnyKeyPressed is called and its result is discarded.
                    switch (vcpcode)
                    {
                        case VcpTypes.InputSelect:
                        case VcpTypes.PIPPBPVideoSwap:
                        case (VcpTypes)0xE7:
                        case (VcpTypes)0xE8:
                        case (VcpTypes)0xE9:
                            MISCLibrary.IsAnyKeyPressed();
                            break;
                    }
                    
                    return res;
                    
                }
            }
            catch (Exception ex)
            {
                Logger.LogLine(LogLevel.Debug, "[SetVCPwithHMonitor] " + ex);
                return false;
            }
        }

        /// <summary>
        /// Mirrors SetVCPwithHMonitor for reads, under the same lock, and returns false on any
        /// exception. A success caches both now and max. The first OsdQuery read is not logged, but
        /// its retries are.
        /// </summary>
        public static bool GetVCPwithHMonitor(IntPtr hMonitor, VcpTypes vcpcode, ref int now, ref int max, int retrytime = 1)
        {
            try
            {
                lock (lockVCP)
                {
                    bool res = ddc_get(hMonitor, (byte)vcpcode, ref now, ref max);

                    if (vcpcode != VcpTypes.OsdQuery)
                        Logger.LogLine(LogLevel.Debug, string.Format("[GetVCPwithHMonitor]vcp:{0}, now:{1} ", vcpcode, now));
                    int cnt = retrytime;
                    while (res == false && cnt > 0)
                    {
                        int retryDelay = MISCLibrary.GenerateRandomRetryValue(); //sleep to another timeslot
                        Thread.Sleep(retryDelay);
                        res = ddc_get(hMonitor, (byte)vcpcode, ref now, ref max);
                        cnt = cnt - 1;

                        Logger.LogLine(LogLevel.Official, string.Format("[GetVCPwithHMonitor] vcp:{0}, retrytime:{1}, succ:{2}", vcpcode, cnt, res));
                    }

                    if (res == true)
                    {                        
                        VCPCacheHandler handler = new VCPCacheHandler();
                        handler.SetVCPCache(hMonitor, vcpcode, now, max);
                    }

                    // Every read also pauses 100 ms inside the lock. A dead link probed with 5
                    // retries runs 6 failing reads, which costs at least 700 ms plus five random
                    // delays.
                    Thread.Sleep(100);
                    return res;
                }
            }
            catch (Exception ex)
            {
                Logger.LogLine(LogLevel.Debug, "[GetVCPwithHMonitor] " + ex);
                return false;
            }
        }

        /// <summary>
        /// Failures on OsdQuery are ignored. Otherwise brightness is read with 5 retries, up to 6
        /// reads, to test whether the link is alive. If every read fails, a ChangetoLimitedSW job
        /// carrying this MonitorInfo is sent over the app-to-app channel.
        /// </summary>
        public static void checkDDCCIconnect(MonitorInfo info, VcpTypes vcpcode)
        {
            Logger.LogLine(LogLevel.Official, "[checkDDCCIconnect]");
            if (vcpcode == VcpTypes.OsdQuery)
            {
                return;
            }

            int now = 0;
            int max = 0;
            bool res = GetVCPwithHMonitor(info.PhysicalMonitor, VcpTypes.Brightness, ref now, ref max, 5);
            Logger.LogLine(LogLevel.Official, "[checkDDCCIconnect] res:" + res);
            if (!res)
            {
                Logger.LogLine(LogLevel.Official, string.Format("[checkDDCCIconnect] Send event:ChangetoLimitedSW, monitor:{0}, ID:{1}", info.name, info.DeviceID));
                CommunityDataStruct arg = new CommunityDataStruct();
                arg.AddVal("Job", (byte)TargetJob.ChangetoLimitedSW);
                arg.AddVal("MonitorInfo", info);
                ClassApp2AppCommunication.GetInstance().Send(arg);
            }
        }

        /// <summary>
        /// Runs the same brightness probe as checkDDCCIconnect, but through the SDK packet read,
        /// with checkconnect set to false. A failure sends the same ChangetoLimitedSW job.
        /// </summary>
        public static void checkSDKconnect(MonitorInfo info, VcpTypes vcpcode = VcpTypes.None)
        {
            Logger.LogLine(LogLevel.Official, "[checkSDKconnect]");
            if (vcpcode == VcpTypes.OsdQuery)
            {
                return;
            }

            ushort max = 0;
            ushort now = 0;
            bool res = SDKGetDDCCI(ref info, (byte)VcpTypes.Brightness, ref max, ref now, 5, false);
            Logger.LogLine(LogLevel.Official, "[checkSDKconnect] res:" + res);
            if (!res)
            {
                Logger.LogLine(LogLevel.Official, string.Format("[checkDDCCIconnect] Send event:ChangetoLimitedSW, monitor:{0}, ID:{1}", info.name, info.DeviceID));
                CommunityDataStruct arg = new CommunityDataStruct();
                arg.AddVal("Job", (byte)TargetJob.ChangetoLimitedSW);
                arg.AddVal("MonitorInfo", info);
                ClassApp2AppCommunication.GetInstance().Send(arg);
            }
        }
        #endregion

        #region 設置顯示器DDC/CI (avaliable methods)
        //=================檢查連線狀態=================
        public static bool SDKGetCurrentDDCCI(byte vcp, ref ushort maxValue, ref ushort currentValue, int retrytime = 0)
        {
            return false;
        }

        public static bool SDKSetCurrentDDCCI(byte vcp, ushort value)
        {
            return false;
        }

        public static bool SDKGetDDCCI(ref MonitorInfo info, byte vcp, ref ushort maxValue, ref ushort currentValue, int retrytime = 0, bool checkconnect = true)
        {
            try
            {
                if (GetVCPAviable() == true)
                {
                    lock (lockVCP)
                    {
                        //GetInputSource
                        byte[] writeSDKCommand = { 0x51, 0x82, 0x01, 0x12, 0x00 };
                        //填入要讀取的command 
                        writeSDKCommand[3] = vcp;
                        //Checksum的地方改用bitwise xor 自動計算
                        writeSDKCommand[4] = (byte)(0x6E ^ writeSDKCommand[0] ^ writeSDKCommand[1] ^ writeSDKCommand[2] ^ writeSDKCommand[3]);

                        // The packet carries the VCP code at index 3. Index 4 is the XOR of 0x6E
                        // with bytes 0 to 3: for VCP 0x10 that is 0x6E^0x51^0x82^0x01^0x10 = 0xAC.
                        // The reply is expected in an 11-byte buffer.
                        byte[] readHandlerBuffer = new byte[11];
                        int res = ClassVcpEngine.SDKGetDDCCI(ref info, writeSDKCommand, 5, readHandlerBuffer, 11, retrytime, checkconnect);

                        //確認成功收到回應
                        if (res == 0)
                        {
                            // A status of 0 means success. Bytes 6 and 7 hold max and bytes 8 and
                            // 9 hold the current value, high byte first, so bytes 0x00 and 0x64
                            // give 100.
                            maxValue = (ushort)((readHandlerBuffer[6] << 8) + readHandlerBuffer[7]);
                            currentValue = (ushort)((readHandlerBuffer[8] << 8) + readHandlerBuffer[9]);

                            VCPCacheHandler handler = new VCPCacheHandler();
                            // This cache overload takes only the VCP byte, with no monitor handle,
                            // unlike the native path.
                            handler.SetVCPCache(vcp, currentValue, maxValue);

                            // Uses the same preset rule as GetVCP, but runs only on success and
                            // compares the raw VCP bytes 0xDC, 0xF0, 0x14, 0xF4 and 0x08.
                            if (vcp == 0xDC || vcp == 0xF0 || vcp == 0x14 || (vcp == 0xF4 && ((currentValue >= 0x41 && currentValue <= 0x46) || (currentValue >= 0xa1 && currentValue <= 0xa3))) ||
                                vcp == 0x08)
                            {
                                info.ColorInfos.PresetMode = (int)currentValue;
                                MISCLibrary.SendTargetJobEvent(TargetJob.PresetMode_change, VcpTypes.None, currentValue);
                            }
                        }
                        else
                        {
                            // On failure both outputs are zeroed, so callers see 0 and 0.
                            maxValue = 0;
                            currentValue = 0;
                        }

                        Logger.LogLine(LogLevel.Debug, string.Format("[SDKGetDDCCI] vcp:{0}, currentValue:{1}, maxValue:{2}, res:{3} ", vcp, currentValue, maxValue, res));
                        // A 100 ms pause inside the lock, on success and on failure alike, before
                        // the result is returned.
                        Thread.Sleep(100);
                        return res == 0;
                    }
                }
                else
                {
                    return false;
                }
            }
            catch (Exception ex)
            {
                Logger.LogLine(LogLevel.Debug, "[SDKGetDDCCI] " + ex);
                return false;
            }
        }

        public static bool SDKSetDDCCI(ref MonitorInfo info, byte vcp, ushort value, int retrytime = 0)
        {
            try
            {
                if (GetVCPAviable() == true)
                {
                    //執行SetInputSource==================
                    lock (lockVCP)
                    {
                        // This 7-byte write packet carries the VCP code at index 3 and the 16-bit
                        // value in indexes 4 and 5.
                        byte[] writeSDKCommand = { 0x51, 0x84, 0x03, 0x00, 0x00, 0x00, 0x00 };
                        writeSDKCommand[3] = vcp;
                        //value放入scaler及系統所需要的官方定義的CODE 因為sdk command一次是2byte 所以送2byte
                        writeSDKCommand[4] = (byte)(value >> 8);
                        // The value is split high byte first: 0x1234 puts 0x12 in index 4 and 0x34
                        // in index 5. The checksum in index 6 is 0x6E XORed with bytes 0 to 5.
                        writeSDKCommand[5] = (byte)(value & 0xFF);
                        //Checksum的地方改用bitwise xor 自動計算
                        writeSDKCommand[6] = (byte)(0x6E ^ writeSDKCommand[0] ^ writeSDKCommand[1] ^ writeSDKCommand[2] ^ writeSDKCommand[3] ^ writeSDKCommand[4] ^ writeSDKCommand[5]);
                        //執行SDK write write會回傳CODE 0代表成功&將欲設定的value設置到storage上方便重開機儲存 

                        int res = ClassVcpEngine.SDKSetDDCCI(ref info, writeSDKCommand, 7, retrytime);
                        // The cache and all follow-up actions run only when the SDK write returns
                        // 0.
                        if (res == 0)
                        {
                            VCPCacheHandler handler = new VCPCacheHandler();
                            handler.SetVCPCache(vcp, value);

                            // For VCP 0xE9 with a value other than 1 and 2, the mode is read back
                            // after 100 ms through the reentrant lock. The UI is closed unless
                            // both values are 33 or 34. Unlike the native path,
                            // InputSelectStructure.PIPPBPMode is not checked here.
                            if (vcp == 0xE9 && value != 1 && value != 2) //disable pbpvideoswap, need more time to wait fw action
                            {
                                Thread.Sleep(100);
                                ushort max = 0;
                                ushort now = 0;
                                SDKGetDDCCI(ref info, (byte)0xE9, ref max, ref now);
                                if ((((now == 33) || (now == 34)) && ((value == 33) || (value == 34))) == false)
                                {
                                    //If not in FW, should send msg to close UI
                                    closeUI();
                                }
                            }

                            // idx holds the mapped preset code. For color-space writes it is
                            // cached under 0xE2 on the monitor handle when found, and it is
                            // assigned to PresetMode even when it is -1.
                            int idx = -1;
                            if (vcp == 0xDC || vcp == 0xF0 || vcp == 0x14)
                            {
                                idx = ColorPresetModeStruct.FindColorE2Code(info, (VcpTypes)vcp, value);
                                if (idx != -1)
                                    new VCPCacheHandler().SetVCPCache(info.PhysicalMonitor, (VcpTypes)0xE2, idx, int.MinValue);
                                info.ColorInfos.PresetMode = idx;
                            }

                            if (vcp == 0xF4 && value >= 0x41 && value <= 0x46)
                            {
                                info.ColorInfos.PresetMode = value;
                            }

                            // midx is -1 when info is not in monitorInfos. It is sent only with
                            // PresetMode_Updated after a write to 0x08.
                            int midx = Array.IndexOf(ClassMonitorInfo.GetInstance().monitorInfos, info);
                            if (vcp == 0x08) //Restore factory color defaults
                                MISCLibrary.SendTargetJobEvent(TargetJob.PresetMode_Updated, (VcpTypes)vcp, midx);
                            // As on the native path, this event carries the raw written value, not
                            // the mapped preset code.
                            if (vcp == 0xDC || vcp == 0xF0 || vcp == 0x14 || (vcp == 0xF4 && ((value >= 0x41 && value <= 0x46) || (value >= 0xa1 && value <= 0xa3))) ||
                                vcp == 0x08)
                                MISCLibrary.SendTargetJobEvent(TargetJob.PresetMode_change, VcpTypes.None, value);                            
                        }                   

                        Logger.LogLine(LogLevel.Debug, string.Format("[SDKSetDDCCI] vcp:{0}, value:{1}, res:{2}", vcp, value, res));
                        return res == 0;
                    }
                }
                else
                {
                    Logger.LogLine(LogLevel.Debug, string.Format("[SDKSetDDCCI] vcp:{0}, value:{1}, res:{2}", vcp, value, "VCPAviable False"));
                    return false;
                }
            }
            catch (Exception ex)
            {
                Logger.LogLine(LogLevel.Debug, "[SDKSetDDCCI] " + ex);
                return false;
            }
        }
        #endregion

        #region SDK
        /// <summary>
        /// 連線至繞過bios 的ddccnci程式 再由ddccci程式利用SDK暫時對顯示器做設定 如MUSBC/MFC
        /// </summary>
        /// <returns></returns>
        public static bool SDKConnect(ref MonitorInfo info, bool bForceReconnect = false)
        {
            return false;
        }

        /// <summary>
        /// 斷線至繞過bios 的ddccnci程式
        /// </summary>
        /// <returns></returns>
        public static bool SDKDisconnect()
        {
            return false;
        }
        /// <summary>
		/// 執行繞過bios的ddccnci程式 再由ddccci程式 利用SDK暫時對顯示器做讀取操作
		/// </summary>
        /// <returns></returns>
        public static int SDKGetDDCCI(ref MonitorInfo info, byte[] pWriteData, byte writeDataLen, byte[] pReadData, byte readDataLen, int retrytime = 0, bool checkconnect = true)
        {
            return -1;
        }

        /// <summary>
		/// 執行繞過bios的ddccnci程式 再由ddccci程式 利用SDK暫時對顯示器做寫入操作
		/// </summary>
        /// <returns></returns>
        public static int SDKSetDDCCI(ref MonitorInfo info, byte[] pWriteData, byte writeDataLen, int retrytime = 0)
        {
            return -1;
        }

        public static string GetSDKConnectIndex(MonitorInfo info, ref int SDKConnectIndex)
        {
            return "";
        }
        #endregion
        #region 其他
        public static string GetWindowTitle(IntPtr hWnd)
        {
            // Adds one to the text length to make room for the terminating null character. The
            // same number is passed as both the buffer capacity and the maximum count.
            int length = NativeMethods.GetWindowTextLength(hWnd) + 1;
            StringBuilder title = new StringBuilder(length);
            NativeMethods.GetWindowText(hWnd, title, length);
            return title.ToString(); //send this title
        }

        /// <summary>
        /// Sends a Close job over the app-to-app channel with no monitor attached. Both PIP/PBP
        /// paths call it when the monitor does not report the expected mode.
        /// </summary>
        public static void closeUI()
        {
            Logger.LogLine(LogLevel.Debug, "Close UI");

            CommunityDataStruct argapp = new CommunityDataStruct();
            argapp.AddVal("Job", (byte)TargetJob.Close);
            ClassApp2AppCommunication.GetInstance().Send(argapp);
        }
        #endregion
    }

    /// <summary>
    /// Bit masks for flags packed into one integer. Test a flag with a bitwise AND against its
    /// mask: for example, 0x0101 has DCR and iMST set. HDR and MonitorBusy are bits 6 and 7, 0x40
    /// and 0x80.
    /// </summary>
    public class F2Struct
    {
        public const int DCR = 0b1; //bit0:DCR(dynamic contrast ratio)
        public const int EnergySmsrt = 0b10; //bit1:Energy smart
        public const int SVE = 0b100; //bit2:Super vivid
        public const int ZonalColorSpace = 0b1000; //bit3:Zonal color space
        public const int CEA_YUV = 0b10000; //bit4:CEA_YUV420 mode
        public const int PresenceSensor = 0b100000;  //bit5:Presence sensor
        public const int HDR = 0b1000000;
        public const int MonitorBusy = 0b10000000;
        public const int iMST = 0b1_0000_0000; //bit8: iMST
        public const int ContrastEnable = 0b10_0000_0000;//bit9: Contrast enable        
    }

    /// <summary>
    /// Holds a current and a maximum VCP reading. SetVCP reads the cached Now through
    /// info.vcpValues when a write is not forced. The parameterless constructor starts both at 0.
    /// </summary>
    public class VCPValue
    {
        public int Now;
        public int Max;
        public VCPValue()
        {
            Now = 0;
            Max = 0;
        }

        public VCPValue(int now, int max)
        {
            Now = now;
            Max = max;
        }
    }

    /// <summary>
    /// One queued VCP request. The constructor sets Value and MonitorIdx to -1 and the mode to Get.
    /// Instances made with default or as array elements skip this constructor and hold zeros
    /// instead, so MonitorIdx is 0, not -1.
    /// </summary>
    public struct VcpStruct
    {
        public GetSetMode controlmode;
        public VcpTypes vcptype;
        public int Value;
        public List<int> MatrixControlID;
        public bool bMatrixControl;
        public int SendID;
        public int retry;
        public int MonitorIdx;

        public VcpStruct()
        {
            controlmode = GetSetMode.Get;
            vcptype = VcpTypes.None;
            Value = -1;
            MatrixControlID = null;
            bMatrixControl = false;
            SendID = 0;
            retry = 0;
            MonitorIdx = -1;
        }
    }
}
