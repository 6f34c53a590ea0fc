/*
 * Entry point of the service executable: it sets up logging first so later failures can be
 * recorded, runs the install-path and binary checks, applies a process mitigation policy, then
 * hands a single MouseService to the service control manager. Any exception along the way is
 * logged instead of leaving Main.
 */
using System;
using System.ServiceProcess;
using ShareMouseService;
using Serilog;
using ShareMouseUtility;
using ShareMouseUtility.Security;

namespace PathFiltering
{
    static class ServiceLauncher
    {
        private static void Main()
        {
            ServiceBase[] ServicesToRun;

            ServicesToRun = new ServiceBase[] 
            { 
                new MouseService() 
            };

            try
            {
                LogHelper.SetDdmLogFolder();
                LogHelper.InitLogger("ShareMousesService");
                BinaryCheckHelper.CheckInstallPath("\\\\.\\viogpudo");

                // CheckInstalledLibraries runs only when CheckOfficialRelease returns true.
                if (BinaryCheckHelper.CheckOfficialRelease())
                {
                    BinaryCheckHelper.CheckInstalledLibraries();
                }

                // If the policy cannot be set, Main returns quietly and the service is never
                // registered with the control manager.
                if (!MitagationPolices.SetProcessMitagationPolicy()) { return; }
                ServiceBase.Run(ServicesToRun);
            }
            catch (Exception ex)
            {
                Log.Error(ex, "ddpmnetworkservice.exe faulted due to unhandled exception");
            }
        }
    }
}
