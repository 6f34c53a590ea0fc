/*
 * Reads and writes monitor VCP codes to map video inputs to USB upstream ports, to report the
 * current input and two partition modes, and to load, cache and update per-monitor ALS settings.
 * The USB methods read the packed value of code 0xE7 and turn it into a 16-digit binary string.
 * They overwrite one two-character slot per input, with the slot's position taken from the "Input
 * Select" array in the capabilities JSON, and write the string back as a UInt16. The ALS methods
 * share the AllALSConfig list, matched by EDID and guarded by _ALSVCPChangeLock:
 * InitializeAllALSInfo fills it in the background, GetALSFeatureValue reads entries or adds them
 * on a miss, and SetALSFeatureValue applies a change and stores the updated config. VCP calls are
 * waited on by blocking on .Result, and the Task-returning methods hand back tasks built with
 * Task.FromResult or Task.CompletedTask.
 */
using System.Threading.Tasks;
using System;
using Torritix.Client.Framework.Interfaces;
using SOLTARIX.SA.Common;
using System.Diagnostics;
using Newtonsoft.Json.Linq;
using VcpCore.Common;
using System.Collections.Generic;
using System.Linq;
using SOLTARIX.SA.Common.Method;
using SOLTARIX.SA.Common.Display;

namespace SOLTARIX.SA.Plugins.User.DisplayManager
{
    public partial class DisplayMangerPlugin : BaseAgentPlugin, IDisplayService
    {
        /// <summary>
        /// If display supports USB, one by one to setup special upstream and port by InputSource and USB list.
        /// </summary>
        /// <param name="monitorInfo"></param>
        /// <param name="input1"></param>
        /// <param name="usb1"></param>
        /// <param name="input2"></param>
        /// <param name="usb2"></param>
        /// <param name="input3"></param>
        /// <param name="usb3"></param>
        /// <param name="input4"></param>
        /// <param name="usb4"></param>
        /// <returns></returns>
        public Task<bool> SetAllUSBUpstream(MonitorInfo monitorInfo, string input1, string usb1, string input2, string usb2, string input3, string usb3, string input4, string usb4)
        {
            // Position of the current entry in the Input Select array, which also picks the
            // two-character slot of the binary string to replace. It is not reset before the
            // fallback loops, but those run only when the primary loops did not, so it is still
            // zero there.
            int i_num = 0;
            ObjGetVCP objCapability = new ObjGetVCP();
            List<InputSource_USB> inputSource_USbList = new List<InputSource_USB>();

            // Nothing is written unless the monitor lists E7 in CapabilityDic and the current 0xE7
            // value reads successfully; the checks that fail further down also fall through to the
            // final false.
            if (monitorInfo.CapabilityDic.ContainsKey("E7"))
            {
                // The current packed 0xE7 value is the starting point, so slots for inputs not
                // named in the arguments keep the upstream bits the monitor already has.
                objCapability = GetVCPCapability(monitorInfo, (byte)0xE7).Result;
                if (objCapability.result)
                {
                    // The capabilities JSON is fetched for the monitor being set.
                    _getVCPCapabilities = GetVCPCapabilities(monitorInfo).Result;
                    if (!string.IsNullOrEmpty(_getVCPCapabilities))
                    {
                        // 拿到USB列表
                        usbUpstreamList = GetUSBUpstreamList(monitorInfo).Result;

                        // Input Select is read as a JSON array. Its entries are compared by their
                        // string form to input1 through input4, and their order decides which bit
                        // pair of the 0xE7 value belongs to each input.
                        JArray jsonArray_Upstream = (JArray)JObject.Parse(_getVCPCapabilities)["CapsDataMap"]["Input Select"];
                        // Example: a read value of 27 gives "11011", padded to "0000000000011011",
                        // which is eight two-character slots. The cast from object to uint is an
                        // unboxing cast, so the value must be stored as a uint.
                        string tmpString = Convert.ToString((long)(uint)objCapability.value, 2).PadLeft(16, '0');
                        string strsetUpstream = string.Empty;
                        // The first path takes each port's bit pair from the data manager's USB
                        // port list for this monitor. If the manager is null or the list is null
                        // or empty, control drops to the USBUpstream dictionary path further down.
                        if (_displayDataManger != null)
                        {
                            List<USBPorts> usbPorts = new List<USBPorts>();
                            // The out parameter replaces the empty list created above; a null
                            // result counts as having no ports.
                            _displayDataManger.GetMonitorUSBList(monitorInfo, out usbPorts);
                            if ((usbPorts != null) && (usbPorts.Count != 0))
                            {
                                //先把原有的upstream放入strsetUpstream中
                                strsetUpstream = tmpString;
                                Trace.WriteLine("strsetUpstream:" + strsetUpstream);
                                //依照顯示器的回復，0為最後的USB PORT
                                if (monitorInfo.CapabilityDic.ContainsKey("EE"))
                                {
                                    // With EE listed, slots count from the left, so entry 0 owns
                                    // characters 0 and 1. Example with "0000000000011011", i_num 1
                                    // and USBPort "10": "00" + "10" + the last twelve digits gives
                                    // "0010000000011011". The string stays 16 digits long only if
                                    // each inserted value is two characters.
                                    foreach (var tmp in jsonArray_Upstream)
                                    {
                                        Trace.WriteLine("tmp:" + $"{tmp}");
                                        int index = -1;
                                        Trace.WriteLine("input_num:" + $"{i_num}");
                                        // Each entry is tested against input1 to input4 in that
                                        // order and takes the USB name paired with the first
                                        // match; an entry matching none keeps the bits read from
                                        // the monitor.
                                        if (tmp.ToString() == input1)
                                        {
                                            // FindIndex picks the port record whose USBName equals
                                            // usb1, and that record's USBPort string becomes the
                                            // slot's two characters.
                                            index = usbPorts.FindIndex(x => x.USBName == usb1);
                                            strsetUpstream = strsetUpstream.Substring(0, i_num * 2) + usbPorts[index].USBPort + strsetUpstream.Substring((i_num + 1) * 2, strsetUpstream.Length - ((i_num + 1) * 2));
                                            Trace.WriteLine("strsetUpstream:" + strsetUpstream);
                                        }
                                        else if (tmp.ToString() == input2)
                                        {
                                            index = usbPorts.FindIndex(x => x.USBName == usb2);
                                            strsetUpstream = strsetUpstream.Substring(0, i_num * 2) + usbPorts[index].USBPort + strsetUpstream.Substring((i_num + 1) * 2, strsetUpstream.Length - (((i_num + 1) * 2)));
                                            Trace.WriteLine("strsetUpstream:" + strsetUpstream);
                                        }
                                        else if (tmp.ToString() == input3)
                                        {
                                            index = usbPorts.FindIndex(x => x.USBName == usb3);
                                            strsetUpstream = strsetUpstream.Substring(0, i_num * 2) + usbPorts[index].USBPort + strsetUpstream.Substring((i_num + 1) * 2, strsetUpstream.Length - ((i_num + 1) * 2));
                                            Trace.WriteLine("strsetUpstream:" + strsetUpstream);
                                        }
                                        else if (tmp.ToString() == input4)
                                        {
                                            index = usbPorts.FindIndex(x => x.USBName == usb4);
                                            strsetUpstream = strsetUpstream.Substring(0, i_num * 2) + usbPorts[index].USBPort + strsetUpstream.Substring((i_num + 1) * 2, strsetUpstream.Length - ((i_num + 1) * 2));
                                            Trace.WriteLine("strsetUpstream:" + strsetUpstream);
                                        }
                                        // i_num advances for every entry, matched or not, so slot
                                        // positions follow the full Input Select order.
                                        i_num++;
                                    }
                                }
                                else
                                {
                                    // Without EE, slots count from the right, so entry 0 owns the
                                    // last two characters. Example with "0000000000011011", i_num
                                    // 0 and USBPort "10": the first fourteen digits + "10" +
                                    // Substring(16), which is empty, gives "0000000000011010". For
                                    // i_num 1 the replaced pair is characters 12 and 13.
                                    foreach (var tmp in jsonArray_Upstream)
                                    {
                                        Trace.WriteLine("tmp:" + $"{tmp}");
                                        int index = -1;
                                        Trace.WriteLine("input_num:" + $"{i_num}");
                                        if (tmp.ToString() == input1)
                                        {
                                            index = usbPorts.FindIndex(x => x.USBName == usb1);
                                            // The left part drops the slot's pair and everything
                                            // to its right; Substring(Length - i_num * 2) then
                                            // restores the pairs of the lower-numbered entries
                                            // already handled, which sit to the right of this
                                            // slot.
                                            strsetUpstream = strsetUpstream.Substring(0, strsetUpstream.Length - (i_num + 1) * 2) + usbPorts[index].USBPort + strsetUpstream.Substring(strsetUpstream.Length - i_num * 2);
                                            Trace.WriteLine("strsetUpstream:" + strsetUpstream);
                                        }
                                        else if (tmp.ToString() == input2)
                                        {
                                            index = usbPorts.FindIndex(x => x.USBName == usb2);
                                            strsetUpstream = strsetUpstream.Substring(0, strsetUpstream.Length - ((i_num + 1) * 2)) + usbPorts[index].USBPort + strsetUpstream.Substring(strsetUpstream.Length - i_num * 2);
                                            Trace.WriteLine("strsetUpstream:" + strsetUpstream);
                                        }
                                        else if (tmp.ToString() == input3)
                                        {
                                            index = usbPorts.FindIndex(x => x.USBName == usb3);
                                            strsetUpstream = strsetUpstream.Substring(0, strsetUpstream.Length - ((i_num + 1) * 2)) + usbPorts[index].USBPort + strsetUpstream.Substring(strsetUpstream.Length - i_num * 2);
                                            Trace.WriteLine("strsetUpstream:" + strsetUpstream);
                                        }
                                        else if (tmp.ToString() == input4)
                                        {
                                            index = usbPorts.FindIndex(x => x.USBName == usb4);
                                            strsetUpstream = strsetUpstream.Substring(0, strsetUpstream.Length - ((i_num + 1) * 2)) + usbPorts[index].USBPort + strsetUpstream.Substring(strsetUpstream.Length - i_num * 2);
                                            Trace.WriteLine("strsetUpstream:" + strsetUpstream);
                                        }
                                        i_num++;
                                    }
                                }

                                // Convert.ToUInt16 with base 2 parses the binary string back into
                                // the number written to 0xE7; "0010000000011011" becomes 8219.
                                if (!string.IsNullOrEmpty(strsetUpstream))
                                {
                                    UInt16 setUpstream = Convert.ToUInt16(strsetUpstream, 2);
                                    Trace.WriteLine("strsetUpstream:" + setUpstream.ToString());
                                    // The whole packed value is written in one call, so slots for
                                    // inputs that were not named keep what was read.
                                    var isSuccess = SetVCPCapability(monitorInfo, (byte)0xE7, setUpstream).Result;
                                    if (isSuccess == true)
                                    {
                                        // Only after a successful write do the data manager's
                                        // input-to-USB records get their USB names set to match,
                                        // by the same first-match order as the slot loop; a failed
                                        // write leaves them as they were and returns false.
                                        _displayDataManger.GetMonitorUSB(monitorInfo, out inputSource_USbList);

                                        foreach (var tmp in inputSource_USbList)
                                        {
                                            if (tmp.inputSource == input1)
                                            {
                                                tmp.USB = usb1;
                                            }
                                            else if (tmp.inputSource == input2)
                                            {
                                                tmp.USB = usb2;
                                            }
                                            else if (tmp.inputSource == input3)
                                            {
                                                tmp.USB = usb3;
                                            }
                                            else if (tmp.inputSource == input4)
                                            {
                                                tmp.USB = usb4;
                                            }
                                        }   //for
                                    }   //if (isSuccess == true)
                                    // This path returns the write result and never reaches the
                                    // dictionary fallback below.
                                    return Task.FromResult(isSuccess);
                                }   //if (!string.IsNullOrEmpty(strsetUpstream))
                            }   //if ((usbPorts != null) && (usbPorts.Count != 0))
                        }   //if (_displayDataManger != null)
                        //Fail to get upstream and list ready. Directly using the USBUpstream dictionary to replace.


                        strsetUpstream = tmpString;
                        Trace.WriteLine("strsetUpstream:" + strsetUpstream);

                        // Fallback path, reached only when the data manager or its port list is
                        // unavailable. USBUpstream maps a USB name straight to its two-character
                        // bit pair, so usb1 to usb4 are used as keys. The slot layout follows the
                        // same EE rule as above.
                        if (USBUpstream != null && USBUpstream.Count > 0)
                        {
                            //依照顯示器的回復，0為最後的USB PORT
                            if (monitorInfo.CapabilityDic.ContainsKey("EE"))
                            {
                                foreach (var tmp in jsonArray_Upstream)
                                {
                                    Trace.WriteLine("tmp:" + $"{tmp}");
                                    Trace.WriteLine("input_num:" + $"{i_num}");
                                    if (tmp.ToString() == input1)
                                    {
                                        _logs.DebugMsg("[SetAllUSBUpstream] USBUpstream " + tmp.ToString() + " : " + USBUpstream[usb1]);
                                        // Example: if USBUpstream maps usb1 to "01" and input1 is
                                        // the third Input Select entry, i_num is 2 and characters
                                        // 4 and 5 become "01".
                                        strsetUpstream = strsetUpstream.Substring(0, i_num * 2) + USBUpstream[usb1] + strsetUpstream.Substring((i_num + 1) * 2, strsetUpstream.Length - ((i_num + 1) * 2));
                                        Trace.WriteLine("strsetUpstream:" + strsetUpstream);
                                    }
                                    else if (tmp.ToString() == input2)
                                    {
                                        _logs.DebugMsg("[SetAllUSBUpstream] USBUpstream " + tmp.ToString() + " : " + USBUpstream[usb2]);
                                        strsetUpstream = strsetUpstream.Substring(0, i_num * 2) + USBUpstream[usb2] + strsetUpstream.Substring((i_num + 1) * 2, strsetUpstream.Length - (((i_num + 1) * 2)));
                                        Trace.WriteLine("strsetUpstream:" + strsetUpstream);
                                    }
                                    else if (tmp.ToString() == input3)
                                    {
                                        _logs.DebugMsg("[SetAllUSBUpstream] USBUpstream " + tmp.ToString() + " : " + USBUpstream[usb3]);
                                        strsetUpstream = strsetUpstream.Substring(0, i_num * 2) + USBUpstream[usb3] + strsetUpstream.Substring((i_num + 1) * 2, strsetUpstream.Length - ((i_num + 1) * 2));
                                        Trace.WriteLine("strsetUpstream:" + strsetUpstream);
                                    }
                                    else if (tmp.ToString() == input4)
                                    {
                                        _logs.DebugMsg("[SetAllUSBUpstream] USBUpstream " + tmp.ToString() + " : " + USBUpstream[usb4]);
                                        strsetUpstream = strsetUpstream.Substring(0, i_num * 2) + USBUpstream[usb4] + strsetUpstream.Substring((i_num + 1) * 2, strsetUpstream.Length - ((i_num + 1) * 2));
                                        Trace.WriteLine("strsetUpstream:" + strsetUpstream);
                                    }
                                    i_num++;
                                }
                            }
                            else
                            {
                                foreach (var tmp in jsonArray_Upstream)
                                {
                                    Trace.WriteLine("tmp:" + $"{tmp}");
                                    Trace.WriteLine("input_num:" + $"{i_num}");
                                    if (tmp.ToString() == input1)
                                    {
                                        _logs.DebugMsg("[SetAllUSBUpstream] USBUpstream " + tmp.ToString() + " : " + USBUpstream[usb1]);
                                        // Example: with input1 at i_num 1 in a 16-digit string,
                                        // the first twelve digits and the last two are kept and
                                        // characters 12 and 13 become USBUpstream[usb1].
                                        strsetUpstream = strsetUpstream.Substring(0, strsetUpstream.Length - (i_num + 1) * 2) + USBUpstream[usb1] + strsetUpstream.Substring(strsetUpstream.Length - i_num * 2);
                                        Trace.WriteLine("strsetUpstream:" + strsetUpstream);
                                    }
                                    else if (tmp.ToString() == input2)
                                    {
                                        _logs.DebugMsg("[SetAllUSBUpstream] USBUpstream " + tmp.ToString() + " : " + USBUpstream[usb2]);
                                        strsetUpstream = strsetUpstream.Substring(0, strsetUpstream.Length - ((i_num + 1) * 2)) + USBUpstream[usb2] + strsetUpstream.Substring(strsetUpstream.Length - i_num * 2);
                                        Trace.WriteLine("strsetUpstream:" + strsetUpstream);
                                    }
                                    else if (tmp.ToString() == input3)
                                    {
                                        _logs.DebugMsg("[SetAllUSBUpstream] USBUpstream " + tmp.ToString() + " : " + USBUpstream[usb3]);
                                        strsetUpstream = strsetUpstream.Substring(0, strsetUpstream.Length - ((i_num + 1) * 2)) + USBUpstream[usb3] + strsetUpstream.Substring(strsetUpstream.Length - i_num * 2);
                                        Trace.WriteLine("strsetUpstream:" + strsetUpstream);
                                    }
                                    else if (tmp.ToString() == input4)
                                    {
                                        _logs.DebugMsg("[SetAllUSBUpstream] USBUpstream " + tmp.ToString() + " : " + USBUpstream[usb4]);
                                        strsetUpstream = strsetUpstream.Substring(0, strsetUpstream.Length - ((i_num + 1) * 2)) + USBUpstream[usb4] + strsetUpstream.Substring(strsetUpstream.Length - i_num * 2);
                                        Trace.WriteLine("strsetUpstream:" + strsetUpstream);
                                    }
                                    i_num++;
                                }
                            }

                            if (!string.IsNullOrEmpty(strsetUpstream))
                            {
                                UInt16 setUpstream = Convert.ToUInt16(strsetUpstream, 2);
                                Trace.WriteLine("strsetUpstream:" + setUpstream.ToString());
                                // Unlike the primary path, a successful write here does not update
                                // the data manager's input-to-USB records.
                                var isSuccess = SetVCPCapability(monitorInfo, (byte)0xE7, setUpstream).Result;

                                return Task.FromResult(isSuccess);
                            }
                        }
                        else
                        {
                            // With no dictionary entries there is nothing to map from, so the
                            // method logs and falls through to return false.
                            _logs.DebugMsg("[DisplayMangerPlugin][GetUSBUpstream] USBUpstream dictionary is null or count is 0.");
                        }


                    }
                }
            }
            // Reached when E7 is not listed, the 0xE7 read fails, the capabilities string is
            // empty, or the fallback dictionary is empty.
            return Task.FromResult(false);

        }

        // Not used; completes immediately.
        public Task ChangeCurrentInput(Dictionary<string, InputInfo> inputSource, string input)
        {
            return Task.CompletedTask;
        }

        /// <summary>
        /// Get the monitor setting's current input.
        /// </summary>
        /// <param name="monitorInfo"></param>
        /// <param name="guid"></param>
        /// <param name="priority"></param>
        /// <returns></returns>
        public Task<string> GetCurrentInput(MonitorInfo monitorInfo, System.Guid guid = default(System.Guid), Priority priority = Priority.High)
        {
            ObjGetVCP objCapability = new ObjGetVCP();
            // Reads the code by its name "input select" rather than by number and passes the
            // caller's guid and priority through.
            objCapability = GetVCPCapability(monitorInfo, "input select", guid, 0, priority).Result;
            if (objCapability != null)
            {
                if (objCapability.result == true)
                {
                    _logs.DebugMsg("[DisplayManger]CurrentInput:" + objCapability.value.ToString());
                    // The raw VCP value is returned in its string form; a null or failed read
                    // gives an empty string instead.
                    return Task.FromResult(objCapability.value.ToString());
                }
            }
            return Task.FromResult("");
        }

        /// <summary>
        /// Legacy method. Only for two inputsources and ports setting.
        /// </summary>
        /// <param name="monitorInfo"></param>
        /// <param name="inputsource1"></param>
        /// <param name="upstream1"></param>
        /// <param name="inputsource2"></param>
        /// <param name="upstream2"></param>
        /// <returns></returns>
        public Task<bool> USBSwitch(MonitorInfo monitorInfo, string inputsource1, string upstream1, string inputsource2, string upstream2)
        {
            int valnum = 0;
            int option1 = -1;
            int option2 = -1;
            ObjGetVCP objCapability = new ObjGetVCP();
            // Unlike SetAllUSBUpstream, this does not consult CapabilityDic for E7 or EE; it needs
            // only a successful read and always counts slots from the left.
            objCapability = GetVCPCapability(monitorInfo, (byte)0xE7).Result;
            if (objCapability.result)
            {
                _getVCPCapabilities = GetVCPCapabilities(monitorInfo).Result;
                if (!string.IsNullOrEmpty(_getVCPCapabilities))
                {
                    JArray jsonArray_Upstream = (JArray)JObject.Parse(_getVCPCapabilities)["CapsDataMap"]["Input Select"];
                    // Records each input's position in Input Select. If an input appears more than
                    // once, the last position wins because later matches overwrite earlier ones.
                    foreach (var tmp in jsonArray_Upstream)
                    {
                        object objtmp = tmp;
                        if (objtmp.ToString() == inputsource1)
                        {
                            option1 = valnum;
                        }
                        if (objtmp.ToString() == inputsource2)
                        {
                            option2 = valnum;
                        }
                        valnum += 1;
                    }
                    // A position of -1 means "not found", so both inputs must be listed in Input
                    // Select for this method to switch them.
                    if ((option1 >= 0) && (option2 >= 0))
                    {
                        // Same 16-digit layout as SetAllUSBUpstream's EE branch, where slot n is
                        // characters 2n and 2n+1 from the left. The bit pairs come from
                        // USBUpstream, keyed by upstream1 and upstream2. If both inputs share a
                        // position, the second splice overwrites the first.
                        string tmpString = Convert.ToString((long)(uint)objCapability.value, 2).PadLeft(16, '0');
                        string strsetUpstream = tmpString.Substring(0, option1 * 2) + USBUpstream[upstream1] + tmpString.Substring((option1 + 1) * 2, tmpString.Length - ((option1 + 1) * 2));
                        strsetUpstream = strsetUpstream.Substring(0, option2 * 2) + USBUpstream[upstream2] + strsetUpstream.Substring((option2 + 1) * 2, strsetUpstream.Length - (((option2 + 1) * 2)));
                        UInt16 setUpstream = Convert.ToUInt16(strsetUpstream, 2);
                        // Returns the write result; a missing input or a failed read returns false
                        // without writing anything.
                        var isSuccess = SetVCPCapability(monitorInfo, (byte)0xE7, setUpstream).Result;
                        return Task.FromResult(isSuccess);
                    }
                }
            }
            return Task.FromResult(false);
        }

        public Task<bool> isScreenPartition(MonitorInfo monitorInfo, System.Guid guid = default(System.Guid), Priority priority = Priority.High)
        {
            ObjGetVCP objGetVCP = new ObjGetVCP();
            // Reads code 0xF2 and lets _displayVCPMethod.GetScreenPartition turn the raw uint into
            // the flag.
            objGetVCP = GetVCPCapability(monitorInfo, (byte)0xF2, guid, 0, priority).Result;
            if (objGetVCP != null)
            {
                if (objGetVCP.result == true)
                {
                    // The type check keeps the unboxing cast from running on a value of another
                    // type; such a value, like a failed read, yields false.
                    if (objGetVCP.value is UInt32)
                    {
                        uint u32ProVal = (uint)objGetVCP.value;
                        if (u32ProVal >= 0)
                        {
                            return Task.FromResult(_displayVCPMethod.GetScreenPartition(u32ProVal));
                        }
                    }
                    _logs.DebugMsg($"[isScreenPartition] objGetVCP.value type is not uint");
                }
            }
            return Task.FromResult(false);
        }

        public Task<bool> isHybridPBP(MonitorInfo monitorInfo, System.Guid guid = default(System.Guid), Priority priority = Priority.High)
        {
            ObjGetVCP objGetVCP = new ObjGetVCP();
            // Same pattern as isScreenPartition, but reads code 0xEF and decides the flag through
            // _displayVCPMethod.GetHybridPBP.
            objGetVCP = GetVCPCapability(monitorInfo, (byte)0xEF, guid, 0, priority).Result;
            if (objGetVCP != null)
            {
                if (objGetVCP.result == true)
                {
                    if (objGetVCP.value is UInt32)
                    {
                        uint u32ProVal = (uint)objGetVCP.value;
                        if (u32ProVal >= 0)
                        {
                            return Task.FromResult(_displayVCPMethod.GetHybridPBP(u32ProVal));
                        }
                    }
                    _logs.DebugMsg($"[isScreenPartition] objGetVCP.value type is not uint");
                }
            }
            return Task.FromResult(false);
        }

        /// <summary>
        /// Init ALS information of all monitors when load plugins
        /// </summary>
        private void InitializeAllALSInfo()
        {
            // The work runs in the background without being awaited, so AllALSConfig fills in
            // after this method returns. It holds _ALSVCPChangeLock throughout, so callers that
            // take the lock wait for it; others may see the list empty or partial until then.
            Task.Run(() =>
            {
                lock (_ALSVCPChangeLock)
                {
                    // The list is cleared before the monitors are enumerated, so a reader that
                    // does not take the lock briefly sees no configs.
                    AllALSConfig.Clear();
                    _logs.DebugMsg("[DisplayMangerPlugin] InitializeAllALSInfo() AllALSConfig Clear ... in");

                    // The monitor list is fetched while the lock is held, so the lock stays taken
                    // across the enumeration and every VCP read and write below.
                    List<MonitorInfo> Monitors = GetMonitors().Result;
                    try
                    {
                        for (int i = 0; i < Monitors.Count; i++)
                        {
                            MonitorInfo moInfo = Monitors[i];
                            ALSConfig tmpconfig = new ALSConfig();

                            GetALSupport(moInfo, ref tmpconfig);

                            // Monitors that report support get their full ALS values from
                            // GetALSAll. Here ParseMonitorInfo runs only for the others, whereas
                            // GetALSFeatureValue runs it for every new entry.
                            if (tmpconfig.result && tmpconfig.isSupportALS != 0)
                            {
                                this.GetALSAll(moInfo, ref tmpconfig);
                            }
                            else
                            {
                                // If the monitor does not support ALS settings read EDID Info for PowerLed Setting
                                ParseMonitorInfo(moInfo, ref tmpconfig);
                            }

                            // Each monitor adds exactly one entry, in enumeration order, into the
                            // list cleared above, so AllALSConfig[i] in the log below is the
                            // config just added.
                            AllALSConfig.Add(tmpconfig);
                            _logs.DebugMsg($"[DisplayMangerPlugin] InitializeAllALSInfo() {i.ToString()} : AllALSConfig {AllALSConfig[i].Edid.ModelName} HASH:{CommonFunctions.SensitiveDataStringHash(AllALSConfig[i].Edid.SerialNumber)} HASH:{CommonFunctions.SensitiveDataStringHash(AllALSConfig[i].Edid.ServiceTag)}");
                        }

                        if (AllALSConfig.Count > 0)
                        {
                            // The first config flagged isPrimaryMonitorSync is the source whose
                            // settings are pushed to every other monitor; later flagged configs
                            // are treated as non-primary.
                            ALSConfig temppmconfig = AllALSConfig.FirstOrDefault(config => config.isPrimaryMonitorSync == true);
                            if (temppmconfig != null)
                            {
                                // Computed once, before the loop, from the primary's AllValue by
                                // SetBitValue with bit 5 and 0; each other monitor receives this
                                // same value on code 0x66.
                                uint tempSyncVal = SetBitValue(temppmconfig.AllValue, 5, 0);
                                _logs.DebugMsg($"[DisplayMangerPlugin] InitializeAllALSInfo() Primary Monitor ModelName = {temppmconfig.Edid.ModelName}, SerialNumber = HASH:{CommonFunctions.SensitiveDataStringHash(temppmconfig.Edid.SerialNumber)}, ServiceTag = HASH:{CommonFunctions.SensitiveDataStringHash(temppmconfig.Edid.ServiceTag)}, AllValue = {temppmconfig.AllValue}");
                                for (int i = 0; i < AllALSConfig.Count; i++)
                                {
                                    // Monitors are told apart by MoInfo.Equals, which skips the
                                    // primary itself.
                                    if (!temppmconfig.MoInfo.Equals(AllALSConfig[i].MoInfo))
                                    {
                                        _logs.DebugMsg($"[DisplayMangerPlugin] InitializeAllALSInfo() Non Primary Monitor ModelName = {AllALSConfig[i].MoInfo.edid.ModelName}, SerialNumber = HASH:{CommonFunctions.SensitiveDataStringHash(AllALSConfig[i].MoInfo.edid.SerialNumber)}, ServiceTag = HASH:{CommonFunctions.SensitiveDataStringHash(AllALSConfig[i].MoInfo.edid.ServiceTag)}, AllValue = {AllALSConfig[i].AllValue} will change to {tempSyncVal.ToString()}");
                                        // A failed write is only logged. The loop moves on, and
                                        // the cached configs are not changed to match what was
                                        // written.
                                        if (SetVCPCapability(AllALSConfig[i].MoInfo, (byte)0x66, tempSyncVal).Result)
                                        {
                                            _logs.DebugMsg($"[DisplayMangerPlugin] InitializeAllALSInfo() SetVCPCapability 0x66 value {tempSyncVal.ToString()}, result = true ... ");
                                        }
                                        else
                                        {
                                            _logs.DebugMsg($"[DisplayMangerPlugin] InitializeAllALSInfo() SetVCPCapability 0x66 {tempSyncVal.ToString()}, result = false ... ");
                                        }
                                        _logs.DebugMsg($"[DisplayMangerPlugin] InitializeAllALSInfo() Sync ALS Data Finish ... ");

                                        // The primary's color preset is read again for each other
                                        // monitor and written to it under the same "colorpreset"
                                        // name; a failed read skips only this monitor's copy.
                                        ObjGetVCP objGetVCPAL = GetVCPCapability(temppmconfig.MoInfo, "colorpreset").Result;
                                        if (objGetVCPAL.result)
                                        {
                                            //ColorPreset
                                            if (SetVCPCapability(AllALSConfig[i].MoInfo, "colorpreset", objGetVCPAL.value.ToString()).Result)
                                            {
                                                _logs.DebugMsg($"[DisplayMangerPlugin] InitializeAllALSInfo() SetVCPCapability colorpreset = {objGetVCPAL.value.ToString()}, true  {AllALSConfig[i].MoInfo.modelName.ToString()} ... ");
                                            }
                                            else
                                            {
                                                _logs.DebugMsg($"[DisplayMangerPlugin] InitializeAllALSInfo() SetVCPCapability colorpreset = {objGetVCPAL.value.ToString()}, fail  {AllALSConfig[i].MoInfo.modelName.ToString()} ... ");
                                            }
                                        }
                                        else
                                        {
                                            _logs.DebugMsg($"[DisplayMangerPlugin] InitializeAllALSInfo() GetVCPCapability colorpreset = {objGetVCPAL.value?.ToString()}, fail  {AllALSConfig[i].MoInfo.modelName.ToString()} ... ");
                                        }
                                        _logs.DebugMsg($"[DisplayMangerPlugin] InitializeAllALSInfo() Sync colorpreset Data Finish ... ");
                                    }
                                }
                            }
                            else
                            {
                                // With no primary, the method returns early and skips the final
                                // count log; the configs already gathered stay in the list.
                                _logs.DebugMsg($"[DisplayMangerPlugin] InitializeAllALSInfo() Non Find Primary Monitor ... ");
                                return;
                            }
                        }
                        _logs.DebugMsg("[DisplayMangerPlugin] InitializeAllALSInfo ... Monitor.Count = " + Monitors.Count.ToString() + " || AllALSConfig.Count = " + AllALSConfig.Count.ToString());
                    }
                    catch (Exception e)
                    {
                        // An exception stops the loop. Entries added before it stay in
                        // AllALSConfig, and the lock is released as the lock block exits.
                        WriteLog("[DisplayMangerPlugin][InitializeAllALSInfo] Init ALSConfig got exception. " + e.Message, log_type.error);
                    }
                }
            });
        }

        public Task<ALSConfig> GetALSFeatureValue(MonitorInfo monitorInfos, ALSFeatureQueryType type, int value)
        {
            _logs.DebugMsg("[DisplayMangerPlugin] GetALSFeatureValue ... in");

            ALSConfig tmpconfig;

            // Multi-monitor sync state is always read fresh through GetALSMMS into a new config,
            // outside the lock and without reading or changing the cache.
            if (type == ALSFeatureQueryType.MultiMonitorSync)
            {
                ALSConfig mms_Config = new ALSConfig();
                GetALSMMS(monitorInfos, ref mms_Config);

                _logs.DebugMsg("[DisplayMangerPlugin] GetALSFeatureValue ... Else out ");
                return Task.FromResult(mms_Config);
            }
            else
            {
                lock (_ALSVCPChangeLock)
                {
                    // Configs are matched by EDID equality with the requested monitor.
                    tmpconfig = AllALSConfig.Find(x => x.Edid.Equals(monitorInfos.edid));
                    // On a miss the config is built on the spot, under the lock, and cached so the
                    // next request for this EDID is served from the list.
                    if (tmpconfig == null)
                    {
                        tmpconfig = new ALSConfig();

                        GetALSupport(monitorInfos, ref tmpconfig);

                        if (tmpconfig.result && tmpconfig.isSupportALS != 0)
                        {
                            this.GetALSAll(monitorInfos, ref tmpconfig);
                        }

                        // ParseMonitorInfo runs for every new entry here, after GetALSAll when the
                        // monitor supports ALS.
                        ParseMonitorInfo(monitorInfos, ref tmpconfig);

                        AllALSConfig.Add(tmpconfig);
                        _logs.DebugMsg("[DisplayMangerPlugin] GetALSFeatureValue ModelName = " + tmpconfig.ModelName + " , SerialNumber = HASH:" + CommonFunctions.SensitiveDataStringHash(tmpconfig.serialNumber));
                    }
                    _logs.DebugMsg("[DisplayMangerPlugin] GetALSFeatureValue ... out ");
                    return Task.FromResult(tmpconfig);
                }
            }
        }

        /// <summary>
        /// Applies one ALS change through the matching setter and then stores the config in
        /// AllALSConfig. Because param is passed by ref, whatever the setter leaves in it reaches
        /// both the caller and the cache.
        /// </summary>
        public Task<bool> SetALSFeatureValue(MonitorInfo monitorInfos, ref ALSConfig param, ALSFeatureQueryType type, string value)
        {
            _logs.DebugMsg("[DisplayMangerPlugin] SetALSFeatureValue ... in " + monitorInfos.edid.ModelName.ToString() + " || type = " + type.ToString());
            _logs.DebugMsg("[DisplayMangerPlugin] SetALSFeatureValue AllValue = " + param.AllValue.ToString() + ", value = " + value);
            _logs.DebugMsg("[DisplayMangerPlugin] SetALSFeatureValue AutoBrightness . = " + param.isAutoBrightness.ToString());
            _logs.DebugMsg("[DisplayMangerPlugin] SetALSFeatureValue AutoColorTemp .. = " + param.isAutoColorTemp.ToString());
            _logs.DebugMsg("[DisplayMangerPlugin] SetALSFeatureValue RangeLevel Value = " + param.AutoBrightnessRangeLevel.level_value.ToString());
            _logs.DebugMsg("[DisplayMangerPlugin] SetALSFeatureValue PrimaryMonitor . = " + param.isPrimaryMonitorSync.ToString());

            Trace.WriteLine("[DisplayMangerPlugin] SetALSFeatureValue ... in " + monitorInfos.edid.ModelName.ToString() + " || type = " + type.ToString());

            // Each query type maps to one setter. An unknown type returns false before the cache
            // is touched. The setters run outside _ALSVCPChangeLock.
            switch (type)
            {
                case ALSFeatureQueryType.MultiMonitorSync:
                    SetALSMMS(monitorInfos, ref param, value);
                    break;

                case ALSFeatureQueryType.PrimaryMonitorSync:
                    SetALSPrimaryMS(monitorInfos, ref param, value);
                    break;

                case ALSFeatureQueryType.AutoBrightnessColorTemp:
                    SetALSAutoColorTemp(monitorInfos, ref param, value);
                    break;

                case ALSFeatureQueryType.AutoBrightness:
                    SetALSAutoBrightness(monitorInfos, ref param, value);
                    break;

                case ALSFeatureQueryType.AutoBrightnessRangeLevel:
                    SetALSAutoBrightnessRangeLevel(monitorInfos, ref param, value);
                    break;

                case ALSFeatureQueryType.AdvancedSync:
                    SetALSAll(monitorInfos, ref param, value);
                    break;
                default:
                    return Task.FromResult(false);
            }

            // The cache update takes the lock so it cannot interleave with InitializeAllALSInfo or
            // the lookup in GetALSFeatureValue.
            lock (_ALSVCPChangeLock)
            {
                if (AllALSConfig != null)
                {
                    _logs.DebugMsg($"[DisplayMangerPlugin] SetALSFeatureValue AllALSConfig.Count = {AllALSConfig.Count.ToString()} || Into monitorInfos = {monitorInfos.edid.ModelName.ToString()} ,{monitorInfos.edid.SerialNumber.ToString()} ");
                    for (int i = 0; i < AllALSConfig.Count; i++)
                    {
                        _logs.DebugMsg($"[DisplayMangerPlugin] SetALSFeatureValue AllALSConfig.ModelName = " + AllALSConfig[i].Edid.ModelName.ToString() + " ||  AllALSConfig.SerialNumber = HASH:" + CommonFunctions.SensitiveDataStringHash(AllALSConfig[i].Edid.SerialNumber));
                    }
                }
                else
                {
                    _logs.DebugMsg("[DisplayMangerPlugin] SetALSFeatureValue AllALSConfig is null. New a empty object");
                    // A null list is replaced with an empty one so the lookup below can run; the
                    // config is then appended as new.
                    AllALSConfig = new List<ALSConfig>();
                }

                // Matched by EDID, as in GetALSFeatureValue. A match has its entry replaced by
                // param, and a miss appends param.
                int index = AllALSConfig.FindIndex(x => x.Edid.Equals(monitorInfos.edid));
                _logs.DebugMsg("[DisplayMangerPlugin] SetALSFeatureValue idx = " + index);

                if (index >= 0)
                {
                    _ = AllALSConfig[index];
                    AllALSConfig[index] = param;

                    // When more than one monitor is cached and GetBitValue reads bit 5 of the new
                    // AllValue as 1, every cached config is flagged: isBusy is true where
                    // isSupportALS equals 2 and false otherwise. No flags change when param was
                    // appended.
                    if (AllALSConfig.Count > 1)
                    {
                        if (GetBitValue(param.AllValue, 5) == 1)
                        {
                            for (int i = 0; i < AllALSConfig.Count; i++)
                            {
                                if (AllALSConfig[i].isSupportALS == 2)
                                {
                                    AllALSConfig[i].isBusy = true;
                                }
                                else
                                {
                                    AllALSConfig[i].isBusy = false;
                                }

                                _logs.DebugMsg("[DisplayMangerPlugin] SetALSFeatureValue ... " + AllALSConfig[i].Edid.ModelName.ToString() + " ... Busy ... ");
                            }
                        }
                    }
                }
                else
                {
                    AllALSConfig.Add(param);
                }
            }

            _logs.DebugMsg("[DisplayMangerPlugin] SetALSFeatureValue ... out ");
            // Returns param.result as the setter left it, not whether the cache changed.
            return Task.FromResult(param.result);
        }
    }
}
