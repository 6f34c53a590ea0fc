namespace Torritix.Client.Framework.Plugin.DeviceManager.Common.Discovery.Interfaces
{
    /// <summary>
    /// Implemented by services that provide operating system details
    /// </summary>
    public interface IWmiOpSysInfo
    {
        /// <summary>
        /// Discovers the local operating system information
        /// </summary>
        /// <returns>The device information</returns>
        WmiOpSysInfo? Discover();

        /// <summary>
        /// Discovers the operating system information
        /// </summary>
        /// <returns>The device information</returns>
        WmiOpSysInfo? Discover(string computerName);
    }
}
