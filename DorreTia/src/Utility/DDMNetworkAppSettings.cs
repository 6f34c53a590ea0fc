/*
 * Keeps the app's network KVM settings in one static instance that is loaded on first use and
 * saved as encrypted JSON in a file under the program data root. The settings cover the incoming,
 * outgoing and content transfer ports, the on/off and feature switches, auto-connect, content
 * transfer mode and an authentication key expiry. Each static getter and setter method takes Lock
 * and calls restoreDDMNetworkAppSettings to load or create the cached instance before it reads or
 * changes the instance's public string fields. Setters that change a value write the whole
 * instance back through storeDDMNetworkAppSettings and EncryptStoreUserSettings. The string
 * getters fall back to entries in ddmsystem.ini when the cached field is blank. ProcessCLICmds
 * maps command-line commands onto these setters, checks port numbers and keeps the three ports
 * apart, treating an unset port as its default: 5567 incoming, 5566 outgoing or 5568 content
 * transfer.
 */
using System;
using System.Linq;
using System.Text;
using System.IO;
using Newtonsoft.Json;
using System.Threading;
using System.Globalization;
using DorreTia;

namespace DorreTia.Utility
{
    public class DDMNetworkAppSettings
    {
        /// <summary>
        /// Serialized under the JSON key "Version:", colon included. A fresh default instance
        /// carries 1.0.
        /// </summary>
        [JsonProperty("Version:")]
        public double Version
        {
            get;
            set;
        }

        /// <summary>
        /// Result codes of ProcessCLICmds, where negative values mark failures. The lower-case and
        /// alternative members are aliases with the value of the member they name, so Conflict and
        /// PortConflict compare equal, as do NoPermission and UnAdminPrivilege.
        /// </summary>
        public enum ProcessCLIResult
        {
            None = 0,
            Success = 1,
            Failed = -1,
            PortConflict = -2,
            UnAdminPrivilege = -3
            ,
            // The UI's (071) names; a second instance exits with these codes.
            none = None, DoNothing = None, success = Success, failure = Failed, conflictSwitch = PortConflict,
            Conflict = PortConflict, administrator = UnAdminPrivilege, NoPermission = UnAdminPrivilege,
            /// <summary>
            /// These three have values of their own. ProcessCLICmds never yields them; it only
            /// produces None, Success, Failed or PortConflict.
            /// </summary>
            unknown = -4,
            Redundant = -5,
            TooManyDdmRunning = -6,
        }

        /// <summary>
        /// Runs one network KVM CLI command and returns true only when the command was accepted.
        /// detailedResult starts as None and is set to Success, Failed or PortConflict. UnAdminPrivilege is
        /// never set here. outputString is left unchanged when a required parameter is blank, and
        /// also when an outgoing-port or content-transfer-port command hits the restore-failed or
        /// null-parameter branch.
        /// </summary>
        public static bool ProcessCLICmds(CliCmd cmd,  ref string outputString, out ProcessCLIResult detailedResult)
        {
            // None stays the result for unknown commands and for every branch that only logs. A
            // false return with None therefore means the command was rejected before any setter
            // ran.
            detailedResult = ProcessCLIResult.None;
            bool proceeded = false;

            Logger.LogLine(LogLevel.Debug, "[DDMNetworkAppSettings] +ProcessCLICmds");

            // command is /networkkvm off or /networkkvm on
            if (cmd.Cmd.IsEquals(CliCmd.NETWORK_KVM))
            {
                // GetNthParam(0) is the first argument after the command. The Equals checks below
                // are ordinal and case-sensitive, so "Off" or "ON" falls into the invalid branch.
                string param = cmd?.GetNthParam(0);
                if (param != null && !string.IsNullOrWhiteSpace(param))
                {
                    if (param.Equals("off"))
                    {
                        // on and off go to the default-on setting. enable and disable below go to
                        // setNetworkKVMFeature, which stores into _NetworkKVM, the field the
                        // NetworkKVM getter returns.
                        setNetworkKVMDefaultOn(param);

                        // Success is reported whatever the setter returns. The feature setters
                        // return false when the value is already stored, so repeating the current
                        // setting still prints OK.
                        outputString = $"{ cmd.Cmd}: OK";
                        proceeded = true;
                        detailedResult = ProcessCLIResult.Success;
                    }
                    else if (param.Equals("on"))
                    {
                        setNetworkKVMDefaultOn(param);

                        outputString = $"{ cmd.Cmd}: OK";
                        proceeded = true;
                        detailedResult = ProcessCLIResult.Success;
                    }
                    else if (param.Equals("enable"))
                    {
                        setNetworkKVMFeature(param);

                        outputString = $"{ cmd.Cmd}: OK";
                        proceeded = true;
                        detailedResult = ProcessCLIResult.Success;
                    }
                    else if (param.Equals("disable"))
                    {
                        setNetworkKVMFeature(param);

                        outputString = $"{ cmd.Cmd}: OK";
                        proceeded = true;
                        detailedResult = ProcessCLIResult.Success;
                    }
                    else
                    {
                        // Any other word is rejected without touching stored settings.
                        // outputString carries the reason back to the caller, and proceeded stays
                        // false.
                        Logger.LogLine(LogLevel.Official, "Network KVM CLI command " + "NetworkKVM" + " " + param + " : invalid.");
                        outputString = "Network KVM CLI command " + "NetworkKVM" + " " + param + " : invalid.";
                    }
                }
                else
                {
                    // A missing or blank argument only logs, so outputString keeps whatever text
                    // the caller passed in.
                    Logger.LogLine(LogLevel.Official, "Network KVM CLI command " + "NetworkKVM" + " " + " param invalid.");
                }
            }
            // command is /networkkvmautoconnect off or /networkkvmautoconnect on
            else if (cmd.Cmd.IsEquals(CliCmd.NETWORK_KVM_AUTO_CONNECT))
            {
                string param = cmd?.GetNthParam(0);
                if (param != null && !string.IsNullOrWhiteSpace(param))
                {
                    // Exactly three words are accepted: disabled, on and off. They are stored
                    // verbatim, read back by AppAutoConnect, and the setter's result is not looked
                    // at.
                    if (param.Equals("disabled") || param.Equals("on") || param.Equals("off"))
                    {
                        setNetworkKVMAutoConnect(param);

                        outputString = $"{ cmd.Cmd}: OK";
                        proceeded = true;
                        detailedResult = ProcessCLIResult.Success;
                    }
                    else
                    {
                        Logger.LogLine(LogLevel.Official, "Network KVM CLI command " + "/NetworkKVMAutoConnect" + " " + param + " : invalid.");
                        outputString = "Network KVM CLI command " + "/NetworkKVMAutoConnect" + " " + param + " : invalid.";
                    }
                }
                else
                {
                    Logger.LogLine(LogLevel.Official, "Network KVM CLI command " + "NetworkKVMAutoConnect" + " : param invalid.");
                }
            }
            // command is /networkkvmcontenttransfer off or /networkkvmcontenttransfer on
            else if (cmd.Cmd.IsEquals(CliCmd.NETWORK_KVM_CONTENT_TRANSFER))
            {
                string param = cmd?.GetNthParam(0);
                if (param != null && !string.IsNullOrWhiteSpace(param))
                {
                    if (param.Equals("disabled") || param.Equals("on") || param.Equals("off"))
                    {
                        // Accepts the same three words as auto-connect. They are stored into
                        // _NetworkKVMContentTransfer and read back through AppContentTransfer.
                        setNetworkKVMContentTransfer(param);

                        outputString = $"{ cmd.Cmd}: OK";
                        proceeded = true;
                        detailedResult = ProcessCLIResult.Success;
                    }
                    else
                    {
                        Logger.LogLine(LogLevel.Official, "Network KVM CLI command " + "/NetworkKVMContentTransfer" + " " + param + " : invalid.");
                        outputString = "Network KVM CLI command " + "/NetworkKVMContentTransfer" + " " + param + " : invalid.";
                    }
                }
                else
                {
                    Logger.LogLine(LogLevel.Official, "Network KVM CLI command " + "/NetworkKVMContentTransfer" + " param invalid.");
                }
            }
            // command is NetworkKVMIncomingPort port  00000~65535
            else if (cmd.Cmd.IsEquals(CliCmd.NETWORK_KVM_INCOMING_PORT))
            {
                string param1 = cmd?.GetNthParam(0);
                int port;
                // int.TryParse rejects non-numeric text and a null argument, and both go to the
                // param-invalid branch. The parsed number is used only for the range check; every
                // later comparison, and the stored value, use the original text param1.
                if (int.TryParse(param1, out port))
                {
                    Logger.LogLine(LogLevel.Official, "Network KVM CLI command " + "/NetworkKVMIncomingPort" + " " + port.ToString() + "...");

                    // Loads the cached settings so the other two ports can be compared. If loading
                    // fails, no port changes and detailedResult stays None.
                    if (!restoreDDMNetworkAppSettings())
                    {
                        Logger.LogLine(LogLevel.Official, "Network KVM CLI command " + "/NetworkKVMIncomingPort" + " " + port.ToString() + " : failed.");
                        outputString = "Network KVM CLI command " + "/NetworkKVMIncomingPort" + " " + port.ToString() + " : failed.";
                    }
                    else if (param1 == null)
                    {
                        Logger.LogLine(LogLevel.Official, "Network KVM CLI command " + "/NetworkKVMIncomingPort" + " " + "invalid param " + ".");
                        outputString = "Network KVM CLI command " + "/NetworkKVMIncomingPort" + " " + "invalid param " + ".";
                    }
                    else if (DDMNetworkKVMSettings.CheckNetworkKVMPortValid(port) &&
                        !param1.Equals(networkappSettings._AppNetworkKVMOutgoingPort) &&
                        (!param1.Equals("5566") || !string.IsNullOrWhiteSpace(networkappSettings._AppNetworkKVMOutgoingPort)) &&
                        !param1.Equals(networkappSettings._AppContentTransferPort) &&
                        (!param1.Equals("5568") || !string.IsNullOrWhiteSpace(networkappSettings._AppContentTransferPort)))
                    {
                        // The setter returns false without administrator rights or when restore
                        // fails, which gives Failed and the failed message. An unchanged value
                        // returns true and counts as Success.
                        proceeded = setAppNetworkKVMPort(param1);

                        outputString = proceeded ? $"{ cmd.Cmd}: OK" : $"Network KVM CLI command {cmd.Cmd} {param1} : failed.";
                        detailedResult = proceeded ? ProcessCLIResult.Success : ProcessCLIResult.Failed;
                    }
                    else
                    {
                        // Reached both on a clash and when the range check fails, so an
                        // out-of-range port also gets PortConflict and the conflict message. The
                        // incoming port is first put back to "5567". That write needs
                        // administrator rights like any other port write, and its result is
                        // ignored.
                        setAppNetworkKVMPort("5567");

                        // The message shows the effective values the new port was compared
                        // against, using the default for any blank stored port.
                        string conflictWithOutgoingPort = string.IsNullOrWhiteSpace(networkappSettings._AppNetworkKVMOutgoingPort) ? "5566" : networkappSettings._AppNetworkKVMOutgoingPort;
                        string conflictWithContentTransferPort = string.IsNullOrWhiteSpace(networkappSettings._AppContentTransferPort) ? "5568" : networkappSettings._AppContentTransferPort;

                        outputString = $"Network KVM CLI command {cmd.Cmd} {param1} conflict with other port: outgoingport:{conflictWithOutgoingPort}, contenttransferport:{conflictWithContentTransferPort}.";
                        detailedResult = ProcessCLIResult.PortConflict;
                    }
                }
                else
                {
                    // A non-numeric or missing argument lands here. Unlike the blank case of the
                    // on/off commands, this branch does set outputString.
                    Logger.LogLine(LogLevel.Official, "Network KVM CLI command " + "/NetworkKVMIncomingPort" + " param invalid.");
                    outputString = "Network KVM CLI command " + "/NetworkKVMIncomingPort" + " param invalid.";
                }
            }
            // command is NetworkKVMOutgoingPort port  00000~65535
            else if (cmd.Cmd.IsEquals(CliCmd.NETWORK_KVM_OUTGOING_PORT))
            {
                string param1 = cmd?.GetNthParam(0);
                int port;
                if (int.TryParse(param1, out port))
                {
                    Logger.LogLine(LogLevel.Official, "Network KVM CLI command " + "/NetworkKVMOutgoingPort" + " " + port.ToString() + "...");

                    // On restore failure this branch only logs. outputString and detailedResult
                    // keep their previous values, unlike the incoming-port branch.
                    if (!restoreDDMNetworkAppSettings())
                    {
                        Logger.LogLine(LogLevel.Official, "Network KVM CLI command " + "/NetworkKVMOutgoingPort" + " " + port.ToString() + " : failed.");
                    }
                    else if (param1 == null)
                    {
                        Logger.LogLine(LogLevel.Official, "Network KVM CLI command " + "/NetworkKVMOutgoingPort" + " " + "invalid param " + ".");
                    }
                    else if (DDMNetworkKVMSettings.CheckNetworkKVMPortValid(port) &&
                        !param1.Equals(networkappSettings._AppNetworkKVMPort) &&
                        (!param1.Equals("5567") || !string.IsNullOrWhiteSpace(networkappSettings._AppNetworkKVMPort)) &&
                        !param1.Equals(networkappSettings._AppContentTransferPort) &&
                        (!param1.Equals("5568") || !string.IsNullOrWhiteSpace(networkappSettings._AppContentTransferPort)))
                    {
                        proceeded = setAppNetworkKVMOutgoingPort(param1);

                        outputString = proceeded ? $"{ cmd.Cmd}: OK" : $"Network KVM CLI command {cmd.Cmd} {param1} : failed.";
                        detailedResult = proceeded ? ProcessCLIResult.Success : ProcessCLIResult.Failed;
                    }
                    else
                    {
                        // Puts the outgoing port back to "5566" under the same administrator
                        // requirement, then reports the effective incoming and content transfer
                        // ports.
                        setAppNetworkKVMOutgoingPort("5566");

                        string conflictWithIncomingPort = string.IsNullOrWhiteSpace(networkappSettings._AppNetworkKVMPort) ? "5567" : networkappSettings._AppNetworkKVMPort;
                        string conflictWithContentTransferPort = string.IsNullOrWhiteSpace(networkappSettings._AppContentTransferPort) ? "5568" : networkappSettings._AppContentTransferPort;

                        outputString = $"Network KVM CLI command {cmd.Cmd} {param1} conflict with other port: incomingport:{conflictWithIncomingPort}, contenttransferport:{conflictWithContentTransferPort}.";
                        detailedResult = ProcessCLIResult.PortConflict;
                    }
                }
                else
                {
                    Logger.LogLine(LogLevel.Official, "Network KVM CLI command " + "/NetworkKVMOutgoingPort" + " param invalid.");
                    outputString = "Network KVM CLI command " + "/NetworkKVMOutgoingPort" + " param invalid.";
                }
            }
            // command is NetworkKVMContentTransferPort port  00000~65535
            else if (cmd.Cmd.IsEquals(CliCmd.NETWORK_KVM_CONTENT_TRANSFER_PORT))
            {
                string param1 = cmd?.GetNthParam(0);
                int port;
                if (int.TryParse(param1, out port))
                {
                    Logger.LogLine(LogLevel.Official, "Network KVM CLI command " + "/NetworkKVMContentTransferPort" + " " + port.ToString() + "...");

                    if (!restoreDDMNetworkAppSettings())
                    {
                        Logger.LogLine(LogLevel.Official, "Network KVM CLI command " + "/NetworkKVMContentTransferPort" + " " + port.ToString() + " : failed.");
                    }
                    else if (param1 == null)
                    {
                        Logger.LogLine(LogLevel.Official, "Network KVM CLI command " + "/NetworkKVMContentTransferPort" + " " + "invalid param " + ".");
                    }
                    else if (DDMNetworkKVMSettings.CheckNetworkKVMPortValid(port) &&
                        !param1.Equals(networkappSettings._AppNetworkKVMPort) &&
                        (!param1.Equals("5567") || !string.IsNullOrWhiteSpace(networkappSettings._AppNetworkKVMPort)) &&
                        !param1.Equals(networkappSettings._AppNetworkKVMOutgoingPort) &&
                        (!param1.Equals("5566") || !string.IsNullOrWhiteSpace(networkappSettings._AppNetworkKVMOutgoingPort)))
                    {
                        proceeded = setAppContentTransferPort(param1);

                        outputString = proceeded ? $"{ cmd.Cmd}: OK" : $"Network KVM CLI command {cmd.Cmd} {param1} : failed.";
                        detailedResult = proceeded ? ProcessCLIResult.Success : ProcessCLIResult.Failed;
                    }
                    else
                    {
                        // Puts the content transfer port back to "5568" before reporting the
                        // conflict. Its result is not checked.
                        setAppContentTransferPort("5568");

                        string conflictWithIncomingPort = string.IsNullOrWhiteSpace(networkappSettings._AppNetworkKVMPort) ? "5567" : networkappSettings._AppNetworkKVMPort;
                        string conflictWithOutgoingPort = string.IsNullOrWhiteSpace(networkappSettings._AppNetworkKVMOutgoingPort) ? "5566" : networkappSettings._AppNetworkKVMOutgoingPort;

                        outputString = $"Network KVM CLI command {cmd.Cmd} {param1} conflict with other port: incomingport:{conflictWithIncomingPort}, outgoingport:{conflictWithOutgoingPort}.";
                        detailedResult = ProcessCLIResult.PortConflict;
                    }
                }
                else
                {
                    Logger.LogLine(LogLevel.Official, "Network KVM CLI command " + "/NetworkKVMContentTransferPort" + " param invalid.");
                    outputString = "Network KVM CLI command " + "/NetworkKVMContentTransferPort" + " param invalid.";
                }
            }

            Logger.LogLine(LogLevel.Debug, $"[DDMNetworkAppSettings] -ProcessCLICmds result={proceeded} detailedResult={detailedResult}");

            // proceeded is only true together with Success, so the return value and detailedResult
            // agree: true with Success, false with any other result.
            return proceeded;
        }

        /// <summary>
        /// Returns the stored _NetworkKVM, which setNetworkKVMFeature writes ("enable" or "disable"
        /// from the CLI). When it is blank, the ini fallback passes through only the value
        /// "disable", so any other ini content, "enable" included, gives "". A failed restore also
        /// gives "".
        /// </summary>
        public static string NetworkKVM
        {
            get
            {
                lock (Lock)
                {
                    if (!restoreDDMNetworkAppSettings()) return "";

                    if (!string.IsNullOrWhiteSpace(networkappSettings._NetworkKVM))
                    {
                        return networkappSettings._NetworkKVM;
                    }

                    // The ini file is opened on every call while the field is blank. The fallback
                    // value is never copied into the cached settings, so it never reaches the
                    // encrypted file.
                    IniFile myIni = new IniFile(Path.Combine(ProgramDataHandler.ProgramDataRootPth, "ddmsystem.ini"));

                    string no_port_in_net = myIni.Read("NetworkKVM", "RunOnce").ToString();

                    if (!string.IsNullOrWhiteSpace(no_port_in_net) && no_port_in_net.Equals("disable"))
                        return "disable";

                    return "";

                }

            }
        }

        /// <summary>
        /// Returns _NetworkKVMFeature, which this class fills only through restore or
        /// importAppSettings. Otherwise the ini InstallFeature entry maps "1" to "enable", and
        /// anything else gives "".
        /// </summary>
        public static string NetworkKVMFeature
        {
            get
            {
                lock (Lock)
                {
                    if (!restoreDDMNetworkAppSettings()) return "";

                    if (!string.IsNullOrWhiteSpace(networkappSettings._NetworkKVMFeature))
                    {
                        return networkappSettings._NetworkKVMFeature;
                    }

                    IniFile myIni = new IniFile(Path.Combine(ProgramDataHandler.ProgramDataRootPth, "ddmsystem.ini"));

                    string no_port_in_net = myIni.Read("InstallFeature", "RunOnce").ToString();

                    if (!string.IsNullOrWhiteSpace(no_port_in_net) && no_port_in_net.Equals("1"))
                        return "enable";

                    return "";
                }
            }
        }

        /// <summary>
        /// Returns the stored incoming port text when set. Otherwise it returns the ini
        /// NetworkKVMIncomingPort entry if that parses as an int, as the original text and without
        /// a range check. A missing or non-numeric entry gives "".
        /// </summary>
        public static string AppNetworkKVMPort
        {
            get
            {
                lock (Lock)
                {
                    if (!restoreDDMNetworkAppSettings()) return "";

                    if (!string.IsNullOrWhiteSpace(networkappSettings._AppNetworkKVMPort))
                    {
                        return networkappSettings._AppNetworkKVMPort;
                    }

                    IniFile myIni = new IniFile(Path.Combine(ProgramDataHandler.ProgramDataRootPth, "ddmsystem.ini"));

                    string networkkvm = myIni.Read("NetworkKVMIncomingPort", "RunOnce").ToString();
                    int port;
                    if (int.TryParse(networkkvm, out port))
                    {
                        Logger.LogLine(LogLevel.Debug, "[DDMNetworkAppSettings] network port settings: " + port.ToString());
                        return networkkvm;
                    }
                    else
                    {
                        Logger.LogLine(LogLevel.Debug, "[DDMNetworkAppSettings] Unable to read network port settings, use default port");
                    }

                    return "";
                }
            }
        }

        /// <summary>
        /// Same lookup as AppNetworkKVMPort, but for the outgoing port and the ini
        /// NetworkKVMOutgoingPort entry.
        /// </summary>
        public static string AppNetworkKVMOutgoingPort
        {
            get
            {
                lock (Lock)
                {
                    if (!restoreDDMNetworkAppSettings()) return "";

                    if (!string.IsNullOrWhiteSpace(networkappSettings._AppNetworkKVMOutgoingPort))
                    {
                        return networkappSettings._AppNetworkKVMOutgoingPort;
                    }

                    IniFile myIni = new IniFile(Path.Combine(ProgramDataHandler.ProgramDataRootPth, "ddmsystem.ini"));

                    string networkkvmoutgoingport = myIni.Read("NetworkKVMOutgoingPort", "RunOnce").ToString();
                    int port;
                    if (int.TryParse(networkkvmoutgoingport, out port))
                    {
                        Logger.LogLine(LogLevel.Debug, "[DDMNetworkAppSettings] network outgoing port settings: " + port.ToString());
                        return networkkvmoutgoingport;
                    }
                    else
                    {
                        Logger.LogLine(LogLevel.Debug, "[DDMNetworkAppSettings] Unable to read network outgoing port settings, use default port");
                    }

                    return "";
                }
            }
        }

        /// <summary>
        /// Same lookup as AppNetworkKVMPort, but for the content transfer port and the ini
        /// NetworkKVMContentTransferPort entry.
        /// </summary>
        public static string AppContentTransferPort
        {
            get
            {
                lock (Lock)
                {
                    if (!restoreDDMNetworkAppSettings()) return "";

                    if (!string.IsNullOrWhiteSpace(networkappSettings._AppContentTransferPort))
                    {
                        return networkappSettings._AppContentTransferPort;
                    }

                    IniFile myIni = new IniFile(Path.Combine(ProgramDataHandler.ProgramDataRootPth, "ddmsystem.ini"));

                    string networkkvm = myIni.Read("NetworkKVMContentTransferPort", "RunOnce").ToString();
                    int port;
                    if (int.TryParse(networkkvm, out port))
                    {
                        Logger.LogLine(LogLevel.Debug, "[DDMNetworkAppSettings] network content transfer port settings: " + port.ToString());
                        return networkkvm;
                    }
                    else
                    {
                        Logger.LogLine(LogLevel.Debug, "[DDMNetworkAppSettings] Unable to read network content transfer port settings, use default port");
                    }

                    return "";
                }
            }
        }

        /// <summary>
        /// Unlike the port getters, this returns the ini fallback as read, with no check. Values
        /// other than disabled, on and off can therefore appear here.
        /// </summary>
        public static string AppContentTransfer
        {
            get
            {
                lock (Lock)
                {
                    if (!restoreDDMNetworkAppSettings()) return "";

                    if (!string.IsNullOrWhiteSpace(networkappSettings._NetworkKVMContentTransfer))
                    {
                        return networkappSettings._NetworkKVMContentTransfer;
                    }

                    IniFile myIni = new IniFile(Path.Combine(ProgramDataHandler.ProgramDataRootPth, "ddmsystem.ini"));

                    string networkkvm = myIni.Read("NetworkKVMContentTransfer", "RunOnce").ToString();
                    return networkkvm;
                }
            }
        }

        /// <summary>
        /// Returns the stored auto-connect word, or the raw ini NetworkKVMAutoConnect entry when
        /// none is stored.
        /// </summary>
        public static string AppAutoConnect
        {
            get
            {
                lock (Lock)
                {
                    if (!restoreDDMNetworkAppSettings()) return "";

                    if (!string.IsNullOrWhiteSpace(networkappSettings._NetworkKVMAutoConnect))
                    {
                        return networkappSettings._NetworkKVMAutoConnect;
                    }

                    IniFile myIni = new IniFile(Path.Combine(ProgramDataHandler.ProgramDataRootPth, "ddmsystem.ini"));

                    string networkkvmautoconnect = myIni.Read("NetworkKVMAutoConnect", "RunOnce").ToString();

                    return networkkvmautoconnect;

                }
            }
        }

        /// <summary>
        /// Reads the same ini NetworkKVM entry as the NetworkKVM getter but returns it unfiltered,
        /// while NetworkKVM passes through only "disable". The stored field comes from the on/off
        /// CLI command through setNetworkKVMDefaultOn.
        /// </summary>
        public static string AppDefaultOn
        {
            get
            {
                lock (Lock)
                {
                    if (!restoreDDMNetworkAppSettings()) return "";

                    if (!string.IsNullOrWhiteSpace(networkappSettings._NetworkKVMDefaultOn))
                    {
                        return networkappSettings._NetworkKVMDefaultOn;
                    }

                    IniFile myIni = new IniFile(Path.Combine(ProgramDataHandler.ProgramDataRootPth, "ddmsystem.ini"));

                    string networkkvmdefaulton = myIni.Read("NetworkKVM", "RunOnce").ToString();

                    return networkkvmdefaulton;

                }
            }
        }



        /// <summary>
        /// Guards networkappSettings and the settings file. Monitor locks are re-entrant, which
        /// HasAppPortSetting depends on when it calls the locked port getters while already holding
        /// Lock.
        /// </summary>
        private static readonly object Lock = new object();
        /// <summary>
        /// Built once when the type initializes, so a later change to ProgramDataRootPth does not
        /// move the file.
        /// </summary>
        private static string filePath = ProgramDataHandler.ProgramDataRootPth + @"\\" + "NetworkAppSettings";
        /// <summary>
        /// Process-wide cache, null until the first successful restore or import. Once it is set,
        /// restore returns at once, so later changes to the file on disk are not seen by this
        /// process.
        /// </summary>
        private static DDMNetworkAppSettings networkappSettings;
        /// <summary>
        /// Json.NET serializes these public instance fields along with Version; the static fields
        /// are not part of the JSON. An empty string means not set, and the getters and conflict
        /// checks read it that way.
        /// </summary>
        public string _AppNetworkKVMPort = "";
        public string _AppNetworkKVMOutgoingPort = "";
        public string _AppContentTransferPort = "";
        public string _NetworkKVMAutoConnect = "";
        public string _NetworkKVMContentTransfer = "";
        public string _NetworkKVMDefaultOn = "";
        public string _NetworkKVMFeature = "";
        public string _NetworkKVM = "";
        /// <summary>
        /// Holds the expiry as en-US general date-time text, or "" when none is set.
        /// </summary>
        public string _AuthenticationKeyExpiryDate = "";

        /// <summary>
        /// Private, so instances come only from Json.NET through this attribute or from restore's
        /// default of version 1.0.
        /// </summary>
        [JsonConstructor]
        private DDMNetworkAppSettings(double ver)
        {
            Version = ver;
        }


        private static bool restoreDDMNetworkAppSettings() 
        {
            return restoreDDMNetworkAppSettings(ref networkappSettings);
        }

        /// <summary>
        /// The ref parameter shadows the static field, so this loads into whatever variable the
        /// caller passes. The overload above passes the static cache, and getAppSettings passes the
        /// caller's own variable. A non-null target counts as already loaded, and nothing is read.
        /// </summary>
        private static bool restoreDDMNetworkAppSettings(ref DDMNetworkAppSettings networkappSettings)
        {
            if (networkappSettings != null) return true;

            try
            {
                // A missing file or a symbolic link skips loading and falls through to writing a
                // fresh default.
                if (File.Exists(filePath) && !MISCLibrary.IsSymbolic(filePath, true))
                {

                    //encryption content || checksum data ( 4 bytes ) = file
                    int totalLength = (int)(new FileInfo(filePath).Length);
                    // A file shorter than 4 bytes cannot hold the 4-byte trailer, so it is
                    // replaced by defaults.
                    if (totalLength >= 4)
                    {
                        byte[] encryptData = File.ReadAllBytes(filePath);
                        uint hashValue = DDMSettings.calCheckSum(encryptData, totalLength - 4);
                        try
                        {
                            // A decryption or JSON failure lands in the catch below, which logs
                            // and falls through. The file is then overwritten with defaults and
                            // every stored setting is lost.
                            byte[] key = TryCacheLogger.GetAESKeyFromKeyContainer();
                            encryptData = TryCacheLogger.Decrypt(encryptData, key);
                            string dataString = System.Text.Encoding.UTF8.GetString(encryptData, 0, encryptData.Length);
                            networkappSettings = JsonConvert.DeserializeObject<DDMNetworkAppSettings>(dataString);
                            return true;
                        }
                        catch (Exception)
                        {
                            Logger.LogLine(LogLevel.Debug, "restoreDDMNetworkAppSettings checksum error");
                        }
                    }
                }
                // The default instance has version 1.0 and every field set to "". It is written to
                // disk at once, so the next cold load finds a file.
                networkappSettings = new DDMNetworkAppSettings(1.0);

                byte[] outputB1 = UTF8Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(networkappSettings));

                EncryptStoreUserSettings(outputB1, filePath);
                return true;
            }
            catch (Exception ex)
            {
                // Exceptions outside the inner try, such as a failed File.ReadAllBytes or
                // serialization error, leave the target unchanged and return false. Every caller
                // then stops with its own failure value.
                Logger.LogLine(LogLevel.Debug, "restoreDDMNetworkAppSettings Exception:" + ex.ToString());
            }

            return false;
        }

        /// <summary>
        /// Serializes the cached instance as a whole, so callers change the field in memory first
        /// and then call this. The in-memory change stays even if the write is refused.
        /// </summary>
        private static bool storeDDMNetworkAppSettings()
        {
            try
            {
                byte[] outputB1 = UTF8Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(networkappSettings));

                EncryptStoreUserSettings(outputB1, filePath);
                return true;
            }
            catch (Exception ex)
            {
                Logger.LogLine(LogLevel.Debug, "storeDDMNetworkAppSettings Exception:" + ex.ToString());
            }
            return false;
        }

        public static double getVersion()
        {
            lock(Lock)
            { 
                // -1.0 signals that the settings could not be loaded. A freshly created default
                // reports 1.0.
                if (!restoreDDMNetworkAppSettings()) return -1.0;

                return networkappSettings.Version;
            }
        }

        /// <summary>
        /// The filename parameter is ignored. The write always goes to filePath. It refuses to
        /// write through a symbolic link. Restore and store ignore the result, so there a failed
        /// write still reports success; import returns it.
        /// </summary>
        private static bool EncryptStoreUserSettings(byte[] content, string filename)
        {
            try
            {
                // The link check and the write both use filePath, so one path decides both.
                if (!MISCLibrary.IsSymbolic(filePath, true))
                {
                    content = TryCacheLogger.Encrypt(content);
                    File.WriteAllBytes(filePath, content);
                    return true;
                }
                else
                {
                    Logger.LogLine(LogLevel.Official, "EncryptStoreUserSettings fail." + filePath + "is Symbolic.");
                }

            }
            catch (Exception ex)
            {
                Logger.LogLine(LogLevel.Official, "EncryptStoreUserSettings Exception.");
                Logger.LogLine(LogLevel.Debug, "EncryptStoreUserSettings Exception:" + ex.ToString());
            }
            return false;
        }

        /// <summary>
        /// Stores the port text as given, with no numeric or clash checks; ProcessCLICmds does
        /// those before it calls. An already-stored value returns true without needing
        /// administrator rights.
        /// </summary>
        public static bool setAppNetworkKVMPort(string port)
        {
            lock (Lock)
            {
                if (port == null || string.IsNullOrWhiteSpace(port))
                {
                    Logger.LogLine(LogLevel.Official, "Network KVM CLI command " + "/NetworkKVMIncomingPort" + " " + "port failed.");
                    return false;
                }

                if (!restoreDDMNetworkAppSettings())
                {
                    Logger.LogLine(LogLevel.Official, "Network KVM CLI command " + "/NetworkKVMIncomingPort" + " " + port + " : failed.");
                    return false;
                }

                // The port setters write only when running with administrator rights. A caller
                // without them gets false and the value is not applied.
                if (!networkappSettings._AppNetworkKVMPort.Equals(port))
                {
                    if (MISCLibrary.IsRunningWithAdministratoPrivilege())
                    {
                        Logger.LogLine(LogLevel.Official, "Network KVM CLI command write from admin " + "/NetworkKVMIncomingPort" + " " + port + " : OK.");
                        networkappSettings._AppNetworkKVMPort = port;
                        return storeDDMNetworkAppSettings();
                    }
                    else
                    {
                        Logger.LogLine(LogLevel.Official, "Network KVM CLI command " + "/NetworkKVMIncomingPort" + " not admin...");
                        return false;
                    }
                }

                Logger.LogLine(LogLevel.Official, "Network KVM CLI command " + "/NetworkKVMIncomingPort" + " " + port + " : the same setting, not applied.");
                return true;
            }
        }

        /// <summary>
        /// Same flow as setAppNetworkKVMPort, but for _AppNetworkKVMOutgoingPort: blank input or a
        /// failed restore gives false, and only an administrator can change the value.
        /// </summary>
        public static bool setAppNetworkKVMOutgoingPort(string port)
        {
            lock (Lock)
            {
                if (port == null || string.IsNullOrWhiteSpace(port))
                {
                    Logger.LogLine(LogLevel.Official, "Network KVM CLI command " + "/NetworkKVMOutgoingPort" + " " + "port failed.");
                    return false;
                }

                if (!restoreDDMNetworkAppSettings())
                {
                    Logger.LogLine(LogLevel.Official, "Network KVM CLI command " + "/NetworkKVMOutgoingPort" + " " + port + " : failed.");
                    return false;
                }

                if (!networkappSettings._AppNetworkKVMOutgoingPort.Equals(port))
                {
                    if (MISCLibrary.IsRunningWithAdministratoPrivilege())
                    {
                        Logger.LogLine(LogLevel.Official, "Network KVM CLI command write from admin " + "/NetworkKVMOutgoingPort" + " " + port + " : OK.");
                        networkappSettings._AppNetworkKVMOutgoingPort = port;
                        return storeDDMNetworkAppSettings();
                    }
                    else
                    {
                        Logger.LogLine(LogLevel.Official, "Network KVM CLI command " + "/NetworkKVMOutgoingPort" + " not admin...");
                        return false;
                    }
                }

                Logger.LogLine(LogLevel.Official, "Network KVM CLI command " + "/NetworkKVMOutgoingPort" + " " + port + " : the same setting, not applied.");
                return true;
            }
        }

        /// <summary>
        /// Same flow as setAppNetworkKVMPort, but for _AppContentTransferPort. Here the field is
        /// assigned before the log line, which makes no difference to the result.
        /// </summary>
        public static bool setAppContentTransferPort(string port)
        {
            lock (Lock)
            {
                if (port == null || string.IsNullOrWhiteSpace(port))
                {
                    Logger.LogLine(LogLevel.Official, "Network KVM CLI command " + "/NetworkKVMContentTransferPort" + " " + "port failed.");
                    return false;
                }

                if (!restoreDDMNetworkAppSettings())
                {
                    Logger.LogLine(LogLevel.Official, "Network KVM CLI command " + "/NetworkKVMContentTransferPort" + " " + port + " : failed.");
                    return false;
                }

                if (!networkappSettings._AppContentTransferPort.Equals(port))
                {
                    if (MISCLibrary.IsRunningWithAdministratoPrivilege())
                    {
                        networkappSettings._AppContentTransferPort = port;
                        Logger.LogLine(LogLevel.Official, "Network KVM CLI command write from admin " + "/NetworkKVMContentTransferPort" + " " + port + " : OK.");
                        return storeDDMNetworkAppSettings();
                    }
                    else
                    {
                        Logger.LogLine(LogLevel.Official, "Network KVM CLI command " + "/NetworkKVMContentTransferPort" + " not admin...");
                        return false;
                    }
                }

                Logger.LogLine(LogLevel.Official, "Network KVM CLI command " + "/NetworkKVMContentTransferPort" + " " + port + " : the same setting, not applied.");
                return true;
            }
        }

        /// <summary>
        /// Writes _NetworkKVM, which the NetworkKVM getter reads back, with no value check and no
        /// administrator requirement. Unlike the port setters, an unchanged value returns false.
        /// </summary>
        public static bool setNetworkKVMFeature(string feature)
        {
            lock (Lock)
            {
                if (feature == null || string.IsNullOrWhiteSpace(feature))
                {
                    Logger.LogLine(LogLevel.Official, "Network KVM CLI command " + "/NetworkKVM" + " " + "feature failed.");
                    return false;
                }

                if (!restoreDDMNetworkAppSettings())
                {
                    Logger.LogLine(LogLevel.Official, "Network KVM CLI command " + "/NetworkKVM" + " " + feature + " : failed.");
                    return false;
                }

                if (!networkappSettings._NetworkKVM.Equals(feature))
                {
                    Logger.LogLine(LogLevel.Official, "Network KVM CLI command " + "/NetworkKVM" + " " + feature + " : OK.");
                    networkappSettings._NetworkKVM = feature;
                    return storeDDMNetworkAppSettings();
                }

                Logger.LogLine(LogLevel.Official, "Network KVM CLI command " + "/NetworkKVM" + " " + feature + " : the same setting, not applied.");
                return false;
            }
        }

        /// <summary>
        /// Writes _NetworkKVMAutoConnect without checking the word or administrator rights. An
        /// unchanged value returns false.
        /// </summary>
        public static bool setNetworkKVMAutoConnect(string feature)
        {
            lock (Lock)
            {
                if (feature == null || string.IsNullOrWhiteSpace(feature))
                {
                    Logger.LogLine(LogLevel.Official, "Network KVM CLI command " + "/NetworkKVMAutoConnect" + " " + "feature failed.");
                    return false;
                }

                if (!restoreDDMNetworkAppSettings())
                {
                    Logger.LogLine(LogLevel.Official, "Network KVM CLI command " + "/NetworkKVMAutoConnect" + " " + feature + " : failed.");
                    return false;
                }

                if (!networkappSettings._NetworkKVMAutoConnect.Equals(feature))
                {
                    Logger.LogLine(LogLevel.Official, "Network KVM CLI command " + "/NetworkKVMAutoConnect" + " " + feature + " : OK.");
                    networkappSettings._NetworkKVMAutoConnect = feature;
                    return storeDDMNetworkAppSettings();
                }

                Logger.LogLine(LogLevel.Official, "Network KVM CLI command " + "/NetworkKVMAutoConnect" + " " + feature + " : the same setting, not applied.");
                return false;
            }
        }

        /// <summary>
        /// Writes _NetworkKVMContentTransfer, the mode that AppContentTransfer returns. An
        /// unchanged value returns false.
        /// </summary>
        public static bool setNetworkKVMContentTransfer(string feature)
        {
            lock (Lock)
            {
                if (feature == null || string.IsNullOrWhiteSpace(feature))
                {
                    Logger.LogLine(LogLevel.Official, "Network KVM CLI command " + "/NetworkKVMContentTransferPort" + " " + "feature failed.");
                    return false;
                }

                if (!restoreDDMNetworkAppSettings())
                {
                    Logger.LogLine(LogLevel.Official, "Network KVM CLI command " + "/NetworkKVMContentTransferPort" + " " + feature + " failed.");
                    return false;
                }

                if (!networkappSettings._NetworkKVMContentTransfer.Equals(feature))
                {
                    Logger.LogLine(LogLevel.Official, "Network KVM CLI command " + "/NetworkKVMContentTransferPort" + " " + feature + " : OK.");
                    networkappSettings._NetworkKVMContentTransfer = feature;
                    return storeDDMNetworkAppSettings();
                }

                Logger.LogLine(LogLevel.Official, "Network KVM CLI command " + "/NetworkKVMContentTransferPort" + " " + feature + " : the same setting, not applied.");
                return false;
            }
        }

        /// <summary>
        /// Writes _NetworkKVMDefaultOn, which AppDefaultOn returns; the CLI passes "on" or "off".
        /// An unchanged value returns false.
        /// </summary>
        public static bool setNetworkKVMDefaultOn(string feature)
        {
            lock (Lock)
            {
                if (feature == null || string.IsNullOrWhiteSpace(feature))
                {
                    Logger.LogLine(LogLevel.Official, "Network KVM CLI command " + "/NetworkKVM" + " " + "feature failed.");
                    return false;
                }

                if (!restoreDDMNetworkAppSettings())
                {
                    Logger.LogLine(LogLevel.Official, "Network KVM CLI command " + "/NetworkKVM" + " " + feature + " : failed.");
                    return false;
                }

                if (!networkappSettings._NetworkKVMDefaultOn.Equals(feature))
                {
                    networkappSettings._NetworkKVMDefaultOn = feature;
                    Logger.LogLine(LogLevel.Official, "Network KVM CLI command " + "/NetworkKVM" + " " + feature + " : OK.");
                    return storeDDMNetworkAppSettings();
                }

                Logger.LogLine(LogLevel.Official, "Network KVM CLI command " + "/NetworkKVM" + " " + feature + " : the same setting, not applied.");
                return false;
            }
        }

        /// <summary>
        /// True when at least one of the three port getters returns text. That includes the ini
        /// fallback, so a numeric ini entry counts even when the settings file holds no port.
        /// </summary>
        public static bool HasAppPortSetting()
        {
            lock (Lock)
            {
                if (!restoreDDMNetworkAppSettings()) return false;

                if (String.IsNullOrEmpty(AppNetworkKVMPort) && String.IsNullOrEmpty(AppNetworkKVMOutgoingPort) && String.IsNullOrEmpty(AppContentTransferPort))
                    return false;

                return true;
            }
        }

        /// <summary>
        /// Parses the stored text with the en-US culture it was written with. Blank text gives
        /// default(DateTime), so DateTime.MinValue means no expiry is set. A malformed string makes
        /// Convert.ToDateTime throw out of the getter.
        /// </summary>
        public static DateTime AuthenticationKeyExpiryDate
        {
            get
            {
                lock (Lock)
                {
                    if (!restoreDDMNetworkAppSettings()) return default(DateTime);
                    string nextExpiryDateString = networkappSettings._AuthenticationKeyExpiryDate;
                    if (nextExpiryDateString == null || nextExpiryDateString.Length == 0) return default(DateTime);
                    return Convert.ToDateTime(nextExpiryDateString, new CultureInfo("en-US"));
                }
            }
        }

        public static bool setAuthenticationKeyExpiryDate(DateTime nextDate)
        {
            lock (Lock)
            {
                if (!restoreDDMNetworkAppSettings()) return false;
                try
                {
                    string dateString = "";
                    // default(DateTime) is stored as "" so it reads back as default. The "G"
                    // pattern keeps whole seconds only, so fractions of a second are lost on a
                    // round trip.
                    if (nextDate != default(DateTime))
                        dateString = nextDate.ToString("G", CultureInfo.GetCultureInfo("en-US"));

                    networkappSettings._AuthenticationKeyExpiryDate = dateString;

                    return storeDDMNetworkAppSettings();
                }
                catch
                {
                    // A formatting error ends here with false before the field changes. A store
                    // failure is reported by storeDDMNetworkAppSettings itself.
                    return false;
                }
            }
        }

        /// <summary>
        /// Passing null loads a separate instance from the file into appsettings and leaves the
        /// static cache untouched; if the file is unusable it creates a default and writes it.
        /// Passing a non-null instance returns true and leaves it as it is.
        /// </summary>
        public static bool getAppSettings(ref DDMNetworkAppSettings appsettings)
        {
            lock (Lock)
            {
                return restoreDDMNetworkAppSettings(ref appsettings);
            }
        }

        /// <summary>
        /// Writes the JSON encrypted, in the same layout as storeDDMNetworkAppSettings, so restore
        /// can read it on a later cold load. Within this process the passed instance becomes the
        /// cache directly.
        /// </summary>
        public static bool importAppSettings(DDMNetworkAppSettings settings)
        {
            lock (Lock)
            {
                try
                {
                    // This outer link check logs and returns false without serializing;
                    // EncryptStoreUserSettings checks the same path again before writing.
                    if (!MISCLibrary.IsSymbolic(filePath, true))
                    {
                        // For saving with minimum space usage, do not use "Indent".
                        // Indent will generate and insert many "space" and "\n".
                        byte[] outputB1 = UTF8Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(settings));
                        // The cache is replaced only after the write succeeds, so a refused or
                        // failed write keeps the previous in-memory settings.
                        if (!EncryptStoreUserSettings(outputB1, filePath))
                            return false;
                        networkappSettings = settings;
                        return true;
                    }
                    else
                    {
                        Logger.LogLine(LogLevel.Official, "EncryptStoreUserSettings fail." + filePath + "is Symbolic.");
                    }

                }
                catch (Exception ex)
                {
                    Logger.LogLine(LogLevel.Debug, "importAppSettings Exception:" + ex.ToString());
                }
                return false;
            }
        }
    }
}
