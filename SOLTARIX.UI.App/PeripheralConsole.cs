using System.IO;
using System.Reflection;
using Microsoft.Extensions.DependencyInjection;
using NGA.ThickClient.ConsoleApp;
using Torritix.Client.Framework.Common;
using Torritix.Client.Framework.Common.Logging;
using Torritix.Client.Framework.UX.WPF;

namespace SOLTARIX.UI.App
{
    /// <summary>
    /// The console that the page plugins are handed: it lists their pages, shows one at a time
    /// (told when it is shown, activated and deactivated), and finds the plugins for them.
    /// </summary>
    internal sealed class PeripheralConsole : IConsole, IShowPluginManager
    {
        private readonly ConsoleWindow _window;

        private readonly ILog _log;

        private readonly ConsolePluginManager _pluginManager;

        private IConsolePagePlugin _currentPlugin;

        public PeripheralConsole(ConsoleWindow window)
        {
            _window = window;
            _log = CreateLog("Console");
            _pluginManager = new ConsolePluginManager(_log);
            _window.PageSelected += (sender, plugin) => ShowPlugin(plugin, null);
        }

        public IPluginManager PluginManager => _pluginManager;

        public string ProductRegKey => "SOFTWARE\\Torritix\\SOLTARIX";

        public string ConsoleDataDirectory => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Torritix", "SOLTARIX");

        public ILog CreateLog(string logId) => new FrameworkLog(logId);

        public void Start(IEnumerable<Assembly> assemblies)
        {
            ServiceProvider services = new ServiceCollection()
                .AddSingleton<IConsole>(this)
                .AddSingleton<IShowPluginManager>(this)
                .AddSingleton<IPluginManager>(_pluginManager)
                .BuildServiceProvider();

            _pluginManager.Load(assemblies, services);
            _window.SetPages(_pluginManager.FindPluginsByType<IConsolePagePlugin>());
            ShowHomePage();
        }

        public void Stop() => _pluginManager.Stop();

        public void RaiseEvent(string eventId, object sender, EventManagerArgs args)
        {
            _log.Info($"Event {eventId} raised by {sender?.GetType().Name}");
        }

        public void ShowHomePage()
        {
            _window.Dispatcher.Invoke(() =>
            {
                Deactivate();
                _window.ShowPage(null, null);
            });
        }

        public void ShowPluginById(string pluginId)
        {
            if (_pluginManager.FindPluginByGuid(new Guid(pluginId)) is IConsolePagePlugin plugin)
            {
                ShowPlugin(plugin, null);
            }
        }

        private void ShowPlugin(IConsolePagePlugin plugin, string parameter)
        {
            _window.Dispatcher.Invoke(() =>
            {
                Deactivate();
                plugin.OnShown(parameter);
                _window.ShowPage(plugin, Activator.CreateInstance(plugin.PageType));
                _currentPlugin = plugin;
                plugin.OnActivated();
            });
        }

        private void Deactivate()
        {
            _currentPlugin?.OnDeactivated();
            _currentPlugin = null;
        }
    }
}
