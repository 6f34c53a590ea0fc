using System.Windows;
using System.Windows.Controls;
using DorreTia.Utility;

namespace BRANOVIO._0_UX.ViewPage
{
    /// <summary>
    /// The analytics setting, opened in a CustomWindow: whether the display manager sends its usage
    /// data (the telemetry handler's TelemetryOn/TelemetryOff), and a button that closes the window.
    /// </summary>
    public class AnalyticsPage : Page
    {
        private readonly Window parentWindow;
        private readonly CheckBox cbAnalytics = new CheckBox { Margin = new Thickness(12) };

        public AnalyticsPage(Window _parentWindow)
        {
            parentWindow = _parentWindow;
            SetResourceReference(BackgroundProperty, "AnalyticsPageBackground");
            var title = new TextBlock { Margin = new Thickness(12), FontSize = 20, Text = LanguageLibrary.FindResourceString("Analytics") };
            cbAnalytics.Content = new TextBlock { TextWrapping = TextWrapping.Wrap, Text = LanguageLibrary.FindResourceString("NotifyUserEnableTelemetry") };
            var btnClose = new Button { Margin = new Thickness(12), MinWidth = 80, HorizontalAlignment = HorizontalAlignment.Right, IsCancel = true, Content = LanguageLibrary.FindResourceString("Close") };
            btnClose.Click += (s, e) => parentWindow?.Close();
            var panel = new StackPanel();
            panel.Children.Add(title);
            panel.Children.Add(cbAnalytics);
            panel.Children.Add(btnClose);
            Content = panel;
            Loaded += AnalyticsPage_Loaded;
        }

        private void AnalyticsPage_Loaded(object sender, RoutedEventArgs e)
        {
            var th = DDMExtension.DDMHandler.DDMHandler.GetInstance()?.TelemetryHandler;
            cbAnalytics.IsChecked = th?.GetIsEnabled() == true;
            cbAnalytics.IsEnabled = th != null && !th.GetIsTelemetryDisable();
            cbAnalytics.Checked += (s, a) => th?.TelemetryOn();
            cbAnalytics.Unchecked += (s, a) => th?.TelemetryOff();
        }
    }
}
