using DeviceService.Stub;
using JalraRix.DPeM.Broker;
using PelneVio.Common.Enums;
using Torritix.TechHub.Common.Peripheral;
using Torritix.TechHub.Sdk.Common.Identifiers;
using Torritix.TechHub.Sdk.Common.Utilities.Logging;

namespace Peripheral.Tests;

[Collection("device service")]
public class BrokerTests(DeviceServiceFixture fixture)
{
    private static ILogicalDevice3 Find(IClient client, StandInObject device)
    {
        var id = Guid.Parse((string)device["id"]);
        return client.DeviceManager.Devices.SelectMany(p => p.Devices).OfType<ILogicalDevice3>().FirstOrDefault(d => d.Id == id);
    }

    [Fact]
    public void A_mouse_that_the_service_adds_reads_sets_and_reports_its_dpi()
    {
        var mouse = fixture.AddDevice(DeviceType.Dongle, DeviceType.Mouse, DeviceInterfaceType.USB, "Test Mouse", d =>
        {
            d["isDPILevelSupported"] = true;
            d["dpiLevel"] = 2;
        });
        DeviceServiceFixture.WaitUntil(() => Find(fixture.Client, mouse) != null);
        var device = Find(fixture.Client, mouse);
        Assert.Equal(2, device.DpiLevel);
        Assert.True(device.IsDPILevelSupported);

        int reported = -1;
        device.DpiLevelChanged += (_, level) => reported = level;
        device.SetDPILevel(4);

        Assert.Equal(4, mouse["dpiLevel"]);
        Assert.Equal(4, reported);
        Assert.Equal(4, device.DpiLevel);
    }

    [Fact]
    public void A_wired_headset_reports_several_connected_while_another_of_its_model_is()
    {
        var first = fixture.AddDevice(DeviceType.PhysicalWired, DeviceType.Headset, DeviceInterfaceType.USB, "Twin headset");
        DeviceServiceFixture.WaitUntil(() => Find(fixture.Client, first) != null);
        var headset = (ILogicalDeviceHeadset)Find(fixture.Client, first);
        Assert.False(headset.IsMultipleWiredHeadsetsConnected);

        // A second headset of the model on its own receiver, then that receiver removed.
        var receiver = BrokerService.NewDevice((int)DeviceType.PhysicalWired, (int)DeviceInterfaceType.USB, "Twin headset receiver");
        fixture.Service.AddPhysicalDevice(receiver);
        fixture.Service.AddLogicalDevice(receiver, BrokerService.NewDevice((int)DeviceType.Headset, (int)DeviceInterfaceType.USB, "Twin headset"));
        DeviceServiceFixture.WaitUntil(() => headset.IsMultipleWiredHeadsetsConnected);
        fixture.Service.RemovePhysicalDevice(receiver);
        DeviceServiceFixture.WaitUntil(() => !headset.IsMultipleWiredHeadsetsConnected);
    }

    [Fact]
    public void A_removed_wired_audio_device_no_longer_follows_the_settings()
    {
        var physical = BrokerService.NewDevice((int)DeviceType.PhysicalWiredAudio, (int)DeviceInterfaceType.Audio, "Removed speaker receiver");
        var logical = BrokerService.NewDevice((int)DeviceType.LogicalDeviceWiredAudio, (int)DeviceInterfaceType.Audio, "Removed speaker", "removed-speaker");
        fixture.Service.AddPhysicalDevice(physical);
        fixture.Service.AddLogicalDevice(physical, logical);
        DeviceServiceFixture.WaitUntil(() => Find(fixture.Client, logical) != null);
        var speaker = (ILogicalWiredAudio)Find(fixture.Client, logical);
        fixture.Service.RemovePhysicalDevice(physical);
        DeviceServiceFixture.WaitUntil(() => Find(fixture.Client, logical) == null);

        string renamed = null;
        speaker.NameChanged += name => renamed = name;
        fixture.Service.Settings.setDevicePluginSetting("removed-speaker", "WiredAudioIMicNS", "True");
        fixture.Service.Settings.setVolatileSetting(true, "GeoID_ForUltraSharpDeviceNames", "");

        Assert.False(speaker.IsIMicNSEnabled);
        Assert.Null(renamed);
    }

    [Fact]
    public void A_removed_mouse_no_longer_follows_its_collaboration_setting()
    {
        var receiver = BrokerService.NewDevice((int)DeviceType.Dongle, (int)DeviceInterfaceType.USB, "Removed mouse receiver");
        var logical = BrokerService.NewDevice((int)DeviceType.Mouse, (int)DeviceInterfaceType.USB, "Removed mouse", "removed-mouse");
        logical.Method("pluginId", _ => "removed-mouse");
        fixture.Service.AddPhysicalDevice(receiver);
        fixture.Service.AddLogicalDevice(receiver, logical);
        DeviceServiceFixture.WaitUntil(() => Find(fixture.Client, logical) != null);
        var mouse = Find(fixture.Client, logical);
        fixture.Service.RemovePhysicalDevice(receiver);
        DeviceServiceFixture.WaitUntil(() => Find(fixture.Client, logical) == null);

        fixture.Service.Settings.setDevicePluginSetting("removed-mouse", "Collaboration", "False");

        Assert.True(mouse.IsCollaborationKeyEnable);
    }

    [Fact]
    public void A_device_named_for_japan_takes_the_name_of_its_model_once()
    {
        fixture.Service.Settings.setVolatileSetting(true, "GeoID_ForUltraSharpDeviceNames", "122");
        try
        {
            var monitor = BrokerService.NewDevice((int)DeviceType.PhysicalWired, (int)DeviceInterfaceType.USB, "UltraSharp 32");
            monitor["modelNumber"] = "U3223QZ";
            fixture.Service.AddPhysicalDevice(monitor);
            var id = Guid.Parse((string)monitor["id"]);
            DeviceServiceFixture.WaitUntil(() => fixture.Client.DeviceManager.Devices.Any(d => d.Id == id));

            Assert.Equal("Digital Hi-End 32 for U3223QZ", fixture.Client.DeviceManager.Devices.First(d => d.Id == id).Name);

            // Setting the region again gives the same name, not a second model suffix.
            fixture.Service.Settings.setVolatileSetting(true, "GeoID_ForUltraSharpDeviceNames", "122");

            Assert.Equal("Digital Hi-End 32 for U3223QZ", fixture.Client.DeviceManager.Devices.First(d => d.Id == id).Name);
        }
        finally
        {
            fixture.Service.Settings.setVolatileSetting(true, "GeoID_ForUltraSharpDeviceNames", "");
        }
    }

    [Fact]
    public void A_global_switch_is_stored_by_the_service_and_reported_back()
    {
        var settings = fixture.Client.SettingsManager;
        bool? reported = null;
        settings.IsAnalyticsEnabledChanged += value => reported = value;

        settings.SetIsAnalyticsEnabled(false);

        Assert.False(settings.IsAnalyticsEnabled);
        Assert.False(reported);
        Assert.Equal("False", fixture.Service.Settings.getVolatileSetting(true, "IsAnalyticsEnabled"));
    }

    [Fact]
    public void The_device_filter_keeps_only_its_kind_and_refuses_an_item_it_does_not_hold()
    {
        var filter = new DeviceFilterManager(DtpLog.Create("test"), fixture.Client.DeviceManager, DeviceInterfaceType.Audio, new List<DeviceType> { DeviceType.Speakers });
        int before = filter.GetPeripheralList().Count;
        var physical = BrokerService.NewDevice((int)DeviceType.PhysicalWiredAudio, (int)DeviceInterfaceType.Audio, "Speaker");
        var keyboard = BrokerService.NewDevice((int)DeviceType.Keyboard, (int)DeviceInterfaceType.Audio, "Not a speaker");
        var speaker = BrokerService.NewDevice((int)DeviceType.Speakers, (int)DeviceInterfaceType.Audio, "Speaker");
        fixture.Service.AddPhysicalDevice(physical);
        fixture.Service.AddLogicalDevice(physical, keyboard);
        fixture.Service.AddLogicalDevice(physical, speaker);

        Assert.Equal(before + 1, filter.GetPeripheralList().Count);
        int index = filter.DeviceIndex(Guid.Parse((string)speaker["id"]));
        Assert.IsAssignableFrom<ILogicalWiredAudio>(filter.DeviceAt<IDevice>(new ItemId("peripherals.speaker." + index)));
        Assert.Throws<NotSupportedException>(() => filter.DeviceIndex(Guid.Parse((string)keyboard["id"])));
        Assert.Throws<NotSupportedException>(() => filter.DeviceAt<IDevice>(new ItemId("peripherals.speaker." + (index + 1))));
    }
}

public class PeripheralItemIdTests
{
    [Fact]
    public void An_item_id_splits_into_base_name_and_slot_index()
    {
        var slotted = new PeripheralItemId(new ItemId("peripherals.mouse.2"));
        Assert.Equal("peripherals.mouse", slotted.BaseName);
        Assert.Equal(2, slotted.ItemIndex);
        Assert.True(slotted.HasItemIndex);

        var whole = new PeripheralItemId(new ItemId("peripherals.mouse"));
        Assert.False(whole.HasItemIndex);
        Assert.Equal("peripherals.mouse", whole.BaseName);

        Assert.Equal("peripherals.mouse.3", new PeripheralItemId("peripherals.mouse", 3).ToItemId().ToString());
        Assert.Equal("peripherals.mouse", new PeripheralItemId("peripherals.mouse", -1).ItemName);
    }
}

public class EventHandlerIndexTests
{
    [Fact]
    public async Task A_subscription_receives_its_item_events_until_removed()
    {
        var index = new EventHandlerIndex(DtpLog.Create("test"));
        var item = new ItemId("peripherals.mouse.0");
        var received = new TaskCompletionSource<EventArgs>();
        var id = await index.AddEventAsync(item, "DpiLevelChanged", (_, e) => received.TrySetResult(e));

        var args = new EventArgs();
        index.InvokeEvent(item, "DpiLevelChanged", args);
        Assert.Same(args, await received.Task.WaitAsync(TimeSpan.FromSeconds(30)));

        await index.RemoveEventAsync(id);
        await Assert.ThrowsAsync<ArgumentException>(() => index.RemoveEventAsync(id));
    }
}
