/*
 * Text box for an IP address that shows a hint panel while it is empty and unfocused, passes every
 * text change on as a string and reports Enter presses. FinishInput resets it.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace BRANOVIO._0_UX.UI.UIComponent.NetworkKVM
{
    /// <summary>
    /// IPAddressTextBox.xaml 的互動邏輯
    /// </summary>
    public partial class IPAddressTextBox : UserControl
    {
        public event EventHandler<string> IPTextChanged = delegate { };
        public event EventHandler IPAddressEntered = delegate { };

        public IPAddressTextBox()
        {
            InitializeComponent();
        }

        private void InputTextBox_GotFocus(object sender, RoutedEventArgs e)
        {
            IPAddressHintPanel.Visibility = Visibility.Collapsed;
        }

        private void InputTextBox_LostFocus(object sender, RoutedEventArgs e)
        {
            // The hint comes back on blur only when the text is blank or whitespace.
            IPAddressHintPanel.Visibility = string.IsNullOrWhiteSpace(IPTextBox.Text) ? Visibility.Visible : Visibility.Collapsed;
        }

        private void InputTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Subscribers get the current text, empty rather than null.
            IPTextChanged?.Invoke(this, IPTextBox.Text ?? string.Empty);
        }

        private void InputTextBox_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
                IPAddressEntered?.Invoke(this, e);
        }

        /// <summary>
        /// Setting the text also raises TextChanged with an empty string; the hint is shown without
        /// waiting for focus loss.
        /// </summary>
        public void FinishInput()
        {
            IPTextBox.Text = "";
            IPAddressHintPanel.Visibility = Visibility.Visible;
        }
    }
}
