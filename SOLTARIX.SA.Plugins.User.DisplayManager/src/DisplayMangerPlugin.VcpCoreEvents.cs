/*
 * Handles VCP change events from the VCP core plugin for the display manager and packs ALS
 * settings into the single value written to VCP code 66. Startup finds the VCP core plugin and
 * reads its current condition on a background task. Only when that condition is "started" does it
 * subscribe to the core plugin's four events and build the monitor list and ALS configs. Each
 * incoming VCP change is copied, handled by code (orientation, ALS state, USB, E9, colour preset),
 * re-raised on the thread pool to this plugin's subscribers, and may then start ALS sync on other
 * monitors. _AllInfoMonitors, AllALSConfig, the ALS busy flags and LastProcessedTimestamps are
 * shared by these paths; a 66 event clears a monitor's busy flag, and 67/68 sync is skipped while
 * any config is busy.
 */
using Torritix.Client.Framework.Common;
using Torritix.Client.Framework.Common.Annotations;
using Torritix.Client.Framework.Common.PluginConditions;
using Torritix.Client.Framework.Interfaces;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Linq;
using System.Numerics;
using System.Text.Json;
using System.Threading.Tasks;
using SOLTARIX.SA.Common;
using VcpCore.Common;
using VcpCore.Interfaces;
using static System.Net.Mime.MediaTypeNames;

namespace SOLTARIX.SA.Plugins.User.DisplayManager
{
    /// <summary>
    /// Class of Plugin for Display Manager.
    /// </summary>
    public partial class DisplayMangerPlugin : BaseAgentPlugin, IDisplayService
    {
        /// <summary>
        /// Rebuilds param.AllValue from param's flags and writes it to VCP 66 on the given monitor.
        /// The value string is only logged. Because param is passed by ref, the caller sees the new
        /// AllValue and result.
        /// </summary>
        private void SetALSAll(MonitorInfo monitorInfos, ref ALSConfig param, string value)
        {
            _logs.DebugMsg("[DisplayMangerPlugin] ALSFeature into SetALSAll to " + monitorInfos.edid.ModelName + ", param = " + param.AllValue.ToString() + ", value = " + value);
            _logs.DebugMsg("[DisplayMangerPlugin] ALSFeature into SetALSAll AutoBrightness . = " + param.isAutoBrightness.ToString());
            _logs.DebugMsg("[DisplayMangerPlugin] ALSFeature into SetALSAll AutoColorTemp .. = " + param.isAutoColorTemp.ToString());
            _logs.DebugMsg("[DisplayMangerPlugin] ALSFeature into SetALSAll RangeLevel Value = " + param.AutoBrightnessRangeLevel.level_value.ToString());
            _logs.DebugMsg("[DisplayMangerPlugin] ALSFeature into SetALSAll PrimaryMonitor . = " + param.isPrimaryMonitorSync.ToString());
            Trace.WriteLine("[DisplayMangerPlugin] ALSFeature into SetALSAll to " + monitorInfos.edid.ModelName + "...value = " + value);
            // AllValue is rebuilt before the capability check, so the caller gets the packed value
            // even when nothing is written.
            param.AllValue = UpdateAllValue(param);
            // This is a substring test on the raw capability string. When it fails, param.result
            // is left as it was, not set to false.
            if (monitorInfos.CapabilityString.Contains("66"))
            {
                // Blocks on the async write; result records whether the monitor accepted the new
                // packed value.
                if (SetVCPCapability(monitorInfos, (byte)0x66, param.AllValue).Result)
                {
                    param.result = true;
                }
                else
                {
                    param.result = false;
                }
            }
            _logs.DebugMsg("[DisplayMangerPlugin] ALSFeature leave SetALSAll ");
        }

        /// <summary>
        /// Packs the ALS flags into a copy of AllValue, changing only bits 0, 1, 4, 5, 6 and 7 and
        /// keeping all other bits. Example: AllValue 0 with auto brightness on, auto colour temp
        /// off, primary sync on and level 1 gives 0x02 | 0x20 | 0x40 = 0x62.
        /// </summary>
        private uint UpdateAllValue(ALSConfig config)
        {
            uint temp = config.AllValue;

            // Bits 0 and 1 are exclusive: auto brightness on sets bit 1 and clears bit 0, and off
            // does the reverse, so exactly one of them ends up set.
            if (config.isAutoBrightness)
            {
                temp &= 0xfffffffe;
                temp |= (0x00000002);
            }
            else
            {
                temp |= (0x00000001);
                temp &= 0xfffffffd;
            }
            // Bit 4 mirrors the auto colour temperature flag.
            if (config.isAutoColorTemp)
            {
                temp |= (0x00000010);
            }
            else
            {
                temp &= 0xffffffef;
            }

            // Bit 5 mirrors the primary monitor sync flag.
            if (config.isPrimaryMonitorSync)
            {
                temp |= (0x00000020);
            }
            else
            {
                temp &= 0xffffffdf;
            }
            // With a null range, bits 6 and 7 keep their earlier values.
            if (config.AutoBrightnessRangeLevel != null)
            {
                AutoBrightnessRangeLevel range = config.AutoBrightnessRangeLevel;
                // Bits 6–7 hold the range level: 0 gives 00, 1 sets only bit 6, 2 sets only bit 7.
                // Any other level leaves both bits unchanged.
                if (range.level_value == 0)
                {
                    temp &= 0xffffffbf;
                    temp &= 0xffffff7f;
                }
                else if (range.level_value == 1)
                {
                    temp |= (0x00000040);
                    temp &= 0xffffff7f;
                }
                else if (range.level_value == 2)
                {
                    temp &= 0xffffffbf;
                    temp |= (0x00000080);
                }
            }
            return temp;
        }
        /// <summary>
        /// Replaces the two-bit field at startBitPosition with value. Example: number 0xFF,
        /// position 2, value 1: the mask is 0b1100, clearing gives 0xF3, and OR-ing 0b0100 gives
        /// 0xF7.
        /// </summary>
        private uint SetBitsValue(uint number, int startBitPosition, int value)
        {
            uint mask = (uint)(0b11 << startBitPosition);

            number &= ~mask;

            // value is ORed in without masking, so it should be 0–3; any higher bits would spill
            // past the field.
            number |= (uint)(value << startBitPosition);

            return number;
        }
        /// <summary>
        /// Single-bit form of SetBitsValue. Only values 0 or 1 stay within the cleared bit.
        /// Example: number 0b100, position 2, value 0 returns 0.
        /// </summary>
        private uint SetBitValue(uint number, int startBitPosition, int value)
        {
            uint mask = (uint)(0b01 << startBitPosition);

            number &= ~mask;

            number |= (uint)(value << startBitPosition);

            return number;
        }
        /// <summary>
        /// Reads the two-bit field at startBitPosition. Example: 0xF7 at position 2 gives 0x3D
        /// &amp; 0b11 = 1.
        /// </summary>
        private uint GetBitsValue(uint number, int startBitPosition)
        {
            uint bits = (number >> startBitPosition) & 0b11;

            return bits;
        }
        /// <summary>
        /// Reads one bit. Example: 0b101 at position 2 gives 1.
        /// </summary>
        private uint GetBitValue(uint number, int startBitPosition)
        {
            uint bit = (number >> startBitPosition) & 0b01;

            return bit;
        }
        /// <summary>
        /// Matches "ON" in any letter case. Every other string, including null and empty, gives
        /// false.
        /// </summary>
        private bool StrConvertOnOff(string onoff)
        {
            _logs.DebugMsg("[DisplayMangerPlugin] DisplayMangerPlugin into StrConvertOnOff ");

            if (String.Equals(onoff, "ON", StringComparison.OrdinalIgnoreCase))
            {
                return true;
            }
            else
            {
                return false;
            }
        }
        /// <summary>
        /// Same match as StrConvertOnOff, but returns 1 or 0 for use as a numeric VCP value.
        /// </summary>
        private uint StrConvertUint(string onoff)
        {
            _logs.DebugMsg("[DisplayMangerPlugin] DisplayMangerPlugin into StrConvertUint ");

            if (String.Equals(onoff, "ON", StringComparison.OrdinalIgnoreCase))
            {
                return 1;
            }
            else
            {
                return 0;
            }
        }
        /// <summary>
        /// Raises the <see cref="VCPchanged"/> event.
        /// </summary>
        /// <param name="e">Event-specific data for the event.</param>
        protected virtual void OnVCPchanged(VCPchangedEventArgs e)
        {
            _logs.DebugMsg("[DisplayMangerPlugin] DisplayMangerPlugin brocast OnVCPchanged ...");

            // Copying the delegate first means the null check and the call use the same subscriber
            // list, even if handlers are removed in between.
            var handler = this.VCPchanged;
            if (handler != null)
            {
                // Handlers run on the thread pool and the task is not awaited. This method returns
                // at once, and the caller never sees exceptions thrown by handlers.
                var task = Task.Run(() =>
                {
                    handler(this, e);
                });
            }
        }
        /// <summary>
        /// Raises the <see cref="DDCCIStatuschanged"/> event.
        /// </summary>
        /// <param name="e">Event-specific data for the event.</param>
        protected virtual void OnDDCCIStatuschanged(DDCCIchangedEventArgs e)
        {
            _logs.DebugMsg("[DisplayMangerPlugin] DisplayMangerPlugin brocast OnDDCCIStatuschanged ...");

            var handler = this.DDCCIStatuschanged;
            if (handler != null)
            {
                var task = Task.Run(() =>
                {
                    handler(this, e);
                });
            }
        }
        /// <summary>
        ///  Raises the <see cref="MonitorinfoUpdated"/> event.
        /// </summary>
        /// <param name="e">Event-specific data for the event.</param>
        protected virtual void OnMonitorinfoUpdatechanged(MonitorinfoUpdateEventArgs e)
        {

            _logs.DebugMsg("[DisplayMangerPlugin] DisplayMangerPlugin Broadcast MonitorinfoUpdatechanged ...");


            // Same snapshot-then-dispatch pattern as OnVCPchanged: handlers run unawaited on the
            // thread pool.
            var handler = this.MonitorinfoUpdated;
            if (handler != null)
            {

                var task = Task.Run(() =>
                {
                    handler(this, e);
                }).ConfigureAwait(false);
            }

        }
        /// <summary>
        /// Raises the <see cref="Displaychanged"/> event.
        /// </summary>
        /// <param name="e">Event-specific data for the event.</param>
        protected virtual void OnDisplaychanged(DisplaychangedEventArgs e)
        {
            _logs.DebugMsg("[DisplayMangerPlugin] DisplayMangerPlugin brocast OnDisplaychanged ...");

            var handler = this.Displaychanged;
            if (handler != null)
            {
                var task = Task.Run(() =>
                {
                    handler(this, e);
                });
            }
        }

        /// <summary>
        /// Get monitors part
        /// </summary>
        private void InitializeMonitorsList()
        {
            _logs.DebugMsg("[DisplayMangerPlugin] DisplayMangerPlugin into InitializeMonitorsList ...");

            // The list is emptied before GetMonitors runs, so the logged count shows only what
            // this pass added.
            _AllInfoMonitors.Clear();
            GetMonitors();
            _logs.DebugMsg("[DisplayMangerPlugin] InitializeMonitorsList AllInfoMonitors.count is " + _AllInfoMonitors.Count.ToString());
        }
        /// <summary>
        /// Initializes the VCP core plug-in.
        /// </summary>
        private void InitializeVcpCorePlugin()
        {
            // Makes repeated calls harmless: the lookup and the condition subscription happen only
            // on the first call that finds no plugin yet.
            if (_VcpCorePlugin != null)
            {
                return;
            }
            // Asks for a single instance of the VCP core service; the rest of this file calls
            // through this field.
            _VcpCorePlugin = _agent.PluginManager.FindPluginByType<IVcpCoreService>(PluginResolution.SingleInstance);
            // Condition tracking, and with it the event subscription in
            // GetCurrentVcpCoreCondition, is set up only when the plugin supports condition
            // notifications.
            if (_VcpCorePlugin is IFrameworkPluginConditionNotification)
            {
                ((IFrameworkPluginConditionNotification)_VcpCorePlugin).PluginConditionChangeHandler += OnVcpCorePluginConditionChangeHandler;
                // Reads the current condition right after subscribing, so a plugin that has
                // already started is still handled without waiting for a change notification.
                GetCurrentVcpCoreCondition();
            }
        }
        private void GetCurrentVcpCoreCondition()
        {
            // Fire-and-forget: the caller returns before the condition is known, and the monitor
            // list may still be empty for a short time.
            _ = Task.Run(async () =>
            {
                // A plugin without condition notifications yields null here, and neither branch
                // below handles null.
                var condition = _VcpCorePlugin is IFrameworkPluginConditionNotification notification
                    ? await notification.CurrentConditionAsync()
                    : null;

                // The lock keeps the stored condition and the event subscriptions in step with
                // condition updates arriving from other threads.
                lock (_PluginConditionLock)
                {
                    // An error condition is only recorded; no events are subscribed and no
                    // monitors are loaded.
                    if (condition is PluginErrorCondition)
                    {
                        _logs.DebugMsg($"[DisplayMangerPlugin] GetCurrentVcpCoreCondition - Vcp Core Plugin is in an error condition");
                        _VcpCorePluginCondition = condition;
                    }
                    else if (condition is PluginStartedCondition)
                    {
                        _logs.DebugMsg($"[DisplayMangerPlugin] GetCurrentVcpCoreCondition - Vcp Core Plugin is in a started condition");
                        _VcpCorePluginCondition = condition;

                        // Only a started core plugin gets these four subscriptions, so VCP events
                        // reach this class only after this point.
                        _VcpCorePlugin.VCPchanged += this.show_VCPchangedEventArgs;
                        _VcpCorePlugin.Displaychanged += this.show_DisplaychangedEventArgs;
                        _VcpCorePlugin.DDCCIStatuschanged += this.show_DDCCIchangedEventArgs;
                        _VcpCorePlugin.MonitorinfoUpdated += this.show_MonitorinfoUpdatechangedEventArgs;

                        // The monitor list is built before the ALS configs, whose setup runs
                        // against the monitors just found.
                        InitializeMonitorsList();
                        InitializeAllALSInfo();
                    }
                }
            });
        }
        /// <summary>
        /// OnVCPchanged 事件，由 VcpCorePlugin 處理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void show_VCPchangedEventArgs(object sender, VCPchangedEventArgs e)
        {
            uint hexValue;
            uint.TryParse(e.value,NumberStyles.Integer, CultureInfo.CurrentCulture, out hexValue);
            _logs.DebugMsg("[DisplayMangerPlugin] Receive VcpChanged Event Notify from VcpCorePlugin");
            _logs.DebugMsg("[DisplayMangerPlugin] Send VcpChanged Event Notify from DisplayMangerPlugin");

            Trace.WriteLine("[DisplayMangerPlugin] show_VCPchangedEventArgs vcpcode = " + e.vcpcode.ToString() + " || monitor = " + e.monitor.edid.ModelName + " || e.Value = " + e.value.ToString());

            // A copy is forwarded instead of e, so the colour-preset step below can replace the
            // forwarded value without changing the incoming event.
            VCPchangedEventArgs test = new VCPchangedEventArgs();
            test.value = e.value;
            test.monitor = e.monitor;
            test.vcpcode = e.vcpcode;
            // Orientation handling runs for every event, before any code-specific branch.
            SetDisplayOrientation(test);
            // 解析 ALS 
            if (e.vcpcode.Equals("66"))
            {
                // The value is parsed as a decimal integer. A value that does not parse skips the
                // ALS update and leaves the busy flag set.
                if (uint.TryParse(e.value, NumberStyles.Integer, CultureInfo.CurrentCulture, out var out_rt66Value))
                {
                    // Decodes the packed 66 value into this monitor's ALS config; null means no
                    // config was updated.
                    ALSConfig alSConfig = UpdateALSFeatureByValue(e.monitor, out_rt66Value);
                    Trace.WriteLine("[DisplayMangerPlugin] show_VCPchangedEventArgs 0x66 " + out_rt66Value.ToString() + "|| AllValue = " + alSConfig?.AllValue.ToString());

                    if (alSConfig != null)
                    {
                        // Primary-sync handling runs before the busy flag is cleared.
                        CheckisPrimaryMonitorSyncOnOff(e.monitor, alSConfig, e.vcpcode);

                        // 更新 ALS Busy
                        int index = AllALSConfig.FindIndex(x => x.Edid.Equals(e.monitor.edid));
                        // Clearing this flag lets 67/68 sync resume once every config is idle
                        // again (see the All check below).
                        AllALSConfig[index].isBusy = false;

                        _logs.DebugMsg("[DisplayMangerPlugin] show_VCPchangedEventArgs " + AllALSConfig[index].ModelName + " : isBusy = false");
                    }
                }
            }
            if (e.vcpcode.Equals("E7"))
            {
                SetMonitorAllUSB(e);
            }
            if (e.vcpcode.Equals("E9"))
            {
                SetMonitorVCPE9(e);
            }
            // These codes refresh the monitor's colour preset and forward the preset string in
            // place of the raw value.
            if (e.vcpcode.Equals("DC") || e.vcpcode.Equals("F0") || e.vcpcode.Equals("14") || e.vcpcode.Equals("E2") || e.vcpcode.Equals("F4") || e.vcpcode.Equals("EA"))
            {
                string result = string.Empty;
                // For EA, the preset is refreshed only while Dolby is active; otherwise test.value
                // keeps the raw value.
                if (e.vcpcode.Equals("EA"))
                {
                    // Blocks this event thread until the Dolby status query completes.
                    if (GetDolbyStatus(e.monitor, false).Result.Item1)
                    {
                        _logs.DebugMsg("[DisplayMangerPlugin] show_VCPchangedEventArgs is Dolby");
                        result = SetMonitorColor(e);
                        test.value = result;
                    }
                }
                else
                {
                    result = SetMonitorColor(e);
                    test.value = result;
                }
            }

            // Subscribers are notified here, before the 67/68 checks. The early returns in that
            // block still skip the gaming, audio, USB-C and HDR steps further down.
            OnVCPchanged(test);

            // ALS part
            /*********************************Begin : 0x67,0x68 *********************************/
            if (e.vcpcode.Equals("67") || e.vcpcode.Equals("68"))
            {
                // From here on, any early return ends the whole handler, so the later steps do not
                // run for this event.
                if (AllALSConfig == null || AllALSConfig.Count == 0)
                {
                    Trace.WriteLine("[DisplayMangerPlugin] show_VCPchangedEventArgs 67 / 68, AllALSConfig empty");
                    _logs.DebugMsg(" [DisplayMangerPlugin] show_VCPchangedEventArgs 67 / 68, AllALSConfig empty");
                    return;
                }
                // Sync is suppressed while any monitor's ALS config is busy, not just this
                // monitor's, so one pending 66 update blocks sync for all.
                if (!AllALSConfig.All(config => config.isBusy == false))
                {
                    Trace.WriteLine("[DisplayMangerPlugin] show_VCPchangedEventArgs 67 / 68, -------------------- ALS Busy --------------------");
                    _logs.DebugMsg(" [DisplayMangerPlugin] show_VCPchangedEventArgs 67 / 68, -------------------- ALS Busy --------------------");
                    return;
                }
                // inValue is filled only for 68 and is used only for the parse check and the log.
                uint inValue = 0;
                // A 68 value that is not an integer stops processing of the event.
                if (e.vcpcode.Equals("68"))
                {
                    if (!uint.TryParse(e.value, 
                        NumberStyles.Integer, CultureInfo.CurrentCulture, 
                        out inValue))
                    {
                        WriteLog($"[DisplayMangerPlugin] show_VCPchangedEventArgs 68, parsing inValue to integer failed");
                        return;
                    }
                    WriteLog($"[DisplayMangerPlugin] show_VCPchangedEventArgs 68, inValue={inValue}");
                }

                // The ALS config is matched by EDID here, while the 0x10 block below matches by
                // display name.
                ALSConfig findinfo = AllALSConfig.Find(x => x.Edid.Equals(e.monitor.edid));
                if (findinfo != null)
                {
                    // Only a monitor with primary sync on can start sync to the others.
                    if (!findinfo.isPrimaryMonitorSync)
                    {
                        Trace.WriteLine($"[DisplayMangerPlugin] show_VCPchangedEventArgs 67 / 68, ModelName : { e.monitor.edid.ModelName}, ServiceTag : {e.monitor.edid.ServiceTag} -------------------- Not Primary --------------------");
                        _logs.DebugMsg($" [DisplayMangerPlugin] show_VCPchangedEventArgs 67 / 68, ModelName : { e.monitor.edid.ModelName}, ServiceTag : HASH:{SOLTARIX.SA.Common.CommonFunctions.SensitiveDataStringHash(e.monitor.edid.ServiceTag)} -------------------- Not Primary --------------------");
                        return;
                    }
                    else
                    {
                        // If both auto features are off, neither 67 nor 68 is propagated.
                        if (!(findinfo.isAutoBrightness == true || findinfo.isAutoColorTemp == true))
                        {
                            Trace.WriteLine($"[DisplayMangerPlugin] show_VCPchangedEventArgs 67 / 68, ModelName : { e.monitor.edid.ModelName}, ServiceTag : {e.monitor.edid.ServiceTag}, AutoBrightness off, AutoColorTemp off ...");
                            _logs.DebugMsg($" [DisplayMangerPlugin] show_VCPchangedEventArgs 67 / 68, ModelName : { e.monitor.edid.ModelName}, ServiceTag : HASH:{SOLTARIX.SA.Common.CommonFunctions.SensitiveDataStringHash(e.monitor.edid.ServiceTag)}, AutoBrightness off, AutoColorTemp off ...");
                            return;
                        }
                        else
                        {
                            // Each code needs its own feature: 67 needs auto brightness and 68
                            // needs auto colour temperature.
                            if (e.vcpcode.Equals("67") && !findinfo.isAutoBrightness)
                            {
                                Trace.WriteLine($"[DisplayMangerPlugin] show_VCPchangedEventArgs 67 , ModelName : { e.monitor.edid.ModelName}, ServiceTag : {e.monitor.edid.ServiceTag}, AutoBrightness off ...");
                                _logs.DebugMsg($" [DisplayMangerPlugin] show_VCPchangedEventArgs 67 , ModelName : { e.monitor.edid.ModelName}, ServiceTag : HASH:{SOLTARIX.SA.Common.CommonFunctions.SensitiveDataStringHash(e.monitor.edid.ServiceTag)}, AutoBrightness off ...");
                                return;
                            }
                            else if (e.vcpcode.Equals("68") && !findinfo.isAutoColorTemp)
                            {
                                Trace.WriteLine($"[DisplayMangerPlugin] show_VCPchangedEventArgs 68, ModelName : { e.monitor.edid.ModelName}, ServiceTag : {e.monitor.edid.ServiceTag}, AutoColorTemp off ...");
                                _logs.DebugMsg($" [DisplayMangerPlugin] show_VCPchangedEventArgs 68, ModelName : { e.monitor.edid.ModelName}, ServiceTag : HASH:{SOLTARIX.SA.Common.CommonFunctions.SensitiveDataStringHash(e.monitor.edid.ServiceTag)}, AutoColorTemp off ...");
                                return;
                            }
                        }
                    }
                }
                else
                {
                    Trace.WriteLine("[DisplayMangerPlugin] show_VCPchangedEventArgs 67 / 68, can not find ALSConfig ... ");
                    _logs.DebugMsg(" [DisplayMangerPlugin] show_VCPchangedEventArgs 67 / 68, can not find ALSConfig ... ");
                    return;
                }
                // Local time is used for the throttle below.
                DateTime now = DateTime.Now; // 使用本地時間戳
                Trace.WriteLine($"[DisplayMangerPlugin] show_VCPchangedEventArgs 67 / 68, ModelName : { e.monitor.edid.ModelName}, ServiceTag : {e.monitor.edid.ServiceTag}, DateTime = {now.ToString()}");
                _logs.DebugMsg($"[DisplayMangerPlugin] show_VCPchangedEventArgs 67 / 68, ModelName : { e.monitor.edid.ModelName}, ServiceTag : HASH:{SOLTARIX.SA.Common.CommonFunctions.SensitiveDataStringHash(e.monitor.edid.ServiceTag)}, DateTime = {now.ToString()}");


                // Timestamps are keyed by VCP code only, so events from different monitors with
                // the same code share one 4-second window.
                if (LastProcessedTimestamps.TryGetValue(e.vcpcode, out var lastProcessedTime))
                {
                    Trace.WriteLine("[DisplayMangerPlugin] show_VCPchangedEventArgs, lastProcessedTime = " + lastProcessedTime.ToString() + " || now - lastProcessedTime = " + (now - lastProcessedTime).TotalSeconds.ToString());
                    _logs.DebugMsg("[DisplayMangerPlugin] show_VCPchangedEventArgs, lastProcessedTime = " + lastProcessedTime.ToString() + " || now - lastProcessedTime = " + (now - lastProcessedTime).TotalSeconds.ToString());
                    // Throttle example: a 67 handled at 10:00:00 causes a 67 at 10:00:03 (3 s) to
                    // be skipped; one at 10:00:05 (5 s) is handled and becomes the new reference.
                    if ((now - lastProcessedTime).TotalSeconds < 4)
                    {
                        Trace.WriteLine("[DisplayManagerPlugin] show_VCPchangedEventArgs, Skipping VCP code " + e.vcpcode.ToString() + " event ... Time to close " + (now - lastProcessedTime).TotalSeconds.ToString());
                        _logs.DebugMsg("[DisplayManagerPlugin] show_VCPchangedEventArgs, Skipping VCP code " + e.vcpcode.ToString() + " event ... Time to close " + (now - lastProcessedTime).TotalSeconds.ToString());
                        return;
                    }
                    Trace.WriteLine("[DisplayManagerPlugin] show_VCPchangedEventArgs, need to sync " + (now - lastProcessedTime).TotalSeconds.ToString() + " ...");
                    _logs.DebugMsg("[DisplayManagerPlugin] show_VCPchangedEventArgs, need to sync " + (now - lastProcessedTime).TotalSeconds.ToString() + " ...");
                    // The timestamp is updated before sync starts, so events that follow within 4
                    // seconds are dropped even while that sync is still running.
                    LastProcessedTimestamps[e.vcpcode] = now; // 更新字典中的時間戳
                    PeocessALSTriggerEvent(e);
                    _logs.DebugMsg("[DisplayManagerPlugin] show_VCPchangedEventArgs => PeocessALSTriggerEvent, Completed processing VCP code 67 / 68.");
                }
                else
                {
                    // On the first event for a code, lastProcessedTime holds the default DateTime
                    // value, and that is what gets logged.
                    Trace.WriteLine("[DisplayManagerPlugin] show_VCPchangedEventArgs, lastProcessedTime = " + lastProcessedTime.ToString() + " || now = " + now.ToString());
                    _logs.DebugMsg("[DisplayManagerPlugin] show_VCPchangedEventArgs, lastProcessedTime = " + lastProcessedTime.ToString() + " || now = " + now.ToString());

                    // The first event for each code is always handled and starts that code's
                    // throttle window.
                    LastProcessedTimestamps[e.vcpcode] = now;
                    PeocessALSTriggerEvent(e);
                }
                _logs.DebugMsg("[DisplayManagerPlugin] show_VCPchangedEventArgs => PeocessALSTriggerEvent, End processing VCP code 67 / 68.");
            }
            /**********************************End : 0x67,0x68 ***********************************/

            /*********************************Begin : 0x10 ***********************************/
            if (e.vcpcode.Equals("10") || e.vcpcode.Equals("12") || e.vcpcode.Equals("E2") || e.vcpcode.Equals("14") || e.vcpcode.Equals("F0") || e.vcpcode.Equals("DC"))
            {
                // Matches the source monitor's ALS config by display name, ignoring case.
                ALSConfig alSConfig = AllALSConfig.Find(x => x.DisplayName.ToUpper(CultureInfo.InvariantCulture).Equals(e.monitor.DisplayName.ToUpper(CultureInfo.InvariantCulture)));
                if ((alSConfig != null) && (alSConfig.isPrimaryMonitorSync == true))
                {
                    // Walks the live monitor list, skipping the source monitor and any monitor
                    // without an ALS config.
                    for (int i = 0; i < _AllInfoMonitors.Count; i++)
                    {
                        MonitorInfo monitor = _AllInfoMonitors[i];
                        // This comparison is case-sensitive, unlike the ALS config lookups around
                        // it.
                        if (!e.monitor.DisplayName.Equals(monitor.DisplayName))
                        {
                            if ((AllALSConfig.Find(x => x.DisplayName.ToUpper(CultureInfo.InvariantCulture).Equals(monitor.DisplayName.ToUpper(CultureInfo.InvariantCulture)))) == null)
                            {
                                continue;
                            }
                            else
                            {
                                // A value that parses as an unsigned integer skips the monitor, so
                                // numeric values are never copied here.
                                if (uint.TryParse(e.value, NumberStyles.Integer, CultureInfo.CurrentCulture, out var out_rt12Value))
                                {
                                    continue;
                                }
                                else if (e.vcpcode.Equals("E2"))
                                {
                                    // A non-numeric E2 value is written to each other configured
                                    // monitor as its colour preset string.
                                    SetVCPCapability(monitor, "colorpreset", e.value);
                                }
                                else
                                {
                                    // A non-numeric value for any code other than E2 ends the loop
                                    // at the first configured monitor.
                                    break;
                                }
                            }
                        }
                    }
                }
            }
            /**********************************End : 0x10 ***********************************/
            GamingChangeEventHandle(test);
            // Gaming and audio handling get the copy, so they see the colour-preset string when
            // one replaced the raw value.
            AudioChangeEventHandleAsync(test);
            // For EA the preset is refreshed again under the same Dolby check, and the USB-C
            // prioritization is read, blocking until it finishes.
            if (e.vcpcode.Equals("EA"))
            {
                if (GetDolbyStatus(e.monitor, false).Result.Item1)
                {
                    SetMonitorColor(e);
                }
                GetUSBCPrioritization(test.monitor).Wait();
            }
            // The HDR status is read, blocking, for every event that reaches the end of the
            // handler.
            GetHDRStatus(test.monitor, true).Wait();

        }
        /// <summary>
        /// Stores E9 values other than "1" and "2" through the display data manager. Those two
        /// values, non-integers and a null monitor are only logged.
        /// </summary>
        private void SetMonitorVCPE9(VCPchangedEventArgs vCPchangedEventArgs)
        {
            if (vCPchangedEventArgs.monitor != null)
            {
                if (vCPchangedEventArgs.value == "1" || vCPchangedEventArgs.value == "2")
                {
                    _logs.DebugMsg("[DisplayMangerPlugin][SetMonitorE9] E9 is 1 or 2.");
                }
                else
                {
                    // Without a display data manager, the value is silently ignored.
                    if (_displayDataManger != null)
                    {
                        // The value is parsed as a signed int and then cast to uint for storage.
                        if (int.TryParse(vCPchangedEventArgs.value, out int numberValue))
                        {
                            _displayDataManger.SetMonitorE9(vCPchangedEventArgs.monitor, (uint)numberValue);
                        }
                        else
                        {
                            _logs.DebugMsg("[DisplayManagerPlugin][SetMonitorE9] Convert：" + vCPchangedEventArgs.value);
                        }
                    }
                }
            }
            else
            {
                _logs.DebugMsg("[DisplayMangerPlugin][SetMonitorE9] monitor info is null.");
            }
        }
        /// <summary>
        /// Reads the monitor's current colour preset, stores it in the display data manager and
        /// returns it. It returns an empty string when there is no monitor or data manager, the
        /// read fails, or the value is not a string.
        /// </summary>
        private string SetMonitorColor(VCPchangedEventArgs vCPchangedEventArgs)
        {
            if (vCPchangedEventArgs.monitor != null)
            {
                // Default result, kept if no data manager is present, so the method falls through
                // to the empty return.
                var out_rt = new ObjGetVCP { result = false, value = null };
                if (_displayDataManger != null)
                {
                    // This call's result is discarded; the preset actually used is read on the
                    // next line.
                    GetVCPCapability(vCPchangedEventArgs.monitor, 0xE2);
                    // Blocks until the VCP core plugin returns the colour preset.
                    out_rt = _VcpCorePlugin.GetVCPCapability(vCPchangedEventArgs.monitor, "colorpreset").Result;
                    if (out_rt.result)
                    {
                        // Only a string value is stored; any other type counts as no preset.
                        if (out_rt.value is string result_str)
                        {
                            _logs.DebugMsg("SetMonitorColor value : " + result_str);
                            _displayDataManger.SetDisplayData_string(vCPchangedEventArgs.monitor, "colorpreset", result_str);
                            return result_str;
                        }
                    }
                    else
                    {
                        _logs.DebugMsg("[SetMonitorColor] SetMonitorColor is fail.");
                    }
                }
            }
            else
            {
                _logs.DebugMsg("[DisplayMangerPlugin][SetMonitorColor] monitor info is null.");
            }

            // Callers copy this empty string into the forwarded event value.
            return string.Empty;
        }

        /// <summary>
        /// Triggers the ambient light sensing (ALS) sync on the other monitors.
        /// </summary>
        /// <param name="e">Event data related to VCP (Virtual Control Panel) changes.</param>
        private void PeocessALSTriggerEvent(VCPchangedEventArgs e)
        {
            // Starts ALS sync from the source monitor to each other monitor that supports the
            // event's VCP code.
            WriteLog($"[PeocessALSTriggerEvent] e.ModelName : {e.monitor.edid.ModelName}, ServiceTag : HASH:{SOLTARIX.SA.Common.CommonFunctions.SensitiveDataStringHash(e.monitor.edid.ServiceTag)} ...... in");
            // With no known monitors there is nothing to sync.
            if (_AllInfoMonitors.Count == 0)
            {
                Trace.WriteLine("[DisplayMangerPlugin] PeocessALSTriggerEvent _AllInfoMonitors.Count == 0 ...");
                _logs.DebugMsg("[DisplayMangerPlugin] PeocessALSTriggerEvent _AllInfoMonitors.Count == 0 ...");
                return;
            }
            WriteLog("[PeocessALSTriggerEvent] source monitor is " + e.monitor.modelName + " | HASH:" + SOLTARIX.SA.Common.CommonFunctions.SensitiveDataStringHash(e.monitor.edid.ServiceTag));
            // 複製clone _AllInfoMonitors部份 
            List<MonitorInfo> CloneAllInfoMonitors = _AllInfoMonitors.ToList();
            // Iterates a copy, so clearing and rebuilding _AllInfoMonitors during the loop does
            // not disturb it.
            foreach (var targetMonitor in CloneAllInfoMonitors)
            {
                // Monitors are matched by EDID, so the source monitor is never a target.
                if (!e.monitor.edid.Equals(targetMonitor.edid))
                {
                    // The VCP code must be a key in the target's capability dictionary; monitors
                    // without it are skipped.
                    if (!targetMonitor.CapabilityDic.ContainsKey(e.vcpcode))
                    {
                        WriteLog($"[PeocessALSTriggerEvent] vcp [{e.vcpcode}] event come with primary sync on of [{e.monitor.modelName}], but model [{targetMonitor.modelName}] didn't own this capability, continue loop");
                        continue;
                    }
                    WriteLog("[PeocessALSTriggerEvent] Target monitor is " + targetMonitor.modelName + " | HASH:" + SOLTARIX.SA.Common.CommonFunctions.SensitiveDataStringHash(targetMonitor.edid.ServiceTag));
                    // 觸發sync 
                    Task.Run(async () => {
                        // Each target's sync runs unawaited on the thread pool. This method, and
                        // the closing log, finish before those syncs complete, and their
                        // exceptions are not seen here.
                        await PeocessALSTriggerEvent(e, targetMonitor);
                    });
                }
            }
            WriteLog("[PeocessALSTriggerEvent] show_VCPchangedEventArgs vcpcode = 67 68 ... out");
        }
    }
}
