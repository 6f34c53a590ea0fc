/*
 * Reads, caches and writes which upstream port (USB-B, USB-C, Thunderbolt and numbered variants)
 * each monitor input is tied to, using VCP codes 0xEE and 0xE7 and the "E7(...)" list in the
 * monitor's capability string. GetUSBUpstreamList builds the port names and their two-bit codes
 * into the shared USBUpstream dictionary and the data manager's port cache. GetUSBUpstream,
 * GetAllUSBUpstream and SetUSBUpstream then read 0xE7 as eight two-bit fields, one per entry of
 * the capabilities JSON "Input Select" array. Each of those three calls GetUSBUpstreamList first,
 * so the dictionary and cache are fresh before codes are matched to names. Every VCP and
 * capability call is blocked on with .Result, so all four methods finish synchronously and return
 * completed tasks.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Torritix.Client.Framework.Common;
using Torritix.Client.Framework.Common.Annotations;
using Torritix.Client.Framework.Interfaces;
using System;
using System.Linq;
using System.Diagnostics;
using System.Diagnostics.Tracing;
using VcpCore.Common;
using SOLTARIX.SA.Common;
using SOLTARIX.SA.Common.Method;
using Display = SOLTARIX.SA.Common.Display;
using VcpCore.Interfaces;
using Newtonsoft.Json.Linq;

namespace SOLTARIX.SA.Plugins.User.DisplayManager
{
    public partial class DisplayMangerPlugin : BaseAgentPlugin, IDisplayService
    {
        /// <summary>
        /// Keeps the caller's dictionary instance in inputSourcelist, so later changes the caller
        /// makes to it are seen through the field. It always reports true.
        /// </summary>
        public Task<bool> SetInputSourcelist(Dictionary<string, InputInfo> inputlist)
        {
            inputSourcelist = inputlist;
            return Task.FromResult(true);
        }

        /// <summary>
        /// Builds the list of upstream port names for a monitor and, as a side effect, rebuilds
        /// USBUpstream (name to two-bit code) and saves name/code pairs to the data manager's port
        /// cache. A non-empty cache wins outright. Otherwise the port names come from VCP 0xEE when
        /// the capability table has EE, and from the E7 token list alone when it does not.
        /// </summary>
        public Task<List<string>> GetUSBUpstreamList(MonitorInfo monitorInfo)
        {
            var USBTypeTransform = new InputTypeString();
            ObjGetVCP getUSB = new ObjGetVCP();
            // The field is replaced on every call, so a list returned by an earlier call is no
            // longer the one this method fills.
            usbUpstreamList = new List<string>();
            // Holds the fallback result: the cached names, or the names decoded from 0xEE. It is
            // used whenever the E7 matching below yields nothing or throws.
            List<string> returnusbUpstreamList = new List<string>();
            string USB_UplinkStr = string.Empty;
            Dictionary<string, string> USBUpstreamDict = new Dictionary<string, string>();
            // Collects the name/code pairs that are saved back to the cache. GetMonitorUSBList
            // overwrites it through its out parameter when a data manager exists.
            List<Display.USBPorts> USBPorts = new List<Display.USBPorts>();
            if (monitorInfo != null)
            {
                // A cache hit returns the stored names at once. In that case USBUpstream is not
                // rebuilt and the usbUpstreamList field is left as the empty list created above.
                if (_displayDataManger != null && _displayDataManger.GetMonitorUSBList(monitorInfo, out USBPorts) && USBPorts != null && USBPorts.Count > 0)
                {
                    foreach (var ports in USBPorts)
                    {
                        returnusbUpstreamList.Add(ports.USBName);
                    }
                    return Task.FromResult(returnusbUpstreamList);
                }
                if (!string.IsNullOrEmpty(monitorInfo.CapabilityString))
                {
                    string CapStr = monitorInfo.CapabilityString;
                    // Without an E7 entry nothing is decoded, and the method ends with an empty
                    // list.
                    if (monitorInfo.CapabilityDic.ContainsKey("E7"))
                    {
                        // With EE, names come from the 0xEE value and are filtered by the E7
                        // tokens. Without EE, names come only from USBUplink_E7, and their codes
                        // are fixed per name.
                        if (monitorInfo.CapabilityDic.ContainsKey("EE"))
                        {
                            // Only a successful read is decoded. If the read fails, the result
                            // stays empty apart from the fallback at the end.
                            getUSB = GetVCPCapability(monitorInfo, (byte)0xEE, new Guid(), 0, Priority.required, false).Result;
                            if (getUSB.result == true)
                            {
                                // The binary string is padded to 16 bits, so the first four-bit
                                // group holds bits 15-12. Example: 0x8421 gives
                                // "1000010000100001", which splits into "1000", "0100", "0010" and
                                // "0001".
                                string strUSBBits = Convert.ToString((long)(uint)getUSB.value, 2).PadLeft(16, '0');
                                // Padding makes the length at least 16, so this branch runs
                                // whenever the read succeeded.
                                if (strUSBBits.Length >= 4)
                                {
                                    USBUpstreamDict.Clear();
                                    // Steps through the bit string four characters at a time. A
                                    // 16-character string gives four groups at offsets 0, 4, 8 and
                                    // 12.
                                    for (int sub = 0; sub < strUSBBits.Length; sub += 4)
                                    {
                                        USB_UplinkStr = strUSBBits.Substring(sub, 4);
                                        _logs.DebugMsg("[DisplayMangerPlugin] subUSB:" + USB_UplinkStr);
                                        // Groups with no entry in USBUplink, such as an unused
                                        // slot, are skipped and get no code.
                                        if (USBUplink.TryGetValue(USB_UplinkStr, out string uplinktype))
                                        {
                                            _logs.DebugMsg("[DisplayMangerPlugin] outUSB:" + uplinktype);
                                            returnusbUpstreamList.Add(uplinktype);


                                            string upstreamCode = string.Empty;
                                            // The group's position, not its bits, picks the code.
                                            // Offset 0 (bits 15-12) gets "11", offset 4 gets "10",
                                            // offset 8 gets "01" and offset 12 gets "00". This
                                            // makes the code the binary of 3 minus the group
                                            // index.
                                            if (sub == 0)
                                            {
                                                upstreamCode = "11";
                                            }
                                            else if (sub == 4)
                                            {
                                                upstreamCode = "10";
                                            }
                                            else if (sub == 8)
                                            {
                                                upstreamCode = "01";
                                            }
                                            else if (sub == 12)
                                            {
                                                upstreamCode = "00";
                                            }
                                            // Add needs every decoded name to be distinct; a name
                                            // appearing in two groups throws ArgumentException.
                                            // That exception is outside the try below, so it
                                            // reaches the caller.
                                            USBUpstreamDict.Add(uplinktype, upstreamCode);
                                            Trace.WriteLine("USBUpstream : " + uplinktype + "," + upstreamCode);
                                        }
                                    }
                                    // SubInputType reshapes the returned names only.
                                    // USBUpstreamDict keeps the names as they came from USBUplink,
                                    // which is why the renaming loop below checks the reshaped
                                    // list.
                                    returnusbUpstreamList = USBTypeTransform.SubInputType(returnusbUpstreamList);
                                }

                                // USBUpstream is shared with GetUSBUpstream and SetUSBUpstream,
                                // which look names and codes up in it. It is cleared here so codes
                                // from another monitor do not linger.
                                USBUpstream.Clear();
                                string DictKey = string.Empty;
                                foreach (var upstream in USBUpstreamDict)
                                {
                                    DictKey = upstream.Key;
                                    // A numbered name that SubInputType removed from the returned
                                    // list is stored under its unnumbered form, so dictionary keys
                                    // match the names callers see. For example, "USB-B1" becomes
                                    // "USB-B" when the list no longer holds "USB-B1".
                                    if (upstream.Key == "USB-B1")
                                    {
                                        if (returnusbUpstreamList.Exists(x => x == "USB-B1" ) == false)
                                        {
                                            DictKey = "USB-B";
                                        }
                                    }
                                    else if (upstream.Key == "USB-C1")
                                    {
                                        if (returnusbUpstreamList.Exists(x => x == "USB-C1" ) == false)
                                        {
                                            DictKey = "USB-C";
                                        }
                                    }
                                    else if (upstream.Key == "Thunderbolt1")
                                    {
                                        if (returnusbUpstreamList.Exists(x => x == "Thunderbolt1" ) == false)
                                        {
                                            DictKey = "Thunderbolt";
                                        }
                                    }
                                    USBUpstream.Add(DictKey, upstream.Value);
                                    Trace.WriteLine("USBUpstream : " + DictKey + "," + upstream.Value);
                                }


                                try
                                {
                                    if (!string.IsNullOrEmpty(CapStr) && CapStr.Length > 10)
                                    {
                                        // Takes the text between the first "E7(" and the next ")"
                                        // and splits it on spaces. For example, "...E7(00 02)..."
                                        // yields the tokens "00" and "02".
                                        var USBSplit = CapStr.Split("E7(");
                                        if (USBSplit.Length > 1)
                                        {
                                            USBSplit = USBSplit[1].Split(")");
                                            if (USBSplit.Length > 0)
                                            {
                                                USBSplit = USBSplit[0].Split(" ");
                                                foreach ( string e7Str in USBSplit )
                                                {
                                                    // With an empty USBUpstream, no token can be
                                                    // matched, and the fallback list is used at the end.
                                                    if (USBUpstream.Count > 0)
                                                    {
                                                        string strUSB = null;
                                                        string strUpstreamValue = null;
                                                        // Each token is read as a two-bit code: "03" becomes
                                                        // "11", "02" becomes "10", "01" becomes "01" and
                                                        // "00" becomes "00". The first dictionary key
                                                        // holding that code is taken. Other tokens are
                                                        // ignored.
                                                        switch ( e7Str )
                                                        {
                                                            case "03":
                                                                strUSB = USBUpstream.FirstOrDefault(x => x.Value == "11").Key;
                                                                strUpstreamValue = "11";
                                                                break;
                                                            case "02":
                                                                strUSB = USBUpstream.FirstOrDefault(x => x.Value == "10").Key;
                                                                strUpstreamValue = "10";
                                                                break;
                                                            case "01":
                                                                strUSB = USBUpstream.FirstOrDefault(x => x.Value == "01").Key;
                                                                strUpstreamValue = "01";
                                                                break;
                                                            case "00":
                                                                strUSB = USBUpstream.FirstOrDefault(x => x.Value == "00").Key;
                                                                strUpstreamValue = "00";
                                                                break;
                                                            default:
                                                                break;
                                                        }

                                                        // Only tokens that match a decoded port are kept.
                                                        // The result follows the E7 token order, and a token
                                                        // listed twice adds its port twice.
                                                        if (!string.IsNullOrEmpty(strUSB))
                                                        {
                                                            usbUpstreamList.Add(strUSB);

                                                            Display.USBPorts usbPorts = new Display.USBPorts()
                                                            {
                                                                USBName = strUSB,
                                                                USBPort = strUpstreamValue
                                                            };
                                                            USBPorts.Add(usbPorts);
                                                        }
                                                    }
                                                }
                                                // Saves the matched pairs so that the next call, and
                                                // the Get/Set methods, find them in the cache.
                                                if (_displayDataManger != null)
                                                {
                                                    _displayDataManger.SetMonitorUSBList(monitorInfo, USBPorts);
                                                }
                                            }
                                        }
                                    }
                                }
                                catch (Exception ex)
                                {
                                    // Any parsing failure falls back to every name decoded from
                                    // 0xEE.
                                    WriteLog("[Error] Exception occurred: " + ex.Message, log_type.error);
                                    usbUpstreamList = returnusbUpstreamList;
                                }
                            }
                        }
                        else
                        {
                            try
                            {
                                if (CapStr != "" && CapStr.Length > 10)
                                {
                                    var USBSplit = CapStr.Split("E7(");

                                    // When the capability string has no "E7(", index 1 does not
                                    // exist. The exception goes to the catch below, and the method
                                    // returns the empty list.
                                    USBSplit = USBSplit[1].Split(")");
                                    USBSplit = USBSplit[0].Split(" ");
                                    if (USBSplit.Length > 0)
                                    {
                                        // USBUplink_E7 is keyed by the same two-bit codes as in
                                        // the EE branch. So "03" reads the entry for "11", and
                                        // "00" reads the entry for "00".
                                        for (int e7Index = 0; e7Index < USBSplit.Length; e7Index++)
                                        {
                                            if (USBSplit[e7Index].Equals("03"))
                                            {
                                                usbUpstreamList.Add(USBUplink_E7["11"]);
                                            }
                                            else if (USBSplit[e7Index].Equals("02"))
                                            {
                                                usbUpstreamList.Add(USBUplink_E7["10"]);
                                            }
                                            else if (USBSplit[e7Index].Equals("01"))
                                            {
                                                usbUpstreamList.Add(USBUplink_E7["01"]);
                                            }
                                            else if (USBSplit[e7Index].Equals("00"))
                                            {
                                                usbUpstreamList.Add(USBUplink_E7["00"]);
                                            }
                                        }
                                        // Names are reshaped by SubInputType before codes are
                                        // given. Both numbered and unnumbered forms are therefore
                                        // handled below.
                                        usbUpstreamList = USBTypeTransform.SubInputType(usbUpstreamList);

                                        USBUpstream.Clear();

                                        // Without EE, codes are fixed by name rather than taken
                                        // from the tokens: USB-B1/USB-B get "00", USB-B2 gets
                                        // "01", USB-C1/USB-C get "10" and USB-C2 gets "11". Other
                                        // names get no code and are not cached. Two names with the
                                        // same key make Add throw, which the catch turns into the
                                        // empty fallback.
                                        foreach (var usbType in usbUpstreamList)
                                        {
                                            if (usbType == "USB-B1" || usbType == "USB-B")
                                            {
                                                USBUpstream.Add(usbType, "00");
                                                Display.USBPorts usbPorts = new Display.USBPorts();
                                                usbPorts.USBName = usbType;
                                                usbPorts.USBPort = "00";
                                                USBPorts.Add(usbPorts);
                                            }
                                            else if (usbType == "USB-B2")
                                            {
                                                USBUpstream.Add(usbType, "01");
                                                Display.USBPorts usbPorts = new Display.USBPorts();
                                                usbPorts.USBName = usbType;
                                                usbPorts.USBPort = "01";
                                                USBPorts.Add(usbPorts);
                                            }
                                            else if (usbType == "USB-C1" || usbType == "USB-C")
                                            {
                                                USBUpstream.Add(usbType, "10");
                                                Display.USBPorts usbPorts = new Display.USBPorts();
                                                usbPorts.USBName = usbType;
                                                usbPorts.USBPort = "10";
                                                USBPorts.Add(usbPorts);
                                            }
                                            else if (usbType == "USB-C2")
                                            {
                                                USBUpstream.Add(usbType, "11");
                                                Display.USBPorts usbPorts = new Display.USBPorts();
                                                usbPorts.USBName = usbType;
                                                usbPorts.USBPort = "11";
                                                USBPorts.Add(usbPorts);
                                            }

                                        }
                                        if (_displayDataManger != null)
                                        {
                                            _displayDataManger.SetMonitorUSBList(monitorInfo, USBPorts);
                                        }
                                    }
                                }
                            }
                            catch
                            {
                                // Any failure here, including a missing "E7(", leaves only the
                                // fallback list, which is empty on this path.
                                usbUpstreamList = returnusbUpstreamList;
                            }
                        }
                    }
                    else
                    {
                        _logs.DebugMsg("[DisplayMangerPlugin][GetUSBUpstreamList] Not E7");
                    }
                }
                else
                {
                    _logs.DebugMsg("[DisplayMangerPlugin][GetUSBUpstreamList] CapabilityString is null or empty.");
                }
            }
            else
            {
                _logs.DebugMsg("[DisplayMangerPlugin][GetUSBUpstreamList] monitorInfo is null.");
            }
            // If E7 matching produced nothing, the cached or 0xEE-decoded names are returned
            // instead.
            if (usbUpstreamList == null || usbUpstreamList.Count == 0)
            {
                usbUpstreamList = returnusbUpstreamList;
            }
            // Returns the field instance itself, so callers that assign it back to usbUpstreamList
            // share the same list.
            return Task.FromResult(usbUpstreamList);
        }

        /// <summary>
        /// Finds the upstream port name assigned to one input. It first tries the per-input cache,
        /// then reads the input's two-bit field from VCP 0xE7 and maps that code to a name through
        /// the port cache or USBUpstream. It returns "" when no step succeeds. monitorInfo must be
        /// non-null past the cache check.
        /// </summary>
        public Task<string> GetUSBUpstream(MonitorInfo monitorInfo, string inputsource)
        {
            string cachedUpstream = string.Empty;
            if (_displayDataManger != null)
            {
                _displayDataManger.GetMonitorUSB(monitorInfo, inputsource, out cachedUpstream);
                if (!string.IsNullOrEmpty(cachedUpstream))
                {
                    return Task.FromResult(cachedUpstream);
                }
            }

            int input_num = 0;
            ObjGetVCP getUSB = new ObjGetVCP();
            Display.InputSource_USB InputSourceTOUSB = new Display.InputSource_USB();

            if (monitorInfo.CapabilityDic.ContainsKey("E7"))
            {
                // Refreshes USBUpstream and the port cache before matching codes. An empty list
                // stops the lookup.
                usbUpstreamList = GetUSBUpstreamList(monitorInfo).Result;
                if (usbUpstreamList != null && usbUpstreamList.Count > 0)
                {
                    getUSB = GetVCPCapability(monitorInfo, (byte)0xE7, new Guid(), 0, Priority.required, false).Result;
                    if (getUSB.result == true)
                    {
                        // Capabilities are fetched only while the field equals string.Empty. A
                        // non-empty result is kept for later calls and later monitors.
                        if (_getVCPCapabilities == string.Empty)
                        {
                            _getVCPCapabilities = GetVCPCapabilities(monitorInfo, Guid.Empty, Priority.required).Result;
                        }
                        if (!string.IsNullOrEmpty(_getVCPCapabilities))
                        {
                            var props2 = _getVCPCapabilities;
                            // Expects JSON with a "CapsDataMap" object holding an "Input Select"
                            // array of input names. Missing keys or other shapes make the casts or
                            // the enumeration throw.
                            var capJobject = (JObject)JObject.Parse(props2)["CapsDataMap"];
                            var inputobject = (JArray)capJobject["Input Select"];
                            // input_num becomes the input's position in "Input Select". An input
                            // that is not listed ends with input_num equal to the array length.
                            foreach (JToken temp2 in inputobject)
                            {
                                if (temp2.ToString() == inputsource)
                                {
                                    break;
                                }
                                input_num++;
                            }
                            string newstrUpstream = Convert.ToString((long)(uint)getUSB.value, 2).PadLeft(16, '0');
                            Trace.WriteLine(newstrUpstream);
                            _logs.DebugMsg("[DisplayMangerPlugin][GetUSBUpstream] newstrUpstream : " + newstrUpstream);
                            _logs.DebugMsg("[DisplayMangerPlugin][GetUSBUpstream] input_num : " + input_num.ToString());
                            // A value above 0xFFFF gives more than 16 binary digits and is not
                            // decoded.
                            if (newstrUpstream.Length == 16)
                            {
                                string subUpstream = string.Empty;
                                // With EE, input n reads characters 2n to 2n+1, counting from the
                                // high end. Without EE, it reads characters 14-2n to 15-2n,
                                // counting from the low end. For example, 0x0006 is
                                // "0000000000000110"; without EE, input 0 gets "10" and input 1
                                // gets "01". input_num must stay within 0 to 7, or Substring
                                // throws.
                                if (monitorInfo.CapabilityDic.ContainsKey("EE"))
                                {
                                    subUpstream = newstrUpstream.Substring(input_num * 2, 2);
                                }
                                else
                                {
                                    _logs.DebugMsg("[DisplayMangerPlugin][GetUSBUpstream] Not EE");
                                    subUpstream = newstrUpstream.Substring(14 - (input_num * 2), 2);
                                }

                                if (!string.IsNullOrEmpty(subUpstream))
                                {
                                    if (_displayDataManger != null)
                                    {
                                        List<Display.USBPorts> ports;
                                        // The first cached port whose code matches wins. The pair
                                        // is stored so the next call for this input returns from
                                        // the cache.
                                        _displayDataManger.GetMonitorUSBList(monitorInfo, out ports);
                                        if (ports != null && ports.Count != 0)
                                        {
                                            foreach (var p in ports)
                                            {
                                                if (subUpstream == p.USBPort)
                                                {
                                                    InputSourceTOUSB.inputSource = inputsource;
                                                    InputSourceTOUSB.USB = p.USBName;
                                                    _displayDataManger.SetMonitorUSB(monitorInfo, InputSourceTOUSB);
                                                    return Task.FromResult(p.USBName);
                                                }
                                            }
                                        }
                                        else
                                        {
                                            _logs.DebugMsg("[DisplayMangerPlugin][GetUSBUpstream] ports is null or Count = 0");
                                        }
                                    }
                                    // Used when there is no data manager or no cached port
                                    // matched. This path returns the first USBUpstream key with
                                    // the code and does not cache the pair.
                                    if (USBUpstream != null && USBUpstream.Count > 0)
                                    {
                                        var strUSB = USBUpstream.FirstOrDefault(x => x.Value == subUpstream).Key;
                                        if (!string.IsNullOrEmpty(strUSB))
                                        {
                                            _logs.DebugMsg("[DisplayMangerPlugin][GetUSBUpstream] strUSB : " + strUSB);
                                            return Task.FromResult(strUSB);
                                        }
                                        else
                                        {
                                            _logs.DebugMsg("[DisplayMangerPlugin][GetUSBUpstream] strUSB is null or is empty.");
                                        }
                                    }
                                    else
                                    {
                                        _logs.DebugMsg("[DisplayMangerPlugin][GetUSBUpstream] USBUpstream dictionary is null or count is 0.");
                                    }
                                }
                            }
                            else
                            {
                                _logs.DebugMsg("[DisplayMangerPlugin][GetUSBUpstream] newstrUpstream length is not 16");
                            }
                        }
                        else
                        {
                            _logs.DebugMsg("[DisplayMangerPlugin][GetUSBUpstream] _getVCPCapabilities is null or empty.");
                        }
                    }
                    else
                    {
                        _logs.DebugMsg("[DisplayMangerPlugin][GetUSBUpstream] GetVCPCapability 0xE7 fail.");
                    }
                }
                else
                {
                    _logs.DebugMsg("[DisplayMangerPlugin][GetUSBUpstream] usbUpstreamList is null or count = 0.");
                }
            }
            else
            {
                _logs.DebugMsg("[DisplayMangerPlugin][GetUSBUpstream] Not E7");
            }
            // An empty string means no port could be determined, whatever the cause. The debug
            // messages above record which step stopped.
            return Task.FromResult("");
        }

        
        /// <summary>
        /// Builds and saves the input-to-upstream mapping for every entry of "Input Select" in one
        /// 0xE7 read. It returns true when a cached mapping already exists or a new one is saved.
        /// It returns false when the monitor has no E7, any step fails, or there is no data
        /// manager.
        /// </summary>
        public Task<bool> GetAllUSBUpstream(MonitorInfo monitorInfo)
        {
            int input_num = 0;
            ObjGetVCP getUSB = new ObjGetVCP();
            List<Display.InputSource_USB> InputSource_USB = new List<Display.InputSource_USB>();

            if (monitorInfo.CapabilityDic.ContainsKey("E7"))
            {
                if (_displayDataManger != null)
                {
                    // Any non-empty cached mapping counts as complete. It is not checked against
                    // the current 0xE7 value.
                    _displayDataManger.GetMonitorUSB(monitorInfo, out InputSource_USB);
                    if (InputSource_USB != null && InputSource_USB.Count > 0)
                    {
                        return Task.FromResult(true);
                    }
                }
                // Refreshes USBUpstream and the port cache so the codes below can be matched to
                // names.
                usbUpstreamList = GetUSBUpstreamList(monitorInfo).Result;
                if (usbUpstreamList != null && usbUpstreamList.Count > 0)
                {
                    getUSB = GetVCPCapability(monitorInfo, (byte)0xE7, new Guid(), 0, Priority.required, false).Result;
                    if (getUSB.result == true)
                    {
                        if (_getVCPCapabilities == string.Empty)
                        {
                            _getVCPCapabilities = GetVCPCapabilities(monitorInfo, Guid.Empty, Priority.required).Result;
                        }
                        if (!string.IsNullOrEmpty(_getVCPCapabilities))
                        {
                            var props2 = _getVCPCapabilities;
                            var capJobject = (JObject)JObject.Parse(props2)["CapsDataMap"];
                            var inputobject = (JArray)capJobject["Input Select"];
                            string newstrUpstream = Convert.ToString((long)(uint)getUSB.value, 2).PadLeft(16, '0');
                            Trace.WriteLine(newstrUpstream);
                            _logs.DebugMsg("[DisplayMangerPlugin][GetUSBUpstream] newstrUpstream : " + newstrUpstream);
                            if (newstrUpstream.Length == 16)
                            {
                                string subUpstream = string.Empty;
                                // Each input takes the two-bit field at its position, using the
                                // same EE and non-EE offsets as GetUSBUpstream. The 16-bit value
                                // holds eight fields, so a ninth input makes Substring throw.
                                foreach (JToken temp2 in inputobject)
                                {
                                    if (monitorInfo.CapabilityDic.ContainsKey("EE"))
                                    {
                                        subUpstream = newstrUpstream.Substring(input_num * 2, 2); 
                                    }
                                    else
                                    {
                                        subUpstream = newstrUpstream.Substring(14 - (input_num * 2), 2);
                                    }
                                    Trace.WriteLine(subUpstream);
                                    if (!string.IsNullOrEmpty(subUpstream))
                                    {
                                        if (_displayDataManger != null)
                                        {
                                            List<Display.USBPorts> ports;
                                            _displayDataManger.GetMonitorUSBList(monitorInfo, out ports);
                                            if (ports != null && ports.Count != 0)
                                            {
                                                foreach (var p in ports)
                                                {
                                                    // The first cached port with a matching code gives
                                                    // the name. Inputs whose code matches no port are
                                                    // left out of the list.
                                                    if (subUpstream == p.USBPort)
                                                    {
                                                        Display.InputSource_USB inputSource_USB = new Display.InputSource_USB();
                                                        inputSource_USB.inputSource = temp2.ToString();
                                                        Trace.WriteLine(inputSource_USB.inputSource);
                                                        inputSource_USB.USB = p.USBName;
                                                        Trace.WriteLine(inputSource_USB.USB);
                                                        InputSource_USB.Add(inputSource_USB);
                                                        break;
                                                    }
                                                }
                                            }
                                            else
                                            {
                                                _logs.DebugMsg("[DisplayMangerPlugin][GetUSBUpstream] ports is null or Count = 0");
                                            }
                                        }
                                    }

                                    // The index advances for every input, matched or not, so each
                                    // input keeps its own field position.
                                    input_num++;
                                }
                                // True comes back only after the list is saved. With no data
                                // manager the work is discarded, and the method returns false.
                                if (_displayDataManger != null)
                                {
                                    _displayDataManger.SetMonitorUSB(monitorInfo, InputSource_USB);
                                    return Task.FromResult(true);
                                }
                                
                            }
                            else
                            {
                                _logs.DebugMsg("[DisplayMangerPlugin][GetUSBUpstream] newstrUpstream length is not 16");
                            }
                        }
                        else
                        {
                            _logs.DebugMsg("[DisplayMangerPlugin][GetUSBUpstream] _getVCPCapabilities is null or empty.");
                        }
                    }
                    else
                    {
                        _logs.DebugMsg("[DisplayMangerPlugin][GetUSBUpstream] GetVCPCapability 0xE7 fail.");
                    }
                }
                else
                {
                    _logs.DebugMsg("[DisplayMangerPlugin][GetUSBUpstream] usbUpstreamList is null or count = 0.");
                }
            }

            return Task.FromResult(false);
        }

        /// <summary>
        /// Sets the upstream port for one input by rewriting its two-bit field in VCP 0xE7 and
        /// writing the value back, leaving the other inputs' fields as read. It returns the write
        /// result from the cached-port path, true from a successful fallback write, and false
        /// otherwise.
        /// </summary>
        public Task<bool> SetUSBUpstream(MonitorInfo monitorInfo, string inputsource, string upstream)
        {
            int input_num = 0;
            ObjGetVCP getUSB = new ObjGetVCP();
            Display.InputSource_USB InputSourceTOUSB = new Display.InputSource_USB();

            if (monitorInfo.CapabilityDic.ContainsKey("E7"))
			{
				// Reads the current value first, so the fields of all other inputs are written
				// back unchanged.
				getUSB = GetVCPCapability(monitorInfo, (byte)0xE7, new Guid(), 0, Priority.required, false).Result;
				if (getUSB.result == true)
				{
					if (_getVCPCapabilities == string.Empty)
					{
						_getVCPCapabilities = GetVCPCapabilities(monitorInfo, Guid.Empty, Priority.required).Result;
					}
					if (!string.IsNullOrEmpty(_getVCPCapabilities))
					{
						// Rebuilds USBUpstream and the port cache so upstream can be looked up by
						// name below.
						usbUpstreamList = GetUSBUpstreamList(monitorInfo).Result;
						var props2 = _getVCPCapabilities;
						var capJobject = (JObject)JObject.Parse(props2)["CapsDataMap"];
						var inputobject = (JArray)capJobject["Input Select"];
						foreach (JToken temp2 in inputobject)
						{
							if (temp2.ToString() == inputsource)
							{
								break;
							}
							input_num++;
						}
						// An input not listed in "Input Select" ends at the list length and is
						// not written; false is returned for it.
						if (input_num < inputobject.Count)
						{
							// As in the readers, the string is at least 16 characters.
							// Convert.ToUInt16 below throws if it is longer.
							string strUpstream = Convert.ToString((long)(uint)getUSB.value, 2).PadLeft(16, '0');
							string strsetUpstream = string.Empty;
							if (_displayDataManger != null)
                            {
								List<Display.USBPorts> USBPorts;
								_displayDataManger.GetMonitorUSBList(monitorInfo, out USBPorts);
								if (USBPorts != null && USBPorts.Count != 0)
								{
									// upstream must be a cached port name. FindIndex returns -1
									// otherwise, and USBPorts[index] then throws
									// ArgumentOutOfRangeException.
									int index = USBPorts.FindIndex(x => x.USBName == upstream);
									if ( monitorInfo.CapabilityDic.ContainsKey("EE") )
                                    {
										_logs.DebugMsg("[DisplayMangerPlugin][SetUSBUpstream] 0xEE.");
										// Splices the new code into characters 2n to 2n+1. For
										// example, with input_num 1, the first two characters are
										// kept, the port code replaces characters 2-3, and
										// characters 4-15 are kept. input_num must be 0 to 7 for
										// the substring lengths to stay valid.
										strsetUpstream = strUpstream.Substring(0, input_num * 2) + USBPorts[index].USBPort + strUpstream.Substring((input_num + 1) * 2, strUpstream.Length - (input_num + 1) * 2);
									}
									else
									{
										Trace.WriteLine("input_num:" + input_num.ToString());
										// Splices from the low end. With "0000000000000110",
										// input_num 1 and code "11", characters 0-11 are kept,
										// "11" replaces characters 12-13, and "10" is kept, giving
										// "0000000000001110", which is 14.
										strsetUpstream = strUpstream.Substring(0, strUpstream.Length - (input_num + 1) * 2) + USBPorts[index].USBPort + strUpstream.Substring((strUpstream.Length - (input_num * 2)));
									}
									if (!string.IsNullOrEmpty(strsetUpstream))
									{
										// Parses the 16-character binary string back into the
										// 16-bit value for the VCP write.
										var strsetUp = Convert.ToUInt16(strsetUpstream, 2);
										Trace.WriteLine("strsetUpstream:" + strsetUp.ToString());
										// On success the per-input cache is updated, so
										// GetUSBUpstream returns the new port without reading
										// 0xE7. Either way the result is returned here, and the
										// fallback path is not tried.
										bool _bool = SetVCPCapability(monitorInfo, (byte)0xE7, strsetUp, new Guid(), Priority.required).Result;
										if (_bool)
										{
											InputSourceTOUSB.inputSource = inputsource;
											InputSourceTOUSB.USB = upstream;
											_displayDataManger.SetMonitorUSB(monitorInfo, InputSourceTOUSB);
                                        }
										return Task.FromResult(_bool);
									}
								}
                                else
                                {
									_logs.DebugMsg("[DisplayMangerPlugin][SetUSBUpstream] uSBPorts is null or Count = 0");
                                }
                            }
							// Used when there is no data manager or no cached ports. The code
							// comes from USBUpstream, and the cache is not updated.
							if (USBUpstream != null && USBUpstream.Count > 0)
							{
								// The indexer throws KeyNotFoundException when upstream is not a
								// key of USBUpstream, so the name must be in the form the
								// dictionary stores, e.g. "USB-B" rather than "USB-B1" after
								// renaming.
								_logs.DebugMsg("[DisplayMangerPlugin][SetUSBUpstream] USBUpstream is " + USBUpstream[upstream].ToString());
								if (monitorInfo.CapabilityDic.ContainsKey("EE"))
								{
									_logs.DebugMsg("[DisplayMangerPlugin][SetUSBUpstream] 0xEE.");
									strsetUpstream = strUpstream.Substring(0, input_num * 2) + USBUpstream[upstream] + strUpstream.Substring((input_num + 1) * 2, strUpstream.Length - (input_num + 1) * 2);
								}
								else
								{
									Trace.WriteLine("input_num:" + input_num.ToString());
									strsetUpstream = strUpstream.Substring(0, strUpstream.Length - (input_num + 1) * 2) + USBUpstream[upstream] + strUpstream.Substring((strUpstream.Length - (input_num * 2)));
								}
								if (!string.IsNullOrEmpty(strsetUpstream))
								{
									var strsetUp = Convert.ToUInt16(strsetUpstream, 2);
									Trace.WriteLine("strsetUpstream:" + strsetUp.ToString());
									// A failed write here falls through to false.
									if (SetVCPCapability(monitorInfo, (byte)0xE7, strsetUp, new Guid(), Priority.required).Result)
									{
										return Task.FromResult(true);
									}
								}
							}
							else
							{
								_logs.DebugMsg("[DisplayMangerPlugin][GetUSBUpstream] USBUpstream dictionary is null or count is 0.");
							}
						}
					}
				}
			}

			// Reached when the monitor has no E7 entry, the 0xE7 read fails, no capabilities are
			// available, the input is unknown, or a fallback write fails.
			return Task.FromResult(false);
        }
    }
}
