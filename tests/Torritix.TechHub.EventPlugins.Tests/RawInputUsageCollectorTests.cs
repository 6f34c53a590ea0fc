using Torritix.TechHub.Common;
using Torritix.TechHub.Datatypes;
using Torritix.TechHub.Plugins;
using Torritix.TechHub.Plugins.SystemNotification.Events;
using Torritix.TechHub.Sdk.Common.Identifiers;
using Xunit;
using DeviceType = Torritix.TechHub.Plugins.SystemNotification.Events.RawInputUsageEvent.DeviceType;

namespace Torritix.TechHub.EventPlugins.Tests;

[Collection("agent")]
public class RawInputUsageCollectorTests
{
    private static readonly DatatypeId UsageInfo = new RawInputUsageInfo().Metadata.DatatypeId;

    private static RawInputUsageEvent Usage(params (DeviceType, TimeSpan)[] usage) =>
        new() { Interval = TimeSpan.FromMinutes(1), TotalTimeOfUsingDevice = usage.ToList() };

    [Fact]
    public async Task CachedEventsAreSummedPerDeviceTypeOnceEach()
    {
        using var agent = new EventAgent("Torritix.TechHub.Plugins.SystemNotification.dll", "Torritix.TechHub.Plugins.RawInputUsage.dll");
        var collector = agent.Plugin<RawInputUsageCollector>();
        collector.OnRawInputUsageEvent(Usage((DeviceType.BuiltInKeyboard, TimeSpan.FromSeconds(3)), (DeviceType.Unknown, TimeSpan.FromSeconds(9))));
        collector.OnRawInputUsageEvent(Usage((DeviceType.BuiltInKeyboard, TimeSpan.FromSeconds(5)), (DeviceType.Touchpad, TimeSpan.FromSeconds(2))));

        var info = Assert.IsType<CollectionDatatypeItem<RawInputUsageInfo>>(
            Assert.Single(await collector.CollectAsync(UsageInfo, ItemId.All, CancellationToken.None))).Value;

        Assert.Equal(TimeSpan.FromMinutes(2), info.SamplingInterval.ToTimeSpan());
        Assert.Equal(new[] { (RawInputType.Keyboard, TimeSpan.FromSeconds(8)), (RawInputType.Touchpad, TimeSpan.FromSeconds(2)) },
            info.Data.Select(d => (d.Type, d.TotalUsage.ToTimeSpan())));

        var next = Assert.IsType<CollectionDatatypeItem<RawInputUsageInfo>>(
            Assert.Single(await collector.CollectAsync(UsageInfo, ItemId.All, CancellationToken.None))).Value;
        Assert.Empty(next.Data);
        await Assert.ThrowsAsync<ArgumentOutOfRangeException>(() => collector.CollectAsync(UsageInfo, new ItemId("Other"), CancellationToken.None));
    }
}
