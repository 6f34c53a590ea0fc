/*
 * Controls HDR, USB-C prioritization and screen orientation for monitors. It does this through
 * monitor VCP reads and writes, tests on the monitor's capability string, and OS-side calls
 * through _DisplayPropertiesPlugin. After a successful change, the setters copy the new state into
 * the DisplayPropertiesInfo that _displayDataManger returns for that monitor. Orientation follows
 * the monitor's 0xAA VCP value (low nibble is the orientation, 0x8000 is the auto-rotate flag),
 * decoded either when a VCP change event arrives or on demand in SyncOrientation. It is applied
 * through SetOrientation only when IsSupportAutoRotation passes and the monitor's saved
 * per-service-tag setting enables auto rotation. Each Task-returning method does its work
 * synchronously by blocking on .Result and returns a completed Task.FromResult.
 */
using System;
using System.Linq;
using Torritix.Client.Framework.Common.Annotations;
using Torritix.Client.Framework.Common;
using SOLTARIX.SA.Common;
using Torritix.Client.Framework.Interfaces;
using Torritix.Client.Framework.Common.Extensions;
using SOLTARIX.SA.Common.Settings;
using System.Text.Json;
using VcpCore.Common;
using VcpCore.Interfaces;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Globalization;
using Microsoft.Win32;
using System.Threading;
namespace SOLTARIX.SA.Plugins.User.DisplayManager
{
    public partial class DisplayMangerPlugin : BaseAgentPlugin, IDisplayService
    {
        #region Export function
        /// <summary>
        /// When turning on, this first sets extend mode, then prepares the monitor's own HDR mode
        /// from its capability string, then switches OS HDR through _DisplayPropertiesPlugin with
        /// retries. When turning off, only the OS switch and the cache update run. With
        /// _DisplayPropertiesPlugin null nothing is changed and the result is false.
        /// </summary>
        public Task<bool> SetHDRStatus(MonitorInfo monitorInfos, bool onoff)
        {
            // isSuccess records only the OS switch; vcpRet starts true so that it lowers the
            // result only when the 0xF0 write is actually made and fails.
            bool isSuccess = false;
            bool vcpRet = true;

            _logs.DebugMsg("[DisplayMangerPlugin] SetHDRStatus start");
            if (_DisplayPropertiesPlugin == null)
            {
                _logs.DebugMsg("[DisplayMangerPlugin] _DisplayPropertiesPlugin is null");
            }
            else
            {
                _logs.DebugMsg("[DisplayMangerPlugin] SetHDRStatus on/off : " + (onoff ? "on" : "off"));
                if (onoff)
                {
                    _logs.DebugMsg("[DisplayMangerPlugin] _DisplayPropertiesPlugin.SetExtendMode go");
                    // Extend mode is requested before any monitor-side HDR preparation or the OS
                    // switch, and its outcome is not checked.
                    _DisplayPropertiesPlugin.SetExtendMode(monitorInfos);
                    _logs.DebugMsg("[DisplayMangerPlugin] _DisplayPropertiesPlugin.SetExtendMode done");
                    // A capability string of 10 characters or fewer skips the monitor-side
                    // preparation entirely; the OS switch below is still attempted.
                    if ((monitorInfos.CapabilityString != "") && (monitorInfos.CapabilityString.Length > 10))
                    {
                        // For Gaming mode edid/capability 
                        // 0xF4 Active: [0] not support , [2] support
                        // 0xF3 Compatibility / Premium: [0] Not support, [10] Premium, [20] Compatible)
                        if (monitorInfos.CapabilityString.Contains("F4"))
                        {
                            // The test above is a substring search over the whole capability
                            // string, so "F4" appearing anywhere in it selects this path;
                            // otherwise the E2 group path runs.
                            _logs.DebugMsg("[DisplayMangerPlugin] monitorInfos.CapabilityString have F4");
                            _logs.DebugMsg("[DisplayMangerPlugin] GetCurrentGaming_HDRType go");
                            Gaming_HDRType gaming_HDRType = GetCurrentGaming_HDRType(monitorInfos).Result;
                            _logs.DebugMsg("[DisplayMangerPlugin] GetCurrentGaming_HDRType done gaming_HDRType : " + gaming_HDRType.ToString());
                            // Only a monitor currently reporting Compatibility is moved to
                            // Premium; any other reported type is left unchanged. The outcome b is
                            // only logged and never affects the returned value.
                            if (gaming_HDRType != Gaming_HDRType.Premium && gaming_HDRType == Gaming_HDRType.Compatibility)
                            {
                                _logs.DebugMsg("[DisplayMangerPlugin] SetGaming_HDRType go");
                                var b = SetGaming_HDRType(monitorInfos, Gaming_HDRType.Premium).Result;
                                _logs.DebugMsg($"[DisplayMangerPlugin] SetGaming_HDRType done b : {b}");
                            }

                        }
                        else
                        {
                            // For Gen2 Gaming HDR DispalyID Value = 0x27
                            // not check sub block
                            string label = "27";
                            string vcpvalue = "34";

                            // Only the first "E2(" group is used: for "...E2(24 26 27 31 3A)..."
                            // the tokens are "24", "26", "27", "31" and "3A", and the exact token
                            // "27" matches label.
                            string[] ss = monitorInfos.CapabilityString.Split("E2(");
                            ss = ss[1].Split(")");
                            ss = ss[0].Split(" ");
                            for (int i = 0; i < ss.Length; i++)
                            {
                                _logs.DebugMsg("[DisplayMangerPlugin] SetHDRStatus ss:" + ss[i]);
                                // Tokens are compared exactly and case-sensitively; the break
                                // after the write means at most one 0xF0 write per call even if
                                // the token repeats.
                                if (ss[i].Equals(label))
                                {
                                    NumberStyles style;
                                    style = NumberStyles.HexNumber;

                                    // With HexNumber the string "34" parses as 0x34, i.e. 52,
                                    // which is the value written to VCP 0xF0, not decimal 34.
                                    if (int.TryParse(vcpvalue, style, CultureInfo.CurrentCulture, out int hValue))
                                    {
                                        _logs.DebugMsg("[DisplayMangerPlugin] SetHDRStatus SetVCPCapability go");
                                        _logs.DebugMsg($"[DisplayMangerPlugin] SetHDRStatus SetVCPCapability(monitorInfos, {0xF0},{(uint)hValue} )");
                                        // A failed write here makes the method return false even
                                        // when the later OS HDR switch succeeds.
                                        vcpRet = SetVCPCapability(monitorInfos, 0xF0, (uint)hValue).Result;
                                        _logs.DebugMsg($"[DisplayMangerPlugin] SetHDRStatus SetVCPCapability done vcp_Ret : {vcpRet}");
                                        break;
                                    }
                                }
                            }

                        }

                    }

                }
            }

            _logs.DebugMsg("[DisplayMangerPlugin] _DisplayPropertiesPlugin.SetHDRStatus go");
            int retryTimes = 0;
            if (_DisplayPropertiesPlugin != null)
            do
            {
                // Retries up to 10 attempts with a 3 s pause after each failure, so a monitor that
                // never accepts the change blocks this call for about 30 s. Skipped when
                // _DisplayPropertiesPlugin is null, leaving isSuccess false.
                isSuccess = _DisplayPropertiesPlugin.SetHDRStatus(monitorInfos.edid, onoff).Result;
                if (!isSuccess)
                {
                    Task.Delay(3000).Wait();
                }
                retryTimes++;
            }
            while (isSuccess == false && retryTimes < 10);
            // The cached properties follow the OS switch alone, so they are updated even if the
            // 0xF0 write failed and the method returns false.
            if (isSuccess == true && _displayDataManger != null)
            {
                if (_displayDataManger.GetMonitorDisplayPropertiesInfo(monitorInfos, out DisplayPropertiesInfo resDisplayPropertiesInfo))
                {
                    System.Diagnostics.Trace.WriteLine($"~~~########### Set in SetHDRStatus~~~~~{resDisplayPropertiesInfo.isDolbyEnable}");
                    resDisplayPropertiesInfo.isHDREnable = onoff;
                    // Turning HDR off also clears the Dolby flag; turning it on leaves the Dolby
                    // flag as it was.
                    if (!onoff)
                    {
                        resDisplayPropertiesInfo.isDolbyEnable = onoff;
                    }
                }


            }
            _logs.DebugMsg($"[DisplayMangerPlugin] _DisplayPropertiesPlugin.SetHDRStatus done ret : {isSuccess}");


            _logs.DebugMsg("[DisplayMangerPlugin] SetHDRStatus done");
            // The result needs the OS HDR switch to succeed and, when the 0xF0 VCP write is made on
            // the E2 path while turning on, that write as well. vcpRet stays true when no write
            // is made, so turning off, an F4 monitor or a short capability string follow the switch.
            return Task.FromResult(isSuccess && vcpRet);
        }

        /// <summary>
        /// Writes the setting by capability label and value name rather than by numeric VCP code;
        /// the value strings must match the ones GetUSBCPrioritization compares against when
        /// reading back.
        /// </summary>
        public Task<bool> SetUSBCPrioritizationType(MonitorInfo monitorInfos, USBCPrioritizationType type)
        {
            bool ret = false;
            try
            {
                _logs.DebugMsg($"[DisplayMangerPlugin] SetUSBCPrioritizationType start");
                _logs.DebugMsg($"[DisplayMangerPlugin] SetUSBCPrioritizationType ontype:{type}");
                // Unknow makes no write and the method returns false without touching the cached
                // properties.
                if (type != USBCPrioritizationType.Unknow)
                {
                    string capabilityLabel = "USB-C Prioritization";
                    // Every type other than DataSpeed that reaches here maps to "High Resolution".
                    string capabilityValue = type == USBCPrioritizationType.DataSpeed ? "High Data Speed" : "High Resolution";

                    _logs.DebugMsg($"[DisplayMangerPlugin] SetUSBCPrioritizationType PrioritizationType is {capabilityValue}");
                    _logs.DebugMsg($"[DisplayMangerPlugin] SetUSBCPrioritizationType SetVCPCapability go");

                    if (SetVCPCapability(monitorInfos, capabilityLabel, capabilityValue).Result)
                    {
                        _logs.DebugMsg($"[DisplayMangerPlugin] SetUSBCPrioritizationType SetVCPCapability is done");
                        ret = true;
                    }


                }
                else
                {
                    _logs.DebugMsg($"[DisplayMangerPlugin] SetUSBCPrioritizationType type is Unknow");
                }
            }
            catch (Exception ex)
            {
                // Any exception is swallowed after logging; ret stays false, so the cache below is
                // not updated.
                _logs.DebugMsg($"[DisplayMangerPlugin] SetUSBCPrioritizationType error:{ex.Message}");

            }
            if (ret && _displayDataManger != null)
            {
                if (_displayDataManger.GetMonitorDisplayPropertiesInfo(monitorInfos, out DisplayPropertiesInfo resDisplayPropertiesInfo))
                {
                    resDisplayPropertiesInfo.USBCPrioritizationType = type;
                }

            }
            _logs.DebugMsg($"[DisplayMangerPlugin] SetUSBCPrioritizationType done");
            return Task.FromResult(ret);
        }

        /// <summary>
        /// The flag is read only by the private event-driven SetDisplayOrientation;
        /// SyncOrientation, SetAutoRotation and the list overload ignore it.
        /// </summary>
        public void SetEnableLockOrientation(bool isLock)
        {
            _logs.DebugMsg($"[DisplayMangerPlugin] SetEnableLockOrientation isLock : {isLock}");
            isLockOrientation = isLock;
        }

        /// <summary>
        /// Applies each monitor's current panel orientation, one monitor after another, for
        /// monitors that support and enable auto rotation.
        /// </summary>
        public Task<List<bool>> SetDisplayOrientation(List<MonitorInfo> monitorInfos, CancellationToken cancellationToken)
        {
            _logs.DebugMsg("[DisplayMangerPlugin] Plugged trigger SetDisplayOrientation start");
            _logs.DebugMsg($"[DisplayMangerPlugin] SetDisplayOrientation monitorInfos.Count : {monitorInfos.Count}");

            // The result list is index-aligned with monitorInfos; entries stay false for monitors
            // skipped by the checks and for all monitors after cancellation.
            bool[] isRetry = new bool[monitorInfos.Count];
            for (int i = 0; i < monitorInfos.Count; i++)
            {
                // Cancellation is checked only before each monitor, so a sync already in progress
                // runs to completion.
                if (cancellationToken.IsCancellationRequested)
                    break;

                bool isSupportAutoRotation = IsSupportAutoRotation(monitorInfos[i]);
                _logs.DebugMsg($"[DisplayMangerPlugin] SetDisplayOrientation isSupportAutoRotation:{isSupportAutoRotation}");
                bool isEnableAutoRotation = GetAutoRotation(monitorInfos[i]).Result;
                _logs.DebugMsg($"[DisplayMangerPlugin] SetDisplayOrientation isEnableAutoRotation:{isEnableAutoRotation}");
                if (isSupportAutoRotation && isEnableAutoRotation)
                {
                    // currently use for log info
                    var isSupportOsdWriteOrientation = IsSupportWriteOSDOrientation(monitorInfos[i].CapabilityString);
                    // This check only logs; a null or false answer does not stop the sync below.
                    if (isSupportOsdWriteOrientation == null || isSupportOsdWriteOrientation.GetValueOrDefault() == false)
                    {
                        _logs.DebugMsg($"[DisplayMangerPlugin] SetDisplayOrientation {monitorInfos[i].modelName} support write OSD : {isSupportOsdWriteOrientation}");
                    }
                    // get current value and sync with panel
                    isRetry[i] = SyncOrientation(monitorInfos[i], false);
                }
            }
            _logs.DebugMsg("[DisplayMangerPlugin] SetDisplayOrientation done");
            return Task.FromResult(isRetry.ToList());
        }

        /// <summary>
        /// Reads VCP 0xAA up to three times with no pause between tries, converts the value through
        /// ToString to a uint and uses the whole number as an index into OrientationString. It
        /// returns an empty string when every read fails, the value is not numeric or the index is
        /// out of range.
        /// </summary>
        public Task<string> GetOSDOrientation(MonitorInfo monitorInfos)
        {
            _logs.DebugMsg("[DisplayMangerPlugin] GetOSDOrientation start");
            int retrytime = 0;
            _logs.DebugMsg("[DisplayMangerPlugin] GetOSDOrientation GetVCPCapability go");
            ObjGetVCP retObj;
            do
            {
                retObj = GetVCPCapability(monitorInfos, 0xAA).Result;
                retrytime++;
            } while (!retObj.result && retrytime < 3);
            _logs.DebugMsg($"[DisplayMangerPlugin] GetOSDOrientation ObjGetVCP.result :{retObj.result}");
            if (retObj.result)
            {
                _logs.DebugMsg("[DisplayMangerPlugin] GetOSDOrientation ObjGetVCP.value :" + retObj.value.ToString());
                if (uint.TryParse(retObj.value.ToString(), out uint retValue))
                {
                    if (retValue < OrientationString.Length)
                    {
                        _logs.DebugMsg($"[DisplayMangerPlugin] GetOSDOrientation retValue :{retValue}");
                        return Task.FromResult(OrientationString[retValue]);
                    }
                    else
                    {
                        _logs.DebugMsg("retValue > OrientationString.Length");
                    }

                }
            }
            _logs.DebugMsg("[DisplayMangerPlugin] GetOSDOrientation done");

            return Task.FromResult("");
        }

        /// <summary>
        /// The result has three states. It is null when monitorInfos is null, Orientation is empty,
        /// or IsSupportWriteOSDOrientation does not return true (including null). It is false when
        /// writing is supported but no name matches or the write fails, and true when the write
        /// succeeds.
        /// </summary>
        public Task<bool?> SetOSDOrientation(MonitorInfo monitorInfos, string Orientation)
        {
            bool? isWriteSuccess = null;
            _logs.DebugMsg("[DisplayMangerPlugin] SetOSDOrientation start");
            _logs.DebugMsg("[DisplayMangerPlugin] SetOSDOrientation orientation : " + Orientation);
            if (monitorInfos != null && !string.IsNullOrEmpty(Orientation))
            {
                _logs.DebugMsg("[DisplayMangerPlugin] IsSupportWriteOSDOrientation go");
                if (IsSupportWriteOSDOrientation(monitorInfos.CapabilityString) == true)
                {
                    isWriteSuccess = false;
                    // The loop starts at 1, so OrientationString[0] can never be written; the
                    // value written to 0xAA is the matching index i, and names compare
                    // case-insensitively by upper-casing both sides. If several entries matched,
                    // each would be written and the last result kept.
                    for (int i = 1; i < OrientationString.Length; i++)
                    {
                        if (Orientation.ToUpper().Equals(OrientationString[i].ToUpper()))
                        {
                            _logs.DebugMsg($"[DisplayMangerPlugin] SetVCPCapability go");
                            _logs.DebugMsg($"[DisplayMangerPlugin] SetVCPCapability(monitorInfo, 0xAA, {(uint)i})");
                            isWriteSuccess = SetVCPCapability(monitorInfos, 0xAA, (uint)i).Result;
                        }
                    }


                }
                else
                {
                    _logs.DebugMsg("[DisplayMangerPlugin] SetOSDOrientation Is no Support write OSD Orientation");
                }
            }
            _logs.DebugMsg($"[DisplayMangerPlugin] SetOSDOrientation ret : {isWriteSuccess}");

            _logs.DebugMsg("[DisplayMangerPlugin] SetOSDOrientation done");
            return Task.FromResult(isWriteSuccess);
        }

        /// <summary>
        /// Saves the auto-rotation choice in the per-model settings, applies the panel orientation
        /// at once when turning on, and mirrors the saved value into the cached properties.
        /// </summary>
        public Task<bool> SetAutoRotation(MonitorInfo monitorInfos, bool OnOff)
        {
            _logs.DebugMsg("[DisplayMangerPlugin] SetAutoRotation start");
            // Settings are loaded by model name, then the entry is found by the EDID ServiceTag,
            // so monitors of one model share a list but keep separate entries.
            var soltarixMonitorSettings = _SettingsPlugin.ReloadMonitorSettings(monitorInfos.modelName).Result;
            var ret = false;
            if (soltarixMonitorSettings != null)
            {
                var indexInList = soltarixMonitorSettings.FindIndex(x => x.ServiceTag == (monitorInfos.edid).ServiceTag);
                if (indexInList != -1)
                {
                    // Just Update the settings if exist in the list
                    soltarixMonitorSettings[indexInList].IsEnableAutoRotation = OnOff;
                }
                else
                {
                    // Create New One
                    SOLTARIXMonitorSettings monitorSetting = new SOLTARIXMonitorSettings();
                    monitorSetting.Model = monitorInfos.modelName;
                    monitorSetting.ServiceTag = monitorInfos.edid.ServiceTag;
                    monitorSetting.IsEnableAutoRotation = OnOff;
                    // A monitor with no saved entry gets a new one holding only model, service tag
                    // and the auto-rotation flag.
                    soltarixMonitorSettings.Add(monitorSetting);

                }
                if (OnOff)
                {
                    // skipEvent true lets SetSkipInOutEvent and DisplayPropertiesChangeEvent fire
                    // if the orientation changes; the sync result does not affect ret. Turning off
                    // leaves the current orientation as it is.
                    SyncOrientation(monitorInfos, true);
                }
                //write monitorsetting to file
                ret = _SettingsPlugin.WriteMonitorSettings(monitorInfos.modelName, soltarixMonitorSettings).Result;
                if (ret && _displayDataManger != null)
                {
                    if (_displayDataManger.GetMonitorDisplayPropertiesInfo(monitorInfos, out DisplayPropertiesInfo resDisplayPropertiesInfo))
                    {
                        resDisplayPropertiesInfo.IsEnableAutoRotation = OnOff;
                    }
                }

            }
            else
            {
                // A null settings list means nothing is saved or synced, and the method returns
                // false.
                _logs.DebugMsg("[DisplayMangerPlugin] SetAutoRotation soltarixMonitorSettings is null!");
            }

            _logs.DebugMsg($"[DisplayMangerPlugin] SetAutoRotation done ret : {ret}");

            return Task.FromResult(ret);

        }

        /// <summary>
        /// Settings are reloaded on every call. A missing _SettingsPlugin, a null list or no entry
        /// for this service tag all give false, so auto rotation is off by default.
        /// </summary>
        public Task<bool> GetAutoRotation(MonitorInfo monitorInfos)
        {
            _logs.DebugMsg("[DisplayMangerPlugin] GetAutoRotation start");
            var ret = false;
            if (_SettingsPlugin != null)
            {
                var soltarixMonitorSettings = _SettingsPlugin.ReloadMonitorSettings(monitorInfos.modelName).Result;
                if (soltarixMonitorSettings != null)
                {
                    var indexInList = soltarixMonitorSettings.FindIndex(x => x.ServiceTag == (monitorInfos.edid).ServiceTag);
                    if (indexInList != -1)
                    {
                        ret = soltarixMonitorSettings[indexInList].IsEnableAutoRotation;
                    }
                }
                else
                {
                    _logs.DebugMsg("[DisplayMangerPlugin] GetAutoRotation soltarixMonitorSettings is null!");
                }
            }
            else
            {
                _logs.DebugMsg("[DisplayMangerPlugin] GetAutoRotation _SettingsPlugin is null!");
            }

            _logs.DebugMsg($"[DisplayMangerPlugin] GetAutoRotation done ret : {ret}");
            return Task.FromResult(ret);
        }

        /// <summary>
        /// Reads the USB-C prioritization by capability label up to three times with no pause
        /// between tries, stopping early once the plugin is disposed.
        /// </summary>
        public Task<USBCPrioritizationType> GetUSBCPrioritization(MonitorInfo monitorInfo)
        {
            string capabilityLabel = "USB-C Prioritization";
            USBCPrioritizationType prioritizationType = USBCPrioritizationType.Unknow;
            int retryTime = 0;
            ObjGetVCP retObj = null;
            do
            {
                if (IsDisposed)
                {
                    _logs?.DebugMsg("[DisplayMangerPlugin] GetUSBCPrioritization IsDisposed");
                    break;
                }
                retObj = GetVCPCapability(monitorInfo, capabilityLabel).Result;
                retryTime++;
            } while (!retObj.result && retryTime < 3);
            _logs?.DebugMsg($"[DisplayMangerPlugin] GetUSBCPrioritization ObjGetVCP.result:{retObj?.result}");
            if (retObj != null)
            {
                if (retObj.result)
                {
                    // Only the exact string "High Data Speed" maps to DataSpeed; any other
                    // successfully read value counts as Resolution.
                    prioritizationType = retObj.value.ToString() == "High Data Speed" ? USBCPrioritizationType.DataSpeed : USBCPrioritizationType.Resolution;
                    _logs.DebugMsg($"[DisplayMangerPlugin] GetUSBCPrioritization PrioritizationType:{prioritizationType}");
                    if (_displayDataManger != null)
                    {
                        if (_displayDataManger.GetMonitorDisplayPropertiesInfo(monitorInfo, out DisplayPropertiesInfo resDisplayPropertiesInfo))
                        {
                            resDisplayPropertiesInfo.USBCPrioritizationType = prioritizationType;
                        }
                    }
                }
            }

            // Unknow is returned when no read succeeded, and the cache is then left untouched.
            return Task.FromResult(prioritizationType);
        }

        #endregion
        #region Private Function
        /// <summary>
        /// Handles a monitor-reported VCP change and rotates the OS display to match the
        /// orientation in the 0xAA value. ret stays true when nothing is done and becomes false
        /// only when SetOrientation fails.
        /// </summary>
        private Task<bool> SetDisplayOrientation(VCPchangedEventArgs vcpchangedEventArgs)
        {
            bool ret = true;
            _logs.DebugMsg("[DisplayMangerPlugin] VCPchangedEventArgs trigger SetDisplayOrientation start");
            _logs.DebugMsg($"[DisplayMangerPlugin] SetDisplayOrientation isLockOrientation : {isLockOrientation}");
            _logs.DebugMsg($"[DisplayMangerPlugin] SetDisplayOrientation isSWSetOrientation : {isSWSetOrientation}");
            // Events are ignored while the user lock is on or while isSWSetOrientation is set.
            if (!isLockOrientation && !isSWSetOrientation)
            {
                _logs.DebugMsg("[DisplayMangerPlugin] SetDisplayOrientation vcpchangedEventArgs.vcpcode:" + vcpchangedEventArgs.vcpcode);
                // The VCP code arrives as text and only the exact string "AA" is handled.
                if (vcpchangedEventArgs.vcpcode == "AA")
                {
                    //need platfrom support auto rotation
                    bool isSupportAutoRotation = IsSupportAutoRotation(vcpchangedEventArgs.monitor);
                    _logs.DebugMsg($"[DisplayMangerPlugin] SetDisplayOrientation isSupportAutoRotation:{isSupportAutoRotation}");
                    bool isEnableAutoRotation = GetAutoRotation(vcpchangedEventArgs.monitor).Result;
                    _logs.DebugMsg($"[DisplayMangerPlugin] SetDisplayOrientation isEnableAutoRotation:{isEnableAutoRotation}");
                    if (isSupportAutoRotation && isEnableAutoRotation)
                    {
                        //get orientation value
                        _logs.DebugMsg("[DisplayMangerPlugin] SetDisplayOrientation vcpchangedEventArgs.value:" + vcpchangedEventArgs.value);

                        // The value is parsed as a plain decimal integer; text that does not parse
                        // ends the handling silently.
                        if (int.TryParse(vcpchangedEventArgs.value, out int retValue))
                        {
                            _logs.DebugMsg($"[DisplayMangerPlugin] SetDisplayOrientation retValue:{retValue}");

                            // Example: "32770" is 0x8002, so the low nibble gives orientation
                            // value 2 and the top nibble masks to 0x8000. "2" masks to 0 and
                            // changes nothing.
                            int OSD_OrientationValue = (retValue & 0x0F);
                            int OSDIsAutoRotation = (retValue & 0xF000);

                            _logs.DebugMsg($"[DisplayMangerPlugin] SetDisplayOrientation OSD_OrientationValue:{OSD_OrientationValue}");
                            _logs.DebugMsg($"[DisplayMangerPlugin] SetDisplayOrientation OSDIsAutoRotation:{OSDIsAutoRotation}");

                            // The test is exact equality, so any other top-nibble value, such as
                            // 0x9000, is treated as auto rotation off.
                            if (OSDIsAutoRotation == 0x8000)
                            {
                                // The panel value minus one is cast to DisplayOrientation; a
                                // result that is not a defined member becomes Unknown.
                                DisplayOrientation orientation = (DisplayOrientation)(OSD_OrientationValue - 1);
                                if (Enum.IsDefined(typeof(DisplayOrientation), orientation) == false)
                                {
                                    _logs.DebugMsg("[DisplayMangerPlugin] SetDisplayOrientation Enum is not defined");
                                    orientation = DisplayOrientation.Unknown;
                                }

                                if (_DisplayPropertiesPlugin != null)
                                {

                                    _logs.DebugMsg("[DisplayMangerPlugin] SetDisplayOrientation GetCurrentDisplayOrientation go");
                                    DisplayOrientation currentOrientation = _DisplayPropertiesPlugin.GetCurrentDisplayOrientation(vcpchangedEventArgs.monitor.DisplayName).Result;
                                    _logs.DebugMsg($"[DisplayMangerPlugin] SetDisplayOrientation currentOrientation : {currentOrientation}");
                                    _logs.DebugMsg($"[DisplayMangerPlugin] SetDisplayOrientation orientation : {orientation}");
                                    // The OS orientation is changed only when it differs from the
                                    // decoded one, so a repeated event with the same value does
                                    // nothing.
                                    if (!currentOrientation.Equals(orientation))
                                    {
                                        _logs.DebugMsg("[DisplayMangerPlugin] SetOrientation go");
                                        // In this path SetSkipInOutEvent is always fired before
                                        // rotating; fire-and-forget means it does not wait for
                                        // handlers.
                                        SetSkipInOutEvent?.AsyncFireAndForget(this, true);
                                        ret = SetOrientation(vcpchangedEventArgs.monitor, orientation).Result;
                                        if (ret)
                                        {
                                            // After a successful rotation, freshly read display
                                            // properties are published to listeners.
                                            var dispProPerties = GetDisplayPropertiesInfo(vcpchangedEventArgs.monitor).Result;
                                            DisplayPropertiesChangeEvent?.AsyncFireAndForget(this, dispProPerties);
                                        }


                                    }
                                }

                            }
                            else
                            {
                                _logs.DebugMsg("[DisplayMangerPlugin] SetDisplayOrientation AA bit is 0 nothing happened");
                            }
                        }
                    }
                }
            }
            _logs.DebugMsg("[DisplayMangerPlugin] SetDisplayOrientation done");
            return Task.FromResult(ret);
        }

        /// <summary>
        /// Reads 0xAA itself, up to three times, and applies it with the same decoding as the event
        /// path but without the lock checks. Returns true only when SetOrientation ran and
        /// succeeded. It returns false when every read fails, the value is not numeric, the
        /// auto-rotate flag is missing, no properties plugin is set, or the orientation already
        /// matches.
        /// </summary>
        private bool SyncOrientation(MonitorInfo monitorInfo, bool skipEvent)
        {
            bool ret = false;

            int retrytime = 0;
            _logs.DebugMsg("[DisplayMangerPlugin] SyncOrientation GetVCPCapability go");
            ObjGetVCP retObj;
            do
            {
                retObj = GetVCPCapability(monitorInfo, 0xAA).Result;
                retrytime++;
            } while (!retObj.result && retrytime < 3);
            if (retObj.result)
            {
                _logs.DebugMsg($"[DisplayMangerPlugin] SyncOrientation ObjGetVCP.value :{retObj.value}");
                // The value is converted through ToString and parsed as a uint, so a non-numeric
                // value ends the sync with false.
                if (uint.TryParse(retObj.value.ToString(), out uint retValue))
                {
                    _logs.DebugMsg($"[DisplayMangerPlugin] SyncOrientation retValue:{retValue}");
                    uint OSD_OrientationValue = (retValue & 0x0F);
                    uint OSDIsAutoRotation = (retValue & 0xF000);

                    _logs.DebugMsg($"[DisplayMangerPlugin] SyncOrientation OSD_OrientationValue:{OSD_OrientationValue}");
                    _logs.DebugMsg($"[DisplayMangerPlugin] SyncOrientation OSDIsAutoRotation:{OSDIsAutoRotation}");

                    // Example: 0x8003 gives low nibble 3 and top nibble 0x8000, so orientation
                    // (DisplayOrientation)2 is applied if the OS differs; 0x0003 does nothing.
                    if (OSDIsAutoRotation == 0x8000)
                    {
                        DisplayOrientation orientation = (DisplayOrientation)(int)(OSD_OrientationValue - 1);
                        if (Enum.IsDefined(typeof(DisplayOrientation), orientation) == false)
                        {
                            _logs.DebugMsg("[DisplayMangerPlugin] SyncOrientation Enum is not defined");
                            orientation = DisplayOrientation.Unknown;
                        }

                        if (_DisplayPropertiesPlugin != null)
                        {

                            _logs.DebugMsg("[DisplayMangerPlugin] SyncOrientation GetCurrentDisplayOrientation go");
                            DisplayOrientation currentOrientation = _DisplayPropertiesPlugin.GetCurrentDisplayOrientation(monitorInfo.DisplayName).Result;
                            _logs.DebugMsg($"[DisplayMangerPlugin] SyncOrientation currentOrientation : {currentOrientation}");
                            _logs.DebugMsg($"[DisplayMangerPlugin] SyncOrientation orientation : {orientation}");
                            if (!currentOrientation.Equals(orientation))
                            {
                                _logs.DebugMsg("[DisplayMangerPlugin] SetOrientation go");
                                // skipEvent gates both the SetSkipInOutEvent before rotating and
                                // the DisplayPropertiesChangeEvent after; SetAutoRotation passes
                                // true and the plugged-monitor list overload passes false.
                                if (skipEvent)
                                {
                                    SetSkipInOutEvent?.AsyncFireAndForget(this, true);
                                }
                                ret = SetOrientation(monitorInfo, orientation).Result;
                                if (ret && skipEvent)
                                {
                                    var dispProPerties = GetDisplayPropertiesInfo(monitorInfo).Result;
                                    DisplayPropertiesChangeEvent?.AsyncFireAndForget(this, dispProPerties);
                                }

                            }
                        }

                    }
                    else
                    {
                        _logs.DebugMsg("[DisplayMangerPlugin] SyncOrientation AA bit is 0 nothing happened");
                    }
                }
            }

            return ret;

        }

        /// <summary>
        /// Returns true when any space-separated token in the first "E2(" group of the capability
        /// string equals one of the listed values.
        /// </summary>
        private bool IsSupportHDR(string s)
        {
            // For Gaming mode edid/capability 
            // 0xF4 Active: [0] not support , [2] support
            // 0xF3 Compatibility / Premium: [0] Not support, [10] Premium, [20] Compatible)

            _logs.DebugMsg("[DisplayMangerPlugin] IsSupportHDR s : " + s);
            try
            {
                // Empty or short strings give false; a null string reaches s.Length, throws, and
                // also ends as false through the catch.
                if ((s == "") || (s.Length < 10))
                {
                    return false;
                }

                // A string without "E2(" leaves a single element, so ss[1] throws and the catch
                // returns false.
                string[] ss = s.Split("E2(");
                ss = ss[1].Split(")");
                _logs.DebugMsg($"[DisplayMangerPlugin] IsSupportHDR ss : {ss}");
                ss = ss[0].Split(" ");

                //E2(24 26 27 31 3A)
                string[] hdr0 = new string[]
                {
                "25",
                "23",
                "24",
                "26",
                "27",
                "31",
                "3A",
                "3B",
                "3C",
                };
                // Matching is exact and case-sensitive per token, and the first hit returns true;
                // for "E2(24 26)" the token "24" matches.
                for (int i = 0; i < ss.Length; i++)
                {
                    for (int j = 0; j < hdr0.Length; j++)
                    {
                        if (ss[i].Equals(hdr0[j]))
                        {
                            _logs.DebugMsg("[DisplayMangerPlugin] IsSupportHDR ss : " + ss[i]);
                            return true;
                        }
                    }
                }
                _logs.DebugMsg("[DisplayMangerPlugin] IsSupportHDR is false.");
                return false;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Same parsing as IsSupportHDR but over the first "EA(" group. Tokens must equal a listed
        /// value whole, so "F800" does not match through "F8", which is why each form is listed;
        /// "EA(F801)" gives true.
        /// </summary>
        private bool IsSupportUSBCPrioritization(string s)
        {
            _logs.DebugMsg("[DisplayMangerPlugin] IsSupportUSBCPrioritization s : " + s);
            try
            {
                // Empty or short strings give false, and a missing "EA(" group throws at ss[1] and
                // is returned as false by the catch.
                if ((s == "") || (s.Length < 10))
                {
                    return false;
                }

                string[] ss = s.Split("EA(");
                ss = ss[1].Split(")");
                _logs.DebugMsg($"[DisplayMangerPlugin] IsSupportUSBCPrioritization ss : {ss}");
                ss = ss[0].Split(" ");

                string[] hdr0 = new string[]
                {
                "F8",//Monintor
                "F800",//daisychain
                "F801"//hub
                };

                for (int i = 0; i < ss.Length; i++)
                {
                    for (int j = 0; j < hdr0.Length; j++)
                    {
                        if (ss[i].Equals(hdr0[j]))
                        {
                            return true;
                        }
                    }
                }
                return false;
            }
            catch
            {
                return false;
            }

        }

        /// <summary>
        /// Returns null when the string is null, empty, 10 characters or shorter, lacks "AA", or
        /// has "AA" but no "AA(" group. Otherwise it returns whether the text between the first
        /// "AA(" and the next ")" contains "00" as a substring. "AA(00 01)" gives true and "AA(01
        /// 02)" gives false.
        /// </summary>
        private bool? IsSupportWriteOSDOrientation(string s)
        {
            _logs.DebugMsg("[DisplayMangerPlugin] IsSupportWriteOSDOrientation start");
            _logs.DebugMsg("[DisplayMangerPlugin] IsSupportWriteOSDOrientation s : " + s);
            bool? isSupport = null;
            try
            {
                if (!string.IsNullOrEmpty(s) && (s.Length > 10) && (s.Contains("AA")))
                {
                    string[] ss = s.Split("AA(");
                    if (ss.Length >= 2)
                    {
                        _logs.DebugMsg($"[DisplayMangerPlugin] IsSupportWriteOSDOrientation s.Split(AA) : " + ss[1]);
                        ss = ss[1].Split(")");
                        if (ss.Length >= 1)
                        {
                            _logs.DebugMsg("[DisplayMangerPlugin] IsSupportWriteOSDOrientation ss[1].Split() step 2 : " + ss[0]);
                            isSupport = ss[0].Contains("00");
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception leaves isSupport null, which callers treat the same as not
                // supported.
                _logs.DebugMsg($"[DisplayMangerPlugin] IsSupportWriteOSDOrientation error : " + ex.Message);
            }
            _logs.DebugMsg($"[DisplayMangerPlugin] IsSupportWriteOSDOrientation ret : {isSupport}");
            _logs.DebugMsg("[DisplayMangerPlugin] IsSupportWriteOSDOrientation done");

            return isSupport;
        }
        #endregion
    }

}
