/*
 * Keeps the ALS settings of several monitors in step with a primary monitor and maintains the
 * shared AllALSConfig list. CheckisPrimaryMonitorSyncOnOff holds _ALSVCPChangeLock while it does
 * three things in order: it collects the stored configs of the connected monitors, hands them to
 * SyncPrimaryMonitorValueToOtherMonitor, and stores that list back as AllALSConfig.
 * SyncPrimaryMonitorValueToOtherMonitor reads colorpreset, brightness and contrast from the
 * primary and writes them to the other monitors. SyncPrimaryMonitorBrightnessAndColorTemp pushes
 * one parsed value for code 67 or 68 to a single monitor through _VcpCorePlugin.
 * GetConnectedALSConfig and GetAllExistAlsConfig build config lists from live monitors or from
 * AllALSConfig. Only the first method takes the lock, and several methods block on tasks through
 * .Result.
 */
using Torritix.Client.Framework.Common.Annotations;
using Torritix.Client.Framework.Common;
using Torritix.Client.Framework.Interfaces;
using System;
using System.Threading.Tasks;
using VcpCore.Common;
using VcpCore.Interfaces;
using SOLTARIX.SA.Common;
using System.Threading;
using System.Linq;
using System.Collections.Generic;

namespace SOLTARIX.SA.Plugins.User.DisplayManager
{
    public partial class DisplayMangerPlugin : BaseAgentPlugin, IDisposable, IDisplayService
    {
        /// <summary>
        /// Does work only when GetBitValue reports bit 5 of value.AllValue as 1, and returns a
        /// completed task holding true in every case. monitorInfoMain, value and vcpcode are passed
        /// unchanged to the sync step.
        /// </summary>
        public Task<bool> CheckisPrimaryMonitorSyncOnOff(MonitorInfo monitorInfoMain, ALSConfig value, string vcpcode)
        {
            // The lock covers the whole sequence of read, match, sync and replace, so two calls of
            // this method cannot interleave their rebuilds of AllALSConfig.
            lock (_ALSVCPChangeLock)
            {
                _logs.DebugMsg("[DisplayMangerPlugin] CheckisPrimaryMonitorSyncOnOff ... in");
                System.Diagnostics.Trace.WriteLine("[DisplayMangerPlugin] CheckisPrimaryMonitorSyncOnOff ... in");
                System.Diagnostics.Trace.WriteLine(monitorInfoMain.modelName.ToString() + " ||" + value.isPrimaryMonitorSync.ToString());
                System.Diagnostics.Trace.WriteLine(value.ModelName + " || AllValue = " + value.AllValue + " || GetBit = " + GetBitValue(value.AllValue, 5));
                // When bit 5 is not 1, nothing is read from or written to any monitor, and
                // AllALSConfig keeps its contents.
                if (GetBitValue(value.AllValue, 5) == 1)
                {
                    _logs.DebugMsg($"[DisplayMangerPlugin] CheckisPrimaryMonitorSyncOnOff ModelName {monitorInfoMain.edid.ModelName}, AllValue {value.AllValue}, isAutoBrightness {value.isAutoBrightness}, isAutoColorTemp {value.isAutoColorTemp}, isPrimaryMonitorSync {value.isPrimaryMonitorSync}");
                    System.Diagnostics.Trace.WriteLine($"[DisplayMangerPlugin] CheckisPrimaryMonitorSyncOnOff ModelName {monitorInfoMain.edid.ModelName}, AllValue {value.AllValue}, isAutoBrightness {value.isAutoBrightness}, isAutoColorTemp {value.isAutoColorTemp}, isPrimaryMonitorSync {value.isPrimaryMonitorSync}");

                    #region parse allalsconfig
                    var temp_als_connected2 = new List<ALSConfig>();        //Connected
                    var als_connected2 = new List<ALSConfig>();             //UI exit
                    var Monitors = new List<MonitorInfo>();
                    // Blocks on GetMonitors while the lock is held, and the empty list created
                    // just above is replaced by its result.
                    Monitors = GetMonitors().Result;
                    #endregion

                    #region child other monitor
                    System.Diagnostics.Trace.WriteLine("[DisplayMangerPlugin] GetBitValue(value.AllValue, 5) == 1 " + value.Edid.ModelName.ToString());
                    _logs.DebugMsg("[DisplayMangerPlugin] CheckisPrimaryMonitorSyncOnOff ... Monitors.Count = " + Monitors.Count.ToString() + " || AllALSConfig.Count = " + AllALSConfig.Count.ToString());


                    // Each ParseMonitorInfo result is used only for its Edid, which the loop below
                    // matches against the stored configs.
                    foreach (var itemmonitor in Monitors)
                    {
                        var monitorconfig = new ALSConfig();
                        ParseMonitorInfo(itemmonitor, ref monitorconfig);
                        temp_als_connected2.Add(monitorconfig);
                    }

                    // The loop keeps the stored AllALSConfig objects, not the freshly parsed ones.
                    // Example: monitors A, B and C are connected and AllALSConfig holds A, B and
                    // D. The result is A and B, because D is no longer connected and C has no
                    // stored entry. Two stored entries with equal Edid are both added.
                    foreach (var item in temp_als_connected2)
                    {
                        foreach (var monitor in AllALSConfig)
                        {
                            if (item.Edid.Equals(monitor.Edid))
                            {
                                als_connected2.Add(monitor);
                            }
                        }
                    }

                    #endregion

                    // The callee edits the ALSConfig objects in the list in place. It returns true
                    // whenever it runs to the end, so the result only selects the log line.
                    if (SyncPrimaryMonitorValueToOtherMonitor(monitorInfoMain, Monitors, ref als_connected2, value, vcpcode).Result)
                        _logs.DebugMsg("[DisplayMangerPlugin] SyncPrimaryMonitorValueToOtherMonitor ... True");
                    else
                        _logs.DebugMsg("[DisplayMangerPlugin] SyncPrimaryMonitorValueToOtherMonitor ... Fail");


                    // The stored objects, including the edits made during sync, replace the shared
                    // list, so configs of disconnected monitors are dropped from here on.
                    AllALSConfig = als_connected2;
                    _logs.DebugMsg("2 [DisplayMangerPlugin] CheckisPrimaryMonitorSyncOnOff ... Monitors.Count = " + Monitors.Count.ToString() + " || AllALSConfig.Count = " + AllALSConfig.Count.ToString());
                }

                return Task.FromResult(true);
            }
        }

        /// <summary>
        /// Copies the primary's colorpreset, brightness and contrast to each other entry in exitAls
        /// whose isSupportALS is 2. Which values are written depends on whether the primary's and
        /// each target's capability dictionaries contain the key "12". Write results are not
        /// checked, and the method returns true at its end.
        /// </summary>
        public Task<bool> SyncPrimaryMonitorValueToOtherMonitor(MonitorInfo moMain, List<MonitorInfo> monitorAll, ref List<ALSConfig> exitAls, ALSConfig moMainvalue, string vcpcode)
        {
            System.Diagnostics.Trace.WriteLine("SyncPrimaryMonitorValueToOtherMonitor ... in");
            System.Diagnostics.Trace.WriteLine("moMain = " + moMain.modelName.ToString() + " ||  moMainvalue.ModelName = " + moMainvalue.ModelName.ToString() + " ||  isPrimaryMonitorSync = " + moMainvalue.isPrimaryMonitorSync.ToString());
            _logs.DebugMsg("[DisplayMangerPlugin] SyncPrimaryMonitorValueToOtherMonitor ... in");

            // A ref parameter cannot be captured by a lambda, so exitAls is copied to a local that
            // the Find lambdas below can index.
            var monitorMain = moMain;           //MonitorInfo Priamry Monitor
            var monitorAlls = monitorAll;       //All Connected MonitorInfo
            var als_connected2 = exitAls;       //UI exist ALSConfig
            var als_changed_one = moMainvalue;  //Primary Monitor ALSConfig

            //Sync Monitor ALSConfig
            var als_syncMonitorinUI = als_connected2.FirstOrDefault(a => a.isPrimaryMonitorSync == true);

            // Read from the primary once, before the loop, so every target gets the same
            // colorpreset; its result flag decides whether colorpreset is written at all.
            var als_allBrigthness_1 = GetVCPCapability(monitorMain, "colorpreset").Result; // 0x66 - ICC

            // Change PrimaryMonitor brightness and colortemp
            ObjGetVCP als_allBrigthness_2;
            ObjGetVCP als_allBrigthness_3;
            // Brightness comes from the first list entry flagged isPrimaryMonitorSync, when that
            // entry's value is nonzero. Example: a value of 70 gives value 70 and result true,
            // with no device read. With no flagged entry, or a value of 0, the code reads 0x10
            // from the primary, and a false result skips every brightness write.
            if (als_syncMonitorinUI != null && als_syncMonitorinUI.BrightnessValue != 0)
            {
                als_allBrigthness_2 = new ObjGetVCP() { result = true, value = (uint)als_syncMonitorinUI.BrightnessValue };
                _logs.DebugMsg("[DisplayMangerPlugin] use primary Als BrightnessValue " + als_allBrigthness_2.value.ToString());
            }
            else
            {
                als_allBrigthness_2 = GetVCPCapability(monitorMain, 0x10).Result;    //0x10 Brightness       //Primary Monitor MCCS Command
            }

            // Contrast is chosen the same way, from the flagged entry's ContrastValue or else from
            // a 0x12 read on the primary.
            if (als_syncMonitorinUI != null && als_syncMonitorinUI.ContrastValue != 0)
            {
                als_allBrigthness_3 = new ObjGetVCP() { result = true, value = (uint)als_syncMonitorinUI.ContrastValue };
                _logs.DebugMsg("[DisplayMangerPlugin] use primary Als ContrastValue " + als_allBrigthness_3.value.ToString());
            }
            else
            {
                als_allBrigthness_3 = GetVCPCapability(monitorMain, 0x12).Result;    //0x12 Contrast
            }

            // flag is true when the primary's CapabilityDic lacks "12". Four cases follow. With
            // flag true, a target lacking "12" gets brightness and colorpreset, and a target
            // having it gets colorpreset only. With flag false, a target lacking "12" gets
            // colorpreset only, and a target having it gets the 0x66 write, the config edits,
            // brightness, contrast and colorpreset. Contrast is written only in that last case.
            var flag = !monitorMain.CapabilityDic.ContainsKey("12");

            // Walks the stored configs and finds the matching connected MonitorInfo for each
            // target by Edid in monitorAlls.
            for (int i = 0; i < als_connected2.Count; i++)
            {
                System.Diagnostics.Trace.WriteLine("monitorALS = " + monitorAlls.Find(x
                          => x.edid.Equals(als_connected2[i].Edid)).modelName.ToString() + " || value.isPrimaryMonitorSync = " + als_changed_one.isPrimaryMonitorSync.ToString() + " , als_connected2[i] = " + als_connected2[i].ModelName.ToString());

                // Skips the primary itself (equal Edid) and any entry whose isSupportALS is not 2.
                if (!als_connected2[i].Edid.Equals(monitorMain.edid))                       //Exclude self
                    if (als_connected2[i].isSupportALS == 2)                                 //support als
                    {
                        // flag and !flag are tested separately, but exactly one of the two
                        // branches runs for each target.
                        if (flag)
                        {
                            _logs.DebugMsg("[DisplayMangerPlugin] SyncPrimaryMonitorValueToOtherMonitor ... Lum True");
                            if (!als_connected2[i].CapDict.ContainsKey("12"))
                            {
                                if (als_allBrigthness_2.result)                             //Brightness
                                {
                                    var obj = (uint)als_allBrigthness_2.value;
                                    // Task.FromResult only wraps what SetVCPCapability returns;
                                    // the outcome is not inspected, so a failed write does not
                                    // stop the loop.
                                    Task.FromResult(SetVCPCapability(monitorAlls.Find(x
                                        => x.edid.Equals(als_connected2[i].Edid)), 0x10, obj));

                                    _logs.DebugMsg("[DisplayMangerPlugin] SyncPrimaryMonitorValueToOtherMonitor ... Lum True Do 0x10 ");
                                }

                                if (als_allBrigthness_1.result)                             //ICC
                                {
                                    // The colorpreset value is passed in its string form to the
                                    // string-keyed SetVCPCapability overload.
                                    var obj = als_allBrigthness_1.value.ToString();
                                    Task.FromResult(SetVCPCapability(monitorAlls.Find(x
                                        => x.edid.Equals(als_connected2[i].Edid)), "colorpreset", obj));

                                    _logs.DebugMsg("[DisplayMangerPlugin] SyncPrimaryMonitorValueToOtherMonitor ... Lum True Do colorpreset ");
                                }
                            }
                            else
                            {
                                if (als_allBrigthness_1.result)                             //ICC
                                {
                                    var obj = als_allBrigthness_1.value.ToString();
                                    Task.FromResult(SetVCPCapability(monitorAlls.Find(x
                                        => x.edid.Equals(als_connected2[i].Edid)), "colorpreset", obj));

                                    _logs.DebugMsg("[DisplayMangerPlugin] SyncPrimaryMonitorValueToOtherMonitor ... Lum False Do colorpreset ");
                                }
                            }
                        }
                        if (!flag)
                        {
                            _logs.DebugMsg("[DisplayMangerPlugin] SyncPrimaryMonitorValueToOtherMonitor ... Lum False");
                            if (!als_connected2[i].CapDict.ContainsKey("12"))
                            {
                                if (als_allBrigthness_1.result)                             //ICC
                                {
                                    var obj = als_allBrigthness_1.value.ToString();

                                    System.Diagnostics.Trace.WriteLine("(Lum True) SetVCPCapability to " + als_connected2[i].ModelName + "value.AllValue = " + als_connected2[i].AllValue);
                                    // 0x66 ICC
                                    Task.FromResult(SetVCPCapability(monitorAlls.Find(x
                                        => x.edid.Equals(als_connected2[i].Edid)), "colorpreset", obj));

                                    _logs.DebugMsg("[DisplayMangerPlugin] SyncPrimaryMonitorValueToOtherMonitor ... Lum True Do colorpreset ");
                                }
                            }
                            else
                            {
                                // Only this branch checks the Find result for null; a stored
                                // config with no connected match gets none of the writes below.
                                var monitorInfo = monitorAlls.Find(x => x.edid.Equals(als_connected2[i].Edid));
                                if (monitorInfo != null)
                                {
                                    System.Diagnostics.Trace.WriteLine("SetVCPCapability to 0x66 " + monitorInfo.modelName + "value.AllValue = " + als_changed_one.AllValue);

                                    //Set auto ALS OFF 0x66 => Sync 0x66 
                                    Task.FromResult(SetVCPCapability(monitorInfo, 0x66, SetBitValue(als_changed_one.AllValue, 5, 0)));
                                    // als_changed_one is the caller's ALSConfig object, so the
                                    // caller sees this change to AllValue. Later targets in the
                                    // loop get SetBitValue applied to the already updated
                                    // AllValue.
                                    als_changed_one.AllValue = SetBitValue(als_changed_one.AllValue, 5, 0);

                                    //Set monitorALS same PrimaryMonitor Auto
                                    als_connected2[i].isAutoBrightness = als_changed_one.isAutoBrightness;
                                    // The target adopts the primary's auto flags and is no longer
                                    // marked as the sync source. The edit lands in the stored
                                    // object that the caller puts back into AllALSConfig.
                                    als_connected2[i].isAutoColorTemp = als_changed_one.isAutoColorTemp;
                                    als_connected2[i].isPrimaryMonitorSync = false;
                                    _logs.DebugMsg("[DisplayMangerPlugin] SyncPrimaryMonitorValueToOtherMonitor ... Lum False set isPrimaryMonitorSync off ");

                                    // After the 0x66 write the order is brightness (0x10), then
                                    // contrast (0x12), then colorpreset, and each is gated by its
                                    // own read result.
                                    if (als_allBrigthness_2.result)                         //Brightness
                                    {
                                        var control = (uint)als_allBrigthness_2.value;
                                        System.Diagnostics.Trace.WriteLine("SetVCPCapability to " + monitorAlls.Find(x => x.edid.Equals(als_connected2[i].Edid)).modelName + " ||" + control);
                                        Task.FromResult(SetVCPCapability(monitorAlls.Find(x
                                            => x.edid.Equals(als_connected2[i].Edid)), 0x10, control));

                                        _logs.DebugMsg("[DisplayMangerPlugin] SyncPrimaryMonitorValueToOtherMonitor ... Lum False set 0x10 ");
                                    }
                                    if (als_allBrigthness_3.result)                         // Contract
                                    {
                                        var control = (uint)als_allBrigthness_3.value;
                                        System.Diagnostics.Trace.WriteLine("SetVCPCapability to " + monitorAlls.Find(x => x.edid.Equals(als_connected2[i].Edid)).modelName + " ||" + control);
                                        Task.FromResult(SetVCPCapability(monitorAlls.Find(x
                                            => x.edid.Equals(als_connected2[i].Edid)), 0x12, control));

                                        _logs.DebugMsg("[DisplayMangerPlugin] SyncPrimaryMonitorValueToOtherMonitor ... Lum False set 0x12 ");
                                    }
                                    if (als_allBrigthness_1.result)                         //ICC
                                    {
                                        var obj = als_allBrigthness_1.value.ToString();
                                        System.Diagnostics.Trace.WriteLine("SetVCPCapability to " + monitorAlls.Find(x => x.edid.Equals(als_connected2[i].Edid)).modelName + " ||" + obj);
                                        Task.FromResult(SetVCPCapability(monitorAlls.Find(x
                                            => x.edid.Equals(als_connected2[i].Edid)), "colorpreset", obj));

                                        _logs.DebugMsg("[DisplayMangerPlugin] SyncPrimaryMonitorValueToOtherMonitor ... Lum False set colorpreset ");
                                    }



                                }
                            }
                        }


                    }

            }

            _logs.DebugMsg("[DisplayMangerPlugin] SyncPrimaryMonitorValueToOtherMonitor ... out");
            return Task.FromResult(true);
        }

        /// <summary>
        /// Sync primary monitor brightness and color temp to other monitor
        /// </summary>
        /// <param name="monitorInfoMain"></param>
        /// <param name="vcpcode"></param>
        /// <param name="eValue"></param>
        /// <returns></returns>
        public async Task<bool> SyncPrimaryMonitorBrightnessAndColorTemp(MonitorInfo monitorInfoMain, MonitorInfo monitorvalue, string vcpcode, string eValue)
        {
            System.Diagnostics.Trace.WriteLine($"[DisplayMangerPlugin] SyncPrimaryMonitorBrightnessAndColorTemp Primary = {monitorInfoMain.edid.ModelName} | {monitorInfoMain.edid.ServiceTag}, vcpcode = {vcpcode}, need set val = {eValue}, isSupportALS = 2 ... in ");
            _logs.DebugMsg($"[DisplayMangerPlugin] SyncPrimaryMonitorBrightnessAndColorTemp Primary = {monitorInfoMain.edid.ModelName} | HASH:{CommonFunctions.SensitiveDataStringHash(monitorInfoMain.edid.ServiceTag)}, vcpcode = {vcpcode}, need set val = {eValue}, isSupportALS = 2 ... in ");

            System.Diagnostics.Trace.WriteLine($"[DisplayMangerPlugin] SyncPrimaryMonitorBrightnessAndColorTemp Other Monitor = {monitorvalue.edid.ModelName} | {monitorvalue.edid.ServiceTag} ");
            _logs.DebugMsg($"[DisplayMangerPlugin] SyncPrimaryMonitorBrightnessAndColorTemp Other Monitor = {monitorvalue.edid.ModelName} | HASH:{CommonFunctions.SensitiveDataStringHash(monitorvalue.edid.ServiceTag)} ");

            // The target needs a stored AllALSConfig entry with the same Edid, or the method
            // returns false without writing; that entry's BrightnessValue acts as a cache for code
            // 67.
            ALSConfig value = AllALSConfig.Find(x => x.Edid.Equals(monitorvalue.edid));
            if (value == null)
                return false;

            uint eVal;
            // eValue must parse as a uint. Inputs such as "-5", "" or "0x40" fail and return false
            // before vcpcode is looked at.
            if (uint.TryParse(eValue, out eVal))
            {
                WriteLog("[SyncPrimaryMonitorBrightnessAndColorTemp] 68 SetVCPCapability " + eVal + " ", log_type.info);
            }
            else
            {
                WriteLog("[SyncPrimaryMonitorBrightnessAndColorTemp] 68 TryParse eValue fail ... ", log_type.info);
                return false;
            }
            // Code 68 is written every time, with no cache comparison and no capability check, and
            // its result is only logged. A vcpcode other than "67" or "68" writes nothing and
            // still returns true.
            if (vcpcode == "68")
            {
                uint colortemp = eVal;
                WriteLog($"[SyncPrimaryMonitorBrightnessAndColorTemp] 68 SetVCPCapability, ModelName = {monitorvalue.edid.ModelName} | HASH:{CommonFunctions.SensitiveDataStringHash(monitorvalue.edid.ServiceTag)}, ColorTempValue = {colortemp}", log_type.info);


                bool result68 = await _VcpCorePlugin.SetVCPCapability(monitorvalue, 0x68, colortemp);

                if (result68)
                    WriteLog($"[DisplayMangerPlugin] SyncPrimaryMonitorBrightnessAndColorTemp Success Set 0x68 = {colortemp.ToString()}, e.monitor = HASH:{CommonFunctions.SensitiveDataStringHash(monitorInfoMain.edid.SerialNumber)} | HASH:{CommonFunctions.SensitiveDataStringHash(monitorInfoMain.edid.ServiceTag)}, Set ModelName = {monitorvalue.edid.ModelName} | HASH:{CommonFunctions.SensitiveDataStringHash(monitorvalue.edid.ServiceTag)},", log_type.info);
                else
                    WriteLog($"[DisplayMangerPlugin] SyncPrimaryMonitorBrightnessAndColorTemp Fail Set 0x68 = {colortemp.ToString()}, e.monitor = HASH:{CommonFunctions.SensitiveDataStringHash(monitorInfoMain.edid.SerialNumber)} | HASH:{CommonFunctions.SensitiveDataStringHash(monitorInfoMain.edid.ServiceTag)}, Set ModelName = {monitorvalue.edid.ModelName} | HASH:{CommonFunctions.SensitiveDataStringHash(monitorvalue.edid.ServiceTag)},", log_type.info);
            }
            else if (vcpcode == "67")
            {
                // For code 67, a monitor whose CapabilityDic lacks "12" returns true with no
                // write.
                if (!monitorvalue.CapabilityDic.ContainsKey("12"))
                {
                    System.Diagnostics.Trace.WriteLine($"[DisplayMangerPlugin] Foreach monitor is {monitorvalue.modelName} | {monitorvalue.edid.ServiceTag} support lum monitor ... ");
                    _logs.DebugMsg($"[DisplayMangerPlugin] Foreach monitor is {monitorvalue.modelName} | HASH:{CommonFunctions.SensitiveDataStringHash(monitorvalue.edid.ServiceTag)} support lum monitor ... ");
                    return true;
                }

                // Example: a cached value of 50 with eValue "50" returns true without a device
                // write. A cached value of 40 is updated to 50 before the write, so the new value
                // stays cached even if the write fails.
                if (value.BrightnessValue == eVal)
                    return true;
                else
                    value.BrightnessValue = (int)eVal;

                System.Diagnostics.Trace.WriteLine($"[DisplayMangerPlugin] SyncPrimaryMonitorBrightnessAndColorTemp 67 SetVCPCapability , ModelName = {monitorvalue.edid.ModelName} | {monitorvalue.edid.ServiceTag},, {eVal} ");
                _logs.DebugMsg($"[DisplayMangerPlugin] SyncPrimaryMonitorBrightnessAndColorTemp 67 SetVCPCapability , ModelName = {monitorvalue.edid.ModelName} | HASH:{CommonFunctions.SensitiveDataStringHash(monitorvalue.edid.ServiceTag)},, {eVal} ");

                // The write is awaited, but its result only chooses the log line; the method
                // returns true either way.
                var result10 = await _VcpCorePlugin.SetVCPCapability(monitorvalue, 0x67, eVal);//"brightness" -> only vcp code

                if (result10)
                    _logs.DebugMsg($"[DisplayMangerPlugin] SyncPrimaryMonitorBrightnessAndColorTemp Success Set 0x67 = {eVal.ToString()}, e.monitor = {monitorInfoMain.modelName} | HASH:{CommonFunctions.SensitiveDataStringHash(monitorInfoMain.edid.ServiceTag)}, Set ModelName = {monitorvalue.edid.ModelName} | HASH:{CommonFunctions.SensitiveDataStringHash(monitorvalue.edid.ServiceTag)},");
                else
                    _logs.DebugMsg($"[DisplayMangerPlugin] SyncPrimaryMonitorBrightnessAndColorTemp Fail Set 0x67 = {eVal.ToString()}, e.monitor = {monitorInfoMain.modelName} | HASH:{CommonFunctions.SensitiveDataStringHash(monitorInfoMain.edid.ServiceTag)}, Set ModelName = {monitorvalue.edid.ModelName} | HASH:{CommonFunctions.SensitiveDataStringHash(monitorvalue.edid.ServiceTag)},");

            }
            _logs.DebugMsg("[DisplayMangerPlugin] SyncPrimaryMonitorBrightnessAndColorTemp vcpcode = 67 68 ... out ");
            return true;
        }

        /// <summary>
        /// Getconnected ALSConfig
        /// </summary>
        /// <returns></returns>
        public Task<List<ALSConfig>> GetConnectedALSConfig()
        {
            // Builds a fresh ALSConfig for each connected monitor, in GetMonitors order, through
            // ParseMonitorInfo; AllALSConfig is neither read nor changed, and no monitors gives an
            // empty list.
            var alsConfig = new List<ALSConfig>();

            var monitors = GetMonitors().Result;
            for (int i = 0; i < monitors.Count; i++)
            {
                ALSConfig currentConfig = new ALSConfig();
                ParseMonitorInfo(monitors[i], ref currentConfig);
                alsConfig.Add(currentConfig);
            }
            return Task.FromResult(alsConfig);
        }

        public Task<List<ALSConfig>> GetAllExistAlsConfig()
        {
            try
            {
                _logs.DebugMsg("[DisplayMangerPlugin] GetAllExistAlsConfig ... in, AllALSConfig.Count = " + AllALSConfig.Count.ToString());

                var existConfigs = new List<ALSConfig>();
                // Keeps non-null entries whose ModelName, serialNumber, Edid.SerialNumber and
                // Edid.ServiceTag are all non-blank, then removes duplicates. The group key is an
                // anonymous type wrapping Edid, so duplicates are judged by Edid's own Equals and
                // GetHashCode, and the first entry in list order wins. Example: A and B share an
                // Edid and C lacks a ServiceTag, which yields [A].
                existConfigs = AllALSConfig.Where(config => config != null && config.Edid != null &&
                !string.IsNullOrWhiteSpace(config.ModelName) &&
                !string.IsNullOrWhiteSpace(config.serialNumber) &&
                !string.IsNullOrWhiteSpace(config.Edid.SerialNumber) &&
                !string.IsNullOrWhiteSpace(config.Edid.ServiceTag)).GroupBy(p => new { Edidz = p.Edid }).Select(g => g.First()).ToList();
                for (int i = 0; i < existConfigs.Count; i++)
                {

                    _logs.DebugMsg("[DisplayMangerPlugin] GetAllExistAlsConfig, ALSConfig index        : " + i.ToString());
                    _logs.DebugMsg("[DisplayMangerPlugin] GetAllExistAlsConfig, ALSConfig ModelName    : " + existConfigs[i].ModelName.ToString());
                    _logs.DebugMsg("[DisplayMangerPlugin] GetAllExistAlsConfig, ALSConfig SerialNumber : HASH:" + CommonFunctions.SensitiveDataStringHash(existConfigs[i].serialNumber));
                    _logs.DebugMsg("[DisplayMangerPlugin] GetAllExistAlsConfig, ALSConfig ServiceTag   : HASH:" + CommonFunctions.SensitiveDataStringHash(existConfigs[i].Edid.ServiceTag));
                    _logs.DebugMsg("[DisplayMangerPlugin] GetAllExistAlsConfig, ALSConfig EDID         : " + existConfigs[i].Edid.ToString());

                    _logs.DebugMsg("[DisplayMangerPlugin] GetAllExistAlsConfig, ALSConfig SupportALS   : " + existConfigs[i].isSupportALS.ToString());
                    _logs.DebugMsg("[DisplayMangerPlugin] GetAllExistAlsConfig, ALSConfig AllValue     : " + existConfigs[i].AllValue.ToString());
                    _logs.DebugMsg("[DisplayMangerPlugin] GetAllExistAlsConfig, AutoBrightness         : " + existConfigs[i].isAutoBrightness.ToString());
                    _logs.DebugMsg("[DisplayMangerPlugin] GetAllExistAlsConfig, AutoColorTemp          : " + existConfigs[i].isAutoColorTemp.ToString());
                    _logs.DebugMsg("[DisplayMangerPlugin] GetAllExistAlsConfig, RangeLevel Value       : " + existConfigs[i].AutoBrightnessRangeLevel.level_value.ToString());
                    _logs.DebugMsg("[DisplayMangerPlugin] GetAllExistAlsConfig, PrimaryMonitor         : " + existConfigs[i].isPrimaryMonitorSync.ToString());



                }

                _logs.DebugMsg("[DisplayMangerPlugin] GetAllExistAlsConfig ... out ");
                // Overwrites the shared list with the filtered one without taking
                // _ALSVCPChangeLock, so dropped entries are gone for every later caller.
                AllALSConfig = existConfigs;
                return Task.FromResult(existConfigs);

            }
            catch (Exception ex)
            {
                // Any exception, including a null AllALSConfig at the first log line, returns an
                // empty list and leaves AllALSConfig unchanged, because the assignment above is
                // never reached.
                WriteLog("GetAllExistAlsConfig Exception " + ex.Message, log_type.error);
                return Task.FromResult(new List<ALSConfig>());
            }

        }




    }
}
