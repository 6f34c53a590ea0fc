using System.IO;
using System.Reflection;
using Microsoft.Extensions.DependencyInjection;
using Torritix.Client.Framework.Common;
using Torritix.Client.Framework.Common.Logging;
using Torritix.Client.Framework.UX.WPF;
using NGA.ThickClient.Interfaces;

namespace NGA.ThickClient.ConsoleApp
{
  /// <summary>
  /// The console that the plugins are handed: its gear menu, its pages, the pages to show before
  /// the home page, and its plugins.
  /// </summary>
  internal sealed class ThickClientConsole : IConsole, IGearMenu, IHomePagePluginPrioritization, IShowPluginManager, IFormApplication, IDispatcherWrapper
  {
    private readonly ConsoleWindow _window;

    private readonly ILog _log;

    private readonly ConsolePluginManager _pluginManager;

    private readonly List<(int Position, GearMenuItem Item)> _gearMenuItems = new List<(int Position, GearMenuItem Item)>();

    private readonly PriorityQueue<PrioritizedShowPlugin, int> _homePageQueue = new PriorityQueue<PrioritizedShowPlugin, int>();

    private IConsolePagePlugin _currentPlugin;

    public ThickClientConsole(ConsoleWindow window)
    {
      _window = window;
      _log = CreateLog("Console");
      _pluginManager = new ConsolePluginManager(_log);
    }

    public event EventHandler PluginsLoadedEvent;

    public IPluginManager PluginManager => _pluginManager;

    public string ProductRegKey => "SOFTWARE\\Torritix\\NGA";

    public string ConsoleDataDirectory => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Torritix", "NGA");

    public ILog CreateLog(string logId) => new FrameworkLog(logId);

    /// <summary>
    /// Loads the plugins of the assemblies, then shows the queued pages or the home page.
    /// </summary>
    public void Start(IEnumerable<Assembly> assemblies)
    {
      ServiceProvider services = new ServiceCollection()
        .AddSingleton<IConsole>(this)
        .AddSingleton<IGearMenu>(this)
        .AddSingleton<IHomePagePluginPrioritization>(this)
        .AddSingleton<IShowPluginManager>(this)
        .AddSingleton<IFormApplication>(this)
        .AddSingleton<IDispatcherWrapper>(this)
        .AddSingleton<IPluginManager>(_pluginManager)
        .BuildServiceProvider();

      _pluginManager.Load(assemblies, services);
      PluginsLoadedEvent?.Invoke(this, EventArgs.Empty);
      ShowHomePage();
    }

    public void Stop() => _pluginManager.Stop();

    public void RaiseEvent(string eventId, object sender, EventManagerArgs args)
    {
      _log.Info($"Event {eventId} raised by {sender?.GetType().Name}");
    }

    public void ShowHomePage()
    {
      PrioritizedShowPlugin next;
      lock (_homePageQueue)
      {
        _homePageQueue.TryDequeue(out next, out _);
      }

      if (next != null)
      {
        ShowPlugin(next.Plugin);
        return;
      }

      Deactivate();
      _window.ShowPage(NGA.Resources.Resources.ApplicationName, null);
    }

    public void ShowPluginById(string pluginId)
    {
      if (_pluginManager.FindPluginByGuid(new Guid(pluginId)) is IConsolePagePlugin plugin)
      {
        ShowPlugin(plugin);
      }
    }

    private void ShowPlugin(IConsolePagePlugin plugin)
    {
      Deactivate();
      var activations = plugin as IConsolePluginSupportsActivations;
      activations?.OnShown();
      _window.ShowPage(plugin.HeaderText, Activator.CreateInstance(plugin.PageType));
      _currentPlugin = plugin;
      activations?.OnActivated();
    }

    private void Deactivate()
    {
      (_currentPlugin as IConsolePluginSupportsActivations)?.OnDeactivated();
      _currentPlugin = null;
    }

    public void AddGearMenuItem(GearMenuItem item, int position)
    {
      int index = _gearMenuItems.FindLastIndex(entry => entry.Position <= position) + 1;
      _gearMenuItems.Insert(index, (position, item));
      _window.GearMenuItems.Insert(index, item);
    }

    /// <summary>
    /// Queues the page unless it is queued already.
    /// </summary>
    public void Enqueue(PrioritizedShowPlugin plugin, int priority)
    {
      lock (_homePageQueue)
      {
        if (!_homePageQueue.UnorderedItems.Any(entry => entry.Element.Plugin == plugin.Plugin))
        {
          _homePageQueue.Enqueue(plugin, priority);
        }
      }
    }
  }
}
