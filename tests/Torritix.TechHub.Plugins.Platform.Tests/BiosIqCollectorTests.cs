using Torritix.TechHub.Datatypes;
using Torritix.TechHub.Plugins.CommonPlatformServices.Interfaces;
using Torritix.TechHub.Sdk.Common.Identifiers;
using Xunit;

namespace Torritix.TechHub.Plugins.Platform.Tests;

public class BiosIqCollectorTests
{
    private sealed class FakeSource(params string[] events) : IPrebootBiosIqSource
    {
        public bool Deleted { get; private set; }
        public IEnumerable<string> GetEventsJson() => events;
        public void DeleteAllRecords() => Deleted = true;
    }

    private static (BiosIqCollector Collector, FakePlatformServices Cps) Start()
    {
        var host = new PluginHost();
        var cps = new FakePlatformServices();
        host.Add(cps);
        return (host.Start(agent => new BiosIqCollector(agent)), cps);
    }

    private static async Task<List<T>> Collect<T>(BiosIqCollector collector) where T : Google.Protobuf.IMessage<T>, new()
    {
        var items = await collector.CollectAsync(Common.DatatypeMetadataVault.GetDatatypeId(typeof(T).Name), ItemId.All, CancellationToken.None);
        return items.Select(i => new Google.Protobuf.MessageParser<T>(() => new T()).ParseFrom(i.SerializedBlob)).ToList();
    }

    [Fact]
    public async Task Preboot_events_are_read_repaired_and_given_log_times_and_the_sources_are_emptied()
    {
        var (collector, cps) = Start();
        var source = new FakeSource(
            """{"EventName":"BIOSIQ_BOOT_EVENT","ScenarioName":"AtBoot","LogTime":"2024-03-01T08:00:00Z","Data":[{"TimeStamp":"2024-03-01T07:59:00Z","Reason":"Power"}]}""",
            """{"EventName":"BIOSIQ_ALERT","ScenarioName":"Alert","Data":[{"AddnData:""Code":"0x3808101""}],"IsMfgTelemetry":true}""",
            "{not json",
            "  ");
        cps.Sources.Add(source);

        var events = await Collect<BiosIqGenericEvent>(collector);

        Assert.Equal(2, events.Count);
        var boot = events[0];
        Assert.Equal(("AtBoot", false, "Power"), (boot.ScenarioName, boot.IsLogTimeGenerated, boot.Data[0].DataMap["Reason"]));
        Assert.Equal(new DateTime(2024, 3, 1, 8, 0, 0, DateTimeKind.Utc), boot.LogTime.ToDateTime());
        Assert.Equal(new DateTime(2024, 3, 1, 7, 59, 0, DateTimeKind.Utc), boot.DataMapTimestamp.ToDateTime());
        var alert = events[1];
        Assert.Equal(("""{"Code":"0x3808101"}""", true, true), (alert.Data[0].DataMap["AddnData"], alert.IsLogTimeGenerated, alert.IsMfgTelemetry));
        Assert.Equal(new DateTime(2024, 3, 1, 8, 0, 1, DateTimeKind.Utc), alert.LogTime.ToDateTime());
        Assert.True(source.Deleted);
    }

    [Fact]
    public async Task Mmio_register_dumps_are_decoded_bit_by_bit()
    {
        var (collector, cps) = Start();
        cps.MmioEvents[(0x00, 0x00)] = [0x05, 0x00, 0x02, 0x00, 0x34, 0x12, 0x00, 0x00];
        cps.MmioEvents[(0x00, 0x06)] = [0x10, 0x27, 0xE8, 0x03, 0, 0, 0, 0, 0, 0, 0, 0, 0x7F, 0x01, 0x02, 0xFF, 0xFF];

        var prochot = Assert.Single(await Collect<BiosIqMmioEcProchotStatus>(collector));
        var power = Assert.Single(await Collect<BiosIqMmioEcPowerData>(collector));

        Assert.Equal((true, false, true, false, true, 0x1234u), (prochot.Source0Active, prochot.Source1Active, prochot.Source2Active, prochot.Source0Occurred, prochot.Source1Occurred, prochot.ProchotCount));
        Assert.Equal((10000u, 1000u, 0x7Fu, 0x01u, 0x02u, 0xFFFFu), (power.Value0, power.Value1, power.Byte0, power.Byte1, power.Byte2, power.Value6));
    }

    [Fact]
    public async Task Battery_status_low_byte_is_not_mixed_with_the_high_status()
    {
        var (collector, cps) = Start();
        cps.MmioEvents[(0x00, 0x03)] = [0x01, 0x5A, 0x34, 0x12];

        var battery = Assert.Single(await Collect<BiosIqMmioEcNonTorritixBattStatus>(collector));

        Assert.Equal((0x5Au, 0x1234u), (battery.StatusLow, battery.StatusHigh));
    }

    [Fact]
    public async Task A_register_read_that_fails_collects_nothing()
    {
        var (collector, _) = Start();

        Assert.Empty(await Collect<BiosIqMmioEcKbBacklight>(collector));
    }
}
