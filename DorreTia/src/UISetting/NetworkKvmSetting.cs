/*
 * Exposes the network KVM settings of one monitor. Most properties read and write stored values
 * keyed by the model and service tag taken from dsp. The scan interface id is kept in the
 * registry. Dates are written as en-US "G" strings and parsed back with the same culture. The date
 * getters return default(DateTime) for a missing or unparsable value, and the savers return false
 * on any exception. LastSetup uses 1 for a single display and 2 for multiple displays.
 */
using System;
using System.Collections.Generic;
using static DorreTia.Utility.DDMNetworkKVMSettings;
using System.Globalization;

namespace DorreTia.UISetting
{
    public class NetworkKvmSetting : Utility.ClassSetting
    {
        public HotkeySetting hotkeySetting { get; set; }

        /// <summary>
        /// Registry value name, read and written with an empty first argument.
        /// </summary>
        static string KEY_SCAN_INTERFACE_ID = "NetworkKvmScanInterfaceId";

        /// <summary>
        /// Kept only in memory; nothing here persists it.
        /// </summary>
        public bool NetworkKVMSetupType_IsChecked { get; set; } = false;

        public NetworkKvmSetting(Monitor.MonitorInfo info)
        {
            setMonitorInfo(info);
            // The hotkey settings are built from the same monitor info.
            hotkeySetting = new HotkeySetting( info);
        }


        internal void Refresh()
        {
        }

        /// <summary>
        /// Back to a monitor on which the network KVM was never set up.
        /// </summary>
        public void Reset()
        {
            IsWizardRuned = false;
            // 0 makes both IsLastSetupSingleDisplay and IsLastSetupMultipleDisplays false.
            LastSetup = 0;
        }
        public string ScanInterfaceId
        {
            get
            {
                var value = Utility.RegistryHandler.ReadRegistry("", KEY_SCAN_INTERFACE_ID, "");
                // A missing or non-string registry value reads as "".
                return value is string ? (string)value : "";
            }
            set { Utility.RegistryHandler.WriteRegistry("", KEY_SCAN_INTERFACE_ID, value); }
        }

        public bool IsWizardRuned
        {
            get { return Utility.DDMMonitorSettings.isNetworkWizardRuned(dsp.model, dsp.serviceTag); }
            set { Utility.DDMMonitorSettings.setNetworkWizardRuned(dsp.model, dsp.serviceTag, value); }
        }

        public int LastSetup
        {
            get { return Utility.DDMMonitorSettings.getNetworkKVMLastSetupType(dsp.model, dsp.serviceTag); }
            set { Utility.DDMMonitorSettings.setNetworkKVMLastSetupType(dsp.model, dsp.serviceTag, value); }
        }

        public bool saveRecentCluster(List<Utility.RecentCluster> recentClusters)
        {
            return Utility.DDMNetworkKVMSettings.saveRecentCluster(recentClusters);
        }
        public List<Utility.RecentCluster> getRecentClusters()
        {
            return Utility.DDMNetworkKVMSettings.getRecentClusters();
        }
        public bool saveMultiDisplaysAcceptPinTime(DateTime nextTime)
        {
            try
            {
                // The culture is pinned to en-US so the string parses back the same way in
                // getMultiDisplaysAcceptPinTime, whatever the user's locale.
                String strNextTime = nextTime.ToString("G", CultureInfo.GetCultureInfo("en-US"));
                return Utility.DDMNetworkKVMSettings.setMultiDisplaysAcceptPinTime(strNextTime);
            }
            catch { return false; }

        }
        public DateTime getMultiDisplaysAcceptPinTime()
        {
            try
            {
                var retValue = Utility.DDMNetworkKVMSettings.getMultiDisplaysAcceptPinTime();
                // An empty stored string stands for "no time set" and maps to default(DateTime).
                if (retValue == null || retValue.Length == 0)
                    return default(DateTime);
                return Convert.ToDateTime(retValue, new CultureInfo("en-US"));
            }
            catch
            {
                return default(DateTime);
            }
        }
        public bool saveAuthenticationKeyExpiryDate(DateTime nextDate)
        {
            try
            {
                string strNextDate = "";
                // default(DateTime) is saved as "", which getAuthenticationKeyExpiryDate maps back
                // to default(DateTime), so "no expiry" survives the round trip.
                if (nextDate != default(DateTime))
                    strNextDate = nextDate.ToString("G", CultureInfo.GetCultureInfo("en-US"));
                return Utility.DDMNetworkKVMSettings.setAuthenticationKeyExpiryDate(strNextDate);
            }
            catch { return false; }

        }
        public DateTime getAuthenticationKeyExpiryDate()
        {
            try
            {
                var retValue = Utility.DDMNetworkKVMSettings.getAuthenticationKeyExpiryDate();
                if (retValue == null || retValue.Length == 0)
                    return default(DateTime);
                return Convert.ToDateTime(retValue, new CultureInfo("en-US"));
            }
            catch
            {
                return default(DateTime);
            }
        }

        public bool saveClusterOnlineNotificationTime(DateTime nextTime)
        {
            try
            {
                String strNextTime = nextTime.ToString("G", CultureInfo.GetCultureInfo("en-US"));
                // Stored through the OTA next-check-time calls, and read back with
                // getOTANextCheckTime.
                return Utility.DDMUserSettings.SetOTANextCheckTime(strNextTime);
            }
            catch { return false; }

        }
        public DateTime getClusterOnlineNotificationTime()
        {
            try
            {
                var retValue = Utility.DDMUserSettings.getOTANextCheckTime();
                if (retValue == null || retValue.Length == 0)
                    return default(DateTime);
                return Convert.ToDateTime(retValue, new CultureInfo("en-US"));
            }
            catch
            {
                return default(DateTime);
            }
        }

        public bool IsLastSetupSingleDisplay
        {
            get
            {                
                return LastSetup == 1;
            }
        }
        public bool IsLastSetupMultipleDisplays
        {
            get
            {
                return LastSetup == 2;
            }
        }

        public void SetLastSetupSingleDisplay()
        {
            LastSetup = 1;
        }
        public void SetLastSetupMultipleDisplays()
        {
            LastSetup = 2;
        }

        public Utility.KVM.KVMType KVMMode
        {
            // The stored int is cast to KVMType without any range check.
            get { return (Utility.KVM.KVMType)Utility.DDMMonitorSettings.getLastUsedKVM(dsp.model, dsp.serviceTag); }
            set { Utility.DDMMonitorSettings.setLastUsedKVM(dsp.model, dsp.serviceTag, (int)value); }
        }
        /// <summary>
        /// In memory only, unlike LastSetup, which is persisted per monitor.
        /// </summary>
        public int NetworkKVMSetupType { get; set; }
    }
}
