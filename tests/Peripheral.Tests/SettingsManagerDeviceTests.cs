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
    [Fact]
    public void A_dongle_that_the_service_adds_is_listed_and_reported_added_then_removed()
    {
        _ = fixture.Client;
        GlobalDefinitions.ResourcePath = Path.Combine(Path.GetTempPath(), "sa-devices-" + Guid.NewGuid().ToString("N"));
        var plugin = new SettingsManagerPlugin(null);
        plugin.OnStartPlugin();
        var changes = new BlockingCollection<DeviceChangedEventArgs>();
        plugin.DeviceChanged += (_, e) => changes.Add(e);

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

    private static DeviceChangedEventArgs Next(BlockingCollection<DeviceChangedEventArgs> changes, string id)
    {
        while (changes.TryTake(out DeviceChangedEventArgs change, TimeSpan.FromSeconds(30)))
        {
            if (change.device_peripherals.ID == id)
            {
                return change;
            }
        }
        throw new TimeoutException("no device change for " + id);
    }
}
