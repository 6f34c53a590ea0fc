/*
 * Code-behind for the device settings panel, driven by the AirAudioViewModel that the owning
 * module passes in. It hides the download banner and stores a registry flag when the banner is
 * closed. It opens a modal details dialog sized to the host window and closes that dialog on
 * Leave. It also swaps between a scrolling, width-capped layout and a plain stacked layout as the
 * main window resizes.
 */
using DCF.Common;
using SOLTARIX.SA.Common.Settings;
using SOLTARIX.UI.Common;
using SOLTARIX.UI.Plugin.Common;
using SOLTARIX.UI.Plugin.ViewModels;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace SOLTARIX.UI.Module.HeadsetDeviceForSL525Settings
{
    /// <summary>
    /// HeadsetAudioForSL525SettingsRightView.xaml 的交互逻辑
    /// </summary>
    public partial class HeadsetAudioForSL525SettingsRightView : UserControl
    {
        private readonly AirAudioViewModel _vm;
        /// <summary>
        /// Holds the last dialog opened by ViewQRCode_Click, so that Leave can close it.
        /// </summary>
        private LearnMorePage modalDialog;
        public HeadsetAudioForSL525SettingsRightView(AirAudioViewModel vm)
        {
            InitializeComponent();
            _vm = vm;
        }

        private void Inactive_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {

        }

        private void DownTorritixAudioCloseIcon_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // The banner is hidden before the registry write. If the write fails, the
                // exception is only logged and the banner stays hidden.
                _vm.DeviceSettingsDownloadTorritixAudioPageShow = false;

                SoltarixCommonHelper.WriteRegistryData(RegistryHive.LocalMachine, _vm.RegPath, _vm.RegKeyForQRCode, true);
                _vm._log.Info($"[HeadsetAudioForSL525SettingsRightView] DownTorritixAudioCloseIcon_MouseLeftButtonDown ....... success");
            }
            catch (Exception ex)
            {
                _vm._log.Info($"[HeadsetAudioForSL525SettingsRightView] DownTorritixAudioCloseIcon_MouseLeftButtonDown ....... {ex.ToString()}");
            }
        }

        private void ViewQRCode_Click(object sender, RoutedEventArgs e)
        {
            Window owner = Window.GetWindow(this);
            string modalInfo = _vm.Name;

            // The dialog receives the owner's current size along with the device name, model and
            // second firmware version from the view model.
            modalDialog = new LearnMorePage(owner.ActualWidth, owner.ActualHeight, modalInfo, _vm.Model, _vm.FirmwareVersion2);

            if (owner != null)
            {
                modalDialog.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                modalDialog.Owner = owner;
                modalDialog.WindowState = owner.WindowState;
                modalDialog.Left = owner.Left;
                modalDialog.Top = owner.Top;
            }

            bool result = modalDialog.ShowDialog().Value;

            if (result)
            {
                modalInfo = modalDialog.Parameter;
                return;
            }
        }

        private void Leave(object sender, RoutedEventArgs e)
        {
            if (modalDialog != null)
            {
                modalDialog.Close();
            }
        }
        private void UserControl_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // A WPF element can have only one parent, so each branch detaches MainStackPanel
            // before reparenting it. The Content null check makes each swap run once per crossing
            // of the 960 threshold: shrinking from 1024 to 800 moves the panel into MainBorder,
            // and growing back restores the scroll viewer with a 533 cap.
            if(Application.Current.MainWindow.ActualWidth < 960)
            {
                if (this.DeviceSetting_ScrollViewer.Content != null)
                {
                    this.DeviceSetting_MainGrid.ClearValue(FrameworkElement.MaxWidthProperty);
                    this.DeviceSetting_ScrollViewer.Content = null;
                    this.MainStackPanel.Margin = new Thickness(16,24,16,16);
                    this.MainBorder.Child = MainStackPanel;
                }
            }
            else
            {
                if(this.DeviceSetting_ScrollViewer.Content== null)
                {
                    this.DeviceSetting_MainGrid.MaxWidth = 533;
                    // Replacing MainBorder.Child first releases the panel so it can become the
                    // scroll viewer's content.
                    this.MainBorder.Child = DeviceSetting_ScrollViewer;

                    this.MainStackPanel.Margin = new Thickness(16, 24, 0, 16);
                    this.DeviceSetting_ScrollViewer.Content = MainStackPanel;
                }         
            }
        }
     
    }
}
