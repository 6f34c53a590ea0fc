/*
 * Code-behind for the paired-devices panel, which hands user actions to the shared
 * DongleViewModel. The unpair and pair buttons ask the view model to open their modal dialogs, and
 * the close click hides the paired-info panel through a view-model property. A handler does
 * nothing when the view was built without a view model.
 */
using SOLTARIX.UI.Plugin.Common;
using SOLTARIX.UI.Plugin.ViewModels;
using System.Windows;
using System.Windows.Input;

namespace SOLTARIX.UI.Module.DonglePairedDevices
{
    /// <summary>
    /// Interaction logic for DonglePairedDevicesRightView.xaml
    /// </summary>
    public partial class DonglePairedDevicesRightView
    {
        /// <summary>
        /// Set once by the constructor, and read by all three handlers.
        /// </summary>
        private readonly DongleViewModel _vm;
        private LearnMorePage modalDialog;
        public DonglePairedDevicesRightView(DongleViewModel vm)
        {
            InitializeComponent();
            _vm = vm;
        }

        private void Unpair_Click(object sender, RoutedEventArgs e)
        {
            // Clicks on a view built with a null view model are ignored instead of throwing.
            if (_vm == null)
            {
                return;
            }
            _vm.ShowUnpairModalDialog();
        }


        private void PairDevice_Click(object sender, RoutedEventArgs e)
        {
            if (_vm == null)
            {
                return;
            }
            _vm.ShowPairSelectionModalDialog();
        }

        private void Close_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (_vm == null)
            {
                return;
            }
            // Collapsed hides the panel and also frees its layout space, unlike Hidden.
            _vm.DonglePairedInfoVisibility = System.Windows.Visibility.Collapsed;
        }
    }
}
