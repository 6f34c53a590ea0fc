/*
 * Decides whether a monitor qualifies for support by a separately installed program, and keeps a
 * per-user registry list of excluded monitor models. init must run first: it records whether that
 * program's uninstall entry exists and, only if it does, moves the shared rigKey down to the
 * exclusion subkey, creating the keys on the way with write access for authenticated users.
 * AddExcluded then writes under whatever key init leaves. Checksupport combines a capability bit
 * read over USB or DDC/CI, the manufacture week and year from the EDID, and the third
 * dot-separated part of the serial string, and reports Support only when all three pass.
 */
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Security.AccessControl;
using System.Security.Principal;
using DorreTia.Monitor;


namespace DorreTia.Utility
{
    public class EVRANO15Handler
    {
        private static string szKeyPath = @"SOFTWARE\";
        
        /// <summary>
        /// Opened writable as soon as the class is first used; init opens it again and replaces it
        /// with the deepest subkey it creates, which is where AddExcluded writes.
        /// </summary>
        private static RegistryKey rigKey = Registry.CurrentUser.OpenSubKey(szKeyPath, true);
        /// <summary>
        /// One shared security object; each init call that finds the program installed adds another
        /// WriteKey rule for authenticated users to it.
        /// </summary>
        private static RegistrySecurity rs = new RegistrySecurity();

        private static SecurityIdentifier sid = new SecurityIdentifier(WellKnownSidType.AuthenticatedUserSid, null);

        public static List<string> OnlyEVRANO15SupportModelList = new List<string>();
        public static List<string> OnlyBRANOVIO0SupportModelList = new List<string>();
        public static List<string> BothEVRANO1520SupportModelList = new List<string>();
        public static List<string> ConnectedMonitor = new List<string>();
        
        /// <summary>
        /// Stays false until init runs, so AddExcluded writes nothing before then.
        /// </summary>
        public static bool IsEVRANO15Installed = false;
        public static bool FirstPrompt = false;
        public static void init()
        {
            try
            {
                IsEVRANO15Installed = CheckInstalled();
                if (IsEVRANO15Installed)
                {
                    rigKey = Registry.CurrentUser.OpenSubKey(szKeyPath, true);
                    // The rule grants authenticated users write access and is passed as the
                    // security for the keys the CreateSubKey calls below make.
                    rs.AddAccessRule(new RegistryAccessRule(sid, RegistryRights.WriteKey, InheritanceFlags.None, PropagationFlags.None, AccessControlType.Allow));
                    // Each CreateSubKey goes one level deeper, ending at
                    // SOFTWARE\Torritix\Torritix Display Manager\EVRANO1.5Excluded.
                    rigKey = rigKey.CreateSubKey("Torritix", RegistryKeyPermissionCheck.ReadWriteSubTree, rs);
                    rigKey = rigKey.CreateSubKey("Torritix Display Manager", RegistryKeyPermissionCheck.ReadWriteSubTree, rs);
                    rigKey = rigKey.CreateSubKey("EVRANO1.5Excluded", RegistryKeyPermissionCheck.ReadWriteSubTree, rs);
                }

                // The model lists are cleared on every call, even when the program is not
                // installed, but ConnectedMonitor is left as it is.
                OnlyEVRANO15SupportModelList.Clear();
                OnlyBRANOVIO0SupportModelList.Clear();
                BothEVRANO1520SupportModelList.Clear();

            }
            catch (Exception E)
            {
                Logger.LogLine(LogLevel.Debug, E.ToString());
            }
        }

        /// <summary>
        /// Counts as installed when the uninstall entry opens in the 32-bit view of HKLM; any
        /// exception counts as not installed.
        /// </summary>
        public static bool CheckInstalled()
        {
            try
            {
                RegistryKey pckey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{AC50C05D-9D57-40F5-B2EF-AC402F14312B}_is1");
                if (pckey != null)
                    return true;
                else
                    return false;
            }
            catch (Exception E)
            {
                Logger.LogLine(LogLevel.Debug, E.ToString());
                return false;
            }
        }

        /// <summary>
        /// The three tests run in order, and a failed capability read returns NotSupport at once,
        /// skipping the rest; any exception is logged and also ends in NotSupport.
        /// </summary>
        public static MonitorStatus Checksupport(IntPtr ip, string edid, string MV_Serial, string ModelName, Dictionary<string, List<string>> CapsDataMap, VCPValues vcpValues, bool bUSB = false)
        {
            try
            {
                Logger.LogLine(LogLevel.Debug, string.Format("------[CheckEVRANO15support] ModelName: {0}------", ModelName));

                // bServiceTag starts true, so a serial with fewer than three dot-separated parts
                // passes that test.
                bool bF1 = false;
                bool bBeforeSpetOfMonitorYear = false;
                bool bServiceTag = true;

                Logger.LogLine(LogLevel.Debug, "[CheckEVRANO15support]-Step1- VCPF1 F1.0 enabled");
                if (bUSB)
                {
                    ushort MH = 0;
                    ushort ML = 0;
                    if (ClassVcpEngine.SDKGetCurrentDDCCI(0xF1, ref MH, ref ML, 0))
                    {
                        // Only bit 0 of the high byte decides support; the full value is still
                        // stored in vcpValues.
                        bF1 = ((MH & 0x1) != 0);
                        Logger.LogLine(LogLevel.Debug, string.Format("[CheckEVRANO15support] USB 0xF1:{0}, Support:{1}", Convert.ToString(MH, 2), bF1.ToString()));     // LSB[6~0]: B[6]～B[2](0 = Not support, 1 = Support) B[1](0 = EVRANO1.5 not touch and disable touch controller, 1 = EVRANO1.5 touch and Enable touch controller), B[0](0 = EVRANO1.5 disable, 1 = EVRANO1.5 enable)


                        vcpValues.SetVCPValue(VcpTypes.MiscBitSupport1, MH, ML);
                    }
                    else
                    {
                        Logger.LogLine(LogLevel.Debug, "[CheckEVRANO15support] USB 0xF1 Fail => Not Support");
                        return MonitorStatus.NotSupport;
                    }
                }
                else
                {
                    int hi = 0;
                    int lo = 0;
                    // Without USB, the same capability code is read through the monitor handle
                    // instead of the SDK.
                    if (ClassVcpEngine.GetVCPwithHMonitor(ip, VcpTypes.MiscBitSupport1, ref hi, ref lo, 1))
                    {
                        bF1 = ((hi & 0x1) != 0);
                        Logger.LogLine(LogLevel.Debug, string.Format("[CheckEVRANO15support] DDCCI 0xF1:{0}, Support:{1}", Convert.ToString(hi, 2), bF1.ToString())); // LSB[6~0]: B[6]～B[2](0 = Not support, 1 = Support) B[1](0 = EVRANO1.5 not touch and disable touch controller, 1 = EVRANO1.5 touch and Enable touch controller), B[0](0 = EVRANO1.5 disable, 1 = EVRANO1.5 enable)


                        vcpValues.SetVCPValue(VcpTypes.MiscBitSupport1, hi, lo);
                    }
                    else
                    {
                        Logger.LogLine(LogLevel.Debug, "[CheckEVRANO15support] DDCCI 0xF1 Fail => Not Support");
                        return MonitorStatus.NotSupport;
                    }
                }

                Logger.LogLine(LogLevel.Debug, "[CheckEVRANO15support]-Step2- before or equal to Sept 2022");
                Logger.LogLine(LogLevel.Debug, string.Format("[CheckEVRANO15support] {0} EDID: {1}", ModelName, edid));
                EDIDParser iEDIDParser = new EDIDParser();
                int[] iA = iEDIDParser.GetManufacturedDate(edid);
                // iA[0] is the week and iA[1] the year: any earlier year passes, and in the cutoff
                // year only weeks before 41 pass, so week 40 passes and week 41 fails.
                if (iA[1] < 2022 || (iA[1] == 2022 && iA[0] < 41)) // 2022/10 week 41
                    bBeforeSpetOfMonitorYear = true;

                Logger.LogLine(LogLevel.Debug, string.Format("[CheckEVRANO15support] Year:{0}, Week:{1}", iA[1].ToString(), iA[0].ToString()));

                Logger.LogLine(LogLevel.Debug, "[CheckEVRANO15support]-Step3- Monitor ServiceTag(From EDID) is not start by #");
                string[] Tmp = MV_Serial.Split(".");
                Logger.LogLine(LogLevel.Debug, string.Format("[CheckEVRANO15support] MV_Serial:{0}", MV_Serial));

                // The third dot-separated part of MV_Serial is tested; e.g. "a.b.#c" gives "#c"
                // and fails the test, while "a.b.c" passes.
                if (Tmp.Length > 2 && Tmp[2][0] == '#')
                {
                    bServiceTag = false;
                    Logger.LogLine(LogLevel.Debug, string.Format("[CheckEVRANO15support] ServiceTag:{0}, {1}", Tmp[2], bServiceTag.ToString()));
                }


                if (bF1 && bBeforeSpetOfMonitorYear && bServiceTag)
                {
                    Logger.LogLine(LogLevel.Debug, "[CheckEVRANO15support] Res: Support");
                    return MonitorStatus.Support;
                }
                else
                {
                    Logger.LogLine(LogLevel.Debug, "[CheckEVRANO15support] Res: NotSupport");
                    return MonitorStatus.NotSupport;
                }
            }
            catch (Exception E)
            {
                Logger.LogLine(LogLevel.Debug, E.Message);
            }

            Logger.LogLine(LogLevel.Debug, "[CheckEVRANO15support] Res: NotSupport");
            return MonitorStatus.NotSupport;
        }

        /// <summary>
        /// Records the model as a value of 1 under the exclusion key; when the program is not
        /// installed it writes nothing yet still returns true, and only a registry error returns
        /// false.
        /// </summary>
        public static bool AddExcluded(string ModelName)
        {
            try
            {
                if (IsEVRANO15Installed)
                    rigKey.SetValue(ModelName, 1);

                return true;
            }
            catch (Exception E)
            {
                Logger.LogLine(LogLevel.Debug, E.ToString());
                return false;
            }
        }

        private static bool ProgramIsRunning(string FullPath)
        {
            bool isRunning = false;
            try
            {
                string path = Path.GetDirectoryName(FullPath);
                // The process lookup uses the file name without its extension, and a process
                // counts only if its main module path starts with the same directory, ignoring
                // case.
                string name = Path.GetFileNameWithoutExtension(FullPath).ToLower();

                Process[] pro = Process.GetProcessesByName(name);

                foreach (Process p in pro)
                {
                    if (p.MainModule.FileName.StartsWith(path, System.StringComparison.InvariantCultureIgnoreCase))
                    {
                        isRunning = true;
                        break;
                    }
                }
            }
            catch (Exception e)
            {
                // A process whose module cannot be read throws here, which ends the scan and
                // leaves the result false.
                Logger.LogLine(LogLevel.Debug, e.ToString());
            }

            return isRunning;
        }
        /// <summary>
        /// Always returns false.
        /// </summary>
        public static bool Rescan()
        {
            try
            {
                return false;
            }
            catch (Exception E)
            {
                Logger.LogLine(LogLevel.Debug, E.ToString());
                return false;
            }
        }

        /// <summary>
        /// Always reports version 0.0.0.0.
        /// </summary>
        public static Version GetEVRANOVersion()
        {
            string szVersion = "0.0.0.0";
            Version oEVRANOVersion = new Version(szVersion);
            return oEVRANOVersion;
        }
    }

}
