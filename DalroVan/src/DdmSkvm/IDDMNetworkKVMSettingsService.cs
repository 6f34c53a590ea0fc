/*
 * Contract for reporting whether the network KVM setting is on.
 */
namespace DalroVan.DdmSkvm
{
    public interface IDDMNetworkKVMSettingsService
    {
        public bool isNetowrkKVMOn();
    }
}
