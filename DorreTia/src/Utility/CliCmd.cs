/*
 * Holds one command-line request: its name, positional parameters, monitor target, order number
 * and creation ticks. The three IsCmdExecute methods classify the command by checking its name
 * against the CliConfig lists. The console-output helpers rebuild a text line from the target
 * fields, the name and the parameters. GetMonitorInfosFitPreindexAndServicetag turns the target
 * into concrete MonitorInfo entries. The telemetry name conversions work on a copy made through
 * Replace, so the source command keeps its name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DorreTia.Monitor;
using Newtonsoft.Json;

namespace DorreTia.Utility
{
    /// <summary>
    /// A command-line command aimed at a monitor by index, by service tag, or by model name plus
    /// service tag, with an order number and a creation time.
    /// </summary>
    public class CliCmd
    {
        public const string NETWORK_KVM = "NetworkKVM";
        public const string NETWORK_KVM_AUTO_CONNECT = "NetworkKVMAutoConnect";
        public const string NETWORK_KVM_CONTENT_TRANSFER = "NetworkKVMContentTransfer";
        public const string NETWORK_KVM_INCOMING_PORT = "NetworkKVMIncomingPort";
        public const string NETWORK_KVM_OUTGOING_PORT = "NetworkKVMOutgoingPort";
        public const string NETWORK_KVM_CONTENT_TRANSFER_PORT = "NetworkKVMContentTransferPort";

        /// <summary>
        /// n-th monitor index
        /// </summary>
        public int PreIndex { get; set; } = int.MinValue;

        /// <summary>
        /// Both default to empty. A non-empty ServiceTag switches monitor selection from PreIndex
        /// to tag matching, and the "_" joiner appears in console output only when both are set.
        /// </summary>
        public string ModelName { get; set; } = string.Empty;
        public string ServiceTag { get; set; } = string.Empty;

        public string Cmd { get; set; } = string.Empty;
        /// <summary>
        /// Parameters are positional. GetNthParam and GetConsoleOutputParams both tolerate a null
        /// list, returning "" in that case.
        /// </summary>
        public List<string> Params { get; set; } = new List<string>();

        /// <summary>
        /// Unsigned, so Replace's "&lt;= 0" test is really a test for exactly 0.
        /// </summary>
        public uint OrderNumber { get; set; } = 0;

        public long Ticks { get; set; } = 0;

        /// <summary>
        /// Newtonsoft skips this property both when writing and when reading JSON, so a command
        /// read back from JSON has an empty LogPath until it is set.
        /// </summary>
        [JsonIgnore]
        public string LogPath { get; set; } = string.Empty;

        public CliCmd()
        {
            // Local-time ticks from the moment of creation. Replace overwrites them with the
            // source command's value.
            Ticks = DateTime.Now.Ticks;
        }

        public bool IsCmdExecuteWithAdministratorPrivilege()
        {
            bool bval = false;
            // True as soon as Cmd matches any entry of the list. An empty list gives false.
            if (CliConfig.CMDS_EXECUTE_WITH_ADMINISTRATOR_PRIVILEGE.Any(s => Cmd.IsEquals(s)))
            {
                bval = true;
            }
            return bval;
        }

        public bool IsCmdExecuteForAllUser()
        {
            bool bval = false;
            if (CliConfig.CMDS_EXECUTE_FOR_ALL_USER.Any(s => Cmd.IsEquals(s)))
            {
                bval = true;
            }
            return bval;
        }

        public bool IsCmdExecuteImmediately()
        {
            bool bval = false;
            if (CliConfig.CMDS_EXECUTE_IMMEDIATELY.Any(s => Cmd.IsEquals(s)))
            {
                bval = true;
            }
            return bval;
        }

        public bool IsCmdEquals(string s)
        {
            bool bval = false;
            try
            {
                // Any exception thrown while comparing is swallowed, and the result stays false.
                bval = Cmd.IsEquals(s);
            }
            catch
            {
            }
            return bval;
        }

        /// <summary>
        /// The parameter shadows the property, which is why the property is written as
        /// this.OrderNumber. Example: this.OrderNumber 4 with argument 0 stores 5, while argument 9
        /// stores 9.
        /// </summary>
        public void Replace(CliCmd cmd, uint OrderNumber)
        {
            // An OrderNumber of 0 means this object's own counter is incremented and used instead.
            if (OrderNumber <= 0)
                OrderNumber = ++this.OrderNumber;
            this.OrderNumber = OrderNumber;
            this.Cmd = cmd.Cmd;
            // The Params list is shared with the source command, not copied, so later edits affect
            // both.
            this.Params = cmd.Params;
            this.PreIndex = cmd.PreIndex;
            this.ModelName = cmd.ModelName;
            this.ServiceTag = cmd.ServiceTag;
            this.Ticks = cmd.Ticks;
            this.LogPath = cmd.LogPath;
        }

        public string GetNthParam(int n)
        {
            string s = "";
            // Indexes past the end give "". n must not be negative, because only the upper bound
            // is checked.
            if (this.Params != null && n < this.Params.Count)
            {
                s = this.Params[n];
            }
            return s;
        }

        public string GetConsoleOutputComposeAll()
        {
            string preindex = GetConsoleOutputPreIndex();
            string mmName = GetConsoleOutputModelNameAndServiceTag();
            string p = GetConsoleOutputParams();
            // Format: "index:model_tag:cmd params". Empty parts drop their separator, e.g.
            // PreIndex 2, no tag and params ["50"] give "2:Cmd 50".
            return preindex + (string.IsNullOrEmpty(preindex) ? "" : ":") + mmName + (string.IsNullOrEmpty(mmName) ? "" : ":") + this.Cmd + (string.IsNullOrEmpty(p) ? "" : " ") + p;
        }

        /// <summary>
        /// Same layout as GetConsoleOutputComposeAll but without the parameter text. Example:
        /// ModelName "M", ServiceTag "T", PreIndex unset and Cmd "X" give "M_T:X".
        /// </summary>
        public string GetConsoleOutputComposeAllWithoutParams()
        {
            string preindex = GetConsoleOutputPreIndex();
            string mmName = GetConsoleOutputModelNameAndServiceTag();
            return preindex + (string.IsNullOrEmpty(preindex) ? "" : ":") + mmName + (string.IsNullOrEmpty(mmName) ? "" : ":") + this.Cmd;
        }

        private string GetConsoleOutputPreIndex()
        {
            string pre = "";
            // int.MinValue marks an unset index. Any other value, including 0 or a negative
            // number, is printed as it is.
            if (this.PreIndex != int.MinValue)
            {
                pre = this.PreIndex.ToString();
            }
            return pre;
        }

        private string GetConsoleOutputModelNameAndServiceTag()
        {
            // When only one of the two is set, that one appears alone with no "_". When neither is
            // set, the result is "".
            string _ = (string.IsNullOrEmpty(this.ModelName) || string.IsNullOrEmpty(this.ServiceTag)) ? "" : "_";
            string mmName = this.ModelName + _ + this.ServiceTag;
            return mmName;
        }

        private string GetConsoleOutputParams()
        {
            string p = "";
            if (this.Params != null)
            {
                p = string.Join(" ", this.Params);
            }
            return p;
        }

        public bool IsPreindexLegal(MonitorInfo[] infos)
        {
            if (this.PreIndex == int.MinValue)
                return true;
            // Commands in the immediate list skip the range check entirely, so any PreIndex is
            // accepted for them.
            if (IsCmdExecuteImmediately())
                return true;
            if (infos == null)
                return false;
            // 0 and infos.Length both pass. 0 selects the current monitor, and n selects
            // infos[n-1].
            if (this.PreIndex < 0 || this.PreIndex > infos.Length)
                return false;
            return true;
        }

        public List<MonitorInfo> GetMonitorInfosFitPreindexAndServicetag(MonitorInfo[] infos, bool bAllConnectedMonitorsIfNotSpecifiyMonitorID = false)
        {
            List<MonitorInfo> infosFit = new List<MonitorInfo>();
            if (infos == null || infos.Length == 0)
            {
                return infosFit;
            }
            // A service tag takes precedence over PreIndex. Every monitor whose tag matches is
            // returned.
            if (!string.IsNullOrEmpty(this.ServiceTag))
            {
                foreach (MonitorInfo info in infos)
                {
                    // This branch and the next both end in continue, so each monitor is added at
                    // most once. Because the next test accepts a tag match on its own, a ModelName
                    // that differs does not exclude a monitor.
                    if (!string.IsNullOrEmpty(this.ModelName) && !string.IsNullOrEmpty(this.ServiceTag)
                        && info.name.IsEquals(this.ModelName) && info.ServiceTag.IsEquals(this.ServiceTag))
                    {
                        infosFit.Add(info);
                        continue;
                    }

                    if (info.ServiceTag.IsEquals(this.ServiceTag))
                    {
                        infosFit.Add(info);
                        continue;
                    }
                }
            }
            else
            {
                // 0, negatives and the unset int.MinValue all mean no monitor was given.
                if (this.PreIndex <= 0)
                {
                    if (bAllConnectedMonitorsIfNotSpecifiyMonitorID)
                    {
                        infosFit.AddRange(infos);
                    }
                    else
                    {
                        // Takes the controller's current monitor, not an entry from infos, so the
                        // result may hold an object that is not in the array passed in.
                        infosFit.Add(ClassMonitorControllerBase.GetInstance().GetCurrMonitorInfo());
                    }
                }
                else if (this.PreIndex <= infos.Length)
                {
                    infosFit.Add(infos[this.PreIndex - 1]);
                }
            }
            return infosFit;
        }

        /// <summary>
        /// The copy gets "Telemetry" renamed by its first parameter: On/Off gives TelemetryOnOff
        /// and Enable/Disable gives TelemetryEnableDisable. Other values leave the name unchanged.
        /// </summary>
        public void ConvertNormalCmdName2AnotherName(out CliCmd cmd)
        {
            cmd = new CliCmd();
            // The copy is a fresh command whose OrderNumber starts at 0. If this.OrderNumber is
            // also 0, Replace raises the copy's counter to 1, so the copy gets 1 instead of 0.
            cmd.Replace(this, this.OrderNumber);
            {
                if (cmd.Cmd.IsEquals("Telemetry"))
                {
                    var enableOnOff = cmd?.GetNthParam(0);
                    if (!string.IsNullOrEmpty(enableOnOff))
                    {
                        // Example: Cmd "Telemetry" with first parameter "Off" becomes
                        // "TelemetryOnOff". With no parameters the name stays "Telemetry".
                        if(enableOnOff.IsEquals("On") || enableOnOff.IsEquals("Off")) { 
                            cmd.Cmd += "OnOff";
                        }
                        else if(enableOnOff.IsEquals("Enable") || enableOnOff.IsEquals("Disable")) { 
                            cmd.Cmd += "EnableDisable";
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The inverse of ConvertNormalCmdName2AnotherName. It always returns true.
        /// </summary>
        public bool RevertAnotherCmdName2NormalName(out CliCmd cmd)
        {
            cmd = new CliCmd();
            cmd.Replace(this, this.OrderNumber);
            {
                if (cmd.Cmd.IsEquals("TelemetryOnOff"))
                {
                    // Strips the suffix added by the conversion, so "TelemetryOnOff" goes back to
                    // "Telemetry". Parameters are untouched, so the original value is still
                    // present.
                    cmd.Cmd = cmd.Cmd.Replace("OnOff", "");
                }
                else if (cmd.Cmd.IsEquals("TelemetryEnableDisable"))
                {
                    cmd.Cmd = cmd.Cmd.Replace("EnableDisable", "");
                }
            }
            return true;
        }
    }
}
