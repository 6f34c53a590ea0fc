/*
 * Delegates the network KVM on/off query to the static DDMNetworkKVMSettings check.
 */
using DorreTia.Utility;

namespace DalroVan.DdmSkvm
{
    public class DDMNetworkKVMSettingsService : IDDMNetworkKVMSettingsService
    {
        public bool isNetowrkKVMOn()
        {
            return DDMNetworkKVMSettings.isNetowrkKVMOn();
        }
    }
}
