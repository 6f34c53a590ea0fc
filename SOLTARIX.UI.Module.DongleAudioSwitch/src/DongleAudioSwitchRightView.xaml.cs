/*
 * Code-behind for the audio switch panel that turns mouse input into changes on the
 * DongleViewModel. It closes the info alert, opens or closes the learn-more section, and switches
 * audio to a paired device. Handlers that touch the view model do nothing when it is null.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using SOLTARIX.UI.Common;
using SOLTARIX.UI.Plugin.Common;
using SOLTARIX.UI.Plugin.ViewModels;
using Microsoft.Win32;

namespace SOLTARIX.UI.Module.DongleAudioSwitch
{
    /// <summary>
    /// Interaction logic for DongleAudioSwitchRightView.xaml
    /// </summary>
    public partial class DongleAudioSwitchRightView : UserControl
    {
        private readonly DongleViewModel _vm;
        private LearnMorePage modalDialog;
        public DongleAudioSwitchRightView(DongleViewModel vm)
        {
            InitializeComponent();
            _vm = vm;
        }
        private void toolTip_Opened(object sender, RoutedEventArgs e)
        {
            // Tooltip handling is left to the shared helper, which receives this control as the
            // owner.
            SoltarixCommonHelper.HandleTooltipOpened(sender, e, this);
        }

        private void Close_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (_vm == null)
                return;
            _vm.IsAudioSwitchInfoAlertVisible = false;

        }

        private void UpDownArrow_MouseDown(object sender, MouseButtonEventArgs e)
        { 
            if (_vm == null)
                return;
            // Each click flips the flag, so one click opens the section and the next one closes
            // it.
            _vm.IsLearnOpened = !_vm.IsLearnOpened;
        }
        /// <summary>
        /// PreviewMouseDown runs before the toggle processes the click, so marking the event
        /// handled stops the toggle from changing state.
        /// </summary>
        private void UXToggleSwitch_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            if (sender is Torritix.Client.Framework.UX.WPF.Controls.UXToggleSwitch toggle)
            {
                // toggle.IsChecked == true, cannot click to toggle off
                if (toggle.IsChecked == true)
                {
                    e.Handled = true;
                }
                else
                {
                    // Only toggles bound to a paired device entry and carrying an integer Tag act.
                    // The Tag is the index passed on, so Tag 2 calls
                    // ChangeAudioSwitchAfterClickButton(2). The click is left unhandled, so the
                    // toggle also switches on.
                    if (toggle?.DataContext is DongleViewModel.PairedDevice item)
                    {
                        if (toggle.Tag is int index)
                        {
                            _vm?.ChangeAudioSwitchAfterClickButton(index);
                        }
                    }
                }
            }
        }
    }
}
