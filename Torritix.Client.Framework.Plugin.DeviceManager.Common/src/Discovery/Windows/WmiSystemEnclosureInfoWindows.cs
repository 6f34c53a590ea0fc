/*
 * Reads the SMBIOS asset tag and serial number of the system enclosure from WMI for a local or
 * named computer, taking the first Win32_SystemEnclosure instance and returning null if there is
 * none.
 */
using Torritix.Client.Framework.Common;
using Torritix.Client.Framework.Plugin.DeviceManager.Common.Discovery.Interfaces;

namespace Torritix.Client.Framework.Plugin.DeviceManager.Common.Discovery.Windows
{
    public class WmiSystemEnclosureInfoWindows : IWmiSystemEnclosureInfo
    {
        public WmiSystemEnclosureInfo? Discover()
        {
            return Discover(".");
        }

        public WmiSystemEnclosureInfo? Discover(string computerName)
        {
            using (var wmiHelper = new WmiHelper("root\\cimv2", "Win32_SystemEnclosure", computerName))
            {
                using var e = wmiHelper.Collection?.GetEnumerator();
                // Any further enclosure instances are ignored.
                if (e?.MoveNext() == true)
                {
                    var wmiSystemEnclosureInfo = new WmiSystemEnclosureInfo
                    {
                        SMBIOSAssetTag = WmiHelper.GetProp(e.Current, "SMBIOSAssetTag"),
                        SerialNumber = WmiHelper.GetProp(e.Current, "SerialNumber")
                    };
                    return wmiSystemEnclosureInfo;
                }
            }
            // Null also when the helper exposes no collection.
            return null;
        }
    }
}
