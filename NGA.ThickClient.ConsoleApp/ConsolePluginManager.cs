using System.Reflection;
using Microsoft.Extensions.DependencyInjection;
using Torritix.Client.Framework.Common;
using Torritix.Client.Framework.Common.Annotations;

namespace NGA.ThickClient.ConsoleApp
{
  /// <summary>
  /// Creates the console's plugins from their [Plugin] attributes, a required plugin before the one
  /// that requires it, starts and stops them, and finds them for the plugins.
  /// </summary>
  internal sealed class ConsolePluginManager : IPluginManager
  {
    private readonly ILog _log;

    private readonly Dictionary<Guid, object> _pluginsById = new Dictionary<Guid, object>();

    private readonly List<object> _plugins = new List<object>();

    public ConsolePluginManager(ILog log)
    {
      _log = log;
    }

    public event EventHandler<PluginsStartedEventArgs> PluginsStarted;

    public event EventHandler<PluginsStoppedEventArgs> PluginsStopped;

    /// <summary>
    /// Creates every plugin class of the assemblies, its constructor's parameters taken from the
    /// services; a plugin that requires one that can't be created, without AllowDynamicResolving, is
    /// refused. Then starts them in the order created.
    /// </summary>
    public void Load(IEnumerable<Assembly> assemblies, IServiceProvider services)
    {
      Dictionary<Guid, Type> pluginTypes = assemblies
        .SelectMany(assembly => assembly.GetTypes())
        .Where(type => type.IsClass && !type.IsAbstract && type.GetCustomAttribute<PluginAttribute>() != null)
        .ToDictionary(type => new Guid(type.GetCustomAttribute<PluginAttribute>().Id));

      var refused = new HashSet<Guid>();
      var creating = new HashSet<Guid>();
      foreach (Guid id in pluginTypes.Keys)
      {
        Create(id, pluginTypes, services, refused, creating);
      }

      foreach (IFrameworkPlugin plugin in _plugins.OfType<IFrameworkPlugin>())
      {
        try
        {
          plugin.OnStartPlugin();
        }
        catch (Exception ex)
        {
          _log.Error(ex, $"Plugin {plugin.GetType().Name} failed to start");
        }
      }

      _log.Info($"Plugins started: {string.Join(", ", _plugins.Select(plugin => plugin.GetType().Name))}");
      PluginsStarted?.Invoke(this, new PluginsStartedEventArgs(_plugins));
    }

    private bool Create(Guid id, Dictionary<Guid, Type> pluginTypes, IServiceProvider services, HashSet<Guid> refused, HashSet<Guid> creating)
    {
      if (_pluginsById.ContainsKey(id))
      {
        return true;
      }

      // A refused plugin, an absent one, or one whose creation is under way (a cycle) can't be had.
      if (refused.Contains(id) || !pluginTypes.TryGetValue(id, out Type type) || !creating.Add(id))
      {
        return false;
      }

      foreach (PluginRequiresAttribute requires in type.GetCustomAttributes<PluginRequiresAttribute>())
      {
        if (!Create(new Guid(requires.Id), pluginTypes, services, refused, creating) && !requires.AllowDynamicResolving)
        {
          _log.Warning($"Plugin {type.Name} refused: the plugin {requires.Id} that it requires is not loaded");
          refused.Add(id);
          return false;
        }
      }

      try
      {
        object plugin = ActivatorUtilities.CreateInstance(services, type);
        _pluginsById[id] = plugin;
        _plugins.Add(plugin);
        return true;
      }
      catch (Exception ex)
      {
        _log.Error(ex, $"Plugin {type.Name} could not be created");
        refused.Add(id);
        return false;
      }
    }

    /// <summary>
    /// Stops the plugins, last started first, and disposes those that are disposable.
    /// </summary>
    public void Stop()
    {
      foreach (object plugin in Enumerable.Reverse(_plugins))
      {
        try
        {
          (plugin as IFrameworkPlugin)?.OnStopPlugin();
          (plugin as IDisposable)?.Dispose();
        }
        catch (Exception ex)
        {
          _log.Error(ex, $"Plugin {plugin.GetType().Name} failed to stop");
        }
      }

      PluginsStopped?.Invoke(this, new PluginsStoppedEventArgs(_plugins));
    }

    public T FindPlugin<T>() where T : class => _plugins.OfType<T>().FirstOrDefault();

    public IEnumerable<T> FindPluginsByType<T>() where T : class => _plugins.OfType<T>();

    public T FindPluginByType<T>(PluginResolution resolution = PluginResolution.Default) where T : class => FindPlugin<T>();

    public Task<T> FindPluginByTypeAsync<T>(PluginResolution resolution = PluginResolution.Default) where T : class => Task.FromResult(FindPlugin<T>());

    public IFrameworkPlugin FindPluginByGuid(Guid pluginGuid) => _pluginsById.GetValueOrDefault(pluginGuid) as IFrameworkPlugin;
  }
}
