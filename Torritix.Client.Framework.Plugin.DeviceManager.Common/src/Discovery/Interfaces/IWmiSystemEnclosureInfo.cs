namespace Torritix.Client.Framework.Plugin.DeviceManager.Common.Discovery.Interfaces
{
    /// <summary>
    /// Null means no enclosure was found. Callers reach this through the
    /// WmiSystemEnclosureInfo.Instance property, which defaults to the Windows implementation.
    /// </summary>
    public interface IWmiSystemEnclosureInfo
    {
        /// <summary>
        /// Discovers the local enclosure information
        /// </summary>
        /// <returns>the enclosure information</returns>
        WmiSystemEnclosureInfo? Discover();

        /// <summary>
        /// Discovers the enclosure information
        /// </summary>
        /// <param name="computerName">the computer name</param>
        /// <returns>the enclosure information</returns>
        WmiSystemEnclosureInfo? Discover(string computerName);
    }
}
