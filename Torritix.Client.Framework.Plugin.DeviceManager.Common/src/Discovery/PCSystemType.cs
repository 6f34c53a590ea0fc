/*
 * Lists PC system categories as integer values.
 */
namespace Torritix.Client.Framework.Plugin.DeviceManager.Common.Discovery
{
    public enum PCSystemType
    {
        // The following value is from Win32_ComputerSystem
        Unspecified = 0,
        /// <summary>
        /// Implicit numbering continues from zero, so Desktop is 1, Mobile 2 and Maximum 9.
        /// </summary>
        Desktop,
        Mobile,
        Workstation,
        EnterpriseServer,
        SOHOServer,
        AppliancePC,
        PerformanceServer,
        Slate,
        Maximum
    }
}
