/*
 * Queries Win32_OperatingSystem over WMI for a local or named computer and maps the first
 * instance's caption, version, serial, organization, architecture, registered user, install date
 * and last boot time into a WmiOpSysInfo, or returns null when nothing comes back.
 */
using Torritix.Client.Framework.Common;
using Torritix.Client.Framework.Plugin.DeviceManager.Common.Discovery.Interfaces;
using System;

namespace Torritix.Client.Framework.Plugin.DeviceManager.Common.Discovery.Windows
{
    public class WmiOpSysInfoWindows : IWmiOpSysInfo
    {
        public WmiOpSysInfo? Discover()
        {
            return Discover(".");
        }

        public WmiOpSysInfo? Discover(string computerName)
        {
            using (var wmiHelper = new WmiHelper("root\\cimv2", "Win32_OperatingSystem", computerName))
            {
                // The helper and this enumerator are both disposed on every exit, including the
                // early return below; a null enumerator is allowed and is simply not disposed.
                using var e = wmiHelper.Collection?.GetEnumerator();
                // Comparing the nullable result to true treats a missing collection the same as an
                // empty one.
                if (e?.MoveNext() == true)
                {
                    var wmiOpSysInfo = new WmiOpSysInfo
                    {
                        Name = WmiHelper.GetProp(e.Current, "Caption"),
                        Version = WmiHelper.GetProp(e.Current, "Version"),
                        SerialNumber = WmiHelper.GetProp(e.Current, "SerialNumber"),
                        Organization = WmiHelper.GetProp(e.Current, "Organization"),
                        Architecture = WmiHelper.GetProp(e.Current, "OSArchitecture"),
                        RegisteredUser = WmiHelper.GetProp(e.Current, "RegisteredUser"),
                        InstallDate = WmiHelper.GetDateTime(e.Current, "InstallDate"),
                        LastBootTime = WmiHelper.GetDateTime(e.Current, "LastBootUpTime")
                    };
                    return wmiOpSysInfo;
                }
            }

            return null;
        }
    }
}
