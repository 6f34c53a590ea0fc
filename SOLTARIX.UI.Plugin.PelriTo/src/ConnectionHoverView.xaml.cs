/*
 * Code-behind for a user control whose content is defined in its XAML markup.
 */
using System.Windows.Controls;
using System.Windows;

namespace SOLTARIX.UI.Plugin.PelriTo
{
    /// <summary>
    /// ConnectionHoverView.xaml 的交互逻辑
    /// </summary>
    public partial class ConnectionHoverView : UserControl
    {
        public ConnectionHoverView()
        {
            // Builds the XAML-defined content; named elements from the markup are null until this
            // runs.
            InitializeComponent();
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            
        }
    }
}
