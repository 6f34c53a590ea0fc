/*
 * Shows the third-party licenses inside a given parent window, which its close button closes. The
 * hyperlink opens a fixed address in the system's default handler.
 */
using DorreTia;
using DorreTia.Utility;
using System.Linq.Expressions;
using System.Text.Json;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;


namespace BRANOVIO._0_UX.ViewPage
{
    /// <summary>
    /// Interaction logic for ThirdPartyLicensesPage .xaml
    /// </summary>
    public partial class ThirdPartyLicensesPage : Page
    {
        Window parentWindow;
        public ThirdPartyLicensesPage(Window _parentWindow)
        {
            InitializeComponent();
            parentWindow = _parentWindow;
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            // With no parent window, closing does nothing.
            parentWindow?.Close();
        }

        private void OnManipulationBoundaryFeedback(object sender, ManipulationBoundaryFeedbackEventArgs e)
        {
            // Marking the event handled stops the window from shifting when touch panning hits a
            // scroll boundary.
            e.Handled = true;
        }

        private void Hyperlink_Click(object sender, RoutedEventArgs e)
        {
            MISCLibrary.OpenPathbyExplorer("http://www.microsoft.com/exporting");
        }

    }
}
