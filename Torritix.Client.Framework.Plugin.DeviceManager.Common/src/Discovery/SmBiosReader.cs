/*
 * Reads the raw SMBIOS table bytes for the local machine from the MSSMBios_RawSMBiosTables class
 * in root\wmi. It returns the SMBiosData property of the first instance that has one, matched
 * without regard to case.
 */
using Torritix.Client.Framework.Plugin.DeviceManager.Common.Discovery.Interfaces;
using System;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Management;

namespace Torritix.Client.Framework.Plugin.DeviceManager.Common.Discovery
{
    [ExcludeFromCodeCoverage]
    public class SmBiosReader : ISmBiosReader
    {
        #region ISmBiosReader Members

        public byte[] GetBytes()
        {
            ManagementScope scope = new ManagementScope(@"\\.\root\wmi");
            ObjectQuery query = new ObjectQuery("SELECT * from MSSMBios_RawSMBiosTables");
            using (ManagementObjectSearcher searcher = new ManagementObjectSearcher(scope, query))
            using (ManagementObjectCollection collection = searcher.Get())
                foreach (ManagementBaseObject obj in collection)
                    using (obj)
                        foreach (var prop in obj.Properties)
                            if (prop.Name.Equals("smbiosdata", StringComparison.CurrentCultureIgnoreCase))
                                return (byte[])prop.Value;
                        
            // Reached only when no instance has an SMBiosData property, so callers get an
            // exception rather than an empty array.
            throw new InvalidOperationException();            
        }

        #endregion
    }
}
