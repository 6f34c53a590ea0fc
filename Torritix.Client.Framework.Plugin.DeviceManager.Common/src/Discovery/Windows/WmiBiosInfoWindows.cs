using Torritix.Client.Framework.Plugin.DeviceManager.Common.Discovery.Interfaces;

namespace Torritix.Client.Framework.Plugin.DeviceManager.Common.Discovery.Windows
{
    /// <summary>
    /// Reads the BIOS from the Win32_BIOS class in root\cimv2.
    /// </summary>
    internal class WmiBiosInfoWindows : IWmiBiosInfo
    {
        public WmiBiosInfo? Discover()
        {
            return Discover(".");
        }

        public WmiBiosInfo? Discover(string computerName)
        {
            using (var wmiHelper = new WmiHelper("root\\cimv2", "Win32_BIOS", computerName))
            {
                using var e = wmiHelper.Collection?.GetEnumerator();
                if (e?.MoveNext() == true)
                {
                    return new WmiBiosInfo
                    {
                        Name = WmiHelper.GetProp(e.Current, "Name"),
                        Manufacturer = WmiHelper.GetProp(e.Current, "Manufacturer"),
                        SerialNumber = WmiHelper.GetProp(e.Current, "SerialNumber"),
                        Version = WmiHelper.GetProp(e.Current, "Version"),
                        SMBiosVersion = WmiHelper.GetProp(e.Current, "SMBIOSBIOSVersion")
                    };
                }
            }

            return null;
        }
    }
}
