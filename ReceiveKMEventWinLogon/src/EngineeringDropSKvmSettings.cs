/*
 * Implements ISKvmSettings for the logon process, mostly with fixed values. Both feature switches
 * report "on", the ports, log folder and prefix are constants, and the recent-cluster methods
 * return empty results. Only the client IDs, the network KVM switch and the authentication key
 * expiry come from the application's Settings.Default. The ID getters and the expiry setter write
 * back to it and call Save.
 */
using DorreTia;
using DorreTia.Utility;
using SeamlessKVM.Monitor;
using ShareMouseUtility;
using SeamlessKVM;
using SeamlessKVM.Common;
using SeamlessKVM.Common.Proto;
using SeamlessKVM.Utils;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Net.NetworkInformation;
using System.Timers;

namespace ReceiveKMEventWinLogon
{
    public class EngineeringDropSKvmSettings : ISKvmSettings
    {
        /// <summary>
        /// Settings.Default is one shared instance, so writes made here are seen by any other code
        /// that reads it.
        /// </summary>
        private ReceiveKMEventWinLogon.Properties.Settings _settings = ReceiveKMEventWinLogon.Properties.Settings.Default;

        public EngineeringDropSKvmSettings()
        {
            // RecentClusters starts empty, and the explicit interface methods below neither read
            // nor change it.
            RecentClusters = new List<SkvmRecentCluster>();
        }

        public string AutoConnectFunctionEnable
        {
            get
            {
                return "on";
            }
        }

        public string ContentTransferFunctionEnable
        {
            get
            {
                return "on";
            }
        }

        private IDisplayRecentClusterManager _recentClustersManager;
        public IDisplayRecentClusterManager RecentClusterManager
        {
            get
            {
                return _recentClustersManager;
            }
            // A null value is ignored, so once a manager is set it cannot be cleared through this
            // setter.
            set
            {
                if (value is null)
                {
                    return;
                }
                _recentClustersManager = value;
            }
        }

        public string NetworkKvmScanInterfaceId => string.Empty;

        /// <summary>
        /// Each call returns a new empty list; setRecentClusters discards its input and reports
        /// success.
        /// </summary>
        List<SkvmRecentCluster> ISKvmSettings.getRecentClusters()
        {
            return new List<SkvmRecentCluster>();
        }

        bool ISKvmSettings.setRecentClusters(List<SkvmRecentCluster> _recentClusters)
        {
            return true;
        }

        public List<int> GetHotkey(int function)
        {
            return new List<int>();
        }

        public List<SkvmRecentCluster> RecentClusters { get; set; }

        public DateTime SecurityLockFeatureTime { get; set; }

        public DateTime ClusterOnlineNotificationTime { get; set; }

        public string LocalClientId
        {
            get
            {
                // The ID is created on first read when it is missing or whitespace, then saved, so
                // later reads return the same value.
                if (string.IsNullOrWhiteSpace(_settings.LocalClientId))
                {
                    _settings.LocalClientId = System.Guid.NewGuid().ToString();
                    _settings.Save();
                }
                return _settings.LocalClientId;
            }
        }

        public string LocalSystemClientId
        {
            get
            {
                if (string.IsNullOrWhiteSpace(_settings.LocalSystemClientId))
                {
                    _settings.LocalSystemClientId = System.Guid.NewGuid().ToString();
                    _settings.Save();
                }
                return _settings.LocalSystemClientId;
            }
        }

        public bool isNetworkKVMOn
        {
            get
            {
                // The match is exact and case-sensitive: "true" gives true, while "True", empty or
                // null give false.
                return string.Equals(_settings.isNetworkKVMOn, "true");

            }
        }

        public bool setNetworkWizardRuned
        {
            // These write-only setters discard the value they are given.
            set
            {

            }
        }

        public int setSetupType
        {
            set
            {

            }
        }

        public string LogFolder
        {
            get
            {
                return @"C:\Log";
            }
        }

        public string LogFilePrefix
        {
            get
            {
                return "SeamlessKVM_";
            }
        }

        public string InstallerVersion
        {
            get
            {
                return string.Empty;
            }
        }

        public DateTime AuthenticationKeyExpiryDate
        {
            get
            {
                DateTime newDateTime;
                try
                {
                    string settings = _settings.AuthenticationKeyExpiryDate;

                    // Null or empty gives default(DateTime). A string that cannot be parsed as an
                    // en-US date also gives default, through the catch.
                    if (settings != "" && settings != null)
                    {
                        newDateTime = Convert.ToDateTime(settings, new CultureInfo("en-US"));
                    }
                    else
                    {
                        newDateTime = new DateTime();
                    }

                    return newDateTime;
                }
                catch
                {
                    return default(DateTime);
                }
            }
            set
            {
                try
                {
                    string setDatetime = "";
                    // default(DateTime) is stored as an empty string, and any other value in the
                    // en-US general format with long time. The getter parses with that same
                    // culture, so the value round-trips to the second.
                    if (value != default(DateTime))
                    {
                        setDatetime = value.ToString("G", CultureInfo.GetCultureInfo("en-US"));
                    }
                    _settings.AuthenticationKeyExpiryDate = setDatetime;
                    _settings.Save();
                }
                catch
                {
                }
            }
        }

        public string AuthenticationUserFolder
        {
            get
            {
                return string.Empty;

            }
        }

        public string AuthenticationSystemFolder
        {
            get
            {
                return string.Empty;
            }
        }

        public int NetworkPort
        {
            get
            {
                return 5567;
            }
        }

        public int NetworkWritePort
        {
            get
            {
                return 5566;
            }
        }

        public int ContentTransferPort
        {
            get
            {
                return 5568;
            }
        }
    }
}
