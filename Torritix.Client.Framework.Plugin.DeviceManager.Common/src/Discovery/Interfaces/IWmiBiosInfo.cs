/*
 * Contract for fetching BIOS details locally or by computer name, possibly null.
 */
namespace Torritix.Client.Framework.Plugin.DeviceManager.Common.Discovery.Interfaces
{
    public interface IWmiBiosInfo
    {
        WmiBiosInfo? Discover();

        WmiBiosInfo? Discover(string computerName);
    }
}
