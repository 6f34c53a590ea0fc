/*
 * Keeps the wear-detection lock state in the shared view model in step with the device manager. On
 * load it reads the stored lock setting and subscribes to setting events, and on unload or
 * finalisation it unsubscribes. It also moves the main panel between a scroll viewer and a plain
 * border, depending on the main window's width.
 */
using SOLTARIX.UI.Common;
using SOLTARIX.UI.Plugin;
using SOLTARIX.UI.Plugin.Common;
using SOLTARIX.UI.Plugin.ViewModels;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using static SOLTARIX.UI.Common.SoltarixCommonHelper;

namespace SOLTARIX.UI.Module.AirAudioAutomatedActions
{
    /// <summary>
    /// AirAudioAutomatedActionsRightView.xaml 的交互逻辑
    /// </summary>
    public partial class AirAudioAutomatedActionsRightView : UserControl, INotifyPropertyChanged
    {
        private bool isDragging = false;
        private Image? currentNode = null;
        private Point clickPosition;
        private readonly AirAudioViewModel _vm = null;

        public event PropertyChangedEventHandler? PropertyChanged;
        public AirAudioAutomatedActionsRightView(AirAudioViewModel vm)
        {
            InitializeComponent();
            _vm = vm;
        }

        ~AirAudioAutomatedActionsRightView()
        {
            if (SoltarixCommonHelper.DeviceManagerSA != null)
            {
                SoltarixCommonHelper.DeviceManagerSA.ITSettingsActionEvent -= DeviceManagerSA_ITSettingsActionEvent;
            }
            WriteUILog($"[AirAudioAutomatedActionsRightView].~AirAudioAutomatedActionsRightView exit");
        }

        /// <summary>
        /// The flag is read on the raising thread, and the view-model writes are sent to the UI
        /// thread with a blocking Dispatcher.Invoke.
        /// </summary>
        private void DeviceManagerSA_ITSettingsActionEvent(object? sender, SOLTARIX.SA.Common.ITSettingEventArgs e)
        {
            bool? rst = GetUINotifyPropertyValue_Boolean("Lock_Audio_wearDetection", e);
            Dispatcher.Invoke(() =>
            {
                if (_vm != null)
                {
                    bool status = false;
                    // A null result is treated like false, so the pane shows as unlocked.
                    if (rst == true)
                    {
                        status = true;
                    }

                    // When locked, the indicator is visible and the tab stop is off; when
                    // unlocked, the reverse holds, which is the same mapping UserControl_Loaded
                    // applies.
                    _vm.isWearLocked = status == true ? Visibility.Visible : Visibility.Collapsed;
                    _vm.isWearTabStopped = status == false ? true : false;
                }
            });
        }
        private void toolTip_Opened(object sender, RoutedEventArgs e)
        {
            HandleTooltipOpened(sender, e, this);
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            if (SoltarixCommonHelper.DeviceManagerSA != null)
            {
                // Subscribing before the read means a change raised while the config reloads still
                // reaches the handler.
                SoltarixCommonHelper.DeviceManagerSA.ITSettingsActionEvent += DeviceManagerSA_ITSettingsActionEvent;

                // Accessing .Result blocks the UI thread until the reload finishes.
                var appConfigData = SoltarixCommonHelper.DeviceManagerSA.ReloadAppConfigData().Result;

                // If no config comes back, the view-model values are left unchanged.
                if (appConfigData != null)
                {
                    if (appConfigData.LockSettings.Lock_Audio_wearDetection)
                    {
                        _vm.isWearLocked = Visibility.Visible;
                        _vm.isWearTabStopped = false;
                    }
                    else
                    {
                        _vm.isWearLocked = Visibility.Collapsed;
                        _vm.isWearTabStopped = true;
                    }
                }
            }
            WriteUILog($"[AirAudioAutomatedActionsRightView].UserControl_Loaded exit");
        }

        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            if (SoltarixCommonHelper.DeviceManagerSA != null)
            {
                SoltarixCommonHelper.DeviceManagerSA.ITSettingsActionEvent -= DeviceManagerSA_ITSettingsActionEvent;
            }
            WriteUILog($"[AirAudioAutomatedActionsRightView].UserControl_Unloaded exit");
        }

        private void UserControl_SizeChanged(object sender, RoutedEventArgs e)
        {
            // A main window narrower than 960 device-independent pixels puts the panel straight in
            // the border with a right margin of 16. At 960 or wider, the panel goes back into the
            // scroll viewer with a right margin of 0.
            if (Application.Current.MainWindow.ActualWidth < 960d)
            {
                // This null check makes the swap happen only when the width crosses the threshold.
                // The panel is detached from the viewer first because a WPF element can have only
                // one logical parent.
                if (this.AudioUXScrollViewer.Content != null)
                {
                    this.AudioUXScrollViewer.Content = null;
                    this.MainStackPanel.Margin = new Thickness() { Top = 24, Left = 16, Bottom = 16, Right = 16 };
                    this.MainBorder.Child = MainStackPanel;
                }
            }
            else
            {
                if (this.AudioUXScrollViewer.Content == null)
                {
                    this.MainBorder.Child = AudioUXScrollViewer;
                    this.AudioUXScrollViewer.Content = MainStackPanel;
                    this.MainStackPanel.Margin = new Thickness() { Top = 24, Left = 16, Bottom = 16, Right = 0 };
                }
            }
        }
    }
}
