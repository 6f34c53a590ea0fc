/*
 * Displays a six-digit connection PIN as single digits. The digits are either shown outright or
 * masked with asterisks and a reveal button, depending on whether a remote client is online.
 * SetPIN splits the number, picks the display through ShowPinCodeAsk and passes the digit string
 * to the KVM control. Closing the host window also resets that PIN, whether by the close button or
 * when the shared timer fires after 120 seconds. Loading the page hides the full UI form, and
 * unloading clears the form handler's reference to this page.
 */
using SeamlessKVM;
using SeamlessKVM.Common;
using System;
using System.Text;
using System.Windows;
using System.Windows.Controls;

namespace BRANOVIO._0_UX.ViewPage.NetworkKVM
{
    /// <summary>
    /// Interaction logic for NetworkKvmShowPinPage.xaml
    /// </summary>
    public partial class NetworkKvmShowPinPage : System.Windows.Controls.Page
    {
        private readonly SeamlessKVM.SKvmControl _skvmControl;

        private int waitSecond = 120;
        /// <summary>
        /// Static, so every instance shares one timer. Each constructor sets its interval, adds
        /// another Tick handler and restarts it.
        /// </summary>
        private static System.Windows.Threading.DispatcherTimer timerPinPage = new System.Windows.Threading.DispatcherTimer();

        /// <summary>
        /// Digit strings filled by SetPIN and read whenever the digits are shown, either directly
        /// or after the reveal button.
        /// </summary>
        private string PIN1 = string.Empty;
        private string PIN2 = string.Empty;
        private string PIN3 = string.Empty;
        private string PIN4 = string.Empty;
        private string PIN5 = string.Empty;
        private string PIN6 = string.Empty;

        private bool RemoteOnline = false;

        public NetworkKvmShowPinPage()
        {
            InitializeComponent();
            this.Loaded += new System.Windows.RoutedEventHandler(NetworkKvmShowPinPage_Loaded);

            _skvmControl = SKvmControl.GetInstance();

            timerPinPage.Interval = TimeSpan.FromSeconds(waitSecond);
            timerPinPage.Tick += new EventHandler(timer_Tick);
            timerPinPage.Start();
        }

        private void NetworkKvmShowPinPage_Loaded(object sender, RoutedEventArgs e)
        {
            // Queued at SystemIdle, the lowest dispatcher priority, so the full form is hidden
            // only after higher-priority queued work such as this page's layout has run.
            System.Windows.Application.Current.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.SystemIdle,
                new System.Action(() =>
                {
                    FormHandler.GetInstance().FullUIForm.Hide();
                })
            );
        }

        private void Page_Unload(object sender, RoutedEventArgs e)
        {
            FormHandler.GetInstance().NetworkKvmShowPinPage = null;
            timerPinPage.Tick -= new EventHandler(timer_Tick);
        }

        private void ShowPinCodeAsk()
        {
            // A client counts only if it is both non-local and online. A null status, or no such
            // client, leaves the digits shown directly.
            RemoteOnline = false;
            SKvmStatusForUi status = _skvmControl.GetStatus();
            if (status != null)
            {
                foreach (SKvmStatusForUi.Client client in status.Clients)
                {
                    if (client.IsLocal == false && client.IsOnline == true)
                    {
                        RemoteOnline = true;
                        break;
                    }
                }
            }

            if (RemoteOnline == false)
            {
                DirectShowPINCode();
            }
            else
            {
                ShowStarPINCode();
            }
        }

        public void SetPIN(int pinCode)
        {
            // Keeps the lowest six decimal digits and peels them off from the right. For example,
            // 1234567 becomes 234567, giving digits 2,3,4,5,6,7. Smaller numbers gain leading
            // zeros, so 42 becomes 000042. Subtracting the digit before dividing gives the same
            // result as plain integer division.
            int pin = pinCode % 1000000;
            int PIN_6 = (pin % 10);
            pin = (pin - PIN_6) / 10;
            int PIN_5 = (pin % 10);
            pin = (pin - PIN_5) / 10;
            int PIN_4 = (pin % 10);
            pin = (pin - PIN_4) / 10;
            int PIN_3 = (pin % 10);
            pin = (pin - PIN_3) / 10;
            int PIN_2 = (pin % 10);
            pin = (pin - PIN_2) / 10;
            int PIN_1 = (pin % 10);

            PIN1 = PIN_1.ToString();
            PIN2 = PIN_2.ToString();
            PIN3 = PIN_3.ToString();
            PIN4 = PIN_4.ToString();
            PIN5 = PIN_5.ToString();
            PIN6 = PIN_6.ToString();

            // The digit fields must already be set here, because both display paths read them.
            ShowPinCodeAsk();

            StringBuilder sb = new StringBuilder();
            sb.Append(PIN_1.ToString());
            sb.Append(PIN_2.ToString());
            sb.Append(PIN_3.ToString());
            sb.Append(PIN_4.ToString());
            sb.Append(PIN_5.ToString());
            sb.Append(PIN_6.ToString());
            // The control receives the same six-character string, leading zeros included.
            _skvmControl.SetConnectPinCode(sb.ToString());
        }

        private void DirectShowPINCode()
        {
            Pin1TextBlock.Text = PIN1;
            Pin2TextBlock.Text = PIN2;
            Pin3TextBlock.Text = PIN3;
            Pin4TextBlock.Text = PIN4;
            Pin5TextBlock.Text = PIN5;
            Pin6TextBlock.Text = PIN6;

            ShowPINAsk.Visibility = Visibility.Collapsed;
            ShowPINCodeText.Visibility = Visibility.Visible;
            ShowPINShowButton.Visibility = Visibility.Collapsed;
            ShowPINCloseButton.Visibility = Visibility.Visible;
        }

        private void ShowStarPINCode()
        {
            Pin1TextBlock.Text = "*";
            Pin2TextBlock.Text = "*";
            Pin3TextBlock.Text = "*";
            Pin4TextBlock.Text = "*";
            Pin5TextBlock.Text = "*";
            Pin6TextBlock.Text = "*";

            ShowPINAsk.Visibility = Visibility.Visible;
            ShowPINCodeText.Visibility = Visibility.Collapsed;
            ShowPINShowButton.Visibility = Visibility.Visible;
            ShowPINCloseButton.Visibility = Visibility.Collapsed;
        }

        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void ShowButton_Click(object sender, RoutedEventArgs e)
        {
            Pin1TextBlock.Text = PIN1;
            Pin2TextBlock.Text = PIN2;
            Pin3TextBlock.Text = PIN3;
            Pin4TextBlock.Text = PIN4;
            Pin5TextBlock.Text = PIN5;
            Pin6TextBlock.Text = PIN6;

            ShowPINShowButton.Visibility = Visibility.Collapsed;
            ShowPINCloseButton.Visibility = Visibility.Visible;

            ShowPINAsk.Visibility = Visibility.Collapsed;
            ShowPINCodeText.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Closes whichever window hosts this page, then asks the KVM control to reset the
        /// connection PIN.
        /// </summary>
        private void Close()
        {
            var window = Window.GetWindow(this);

            window.Close();
            _skvmControl.ResetConnectPinCode();
        }

        /// <summary>
        /// Fires once the 120-second interval passes and closes the dialog the same way the close
        /// button does. Stopping the timer afterward prevents further ticks.
        /// </summary>
        private void timer_Tick(object sender, EventArgs e)
        {
            Close();
            timerPinPage.Stop();
        }
    }
}
