/*
 * Decides whether network data access is allowed and turns it on when it is not. CheckRegistryisZH
 * reads a device-access policy code from the machine registry and reports whether it is zh.
 * CheckNetworkAvailable consults the stored user setting. SetNetworkEnable uses that check, stores
 * Yes, and then sends a change notice through the app-to-app channel.
 */
using DorreTia.Communication;
using System;

namespace DorreTia.Utility
{
    public class NetworkAccessHandler
    {
        public enum MyResult
        {
            Yes,
            No,
            Cancel,
            Nothing
        }

        public static bool CheckRegistryisZH()
        {
            try
            {
                // GetValue yields null when the key or value is absent; a non-string value makes
                // the cast throw, which the catch turns into false.
                string a = (string)Microsoft.Win32.Registry.GetValue(@"HKEY_LOCAL_MACHINE\Software\Microsoft\Windows\CurrentVersion\DeviceAccess", "ActivePolicyCode", null);
                if ((null != a) && ("" != a))
                {
                    Logger.LogLine(LogLevel.Debug, "[CheckRegistryisZH] ActivePolicyCode:" + a);
                    // The comparison is case-insensitive, so ZH or Zh also return true.
                    if (a.ToLower() == "zh") return true;
                    else return false;
                }
            }
            catch (Exception e_)
            {
                Logger.LogLine(LogLevel.Debug, "[CheckRegistryisZH] error:" + e_.Message);
            }
            return false;
        }

        public static bool CheckNetworkAvailable()
        {
            // Only NotChinaSKU and Yes count as available; every other state returns false.
            if (DDMUserSettings.getNetworkDataAccess() == DDMUserSettings.NetworkDataAccessState.NotChinaSKU || DDMUserSettings.getNetworkDataAccess() == DDMUserSettings.NetworkDataAccessState.Yes)
            {
                Logger.LogLine(LogLevel.Debug, "[CheckNetworkAvailable] true.");
                return true;
            }
            else
            {
                Logger.LogLine(LogLevel.Debug, "[CheckNetworkAvailable] false.");
                return false;
            }
        }

        public static void SetNetworkEnable()
        {
            // The guard means the setting is written and the notice sent only when access was not
            // already available.
            if(!CheckNetworkAvailable())
            {
                DDMUserSettings.setNetworkDataAccess(DDMUserSettings.NetworkDataAccessState.Yes);
                // The setting is stored before the notice carrying MyResult.Yes is sent.
                CommunityDataStruct resultSend = new CommunityDataStruct();
                resultSend.AddVal("Job", TargetJob.ChangeNetwokAccess);
                resultSend.AddVal("MyResult", MyResult.Yes);
                ClassApp2AppCommunication.GetInstance().Send(resultSend);
            }
        }
    }
}
