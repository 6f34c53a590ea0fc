/*
 * Contract for fetching wireless adapter records, optionally including dynamic readings.
 */
using Torritix.TechHub.Datatypes;

namespace Torritix.TechHub.Plugins
{
    public interface IWLANRetriever
    {
        List<WLANDataItem>? GetWLANData(bool getDynamicData = false);
    }
}
