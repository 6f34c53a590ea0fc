/*
 * Picks the network interface SKVM resumes on. It uses the interface id saved in the current
 * monitor's network-KVM setting if that interface is still available, otherwise the first
 * available one.
 */
using System;
using DorreTia;
using DorreTia.Monitor;
using DorreTia.Utility;
using DorreTia.UISetting;
using DdmCommon;
using MonitorInfo = DorreTia.Monitor.MonitorInfo;
using SeamlessKVM;
using System.Net.NetworkInformation;
using SeamlessKVM.Utils;
namespace DDMextension.SeamlessKVM
{
    public class SKvmUiUtils
    {
        /// <summary>
        /// Returns an Id, and an empty string when no networks exist. Example: available [A, B]
        /// with saved B gives B; saved C or no saved value gives A. The match is an ordinal,
        /// case-sensitive string comparison.
        /// </summary>
        public static string GetPreferredNetwork()
        {
            var networks = NetworkUtils.GetInstance().GetAvailableNetworks();
            var setting = GetSetting();
            var pref = setting?.ScanInterfaceId;
            string networkName = string.Empty;
            if (networks.Count == 0)
            {
                Logger.LogLine(LogLevel.LOG_LEVEL_ERRO, "[SKVM] No available networks");
                return networkName;
            }

            // Prefer last network
            if (!string.IsNullOrEmpty(pref))
            {
                foreach (var network in networks)
                {
                    if (network.Id.Equals(pref))
                    {
                        Logger.LogLine(LogLevel.LOG_LEVEL_ERRO, "[SKVM] Select last network: " + pref);
                        networkName = network.Id;
                        break;
                    }
                }
            }

            if (string.IsNullOrEmpty(networkName))
            {
                Logger.LogLine(LogLevel.LOG_LEVEL_ERRO, "[SKVM] Select first network: " + networks[0].Name);
                networkName = networks[0].Id;
            }

            return networkName;
        }

        /// <summary>
        /// Returns null when monitor info is missing or empty, the current index is negative, or
        /// the selected entry is null; GetPreferredNetwork then falls back to the first network.
        /// </summary>
        private static NetworkKvmSetting GetSetting()
        {
            DDMExtension.DDMHandler.DDMHandler handler = DDMExtension.DDMHandler.DDMHandler.GetInstance();
            if (handler.monitorInfos == null || handler.monitorInfos.Length == 0 || handler.iCurrMonitorIndex < 0)
                return null;

            MonitorInfo mon = handler.monitorInfos[handler.iCurrMonitorIndex];
            if (mon == null) return null;

            return ClassNetworkKvmSetting.GetInstance().GetNetworkKvmSetting(mon);
        }
    }
}
