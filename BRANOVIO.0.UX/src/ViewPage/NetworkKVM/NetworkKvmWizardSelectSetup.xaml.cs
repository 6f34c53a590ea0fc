/*
 * Wizard step where the user picks a single-display or multiple-display KVM setup by clicking one
 * of two areas. Each click stores the matching setup in SelectedSetup and shows only that area's
 * border as the highlight. Next raises its event only once a choice exists, so the wizard can read
 * SelectedSetup afterward. Load and unload are forwarded to the shared wizard base.
 */
using SeamlessKVM;
using SeamlessKVM.Common;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace BRANOVIO._0_UX.ViewPage.NetworkKVM
{
    /// <summary>
    /// Interaction logic for NetworkKvmWizardSelectSetup.xaml
    /// </summary>
    public partial class NetworkKvmWizardSelectSetup : System.Windows.Controls.UserControl
    {
        private readonly NetworkKvmWizardBase _wizardBase;

        public event EventHandler BackClicked;
        public event EventHandler NextClicked;
        public event EventHandler CancelClicked;

        /// <summary>
        /// Starts as NONE, and only the two mouse handlers change it. A later click overwrites the
        /// earlier choice.
        /// </summary>
        public SKvmSetup SelectedSetup { get; private set; } = SKvmSetup.NONE;

        public NetworkKvmWizardSelectSetup(NetworkKvmWizardBase.onDelegateHandler dh)
        {
            _wizardBase = new NetworkKvmWizardBase(dh);
            InitializeComponent();
        }

        private void onLoaded(object sender, RoutedEventArgs e)
        {
            _wizardBase.OnBaseLoaded(sender, e);
        }

        private void onUnloaded(object sender, RoutedEventArgs e)
        {
            _wizardBase.OnBaseUnloaded(sender, e);
        }

        private void SingleDisplay_MouseDown(object sender, MouseButtonEventArgs e)
        {
            SelectedSetup = SKvmSetup.S_1_PC_1_01;
            SingleDisplayBorder.Visibility = Visibility.Visible;
            MultipleDisplaysBorder.Visibility = Visibility.Collapsed;
        }

        private void MultipleDisplays_MouseDown(object sender, MouseButtonEventArgs e)
        {
            SelectedSetup = SKvmSetup.S_2_PC_2_01;
            SingleDisplayBorder.Visibility = Visibility.Collapsed;
            MultipleDisplaysBorder.Visibility = Visibility.Visible;
        }

        private void BackButton_Click(object sender, RoutedEventArgs e)
        {
            BackClicked?.Invoke(this, e);
        }

        private void NextButton_Click(object sender, RoutedEventArgs e)
        {
            // Clicking Next with nothing chosen does nothing, so NextClicked is raised only after
            // one of the two mouse handlers has set a setup other than NONE.
            if (SelectedSetup == SKvmSetup.NONE) { return; }
            NextClicked?.Invoke(this, e);
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            CancelClicked?.Invoke(this, e);
        }
    }
}
