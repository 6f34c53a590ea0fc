/*
 * Relays monitor events from the VcpCore plugin to this plugin's own subscribers and implements
 * the display query and display setting members of IDisplayService, one monitor per call. Read
 * methods draw on three sources. _DisplayPropertiesPlugin supplies OS-level modes, orientation and
 * HDR state. DDC/CI reads through GetVCPCapability supply monitor-side values. The per-monitor
 * cache in _displayDataManger holds results between calls. GetDisplayPropertiesInfo returns a
 * cached entry when one exists and otherwise builds one and stores it; the status getters and
 * setters then write single fields into the entry the data manager hands back. The public methods
 * wait synchronously on any task they call and return completed tasks through Task.FromResult.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Torritix.Client.Framework.Common;
using Torritix.Client.Framework.Common.Annotations;
using Torritix.Client.Framework.Common.Extensions;
using Torritix.Client.Framework.Interfaces;
using SOLTARIX.SA.Common;
using VcpCore.Common;
using VcpCore.Interfaces;
using System.Diagnostics;

namespace SOLTARIX.SA.Plugins.User.DisplayManager
{
    public partial class DisplayMangerPlugin : BaseAgentPlugin, IDisplayService 
    {
        #region About DDCCI Plugin
        /// <summary>
        /// Re-raises a DDC/CI status change in a fresh event-args object that carries the same
        /// DDCisON flag and a Clone() of the reported monitor, so subscribers receive the clone
        /// rather than the incoming object.
        /// </summary>
        private void show_DDCCIchangedEventArgs(object sender, DDCCIchangedEventArgs e)
        {
            _logs.DebugMsg("[DisplayMangerPlugin] Receive DDCCIStatuschanged Event Notify from VcpCorePlugin");
            _logs.DebugMsg("[DisplayMangerPlugin] Send DDCCIStatuschanged Event Notify from DisplayMangerPlugin");

           _AllInfoMonitors.Find(m => m.edid.Equals(e.monitors.edid));
            e.monitors.Clone();

            DDCCIchangedEventArgs _DDCCIchangedEventArgs = new DDCCIchangedEventArgs();
            _DDCCIchangedEventArgs.DDCisON = e.DDCisON;
            _DDCCIchangedEventArgs.monitors = e.monitors.Clone();
            OnDDCCIStatuschanged(_DDCCIchangedEventArgs);
        }

        /// <summary>
        /// Replaces _AllInfoMonitors with a new list holding the incoming monitors, then forwards a
        /// second list built with ToList, so subscribers that add or remove entries do not alter
        /// the plugin's field. InitializeAllALSInfo and the EA notification run only after the
        /// field has been replaced and the event has been raised.
        /// </summary>
        private void show_DisplaychangedEventArgs(object sender, DisplaychangedEventArgs e)
        {
            _logs.DebugMsg("[DisplayMangerPlugin] Receive DisplayChanged Event Notify from VcpCorePlugin");
            _logs.DebugMsg("[DisplayMangerPlugin] Send DisplayChanged Event Notify from DisplayMangerPlugin");
            _AllInfoMonitors = new List<MonitorInfo>(e.monitors);  
            DisplaychangedEventArgs _DisplaychangedEventArgs = new DisplaychangedEventArgs();
            _DisplaychangedEventArgs.count = e.count;
            _DisplaychangedEventArgs.monitors = _AllInfoMonitors.ToList();
            OnDisplaychanged(_DisplaychangedEventArgs);
            InitializeAllALSInfo();
            NotifyEAPluginAllInfoMonitorsChanged();
        }

        /// <summary>
        /// Forwards a monitor-info update in a new MonitorinfoUpdateEventArgs that carries the same
        /// edid and monitor values as the incoming event.
        /// </summary>
        private void show_MonitorinfoUpdatechangedEventArgs(object sender, MonitorinfoUpdateEventArgs e)
        {
            _logs.DebugMsg("[DisplayMangerPlugin] Receive MonitorinfoUpdatechanged Event Notify from VcpCorePlugin");
         
            _logs.DebugMsg("[DisplayMangerPlugin] Send MonitorinfoUpdatechanged Event Notify from DisplayMangerPlugin");
            MonitorinfoUpdateEventArgs _MonitorinfoUpdateEventArgs = new MonitorinfoUpdateEventArgs {
                edid = e.edid,
                monitor = e.monitor
            };
            OnMonitorinfoUpdatechanged(_MonitorinfoUpdateEventArgs);          
        }
        #endregion

        #region Initialization Event Handler, Check Ready Action
        /// <summary>
        /// Any condition change reported by the VcpCore plugin triggers a fresh read of its current
        /// condition.
        /// </summary>
        private void OnVcpCorePluginConditionChangeHandler(object sender, EventArgs e)
        {
            GetCurrentVcpCoreCondition();
        }

        /// <summary>
        /// Runs InitializeVcpCorePlugin only when the started-plugins notification includes at
        /// least one plugin implementing IVcpCoreService. A null event, a null or empty
        /// ChangedPlugins list, or a batch holding only other plugins returns without doing
        /// anything.
        /// </summary>
        private void PluginManagerOnPluginsStarted(object sender, PluginsStartedEventArgs e)
        {
            if (e == null)
            {
                return;
            }

            if (e.ChangedPlugins == null)
            {
                return;
            }

            if (!e.ChangedPlugins.Any())
            {
                return;
            }

            if (!e.ChangedPlugins.OfType<IVcpCoreService>().Any())
            {
                return;
            }

            InitializeVcpCorePlugin();
        }
        #endregion

        #region Display Plugin Event Handler
        private void OnHDRStatusChangeHandler(object sender, bool e)
        {
            // Copies the event delegate into a local so the null test and the firing use the same
            // snapshot even if a subscriber detaches in between; with no subscribers nothing
            // fires. The HDR flag passes unchanged to AsyncFireAndForget with this plugin as
            // sender.
            EventHandler<bool> handler = HDRChangeEvent;
            if (handler == null)
            {
                return;
            }
            handler.AsyncFireAndForget(this, e);
        }
        #endregion

        #region IDisplayService Methods
        /// <summary>
        /// Waits on _DisplayPropertiesPlugin for the supported modes and current orientation. It
        /// copies both into the cached display entry and the modes into the cached gaming entry,
        /// each only when that entry already exists for the monitor. No cache entry is created
        /// here; a monitor without one just gets the fresh result.
        /// </summary>
        public Task<DisplaySupportedProperties> GetDisplaySupportedProperties(MonitorInfo monitorInfo)
        {
            _logs.DebugMsg($"[DisplayMangerPlugin] GetDisplaySupportedProperties {monitorInfo.modelName} start");
            DisplayPropertiesInfo rc = null;
            if (_DisplayPropertiesPlugin != null)
            {
                _logs.DebugMsg($"[DisplayMangerPlugin] GetDisplaySupportedProperties _DisplayPropertiesPlugin.GetDisplaySupportedProperties go");
                rc = _DisplayPropertiesPlugin.GetDisplaySupportedProperties(monitorInfo).Result;
                _logs.DebugMsg($"[DisplayMangerPlugin] GetDisplaySupportedProperties rc.SupportedProperties.Properties.Count : {rc.SupportedProperties.Properties.Count}");
                _logs.DebugMsg($"[DisplayMangerPlugin] GetDisplaySupportedProperties rc.CurrentOrientation : {rc.CurrentOrientation}");
                if (_displayDataManger != null)
                {
                    _logs.DebugMsg($"[DisplayMangerPlugin] find display data go");
                    if (_displayDataManger.GetMonitorDisplayPropertiesInfo(monitorInfo, out DisplayPropertiesInfo mdDisplayPropertiesInfo))
                    {
                        _logs.DebugMsg($"[DisplayMangerPlugin] GetDisplaySupportedProperties update display data go");
                        mdDisplayPropertiesInfo.SupportedProperties = rc.SupportedProperties;
                        mdDisplayPropertiesInfo.CurrentOrientation = rc.CurrentOrientation;
                    }

                    if (_displayDataManger.GetMonitorGamingDisplayPropertiesInfo(monitorInfo, out GamingDisplayPropertiesInfo mdValue))
                    {
                        _logs.DebugMsg($"[DisplayMangerPlugin] GetMonitorGamingDisplayPropertiesInfo update display data go");
                        mdValue.SupportedProperties = rc.SupportedProperties;
                    }
                }
            }
            _logs.DebugMsg($"[DisplayMangerPlugin] GetDisplaySupportedProperties {monitorInfo.modelName} done");
            return Task.FromResult(rc.SupportedProperties);
        }

        /// <summary>
        /// To Get All of Display Properties Information with the given monitor definition , such as suppored properties, current orientation, HDR status and other feaures.
        /// </summary>
        /// <param name="monitorInfos">Given monitor.</param>
        /// <returns>Returns target monitor definition.</returns>
        public Task<DisplayPropertiesInfo> GetDisplayPropertiesInfo(MonitorInfo monitorInfos)
        {
            _logs.DebugMsg($"[DisplayMangerPlugin] GetDisplayPropertiesInfo start");

            // A cached entry short-circuits everything below: when the data manager holds info for
            // this monitor it is returned as is, so the capability checks and DDC/CI reads run
            // only when nothing is cached for the monitor.
            DisplayPropertiesInfo mdValue = new DisplayPropertiesInfo();
            if (_displayDataManger != null)
            {
                if(_displayDataManger.GetMonitorDisplayPropertiesInfo(monitorInfos, out mdValue))
                {
                    System.Diagnostics.Trace.WriteLine($"~~~########### Get in GetDisplayPropertiesInfo~~~~~{mdValue.isDolbyEnable}");
                    return Task.FromResult(mdValue);
                }
            }
            
            // These defaults reach _DisplayPropertiesPlugin whenever the matching support check
            // fails: no USB-C prioritization and HDR and Dolby both off.
            string capability = monitorInfos.CapabilityString;
            USBCPrioritizationType uSBCPrioritizationType = USBCPrioritizationType.NONE_OF_USB;

            bool isHDREnable = false;
            bool isDolbyEnable = false;


            var supportedHDR = IsSupportHDR(capability);
            var supportedUSBC = IsSupportUSBCPrioritization(capability);
            var supportedDolby = IsSupportDolbyVision(monitorInfos).Result;
            bool? supported_OSD_Orientation = IsSupportWriteOSDOrientation(capability);
            bool supportedAutoRotation = IsSupportAutoRotation(monitorInfos);
            _logs.DebugMsg($"[DisplayMangerPlugin] GetDisplayPropertiesInfo supportedHDR:{supportedHDR}");
            _logs.DebugMsg($"[DisplayMangerPlugin] GetDisplayPropertiesInfo supportedUSBC:{supportedUSBC}");
            _logs.DebugMsg($"[DisplayMangerPlugin] GetDisplayPropertiesInfo supportedDolby:{supportedDolby}");
            _logs.DebugMsg($"[DisplayMangerPlugin] GetDisplayPropertiesInfo supported_OSD_Orientation:{supported_OSD_Orientation}");
            _logs.DebugMsg($"[DisplayMangerPlugin] GetDisplayPropertiesInfo supportedAutoRotation:{supportedAutoRotation}");
            if (supportedHDR)
            {
                // The do-while reads VCP code 0xE2 at least once and at most three times, stopping
                // at the first success. For example fail, fail, success makes three reads, and
                // three failures leave result holding the last failed read. If the plugin is
                // disposed before a read, break leaves the loop without evaluating its condition
                // and can leave result null, which the null test after the loop covers.
                int retry_num = 0;
                ObjGetVCP result = null;
                do
                {
                    if (IsDisposed)
                    {
                        _logs?.DebugMsg("GetDisplayPropertiesInfo IsDisposed");
                        break;
                    }
                    result = GetVCPCapability(monitorInfos, 0xE2).Result;
                    retry_num++;
                } while (!result.result && retry_num < 3);
                if (result != null && result.result)
                {
                    // HDR counts as enabled when the 0xE2 value equals any of these twelve codes;
                    // a successful read of any other value leaves isHDREnable false.
                    uint[] list = { 0x25, 0x23, 0x24, 0x26, 0x27, 0x31, 0x3A, 0x3B, 0x3C, 0x40, 0x3E, 0x3F };
                    foreach (var item in list)
                    {
                        if(item.Equals(Convert.ToUInt32(result.value)))
                        {
                            isHDREnable = true;
                            _logs.DebugMsg($"[DisplayMangerPlugin] GetDisplayPropertiesInfo isHDREnable:{isHDREnable}");
                            break;
                        }
                    }

                    // Dolby is enabled only when the monitor advertises Dolby Vision, its
                    // DOLBYVISION reading is "ON" ignoring case, and the same 0xE2 value is one of
                    // these three codes. All three codes are also in the HDR list above, so
                    // isDolbyEnable true implies isHDREnable true. The DOLBYVISION reading happens
                    // only after a successful 0xE2 read and only for Dolby-capable monitors.
                    if (supportedDolby && GetDolbyVisionStatus(monitorInfos).Result.Equals("ON", StringComparison.OrdinalIgnoreCase))
                    {
                        uint[] data = { 0x40, 0x3E, 0x3F }; 
                        foreach (var item in data)
                        {
                            if (item.Equals(Convert.ToUInt32(result.value)))
                            {
                                isDolbyEnable = true;
                                _logs.DebugMsg($"[DisplayMangerPlugin] GetDisplayPropertiesInfo isDolbyEnable:{isDolbyEnable}");
                                break;
                            }
                        }
                    }
                }
            }

            // USB-C prioritization is read from the monitor only when the capability string
            // advertises it; otherwise NONE_OF_USB is passed on.
            if (supportedUSBC)
            {
                uSBCPrioritizationType = GetUSBCPrioritization(monitorInfos).Result;
            }

            // _DisplayPropertiesPlugin assembles the entry from OS-side data plus the flags
            // computed above; the OSD orientation and auto-rotation fields are then written onto
            // the object it returns.
            mdValue = _DisplayPropertiesPlugin.GetDisplayPropertiesInfo(
                monitorInfos, 
                capability, 
                supportedHDR, 
                supportedDolby,
                isHDREnable,
                isDolbyEnable,
                supportedUSBC, 
                uSBCPrioritizationType).Result;

            //Get OSDOrientation - start
            mdValue.Supported_OSD_Orientation = supported_OSD_Orientation;
            mdValue.IsSupportedAutoRotation = supportedAutoRotation;
            mdValue.IsEnableAutoRotation = GetAutoRotation(monitorInfos).Result;
            // The monitor's orientation string is turned back into a DisplayOrientation by finding
            // its index in OrientationString and subtracting one, the reverse of the +1 used when
            // writing; a match at index 1 gives the enum value 0. The loop does not stop at a
            // match, so a repeated string resolves to its last index. A string not in the array
            // leaves Current_OSD_Orientation as the plugin set it.
            if (mdValue.Supported_OSD_Orientation.HasValue)
            {
                string currentOrien = GetOSDOrientation(monitorInfos).Result;
                for(int i = 0; i < OrientationString.Length; i++)
                {
                    if(currentOrien.Equals(OrientationString[i]))
                    {
                        mdValue.Current_OSD_Orientation = (DisplayOrientation)(i-1);
                    }
                }
                // The supported OSD orientation list is attached only when the plugin returned a
                // SupportedProperties object.
                if (mdValue != null && mdValue.SupportedProperties != null)
                {
                    mdValue.SupportedProperties.OSD_Orientations = IsSupportOSDOrientation(capability);
                }
            }
            //Get OSDOrientation - end 

            if (_displayDataManger != null)
            {
                System.Diagnostics.Trace.WriteLine($"~~~########### Set in GetDisplayPropertiesInfo~~~~~{mdValue.isDolbyEnable}");
                // Storing the built entry makes the next call for this monitor return it from the
                // cache check at the top of the method.
                _displayDataManger.SetMonitorDisplayPropertiesInfo(monitorInfos, mdValue);
            }
            
            return Task.FromResult(mdValue);
        }

        /// <summary>
        /// Get target monitor HDR status by given monitor definition.
        /// </summary>
        /// <param name="monitorInfos">Given monitor.</param>
        /// <returns>Return TRUE or FALSE</returns>
        public Task<bool> GetHDRStatus(MonitorInfo monitorInfos, bool reGet = false)
        {
            // The result is true only when the OS reports HDR on for the monitor's edid and the
            // 0xE2 value parses as an unsigned integer in the same twelve-code list used by
            // GetDisplayPropertiesInfo; OS HDR on with three failed reads gives false. The
            // combined value is also written into the cached entry's isHDREnable when one exists.
            // A monitor without HDR in its capability string returns false without reading or
            // touching the cache.
            _logs.DebugMsg($"[DisplayMangerPlugin] GetHDRStatus start");

            string capability = monitorInfos.CapabilityString;

            bool supportedHDR = IsSupportHDR(capability);
            _logs.DebugMsg($"[DisplayMangerPlugin] GetHDRStatus supportedHDR :{supportedHDR}");
            if (supportedHDR)
            {
                _logs.DebugMsg($"[DisplayMangerPlugin] _DisplayPropertiesPlugin.GetHDRStatus go");
                bool retMonitor = _DisplayPropertiesPlugin.GetHDRStatus(monitorInfos.edid).Result;
                _logs.DebugMsg($"[DisplayMangerPlugin] _DisplayPropertiesPlugin GetHDRStatus go");
                int retry_num = 0;
                ObjGetVCP result = null;
                bool isInRange = false;
                do
                {
                    // The same up-to-three-attempt read of 0xE2 as in GetDisplayPropertiesInfo,
                    // here at low DDC/CI priority, without a disposed check, and with reGet passed
                    // through unchanged.
                    result = GetVCPCapability(monitorInfos, 0xE2, Guid.Empty, 0, Priority.DDC_CI_LOW_PRORITY, reGet).Result;
                    retry_num++;
                } while (!result.result && retry_num < 3);
                _logs.DebugMsg($"[DisplayMangerPlugin] GetHDRStatus ObjGetVCP.result :{result.result}");
                if (result.result)
                {
                    _logs.DebugMsg($"[DisplayMangerPlugin] GetHDRStatus ObjGetVCP.value :" + result.value.ToString());
                    // The value is parsed from its string form, so a value whose text is not an
                    // unsigned integer counts as out of range rather than throwing.
                    if (uint.TryParse(result.value.ToString(), out uint retValue))
                    {
                        _logs.DebugMsg($"[DisplayMangerPlugin] GetHDRStatus retValue :{retValue}");
                        var list = new List<uint> { 0x25, 0x23, 0x24, 0x26, 0x27, 0x31, 0x3A, 0x3B, 0x3C, 0x40, 0x3E, 0x3F };
                        isInRange = list.Contains(retValue);
                    }
                }
              
                if (_displayDataManger != null)
                {
                    if (_displayDataManger.GetMonitorDisplayPropertiesInfo(monitorInfos, out DisplayPropertiesInfo disInfo))
                    {
                        System.Diagnostics.Trace.WriteLine($"~~~########### Set in GetHDRStatus~~~~~{disInfo.isDolbyEnable}");
                        disInfo.isHDREnable = retMonitor && isInRange;
                    }
                }                              
                return Task.FromResult(retMonitor && isInRange);
            }
            _logs.DebugMsg($"[DisplayMangerPlugin] SetOrientation done");
            return Task.FromResult(false);
        }

        /// <summary>
        /// Get target monitor Dolby status together with the monitor's Dolby Vision setting.
        /// </summary>
        /// <param name="monitorInfos">Given monitor.</param>
        /// <returns>Return the Dolby status and whether Dolby Vision is ON</returns>
        public Task<(bool, bool)> GetDolbyStatus(MonitorInfo monitorInfos, bool reGet = false)
        {
            // The first tuple item is the computed Dolby enable state; the second is whether the
            // monitor's DOLBYVISION reading is "ON". Both are false whenever HDR or Dolby Vision
            // support is missing.
            bool isDolbyEnable = false;
            bool DolbyVisionStatus;
            
            string capability = monitorInfos.CapabilityString;
            var supportedHDR = IsSupportHDR(capability);
            var supportedDolby = IsSupportDolbyVision(monitorInfos).Result;
            _logs.DebugMsg($"[DisplayMangerPlugin] GetDisplayPropertiesInfo supportedHDR:{supportedHDR}");
            _logs.DebugMsg($"[DisplayMangerPlugin] GetDisplayPropertiesInfo supportedDolby:{supportedDolby}");
            if (supportedHDR )
            {
                if(supportedDolby)
                {
                    int retry_num = 0;
                    ObjGetVCP result = null;
                    do
                    {
                        if (IsDisposed)
                        {
                            _logs?.DebugMsg("GetDisplayPropertiesInfo IsDisposed");
                            break;
                        }
                        result = GetVCPCapability(monitorInfos, 0xE2, Guid.Empty, 0, Priority.DDC_CI_LOW_PRORITY, reGet).Result;
                        retry_num++;
                    } while (!result.result && retry_num < 3);

                    // The DOLBYVISION reading is taken even when every 0xE2 read failed, so the
                    // second item can be true while the first is false. An empty string compares
                    // unequal to "ON" and counts as off.
                    DolbyVisionStatus = GetDolbyVisionStatus(monitorInfos).Result.Equals("ON", StringComparison.OrdinalIgnoreCase) ? true : false;
                    // The property pattern also rejects a null result, which occurs when the
                    // disposed check breaks out before the first read.
                    if (DolbyVisionStatus && result is { result:true })
                    {
                        uint[] data = { 0x40, 0x3E, 0x3F };
                        foreach (var item in data)
                        {
                            if (item.Equals(Convert.ToUInt32(result.value)))
                            {
                                isDolbyEnable = true;
                                _logs.DebugMsg($"[DisplayMangerPlugin] GetDisplayPropertiesInfo isDolbyEnable:{isDolbyEnable}");
                                break;
                            }
                        }
                    }

                    // Only the isDolbyEnable field of an existing cache entry is updated; without
                    // an entry the value is only returned.
                    if (_displayDataManger != null)
                    {
                        if (_displayDataManger.GetMonitorDisplayPropertiesInfo(monitorInfos, out DisplayPropertiesInfo disInfo))
                        {
                            System.Diagnostics.Trace.WriteLine($"~~~########### Set in GetDolbyStatus~~~~{disInfo.isDolbyEnable}");
                            disInfo.isDolbyEnable = isDolbyEnable;
                        }
                    }

                    return Task.FromResult((isDolbyEnable, DolbyVisionStatus));
                }
            }
          
            return Task.FromResult((false, false));
        }

        /// <summary>
        /// To Get Current Display Properties Information with the given monitor definition , such ad HDR status and other feaures.
        /// </summary>
        /// <param name="monitorInfo">Given monitor.</param>
        /// <returns>Returns target monitor definition.</returns>
        public Task<DisplayCurrentPropertiesInfo> GetCurrentDisplayProperties(MonitorInfo monitorInfo)
        {
            _logs.DebugMsg("[DisplayMangerPlugin] GetCurrentDisplayProperties start");
            // Without _DisplayPropertiesPlugin the caller gets a new, default
            // DisplayCurrentPropertiesInfo.
            DisplayCurrentPropertiesInfo rc = new DisplayCurrentPropertiesInfo();
            if (_DisplayPropertiesPlugin != null)
            {
                rc = _DisplayPropertiesPlugin.GetCurrentDisplayProperties(monitorInfo).Result;
                string capability = monitorInfo.CapabilityString;
                bool supportedHDR = IsSupportHDR(capability);
                bool supportedUSBC = IsSupportUSBCPrioritization(capability);
                _logs.DebugMsg($"[DisplayMangerPlugin] GetCurrentDisplayProperties supportedHDR:{supportedHDR}");
                _logs.DebugMsg($"[DisplayMangerPlugin] GetCurrentDisplayProperties supportedUSBC:{supportedUSBC}");
                if (supportedHDR)
                {
                    // Unlike GetHDRStatus, the HDR flag here is the OS-level status alone, with no
                    // 0xE2 check against the monitor.
                    rc.isHDREnable = _DisplayPropertiesPlugin.GetHDRStatus(monitorInfo.edid).Result;
                    _logs.DebugMsg($"[DisplayMangerPlugin] GetCurrentDisplayProperties isHDREnable:{rc.isHDREnable}");
                }
                if (supportedUSBC)
                {
                    rc.USBCPrioritizationType = GetUSBCPrioritization(monitorInfo).Result;
                }
            }
            _logs.DebugMsg("[DisplayMangerPlugin] GetCurrentDisplayProperties done");
            return Task.FromResult(rc);
        }

        /// <summary>
        /// Set properties (Resolution and Refresh Rate) and Orientation to target monitor.
        /// </summary>
        /// <param name="monitorInfos">Given monitor.</param>
        /// <returns>Returns TRUE or FALSE</returns>
        public Task<bool> SetDisplayPropertiest(MonitorInfo monitorInfos, Properties properties, DisplayOrientation orientation)
        {
            _logs.DebugMsg("[DisplayMangerPlugin] SetDisplayPropertiest start");
            bool rc = false;
            if (monitorInfos != null && properties != null)
            {
                _logs.DebugMsg($"[DisplayMangerPlugin] set_OSD_Orientation go");
                // The OSD orientation is written to the monitor first, indexing OrientationString
                // at the enum value plus one. Its result is only logged; rc comes solely from the
                // OS-side call below.
                bool? set_OSD_Orientation_Ret = SetOSDOrientation(monitorInfos, OrientationString[(int)orientation + 1]).Result;
                _logs.DebugMsg($"[DisplayMangerPlugin] set_OSD_Orientation set_OSD_Orienset_OSD_Orientation_Rettation : {set_OSD_Orientation_Ret}");

                // isSWSetOrientation is set only for the span of the plugin call and is cleared
                // once the call returns.
                isSWSetOrientation = true;
                _logs.DebugMsg("[DisplayMangerPlugin] _DisplayPropertiesPlugin.SetDisplayPropertiest go");
                rc = _DisplayPropertiesPlugin.SetDisplayPropertiest(monitorInfos.DisplayName, properties, orientation).Result;
                isSWSetOrientation = false;
                if (rc && _displayDataManger != null)
                {
                    if (_displayDataManger.GetMonitorDisplayPropertiesInfo(monitorInfos, out DisplayPropertiesInfo dpDatas))
                    {
                        bool flag_find_current = false;
                        bool flag_find_newer = false;
                        // A changed orientation replaces the cached mode list with a fresh query
                        // from the plugin; an unchanged one keeps the list and only moves the
                        // isCurrent marker.
                        if (dpDatas.CurrentOrientation != orientation)
                        {
                            dpDatas.CurrentOrientation = orientation;
                            dpDatas.SupportedProperties = _DisplayPropertiesPlugin.GetDisplaySupportedProperties(monitorInfos).Result.SupportedProperties;
                        }
                        else
                        {
                            // The loop clears the first entry flagged current, flags the first
                            // entry whose width, height and frequency match the request, and stops
                            // once both are done. For [A current, B] and a request equal to B, A
                            // is cleared, B is set and the loop breaks. When the request equals A,
                            // one iteration clears and then sets A again, leaving it current. If
                            // nothing matches, the old entry is cleared and none is flagged.
                            foreach (Properties p in dpDatas.SupportedProperties.Properties)
                            {
                                if (p.isCurrent && (!flag_find_current))
                                {
                                    p.isCurrent = false;
                                    flag_find_current = true;
                                }
                                if (p.Resolutions_Width == properties.Resolutions_Width && p.Resolutions_High == properties.Resolutions_High && p.Frequency == properties.Frequency && !flag_find_newer)
                                {
                                    p.isCurrent = true;
                                    flag_find_newer = true;
                                }

                                if (flag_find_current && flag_find_newer)
                                {
                                    break;
                                }
                            }
                        }
                    }
                }
            }
            _logs.DebugMsg($"[DisplayMangerPlugin] SetDisplayPropertiest ret : {rc}");
            _logs.DebugMsg("[DisplayMangerPlugin] SetDisplayPropertiest done");
            return Task.FromResult(rc);
        }

        /// <summary>
        /// Set properties(Resolution and Refresh Rate) to target Monitor.
        /// </summary>
        /// <param name="monitorInfos">Given monitor.</param>
        /// <param name="properties">Properties consist of resolution and refresh ratez</param>
        /// <returns>Returns True or False</returns>
        public Task<bool> SetResolutions(MonitorInfo monitorInfos, Properties properties)
        {
            _logs.DebugMsg("[DisplayMangerPlugin] SetResolutions start");
            Boolean rc = false;
            if (monitorInfos != null && properties != null)
            {
                _logs.DebugMsg("[DisplayMangerPlugin] _DisplayPropertiesPlugin.SetResolutions go");
                isSWSetOrientation = true;

                // Only resolution and refresh rate go to the plugin. There is no OSD write, and
                // the cached mode list is never re-queried; only its isCurrent marker moves, by
                // the same first-cleared, first-matched loop as in SetDisplayPropertiest.
                rc = _DisplayPropertiesPlugin.SetResolutions(monitorInfos.DisplayName, properties).Result;
                isSWSetOrientation = false;
                if (rc && _displayDataManger != null)
                {
                    if (_displayDataManger.GetMonitorDisplayPropertiesInfo(monitorInfos, out DisplayPropertiesInfo dpDatas))
                    {
                        bool flag_find_current = false;
                        bool flag_find_newer = false;
                        foreach (Properties p in dpDatas.SupportedProperties.Properties)
                        {
                            if (p.isCurrent && (!flag_find_current))
                            {
                                p.isCurrent = false;
                                flag_find_current = true;
                            }
                            if (p.Resolutions_Width == properties.Resolutions_Width && p.Resolutions_High == properties.Resolutions_High && p.Frequency == properties.Frequency && !flag_find_newer)
                            {
                                p.isCurrent = true;
                                flag_find_newer = true;
                            }

                            if (flag_find_current && flag_find_newer)
                            {
                                break;
                            }
                        }
                    }
                }
            }
            _logs.DebugMsg("[DisplayMangerPlugin] SetResolutions done");
            return Task.FromResult(rc);
        }

        /// <summary>
        /// Set Display Orientation to target monitor.
        /// </summary>
        /// <param name="monitorInfos">Given monitor.</param>
        /// <param name="orientation">Display Orientation Setting consist Landscape, Portrait, and rotation 180</param>
        /// <returns>Returns True or False</returns>
		public Task<bool> SetOrientation(MonitorInfo monitorInfos, DisplayOrientation orientation)
        {
            _logs.DebugMsg("[DisplayMangerPlugin] SetOrientation start");
            Boolean rc = false;
            if (monitorInfos != null)
            {
                _logs.DebugMsg("[DisplayMangerPlugin] SetOSDOrientation go");
               // The OSD orientation write is waited on before the OS rotation is requested, so
               // the monitor-side change is issued first.
               SetOSDOrientation(monitorInfos, OrientationString[(int)orientation + 1]).Wait();
                

                isSWSetOrientation = true;
                rc = _DisplayPropertiesPlugin.SetOrientation_New(monitorInfos.DisplayName, orientation).Result;
                isSWSetOrientation = false;
                if (rc && _displayDataManger != null)
                {
                    _displayDataManger.GetMonitorDisplayPropertiesInfo(monitorInfos, out DisplayPropertiesInfo dpDatas);
                    // The cache is refreshed only when an entry exists and already holds a
                    // non-empty mode list; the new orientation and a freshly queried mode list are
                    // then written together.
                    if (dpDatas != null && dpDatas.SupportedProperties != null && dpDatas.SupportedProperties.Properties != null && dpDatas.SupportedProperties.Properties.Count > 0)
                    {
                        dpDatas.CurrentOrientation = orientation;
                        dpDatas.SupportedProperties = _DisplayPropertiesPlugin.GetDisplaySupportedProperties(monitorInfos).Result.SupportedProperties;
                    }
                }
            }
            _logs.DebugMsg("[DisplayMangerPlugin] SetOrientation done");
            return Task.FromResult(rc);
        }

        /// <summary>
        /// Waits on the plugin's call and rewraps its result in a completed task.
        /// </summary>
        public Task<bool> CallWindowsDisplaySetting()
        {
            return Task.FromResult(_DisplayPropertiesPlugin.CallWindowsDisplaySetting().Result);
        }

        /// <summary>
        /// Is Support Dolby Vision.
        /// </summary>
        /// <param name="monitorInfos">Given monitor.</param>
        /// <returns>Return TRUE or FALSE</returns>
        public Task<bool> IsSupportDolbyVision(MonitorInfo monitorInfos)
        {
            // Reads support from the capability dictionary rather than the string. The result is
            // true only when the "EA" entry exists, is non-null and has a value containing "F6"
            // ignoring case, the same F6 that forms the high byte of the values SetDolbyStatus
            // writes to code 0xEA. A missing key, a null list or no matching value gives false.
            if (monitorInfos.CapabilityDic.ContainsKey("EA"))
            {
                if (monitorInfos.CapabilityDic.TryGetValue("EA", out var listvalue) && listvalue != null)
                {
                    foreach (var value in listvalue)
                    {
                        if (value.Contains("F6", StringComparison.OrdinalIgnoreCase))
                        {
                            return Task.FromResult(true);
                        }
                    }
                    return Task.FromResult(false);
                }
                return Task.FromResult(false);
            }
            return Task.FromResult(false);
        }

        /// <summary>
        /// Get Monitir Current Dolby Vision Status
        /// </summary>
        /// <param name="monitorInfos">Given monitor</param>
        /// <returns>Returns "OFF" or "ON"</returns>
        public Task<string> GetDolbyVisionStatus(MonitorInfo monitorInfos)
        {
            // Returns the DOLBYVISION reading's string form, or an empty string when the VcpCore
            // plugin is absent, the read fails or the value is null; callers compare it with "ON".
            if (_VcpCorePlugin != null)
            {
                var retObject = GetVCPCapability(monitorInfos, "DOLBYVISION").Result;
                return retObject.result ? Task.FromResult(retObject.value?.ToString() ?? string.Empty) : Task.FromResult(string.Empty);
            }
            return Task.FromResult(string.Empty);
        }

        /// <summary>
        /// Get OS HDR Status of Monitor
        /// </summary>
        /// <param name="monitorInfos">Given monitor.</param>
        /// <returns>Returns True or False</returns>
        public Task<bool> GetOSHDRStatus(MonitorInfo monitorInfos)
        {
            // Reports the OS-side HDR state only, and only for monitors whose capability string
            // advertises HDR; others get false without a query.
            string capability = monitorInfos.CapabilityString;
            bool supportedHDR = IsSupportHDR(capability);
            _logs.DebugMsg($"[DisplayMangerPlugin] GetOSHDRStatus SupportedHDR :{supportedHDR}");
            if (supportedHDR)
            {
                return Task.FromResult(_DisplayPropertiesPlugin.GetHDRStatus(monitorInfos.edid).Result);
            }
            return Task.FromResult(false);
        }

        /// <summary>
        /// Get OSD HDR Status 
        /// </summary>
        /// <param name="monitorInfos">Given monitor.</param>
        /// <returns>Returns Off, On, or None</returns>
        public Task<string> GetOSDHDRStatus(MonitorInfo monitorInfos)
        {
            string capability = monitorInfos.CapabilityString;
            bool supportedHDR = IsSupportHDR(capability);
            _logs.DebugMsg($"[DisplayMangerPlugin] GetOSDHDRStatus supportedHDR :{supportedHDR}");
            if (supportedHDR)
            {
                // Reads the named SMARTHDR value only for HDR-capable monitors when a VcpCore
                // plugin is present; every other path, including a failed read, yields an empty
                // string.
                if (_VcpCorePlugin != null)
                {
                    var retObject = GetVCPCapability(monitorInfos, "SMARTHDR").Result;
                    return retObject.result ? Task.FromResult(retObject.value?.ToString() ?? string.Empty) : Task.FromResult(string.Empty);
                }
                return Task.FromResult(string.Empty);
            }
            return Task.FromResult(string.Empty);
        }

        /// <summary>
        /// Set Dolby vision status to target Monitor.
        /// </summary>
        /// <param name="monitorInfos">Given monitor.</param>
        /// <param name="onoff">On (true) or off (false).</param>
        /// <returns>Returns True or False</returns>
        public Task<bool> SetDolbyStatus(MonitorInfo monitorInfos, bool onoff)
        {
            bool rc = false;
            if (_VcpCorePlugin != null)
            {
                // Writes 0xF601 for on or 0xF600 for off to VCP code 0xEA at low priority. On
                // success the matching "ON" or "OFF" text is also stored under DOLBYVISION in the
                // data manager, the name GetDolbyVisionStatus reads.
                rc = SetVCPCapability(monitorInfos, 0xEA, onoff? (uint)0xF601:(uint)0xF600, Guid.Empty, Priority.DDC_CI_LOW_PRORITY).Result;
                if (rc && _displayDataManger != null)
                {
                    string setdata = onoff ? "ON" : "OFF";
                    _displayDataManger.SetDisplayData_string(monitorInfos, "DOLBYVISION", setdata);
                }
            }
            if (_displayDataManger != null)
            {
                if (_displayDataManger.GetMonitorDisplayPropertiesInfo(monitorInfos, out DisplayPropertiesInfo disInfo))
                {
                    // The cached isDolbyEnable depends on both the request and the write result. A
                    // successful turn-on re-reads the state through GetDolbyStatus with reGet
                    // true, and a successful turn-off sets false. A failed write in either
                    // direction leaves the cached value as it was, which is also the case when the
                    // VcpCore plugin is absent and rc stays false.
                    disInfo.isDolbyEnable = (onoff) ? ((rc) ? GetDolbyStatus(monitorInfos, true).Result.Item1 : disInfo.isDolbyEnable) : ((!rc) ? disInfo.isDolbyEnable : false);
                    
                }
            }
            return Task.FromResult(rc);
        }
        #endregion



    }
}
