/*
 * Reads the motherboard's manufacturer and serial number from the Win32_BaseBoard WMI class on a
 * local or named computer and wraps them in a WmiBaseBoardInfo. Only the first returned instance
 * is used, and null means no instance was found.
 */
using Torritix.Client.Framework.Common;
using Torritix.Client.Framework.Plugin.DeviceManager.Common.Discovery.Interfaces;

namespace Torritix.Client.Framework.Plugin.DeviceManager.Common.Discovery.Windows
{
    internal class WmiBaseBoardInfoWindows : IWmiBaseBoardInfo
    {
        public WmiBaseBoardInfo? Discover()
        {
            // "." is the WMI name for the local computer.
            return Discover(".");
        }

        public WmiBaseBoardInfo? Discover(string computerName)
        {
            using (var wmiHelper = new WmiHelper("root\\cimv2", "Win32_BaseBoard", computerName))
            {
                using var e = wmiHelper.Collection?.GetEnumerator();
                if (e?.MoveNext() == true)
                {
                    var wmiBaseBoardInfo = new WmiBaseBoardInfo
                    {
                        Manufacturer = WmiHelper.GetProp(e.Current, "Manufacturer"),
                        SerialNumber = WmiHelper.GetProp(e.Current, "SerialNumber")
                    };
                    
                    return wmiBaseBoardInfo;
                }
            }

            // Reached when the query yields no collection or no instances.
            return null;
        }
    }
}
