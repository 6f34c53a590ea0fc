using SOLTARIX.SA.Common;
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
/// show them; the modules' WPF views are followed on Windows only.
/// </summary>
public class PeripheralPageTests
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
    public void HeadsetEqualizerBandTakesTheGainSetOnTheCurve()
    {
        var devices = new TestDeviceManager();
        devices.Devices.Add(new Device_Peripherals
        {
            ID = "headset-1",
            Name = "Headset",
            LogicalDeviceType = "Headset",
            Properties = new Dictionary<string, string> { ["IsPresetsSupported"] = "true", ["Band2Gain"] = "-2" },
        });
        SoltarixCommonHelper.DeviceManagerSA = null;
        ((IConsolePagePlugin)new HeadsetPlugin(new TestConsole(devices), new TestConsole(devices))).OnShown("headset-1");
        HeadsetViewModel vm = HeadsetPlugin.ViewModel;
        Assert.True(vm.DeviceInfoDTP.IsPresetsSupported);
        Assert.Equal(-2, vm.DeviceInfoDTP.Band2Gain);
        int changes = 0;
        vm.HeadsetSettingChanged += (sender, e) => changes++;

        vm._deviceManager.SetBand2GainAsync(vm.CurrentDeviceInfo?.ID.ToString(), 3).Wait();
        vm._deviceManager.SetBand3GainAsync("another-headset", 4).Wait();

        Assert.Equal(3, vm.DeviceInfoDTP.Band2Gain);
        Assert.Equal(0, vm.DeviceInfoDTP.Band3Gain);
        Assert.Equal(1, changes);
    }

    [Fact]
    public void EarbudGestureTakesItsActionAndRestoresTheDefault()
    {
        var devices = new TestDeviceManager();
        devices.Devices.Add(new Device_Peripherals
        {
            ID = "earbuds-1",
            Name = "Earbuds",
            LogicalDeviceType = "AirAudio",
            Properties = new Dictionary<string, string>
            {
                ["GestureControlAssignedAction"] = "[{\"Earbud\":1,\"Gesture\":\"Double tap\",\"Action\":\"Next track\"}]",
                ["DefaultGestureControlAssignedAction"] = "[{\"Earbud\":1,\"Gesture\":\"Double tap\",\"Action\":\"Next track\"}]",
            },
        });
        SoltarixCommonHelper.DeviceManagerSA = null;
        var console = new TestConsole(devices);
        ((IConsolePagePlugin)new AirAudioPlugin(console, console)).OnShown("earbuds-1");
        AirAudioViewModel vm = AirAudioPlugin.ViewModel;
        vm.SetEarbudControlsActions(1);
        Assert.False(vm.IsResetToDefaultEnabled);

        Assert.True(vm.SetAirAudioGestureControlAssignedActionAsync(new GestureControlAssignedAction { Earbud = 1, Gesture = "Double tap", Action = "Play/Pause" }));
        _ = vm.GetEarBudsSettingRefresh(1).Result;
        Assert.Equal("Play/Pause", vm.EarbudControlsActions.Single().SettingActionName);
        Assert.True(vm.IsResetToDefaultEnabled);
        Assert.Contains("Play/Pause", vm.CurrentDeviceInfo.Properties["GestureControlAssignedAction"]);

        vm.RestoreActionToDefault(true);
        Assert.Equal("Next track", vm.EarbudControlsActions.Single().SettingActionName);
        Assert.False(vm.IsResetToDefaultEnabled);
    }
}
