/*
 * Code-behind for the earbud add-device panel, which shows three step borders inside stepsGrid. It
 * switches them between a side-by-side row and a vertical stack, chosen from the view model's
 * SmallSizeWindow flag on load and on each size change. It also opens the system Bluetooth
 * settings when the settings element is clicked or when Enter is pressed on it.
 */
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using SOLTARIX.UI.Common;
using SOLTARIX.UI.Plugin.ViewModels;
using SOLTARIX.UI.Resources.Helper;

namespace SOLTARIX.UI.Module.AddEarbuds_BL
{
    public partial class AddEarbuds_BLRightView : UserControl
    {
        private readonly AddDeviceViewModel _vm;
        public string CaptionTitle { get; set; } = string.Empty;
        public string CaptionDescription { get; set; } = string.Empty;
        private readonly int breakPoints = 1050;
        public AddEarbuds_BLRightView(AddDeviceViewModel vm)
        {
            InitializeComponent();
            _vm = vm;
            // The 1050 default is replaced by the shared helper's value as soon as the view is
            // built.
            breakPoints = SoltarixCommonHelper.GetBreakPoints();
            CaptionTitle = LangHelper.Instance["AddDevice.KnM.0"];
            CaptionDescription = LangHelper.Instance["AddDevice.Speaker.0"];
        }

        /// <summary>
        /// Windows 10 and later (version 10.0 or higher) open the ms-settings Bluetooth page, and
        /// older systems open the bthprops.cpl Control Panel applet. UseShellExecute lets the shell
        /// resolve the URI and the applet.
        /// </summary>
        private void OpenWindowsSettings(object sender, MouseButtonEventArgs e)
        {
            Version winVersion = new Version(10, 0);
            if (Environment.OSVersion.Version >= winVersion)
            {
                _ = Process.Start(new ProcessStartInfo("ms-settings:bluetooth") { UseShellExecute = true });
            }
            else
            {
                _ = Process.Start(new ProcessStartInfo("control", "bthprops.cpl") { UseShellExecute = true });
            }
        }

        /// <summary>
        /// The default arguments let UserControl_Loaded call this without an event. The layout
        /// follows _vm.SmallSizeWindow rather than the control's measured size.
        /// </summary>
        private void UserControl_SizeChanged(object sender = null!, RoutedEventArgs e = null!)
        {
            if (_vm.SmallSizeWindow)
            {
                ChangeToVerticalLayout();
            }
            else
            {
                ChangeToHorizontalLayout();
            }
        }

        private void AdjustBorderHeight()
        {
        }

        private void ChangeToVerticalLayout()
        {
            // A row 0 height of Auto marks the vertical layout as already applied, so repeated
            // size events do no work.
            if (stepsGrid.RowDefinitions[0].Height == GridLength.Auto)
            {
                return;
            }

            stepsGrid.RowDefinitions[0].Height = GridLength.Auto;
            stepsGrid.ColumnDefinitions[1].Width = GridLength.Auto;
            stepsGrid.ColumnDefinitions[2].Width = GridLength.Auto;

            // stepsBorder1 stays at row 0, column 0 in both layouts; only borders 2 and 3 are
            // moved.
            Grid.SetColumn(stepsBorder2, 0);
            Grid.SetRow(stepsBorder2, 1);

            Grid.SetColumn(stepsBorder3, 0);
            Grid.SetRow(stepsBorder3, 2);

            // In the stack, each of the first two borders gets an 8-pixel bottom gap.
            stepsBorder1.Margin = new Thickness(0, 0, 0, 8);
            stepsBorder2.Margin = new Thickness(0, 0, 0, 8);
            stepsBorder3.Margin = new Thickness(0);
        }

        private void ChangeToHorizontalLayout()
        {
            // A Star row height marks the horizontal layout as already applied.
            if (stepsGrid.RowDefinitions[0].Height.GridUnitType == GridUnitType.Star)
            {
                return;
            }

            stepsGrid.RowDefinitions[0].Height = new GridLength(1, GridUnitType.Star);
            stepsGrid.ColumnDefinitions[1].Width = new GridLength(1, GridUnitType.Star);
            stepsGrid.ColumnDefinitions[2].Width = new GridLength(1, GridUnitType.Star);

            Grid.SetRow(stepsBorder2, 0);
            Grid.SetColumn(stepsBorder2, 1);

            Grid.SetRow(stepsBorder3, 0);
            Grid.SetColumn(stepsBorder3, 2);

            // Neighbouring borders get 4 pixels each on their facing sides, giving the same
            // 8-pixel gap as the vertical stack.
            stepsBorder1.Margin = new Thickness(0, 0, 4, 0);
            stepsBorder2.Margin = new Thickness(4, 0, 4, 0);
            stepsBorder3.Margin = new Thickness(4, 0, 0, 0);
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Applies the starting layout once by reusing the size handler.
            UserControl_SizeChanged();
        }

        private void windowsSettings_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                // Marks Enter as handled, then builds a synthetic left-button press with timestamp
                // 0 so keyboard users reach the same code as a click. If there is no primary mouse
                // device, nothing opens.
                e.Handled = true;
                MouseDevice? mouseDevice = InputManager.Current.PrimaryMouseDevice;
                if (mouseDevice != null)
                {
                    MouseButtonEventArgs routedEventArgs = new MouseButtonEventArgs(mouseDevice, 0, MouseButton.Left)
                        { RoutedEvent = MouseLeftButtonDownEvent };
                    OpenWindowsSettings(sender, routedEventArgs);
                }
            }
        }
    }
}
