/*
 * Declares a source that returns SMBIOS data as a raw byte array.
 */
namespace Torritix.Client.Framework.Plugin.DeviceManager.Common.Discovery.Interfaces
{
    public interface ISmBiosReader
    {
        byte[] GetBytes();
    }
}
