/*
 * Keeps the network KVM settings as one lazily loaded, process-wide object stored as encrypted
 * JSON in the user profile directory. Every public accessor takes the static Lock and calls
 * restoreDDMNetworkKVMSettings to load the object once, either from the file or from defaults
 * seeded by ddm.ini when the file is missing or cannot be decrypted and parsed. It then reads a
 * field, or changes one and rewrites the whole object through storeDDMNetworkKVMSettings and
 * EncryptStoreUserSettings. Port and feature string properties instead resolve from
 * DDMNetworkAppSettings, then DDMNetworkUserSettings, then the constants here. RecentCluster and
 * RecentClusterClient hold remembered clusters inside that object.
 */
using System;
using System.IO;
using System.Data;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Text;

namespace DorreTia.Utility
{
    /// <summary>
    /// One remembered client of a cluster, kept as plain data in RecentCluster.RecentClusterClients
    /// and serialized with the rest of the settings object.
    /// </summary>
    public class RecentClusterClient
    {
        public string ClientId { get; set; }
        public string SystemClientId { get; set; }        
        public string ClientName { get; set; }
        public string Ip { get; set; }
        public string OS { get; set; }
        public int InputSource { get; set; }
        public int Position { get; set; }
        public int MonitorAmount { get; set; }
        public bool autoConnectFeature { get; set; }
        public bool contentTransferFeature { get; set; }

        public RecentClusterClient(string clientid, string systemclientid, string name, string ip, string os, int input, int pos, int amount, bool autoconnect, bool contenttransfer)
        {
            ClientId = clientid;
            SystemClientId = systemclientid;
            ClientName = name;
            Ip = ip;
            OS = os;
            InputSource = input;
            Position = pos;
            MonitorAmount = amount;
            autoConnectFeature = autoconnect;
            contentTransferFeature = contenttransfer;
        }
    }

    /// <summary>
    /// A remembered cluster with its own auto-connect and content-transfer flags. The constructor
    /// starts it with an empty client list, and ClusterTimestamp holds Unix seconds when refreshed
    /// by setNetworkKVMAutoConnect or setNetworkKVMContentTransfer.
    /// </summary>
    public class RecentCluster
    {
        public string ClusterId { get; set; }
        public string ClusterName { get; set; }
        public bool AutoConnect { get; set; }
        public bool ContentTransfer { get; set; }
        public List<RecentClusterClient> RecentClusterClients { get; set; }
        public long ClusterTimestamp { get; set; }
        public string preferMonitor { get; set; }

        public RecentCluster(string id, string name, bool autoconnect, bool contenttranster, long clustertimestamp, string preferMonitor)
        {
            ClusterId = id;
            ClusterName = name;
            AutoConnect = autoconnect;
            ContentTransfer = contenttranster;
            RecentClusterClients = new List<RecentClusterClient>();
            ClusterTimestamp = clustertimestamp;
            this.preferMonitor = preferMonitor;
        }
    }

    /// <summary>
    /// Container for the recent-cluster list, nested in the settings object so it is saved in the
    /// same encrypted file.
    /// </summary>
    public class NetworkKVMMdrcs
    {
        /// <summary>
        /// These limits are only exposed through getMaxMultiDisplaysRecentCluster and
        /// getMaxRecentClusterClient. saveRecentCluster stores a list of any length, so trimming
        /// falls to callers.
        /// </summary>
        public const int maxMultiDisplaysRecentCluster = 5;
        public const int maxRecentClusterClient = 4;
        public List<RecentCluster> RecentClusters { get; set; }
        public NetworkKVMMdrcs()
        {
            RecentClusters = new List<RecentCluster>();
        }
    }

    public class DDMNetworkKVMSettings
    {
        /// <summary>
        /// Guards every read and write of networkkvmSettings and of the file. Nested calls, such as
        /// isNetowrkKVMOn calling isNetworkKVMDisable, re-enter it on the same thread, which a C#
        /// lock allows.
        /// </summary>
        private static readonly object Lock = new object();
        /// <summary>
        /// Null means not yet loaded. Once restoreDDMNetworkKVMSettings sets it, nothing here
        /// clears it, so the file is not read again and later outside changes to the file go
        /// unseen.
        /// </summary>
        private static DDMNetworkKVMSettings networkkvmSettings = null;
        /// <summary>
        /// Path of the encrypted settings file, used by both load and save.
        /// </summary>
        private static string filePath = ProgramDataHandler.UserProfilePth + "\\NetworkKVMSettings";

        /// <summary>
        /// Fallback values for the port and feature properties below, used when neither app nor
        /// user settings give a non-empty value.
        /// </summary>
        public const string _NetworkKVMPort = "5567";
        public const string _NetworkKVMOutgoingPort = "5566";
        public const string _ContentTransferPort = "5568";
        public const string _ContentTransfer = "on";
        public const string _AutoConnect = "on";
        public const string _DefaultOn = "on";

        /// <summary>
        /// Schema version; new default objects get
        /// DDMNetworkKVMSettingsVersionControl.NewestVersion.
        /// </summary>
        public double Version { get; set; }

        public bool FeatureNetworkKVM { get; set; }
        public bool NetworkKVMOn { get; set; }
        public bool NetworkKVMHintShowed { get; set; }
        public NetworkKVMMdrcs NetworkKVMMdrcs { get; set; }

        public string NetworkKVMAcceptPinTime { get; set; }

        public string NetworkKVMKeyExpiryDate { get; set; }

        public bool NetworkKVMDisableAutoConnectFeature { get; }
        public bool NetworkKVMDisableContentTransferFeature { get; }

        public bool NetworkKVMSuspendedForUSBKVM { get; set; }

        /// <summary>
        /// Json.NET builds deserialized objects through this constructor, so the ddm.ini defaults
        /// below are computed first and then overwritten by values the JSON carries for settable
        /// properties. The same constructor makes the default object when no usable file exists.
        /// Example: a ddm.ini Run value of "1" gives FeatureNetworkKVM true, and any other value
        /// gives false.
        /// </summary>
        [JsonConstructor]
        private DDMNetworkKVMSettings(double ver)
        {
            this.Version = ver;
            String programDataDir = ProgramDataHandler.ProgramDataRootPth;
            String filename = Path.Combine(programDataDir, "ddm.ini");
            IniFile ini = new IniFile(filename);
            // Only the exact strings "1" and "on" turn these flags on; any other value, including
            // different casing, leaves them false.
            string NetworkKVMPreviewEnable = ini.Read("InstallFeature", "Run").ToString();
            this.FeatureNetworkKVM = NetworkKVMPreviewEnable == "1" ? true : false;
            string NetworkKVMEnable = ini.Read("NetworkKVM", "RunOnce").ToString();
            this.NetworkKVMOn = NetworkKVMEnable == "on" ? true : false;
            // Defaults: not suspended, an empty recent-cluster container, and the hint marked as
            // already shown.
            this.NetworkKVMSuspendedForUSBKVM = false;
            NetworkKVMMdrcs = new NetworkKVMMdrcs();
            this.NetworkKVMHintShowed = true;
        }

        /// <summary>
        /// Loads the shared instance into the static field; callers must hold Lock.
        /// </summary>
        private static bool restoreDDMNetworkKVMSettings()
        {
            // Passes the static field by ref, so the overload's assignments land on the shared
            // instance.
            return restoreDDMNetworkKVMSettings(ref networkkvmSettings);
        }

        /// <summary>
        /// Returns true at once when networkkvmSettings is already non-null. A file is used only if
        /// it exists, is not a symbolic link and is at least 4 bytes long. If decryption or parsing
        /// throws, the error is logged and a fresh default object replaces it and is written back,
        /// so a damaged file gets overwritten. Returns false only when something outside the inner
        /// block throws, such as reading ddm.ini for the default object.
        /// </summary>
        private static bool restoreDDMNetworkKVMSettings(ref DDMNetworkKVMSettings networkkvmSettings)
        {
            if (networkkvmSettings != null)
                return true;

            try
            {
                if (File.Exists(filePath) && !MISCLibrary.IsSymbolic(filePath, true))
                {
                    uint fromFileCheckSum;
                    int Length = (int)(new FileInfo(filePath)).Length;
                    // Files shorter than 4 bytes skip parsing and fall through to the defaults
                    // below.
                    if (Length >= 4)
                    {
                        byte[] Bytes = File.ReadAllBytes(filePath);
                        fromFileCheckSum = DDMSettings.calCheckSum(Bytes, Length - sizeof(uint));
                        try
                        {
                            // Decrypts the whole file content with the AES key from the key
                            // container, then parses it as UTF-8 JSON.
                            var key = TryCacheLogger.GetAESKeyFromKeyContainer();
                            Bytes = TryCacheLogger.Decrypt(Bytes, key);
                            string dewAppJsonSettingString = Encoding.UTF8.GetString(Bytes, 0, Bytes.Length);
                            networkkvmSettings = JsonConvert.DeserializeObject<DDMNetworkKVMSettings>(dewAppJsonSettingString);
                            return true;
                        }
                        catch (Exception) {
                            Logger.LogLine(LogLevel.Debug, "restoreDDMNetworkKVMSettings checksum error");
                        }
                    }
                }

                // Reached when the file is absent, a symbolic link, too short, or failed to
                // decrypt or parse. The new defaults are written at once unless the path is a
                // symbolic link.
                networkkvmSettings = new DDMNetworkKVMSettings(DDMNetworkKVMSettingsVersionControl.NewestVersion);

                byte[] retBytes = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(networkkvmSettings));
                EncryptStoreUserSettings(retBytes, filePath);
                return true;
            }
            catch (Exception ex) {
                Logger.LogLine(LogLevel.Debug, "restoreDDMNetworkKVMSettings Exception:" + ex.ToString());
            }
            return false;
        }

        /// <summary>
        /// Serializes the entire shared object and rewrites the file. It reads networkkvmSettings
        /// directly, so the caller must hold Lock and have restored first.
        /// </summary>
        private static bool storeDDMNetworkKVMSettings()
        {
            try
            {
                byte[] retBytes = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(networkkvmSettings));
                EncryptStoreUserSettings(retBytes, filePath);
                return true;
            }
            catch(Exception ex)
            {
                Logger.LogLine(LogLevel.Debug, "storeDDMNetworkKVMSettings Exception:" + ex.ToString());
            }            
            return false;
        }

        /// <summary>
        /// Accepts 1024 to 49151 inclusive. For example, 1023 and 49152 fail, and the default 5567
        /// passes.
        /// </summary>
        public static bool CheckNetworkKVMPortValid(int port)
        {
            if (port < 1024 || port > 49151)
                return false;
            return true;
        }
        /// <summary>
        /// True only when the app-level NetworkKVM value is exactly "disable" under string.Equals,
        /// which is case-sensitive. A failed load or an empty value yields false.
        /// </summary>
        public static bool isNetworkKVMDisable()
        {
            lock (Lock)
            {
                if (!restoreDDMNetworkKVMSettings())
                    return false;

                if (!string.IsNullOrEmpty(DDMNetworkAppSettings.NetworkKVM))
                    return DDMNetworkAppSettings.NetworkKVM.Equals("disable");

                return false;
            }
        }

        /// <summary>
        /// The ddm.ini-derived FeatureNetworkKVM is overridden by the user-level NetworkKVMFeature
        /// when that is non-empty, with "1" meaning enabled. The result is cached in memory but not
        /// stored to the file. Example: ini Run "1" with user feature "0" gives false.
        /// </summary>
        public static bool isNetworkKVMEnable()
        {
            lock (Lock)
            {
                if (!restoreDDMNetworkKVMSettings())
                    return false;

                bool enable = networkkvmSettings.FeatureNetworkKVM;
                if (!string.IsNullOrEmpty(DDMNetworkUserSettings.NetworkKVMFeature))
                    enable = DDMNetworkUserSettings.NetworkKVMFeature.Equals("1");

                networkkvmSettings.FeatureNetworkKVM = enable;
                return networkkvmSettings.FeatureNetworkKVM;
            }
        }

        /// <summary>
        /// Checks in order: suspension for USB KVM, then the app-level disable, and only then the
        /// stored on flag. Either of the first two forces false whatever NetworkKVMOn holds.
        /// </summary>
        public static bool isNetowrkKVMOn()
        {
            lock (Lock)
            {
                if (!restoreDDMNetworkKVMSettings())
                    return false;
                if (networkkvmSettings.NetworkKVMSuspendedForUSBKVM == true)
                    return false;
                if (isNetworkKVMDisable())
                    return false;
                return networkkvmSettings.NetworkKVMOn;
            }
        }

        /// <summary>
        /// The setters share one pattern: load, change one field, rewrite the whole file. They
        /// return false when the load fails or when storeDDMNetworkKVMSettings catches an
        /// exception.
        /// </summary>
        public static bool setNetowrkKVMSuspendForUSBKVM(bool enable)
        {
            lock (Lock)
            {
                if (!restoreDDMNetworkKVMSettings())
                    return false;
                networkkvmSettings.NetworkKVMSuspendedForUSBKVM = enable;
                return storeDDMNetworkKVMSettings();
            }
        }

        public static bool setNetowrkKVMOn(bool enable)
        {
            lock (Lock)
            {
                if (!restoreDDMNetworkKVMSettings())
                    return false;
                networkkvmSettings.NetworkKVMOn = enable;
                return storeDDMNetworkKVMSettings();
            }
        }

        /// <summary>
        /// A newly created settings object starts with true; a failed load also returns false.
        /// </summary>
        public static bool isNetworkKVMHintShowed()
        {
            lock (Lock)
            {
                if (!restoreDDMNetworkKVMSettings())
                    return false;
                return networkkvmSettings.NetworkKVMHintShowed;
            }
        }

        public static bool setNetworkKVMHintShowed(bool enable)
        {
            lock (Lock)
            {
                if (!restoreDDMNetworkKVMSettings())
                    return false;
                networkkvmSettings.NetworkKVMHintShowed = enable;
                return storeDDMNetworkKVMSettings();
            }
        }

        public static int getMaxMultiDisplaysRecentCluster()
        {
            return NetworkKVMMdrcs.maxMultiDisplaysRecentCluster;
        }

        public static int getMaxRecentClusterClient()
        {
            return NetworkKVMMdrcs.maxRecentClusterClient;
        }

        /// <summary>
        /// Returns a new list holding the same RecentCluster objects. Adding or removing entries
        /// does not affect the stored list, but changing a cluster's fields changes the shared
        /// instance and is saved by the next store. Returns null only when the load fails.
        /// </summary>
        public static List<RecentCluster> getRecentClusters()
        {
            lock (Lock)
            {
                if (!restoreDDMNetworkKVMSettings())
                    return null;
                return networkkvmSettings.getRecentClustersInternal();
            };
        }

        /// <summary>
        /// Reads the shared static instance rather than this object. Re-entering Lock from a caller
        /// that already holds it is allowed.
        /// </summary>
        private List<RecentCluster> getRecentClustersInternal()
        {
            lock (Lock)
            {
                if (!restoreDDMNetworkKVMSettings())
                    return null;
                // A null stored list becomes an empty list instead of null.
                return networkkvmSettings.NetworkKVMMdrcs.RecentClusters == null ? new List<RecentCluster>() : new List<RecentCluster>
                (networkkvmSettings.NetworkKVMMdrcs.RecentClusters);
            }
        }

        public static bool saveRecentCluster(List<RecentCluster> recentClusters)
        {
            lock (Lock)
            {
                if (!restoreDDMNetworkKVMSettings())
                    return false;
                // Stores a copy of the list, so later changes to the caller's list are not saved.
                // Null clears the list, and no length limit is applied.
                networkkvmSettings.NetworkKVMMdrcs.RecentClusters = recentClusters == null ? new List<RecentCluster>() : new List<RecentCluster>(recentClusters);
                return storeDDMNetworkKVMSettings();
            }
        }

        /// <summary>
        /// This and the following properties resolve in order: a non-empty app setting, else a
        /// non-empty user setting, else the constant. Example: an empty app value and a user value
        /// of "6000" give "6000"; both empty give "5566". None of them touch the file.
        /// </summary>
        public static string NetworkKVMOutgoingPort
        {
            get
            {
                lock (Lock)
                {
                    if (!string.IsNullOrEmpty(DDMNetworkAppSettings.AppNetworkKVMOutgoingPort))
                        return DDMNetworkAppSettings.AppNetworkKVMOutgoingPort;

                    if (!string.IsNullOrEmpty(DDMNetworkUserSettings.UserNetworkKVMOutgoingPort))
                        return DDMNetworkUserSettings.UserNetworkKVMOutgoingPort;

                    return _NetworkKVMOutgoingPort;
                }
            }
        }

        public static string NetworkKVMPort
        {
            get
            {
                lock (Lock)
                {
                    if (!string.IsNullOrEmpty(DDMNetworkAppSettings.AppNetworkKVMPort))
                        return DDMNetworkAppSettings.AppNetworkKVMPort;

                    if (!string.IsNullOrEmpty(DDMNetworkUserSettings.UserNetworkKVMPort))
                        return DDMNetworkUserSettings.UserNetworkKVMPort;

                    return _NetworkKVMPort;
                }
            }
        }

        public static string ContentTransferPort
        {
            get
            {
                lock (Lock)
                {
                    if (!string.IsNullOrEmpty(DDMNetworkAppSettings.AppContentTransferPort))
                        return DDMNetworkAppSettings.AppContentTransferPort;

                    if (!string.IsNullOrEmpty(DDMNetworkUserSettings.UserContentTransferPort))
                        return DDMNetworkUserSettings.UserContentTransferPort;

                    return _ContentTransferPort;
                }
            }
        }

        public static string NetworkKVMContentTransfer
        {
            get
            {
                lock (Lock)
                {
                    if (!string.IsNullOrEmpty(DDMNetworkAppSettings.AppContentTransfer))
                        return DDMNetworkAppSettings.AppContentTransfer;

                    if (!string.IsNullOrEmpty(DDMNetworkUserSettings.UserContentTransfer))
                        return DDMNetworkUserSettings.UserContentTransfer;

                    return _ContentTransfer;
                }
            }
        }

        public static string NetworkKVMAutoConnect
        {
            get
            {
                lock (Lock)
                {
                    if (!string.IsNullOrEmpty(DDMNetworkAppSettings.AppAutoConnect))
                        return DDMNetworkAppSettings.AppAutoConnect;

                    if (!string.IsNullOrEmpty(DDMNetworkUserSettings.UserAutoConnect))
                        return DDMNetworkUserSettings.UserAutoConnect;

                    return _AutoConnect;
                }
            }
        }

        public static string NetworkKVMDefaultOn
        {
            get
            {
                lock (Lock)
                {
                    if (!string.IsNullOrEmpty(DDMNetworkAppSettings.AppDefaultOn))
                        return DDMNetworkAppSettings.AppDefaultOn;

                    if (!string.IsNullOrEmpty(DDMNetworkUserSettings.UserDefaultOn))
                        return DDMNetworkUserSettings.UserDefaultOn;

                    return _DefaultOn;
                }
            }
        }

        /// <summary>
        /// Returns the stored string as is. It is null both when unset and when the load fails.
        /// </summary>
        public static string getMultiDisplaysAcceptPinTime()
        {
            lock (Lock)
            {
                if (!restoreDDMNetworkKVMSettings())
                    return null;
                return networkkvmSettings.NetworkKVMAcceptPinTime;
            };
        }

        public static bool setMultiDisplaysAcceptPinTime(string nextTime)
        {
            lock (Lock)
            {
                if (!restoreDDMNetworkKVMSettings())
                    return false;
                networkkvmSettings.NetworkKVMAcceptPinTime = nextTime;
                return storeDDMNetworkKVMSettings();
            }
        }

        /// <summary>
        /// Encrypts with TryCacheLogger.Encrypt and overwrites the whole file. Writing is skipped
        /// and logged when the path is a symbolic link, and exceptions are logged and turned into
        /// false.
        /// </summary>
        private static bool EncryptStoreUserSettings(byte[] content, string filename) {
            try
            {
                if (!MISCLibrary.IsSymbolic(filePath, true)) {
                    content = TryCacheLogger.Encrypt(content);
                    File.WriteAllBytes(filePath, content);
                    return true;
                }
                Logger.LogLine(LogLevel.Official, "EncryptStoreUserSettings fail."+filePath+"is Symbolic.");
            }
            catch (Exception e) {
                Logger.LogLine(LogLevel.Official, "EncryptStoreUserSettings Exception.");
                Logger.LogLine(LogLevel.Debug, "EncryptStoreUserSettings Exception:" + e.ToString());
            }
            return false;
        }

        /// <summary>
        /// An opaque stored string, like the pin time: null when unset or when the load fails.
        /// </summary>
        public static string getAuthenticationKeyExpiryDate()
        {
            lock (Lock)
            {
                if (!restoreDDMNetworkKVMSettings())
                    return null;
                return networkkvmSettings.NetworkKVMKeyExpiryDate;
            };
        }

        public static bool setAuthenticationKeyExpiryDate(string nextDate)
        {
            lock (Lock)
            {
                if (!restoreDDMNetworkKVMSettings())
                    return false;
                networkkvmSettings.NetworkKVMKeyExpiryDate = nextDate;
                return storeDDMNetworkKVMSettings();
            }
        }

        /// <summary>
        /// "on" sets and "off" clears AutoConnect on every remembered cluster, as judged by
        /// Extensions.IsEquals; any other value leaves the flags alone. Each cluster's timestamp is
        /// set to the current Unix time in seconds either way. The copy from
        /// getRecentClustersInternal shares its cluster objects with the stored list, so these
        /// edits reach the object that storeDDMNetworkKVMSettings writes.
        /// </summary>
        public static bool setNetworkKVMAutoConnect(string NetworkKVMAutoConnectEnable)
        {
            lock (Lock)
            {
                if (!restoreDDMNetworkKVMSettings())
                    return false;
                
                List<RecentCluster> recentClusters = networkkvmSettings.getRecentClustersInternal();

                // Only a failed load returns null here, and the restore above already succeeded,
                // so this branch returns true without saving.
                if (recentClusters == null)
                {
                    return true;
                }

                foreach (RecentCluster rcl in recentClusters)
                {
                    if (Extensions.IsEquals(NetworkKVMAutoConnectEnable, "on"))
                        rcl.AutoConnect = true;
                    else if (Extensions.IsEquals(NetworkKVMAutoConnectEnable, "off"))
                        rcl.AutoConnect = false;

                    // A DateTimeOffset built from local time still yields the correct Unix
                    // seconds, so the same instant gives the same value in any time zone.
                    rcl.ClusterTimestamp = new DateTimeOffset(DateTime.Now).ToUnixTimeSeconds();
                }

                return storeDDMNetworkKVMSettings();
            }
        }

        /// <summary>
        /// Mirrors setNetworkKVMAutoConnect for ContentTransfer, including the timestamp refresh
        /// for values other than "on" and "off".
        /// </summary>
        public static bool setNetworkKVMContentTransfer(string NetworkKVMContentTransferEnable)
        {
            lock (Lock)
            {
                if (!restoreDDMNetworkKVMSettings())
                    return false;

                List<RecentCluster> recentClusters = networkkvmSettings.getRecentClustersInternal();

                if (recentClusters == null)
                {
                    return true;
                }

                foreach (RecentCluster rcl in recentClusters)
                {
                    if (Extensions.IsEquals(NetworkKVMContentTransferEnable, "on"))
                        rcl.ContentTransfer = true;
                    else if (Extensions.IsEquals(NetworkKVMContentTransferEnable, "off"))
                        rcl.ContentTransfer = false;

                    rcl.ClusterTimestamp = new DateTimeOffset(DateTime.Now).ToUnixTimeSeconds();
                }

                return storeDDMNetworkKVMSettings();
            }
        }
    }
}
