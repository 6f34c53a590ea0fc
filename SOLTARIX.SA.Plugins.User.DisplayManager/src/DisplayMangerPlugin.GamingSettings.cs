/*
 * Reads and writes a monitor's gaming settings through VCP codes, keeps the per-monitor
 * GamingDisplayPropertiesInfo held by _displayDataManger in step after each successful write, and
 * turns incoming VCP change notifications into GamingChangeEvent updates and USB-to-input
 * assignments. The enum-based setters add a tag (0x10, 0x20, 0x30, 0x40) to the enum value and
 * write the sum to the "Gaming" code, while the vision-engine methods read and write code 0xEC
 * directly. GamingChangeEventByPass is raised around the tagged writes and the bulk reads so that
 * GamingChangeEventHandle drops notifications arriving in the meantime. Device calls block on
 * .Result or Wait(), so every Task returned here is already complete.
 */
using Torritix.Client.Framework.Common;
using Torritix.Client.Framework.Common.Annotations;
using Torritix.Client.Framework.Common.Extensions;
using Torritix.Client.Framework.Interfaces;
using SOLTARIX.SA.Common;
using SOLTARIX.SA.Common.Display;
using SOLTARIX.SA.Common.Method;
using Microsoft.Win32;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading.Tasks;
using VcpCore.Common;
using VcpCore.Interfaces;

namespace SOLTARIX.SA.Plugins.User.DisplayManager
{
    /// <summary>
    /// The DisplayMangerPlugin implements the IDisplayService interface.
    /// This wrapper plugin is written in C#.
    /// </summary>
    public partial class DisplayMangerPlugin : BaseAgentPlugin, IDisplayService, IInputSource
    {
        /// <inheritdoc/>
        public Task<bool[]> GetCurrentGaming_VisionEngineEnableType(MonitorInfo monitorInfo, GamingDisplayPropertiesInfo gamingDisplayPropertiesInfo, bool reGet = false)
        {
            // Produces one flag per vision-engine slot. When reGet is false and a cached entry
            // exists, the cached array is returned without touching the device; otherwise bit 8+i
            // of code 0xEC decides slot i, and the result is stored back into the cache.
            _logs.DebugMsg("[DisplayMangerPlugin] GetCurrentGaming_VisionEngineEnableType start");

           

            // The result length comes from the caller's IsEnable_VisionEngineType, and every slot
            // starts false. This line is outside the try, so a null argument throws to the caller
            // instead of being logged.
            bool[] retGetCurrentGaming_VisionEngineEnableType = new bool[gamingDisplayPropertiesInfo.IsEnable_VisionEngineType.Length];

            if (!reGet && _displayDataManger is not null && _displayDataManger.GetMonitorGamingDisplayPropertiesInfo(monitorInfo, out var tempGamingDisplayPropertiesInfo))
            {
                // The cached array can differ in length from the caller's array, since its length
                // is not compared here.
                retGetCurrentGaming_VisionEngineEnableType = tempGamingDisplayPropertiesInfo.IsEnable_VisionEngineType;
                return Task.FromResult(retGetCurrentGaming_VisionEngineEnableType);
            }

            try
            {
                // Only model names containing an uppercase "G" (ordinal match) are queried; any
                // other model keeps the all-false array, which is still written to the cache
                // below.
                if (monitorInfo.modelName.Contains("G"))
                {

                    // Reads code 0xEC synchronously; slots change only when this read reports
                    // success.
                    var GetVCPCapability = this.GetVCPCapability(monitorInfo, 0xEC, Guid.Empty, 0, Priority.Normal).Result;
                    _logs.DebugMsg($"[DisplayMangerPlugin] {nameof(GetCurrentGaming_VisionEngineEnableType)} GetVCPCapability ObjGetVCP.result : {GetVCPCapability.result}");

                    if (GetVCPCapability.result)
                    {
                        _logs.DebugMsg($"[DisplayMangerPlugin] {nameof(GetCurrentGaming_VisionEngineEnableType)} GetVCPCapability ObjGetVCP.result : {(uint)GetVCPCapability.value}");

                        // The enable bits sit in the upper byte: shifting right by 8 and reversing
                        // the zero-padded binary text puts bit 8 at index 0. Example: value 0x0500
                        // gives 5, "00000101", reversed "10100000", so slots 0 and 2 become true.
                        // A result array longer than this string makes the indexer throw, which
                        // the catch logs, leaving the remaining slots false.
                        string reversedBinaryString = Convert.ToString((uint)GetVCPCapability.value >> 8, toBase: 2).PadLeft(8, '0').ReverseString();
                        _logs.DebugMsg("[DisplayMangerPlugin] GetCurrentGaming_VisionEngineEnableType GetVCPCapability reversedBinaryString : " + reversedBinaryString);

                        for (int i = 0; i < gamingDisplayPropertiesInfo.IsEnable_VisionEngineType.Length; i++)
                        {
                            if (reversedBinaryString[i] == '1')
                            {
                                retGetCurrentGaming_VisionEngineEnableType[i] = true;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                _logs.DebugMsg("[DisplayMangerPlugin] GetCurrentGaming_VisionEngineEnableType Error : " + ex.ToString());
            }

            // Runs even when the read failed or the model was skipped, so in those cases all-false
            // flags are cached for this monitor.
            if (_displayDataManger is not null && _displayDataManger.GetMonitorGamingDisplayPropertiesInfo(monitorInfo, out var tempGamingDisplayPropertiesInfo2))
            {
                tempGamingDisplayPropertiesInfo2.IsEnable_VisionEngineType = retGetCurrentGaming_VisionEngineEnableType;
            }

            // Only the array length is logged, not the flag values.
            _logs.DebugMsg($"[DisplayMangerPlugin] {nameof(GetCurrentGaming_VisionEngineEnableType)} done Result :  {retGetCurrentGaming_VisionEngineEnableType.Length}");
            return Task.FromResult(retGetCurrentGaming_VisionEngineEnableType);
        }

        /// <inheritdoc/>
        public Task<bool> SetGameEnhancementMode(MonitorInfo monitorInfo, Gaming_GameEnhancementMode GameEnhancementMode)
        {
            _logs.DebugMsg($"[DisplayMangerPlugin] SetGameEnhancementMode start");
            // Keeps GamingChangeEventHandle from reacting to this write. The flag is a single
            // bool, not a count, so any other method that clears it meanwhile ends the suppression
            // early. It is cleared after the catch, so an exception does not leave it set.
            GamingChangeEventByPass = true;
            bool retrun = false;

            try
            {
                // The written value is tag plus enum value, e.g. tag 0x10 with an enum value of 3
                // gives 0x13; the tag stays intact only while the enum value is below 0x10.
                uint title = 0x10; 
                uint param = (uint) ((int)GameEnhancementMode);
                _logs.DebugMsg($"[DisplayMangerPlugin] {nameof(SetGameEnhancementMode)} title : {title}, param : {param}");

                retrun = this.SetVCPCapability(monitorInfo, VcpCodeList.VCPctr["Gaming"], title + param).Result;
                // The cache is updated only after the device accepts the write, so a failed write
                // leaves Current_GameEnhancementMode unchanged.
                if (retrun && _displayDataManger is not null && _displayDataManger.GetMonitorGamingDisplayPropertiesInfo(monitorInfo, out var tempGamingDisplayPropertiesInfo))
                {
                    tempGamingDisplayPropertiesInfo.Current_GameEnhancementMode = GameEnhancementMode;
                }
            }
            catch (Exception ex)
            {
                _logs.DebugMsg("[DisplayMangerPlugin] SetGameEnhancementMode Error : " + ex.ToString());
            }

            GamingChangeEventByPass = false;

            _logs.DebugMsg($"[DisplayMangerPlugin] SetGameEnhancementMode done Result : ret");
            return Task.FromResult(retrun);
        }

        /// <inheritdoc/>
        public Task<bool> SetGaming_ResponseTime(MonitorInfo monitorInfo, Gaming_ResponseTime ResponseTime)
        {
            _logs.DebugMsg($"[DisplayMangerPlugin] SetGaming_ResponseTime start");
            GamingChangeEventByPass = true;
            bool retrun = false;

            try
            {
                // Same scheme as SetGameEnhancementMode with tag 0x20, e.g. an enum value of 1
                // writes 0x21 to the "Gaming" code.
                uint title = 0x20;
                uint param = (uint)((int)ResponseTime);
                _logs.DebugMsg($"[DisplayMangerPlugin] {nameof(SetGaming_ResponseTime)} title : {title}, param : {param}");
                
                retrun = this.SetVCPCapability(monitorInfo, VcpCodeList.VCPctr["Gaming"], title + param).Result;
                // As with the other tagged setters, the cached response time changes only on a
                // successful write.
                if (retrun && _displayDataManger is not null && _displayDataManger.GetMonitorGamingDisplayPropertiesInfo(monitorInfo, out var tempGamingDisplayPropertiesInfo))
                {
                    tempGamingDisplayPropertiesInfo.Current_ResponseTime = ResponseTime;
                }
            }
            catch (Exception ex)
            {
                _logs.DebugMsg("[DisplayMangerPlugin] SetGaming_ResponseTime Error : " + ex.ToString());
            }

            _logs.DebugMsg($"[DisplayMangerPlugin] {nameof(SetGaming_ResponseTime)} done Result : {retrun}");
            GamingChangeEventByPass = false;

            return Task.FromResult(retrun);
        }

        /// <inheritdoc/>
        public Task<bool> SetGaming_DarkStabilizer(MonitorInfo monitorInfo, Gaming_DarkStabilizer DarkStabilizer)
        {
            _logs.DebugMsg($"[DisplayMangerPlugin] SetGaming_DarkStabilizer start");
            GamingChangeEventByPass = true;
            bool retrun = false;

            try
            {
                // Tag 0x30 marks the dark-stabilizer setting within the shared "Gaming" code.
                uint title = 0x30;
                uint param = (uint)((int)DarkStabilizer);
                _logs.DebugMsg("[DisplayMangerPlugin] SetGameEnhancementMode title : {title}, param : {param}");

                retrun = this.SetVCPCapability(monitorInfo, VcpCodeList.VCPctr["Gaming"], title + param).Result;
                if (retrun && _displayDataManger is not null && _displayDataManger.GetMonitorGamingDisplayPropertiesInfo(monitorInfo, out var tempGamingDisplayPropertiesInfo))
                {
                    tempGamingDisplayPropertiesInfo.Current_DarkStabilizer = DarkStabilizer;
                }
            }
            catch (Exception ex)
            {
                _logs.DebugMsg("[DisplayMangerPlugin] SetGaming_DarkStabilizer Error : " + ex.ToString());
            }

            _logs.DebugMsg($"[DisplayMangerPlugin] {nameof(SetGaming_DarkStabilizer)} done Result : {retrun}");
            GamingChangeEventByPass = false;

            return Task.FromResult(retrun);
        }

        /// <inheritdoc/>
        public Task<bool> SetGaming_HDRType(MonitorInfo monitorInfo, Gaming_HDRType HDRType)
        {
            _logs.DebugMsg($"[DisplayMangerPlugin] SetGaming_HDRType start");
            GamingChangeEventByPass = true;
            bool retrun = false;

            try
            {
                // Tag 0x40 marks the HDR type within the shared "Gaming" code; an enum value of 2
                // would be written as 0x42.
                uint title = 0x40;
                uint param = (uint)((int)HDRType);
                _logs.DebugMsg($"[DisplayMangerPlugin] {nameof(SetGaming_HDRType)} title : {title}, param : {param}");

                retrun = this.SetVCPCapability(monitorInfo, VcpCodeList.VCPctr["Gaming"], title + param).Result;
                if (retrun && _displayDataManger is not null && _displayDataManger.GetMonitorGamingDisplayPropertiesInfo(monitorInfo, out var tempGamingDisplayPropertiesInfo))
                {
                    tempGamingDisplayPropertiesInfo.Current_HDRType = HDRType;
                }
            }
            catch (Exception ex)
            {
                _logs.DebugMsg("[DisplayMangerPlugin] SetGaming_HDRType Error : " + ex.ToString());
            }

            _logs.DebugMsg($"[DisplayMangerPlugin] {nameof(SetGaming_HDRType)} done Result : {retrun}");
            GamingChangeEventByPass = false;

            return Task.FromResult(retrun);
        }

        /// <summary>
        /// Sets the resolution mode.
        /// </summary>
        /// <param name="monitorInfo">The monitor information.</param>
        /// <param name="DualResolutionType">The dual resolution type.</param>
        /// <returns>Task of Boolean.</returns>
        public Task<bool> SetGaming_DualResolutionType(MonitorInfo monitorInfo, Gaming_DualResolutionType DualResolutionType)
        {
            _logs.DebugMsg($"[DisplayMangerPlugin] {nameof(SetGaming_DualResolutionType)} start");

            bool retSetGaming_DualResolutionType = false;

            try
            {
                // A zero type writes nothing and returns false. Unlike the tagged setters, this
                // method does not raise GamingChangeEventByPass, so notifications caused by this
                // write are not suppressed.
                if (DualResolutionType != 0)
                {
                    // The numeric enum value 63505 selects the "4K" string and every other
                    // non-zero value selects "FHD"; the write goes by control name through the
                    // string overload of SetVCPCapability rather than through the "Gaming" code.
                    string vcpCode = "USB-C Prioritization", value = ((int)DualResolutionType) == 63505 ? "4K" : "FHD";

                    _logs.DebugMsg($"[DisplayMangerPlugin] {nameof(SetGaming_DualResolutionType)} value:" + value);

                    retSetGaming_DualResolutionType = this.SetVCPCapability(monitorInfo, vcpCode, value).Result;
                    if (retSetGaming_DualResolutionType && _displayDataManger is not null && _displayDataManger.GetMonitorGamingDisplayPropertiesInfo(monitorInfo, out var tempGamingDisplayPropertiesInfo))
                    {
                        tempGamingDisplayPropertiesInfo.Current_DualResolutionType = DualResolutionType;
                    }
                }
            }
            catch (Exception ex)
            {
                _logs.DebugMsg("[DisplayMangerPlugin] SetGaming_DualResolutionType Error : " + ex.ToString());

            }

            _logs.DebugMsg($"[DisplayMangerPlugin] {nameof(SetGaming_DualResolutionType)} done Result : {retSetGaming_DualResolutionType}");

            return Task.FromResult(retSetGaming_DualResolutionType);
        }

        /// <inheritdoc/>
        public Task<bool> SetGaming_VisionEngineEnableType(MonitorInfo monitorInfo, bool[] VisionEngineEnableType)
        {
            _logs.DebugMsg("[DisplayMangerPlugin] SetGaming_VisionEngineEnableType start");

            bool retSetGaming_VisionEngineEnableType = false;
            try
            {
                // A null array skips all work and the method returns false.
                if (VisionEngineEnableType is not null)
                {
                    string valueTemp = "";
                    // Builds one character per slot, '1' for enabled, with slot 0 written first.
                    for (int i = 0; i < VisionEngineEnableType.Length; i++)
                    {
                        if (VisionEngineEnableType[i])
                        {
                            valueTemp += "1";
                        }
                        else
                        {
                            valueTemp += "0";
                        }
                    }
                    // Reversing puts slot 0 in the rightmost position, left padding fills the byte
                    // to 8 bits and right padding appends 8 zero bits, so the flags land in the
                    // upper byte, matching the decoding in
                    // GetCurrentGaming_VisionEngineEnableType. Example: [true, false, true] gives
                    // "101", then "00000101", then "0000010100000000".
                    valueTemp = valueTemp.ReverseString().PadLeft(8, '0').PadRight(16, '0');

                    // The active vision-engine type is read before the mask is written so that it
                    // can be written back to the same code 0xEC afterwards.
                    var gaming_VisionEngineType = GetCurrentGaming_VisionEngineType(monitorInfo).Result;

                    // The 16-digit bit string becomes hex text, e.g. "0000010100000000" becomes
                    // 0x0500, which the parse below turns into 1280.
                    valueTemp = valueTemp.BinaryToHex();
                    var numberStyles = NumberStyles.HexNumber;

                    _logs.DebugMsg("[DisplayMangerPlugin] SetGaming_VisionEngineEnableType value : " + valueTemp);

                    // If the hex text does not parse, nothing is written and the method returns
                    // false.
                    if (int.TryParse(valueTemp, numberStyles, CultureInfo.CurrentCulture, out var tempInt))
                    {
                        retSetGaming_VisionEngineEnableType = this.SetVCPCapability(monitorInfo, 0xEC, (uint)tempInt).Result;

                        if (retSetGaming_VisionEngineEnableType)
                        {
                            // Writes back the type read earlier; its result is not checked, so the
                            // return value reflects only the mask write.
                            SwitchGaming_VisionEngineType(monitorInfo, gaming_VisionEngineType).Wait();

                            if (_displayDataManger is not null && _displayDataManger.GetMonitorGamingDisplayPropertiesInfo(monitorInfo, out var tempGamingDisplayPropertiesInfo))
                            {
                                // The cache keeps a reference to the caller's array, not a copy
                                // made here.
                                tempGamingDisplayPropertiesInfo.IsEnable_VisionEngineType = VisionEngineEnableType;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                _logs.DebugMsg("[DisplayMangerPlugin] SetGaming_VisionEngineEnableType Error : " + ex.ToString());

            }

            _logs.DebugMsg($"[DisplayMangerPlugin] {nameof(SetGaming_VisionEngineEnableType)} done Result : {retSetGaming_VisionEngineEnableType}");
            return Task.FromResult(retSetGaming_VisionEngineEnableType);
        }

        /// <inheritdoc/>
        public Task<bool> SwitchGaming_VisionEngineType(MonitorInfo monitorInfo, Gaming_VisionEngineType VisionEngineType)
        {
            _logs.DebugMsg("[DisplayMangerPlugin] SwitchGaming_VisionEngineType start");

            bool retSetGaming_VisionEngineEnableType = false;

            try
            {
                // The enum value is written to 0xEC as is, with no tag, and
                // Current_VisionEngineType is cached only when the write succeeds.
                uint value = (uint)((int)VisionEngineType);
                _logs.DebugMsg($"[DisplayMangerPlugin] {nameof(SwitchGaming_VisionEngineType)} value : {value}");

                retSetGaming_VisionEngineEnableType = this.SetVCPCapability(monitorInfo, 0xEC, value).Result;
                if (retSetGaming_VisionEngineEnableType && _displayDataManger is not null && _displayDataManger.GetMonitorGamingDisplayPropertiesInfo(monitorInfo, out var tempGamingDisplayPropertiesInfo))
                {
                    tempGamingDisplayPropertiesInfo.Current_VisionEngineType = VisionEngineType;
                }
            }
            catch (Exception ex)
            {
                _logs.DebugMsg("[DisplayMangerPlugin] SwitchGaming_VisionEngineType Error : " + ex.ToString());

            }

            _logs.DebugMsg($"[DisplayMangerPlugin] {nameof(SwitchGaming_VisionEngineType)} done Result : {retSetGaming_VisionEngineEnableType}");
            return Task.FromResult(retSetGaming_VisionEngineEnableType);
        }

        // Gaming
        private bool GetCurrentGamingParam(MonitorInfo monitorInfo, ref GamingDisplayPropertiesInfo gamingDisplayPropertiesInfo)
        {
            // Rebuilds the full gaming state from the device, passing reGet true to each getter,
            // with the bypass flag raised for the whole read. Returns true when no step throws;
            // the values the getters return are not checked.
            _logs.DebugMsg($"[DisplayMangerPlugin] GetCurrentGamingParam start");
            GamingChangeEventByPass = true;

            bool retValue = false;

            try
            {                
                gamingDisplayPropertiesInfo.Current_GameEnhancementMode = this.GetCurrentGame_EnhancementMode(monitorInfo,true).Result;
                gamingDisplayPropertiesInfo.Current_ResponseTime = this.GetCurrentGaming_ResponseTime(monitorInfo, true).Result;
                gamingDisplayPropertiesInfo.Current_DarkStabilizer = this.GetCurrentGaming_DarkStabilizer(monitorInfo, true).Result;
                gamingDisplayPropertiesInfo.Current_HDRType = this.GetCurrentGaming_HDRType(monitorInfo, true).Result;
                gamingDisplayPropertiesInfo.Current_DualResolutionType = this.GetCurrentGaming_DualResolutionType(monitorInfo,true).Result;
                gamingDisplayPropertiesInfo.Current_VisionEngineType = GetCurrentGaming_VisionEngineType(monitorInfo,true).Result;

                if (monitorInfo.modelName.Contains("G"))
                {
                    // Collects supported vision-engine types from the capability string: the text
                    // between the single "EC(" and the next ")" is split on spaces and each token
                    // is read as hex. Example: "EC(01 02 0A)" yields 1, 2 and 10, and each value
                    // defined in Gaming_VisionEngineType is added to the supported list.
                    if (!string.IsNullOrEmpty(monitorInfo.CapabilityString))
                    {
                        //ECxx yyy...
                        var tempVisionEngineType = monitorInfo.CapabilityString.Split("EC(");
                        // A capability string with no "EC(" or with more than one occurrence
                        // leaves the supported list and enable array untouched.
                        if (tempVisionEngineType.Length == 2)
                        {
                            tempVisionEngineType = tempVisionEngineType[1].Split(")");
                            tempVisionEngineType = tempVisionEngineType[0].Split(" ");

                            foreach (var itemVisionEngineType in tempVisionEngineType)
                            {
                                if (!string.IsNullOrEmpty(itemVisionEngineType))
                                {
                                    // A token that is not valid hex throws here; the catch then
                                    // returns false with the properties only partly filled.
                                    var tempEngineType = Convert.ToUInt32(itemVisionEngineType, 16);
                                    if (Enum.IsDefined(typeof(Gaming_VisionEngineType), (int)tempEngineType))
                                    {
                                        gamingDisplayPropertiesInfo.IsSupported_VisionEngineType = true;
                                        gamingDisplayPropertiesInfo.Supported_VisionEngineType.Add((Gaming_VisionEngineType)(int)tempEngineType);
                                    }
                                }
                            }

                            // Sizes the enable array to the supported count, which the call below
                            // uses as the length of its result. A repeated token is added twice
                            // and lengthens this array.
                            gamingDisplayPropertiesInfo.IsEnable_VisionEngineType = new bool[gamingDisplayPropertiesInfo.Supported_VisionEngineType.Count];
                        }
                    }
                }

                // Runs for every model; with reGet true the device is read for models matching "G"
                // and all other models get all-false flags.
                gamingDisplayPropertiesInfo.IsEnable_VisionEngineType = this.GetCurrentGaming_VisionEngineEnableType(monitorInfo, gamingDisplayPropertiesInfo, true).Result;

                retValue = true;
            }
            catch (Exception ex)
            {
                _logs.DebugMsg("[DisplayMangerPlugin] GetCurrentGamingParam Error : " + ex.ToString());
            }

            GamingChangeEventByPass = false;
            _logs.DebugMsg($"[DisplayMangerPlugin] {nameof(GetCurrentGamingParam)} done:Result {retValue}");
            return retValue;
        }

        // Gaming HDR
        private bool GetCurrentGamingHDRParam(MonitorInfo monitorInfo, ref GamingDisplayPropertiesInfo gamingDisplayPropertiesInfo)
        {
            // Lighter rebuild used for the "E2" notification: only the HDR type is read from the
            // device, the other current values are reset to their defaults and the enable array is
            // emptied.
            _logs.DebugMsg($"[DisplayMangerPlugin] GetCurrentGamingHDRParam start");
            GamingChangeEventByPass = true;

            bool retValue = false;

            try
            {
                gamingDisplayPropertiesInfo.Current_GameEnhancementMode = default;
                gamingDisplayPropertiesInfo.Current_ResponseTime = default;
                gamingDisplayPropertiesInfo.Current_DarkStabilizer = default;
                gamingDisplayPropertiesInfo.Current_HDRType = this.GetCurrentGaming_HDRType(monitorInfo, true).Result;
                gamingDisplayPropertiesInfo.Current_DualResolutionType = default;

                gamingDisplayPropertiesInfo.IsEnable_VisionEngineType = [];

                retValue = true;
            }
            catch (Exception ex)
            {
                _logs.DebugMsg("[DisplayMangerPlugin] GetCurrentGamingHDRParam Error : " + ex.ToString());
            }

            GamingChangeEventByPass = false;
            _logs.DebugMsg($"[DisplayMangerPlugin] {nameof(GetCurrentGamingHDRParam)} done:Result {retValue}");
            return retValue;
        }

        // Gaming
        private void GamingChangeEventHandle(VCPchangedEventArgs vcpchangedEventArgs)
        {
            _logs.DebugMsg($"[DisplayMangerPlugin] GamingChangeEventHandle start");
            // Notifications arriving while GamingChangeEventByPass is raised are dropped entirely.
            // Only "F4" and "E2" are handled, compared as exact strings, so any other code or a
            // lowercase spelling does nothing.
            if (GamingChangeEventByPass == false)
            {
                //read setting change Gaming
                if (vcpchangedEventArgs.vcpcode == "F4")
                {
                    _logs.DebugMsg($"[DisplayMangerPlugin] GamingChangeEventHandle vcpchangedEventArgs.vcpcode is F4");

                    //read F4 value and send to DPS settings UI
                    GamingDisplayPropertiesInfo GamingCurrentInfo = new GamingDisplayPropertiesInfo();
                    // A fresh properties object is filled per notification, and the event fires
                    // only when the rebuild did not throw.
                    if (GetCurrentGamingParam(vcpchangedEventArgs.monitor, ref GamingCurrentInfo))
                    {
                        GamingCurrentInfo.DisplayName = vcpchangedEventArgs.monitor.DisplayName;
                        _logs.DebugMsg($"[DisplayMangerPlugin] GamingChangeEventHandle send GamingChangeEvent");
                        GamingChangeEvent?.AsyncFireAndForget(this, GamingCurrentInfo);
                    }
                }
                else if (vcpchangedEventArgs.vcpcode == "E2")
                {
                    _logs.DebugMsg($"[DisplayMangerPlugin] GamingChangeEventHandle vcpchangedEventArgs.vcpcode is E2");
                    GamingDisplayPropertiesInfo GamingCurrentInfo = new GamingDisplayPropertiesInfo();
                    // Same flow for "E2", but the event carries only the freshly read HDR type
                    // alongside default values.
                    if (GetCurrentGamingHDRParam(vcpchangedEventArgs.monitor, ref GamingCurrentInfo))
                    {
                        GamingCurrentInfo.DisplayName = vcpchangedEventArgs.monitor.DisplayName;
                        _logs.DebugMsg($"[DisplayMangerPlugin] GamingChangeEventHandle send GamingChangeEvent");
                        GamingChangeEvent?.AsyncFireAndForget(this, GamingCurrentInfo);
                    }
                }
            }
            _logs.DebugMsg($"[DisplayMangerPlugin] GamingChangeEventHandle done");
        }

        //async monitor all usb
        private void SetMonitorAllUSB(VCPchangedEventArgs vcpchangedEventArgs)
        {
            // Maps each entry of the monitor's "Input Select" list to the USB port whose 2-bit
            // code appears at that entry's position in the notification value, then passes the
            // pairs to _displayDataManger. Nothing here catches exceptions, so a parse error or
            // unexpected JSON shape reaches the caller.
            int i = 0;
            List<InputSource_USB> tempUSB = new List<InputSource_USB>();

            if (vcpchangedEventArgs.monitor == null)
            {
                return;
            }

            // usbUpstreamList is a shared field overwritten on each call; here it only gates the
            // work, and a null or empty list ends the method.
            usbUpstreamList = this.GetUSBUpstreamList(vcpchangedEventArgs.monitor).Result;
            if (usbUpstreamList == null || usbUpstreamList.Count <= 0)
            {
                _logs.DebugMsg("[DisplayMangerPlugin][SetMonitorAllUSB] usbUpstreamList is null or count = 0.");
                return;
            }

            // The capabilities JSON is fetched for the monitor that raised the event.
            _getVCPCapabilities = this.GetVCPCapabilities(vcpchangedEventArgs.monitor).Result;

            if (string.IsNullOrEmpty(_getVCPCapabilities))
            {
                _logs.DebugMsg("[DisplayMangerPlugin][SetMonitorAllUSB] _getVCPCapabilities is null or empty.");
                return;
            }

            // Expects CapsDataMap to hold an "Input Select" array; if either key is missing the
            // indexer yields null and the next access throws, and a non-array value fails the
            // cast.
            var jsonOBJ = JObject.Parse(_getVCPCapabilities);
            var capsDataMapOBJ = jsonOBJ["CapsDataMap"];

            var capsDataMapUpStream = (JArray)capsDataMapOBJ["Input Select"];

            // The notification value is parsed as a decimal integer and rendered in binary, then
            // left-padded to 16 digits. Example: "1282" (0x0502) gives "10100000010" and then
            // "0000010100000010". Values of 65536 or more, or negative ones, produce more than 16
            // digits and end at the length check.
            string tempUpstream = Convert.ToString(int.Parse(vcpchangedEventArgs.value), 2);
            System.Diagnostics.Trace.WriteLine(tempUpstream);
            string newstrUpstream = tempUpstream;
            if (tempUpstream.Length < 16)
            {
                for (int j = 0; j < 16 - tempUpstream.Length; j++)
                {
                    newstrUpstream = "0" + newstrUpstream;
                }
            }
            System.Diagnostics.Trace.WriteLine(newstrUpstream);
            _logs.DebugMsg("[DisplayMangerPlugin][SetMonitorAllUSB] newstrUpstream : " + newstrUpstream);
            if (newstrUpstream.Length == 16)
            {
                // Entry i takes two binary digits, counting pairs from the left when the
                // capability dictionary has "EE" and from the right otherwise. For
                // "0000010100000010", entry 0 reads "10" without "EE" and "00" with it, and entry
                // 2 with "EE" reads "01". A ninth entry would run Substring outside the string and
                // throw.
                foreach (var usbUpstreamitem in capsDataMapUpStream)
                {
                    string usbBitUpstream = string.Empty;
                    if (vcpchangedEventArgs.monitor.CapabilityDic.ContainsKey("EE"))
                    {
                        usbBitUpstream = newstrUpstream.Substring(i * 2, 2);//抓取USB插槽位置 2個bit
                    }
                    else
                    {
                        usbBitUpstream = newstrUpstream.Substring(14 - (i * 2), 2);//抓取USB插槽位置 2個bit
                    }
                    if (!string.IsNullOrEmpty(usbBitUpstream))
                    {
                        List<USBPorts> ports = new List<USBPorts>();

                        if (_displayDataManger is not null)
                        {
                            // The port list is fetched again for each input entry; the first port
                            // whose USBPort text equals the 2-bit code pairs the input name with
                            // its USBName, and entries with no match are left out.
                            _displayDataManger.GetMonitorUSBList(vcpchangedEventArgs.monitor, out ports);
                            if (ports is not null && ports.Count != 0)
                            {
                                foreach (var portsItem in ports)
                                {
                                    if (usbBitUpstream == portsItem.USBPort)
                                    {
                                        InputSource_USB usb = new InputSource_USB();
                                        usb.inputSource = usbUpstreamitem.ToString();
                                        System.Diagnostics.Trace.WriteLine(usb.inputSource);
                                        usb.USB = portsItem.USBName;
                                        System.Diagnostics.Trace.WriteLine(usb.USB);
                                        tempUSB.Add(usb);
                                        break;
                                    }
                                }
                            }
                            else
                            {
                                _logs.DebugMsg("[DisplayMangerPlugin][SetMonitorAllUSB] ports is null or Count = 0");
                            }
                        }
                    }
                    // i advances for every input entry, matched or not, so bit positions stay
                    // aligned with the order of the "Input Select" list.
                    i++;
                }
                // The collected list is passed even when no entry matched, so an empty list
                // reaches SetMonitorUSB in that case.
                if (_displayDataManger is not null)
                {
                    _displayDataManger.SetMonitorUSB(vcpchangedEventArgs.monitor, tempUSB);
                }
            }
            else
            {
                _logs.DebugMsg("[DisplayMangerPlugin][SetMonitorAllUSB] newstrUpstream length is not 16");
                return;
            }
        }
    }
}
