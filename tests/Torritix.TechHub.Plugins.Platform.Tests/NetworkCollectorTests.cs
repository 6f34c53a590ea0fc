using Torritix.TechHub.Datatypes;
using Torritix.TechHub.Sdk.Common.Identifiers;
using Xunit;

namespace Torritix.TechHub.Plugins.Platform.Tests;

public class NetworkCollectorTests
{
    [Fact]
    public async Task Lan_collector_offers_static_and_dynamic_data_and_answers_empty_where_the_adapter_query_gets_no_rows()
    {
        var collector = new PluginHost().Start(agent => new LANPlugin(agent));

        Assert.Equal(new[] { new LANStaticData().Metadata.DatatypeId, new LANDynamicData().Metadata.DatatypeId }.OrderBy(id => id.ToString()), collector.SupportedDatatypes.OrderBy(id => id.ToString()));
        // The adapters come from WMI (MSFT_NetAdapter), which only Windows answers.
        foreach (var datatype in collector.SupportedDatatypes)
        {
            Assert.Empty(await collector.CollectAsync(datatype, new ItemId("Lan_PCI\\VEN_1"), CancellationToken.None));
        }
    }

    [Fact]
    public void Wlan_collector_opens_the_native_wifi_client_on_windows_only()
    {
        // The retriever opens its Native Wifi handle when the plugin is made.
        Assert.Contains("wlanapi", Assert.Throws<DllNotFoundException>(() => new PluginHost().Start(agent => new WLANPlugin(agent))).Message);
    }
}
