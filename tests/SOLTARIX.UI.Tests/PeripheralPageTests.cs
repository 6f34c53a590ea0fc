using System.Text;
using System.Text.Json;
using DeviceService.Stub;
using PelneVio.Common.Enums;
using SOLTARIX.UI.Common;
using SOLTARIX.UI.Plugin.AirAudioPlugin;
using SOLTARIX.UI.Plugin.HeadsetPlugin;
using SOLTARIX.UI.Plugin.MousePlugin;
using SOLTARIX.UI.Plugin.ViewModels;
using Torritix.Client.Framework.UX.WPF;
using static SOLTARIX.UI.Plugin.ViewModels.MouseViewModel;

namespace SOLTARIX.UI.Tests;

/// <summary>
/// The mouse (035), headset (029) and earbuds (039, 055) pages' view models as their page plugins
/// show them, the headset and earbuds on the stand-in device service; the modules' WPF views are
/// followed on Windows only.
/// </summary>
[Collection("device service")]
public class PeripheralPageTests(DeviceServiceFixture fixture)
{
    [Fact]
    public void DpiPresetsKeepTheirOrderAndEmptySlotsFollowThem()
    {
        var console = new TestConsole();
        ((IConsolePagePlugin)new MousePlugin(console)).OnShown(null);
        MouseViewModel vm = MousePlugin.ViewModel;

        // As the DPI switch opens: two default presets, then a third added from the slider.
        vm.PresetList.Clear();
        vm.PresetList.Add(new PresetData(1600));
        vm.PresetList.Add(new PresetData(2000));
        vm.PresetList.Add(new PresetData(800));
        vm.IsAscending = true;
        vm.UpdateAscendingDescending();
        Assert.Equal(new double[] { 800, 1600, 2000 }, vm.PresetList.Select(p => p.PresetValue));
        Assert.Equal(new[] { false, false, false, true, true }, vm.DPIButtonSlots.Select(s => s.IsEmpty));

        // A refused duplicate disables the first empty slot; the next ordering enables it again.
        vm.DPIButtonSlots[3].IsEnabled = false;
        vm.IsAscending = false;
        Assert.Equal(new double[] { 2000, 1600, 800, 0, 0 }, vm.DPIButtonSlots.Select(s => s.Value));
        Assert.All(vm.DPIButtonSlots, slot => Assert.True(slot.IsEnabled));
    }

    [Fact]
    public void HeadsetPageSetsTheBandGainOnItsHeadsetAndFollowsIt()
    {
        var headset = BrokerService.NewDevice((int)DeviceType.Headset, (int)DeviceInterfaceType.Usb, "Headset");
        headset["isPresetsSupported"] = true;
        headset["bandsGain2"] = -2;
        var receiver = BrokerService.NewDevice((int)DeviceType.PhysicalWired, (int)DeviceInterfaceType.Usb, "Headset receiver");
        string id = fixture.Add(receiver, headset)[1];
        SoltarixCommonHelper.DeviceManagerSA = null;
        var plugin = new HeadsetPlugin(fixture.Console, fixture.Console);
        ((IConsolePagePlugin)plugin).OnShown(id);
        HeadsetViewModel vm = HeadsetPlugin.ViewModel;
        Assert.Equal(id, vm.CurrentDeviceInfo.ID);
        Assert.True(vm.DeviceInfoDTP.IsPresetsSupported);
        Assert.Equal(-2, vm.DeviceInfoDTP.Band2Gain);

        vm._deviceManager.SetBand2GainAsync(vm.CurrentDeviceInfo?.ID.ToString(), 3).Wait();

        // The headset's change reaches the page that shows it; its removal sends the page back.
        Assert.Equal(3, headset["bandsGain2"]);
        Assert.Equal(3, vm.DeviceInfoDTP.Band2Gain);
        int homePageShown = fixture.Console.HomePageShown;
        fixture.Service.RemoveLogicalDevice(receiver, headset);
        Assert.Equal(homePageShown + 1, fixture.Console.HomePageShown);
        ((IConsolePagePlugin)plugin).OnDeactivated();
    }

    [Fact]
    public void HeadsetPageSwitchesTheSidetoneOnItsHeadsetAndFollowsIt()
    {
        var headset = BrokerService.NewDevice((int)DeviceType.Headset, (int)DeviceInterfaceType.Usb, "Headset");
        string id = fixture.Add(BrokerService.NewDevice((int)DeviceType.PhysicalWired, (int)DeviceInterfaceType.Usb, "Headset receiver"), headset)[1];
        SoltarixCommonHelper.DeviceManagerSA = null;
        var plugin = new HeadsetPlugin(fixture.Console, fixture.Console);
        ((IConsolePagePlugin)plugin).OnShown(id);
        HeadsetViewModel vm = HeadsetPlugin.ViewModel;
        Assert.False(vm.Sidetone);

        // As the sidetone switch and slider set them through their bindings.
        vm.Sidetone = true;
        vm.SidetoneLevel = 7;
        Assert.Equal(true, headset["sidetone"]);
        Assert.Equal(7, headset["sidetoneLevel"]);
        Assert.True(vm.Sidetone);
        Assert.Equal(7, vm.SidetoneLevel);

        // A level changed on the headset itself reaches the shown slider.
        var shown = new List<string>();
        vm.PropertyChanged += (sender, e) => shown.Add(e.PropertyName);
        ((dynamic)headset).setSidetoneLevel(3);
        Assert.Equal(3, vm.SidetoneLevel);
        Assert.Contains(nameof(vm.SidetoneLevel), shown);
        ((IConsolePagePlugin)plugin).OnDeactivated();
    }

    [Fact]
    public void EarbudsWearDetectionIsSwitchedOnTheEarbuds()
    {
        var earbuds = BrokerService.NewDevice((int)DeviceType.SoftwareAirAudioAltadOohma, (int)DeviceInterfaceType.Software, "Earbuds");
        string id = fixture.Add(BrokerService.NewDevice((int)DeviceType.PhysicalBluetoothAudio, (int)DeviceInterfaceType.Software, "Earbuds receiver"), earbuds)[1];
        SoltarixCommonHelper.DeviceManagerSA = null;
        var plugin = new AirAudioPlugin(fixture.Console, fixture.Console);
        ((IConsolePagePlugin)plugin).OnShown(id);
        AirAudioViewModel vm = AirAudioPlugin.ViewModel;
        Assert.False(vm.WearDetection);

        // As the wear detection and quick pause switches set them through their bindings.
        vm.WearDetection = true;
        vm.WearDetectionQuickPause = true;
        Assert.Equal(true, earbuds["isWearDetectionEnabled"]);
        Assert.Equal(1, earbuds["wearDetectionQuickPause"]);
        Assert.True(vm.WearDetection);
        Assert.True(vm.WearDetectionQuickPause);
        ((IConsolePagePlugin)plugin).OnDeactivated();
    }

    [Fact]
    public void EarbudGestureListsItsActionsAssignsTheOnePickedAndRestoresTheFirst()
    {
        // The earbuds keep their gestures' actions as a JSON list; their supported actions list every action a gesture
        // can take, its first the gesture's default.
        GestureControlAssignedAction Action(string action) => new() { Earbud = 1, Gesture = "Double tap", Action = action };
        var earbuds = BrokerService.NewDevice((int)DeviceType.SoftwareAirAudioAltadOohma, (int)DeviceInterfaceType.Software, "Earbuds");
        earbuds["gestureControlSupportedActions"] = JsonSerializer.SerializeToUtf8Bytes(new[] { Action("Next track"), Action("Play/Pause") });
        earbuds["gestureControlAssignedActions"] = JsonSerializer.SerializeToUtf8Bytes(new[] { Action("Next track") });
        string id = fixture.Add(BrokerService.NewDevice((int)DeviceType.PhysicalBluetoothAudio, (int)DeviceInterfaceType.Software, "Earbuds receiver"), earbuds)[1];
        SoltarixCommonHelper.DeviceManagerSA = null;
        var plugin = new AirAudioPlugin(fixture.Console, fixture.Console);
        ((IConsolePagePlugin)plugin).OnShown(id);
        AirAudioViewModel vm = AirAudioPlugin.ViewModel;
        vm.SetEarbudControlsActions(1);
        string[] Checked() => vm.EarbudControlsActions.Single().EItems.Where(i => i.IsChecked).Select(i => i.SettingActionName).ToArray();
        Assert.Equal(new[] { "Next track", "Play/Pause" }, vm.EarbudControlsActions.Single().EItems.Select(i => i.SettingActionName));
        Assert.Equal(new[] { "Next track" }, Checked());
        Assert.False(vm.IsResetToDefaultEnabled);

        // As the other action's radio button assigns its Tag and refreshes the earbud.
        Assert.True(vm.SetAirAudioGestureControlAssignedActionAsync((GestureControlAssignedAction)vm.EarbudControlsActions.Single().EItems[1].Tag));
        Assert.True(vm.GetEarBudsSettingRefresh(1).Result);
        Assert.Contains("Play/Pause", Encoding.UTF8.GetString((byte[])earbuds["gestureControlAssignedActions"]));
        Assert.Equal(new[] { "Play/Pause" }, Checked());
        Assert.True(vm.IsResetToDefaultEnabled);

        vm.RestoreActionToDefault(true);
        Assert.Equal(new[] { "Next track" }, Checked());
        Assert.False(vm.IsResetToDefaultEnabled);

        // A gesture changed on the earbuds themselves reaches the shown gestures.
        ((dynamic)earbuds).setGestureControlAssignedAction(JsonSerializer.SerializeToUtf8Bytes(Action("Volume up")));
        Assert.Equal("Volume up", vm.EarbudControlsActions.Single().SettingActionName);
        ((IConsolePagePlugin)plugin).OnDeactivated();
    }
}
