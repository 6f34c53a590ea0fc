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
    /// (told when it is shown, activated and deactivated), and finds the plugins for them: its own,
    /// then the service side's.
    /// </summary>
    internal sealed class PeripheralConsole : IConsole, IShowPluginManager, IPluginManager
    {
        private readonly ConsoleWindow _window;

        private readonly ILog _log;

        private readonly ConsolePluginManager _pluginManager;

        private readonly IPluginManager _servicePlugins;

        private IConsolePagePlugin _currentPlugin;

        public PeripheralConsole(ConsoleWindow window, IPluginManager servicePlugins)
        {
            _window = window;
            _servicePlugins = servicePlugins;
            _log = CreateLog("Console");
            _pluginManager = new ConsolePluginManager(_log);
            _window.PageSelected += (sender, plugin) => ShowPlugin(plugin, null);
        }

        public IPluginManager PluginManager => this;

        public event EventHandler<PluginsStartedEventArgs> PluginsStarted
        {
            add => _pluginManager.PluginsStarted += value;
            remove => _pluginManager.PluginsStarted -= value;
        }

        public event EventHandler<PluginsStoppedEventArgs> PluginsStopped
        {
            add => _pluginManager.PluginsStopped += value;
            remove => _pluginManager.PluginsStopped -= value;
        }

        public T FindPlugin<T>() where T : class => _pluginManager.FindPlugin<T>() ?? _servicePlugins?.FindPlugin<T>();

        public IEnumerable<T> FindPluginsByType<T>() where T : class => _pluginManager.FindPluginsByType<T>().Concat(_servicePlugins?.FindPluginsByType<T>() ?? Enumerable.Empty<T>());

        public T FindPluginByType<T>(PluginResolution resolution = PluginResolution.Default) where T : class => FindPlugin<T>();

        public Task<T> FindPluginByTypeAsync<T>(PluginResolution resolution = PluginResolution.Default) where T : class => Task.FromResult(FindPlugin<T>());

        public IFrameworkPlugin FindPluginByGuid(Guid pluginGuid) => _pluginManager.FindPluginByGuid(pluginGuid) ?? _servicePlugins?.FindPluginByGuid(pluginGuid);

        public string ProductRegKey => "SOFTWARE\\Torritix\\SOLTARIX";

        public string ConsoleDataDirectory => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Torritix", "SOLTARIX");

        public ILog CreateLog(string logId) => new FrameworkLog(logId);

        public void Start(IEnumerable<Assembly> assemblies)
        {
            ServiceProvider services = new ServiceCollection()
                .AddSingleton<IConsole>(this)
                .AddSingleton<IShowPluginManager>(this)
                .AddSingleton<IPluginManager>(this)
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
            if (FindPluginByGuid(new Guid(pluginId)) is IConsolePagePlugin plugin)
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
