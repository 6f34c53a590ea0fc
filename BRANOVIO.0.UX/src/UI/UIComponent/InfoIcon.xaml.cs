/*
 * Shows an information icon whose tooltip opens and closes on each left click and closes when the
 * mouse leaves. The Tips and Narration dependency properties raise PropertyChanged from their
 * change callbacks. The constructor sets DataContext to the control itself, so its XAML can bind
 * to those properties. The tooltip text is copied from Tips on any click that finds it empty. A
 * font-size adjustment for differing display scales runs only while IsWorkaroundEnabled is true.
 */
using DorreTia.Utility;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace BRANOVIO._0_UX.UI.UIComponent
{
    public partial class InfoIcon : UserControl, INotifyPropertyChanged
    {
        /// <summary>
        /// Base tooltip font size in device-independent units; the scaling branch sets it before
        /// each toggle and restores it on mouse leave.
        /// </summary>
        private const double expectedFontSize = 14;

        public event PropertyChangedEventHandler? PropertyChanged;
        private void OnPropertyChanged(string propertyName) =>
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));

        public string Tips
        {
            get { return (string)GetValue(TipsProperty); }
            set { SetValue(TipsProperty, value); }
        }

        // Identify the Tips dependency property
        public static readonly DependencyProperty TipsProperty =
            DependencyProperty.Register(
                "Tips",
                typeof(string),
                typeof(InfoIcon),
                new PropertyMetadata("", (sender, e) =>
                {
                    // The callback is static, so the instance is taken from sender to raise its
                    // PropertyChanged for bindings that go through INotifyPropertyChanged.
                    InfoIcon control = (InfoIcon)sender;
                    control.OnPropertyChanged("Tips");
                }));


        public string Narration
        {
            get { return (string)GetValue(NarrationProperty); }
            set { SetValue(NarrationProperty, value); }
        }
        public static readonly DependencyProperty NarrationProperty =
            DependencyProperty.Register(
                "Narration",
                typeof(string),
                typeof(InfoIcon),
                new PropertyMetadata("", (sender, e) =>
                {
                    InfoIcon control = (InfoIcon)sender;
                    control.OnPropertyChanged("Narration");
                }));

        private bool IsWorkaroundEnabled = false;
        public InfoIcon()
        {
            InitializeComponent();
            // Binding to itself lets the XAML refer to Tips and Narration by name without an
            // explicit source.
            DataContext = this;
        }

        private void InfoIcon_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (sender is FrameworkElement element)
            {
                // Relies on the ToolTip being a ToolTip whose Content is a TextBlock; any other
                // setup throws InvalidCastException. Text that is already present is kept, and
                // Tips only fills an empty tooltip.
                if (string.IsNullOrEmpty(((TextBlock)((ToolTip)element.ToolTip).Content).Text))
                    ((TextBlock)((ToolTip)element.ToolTip).Content).Text = Tips;

                if (IsWorkaroundEnabled)
                {
                    int deviceNameBufferFilledLength = 1;
                    float fScaleFactor = 1;
                    float scale = 1;
                    System.Windows.Point cursorPosition = new System.Windows.Point(0, 0);
                    System.Windows.Point dpiOffset = new System.Windows.Point(0, 0);

                    // Both calls fill their scale factor through the ref arguments; only scale and
                    // fScaleFactor are read afterwards.
                    cursorPosition = CalMouseLocation.CurrentMonitorWorkingAreaDPI(ref deviceNameBufferFilledLength, ref scale, ref dpiOffset);
                    cursorPosition = CalMouseLocation.PrimaryScreenWorkingArea(ref deviceNameBufferFilledLength, ref fScaleFactor);

                    ((TextBlock)((ToolTip)element.ToolTip).Content).FontSize = expectedFontSize;
                    // Rescales only when the tooltip is about to open and the two factors differ;
                    // a click that closes it leaves the size at 14.
                    if ((!((ToolTip)element.ToolTip).IsOpen) && (scale != fScaleFactor))
                    {
                        // Example: scale 1.5 and fScaleFactor 1.0 give 14 * 1.5 / 1.0 = 21.
                        double horizontalSize = expectedFontSize * scale / fScaleFactor;
                        ((TextBlock)((ToolTip)element.ToolTip).Content).FontSize = horizontalSize;
                    }
                }

                ((ToolTip)element.ToolTip).IsOpen = !((ToolTip)element.ToolTip).IsOpen;
            }
        }

        private void InfoIcon_MouseLeave(object sender, MouseEventArgs e)
        {
            if (sender is FrameworkElement element)
            {
                ((ToolTip)element.ToolTip).IsOpen = false;

                // Resets the size so that the next open starts again from 14.
                if (IsWorkaroundEnabled)
                {
                    ((TextBlock)((ToolTip)element.ToolTip).Content).FontSize = expectedFontSize;
                }
            }

        }
    }
}
