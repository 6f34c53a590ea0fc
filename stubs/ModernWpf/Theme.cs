// Stand-in for the ModernWpfUI package (not served here): the application theme that the display
// manager's UI (071) switches between light and dark, applied to the WPF window colours.
using System.Windows;
using System.Windows.Markup;
using System.Windows.Media;

[assembly: XmlnsDefinition("http://schemas.modernwpf.com/2019", "ModernWpf")]
[assembly: XmlnsDefinition("http://schemas.modernwpf.com/2019", "ModernWpf.Controls")]
[assembly: XmlnsDefinition("http://schemas.modernwpf.com/2019", "ModernWpf.Controls.Primitives")]

namespace ModernWpf
{
    public enum ApplicationTheme
    {
        Light = 0,
        Dark = 1,
    }

    /// <summary>
    /// The theme of the running application: setting it swaps the system brushes that windows
    /// and controls draw their background and text with.
    /// </summary>
    public class ThemeManager
    {
        public static ThemeManager Current { get; } = new ThemeManager();

        private ApplicationTheme? _applicationTheme;

        public ApplicationTheme? ApplicationTheme
        {
            get => _applicationTheme;
            set
            {
                _applicationTheme = value;
                var resources = Application.Current?.Resources;
                if (resources == null)
                    return;
                bool dark = value == ModernWpf.ApplicationTheme.Dark;
                resources[SystemColors.WindowBrushKey] = new SolidColorBrush(dark ? Color.FromRgb(0x20, 0x20, 0x20) : Colors.White);
                resources[SystemColors.WindowTextBrushKey] = new SolidColorBrush(dark ? Colors.White : Colors.Black);
                resources[SystemColors.ControlTextBrushKey] = new SolidColorBrush(dark ? Colors.White : Colors.Black);
            }
        }

        private Color? _accentColor;

        public Color? AccentColor
        {
            get => _accentColor;
            set
            {
                _accentColor = value;
                var resources = Application.Current?.Resources;
                if (resources != null && value.HasValue)
                    resources[SystemColors.HighlightBrushKey] = new SolidColorBrush(value.Value);
            }
        }
    }

    /// <summary>Message boxes through the WPF message box.</summary>
    public static class MessageBox
    {
        public static MessageBoxResult Show(string messageBoxText) => System.Windows.MessageBox.Show(messageBoxText);

        public static MessageBoxResult Show(string messageBoxText, string caption) => System.Windows.MessageBox.Show(messageBoxText, caption);

        public static MessageBoxResult Show(string messageBoxText, string caption, MessageBoxButton button) => System.Windows.MessageBox.Show(messageBoxText, caption, button);
    }
}
