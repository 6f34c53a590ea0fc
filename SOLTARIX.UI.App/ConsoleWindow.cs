using System.Windows;
using System.Windows.Controls;
using Torritix.Client.Framework.UX.WPF;

namespace SOLTARIX.UI.App
{
    /// <summary>
    /// The console window: the pages on the left, the page shown on the right (none: the home page).
    /// </summary>
    internal sealed class ConsoleWindow : Window
    {
        private readonly ListBox _pages = new ListBox { Width = 200, DisplayMemberPath = nameof(IConsolePagePlugin.HeaderText) };

        private readonly ContentControl _page = new ContentControl();

        private bool _showing;

        public ConsoleWindow()
        {
            Title = "SOLTARIX";
            Width = 1280;
            Height = 800;
            _pages.SelectionChanged += (sender, e) =>
            {
                if (!_showing && _pages.SelectedItem is IConsolePagePlugin plugin)
                {
                    PageSelected?.Invoke(this, plugin);
                }
            };
            var panel = new DockPanel();
            DockPanel.SetDock(_pages, Dock.Left);
            panel.Children.Add(_pages);
            panel.Children.Add(_page);
            Content = panel;
        }

        public event EventHandler<IConsolePagePlugin> PageSelected;

        public void SetPages(IEnumerable<IConsolePagePlugin> plugins) => _pages.ItemsSource = plugins.ToList();

        public void ShowPage(IConsolePagePlugin plugin, object page)
        {
            _showing = true;
            _pages.SelectedItem = plugin;
            _showing = false;
            _page.Content = page ?? new TextBlock { Text = "Select a device page.", Margin = new Thickness(24) };
        }
    }
}
