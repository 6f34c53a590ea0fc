using System.IO;
using System.Reflection;
using System.Windows;

namespace SOLTARIX.UI.App
{
    /// <summary>
    /// The peripheral manager's start: the console window with the theme, then the page plugins
    /// found in this folder's SOLTARIX.UI.Plugin.*.dll.
    /// </summary>
    public static class Program
    {
        private const string PluginWildcard = "SOLTARIX.UI.Plugin.*.dll";

        [STAThread]
        public static void Main()
        {
            var application = new Application();
            application.Resources.MergedDictionaries.Add(new ResourceDictionary { Source = new Uri("pack://application:,,,/SOLTARIX.UI.Common;component/Themes/Theme.xaml") });
            var window = new ConsoleWindow();
            var console = new PeripheralConsole(window);

            IEnumerable<Assembly> assemblies = Directory.GetFiles(AppContext.BaseDirectory, PluginWildcard)
                .Select(Path.GetFileNameWithoutExtension)
                .Select(name => Assembly.Load(new AssemblyName(name)));

            window.Show();
            console.Start(assemblies);
            application.Exit += (sender, e) => console.Stop();
            application.Run(window);
        }
    }
}
