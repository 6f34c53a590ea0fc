/*
 * Supplies the settings the seamless KVM layer reads through ISKvmSettings, drawing them from the
 * registry, WMI, app-wide setting stores and a per-monitor NetworkKvmSetting object. Most
 * per-monitor members go through GetSetting, which looks up the setting object for the monitor the
 * system manager currently reports, on every call, and yields null when that fails. In that case
 * getters fall back to defaults and setters do nothing. Client identities come from a machine id
 * taken from the registry, then WMI, then a random GUID, and are hashed with SHA-256. Port and
 * feature-flag getters check the stored strings and substitute fixed defaults when they are
 * invalid, and several members branch on whether the process runs as the system service.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using SeamlessKVM;
using DorreTia.Utility;
using DorreTia;
using System.IO;
using System.Security.Cryptography;
using SeamlessKVM.Common;
using DorreTia.Monitor;
using DDMextension.Utility;
using DorreTia.UISetting;
using System.Management;
using Microsoft.Win32;

namespace DDMextension.SeamlessKVM
{
    public class DDMSKvmSettings : ISKvmSettings
    {
        /// <summary>
        /// Held only so the getter can return it; the setter refuses null, so once a manager is
        /// assigned it cannot be cleared through this property.
        /// </summary>
        private IDisplayRecentClusterManager _recentClustersManager;
        private static string KEY_SKVM_LOCAL_ID = "NetworkKvmLocalId";
        /// <summary>
        /// Per-user client id: a stored value is returned as is; otherwise a machine id and the
        /// current user name are hashed, and the hash is written back so later reads take the fast
        /// path.
        /// </summary>
        public string LocalClientId
        {
            get
            {
                try
                {
                    // A non-empty stored value wins outright and is not re-validated or re-hashed.
                    string clientId = DorreTia.Utility.RegistryHandler.ReadRegistry("", KEY_SKVM_LOCAL_ID, "") as string;

                    if (!string.IsNullOrEmpty(clientId))
                    {
                        return clientId;
                    }
                    else
                    {
                        Logger.LogLine(DorreTia.LogLevel.Info, "LocalClientId is not in registry. Create and write it.");
                        // Read machine id from registry first.
                        string machineId = GetMachineIdFromReg();
                        // Registry machine id is tried first; WMI is queried only when the
                        // registry gives nothing.
                        if (string.IsNullOrEmpty(machineId))
                        {
                            // Up to three immediate WMI attempts with no delay between them; the
                            // loop stops at the first non-empty id.
                            for (int i = 0; i < 3; i++)
                            {
                                // Retrieve the machine ID using UUID from Win32_ComputerSystemProduct
                                machineId = GetMachineId();
                                if (string.IsNullOrEmpty(machineId))
                                {
                                    Logger.LogLine(DorreTia.LogLevel.Info, $"LocalClientId: null or empty machineId. Get again {i}");
                                }
                                else
                                {
                                    Logger.LogLine(DorreTia.LogLevel.Info, $"LocalClientId: machineId is got");
                                    // We got machine ID
                                    break;
                                }
                            }
                        }

                        // Reached when both the registry and all three WMI attempts came back
                        // empty.
                        if (string.IsNullOrEmpty(machineId))
                        {
                            // could not get any machine ID
                            machineId = Guid.NewGuid().ToString();
                            machineId = machineId.Trim(new char[] { '{', '}', ' ' });
                            Logger.LogLine(DorreTia.LogLevel.Info, $"LocalClientId: still null or empty machineId. Generate a random guid");
                        }
                        
                        // Example: machine id "12-34" and user "ann" give raw "12-34-ann", whose
                        // 64-character hex SHA-256 digest is the client id.
                        string rawClientId = machineId + "-" + GetCurrentUsername();
                        string hashClientId = ComputeSha256Hash(rawClientId);
                        // Persisting the hash keeps the id stable across calls; this matters most
                        // when a random GUID was used, since a new GUID would otherwise produce a
                        // different id every time.
                        DorreTia.Utility.RegistryHandler.WriteRegistry("", KEY_SKVM_LOCAL_ID, hashClientId);

                        return hashClientId;
                    }
                }
                catch (Exception e)
                {
                    // Any exception, including a failed registry write, ends in an empty id;
                    // nothing is stored, so the next read runs the whole derivation again.
                    Logger.LogLine(DorreTia.LogLevel.Info, "Get client ID failed: " + e.Message);
                }
                return string.Empty;
            }
        }

        /// <summary>
        /// Machine-wide client id with no user name mixed in, resolved in three steps and never
        /// written back, so each read repeats the lookup.
        /// </summary>
        public string LocalSystemClientId
        {
            get
            {
                try
                {
                    string regLocation = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\DDPMW-NKVM";
                    using (RegistryKey regKey = Registry.LocalMachine.OpenSubKey(regLocation))
                    {
                        if (regKey != null)
                        {
                            object machineId = regKey.GetValue("SystemClientID");
                            // Only a non-empty string value is accepted; values of other registry
                            // types are ignored and the next source is tried.
                            if (machineId != null && machineId is string && !string.IsNullOrEmpty(machineId as string))
                            {
                                string desktopMachineId = string.Format("{0}", machineId);
                                // SystemClientID is returned unhashed with surrounding braces and
                                // spaces removed, e.g. "{12-34}" becomes "12-34".
                                return desktopMachineId.Trim(new char[] { '{', '}', ' ' });
                            }
                        }
                    }
                    // If SystemClientID is empty
                    // Read machine id from registry
                    string machineIdFromReg = GetMachineIdFromReg();
                    if (!string.IsNullOrEmpty(machineIdFromReg))
                    {
                        Logger.LogLine(DorreTia.LogLevel.Info, $"SystemClientID is not in registry. Get machind id from registry. SystemClientID is from the hash of machind id");
                        // Unlike LocalClientId, only the machine id is hashed, so every user on
                        // the machine gets the same value.
                        string hashClientId = ComputeSha256Hash(machineIdFromReg);
                        return hashClientId;
                    }

                    // If machine is still empty
                    // Read machine id from WMI
                    string machineIdFromWMI = GetMachineId();
                    if (!string.IsNullOrEmpty(machineIdFromWMI))
                    {
                        Logger.LogLine(DorreTia.LogLevel.Info, $"SystemClientID and MachineId are not in registry. Get machind id from WMI. SystemClientID is from the hash of machind id");
                        var hashClientId = ComputeSha256Hash(machineIdFromWMI);
                        return hashClientId;
                    }
                }
                catch (Exception e)
                {
                    Logger.LogLine(DorreTia.LogLevel.Info, "Get system client ID failed: " + e.Message);
                }
                // Returned when every source is empty or an exception was caught.
                return string.Empty;
            }
        }

        public string LogFolder
        {
            get
            {
                // The service writes logs under the program-data root, while an ordinary user
                // process writes under the user profile path.
                if (ProgramDataHandler.GetSystmService())
                    return ProgramDataHandler.ProgramDataRootPth;
                else
                    return ProgramDataHandler.UserProfilePth;
            }
        }

        public string LogFilePrefix
        {
            get
            {
                return "DDM_NetworkKVM_";
            }
        }

        public string InstallerVersion
        {
            get
            {
                return DorreTia.Logger.InstallerVersion;
            }
        }

        public IDisplayRecentClusterManager RecentClusterManager
        {
            get
            {
                return _recentClustersManager;
            }
            set
            {
                if (value == null)
                    return;
                _recentClustersManager = value;
            }
        }

        /// <summary>
        /// Converts the caller's clusters and their clients into the stored RecentCluster shape and
        /// hands the whole list to the per-monitor setting; returns false without saving when no
        /// setting object can be found for the current monitor.
        /// </summary>
        public bool setRecentClusters(List<SkvmRecentCluster> _recentClusters)
        {
            NetworkKvmSetting setting = GetSetting();
            if (setting == null)
                return false;

            List<RecentCluster> savedRecentClusters = new List<RecentCluster>();
            foreach (SkvmRecentCluster savedrecentCluster in _recentClusters)
            {
                RecentCluster savedRecentCluster = new RecentCluster(savedrecentCluster.ClusterId, savedrecentCluster.ClusterName,
                    savedrecentCluster.AutoConnect, savedrecentCluster.ContentTransfer, savedrecentCluster.ClusterTimestamp, savedrecentCluster.ClusterPreferMonitor);
                foreach (SkvmRecentClusterClient savedrecentCluterClient in savedrecentCluster.RecentClusterClients)
                {
                    // All ten client fields are copied here, including both feature flags.
                    RecentClusterClient savedRecenctClusterClient = new RecentClusterClient(savedrecentCluterClient.ClientId, savedrecentCluterClient.SystemClientId, savedrecentCluterClient.ClientName,
                        savedrecentCluterClient.Ip, savedrecentCluterClient.OS, savedrecentCluterClient.InputSource,
                        savedrecentCluterClient.Position, savedrecentCluterClient.MonitorAmount, savedrecentCluterClient.AutoConnectFeature, savedrecentCluterClient.ContentTransferFeature);
                    savedRecentCluster.RecentClusterClients.Add(savedRecenctClusterClient);
                }
                savedRecentClusters.Add(savedRecentCluster);
            }

            // The converted list is passed in one call, so saving is all or nothing for this
            // monitor.
            setting.saveRecentCluster(savedRecentClusters);
            return true;
        }

        /// <summary>
        /// Returns null, not an empty list, when no setting object exists or it holds no cluster
        /// list, so callers must check for null.
        /// </summary>
        public List<SkvmRecentCluster> getRecentClusters()
        {
            List<SkvmRecentCluster> recentClusters = new List<SkvmRecentCluster>();
            NetworkKvmSetting setting = GetSetting();
            List<RecentCluster> multiDisplaysRecentClusters = setting?.getRecentClusters();
            if (multiDisplaysRecentClusters == null)
            {
                Logger.LogLine("[DDMSKvmSettings] multiDisplaysRecentClusters = null", DorreTia.LogLevel.Info);
                return null;
            }
            foreach (var recentCluster in multiDisplaysRecentClusters)
            {
                SkvmRecentCluster localRecentCluster = new SkvmRecentCluster(recentCluster.ClusterId, recentCluster.ClusterName,
                    recentCluster.AutoConnect,
                    recentCluster.ContentTransfer, recentCluster.ClusterTimestamp, recentCluster.preferMonitor);
                foreach (RecentClusterClient recentClusterClient in recentCluster.RecentClusterClients)
                {
                    // The read-back client is built from eight fields; the auto-connect and
                    // content-transfer feature flags written by setRecentClusters are not passed
                    // to this constructor.
                    localRecentCluster.RecentClusterClients.Add(new SkvmRecentClusterClient(recentClusterClient.ClientId, recentClusterClient.SystemClientId, recentClusterClient.ClientName,
                                        recentClusterClient.Ip, recentClusterClient.OS, recentClusterClient.InputSource,
                                        recentClusterClient.Position, recentClusterClient.MonitorAmount));
                }
                recentClusters.Add(localRecentCluster);
            }
            return recentClusters;
        }

        private bool _isRecentClusterLoaded = false;

        /// <summary>
        /// Per-monitor timestamp; the getter returns default(DateTime), i.e. DateTime.MinValue,
        /// when no setting object exists, and the setter then silently does nothing.
        /// </summary>
        public DateTime SecurityLockFeatureTime
        {
            get
            {
                NetworkKvmSetting setting = GetSetting();
                if (setting == null)
                    return new DateTime();
                return setting.getMultiDisplaysAcceptPinTime();
            }
            set
            {
                NetworkKvmSetting setting = GetSetting();
                setting?.saveMultiDisplaysAcceptPinTime(value);
            }
        }

        /// <summary>
        /// Kept app-wide when running as the system service and per monitor otherwise, so the two
        /// modes read and write different stores.
        /// </summary>
        public DateTime AuthenticationKeyExpiryDate
        {
            get
            {
                if (ProgramDataHandler.GetSystmService())
                {
                    return DDMNetworkAppSettings.AuthenticationKeyExpiryDate;
                }
                else{
                    NetworkKvmSetting setting = GetSetting();
                    // Without a per-monitor setting, default(DateTime) is returned as the expiry.
                    if (setting == null)
                        return new DateTime();
                    return setting.getAuthenticationKeyExpiryDate();
                }
            }
            set
            {
                if (ProgramDataHandler.GetSystmService())
                {
                    DDMNetworkAppSettings.setAuthenticationKeyExpiryDate(value);
                }
                else
                {
                    NetworkKvmSetting setting = GetSetting();
                    setting?.saveAuthenticationKeyExpiryDate(value);
                }
            }
        }

        public string AuthenticationUserFolder
        {
            get
            {
                if (ProgramDataHandler.GetSystmService())
                {
                    // In service mode this path is relative, not rooted in any profile, so
                    // whatever resolves it decides the base folder.
                    return Path.Combine(@"AppData", "Local", "DDPMW-NKVM", ".ssh");
                }
                else{
                    return Path.Combine(ProgramDataHandler.UserProfilePth, ".ssh");
                }
            }
        }

        /// <summary>
        /// Always under the program-data root, whichever mode the process runs in.
        /// </summary>
        public string AuthenticationSystemFolder { get
            {
                return Path.Combine(ProgramDataHandler.ProgramDataRootPth, ".ssh");
            }
        }

        /// <summary>
        /// In service mode the user setting is a string where only an exact "off" means disabled;
        /// any other value, including "" or "Off", counts as on.
        /// </summary>
        public bool isNetworkKVMOn
        {
            get
            {
                if (ProgramDataHandler.GetSystmService())
                {
                    string networkKVMOn = DDMNetworkUserSettings.NetworkKVMOn;
                    if (networkKVMOn.Equals("off"))
                    {
                        return false;
                    }
                    else
                    {
                        return true;
                    }
                }
                else
                {
                    return DDMNetworkKVMSettings.isNetowrkKVMOn();
                }
            }
        }

        /// <summary>
        /// Write-only; the flag is dropped when no setting object exists for the current monitor.
        /// </summary>
        public bool setNetworkWizardRuned
        {
            set
            {
                NetworkKvmSetting setting = GetSetting();
                if (setting != null)
                {
                    setting.IsWizardRuned = value;
                }
            }
        }

        /// <summary>
        /// Write-only: 1 records a single-display setup and 2 a multiple-display setup; any other
        /// value, or a missing setting object, changes nothing.
        /// </summary>
        public int setSetupType
        {
            set
            {
                NetworkKvmSetting setting = GetSetting();
                if (setting == null)
                    return;
                switch (value)
                {
                    case 1:
                        setting.SetLastSetupSingleDisplay();
                        break;
                    case 2:
                        setting.SetLastSetupMultipleDisplays();
                        break;
                }
            }
        }

        /// <summary>
        /// Incoming port: the stored value is used only when all three configured ports differ
        /// pairwise and it parses as an int, otherwise 5567.
        /// </summary>
        public int NetworkPort
        {
            get
            {
                // The half-width conversion runs before parsing, but the distinctness test below
                // compares the raw stored strings.
                string ws = MISCLibrary.ConvertToHalfwidthNumber(DDMNetworkKVMSettings.NetworkKVMPort);
                // Example: incoming "5567", outgoing "5567" and content "5568" share a value, so
                // all three getters return their defaults 5567, 5566 and 5568.
                if (DDMNetworkKVMSettings.NetworkKVMPort != DDMNetworkKVMSettings.NetworkKVMOutgoingPort && DDMNetworkKVMSettings.NetworkKVMPort != DDMNetworkKVMSettings.ContentTransferPort
                    && DDMNetworkKVMSettings.NetworkKVMOutgoingPort != DDMNetworkKVMSettings.ContentTransferPort)
                {
                    if (int.TryParse(ws, out int port))
                    {
                        return port;
                    }
                    else
                    {
                        Logger.LogLine("[NetworkKVM] Unable to read network port settings, use default port 5567", DorreTia.LogLevel.Info);
                        return 5567;
                    }
                }
                else
                    return 5567;
            }
        }

        /// <summary>
        /// Outgoing port, following the same rules as NetworkPort with 5566 as the default.
        /// </summary>
        public int NetworkWritePort
        {
            get
            {
                string ws = MISCLibrary.ConvertToHalfwidthNumber(DDMNetworkKVMSettings.NetworkKVMOutgoingPort);
                if (DDMNetworkKVMSettings.NetworkKVMPort != DDMNetworkKVMSettings.NetworkKVMOutgoingPort && DDMNetworkKVMSettings.NetworkKVMPort != DDMNetworkKVMSettings.ContentTransferPort
                    && DDMNetworkKVMSettings.NetworkKVMOutgoingPort != DDMNetworkKVMSettings.ContentTransferPort)
                {
                    if (int.TryParse(ws, out int port))
                    {
                        return port;
                    }
                    else
                    {
                        Logger.LogLine("[NetworkKVM] Unable to read network write port settings, use default port 5566", DorreTia.LogLevel.Info);
                        return 5566;
                    }
                }
                else
                    return 5566;
            }
        }

        /// <summary>
        /// Content-transfer port, following the same rules as NetworkPort with 5568 as the default.
        /// </summary>
        public int ContentTransferPort
        {
            get
            {
                string ws = MISCLibrary.ConvertToHalfwidthNumber(DDMNetworkKVMSettings.ContentTransferPort);
                if (DDMNetworkKVMSettings.NetworkKVMPort != DDMNetworkKVMSettings.NetworkKVMOutgoingPort && DDMNetworkKVMSettings.NetworkKVMPort != DDMNetworkKVMSettings.ContentTransferPort
                    && DDMNetworkKVMSettings.NetworkKVMOutgoingPort != DDMNetworkKVMSettings.ContentTransferPort)
                {
                    if (int.TryParse(ws, out int port))
                    {
                        return port;
                    }
                    else
                    {
                        Logger.LogLine("[NetworkKVM] Unable to read content transfer port settings, use default port 5568", DorreTia.LogLevel.Info);
                        return 5568;
                    }
                }
                else
                    return 5568;
            }
        }

        /// <summary>
        /// Passes through only the exact, case-sensitive values "on", "off" and "disabled";
        /// anything else, such as "On" or "", is reported as "off".
        /// </summary>
        public string AutoConnectFunctionEnable {
            get {
                string autoConnectFunction = DDMNetworkKVMSettings.NetworkKVMAutoConnect;
                if (autoConnectFunction.Equals("on") || autoConnectFunction.Equals("off") || autoConnectFunction.Equals("disabled"))
                {
                    return autoConnectFunction;
                }
                else
                {
                    return "off";
                }
            }
        }

        /// <summary>
        /// Same three-value check as AutoConnectFunctionEnable; unknown values become "off".
        /// </summary>
        public string ContentTransferFunctionEnable
        {
            get
            {
                string contentTransferFunction = DDMNetworkKVMSettings.NetworkKVMContentTransfer;
                if (contentTransferFunction.Equals("on") || contentTransferFunction.Equals("off") || contentTransferFunction.Equals("disabled"))
                {
                    return contentTransferFunction;
                }
                else
                {
                    return "off";
                }
            }
        }

        /// <summary>
        /// True only for an exact "on"; every other stored value means false.
        /// </summary>
        public bool NetworkKVMDefaultOn {
            get
            {
                string networkKVMDefaultOn = DDMNetworkKVMSettings.NetworkKVMDefaultOn;
                if (networkKVMDefaultOn.Equals("on"))
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
        }

        /// <summary>
        /// Null when no per-monitor setting can be found.
        /// </summary>
        public string NetworkKvmScanInterfaceId => GetSetting()?.ScanInterfaceId;

        /// <summary>
        /// Turns the system manager's current monitor info into a MonitorInfo and looks up that
        /// monitor's NetworkKvmSetting. Nothing is cached, so each caller sees the setting of
        /// whatever monitor is current at that moment, and any conversion failure or exception
        /// gives null.
        /// </summary>
        private NetworkKvmSetting GetSetting() {
            try
            {
                MonitorInfoFormatUtil monitorInfoFormatUtil = new MonitorInfoFormatUtil();
                // A missing system manager instance passes null into the conversion, which is then
                // expected to report failure.
                if (!monitorInfoFormatUtil.ToMonitorInfo(DDMSKvmSystemManager.GetInstance()?.CurrentMonitorInfo, out MonitorInfo monitorInfo))
                {
                    Logger.LogLine($"[DDMSKvmSettings] ToMonitorInfo fail", LogLevel.Verbose);
                    return null;
                }
                NetworkKvmSetting setting = ClassNetworkKvmSetting.GetInstance().GetNetworkKvmSetting(monitorInfo); ;
                return setting;
            }
            catch (Exception ex)
            {
                Logger.LogLine(LogLevel.Info, "Get NetworkKvmSetting failed exception=$" + ex.Message);
                return null;
            }
        }

        /// <summary>
        /// Never returns null: a missing hotkey list becomes a new empty list, while a found list
        /// is returned as the same instance.
        /// </summary>
        public List<int> GetHotkey(int function)
        {
            var keys = DDMUserSettings.getHotKey(function);
            if (keys == null)
                return new List<int>();

            return keys;
        }

        /// <summary>
        /// Reads the UUID of the first Win32_ComputerSystemProduct object over WMI; returns an
        /// empty string when there is no object or the query throws.
        /// </summary>
        public string GetMachineId()
        {
            string mid = string.Empty;
            try
            {
                ManagementObjectSearcher mos = new ManagementObjectSearcher("SELECT * FROM Win32_ComputerSystemProduct");
                foreach (ManagementObject mo in mos.Get())
                {
                    // Only the first result is used and surrounding braces and spaces are trimmed,
                    // e.g. "{12-34}" becomes "12-34".
                    mid = mo["UUID"].ToString();
                    mid = mid.Trim(new char[] { '{', '}', ' ' });
                    break;
                }
            }
            catch (Exception e)
            {
                Logger.LogLine(LogLevel.Info, "Error retrieving machine ID: " + e.Message);
            }

            return mid;
        }

        /// <summary>
        /// Reads the MachineID string value from the install key under HKLM; a missing key, a
        /// non-string or empty value, or an exception all give an empty string.
        /// </summary>
        public string GetMachineIdFromReg()
        {
            string mid = string.Empty;
            string regLocation = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\DDPMW-NKVM";
            try
            {
                using (RegistryKey regKey = Registry.LocalMachine.OpenSubKey(regLocation))
                {
                    if (regKey != null)
                    {
                        object machineId = regKey.GetValue("MachineID");
                        if (machineId != null && machineId is string && !string.IsNullOrEmpty(machineId as string))
                        {
                            // Braces and spaces are trimmed the same way as the WMI UUID, so both
                            // sources give ids in the same form.
                            mid = string.Format("{0}", machineId);
                            mid = mid.Trim(new char[] { '{', '}', ' ' });
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Logger.LogLine(LogLevel.Info, "Error retrieving machine ID from registry: " + e.Message);
            }

            return mid;
        }

        public string GetCurrentUsername()
        {
            return Environment.UserName;
        }

        /// <summary>
        /// Hashes the UTF-8 bytes of the input and renders the 32-byte digest as 64 lowercase hex
        /// characters, two per byte, e.g. byte 10 becomes "0a".
        /// </summary>
        public string ComputeSha256Hash(string rawData)
        {
            using (SHA256 sha256Hash = SHA256.Create())
            {
                byte[] bytes = sha256Hash.ComputeHash(Encoding.UTF8.GetBytes(rawData));
                StringBuilder builder = new StringBuilder();
                for (int i = 0; i < bytes.Length; i++)
                {
                    builder.Append(bytes[i].ToString("x2"));
                }
                return builder.ToString();
            }
        }

        /// <summary>
        /// Per-monitor timestamp with the same fallbacks as SecurityLockFeatureTime:
        /// default(DateTime) on read and no write when no setting object exists.
        /// </summary>
        public DateTime ClusterOnlineNotificationTime
        {
            get
            {
                NetworkKvmSetting setting = GetSetting();
                if (setting == null)
                    return new DateTime();
                return setting.getClusterOnlineNotificationTime();
            }
            set
            {
                NetworkKvmSetting setting = GetSetting();
                setting?.saveClusterOnlineNotificationTime(value);
            }
        }
    }
}
