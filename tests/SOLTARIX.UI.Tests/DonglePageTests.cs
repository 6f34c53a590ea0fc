using DeviceService.Stub;
using PelneVio.Common.Enums;
using SOLTARIX.UI.Interfaces;
using SOLTARIX.UI.Plugin.DonglePlugin;
using SOLTARIX.UI.Plugin.ViewModels;
using Torritix.Client.Framework.UX.WPF;

namespace SOLTARIX.UI.Tests;

/// <summary>
/// The dongle page (017) as the console shows it, and its audio switch (079), on an audio dongle of the
/// stand-in device service. The modules build their WPF views when created, so they are followed on Windows only.
/// </summary>
[Collection("device service")]
public class DonglePageTests(DeviceServiceFixture fixture)
{
    // The plugin keeps its view model in one static container, as in the program: one page per process.
    private static DonglePlugin _plugin;

    /// <summary>
    /// An audio dongle with a headset and earbuds paired, the headset playing, shown as the console shows it.
    /// </summary>
    private (DongleViewModel ViewModel, StandInObject Dongle, string[] Ids) ShowPage()
    {
        var dongle = BrokerService.NewDevice((int)DeviceType.AudioDongle, (int)DeviceInterfaceType.USB, "Audio dongle");
        var headset = BrokerService.NewDevice((int)DeviceType.Headset, (int)DeviceInterfaceType.USB, "Headset");
        dongle["activeRemoteDeviceId"] = headset["id"];
        dongle["pairedDeviceCount"] = 2;
        string[] ids = fixture.Add(dongle, headset, BrokerService.NewDevice((int)DeviceType.SoftwareAirAudioAltadOohma, (int)DeviceInterfaceType.Software, "Earbuds"));
        if (_plugin == null)
        {
            _plugin = new DonglePlugin(fixture.Console, fixture.Console, fixture.Console);
            fixture.Console.StartPlugins();
        }
        ((IConsolePagePlugin)_plugin).OnShown(ids[0]);
        ((IConsolePagePlugin)_plugin).OnActivated();
        return ((DongleViewModel)DonglePlugin.PluginIoc.GetService(typeof(IPeripheralViewModel)), dongle, ids);
    }

    [Fact]
    public void ShownPageListsThePairedDevicesAndLeavesWhenTheDongleIsRemoved()
    {
        var (vm, dongle, ids) = ShowPage();
        int homePageShown = fixture.Console.HomePageShown;

        Assert.Equal(ids[0], vm.CurrentDeviceID);
        Assert.Equal(new[] { "Headset", "Earbuds" }, vm.PairedDevices.Select(d => d.Name));
        Assert.True(vm.PairedDevices[0].IsAudioPlaybackDevice);
        Assert.Equal(2, vm.GetPairedDeviceCount());

        fixture.Service.RemovePhysicalDevice(dongle);
        Assert.True(SpinWait.SpinUntil(() => fixture.Console.HomePageShown > homePageShown, TimeSpan.FromSeconds(30)));

        ((IConsolePagePlugin)_plugin).OnDeactivated();
        homePageShown = fixture.Console.HomePageShown;
        fixture.Service.AddPhysicalDevice(dongle);
        fixture.Service.RemovePhysicalDevice(dongle);
        Assert.Equal(homePageShown, fixture.Console.HomePageShown);
    }

    [Fact]
    public void AudioSwitchMovesTheDonglesActiveDeviceToTheClickedOneAndCannotBeSwitchedOff()
    {
        var (vm, dongle, ids) = ShowPage();

        vm.ChangeAudioSwitchAfterClickButton(1);
        Assert.Equal(new[] { false, true }, vm.PairedDevices.Select(d => d.IsAudioPlaybackDevice));
        Assert.Equal(Guid.Parse(ids[2]), Guid.Parse((string)dongle["activeRemoteDeviceId"]));

        // Clicking the device that plays again keeps it on; one device always plays.
        vm.ChangeAudioSwitchAfterClickButton(1);
        vm.ChangeAudioSwitchAfterClickButton(5);
        Assert.Equal(new[] { false, true }, vm.PairedDevices.Select(d => d.IsAudioPlaybackDevice));
        Assert.Equal(Guid.Parse(ids[2]), Guid.Parse((string)dongle["activeRemoteDeviceId"]));
        ((IConsolePagePlugin)_plugin).OnDeactivated();
        fixture.Service.RemovePhysicalDevice(dongle);
    }

    [Fact]
    public void UnpairingTakesThePairedHeadsetAndEarbudsOffTheDongle()
    {
        var (vm, dongle, ids) = ShowPage();

        vm.UnpairPairedDevices();

        ((IConsolePagePlugin)_plugin).OnShown(ids[0]);
        Assert.Empty(vm.PairedDevices);
        Assert.Equal(0, vm.GetPairedDeviceCount());
        ((IConsolePagePlugin)_plugin).OnDeactivated();
        fixture.Service.RemovePhysicalDevice(dongle);
    }
}
