using SOLTARIX.SA.Common;
using SOLTARIX.UI.Interfaces;
using SOLTARIX.UI.Plugin.DonglePlugin;
using SOLTARIX.UI.Plugin.ViewModels;
using Torritix.Client.Framework.UX.WPF;

namespace SOLTARIX.UI.Tests;

/// <summary>
/// The dongle page (017) as the console shows it, and its audio switch (079). The modules build their
/// WPF views when created, so they are followed on Windows only.
/// </summary>
public class DonglePageTests
{
    private static Device_Peripherals Dongle(string id, string active = "host-a") => new Device_Peripherals
    {
        ID = id,
        Name = "Audio dongle",
        LogicalDeviceType = "AudioDongle",
        Properties = new Dictionary<string, string>
        {
            ["InstanceId"] = "1",
            ["PairedDeviceCount"] = "2",
            ["ActiveDeviceId"] = active,
            ["ConnectedDeviceInfo"] = "[{\"Id\":\"host-a\",\"Name\":\"Headset\",\"IsConnected\":true},{\"Id\":\"host-b\",\"Name\":\"Earbuds\",\"IsConnected\":true}]",
        },
    };

    // The plugin keeps its view model in one static container, as in the program: one page per process.
    private static readonly Lazy<(DonglePlugin Plugin, TestConsole Console, TestDeviceManager Devices)> _page = new(() =>
    {
        var devices = new TestDeviceManager();
        var console = new TestConsole(devices);
        var plugin = new DonglePlugin(console, console, console);
        console.StartPlugins();
        return (plugin, console, devices);
    });

    /// <summary>
    /// Shows the page for dongle-1 as the console does; the device manager reports it afresh.
    /// </summary>
    private static (DonglePlugin Plugin, DongleViewModel ViewModel, TestConsole Console, TestDeviceManager Devices) ShowPage()
    {
        var (plugin, console, devices) = _page.Value;
        devices.Devices.Clear();
        devices.Devices.Add(Dongle("dongle-1"));
        ((IConsolePagePlugin)plugin).OnShown("dongle-1");
        ((IConsolePagePlugin)plugin).OnActivated();
        return (plugin, (DongleViewModel)DonglePlugin.PluginIoc.GetService(typeof(IPeripheralViewModel)), console, devices);
    }

    [Fact]
    public void ShownPageListsThePairedDevicesAndLeavesWhenTheDongleIsRemoved()
    {
        var (plugin, vm, console, devices) = ShowPage();
        int homePageShown = console.HomePageShown;

        Assert.Equal("dongle-1", vm.CurrentDeviceID);
        Assert.Equal(new[] { "Headset", "Earbuds" }, vm.PairedDevices.Select(d => d.Name));
        Assert.True(vm.PairedDevices[0].IsAudioPlaybackDevice);
        Assert.Equal(2, vm.GetPairedDeviceCount());

        devices.Raise(DeviceChangedType.InstanceRemoved, Dongle("dongle-1"));
        Assert.Equal(homePageShown + 1, console.HomePageShown);

        ((IConsolePagePlugin)plugin).OnDeactivated();
        devices.Raise(DeviceChangedType.InstanceRemoved, Dongle("dongle-1"));
        Assert.Equal(homePageShown + 1, console.HomePageShown);
    }

    [Fact]
    public void AudioSwitchMovesToTheClickedDeviceAndCannotBeSwitchedOff()
    {
        var (_, vm, _, _) = ShowPage();

        vm.ChangeAudioSwitchAfterClickButton(1);
        Assert.Equal(new[] { false, true }, vm.PairedDevices.Select(d => d.IsAudioPlaybackDevice));
        Assert.Equal("host-b", vm.CurrentDeviceInfo.Properties["ActiveDeviceId"]);

        // Clicking the device that plays again keeps it on; one device always plays.
        vm.ChangeAudioSwitchAfterClickButton(1);
        vm.ChangeAudioSwitchAfterClickButton(5);
        Assert.Equal(new[] { false, true }, vm.PairedDevices.Select(d => d.IsAudioPlaybackDevice));
    }
}
