/*
 * Keeps one cached, lazily loaded set of network KVM user settings, and every public member
 * reaches it through a shared static lock. The first access decrypts and parses the stored JSON
 * file and upgrades it if its version is old. If that fails, it builds defaults seeded from
 * ddm.ini and writes them back encrypted. Getters return an empty string, or an empty list, when
 * loading fails. Setters load, refuse to run as the system service, report changed values as
 * telemetry, update the cached object and rewrite the whole file. Import replaces both the file
 * and the cache, while the ref overload of the loader can fill a caller's own object instead of
 * the cache.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using DorreTia;
using static DorreTia.Data.TelemEventData;
using DorreTia.Communication;
using NewtonsoftJson = Newtonsoft.Json;

namespace DorreTia.Utility
{
    public class DDMNetworkUserSettings
    {
        /// <summary>
        /// Guards the cached instance and the file; every public member takes it before touching
        /// the cache, so within this class loading, changing and rewriting never interleave between
        /// threads.
        /// </summary>
        private static readonly object Lock = new object();
        /// <summary>
        /// The cache is null until the first successful load; after that the parameterless loader
        /// returns at once and does not read the file again, and only importUserSettings swaps it
        /// for another object.
        /// </summary>
        private static DDMNetworkUserSettings networkuserSettings;
        /// <summary>
        /// Every read and write in this class goes to this one encrypted JSON file under the
        /// program data root.
        /// </summary>
        private static string filePath = ProgramDataHandler.ProgramDataRootPth + "\\\\" + "NetworkUserSettings";

        /// <summary>
        /// Serialized under the key "Version:", colon included, so stored files must use that exact
        /// key.
        /// </summary>
        [NewtonsoftJson.JsonProperty("Version:")]
        public double Version { get; set; }

        /// <summary>
        /// As public fields these are all written to and read from the stored JSON by Json.NET;
        /// ports are kept as text, not numbers.
        /// </summary>
        public string _UserNetworkKVMPort = "";
        public string _UserNetworkKVMOutgoingPort = "";
        public string _UserContentTransferPort = "";

        public string _UserNetworkKVMAutoConnect = "";
        public string _UserNetworkKVMContentTransfer = "";
        public string _UserNetworkKVMDefaultOn = "";

        /// <summary>
        /// Not seeded from ddm.ini; apart from loading a stored file, only setNetworkKVMOn assigns
        /// it, as "on" or "off", so it is empty until then.
        /// </summary>
        public string _NetworkKVMOn = "";
        public string _NetworkKVMFeature = "";
        /// <summary>
        /// Holds model names added by addNetworkKVMMonitorList; an upgrade from a version below 1.1
        /// replaces it with an empty list.
        /// </summary>
        public List<string> _NetworkKVMMonitorList = new List<string>();

        /// <summary>
        /// Used both for defaults, with 1.1, and by Json.NET when parsing the file. In both cases
        /// it first seeds the fields from ddm.ini, and during parsing any field present in the JSON
        /// then overwrites those seeds.
        /// </summary>
        [NewtonsoftJson.JsonConstructor]
        private DDMNetworkUserSettings(double ver)
        {
            Version = ver;
            
            IniFile ini = new IniFile(Path.Combine(ProgramDataHandler.ProgramDataRootPth, "ddm.ini"));

            String value = ini.Read("NetworkKVMIncomingPort", "Run").ToString();
            // A port is kept only if its text parses as an int and passes the port check; for
            // example "abc", or a number the check rejects, leaves the field empty.
            if (int.TryParse(value, out int port))
            {
                if (DDMNetworkKVMSettings.CheckNetworkKVMPortValid(port)) _UserNetworkKVMPort = value;
            }

            value = ini.Read("NetworkKVMOutgoingPort", "Run").ToString();
            if (int.TryParse(value, out port))
            {
                if (DDMNetworkKVMSettings.CheckNetworkKVMPortValid(port)) _UserNetworkKVMOutgoingPort = value;
            }

            value = ini.Read("NetworkKVMContentTransferPort", "Run").ToString();
            if (int.TryParse(value, out port))
            {
                if (DDMNetworkKVMSettings.CheckNetworkKVMPortValid(port)) _UserContentTransferPort = value;
            }

            // These keys are stored as read, without validation; the default-on value comes from
            // the RunOnce section rather than Run.
            _UserNetworkKVMContentTransfer = ini.Read("NetworkKVMContentTransfer", "Run").ToString();

            _UserNetworkKVMAutoConnect = ini.Read("NetworkKVMAutoConnect", "Run").ToString();

            _UserNetworkKVMDefaultOn = ini.Read("NetworkKVM", "RunOnce").ToString();

            _NetworkKVMFeature = ini.Read("InstallFeature", "Run").ToString();
        }

        /// <summary>
        /// Loads into the static cache by passing the field itself as the ref argument.
        /// </summary>
        private static Boolean restoreDDMNetworkUserSettings()
        {
            return restoreDDMNetworkUserSettings(ref networkuserSettings);
        }

        /// <summary>
        /// Inside this overload the parameter hides the static field, so every assignment lands in
        /// whatever variable the caller passed by ref: the cache for the parameterless overload, or
        /// a caller's object for getUserSettings. A non-null argument counts as already loaded and
        /// is returned untouched.
        /// </summary>
        private static Boolean restoreDDMNetworkUserSettings(ref DDMNetworkUserSettings networkuserSettings)
        {
            if (networkuserSettings != null)
                return true;
            try
            {
                byte[] buffResult;
                // A missing file, a symbolic link or a file under 4 bytes skips straight to
                // building defaults below.
                if (File.Exists(filePath) && !MISCLibrary.IsSymbolic(filePath))
                {
                    uint u32CheckSumActual;
                    var fileSize = (int)new FileInfo(filePath).Length;
                    if (fileSize >= 4)
                    {
                        buffResult = File.ReadAllBytes(filePath);

                        u32CheckSumActual = DDMSettings.calCheckSum(buffResult, fileSize - 4);
                        // From here any exception in decrypting, decoding, parsing or upgrading is
                        // caught, logged, and answered by rebuilding defaults, which then replace
                        // the stored file.
                        try
                        {
                            // Load the AES key from the key container.
                            byte[] key = TryCacheLogger.GetAESKeyFromKeyContainer();
                            buffResult = TryCacheLogger.Decrypt(buffResult, key);

                            String fileContent = Encoding.UTF8.GetString(buffResult, 0, buffResult.Length);

                            // Parsing runs the constructor above, so ddm.ini is read again and any
                            // field missing from the JSON keeps its ini-seeded value.
                            networkuserSettings = NewtonsoftJson.JsonConvert.DeserializeObject<DDMNetworkUserSettings>(fileContent);
                            //VersionControl if needed
                            if (DDMNetworkUserSettingsVersionControl.IsNeedUpgrade(networkuserSettings.Version))
                            {
                                DDMNetworkUserSettingsVersionControl.VersionControl(ref networkuserSettings);
                                // Persists the upgraded object itself, except when running as
                                // the system service.
                                if (!ProgramDataHandler.GetSystmService())
                                    EncryptStoreUserSettings(Encoding.UTF8.GetBytes(NewtonsoftJson.JsonConvert.SerializeObject(networkuserSettings)), filePath);
                            }
                            // Returns true whether or not the upgraded object was written back.
                            return true;
                        }
                        catch (Exception)
                        {
                            Logger.LogLine(LogLevel.Debug, "restoreDDMNetworkUserSettings checksum error");
                        }
                    }
                }

                //Load default setting 
                networkuserSettings = new DDMNetworkUserSettings(1.1);

                //Write back
                buffResult = Encoding.UTF8.GetBytes(NewtonsoftJson.JsonConvert.SerializeObject(networkuserSettings));
                // The defaults are written at once so a later load finds a file to parse; the
                // store method logs its own failures, and this path returns true with the defaults
                // in memory either way.
                EncryptStoreUserSettings(buffResult, filePath);
                return true;
            }
            catch (Exception e)
            { Logger.LogLine(LogLevel.Debug, "restoreDDMNetworkUserSettings Exception:" + e.ToString()); }
            // Reached only when an exception escapes the paths above, such as one from reading
            // ddm.ini while building defaults; callers then fall back to empty values or false.
            return false;
        }

        /// <summary>
        /// Serializes the whole cached object and rewrites the file, so the cache must already be
        /// loaded; every caller here loads it first under the lock.
        /// </summary>
        private static Boolean storeDDMNetworkUserSettings()
        {
            try
            {
                if (ProgramDataHandler.GetSystmService())
                {
                    Logger.LogLine(LogLevel.Debug, "storeDDMNetworkUserSettings in system service. Do nothing");
                    return false;
                }

                byte[] buffContent = Encoding.UTF8.GetBytes(NewtonsoftJson.JsonConvert.SerializeObject(networkuserSettings));
                EncryptStoreUserSettings(buffContent, filePath);
                return true;
            }
            catch (Exception e)
            { Logger.LogLine(LogLevel.Debug, "storeDDMNetworkUserSettings Exception:" + e.ToString()); }
            return false;
        }

        /// <summary>
        /// Yields -1 when loading fails.
        /// </summary>
        public static double getVersion()
        {
            lock (Lock)
            {
                return restoreDDMNetworkUserSettings() ? networkuserSettings.Version : -1;
            }
        }

        /// <summary>
        /// Encrypts and writes to the class's fixed file path. A symbolic link there is refused and
        /// logged, and any exception is logged; both cases return false.
        /// </summary>
        private static Boolean EncryptStoreUserSettings(Byte[] content, String filename)
        {
            try
            {
                if (!MISCLibrary.IsSymbolic(filePath))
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
            catch (Exception e)
            {
                Logger.LogLine(LogLevel.Official, "EncryptStoreUserSettings Exception.");
                Logger.LogLine(LogLevel.Debug, "EncryptStoreUserSettings Exception:" + e.ToString()); 
            }
            return false;
        }


        #region Set & Get individual settings
        /// <summary>
        /// Each getter below loads on demand under the lock and returns "" if loading fails, so an
        /// empty result can mean either an unset value or a failed load.
        /// </summary>
        public static string UserNetworkKVMPort
        {
            get
            {
                lock (Lock)
                {
                    if (restoreDDMNetworkUserSettings() == false)
                        return "";
                    return networkuserSettings._UserNetworkKVMPort;
                }
            }
        }

        public static string UserNetworkKVMOutgoingPort
        {
            get
            {
                lock (Lock)
                {
                    if (restoreDDMNetworkUserSettings() == false)
                        return "";
                    return networkuserSettings._UserNetworkKVMOutgoingPort;
                }
            }
        }

        public static string UserContentTransferPort
        {
            get
            {
                lock (Lock)
                {
                    if (restoreDDMNetworkUserSettings() == false)
                        return "";
                    return networkuserSettings._UserContentTransferPort;
                }
            }
        }

        public static string UserContentTransfer
        {
            get
            {
                lock (Lock)
                {
                    if (restoreDDMNetworkUserSettings() == false)
                        return "";
                    return networkuserSettings._UserNetworkKVMContentTransfer;
                }
            }
        }

        public static string UserAutoConnect
        {
            get
            {
                lock (Lock)
                {
                    if (restoreDDMNetworkUserSettings() == false)
                        return "";
                    return networkuserSettings._UserNetworkKVMAutoConnect;
                }
            }
        }

        public static string UserDefaultOn
        {
            get
            {
                lock (Lock)
                {
                    if (restoreDDMNetworkUserSettings() == false)
                        return "";
                    return networkuserSettings._UserNetworkKVMDefaultOn;
                }
            }
        }

        /// <summary>
        /// The setters share one order: load the cache, refuse in the system service, compare the
        /// new value with the old one for telemetry, then overwrite and store. Moving the
        /// assignment before the comparison would stop all telemetry. Telemetry is sent only on a
        /// change: here "5567" is reported as DefaultPort and anything else as NonDefaultPort.
        /// </summary>
        public static Boolean setUserNetworkKVMPort(String port)
        {
            lock (Lock)
            {
                if (restoreDDMNetworkUserSettings() == false)
                    return false;

                if (ProgramDataHandler.GetSystmService())
                    return false;

                if (networkuserSettings._UserNetworkKVMPort.Equals(port) == false)
                {
                    if (port.Equals("5567")) ClassMessage.sendMessage2WPF_Telemetry(ClassMessage.WPFTelemetryEventIndex.TIDNetworkKVM, new NetworkKVM { Configuration = "DefaultPort" });
                    else ClassMessage.sendMessage2WPF_Telemetry(ClassMessage.WPFTelemetryEventIndex.TIDNetworkKVM, new NetworkKVM { Configuration = "NonDefaultPort" });
                }

                networkuserSettings._UserNetworkKVMPort = port;
                return storeDDMNetworkUserSettings();
            }
        }

        /// <summary>
        /// Same flow; "5566" is the value reported as DefaultPort for the outgoing port.
        /// </summary>
        public static Boolean setUserNetworkKVMOutgoingPort(String port)
        {
            lock (Lock)
            {
                if (restoreDDMNetworkUserSettings() == false)
                    return false;

                if (ProgramDataHandler.GetSystmService())
                    return false;

                if (networkuserSettings._UserNetworkKVMOutgoingPort.Equals(port) == false)
                {
                    if (port.Equals("5566")) ClassMessage.sendMessage2WPF_Telemetry(ClassMessage.WPFTelemetryEventIndex.TIDNetworkKVM, new NetworkKVM { Configuration = "DefaultPort" });
                    else ClassMessage.sendMessage2WPF_Telemetry(ClassMessage.WPFTelemetryEventIndex.TIDNetworkKVM, new NetworkKVM { Configuration = "NonDefaultPort" });
                }
                networkuserSettings._UserNetworkKVMOutgoingPort = port;
                return storeDDMNetworkUserSettings();
            }
        }

        /// <summary>
        /// Same flow; "5568" is the value reported as DefaultPort for content transfer.
        /// </summary>
        public static Boolean setUserContentTransferPort(String port)
        {
            lock (Lock)
            {
                if (restoreDDMNetworkUserSettings() == false)
                    return false;

                if (ProgramDataHandler.GetSystmService())
                    return false;

                if (networkuserSettings._UserContentTransferPort.Equals(port) == false)
                {
                    if (port.Equals("5568")) ClassMessage.sendMessage2WPF_Telemetry(ClassMessage.WPFTelemetryEventIndex.TIDNetworkKVM, new NetworkKVM { Configuration = "DefaultPort" });
                    else ClassMessage.sendMessage2WPF_Telemetry(ClassMessage.WPFTelemetryEventIndex.TIDNetworkKVM, new NetworkKVM { Configuration = "NonDefaultPort" });
                }
                networkuserSettings._UserContentTransferPort = port;
                return storeDDMNetworkUserSettings();
            }
        }

        /// <summary>
        /// Only "disable", "on" and "off" send telemetry; any other changed value sends none but is
        /// still mirrored to ddm.ini. The ini copy is written only on a change, and it is what the
        /// constructor reads when defaults are rebuilt.
        /// </summary>
        public static Boolean setNetworkKVMAutoConnect(String feature)
        {
            lock (Lock)
            {
                if (restoreDDMNetworkUserSettings() == false)
                    return false;

                if (ProgramDataHandler.GetSystmService())
                    return false;

                if (networkuserSettings._UserNetworkKVMAutoConnect.Equals(feature) == false)
                {
                    if (feature.Equals("disable")) ClassMessage.sendMessage2WPF_Telemetry(ClassMessage.WPFTelemetryEventIndex.TIDNetworkKVM, new NetworkKVM { Configuration = "AutoResumeDisable" });
                    else if (feature.Equals("on")) ClassMessage.sendMessage2WPF_Telemetry(ClassMessage.WPFTelemetryEventIndex.TIDNetworkKVM, new NetworkKVM { Configuration = "AutoResumeOn" });
                    else if (feature.Equals("off")) ClassMessage.sendMessage2WPF_Telemetry(ClassMessage.WPFTelemetryEventIndex.TIDNetworkKVM, new NetworkKVM { Configuration = "AutoResumeOff" });

                    IniFile ini = new IniFile(Path.Combine(ProgramDataHandler.ProgramDataRootPth, "ddm.ini"));
                    ini.Write("NetworkKVMAutoConnect", feature, "Run");
                }

                networkuserSettings._UserNetworkKVMAutoConnect = feature;
                return storeDDMNetworkUserSettings();
            }
        }

        /// <summary>
        /// Follows the auto-connect setter: telemetry for "disable", "on" and "off" only, and the
        /// ini key rewritten only when the value changes.
        /// </summary>
        public static Boolean setNetworkKVMContentTransfer(String feature)
        {
            lock (Lock)
            {
                if (restoreDDMNetworkUserSettings() == false)
                    return false;

                if (ProgramDataHandler.GetSystmService())
                    return false;

                if (networkuserSettings._UserNetworkKVMContentTransfer.Equals(feature) == false)
                {
                    if (feature.Equals("disable")) ClassMessage.sendMessage2WPF_Telemetry(ClassMessage.WPFTelemetryEventIndex.TIDNetworkKVM, new NetworkKVM { Configuration = "FileTransferDisable" });
                    else if (feature.Equals("on")) ClassMessage.sendMessage2WPF_Telemetry(ClassMessage.WPFTelemetryEventIndex.TIDNetworkKVM, new NetworkKVM { Configuration = "FileTransferOn" });
                    else if (feature.Equals("off")) ClassMessage.sendMessage2WPF_Telemetry(ClassMessage.WPFTelemetryEventIndex.TIDNetworkKVM, new NetworkKVM { Configuration = "FileTransferOff" });

                    IniFile ini = new IniFile(Path.Combine(ProgramDataHandler.ProgramDataRootPth, "ddm.ini"));
                    ini.Write("NetworkKVMContentTransfer", feature, "Run");
                }
                
                networkuserSettings._UserNetworkKVMContentTransfer = feature;
                return storeDDMNetworkUserSettings();
            }
        }

        /// <summary>
        /// "off" reports Disable and every other changed value reports Enable; nothing is written
        /// to ddm.ini here, though the constructor seeds this field from the RunOnce section.
        /// </summary>
        public static Boolean setNetworkKVMDefaultOn(String feature)
        {
            lock (Lock)
            {
                if (restoreDDMNetworkUserSettings() == false)
                    return false;

                if (ProgramDataHandler.GetSystmService())
                    return false;

                if (networkuserSettings._UserNetworkKVMDefaultOn.Equals(feature) == false)
                {
                    if (feature.Equals("off")) ClassMessage.sendMessage2WPF_Telemetry(ClassMessage.WPFTelemetryEventIndex.TIDNetworkKVM, new NetworkKVM { Configuration = "Disable" });
                    else ClassMessage.sendMessage2WPF_Telemetry(ClassMessage.WPFTelemetryEventIndex.TIDNetworkKVM, new NetworkKVM { Configuration = "Enable" });
                }

                networkuserSettings._UserNetworkKVMDefaultOn = feature;
                return storeDDMNetworkUserSettings();
            }
        }

        public static String NetworkKVMOn
        {
            get
            {
                lock (Lock)
                {
                    if (restoreDDMNetworkUserSettings() == false)
                        return "";
                    return networkuserSettings._NetworkKVMOn;
                }
            }
        }

        /// <summary>
        /// Sends no telemetry and stores even when the value is unchanged.
        /// </summary>
        public static Boolean setNetworkKVMOn(Boolean enable)
        {
            lock (Lock)
            {
                if (restoreDDMNetworkUserSettings() == false)
                    return false;

                if (ProgramDataHandler.GetSystmService())
                    return false;

                networkuserSettings._NetworkKVMOn = enable ? "on" : "off";
                return storeDDMNetworkUserSettings();
            }
        }

        public static String NetworkKVMFeature
        {
            get
            {
                lock (Lock)
                {
                    if (restoreDDMNetworkUserSettings() == false)
                        return "";
                    return networkuserSettings._NetworkKVMFeature;
                }
            }
        }

        /// <summary>
        /// Returns the cached list itself, not a copy; changes made through it alter the cache but
        /// reach the file only when something next stores.
        /// </summary>
        public static List<String> NetworkKVMMonitorList
        {
            get
            {
                lock (Lock)
                {
                    if (restoreDDMNetworkUserSettings() == false)
                        return new List<String>();
                    return networkuserSettings._NetworkKVMMonitorList;
                }
            }
        }
        #endregion

        #region Add & Clear EDID list
        /// <summary>
        /// Normalizes before locking: "  Torritix ab12 " becomes "AB12". Empty names, before or
        /// after stripping the prefix, are rejected.
        /// </summary>
        public static Boolean addNetworkKVMMonitorList(String modelName)
        {
            // Checked before loading, so in the system service this call never triggers the first
            // load.
            if (ProgramDataHandler.GetSystmService())
                return false;
            else if (String.IsNullOrEmpty(modelName))
                return false;

            modelName = modelName.Trim();
            modelName = modelName.ToUpper();
            String torritix = "TORRITIX";
            if (modelName.StartsWith(torritix))
                modelName = modelName.Substring(torritix.Length);

            modelName = modelName.Trim();
            if (String.IsNullOrEmpty(modelName))
                return false;

            lock (Lock)
            {
                if (restoreDDMNetworkUserSettings() == false)
                    return false;

                try
                {
                    // A name already present returns true without rewriting the file, so repeated
                    // adds leave a single entry.
                    if (networkuserSettings._NetworkKVMMonitorList.Contains(modelName))
                        return true;

                    networkuserSettings._NetworkKVMMonitorList.Add(modelName);
                    return storeDDMNetworkUserSettings();
                }
                catch
                {
                }
                // Reached when the list operations throw; the exception is dropped and false
                // returned.
                return false;
            }

        }

        /// <summary>
        /// Empties the cached list and rewrites the file; here the load comes before the
        /// system-service check.
        /// </summary>
        public static Boolean clearNetworkKVMMonitorList()
        {
            lock (Lock)
            {
                if (restoreDDMNetworkUserSettings() == false)
                    return false;
                if (ProgramDataHandler.GetSystmService())
                    return false;
                try
                {
                    networkuserSettings._NetworkKVMMonitorList.Clear();
                    return storeDDMNetworkUserSettings();
                }
                catch
                {
                }
                return false;
            }
        }
        #endregion

        #region Import & Export
        /// <summary>
        /// Fills the caller's variable from the file, not the cache, when it is null; a non-null
        /// argument returns true unchanged. An upgrade or defaults built on the way are still
        /// written to the file.
        /// </summary>
        public static Boolean getUserSettings(ref DDMNetworkUserSettings usersettings)
        {
            lock (Lock)
            {
                return restoreDDMNetworkUserSettings(ref usersettings);
            }
        }

        /// <summary>
        /// Writes the settings encrypted, in the same form restore reads; it also replaces the
        /// cached instance.
        /// </summary>
        public static Boolean importUserSettings(DDMNetworkUserSettings settings)
        {
            lock (Lock)
            {
                try
                {
                    if (!MISCLibrary.IsSymbolic(filePath))
                    {
                        byte[] buffResult = Encoding.UTF8.GetBytes(NewtonsoftJson.JsonConvert.SerializeObject(settings));
                        if (!EncryptStoreUserSettings(buffResult, filePath))
                            return false;
                        // The cache is replaced only after the write succeeds, so a failed import
                        // leaves the previous settings in memory.
                        networkuserSettings = settings;
                        return true;
                    }
                    else
                    {
                        Logger.LogLine(LogLevel.Official, "EncryptStoreUserSettings fail." + filePath + "is Symbolic.");
                    }
                }
                catch (Exception e) { Logger.LogLine(LogLevel.Debug, "importUserSettings Exception:" + e.ToString()); }
                return false;
            }
        }
        #endregion

    };
}
