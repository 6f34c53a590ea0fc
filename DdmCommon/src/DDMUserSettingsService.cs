/*
 * Exposes the supported-monitor list stored in DDMNetworkUserSettings through
 * IDDMUserSettingsService. Reads pass the stored list straight through, replacing clears the list
 * before adding, and appending adds to whatever is already stored.
 */
using DdmCommon;
using DorreTia.Utility;
using System.Collections.Generic;

namespace DdmCommon
{
    public class DDMUserSettingsService : IDDMUserSettingsService
    {
        public DDMUserSettingsService() { }

        public List<string> GetSupportedMonitorList()
        {
            List<string> list = DDMNetworkUserSettings.NetworkKVMMonitorList;
            return list;
        }

        public void SetSupportedMonitorList(List<string> list)
        {
            // Clearing comes before the null check, so passing null empties the stored list.
            DDMNetworkUserSettings.clearNetworkKVMMonitorList();

            if (list!=null)
            {
                foreach (string m in list)
                {
                    DDMNetworkUserSettings.addNetworkKVMMonitorList(m);
                }
            }
        }

        public void AppendSupportedMonitorList(List<string> list)
        {
            if (list != null)
            {
                foreach (string m in list)
                {
                    DDMNetworkUserSettings.addNetworkKVMMonitorList(m);
                }
            }
        }
    }
}
