using System.Collections.Concurrent;
using DeviceService.Stub;
using PelneVio.Common.Enums;
using SOLTARIX.SA.Common;
using SOLTARIX.SA.Common.Settings;
using SOLTARIX.SA.Plugins.SettingsManager;

namespace Peripheral.Tests;

[Collection("device service")]
public class SettingsManagerDeviceTests(DeviceServiceFixture fixture)
{
    private (SettingsManagerPlugin, BlockingCollection<DeviceChangedEventArgs>) Start()
    {
        _ = fixture.Client;
        GlobalDefinitions.ResourcePath = Path.Combine(Path.GetTempPath(), "sa-devices-" + Guid.NewGuid().ToString("N"));
        var plugin = new SettingsManagerPlugin(fixture.Agent);
        plugin.OnStartPlugin();
        var changes = new BlockingCollection<DeviceChangedEventArgs>();
        plugin.DeviceChanged += (_, e) => changes.Add(e);
        return (plugin, changes);
    }

    [Fact]
    public void A_dongle_that_the_service_adds_is_listed_and_reported_added_then_removed()
    {
        var (plugin, changes) = Start();

        var dongle = BrokerService.NewDevice((int)DeviceType.Dongle, (int)DeviceInterfaceType.USB, "Made-up receiver");
        string id = Guid.Parse((string)dongle["id"]).ToString();
        fixture.Service.AddPhysicalDevice(dongle);

        DeviceChangedEventArgs added = Next(changes, id);
        Assert.Equal(DeviceChangedType.InstanceAdded, added.type);
        Assert.Contains("Dongle", added.device_peripherals.LogicalDeviceType);
        Device_Peripherals listed = Assert.Single(plugin.GetDevices().Result.deviceInfo, d => d.ID == id);
        Assert.Equal("Made-up receiver", listed.Name);
        Assert.Equal("Made-up receiver", listed.Properties["ModelNumber"]);
        Assert.Equal("1", listed.Properties["FirmwareVersion"]);

        fixture.Service.RemovePhysicalDevice(dongle);

        DeviceChangedEventArgs removed = Next(changes, id);
        Assert.Equal(DeviceChangedType.InstanceRemoved, removed.type);
        Assert.Contains("Dongle", removed.device_peripherals.LogicalDeviceType);
        Assert.DoesNotContain(plugin.GetDevices().Result.deviceInfo, d => d.ID == id);
    }

    [Fact]
    public void A_paired_headset_is_listed_under_its_kind_and_changes_on_it_and_its_receiver_are_reported_as_values()
    {
        var (plugin, changes) = Start();
        var receiver = BrokerService.NewDevice((int)DeviceType.AudioDongle, (int)DeviceInterfaceType.USB, "Made-up audio receiver");
        receiver["activeRemoteDeviceId"] = Guid.Empty.ToString();
        var headset = BrokerService.NewDevice((int)DeviceType.Headset, (int)DeviceInterfaceType.USB, "Made-up headset");
        headset["isPresetsSupported"] = true;
        headset["bandsGain1"] = 2;
        string receiverId = Guid.Parse((string)receiver["id"]).ToString(), headsetId = Guid.Parse((string)headset["id"]).ToString();
        fixture.Service.AddPhysicalDevice(receiver);
        fixture.Service.AddLogicalDevice(receiver, headset);

        Assert.Contains(headsetId, Next(changes, receiverId, "ConnectedDeviceInfo").device_peripherals.Properties["ConnectedDeviceInfo"]);
        Device_Peripherals listed = Assert.Single(plugin.GetDevices().Result.deviceInfo, d => d.ID == headsetId);
        Assert.Equal("LogicalHeadset", listed.LogicalDeviceType);
        Assert.Equal(("True", "2", "1"), (listed.Properties["IsPresetsSupported"], listed.Properties["Band1Gain"], listed.Properties["PhysicalDeviceFirmwareVersion"]));

        receiver["pairedDeviceCount"] = 1;
        Assert.Equal("1", Next(changes, receiverId, "PairedDeviceCount").device_peripherals.Properties["PairedDeviceCount"]);
        headset["bandsGain1"] = -4;
        headset.Raise("bandsGainChanged", 1, -4);
        Assert.Equal("-4", Next(changes, headsetId, "Band1Gain").device_peripherals.Properties["Band1Gain"]);
        fixture.Service.RemovePhysicalDevice(receiver);
    }

    private static DeviceChangedEventArgs Next(BlockingCollection<DeviceChangedEventArgs> changes, string id, string property = null)
    {
        while (changes.TryTake(out DeviceChangedEventArgs change, TimeSpan.FromSeconds(30)))
        {
            if (change.device_peripherals.ID == id && (property == null || change.changedProperty == property))
            {
                return change;
            }
        }
        throw new TimeoutException("no device change for " + id);
    }
}
