/*
 * Carries out network KVM command-line requests: resetting user or admin network access, switching
 * network KVM options and applying the three port settings. Each public method first stops the
 * running SKVM, then writes the setting through DDMNetworkKVMSettings or DDMNetworkAppSettings,
 * and reports the outcome as a bool. The two access resets also set the authentication key expiry
 * to now and remove the RSA keys named by one of two SshKeyParameters sets, user-level or
 * machine-level. The port methods restart SKVM, check that the three stored ports are distinct and
 * that the requested one matches, and only then save it to the app settings.
 */
using DorreTia;
using DorreTia.Utility;
using SeamlessKVM;
using SeamlessKVM.Utils;
using System;
using System.Security.Cryptography;
using System.ServiceProcess;

namespace DDMextension.SeamlessKVM
{
    class SKvmCliCmdHelper
    {
        /// <summary>
        /// Service name that StopSKVMLogonIfNecessary checks and signals during the admin reset.
        /// </summary>
        private const String SHARE_MOUSE_SERVICE = App.Kvm.ServiceNames.SHARE_MOUSE_SERVICE;

        /// <summary>
        /// Each SshKeyParameters below gets one of these two GUIDs as its third argument, so each
        /// reset deals with one host entry and one identity entry, both 4096-bit ssh-rsa; Delete
        /// relies on the "rsa" in RSA_KEY_TYPE.
        /// </summary>
        private static string HostGuid = "{F4A7452D-5694-4036-857B-390501B2BC1B}";
        private static string IdentityGuid = "{811721C9-414B-4A3D-8982-416D81BA5200}";
        private static string RSA_KEY_TYPE = "ssh-rsa";
        private static int RSA_KEY_LENGTH = 4096;

        /// <summary>
        /// Built anew on every read, so no caller shares or changes a stored array; these are the
        /// per-user entries that ResetUserNetworkAccess deletes.
        /// </summary>
        private static SshKeyParameters[] UsersKeyParameters
        {
            get => new SshKeyParameters[] {
                new SshKeyParameters(RSA_KEY_TYPE, RSA_KEY_LENGTH, HostGuid),
                new SshKeyParameters(RSA_KEY_TYPE, RSA_KEY_LENGTH, IdentityGuid),
            };
        }

        /// <summary>
        /// The same two entries as UsersKeyParameters but flagged for the machine key store;
        /// ResetAdminNetworkAccess deletes these.
        /// </summary>
        private static SshKeyParameters[] MachineLevelKeyParameters
        {
            get => new SshKeyParameters[] {
                new SshKeyParameters(RSA_KEY_TYPE, RSA_KEY_LENGTH, HostGuid, machineKeyStore: true),
                new SshKeyParameters(RSA_KEY_TYPE, RSA_KEY_LENGTH, IdentityGuid, machineKeyStore: true),
            };
        }

        /// <summary>
        /// Order is stop SKVM, stamp the expiry as an en-US string, delete the user-level keys. A
        /// failed stop is swallowed inside StopSKVMIfNecessary, but a failure in the settings write
        /// or in Delete is logged and returns false; a failed write means no keys were touched,
        /// while keys deleted before a failure inside Delete stay deleted.
        /// </summary>
        public static bool ResetUserNetworkAccess()
        {
            try
            {
                StopSKVMIfNecessary();
                // The expiry is the current local time; if formatting fails, GetDateTimeString has
                // already logged it and an empty string is stored instead.
                DDMNetworkKVMSettings.setAuthenticationKeyExpiryDate(GetDateTimeString(DateTime.Now));
                Delete(UsersKeyParameters);
                return true;
            }
            catch (Exception e)
            {
                Logger.LogLine(LogLevel.Error, "[SKVM] Reset user network access failed, $" + e.Message);
                return false;
            }
        }

        /// <summary>
        /// Uses the "G" pattern of the fixed en-US culture (numeric month/day/year, then time with
        /// AM/PM), so the text does not depend on the machine's regional settings. Logs and returns
        /// an empty string if formatting throws.
        /// </summary>
        private static string GetDateTimeString(DateTime dateTime)
        {
            try
            {
                string Date = dateTime.ToString("G", System.Globalization.CultureInfo.GetCultureInfo("en-US"));
                return Date;
            } catch (Exception e)
            {
                Logger.LogLine(LogLevel.Error, "[SKVM] Get date time string failed, $" + e.Message);
                return string.Empty;
            }
        }

        /// <summary>
        /// Stops SKVM only when the feature is being turned off; turning it on only writes the
        /// flag, and nothing here starts SKVM.
        /// </summary>
        public static bool SetNetworkKVMOn(bool NetworkKVMOn)
        {
            try
            {
                if (!NetworkKVMOn)
                    StopSKVMIfNecessary();
                DDMNetworkKVMSettings.setNetowrkKVMOn(NetworkKVMOn);
                return true;
            }
            catch (Exception e)
            {
                Logger.LogLine(LogLevel.Error, "[SKVM] SetNetworkKVMOn failed, $" + e.Message);
                return false;
            }
        }

        /// <summary>
        /// Always stops SKVM before storing the value, which is passed on as given without any
        /// check here.
        /// </summary>
        public static bool SetNetworkKVMAutoConnect(String NetworkKVMAutoConnectEnable)
        {
            try
            {
                StopSKVMIfNecessary();
                DDMNetworkKVMSettings.setNetworkKVMAutoConnect(NetworkKVMAutoConnectEnable);
                return true;
            }
            catch (Exception e)
            {
                Logger.LogLine(LogLevel.Error, "[SKVM] SetNetworkKVMAutoConnect failed, $" + e.Message);
                return false;
            }
        }

        /// <summary>
        /// Same pattern as SetNetworkKVMAutoConnect: stop SKVM, store the string as given, and turn
        /// any exception into a logged false.
        /// </summary>
        public static bool SetNetworkKVMContentTransfer(String NetworkKVMContentTransferEnable)
        {
            try
            {
                StopSKVMIfNecessary();
                DDMNetworkKVMSettings.setNetworkKVMContentTransfer(NetworkKVMContentTransferEnable);
                return true;
            }
            catch (Exception e)
            {
                Logger.LogLine(LogLevel.Error, "[SKVM] SetNetworkKVMContentTransfer failed, $" + e.Message);
                return false;
            }
        }

        /// <summary>
        /// Rejects null or blank input and requires text that parses as an Int32; the parsed number
        /// is not used further. It then restarts SKVM and checks the stored DDMNetworkKVMSettings
        /// ports rather than the input. It fails if any two of the incoming, outgoing and content
        /// transfer ports are equal, or if the input does not match the stored incoming port. Only
        /// then does it save through DDMNetworkAppSettings. Non-numeric input, or a save that
        /// returns false, falls through to the final log and false.
        /// </summary>
        public static bool setAppNetworkKVMPort(String port)
        {
            if (port == null || string.IsNullOrWhiteSpace(port))
            {
                Logger.LogLine(LogLevel.Error, "[SKvmCliCmdHelper] Network KVM CLI command /NetworkKVMIncomingPort port failed.");
                return false;
            }

            int nport;

            if (Int32.TryParse(port, out nport))
            {
                try
                {
                    StopSKVMIfNecessary();
                    // Stop and start errors are ignored, so the checks below run whether or not
                    // the restart worked.
                    DDMSKvmSystemManager.GetInstance().TryToStartSKVM();
                }
                catch { }

                Logger.LogLine(LogLevel.Error, "[SKvmCliCmdHelper] Network KVM CLI command /NetworkKVMIncomingPort "  +
                    " NetworkKVMPort : " + DDMNetworkKVMSettings.NetworkKVMPort +
                    " NetworkKVMOutgoingPort : " + DDMNetworkKVMSettings.NetworkKVMOutgoingPort +
                    " ContentTransferPort: " + DDMNetworkKVMSettings.ContentTransferPort);

                // Pairwise check of the three stored ports; for example, incoming and content
                // transfer holding the same value fails here even when outgoing differs.
                if (DDMNetworkKVMSettings.NetworkKVMPort == DDMNetworkKVMSettings.NetworkKVMOutgoingPort ||
                    DDMNetworkKVMSettings.NetworkKVMPort == DDMNetworkKVMSettings.ContentTransferPort ||
                    DDMNetworkKVMSettings.NetworkKVMOutgoingPort == DDMNetworkKVMSettings.ContentTransferPort) 
                {
                    Logger.LogLine(LogLevel.Error, "[SKvmCliCmdHelper] Network KVM CLI command /NetworkKVMIncomingPort "  + " conflict: " +
                    " NetworkKVMPort : " + DDMNetworkKVMSettings.NetworkKVMPort +
                    " NetworkKVMOutgoingPort : " + DDMNetworkKVMSettings.NetworkKVMOutgoingPort +
                    " ContentTransferPort: " + DDMNetworkKVMSettings.ContentTransferPort);
                    
                    return false;
                }

                // Compared with port.Equals against the stored incoming port; a mismatch returns
                // false before anything is saved.
                if (!port.Equals (DDMNetworkKVMSettings.NetworkKVMPort)) {
                    Logger.LogLine(LogLevel.Error, "[SKvmCliCmdHelper] Network KVM CLI command /NetworkKVMIncomingPort "  + " not match: " +
                    " NetworkKVMPort : " + DDMNetworkKVMSettings.NetworkKVMPort +
                    " NetworkKVMOutgoingPort : " + DDMNetworkKVMSettings.NetworkKVMOutgoingPort +
                    " ContentTransferPort: " + DDMNetworkKVMSettings.ContentTransferPort);

                    return false;
                }

                // Only a true result from the app-settings write returns true; false drops out of
                // this block to the failure log below.
                if (DDMNetworkAppSettings.setAppNetworkKVMPort(port)) 
                    return true;
                
            }

            Logger.LogLine(LogLevel.Error, "[SKvmCliCmdHelper] Network KVM CLI command /NetworkKVMIncomingPort fail");
            return false;
        }

        /// <summary>
        /// Same steps as setAppNetworkKVMPort, with the final match and save aimed at the outgoing
        /// port.
        /// </summary>
        public static bool setAppNetworkKVMOutgoingPort(String port)
        {
            if (port == null || string.IsNullOrWhiteSpace(port))
            {
                Logger.LogLine(LogLevel.Error, "[SKvmCliCmdHelper] Network KVM CLI command /NetworkKVMOutgoingPort port failed.");
                return false;
            }

            int nport;

            if (Int32.TryParse(port, out nport))
            {
                try
                {
                    StopSKVMIfNecessary();
                    DDMSKvmSystemManager.GetInstance().TryToStartSKVM();
                }
                catch { }

                Logger.LogLine(LogLevel.Error, "[SKvmCliCmdHelper] Network KVM CLI command /NetworkKVMOutgoingPort "  +
                    " NetworkKVMPort : " + DDMNetworkKVMSettings.NetworkKVMPort +
                    " NetworkKVMOutgoingPort : " + DDMNetworkKVMSettings.NetworkKVMOutgoingPort +
                    " ContentTransferPort: " + DDMNetworkKVMSettings.ContentTransferPort);

                if (DDMNetworkKVMSettings.NetworkKVMPort == DDMNetworkKVMSettings.NetworkKVMOutgoingPort ||
                    DDMNetworkKVMSettings.NetworkKVMPort == DDMNetworkKVMSettings.ContentTransferPort ||
                    DDMNetworkKVMSettings.NetworkKVMOutgoingPort == DDMNetworkKVMSettings.ContentTransferPort) 
                {
                    Logger.LogLine(LogLevel.Error, "[SKvmCliCmdHelper] Network KVM CLI command /NetworkKVMOutgoingPort "  + " conflict: " +
                    " NetworkKVMPort : " + DDMNetworkKVMSettings.NetworkKVMPort +
                    " NetworkKVMOutgoingPort : " + DDMNetworkKVMSettings.NetworkKVMOutgoingPort +
                    " ContentTransferPort: " + DDMNetworkKVMSettings.ContentTransferPort);
                    return false;
                }

                if (!port.Equals (DDMNetworkKVMSettings.NetworkKVMOutgoingPort)) {
                    Logger.LogLine(LogLevel.Error, "[SKvmCliCmdHelper] Network KVM CLI command /NetworkKVMOutgoingPort "  + " not match: " +
                    " NetworkKVMPort : " + DDMNetworkKVMSettings.NetworkKVMPort +
                    " NetworkKVMOutgoingPort : " + DDMNetworkKVMSettings.NetworkKVMOutgoingPort +
                    " ContentTransferPort: " + DDMNetworkKVMSettings.ContentTransferPort);
                    return false;
                }

                if (DDMNetworkAppSettings.setAppNetworkKVMOutgoingPort(port)) 
                    return true;
            }

            Logger.LogLine(LogLevel.Error, "[SKvmCliCmdHelper] Network KVM CLI command /NetworkKVMOutgoingPort fail ");
            return false;
        }

        /// <summary>
        /// Same steps for the content transfer port. The conflict check is identical in all three
        /// setters, so a clash between the other two ports also blocks this one.
        /// </summary>
        public static bool setAppContentTransferPort(String port)
        {
            if (port == null || string.IsNullOrWhiteSpace(port))
            {
                Logger.LogLine(LogLevel.Error, "[SKvmCliCmdHelper] Network KVM CLI command /NetworkKVMContentTransferPort port failed.");
                return false;
            }

            int nport;

            if (Int32.TryParse(port, out nport))
            {
                try
                {
                    StopSKVMIfNecessary();
                    DDMSKvmSystemManager.GetInstance().TryToStartSKVM();
                }
                catch { }

                Logger.LogLine(LogLevel.Error, "[SKvmCliCmdHelper] Network KVM CLI command /NetworkKVMContentTransferPort "  +
                    " NetworkKVMPort : " + DDMNetworkKVMSettings.NetworkKVMPort +
                    " NetworkKVMOutgoingPort : " + DDMNetworkKVMSettings.NetworkKVMOutgoingPort +
                    " ContentTransferPort: " + DDMNetworkKVMSettings.ContentTransferPort);




                if (DDMNetworkKVMSettings.NetworkKVMPort == DDMNetworkKVMSettings.NetworkKVMOutgoingPort ||
                    DDMNetworkKVMSettings.NetworkKVMPort == DDMNetworkKVMSettings.ContentTransferPort ||
                    DDMNetworkKVMSettings.NetworkKVMOutgoingPort == DDMNetworkKVMSettings.ContentTransferPort) 
                {
                    Logger.LogLine(LogLevel.Error, "[SKvmCliCmdHelper] Network KVM CLI command /NetworkKVMContentTransferPort "  + " conflict: " +
                    " NetworkKVMPort : " + DDMNetworkKVMSettings.NetworkKVMPort +
                    " NetworkKVMOutgoingPort : " + DDMNetworkKVMSettings.NetworkKVMOutgoingPort +
                    " ContentTransferPort: " + DDMNetworkKVMSettings.ContentTransferPort);
                    return false;
                }

                if (!port.Equals (DDMNetworkKVMSettings.ContentTransferPort)) {
                    Logger.LogLine(LogLevel.Error, "[SKvmCliCmdHelper] Network KVM CLI command /NetworkKVMContentTransferPort "  + " not match: " +
                    " NetworkKVMPort : " + DDMNetworkKVMSettings.NetworkKVMPort +
                    " NetworkKVMOutgoingPort : " + DDMNetworkKVMSettings.NetworkKVMOutgoingPort +
                    " ContentTransferPort: " + DDMNetworkKVMSettings.ContentTransferPort);
                    return false;
                }

                if (DDMNetworkAppSettings.setAppContentTransferPort(port)) 
                    return true;
            }

            Logger.LogLine(LogLevel.Error, "[SKvmCliCmdHelper] Network KVM CLI command /NetworkKVMContentTransferPort fail ");
            return false;
        }

        /// <summary>
        /// Admin counterpart of ResetUserNetworkAccess. It stops SKVM, signals the share-mouse
        /// service if it is running, writes the expiry as a DateTime into DDMNetworkAppSettings
        /// rather than as a formatted string into DDMNetworkKVMSettings, and deletes the
        /// machine-level keys. Only the expiry write and Delete can make it return false, because
        /// both stop helpers log and carry on.
        /// </summary>
        public static bool ResetAdminNetworkAccess()
        {
            try
            {
                StopSKVMIfNecessary();
                StopSKVMLogonIfNecessary();
                DDMNetworkAppSettings.setAuthenticationKeyExpiryDate(DateTime.Now);
                Delete(MachineLevelKeyParameters);
                return true;
            }
            catch (Exception e)
            {
                Logger.LogLine(LogLevel.Error, "[SKVM] Reset admin network access failed, $" + e.Message);
                return false;
            }
        }

        /// <summary>
        /// Sends control code 132 through ServiceControlUtils only while the service reports
        /// Running; any error, including one from reading the status, is logged at Info and not
        /// rethrown.
        /// </summary>
        private static void StopSKVMLogonIfNecessary()
        {
            try
            {
                ServiceControlUtils sKvmControlUtils = new ServiceControlUtils(SHARE_MOUSE_SERVICE);
                if (sKvmControlUtils.Status == ServiceControllerStatus.Running)
                    sKvmControlUtils.Execute(132);
            }
            catch (Exception e)
            {
                Logger.LogLine(LogLevel.Info, "[SKVM] Reset network access stop SKVMLogon failed, $" + e.Message);
            }
        }

        /// <summary>
        /// Stops the shared SKvmControl instance only if it reports running. Errors are logged at
        /// Info and swallowed, so callers go on with their settings change even when the stop
        /// failed.
        /// </summary>
        private static void StopSKVMIfNecessary()
        {
            try
            {
                SKvmControl sKvmControl = SKvmControl.GetInstance();
                if (sKvmControl.IsRunning())
                    sKvmControl.Stop();
            }
            catch (Exception e)
            {
                Logger.LogLine(LogLevel.Info, "[SKVM] Stop SKVM failed, $" + e.Message);
            }
        }

        /// <summary>
        /// For each entry whose Type contains "rsa" in any case, it opens RSACryptoServiceProvider
        /// on the CspParameters from ToCspParameters with PersistKeyInCsp set to false. Calling
        /// Clear then removes that key from its store. Other entries are skipped. An exception ends
        /// the loop and reaches the reset method's catch, so later entries are not processed.
        /// </summary>
        private static void Delete(SshKeyParameters[] keyParams)
        {
            foreach (var item in keyParams)
            {
                if (item.Type.Contains("rsa", StringComparison.OrdinalIgnoreCase))
                {
                    using (var keyStore = new RSACryptoServiceProvider(item.Bits, item.ToCspParameters()) { PersistKeyInCsp = false })
                    {
                        keyStore.Clear();
                    }
                }
            }
        }
    }

}
