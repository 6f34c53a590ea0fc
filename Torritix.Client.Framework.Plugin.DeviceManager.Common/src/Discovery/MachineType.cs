/*
 * Classifies a device as mobile, workstation, server, virtual or unknown.
 */
namespace Torritix.Client.Framework.Plugin.DeviceManager.Common.Discovery
{
    public enum MachineType
    {
        MobileWorkstation,
        Workstation,
        Server,
        Virtual,
        Unknown
    }
}
