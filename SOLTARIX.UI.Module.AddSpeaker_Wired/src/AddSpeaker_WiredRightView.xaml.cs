/*
 * Code-behind for the wired-connection view: it keeps the shared view model and takes its caption
 * from the localized string table.
 */
using SOLTARIX.UI.Plugin.ViewModels;
using SOLTARIX.UI.Resources.Helper;
using System.Windows;
using System.Windows.Controls;

namespace SOLTARIX.UI.Module.AddSpeaker_Wired
{
    /// <summary>
    /// AddSpeaker_WiredRightView.xaml 的交互逻辑
    /// </summary>
    public partial class AddSpeaker_WiredRightView : UserControl
    {
        private readonly AddDeviceViewModel _vm;
        public string CaptionTitle { get; set; } = string.Empty;
        public AddSpeaker_WiredRightView(AddDeviceViewModel vm)
        {
            InitializeComponent();
            _vm = vm;
            CaptionTitle = LangHelper.Instance["WiredConnection"];
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // ActualWidth is only known after layout, so the step text is sized here; a 600-wide
            // control gives the text a width of 520.
            txtStep1.Width = ActualWidth - 80;
        }
    }
}
