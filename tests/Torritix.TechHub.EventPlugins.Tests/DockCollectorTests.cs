using System.Reflection;
using System.Runtime.InteropServices;
using Torritix.TechHub.Common;
using Torritix.TechHub.Datatypes;
using Torritix.TechHub.Plugins;
using Torritix.TechHub.Plugins.SystemNotification;
using Torritix.TechHub.Plugins.SystemNotification.Events;
using Torritix.TechHub.Plugins.SystemNotification.Providers;
using Torritix.TechHub.Sdk.Common.Identifiers;
using Xunit;
using static Torritix.TechHub.EventPlugins.Tests.EventAgent;

namespace Torritix.TechHub.EventPlugins.Tests;

[Collection("agent")]
public class DockCollectorTests
{
    private static readonly DatatypeId DockInfoId = new DockInfo().Metadata.DatatypeId;
    private static readonly DatatypeId DockStateId = new DockStateEvent().Metadata.DatatypeId;

    [Fact]
    public async Task RaisedDockInfoIsCachedUpToTenAndCollectedOnce()
    {
        using var agent = new EventAgent("Torritix.TechHub.Plugins.SystemNotification.dll", "Torritix.TechHub.Plugins.CommonPlatformServices.dll",
            "Torritix.TechHub.Plugins.Dock.dll");
        var collector = agent.Plugin<DockCollector>();
        var retriever = (DockRetriever)typeof(DockCollector).GetField("_dockRetriever", BindingFlags.NonPublic | BindingFlags.Instance)!.GetValue(collector);
        var raise = (EventHandler<IDockRetriever.DockInfoRaisedEventArgs>)typeof(DockRetriever)
            .GetField(nameof(DockRetriever.DockInfoRaised), BindingFlags.NonPublic | BindingFlags.Instance)!.GetValue(retriever);

        for (int i = 0; i < 11; i++)
        {
            var info = new DockInfo { DevicePath = $@"\\?\HID#VID_413C&PID_B06E#{i}", MarketingName = $"Dock {i}" };
            raise(retriever, new IDockRetriever.DockInfoRaisedEventArgs(DockRetriever.ToDockInfoItemId(info.MarketingName), info, DateTimeOffset.UtcNow));
        }

        Assert.Equal("Dock 3", Assert.Single(await Collect<DockInfo>(collector, DockInfoId, new ItemId("Dock_Dock 3"))).MarketingName);
        var rest = await Collect<DockInfo>(collector, DockInfoId, ItemId.All);
        Assert.Equal(Enumerable.Range(1, 10).Where(i => i != 3).Select(i => $"Dock {i}"), rest.Select(d => d.MarketingName));

        // Nothing cached: dock info is read afresh (no docks here), state events are not.
        Assert.Empty(await Collect<DockInfo>(collector, DockInfoId, ItemId.All));
        Assert.Empty(await Collect<DockStateEvent>(collector, DockStateId, ItemId.All));
        await Assert.ThrowsAsync<ArgumentOutOfRangeException>(() => collector.CollectAsync(DockStateId, new ItemId("DockEvent_X"), CancellationToken.None));
    }

    [Fact]
    public void DeviceNamesMatchOnTheirFirstTwoSegments()
    {
        var match = typeof(DockRetriever).GetMethod("MatchDeviceName", BindingFlags.NonPublic | BindingFlags.Instance)!;
        var retriever = new DockRetriever(null, Torritix.TechHub.Sdk.Common.Utilities.Logging.DtpLog.Create("DockTest"));
        bool Matches(string path) => (bool)match.Invoke(retriever, [path, @"HID\VID_413C&PID_B06E"])!;

        Assert.True(Matches(@"\\?\hid#vid_413c&pid_b06e#7&2a&0&0000#{4d1e55b2-f16f-11cf-88cb-001111000030}"));
        Assert.False(Matches(@"\\?\HID#VID_413C&PID_B06F#7&2a&0&0000#{4d1e55b2-f16f-11cf-88cb-001111000030}"));
        Assert.False(Matches(@"HID#VID_413C&PID_B06E#7"));
        Assert.False(Matches(@"\\?\HID"));
        Assert.False(Matches(@"\\?\"));
    }

    [Fact]
    public void DeviceInterfaceArrivalAndRemovalBecomeEvents()
    {
        var provider = new DeviceChangeProvider();
        var events = new List<DeviceChangeEvent>();
        ((IEventNotificationProvider)provider).EventDelivered += (_, e) => events.Add((DeviceChangeEvent)e);
        var classId = Guid.Parse("4D1E55B2-F16F-11CF-88CB-001111000030");
        const string name = @"\\?\HID#VID_413C&PID_B06E#1#{4d1e55b2-f16f-11cf-88cb-001111000030}";
        IntPtr broadcast = Marshal.AllocHGlobal(28 + (name.Length + 1) * 2);
        try
        {
            Marshal.WriteInt32(broadcast, 0, 28 + (name.Length + 1) * 2);
            Marshal.WriteInt32(broadcast, 4, 5);
            Marshal.Copy(classId.ToByteArray(), 0, broadcast + 12, 16);
            Marshal.Copy((name + "\0").ToCharArray(), 0, broadcast + 28, name.Length + 1);

            provider.OnMessageReceived(null, new Win32MessageArgument(0x0219, 0x8000, (nuint)broadcast));
            provider.OnMessageReceived(null, new Win32MessageArgument(0x0219, 0x8004, (nuint)broadcast));
            provider.OnMessageReceived(null, new Win32MessageArgument(0x0219, 0x0007, (nuint)broadcast));
            Marshal.WriteInt32(broadcast, 4, 2);
            provider.OnMessageReceived(null, new Win32MessageArgument(0x0219, 0x8000, (nuint)broadcast));
        }
        finally
        {
            Marshal.FreeHGlobal(broadcast);
        }

        Assert.Equal(new[] { DeviceChangeEvent.EventType.Insertion, DeviceChangeEvent.EventType.Removal }, events.Select(e => e.Type));
        Assert.All(events, e => Assert.Equal((classId, name), (e.ClassId, e.DeviceName)));
    }
}
