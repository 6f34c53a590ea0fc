using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace BRANOVIO._0_UX.UI.UIComponent.NetworkKVM
{
    /// <summary>
    /// The cluster name field of the add-PC page: ClusterNameChanged on each edit, ClusterNameEntered
    /// on Enter or when the field loses focus, and the error text shown under it.
    /// </summary>
    public class ClusterNameTextBox : UserControl
    {
        private readonly TextBox _name = new TextBox();
        private readonly TextBlock _error = new TextBlock { Foreground = Brushes.OrangeRed, TextWrapping = TextWrapping.Wrap, Visibility = Visibility.Collapsed };

        public event EventHandler<string> ClusterNameChanged;
        public event EventHandler ClusterNameEntered;

        public ClusterNameTextBox()
        {
            _name.TextChanged += (s, e) => ClusterNameChanged?.Invoke(this, _name.Text);
            _name.KeyDown += (s, e) =>
            {
                if (e.Key == Key.Enter)
                    ClusterNameEntered?.Invoke(this, EventArgs.Empty);
            };
            _name.LostKeyboardFocus += (s, e) => ClusterNameEntered?.Invoke(this, EventArgs.Empty);
            var panel = new StackPanel();
            panel.Children.Add(_name);
            panel.Children.Add(_error);
            Content = panel;
        }

        public string ClusterName
        {
            get => _name.Text;
            set => _name.Text = value;
        }

        public string ClusterNameError
        {
            get => _error.Text;
            set
            {
                _error.Text = value;
                _error.Visibility = string.IsNullOrEmpty(value) ? Visibility.Collapsed : Visibility.Visible;
            }
        }
    }
}
