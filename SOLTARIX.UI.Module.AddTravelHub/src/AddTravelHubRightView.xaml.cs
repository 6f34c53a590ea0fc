/*
 * Right-hand view for the travel hub module, holding the given view model and a caption.
 */
using System.Windows.Controls;
using SOLTARIX.UI.Resources.Helper;
using SOLTARIX.UI.Plugin.ViewModels;

namespace SOLTARIX.UI.Module.AddTravelHub
{
    public partial class AddTravelHubRightView : UserControl
    {
        public string CaptionTitle { get; set; } = string.Empty;
        private readonly AddDeviceViewModel _vm;

        public AddTravelHubRightView(AddDeviceViewModel vm)
        {
            InitializeComponent();
            _vm = vm;
            // The caption is looked up by key through LangHelper.
            CaptionTitle = LangHelper.Instance["WiredConnection"];
        }
    }
}
