/*
 * Contract for fetching baseboard details locally or from a named computer, possibly null.
 */
namespace Torritix.Client.Framework.Plugin.DeviceManager.Common.Discovery.Interfaces
{
    public interface IWmiBaseBoardInfo
    {
        WmiBaseBoardInfo? Discover();

        WmiBaseBoardInfo? Discover(string computerName);
    }
}
