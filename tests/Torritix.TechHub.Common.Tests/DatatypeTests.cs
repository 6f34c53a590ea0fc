using Google.Protobuf;
using Newtonsoft.Json;
using Torritix.TechHub.Analytics.Common;
using Torritix.TechHub.AnalyticsDatatypes;
using Torritix.TechHub.Datatypes;
using Torritix.TechHub.Sdk.Common.Identifiers;
using Xunit;

namespace Torritix.TechHub.Common.Tests;

public class DatatypeTests
{
    [Fact]
    public void A_datatype_item_round_trips_its_protobuf_value()
    {
        var value = new CpuDynamicPowerDataLite { PackagePowerLimit1 = 15.5f };
        var item = new CollectionDatatypeItem<CpuDynamicPowerDataLite>(value, new ItemId("cpu0"), DateTimeOffset.UtcNow);

        Assert.Equal(value, item.Value);
        Assert.Equal(value.Metadata.DatatypeId, item.DatatypeId);
        Assert.Equal(item.DatatypeId, DatatypeMetadataVault.GetDatatypeId("CpuDynamicPowerDataLite"));
    }

    [Fact]
    public void A_generated_message_binds_to_its_descriptor_and_round_trips()
    {
        var data = new CpuStaticPowerData { PackagePowerLimit1 = 28f, PackagePowerLimit1Enabled = true };

        var parsed = CpuStaticPowerData.Parser.ParseFrom(data.ToByteArray());

        Assert.Equal(data, parsed);
        Assert.Equal("PackagePowerLimit1", CpuStaticPowerData.Descriptor.Fields[1].PropertyName);
        Assert.Contains("\"PackagePowerLimit1\": 28", JsonFormatter.Default.Format(parsed));
    }

    [Fact]
    public void An_analysis_message_round_trips_through_the_descriptors_it_imports()
    {
        var analysis = new NetworkAnalysis { MACAddress = "00-11-22-33-44-55", SentPacketCount = 7, TotalBytesReceived = 4096 };
        analysis.AppsDataUsage.Add(new ApplicationInfoWithNetworkUsage { ModulePath = @"C:\Apps\browser.exe" });

        var parsed = NetworkAnalysis.Parser.ParseFrom(analysis.ToByteArray());

        Assert.Equal(analysis, parsed);
        var appsDataUsage = NetworkAnalysis.Descriptor.FindFieldByName("AppsDataUsage");
        Assert.Same(NetworkDataUsageInfoReflection.Descriptor, appsDataUsage.MessageType.File);
        Assert.Contains("\"ModulePath\": \"C:\\\\Apps\\\\browser.exe\"", JsonFormatter.Default.Format(parsed));
    }

    [Fact]
    public void Alert_subscriptions_are_equal_by_datatype_item_and_parameters()
    {
        AlertSubscription Read(string itemId, string duration) => JsonConvert.DeserializeObject<AlertSubscription>(
            $"{{\"DatatypeId\":\"{{d1}}\",\"ItemId\":{itemId},\"ParametersString\":\"\",\"Received\":\"2026-01-01T00:00:00Z\",\"Duration\":\"{duration}\"}}");

        var everyItem = Read("null", "00:10:00");

        Assert.Equal(everyItem, Read("\"*\"", "01:00:00"));
        Assert.Equal(everyItem.GetHashCode(), Read("\"*\"", "00:00:00").GetHashCode());
        Assert.NotEqual(everyItem, Read("\"disk0\"", "00:10:00"));
        Assert.Equal(Timeout.InfiniteTimeSpan, Read("null", "00:00:00").Duration);
    }
}
