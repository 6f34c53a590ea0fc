/*
 * Tracks the color-management app's state as Uninstall, Stop or Run, and offers a helper that
 * copies monitor data from the DdmCommon form into the DorreTia form. A single shared handler
 * reads the install key first and then looks for the running process. It pushes a DCMStatusChanged
 * job to the other app whenever the value actually changes. A registry watcher, started and
 * stopped by the caller, re-checks only the install state when the vendor key changes.
 */
using DorreTia;
using DorreTia.Communication;
using DorreTia.Monitor;
using Microsoft.Win32;
using System;
using System.Linq;

namespace DDMextension.Utility
{
    public class DCMStatusHandler
    {
        /// <summary>
        /// Passed to GetProcessesByName, which matches process names without the ".exe" extension.
        /// </summary>
        const string TORRITIX_Color_Management_Process_Name = "ColorManagement";
        const string TORRITIX_Color_Management_Registry = @"SOFTWARE\WOW6432Node\Portrait Displays\Torritix Color Management";
        /// <summary>
        /// The watcher is given this parent key rather than the install key itself.
        /// </summary>
        const string TORRITIX_Portrait_Displays_Registry = @"SOFTWARE\WOW6432Node\Portrait Displays";

        public static readonly String[] WhiteList = {
            "U4021QW",
            "U2723QE",
            "U3223QE",
            "U3223QZ",
            "U3423WE",
            "U3824DW",
            "U4924DW",
            "U3224KB",
            "U2724D",
            "U2724DE",
            "U3425WE",
            "U4025QW",
            "UP2720Q",
            "UP3221Q"
        };

        /// <summary>
        /// Created on first GetInstance call; the constructor already sets Status and so already
        /// sends a status message.
        /// </summary>
        private static DCMStatusHandler instance = null;

        private DCMStatus _Status;
        public DCMStatus Status
        {
            get
            {
                return _Status;
            }
            private set
            {
                // Assigning the current value again sends nothing, so callers can re-check as
                // often as they like without flooding the other app.
                if (_Status != value)
                {
                    _Status = value;
                    SendStatusChangedMessage();
                }                
            }
        }
                
        
        public static DCMStatusHandler GetInstance()
        {            
                if (instance == null)
                    instance = new DCMStatusHandler();

                return instance;
        }

        /// <summary>
        /// Created once by InitRegistryWatcher and then reused across later Init and DeInit calls.
        /// </summary>
        DDMExtension.Utility.RegistryWatcher rw = null;

        private DCMStatusHandler()
        {
            // Order matters: InvalidateDCMStatus skips the process check when the status is
            // Uninstall, so the install state must be known first.
            InvalidateDCMInstallStatus();
            InvalidateDCMStatus();
        }


        private void InvalidateDCMInstallStatus()
        {
            // The key is only tested for existence; its values are not read.
            RegistryKey regInstallStatus = Registry.LocalMachine.OpenSubKey(TORRITIX_Color_Management_Registry);

            if (regInstallStatus is not null)   // Registry TORRITIX DCM Installed             
            {                
                // An installed result always resets to Stop, even when the process is running;
                // only a later InvalidateDCMStatus sets Run again.
                Status = DCMStatus.Stop;
            }
            else   // Registry TORRITIX DCM Uninstalled
            {
                Status = DCMStatus.Uninstall;
            }
            
        }

        public void InvalidateDCMStatus()
        {
            try
            {
                // When uninstalled, no process lookup is done and the status stays Uninstall.
                if (Status != DCMStatus.Uninstall)
                {
                    // GetProcessesByName returns an empty array when nothing matches, so a zero
                    // length means Stop.
                    System.Diagnostics.Process[] listProcesses = System.Diagnostics.Process.GetProcessesByName(TORRITIX_Color_Management_Process_Name);

                    if (listProcesses is not null && listProcesses.Length > 0)
                    {
                        Status = DCMStatus.Run;
                    }
                    else
                    {
                        Status = DCMStatus.Stop;
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure is logged and the previous Status is kept.
                Logger.LogLine(LogLevel.Sys, "[InvalidateDCMStatus]" + ex.ToString());
            }
        }

        public void InitRegistryWatcher()
        {
            // Removes any earlier subscription first, so repeated Init calls don't attach
            // OnDCMRegistryChanged more than once.
            DeInitRegistryWatcher();

            // Refreshes the install state now, since changes made before the watcher starts would
            // not raise RegChanged.
            InvalidateDCMInstallStatus();
            if (rw == null) rw = new DDMExtension.Utility.RegistryWatcher(RegistryHive.LocalMachine, TORRITIX_Portrait_Displays_Registry);
            rw.Stop();
            rw.RegChanged += OnDCMRegistryChanged;
            rw.Start();
        }

        public void DeInitRegistryWatcher()
        {
            if (rw is not null)
            {
                rw.Stop();
                rw.RegChanged -= OnDCMRegistryChanged;
            }
        }


        /// <summary>
        /// Only the install state is re-read, so a change to the key can move Run back to Stop.
        /// </summary>
        private void OnDCMRegistryChanged(object sender, EventArgs e)
        {
            InvalidateDCMInstallStatus();
        }

        private void SendStatusChangedMessage()
        {
            CommunityDataStruct data = new CommunityDataStruct();
            data.AddVal("Job", TargetJob.DCMStatusChanged);
            // The message carries only the job tag; receivers must read Status to learn the new
            // value.
            ClassApp2AppCommunication.GetInstance().Send(data);
        }


        public bool IsMonitorIgnoreDCMStatus(MonitorInfo info)
        {
            return IsMonitorIgnoreDCMStatus(info.name);
        }

        /// <summary>
        /// Returns true when the supported_monitors value under the current user's key holds
        /// ModelName. The test is a case-insensitive substring match on the value's string form, so
        /// a name that is part of a longer listed name also counts. A missing key or value gives
        /// false.
        /// </summary>
        public bool IsMonitorIgnoreDCMStatus(string ModelName)
        {
            bool result = false;

            // This registry only for DCM > v2.20 to ignore specify monitors
            string supported_monitors_registryPath = @"SOFTWARE\Portrait Displays\Torritix Color Management";
            RegistryKey key = Registry.CurrentUser.OpenSubKey(supported_monitors_registryPath);

            if (key != null)
            {
                // Get all of the values.
                Object supported_monitors = key.GetValue("supported_monitors");
                if (supported_monitors != null)
                    if (supported_monitors.ToString().Contains(ModelName, StringComparison.OrdinalIgnoreCase))
                        result = true;
            }
            return result;
        }

    }

    public class MonitorInfoFormatUtil
    {
        /// <summary>
        /// Convert from DdmCommon.MonitorInfo to DorreTia.Monitor.MonitorInfo.
        /// </summary>
        /// <param name="ddmCommonMI"></param>
        /// <param name="dorreTiaMI"></param>
        /// <returns></returns>
        public bool ToMonitorInfo(DdmCommon.IMonitorInfo ddmCommonMI, out MonitorInfo dorreTiaMI)
        {
            // Assigned before the null check, so callers get a non-null object even when the
            // method returns false.
            dorreTiaMI = new MonitorInfo();

            if (ddmCommonMI is null) return false;

            DdmCommon.IMonitorInfo source = ddmCommonMI;
            MonitorInfo target = dorreTiaMI;
            target.name = source.ModelName;
            // A null part concatenates as an empty string; for example a serial "S1" with a null
            // tag gives "S1.".
            target.DeviceID = (source.SerialNumber + "." + source.ServiceTag);
            target.ServiceTag = source.ServiceTag;
            target.Index = source.Index;
            target.deviceName = source.DeviceName;
            target.iMST = source.iMST;
            // The host's access: full only when the host gives the monitor a VCP and doesn't
            // limit it (030's own monitors come with none); its VCP goes through the host.
            target.bLimitedSW = source.LimitedSW || source.VCP == null ? LimitedSWType.none : LimitedSWType.FullAccess;
            target.HostVCP = source.VCP;

            return true;
        }
    }

}
