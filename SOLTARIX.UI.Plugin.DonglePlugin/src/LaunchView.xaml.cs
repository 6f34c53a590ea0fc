/*
 * Hosts the dongle plugin's main screen: it resolves a DongleViewModel from the plugin's service
 * container, builds a paired-devices module group and an audio-switch module group, and drives a
 * vertical bar (Vbar) whose selection opens, resizes or closes a right-hand frame using storyboard
 * animations. While loaded, the view listens to the view model's UpdateDTPValueEvent, which
 * decides whether the audio switch item is enabled, and it unsubscribes and closes dialogs on
 * unload. Clicking the main frame, or a Border routed through PushBack, returns to landing mode
 * with selection -1. If the view model cannot be resolved, InitializeComponent is skipped and the
 * handlers log and return early.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using SOLTARIX.UI.Common;
using SOLTARIX.UI.Common.UserControls;
using SOLTARIX.UI.Interfaces;
using SOLTARIX.UI.Module.DonglePairedDevices;
using SOLTARIX.UI.Plugin.ViewModels;
using CommunityToolkit.Mvvm.Input;
using Microsoft.Extensions.DependencyInjection;

namespace SOLTARIX.UI.Plugin.DonglePlugin;

/// <summary>
/// Interaction logic for LaunchView.xaml
/// </summary>
public partial class LaunchView : UserControl
{
    /// <summary>
    /// Indexed by VbarSelectedIndex + 1, so slot 0 is the no-selection state (-1) with width 0, and
    /// items 0 and 1 both map to 550. An item Id above 1 would index past the end, and the click
    /// handler's catch would log it.
    /// </summary>
    private readonly int[] _rightFrameWidth = { 0, 550, 550};
    private readonly DongleViewModel? _vm;
    private readonly string DonglePairedDevices = Strings.AudioDongle01;
    private readonly string DongleAudioSwitch = Strings.AudioDongle02;
    private readonly string DongleAudioSwitchUnavailable = Strings.AudioDongle03;

    public LaunchView()
    {
        SoltarixCommonHelper.WriteUILog("[Dongle_LaunchView] LaunchView Constructor ... in ");
        // _vm ends up null when PluginIoc is null or when the registered IPeripheralViewModel is
        // not a DongleViewModel.
        _vm = DonglePlugin.PluginIoc?.GetService<IPeripheralViewModel>() as DongleViewModel;

        if (_vm != null)
        {
            InitializeComponent();
            // Reset runs before DataContext is set, so bindings first attach to the reset state.
            _vm.Reset();
            DataContext = _vm;

            // vbar item click
            _vm.VbarItemClickCommand = new RelayCommand<VbarItem>(OnVbarItemClicked);
            _vm.ConnectionType = "Wired";
            // BuildModuleGroups runs after the click command is assigned and before the DTP event
            // is subscribed, so the audio switch item starts disabled until the first event
            // re-evaluates it.
            BuildModuleGroups();
            InitializeButtonImage();
            _vm.IsMultipleDevicesAlertVisible = false;
        }
        SoltarixCommonHelper.WriteUILog("[Dongle_LaunchView] LaunchView Constructor ... end ");
    }

    private void LaunchView_LoadedStatus(object sender, RoutedEventArgs e)
    {
        SoltarixCommonHelper.WriteUILog("[Dongle_LaunchView] LaunchView_LoadedStatus ... in ");

        if (_vm is null)
        {
            SoltarixCommonHelper.WriteUILog("[Dongle_LaunchView] LaunchView_LoadedStatus _vm is null");

            return;
        }

        try
        {
            // The subscription is made on every Loaded and removed on every Unloaded, so repeated
            // load/unload pairs do not stack handlers.
            _vm.UpdateDTPValueEvent += ViewModel_UpdateDTPValueEvent;

            // The call is not awaited, so the log line below marks that the call was started, not
            // that it finished.
            _vm?.Invoke_PleaseWaitAsync(_vm.Model, _vm);

            SoltarixCommonHelper.WriteUILog("[Dongle_LaunchView] LaunchView_LoadedStatus Invoke_PleaseWaitAsync Check Done");
        }
        catch (Exception ex)
        {
            SoltarixCommonHelper.WriteUILog("[Dongle_LaunchView] LaunchView_LoadedStatus Exception = " + ex.Message);
        }
    }

    private async void LaunchView_UnLoadedStatus(object sender, RoutedEventArgs e)
    {
        SoltarixCommonHelper.WriteUILog("[Dongle_LaunchView] LaunchView_UnLoadedStatus ... in ");

        if (_vm is null)
        {
            SoltarixCommonHelper.WriteUILog("[Dongle_LaunchView] LaunchView_UnLoadedStatus _vm is null");

            return;
        }

        // Mirrors the subscription in the Loaded handler.
        _vm.UpdateDTPValueEvent -= ViewModel_UpdateDTPValueEvent;

        _vm.CheckAndCloseAllDialogs();

        SoltarixCommonHelper.WriteUILog("[Dongle].LaunchView_UnLoadedStatus exit");
    }

    private void BuildModuleGroups(bool secondVbar = true)
    {
        SoltarixCommonHelper.WriteUILog("[Dongle_LaunchView] BuildModuleGroups ... in");

        // _vm may be null here, and each module is still constructed with it.
        try
        {
            var moduleGroups = new List<ModuleGroup>();

            var moduleGroup = new ModuleGroup
            {
                GroupName = DonglePairedDevices,
                GroupIcon = SoltarixCommonHelper.GetImageSourceFromCommonResource($"Resources/Images/Dongle_PairedDevices.png", "SOLTARIX.UI.Resources"),
                GroupIconCanvas = SoltarixCommonHelper.CanvasIconCreator(VbarIcon.PeripheralDevice)
            };

            // Each group gets a single header whose label matches the group name and maps to its
            // module.
            moduleGroup.AddHeader(DonglePairedDevices, new DonglePairedDevicesModule(_vm));

            moduleGroups.Add(moduleGroup);

            if (_vm != null)
            {
                // Both assignments pass the same list object, and after the second one it holds
                // both groups.
                _vm.ModuleGroups = moduleGroups;
            }

            moduleGroup = new ModuleGroup
            {
                GroupName = DongleAudioSwitch,
                GroupIcon = SoltarixCommonHelper.GetImageSourceFromCommonResource($"Resources/Images/SpeakerOn.png", "SOLTARIX.UI.Resources"),
                GroupIconCanvas = SoltarixCommonHelper.CanvasIconCreator(VbarIcon.AudioSwitch)
            };

            moduleGroup.AddHeader(DongleAudioSwitch, new SOLTARIX.UI.Module.DongleAudioSwitch.DongleAudioSwitchModule(_vm));

            moduleGroups.Add(moduleGroup);

            if (_vm != null)
            {
                _vm.ModuleGroups = moduleGroups;

                // Init BT Audio Switch(Vbar) Button Disable
                var btAudioSwitchVbarItem = _vm.VbarItems.FirstOrDefault(x => x.Text.Equals(DongleAudioSwitch));

                if (btAudioSwitchVbarItem != null && !string.IsNullOrEmpty(btAudioSwitchVbarItem.Text))
                {
                    btAudioSwitchVbarItem.IsEnabled = false;
                }
            }
        }
        catch (Exception e)
        {
            SoltarixCommonHelper.WriteUILog("[Dongle_LaunchView] BuildModuleGroups Exception = " + e.Message);
        }
    }

    private void ViewModel_UpdateDTPValueEvent(object? sender, EventArgs e)
    {
        InitializeVbarItem();
    }

    /// <summary>
    /// Runs the check through Dispatcher.Invoke, so the item's properties are changed on the
    /// control's dispatcher thread whatever thread raises the event.
    /// </summary>
    private void InitializeVbarItem()
    {
        try
        {
            Dispatcher.Invoke(() =>
            {
                // Check Paired BT Device Item Status
                if (_vm == null)
                {
                    return;
                }

                var isConnected = false;

                // Every count must be exactly 2. For example, with two paired devices but only one
                // connected, ConnectedDeviceInfo.Count is 1, isConnected stays false and the item
                // is disabled.
                if (_vm.CurrentDeviceInfo != null && _vm.GetPairedDeviceCount() == 2 && _vm.ConnectedDeviceInfo.Count == 2 && _vm.PairedDeviceList.Count == 2)
                {
                    // The non-short-circuit & evaluates both flags, which gives the same result as
                    // && for two bools.
                    isConnected = _vm.PairedDeviceList[0].IsConnected & _vm.PairedDeviceList[1].IsConnected;
                }

                var btAudioSwitchVbarItem = _vm.VbarItems.FirstOrDefault(x => x.Text.Equals(DongleAudioSwitch, StringComparison.OrdinalIgnoreCase));

                if (btAudioSwitchVbarItem != null)
                {
                    btAudioSwitchVbarItem.IsEnabled = isConnected;

                    // The tooltip is shown only when disabling, and nothing here hides it again
                    // when the item becomes enabled.
                    if (!isConnected)
                    {
                        btAudioSwitchVbarItem.TooltipVisibility = Visibility.Visible;
                        btAudioSwitchVbarItem.TooltipText = DongleAudioSwitchUnavailable;
                    }
                }
            });
        }
        catch (Exception e)
        {
            SoltarixCommonHelper.WriteUILog("[Dongle_LaunchView] InitializeVbarItem Exception = " + e.Message);
        }
    }

    private void InitializeButtonImage()
    {
        try
        {
            // If Model is null this throws, the catch logs it, and the four sizes below keep their
            // XAML values.
            _ = _vm.Model.ToUpper();

            RecT.Height = 50;
            RecB.Height = 120;
            RecL.Width = 136;
            RecR.Width = 133;
        }
        catch (Exception e)
        {
            SoltarixCommonHelper.WriteUILog("[Dongle_LaunchView] InitializeButtonImage Exception = " + e.Message);
        }
    }

    private void OnVbarItemClicked(VbarItem? newItem)
    {
        SoltarixCommonHelper.WriteUILog("[Dongle_LaunchView] OnVbarItemClicked ... in");
        try
        {
            // A null newItem throws here and is logged by the catch.
            if (newItem.Id == _vm.VbarSelectedIndex)
            {
                return; // do nothing. because same item is selected
            }

            // set right frame width.
            if (_rightFrameWidth[newItem.Id + 1] != _rightFrameWidth[_vm.VbarSelectedIndex + 1])
            {
                _vm.RightFrameWidthFrom = _rightFrameWidth[_vm.VbarSelectedIndex + 1];
                _vm.RightFrameWidthTo = _rightFrameWidth[newItem.Id + 1];
                InvokeGotoTwoViewModeAnimation();
            }

            // Selecting item 0 shrinks the view. Leaving item 0 for another item enlarges it,
            // while going from -1 to item 1 triggers neither.
            if (newItem.Id == 0)
            {
                InvokeShrinkAnimation();
            }
            else if (_vm.VbarSelectedIndex == 0)
            {
                InvokeEnlargeAnimation();
            }

            // Updated only after the width and animation choices above have used the old index.
            _vm.VbarSelectedIndex = newItem.Id;
            // set rightheader
            if (_vm.RightViewHeaders != null)
            {
                rightViewHeaderCtrl.SetHeaders(_vm.RightViewHeaders.ToArray());
            }

            // Landing mode is cleared before SelectVBar is called.
            _vm.SetLadningMode(false);
            _vm?.SelectVBar();
        }
        catch (Exception e)
        {
            SoltarixCommonHelper.WriteUILog("[Dongle_LaunchView] OnVbarItemClicked Exception = " + e.Message);
        }
    }

    private void RightViewHeaderCtrl_SelectionChanged(object sender, RoutedEventArgs e)
    {
    }

    private void InvokeGotoTwoViewModeAnimation()
    {
        try
        {
            Dispatcher.Invoke(() =>
            {
                // FindResource throws when the key is missing, and the outer catch logs that. A
                // found resource that is not a Storyboard yields null and is silently skipped.
                var sb = FindResource("StoryGotoTwoView") as Storyboard;
                if (sb != null)
                {
                    sb.Completed += (o, s) => { };
                    sb.Begin();
                }
            });
        }
        catch (Exception e)
        {
            SoltarixCommonHelper.WriteUILog("[Dongle_LaunchView] InvokeGotoTwoViewModeAnimation Exception = " + e.Message);
        }
    }

    private void InvokeShrinkAnimation()
    {
        try
        {
            Dispatcher.Invoke(() =>
            {
                var sb = FindResource("StoryShrink") as Storyboard;
                if (sb != null)
                {
                    sb.Completed += (o, s) => { };
                    sb.Begin();
                }
            });
        }
        catch (Exception e)
        {
            SoltarixCommonHelper.WriteUILog("[Dongle_LaunchView] InvokeShrinkAnimation Exception = " + e.Message);
        }
    }

    private void InvokeEnlargeAnimation()
    {
        try
        {
            Dispatcher.Invoke(() =>
            {
                var sb = FindResource("StoryEnlarge") as Storyboard;
                if (sb != null)
                {
                    sb.Completed += (o, s) => { };
                    sb.Begin();
                }
            });
        }
        catch (Exception e)
        {
            SoltarixCommonHelper.WriteUILog("[Dongle_LaunchView] InvokeEnlargeAnimation Exception = " + e.Message);
        }
    }

    /// <summary>
    /// Closes the right frame. For example, with item 1 selected, From becomes 550 and To becomes
    /// 0. With no selection (-1) it returns at once.
    /// </summary>
    private void Mainframe_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
    {
        SoltarixCommonHelper.WriteUILog("[Dongle_LaunchView] Mainframe_MouseLeftButtonDown ... in");
        try
        {
            if (_vm.VbarSelectedIndex == -1)
            {
                return;
            }

            _vm.RightFrameWidthTo = 0;
            _vm.RightFrameWidthFrom = _rightFrameWidth[_vm.VbarSelectedIndex + 1];
            InvokeGotoTwoViewModeAnimation();

            // Leaving item 0 reverses the shrink applied when it was selected.
            if (_vm.VbarSelectedIndex == 0)
            {
                InvokeEnlargeAnimation();
            }

            // Index -1 maps to width slot 0 on the next click, so the frame opens from zero width.
            _vm.VbarSelectedIndex = -1;
            _vm.SetLadningMode(true);

            _vm?.SelectVBar();
        }
        catch (Exception ex)
        {
            SoltarixCommonHelper.WriteUILog("[Dongle_LaunchView] Mainframe_MouseLeftButtonDown Exception = " + ex.Message);
        }
    }

    private void PushBack(object sender, MouseButtonEventArgs e)
    {
        try
        {
            // Only a Border sender collapses the frame, and the control itself is passed on as the
            // sender.
            if (sender is Border)
            {
                Mainframe_MouseLeftButtonDown(this, e);
            }
        }
        catch (Exception ex)
        {
            SoltarixCommonHelper.WriteUILog($"[Dongle_LaunchView] LaunchView PushBack Exception = {ex.Message}");
        }
    }

}
