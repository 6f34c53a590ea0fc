using System.Collections.Concurrent;
using System.Reflection;
using Torritix.Client.Framework.Common;
using Torritix.Client.Framework.Common.Annotations;
using Torritix.Client.Framework.Common.PluginSource;
using Torritix.Client.Framework.Interfaces;
using Torritix.Client.Framework.Security;
using Torritix.TechHub.Common;
using Torritix.TechHub.Sdk.Common.Utilities.Logging;
using Torritix.UnifiedAgent.Common;

namespace Torritix.Client.Framework.Agent;

/// <summary>
/// The agent: finds the plugin assemblies by the configured wildcards in its own folder, loads
/// those that pass the signature check, creates the plugin classes, orders them by
/// [PluginRequires], starts them, publishes the configured ones and stops them again.
/// </summary>
public sealed class Agent : IAgent, IAgentConfigExposer, IPluginManager, IDisposable
{
    /// <summary>
    /// Interfaces that the agents of this process publish, with the plugin behind each.
    /// </summary>
    private static readonly List<(Type Interface, Agent Agent, object Plugin)> Published = new();

    private readonly UnifiedAgentConfig _config;
    private readonly IDtpLog _dtpLog;
    private readonly ILog _log;
    private readonly ManualResetEventSlim _stopRequested = new ManualResetEventSlim(false);
    private readonly ConcurrentDictionary<string, object> _dynamicValues = new ConcurrentDictionary<string, object>();
    private readonly ConcurrentDictionary<string, EventHandler<EventManagerArgs>> _eventHandlers = new ConcurrentDictionary<string, EventHandler<EventManagerArgs>>();
    private List<LoadedPlugin> _plugins = new List<LoadedPlugin>();
    private Thread _thread;
    private bool _disposed;

    public Agent(UnifiedAgentConfig config)
    {
        _config = config ?? throw new ArgumentNullException(nameof(config));
        _dtpLog = DtpLog.Create(string.IsNullOrEmpty(config.LogPrefixName) ? "Agent" : config.LogPrefixName);
        _log = _dtpLog.DcfLog;
        AgentInstance.Current = this;
    }

    public event EventHandler<PluginsStartedEventArgs> PluginsStarted;

    public event EventHandler<PluginsStoppedEventArgs> PluginsStopped;

    /// <summary>
    /// The folder searched by the wildcards; the agent's own folder unless set.
    /// </summary>
    public string PluginDirectory { get; set; } = AppContext.BaseDirectory;

    public bool IsThreadAlive => _thread?.IsAlive ?? false;

    public string ProductName => _config.ProductName;

    public string ProductVersion => _config.ProductVersion;

    public IPluginManager PluginManager => this;

    public UnifiedAgentConfig AgentConfig => _config;

    /// <summary>
    /// The plugins that are running.
    /// </summary>
    public IReadOnlyList<object> StartedPlugins => _plugins.Where(p => p.Started).Select(p => p.Instance).ToList();

    /// <summary>
    /// Runs the agent on its own thread and blocks until <see cref="StopAgent"/> ends it.
    /// </summary>
    public void RunAndBlock()
    {
        ObjectDisposedException.ThrowIf(_disposed, this);
        _stopRequested.Reset();
        _thread = new Thread(Run) { Name = _config.ServiceName ?? "Agent" };
        _thread.Start();
        _thread.Join();
    }

    public void StopAgent()
    {
        _log.Info("Stop requested");
        _stopRequested.Set();
    }

    private void Run()
    {
        _log.Info($"{_config.ProductName} {_config.ProductVersion} starting");
        if (!_config.AllowUnelevatedExecution && !Environment.IsPrivilegedProcess)
        {
            _log.Error("This agent must run with administrator rights; it does not start.");
            return;
        }

        // One agent of this kind on the machine, or one per session for a multi-session agent.
        string mutexName = (_config.MultiSessionAgent ? @"Local\" : @"Global\") + _config.UserProcessMutexGuid.ToString("B");
        using var mutex = new Mutex(false, mutexName);
        bool owned;
        try
        {
            owned = mutex.WaitOne(0);
        }
        catch (AbandonedMutexException)
        {
            owned = true;
        }

        if (!owned)
        {
            _log.Error("Another instance of this agent is running; this one does not start.");
            return;
        }

        try
        {
            LoadPlugins();
            StartPlugins();
            Publish();
            _stopRequested.Wait();
            StopPlugins();
        }
        finally
        {
            mutex.ReleaseMutex();
            _log.Info($"{_config.ProductName} stopped");
        }
    }

    /// <summary>
    /// Finds, checks and creates the plugins.
    /// </summary>
    internal void LoadPlugins()
    {
        var found = new List<LoadedPlugin>();
        foreach (string wildcard in _config.PluginWildcards ?? Array.Empty<string>())
        {
            PluginSource<IAgentPlugin> source = new AgentPluginSourceHelper(_dtpLog, Path.Combine(PluginDirectory, wildcard));
            foreach (Type type in source.LoadPluginTypes(IsAssemblyAccepted))
            {
                LoadedPlugin plugin = LoadedPlugin.FromType(type);
                if (plugin == null)
                {
                    _log.Debug($"{type.FullName} has no plugin attribute with a GUID; skipped");
                }
                else if (found.Any(p => p.Id == plugin.Id))
                {
                    _log.Warning($"Plugin {plugin} is found twice; {type.AssemblyQualifiedName} skipped");
                }
                else
                {
                    found.Add(plugin);
                }
            }
        }

        _plugins = new List<LoadedPlugin>();
        foreach (LoadedPlugin plugin in Order(RefuseUnresolved(found)))
        {
            Guid[] missing = plugin.HardRequirements.Where(id => !_plugins.Any(p => p.Id == id)).ToArray();
            if (missing.Length > 0)
            {
                _log.Error($"Plugin {plugin} refused: required plugin {{{missing[0]}}} was not created");
                continue;
            }

            try
            {
                ConstructorInfo withAgent = plugin.Type.GetConstructor(new[] { typeof(IAgent) });
                plugin.Instance = withAgent != null ? withAgent.Invoke(new object[] { this }) : Activator.CreateInstance(plugin.Type);
                _plugins.Add(plugin);
                _log.Info($"Loaded plugin {plugin} from {Path.GetFileName(plugin.Type.Assembly.Location)}");
            }
            catch (Exception e)
            {
                _log.Error(e is TargetInvocationException { InnerException: not null } ? e.InnerException : e, $"Plugin {plugin} could not be created");
            }
        }

        _log.Info($"{_plugins.Count} plugin(s) loaded");
    }

    /// <summary>
    /// Where the configuration names certificate thumbprints, only an assembly with a valid
    /// Authenticode signature by one of those certificates is loaded.
    /// </summary>
    internal bool IsAssemblyAccepted(FileInfo file)
    {
        if (_config.ValidCertificateHashes == null || _config.ValidCertificateHashes.Length == 0)
        {
            return true;
        }

        try
        {
            using var fileLock = new FileLock(file.FullName);
            var verifier = new PeAuthenticodeVerifier();
            int result = verifier.Verify(fileLock, false);
            byte[] thumbprint = verifier.SignerCertificate?.GetCertHash();
            if (result == PeAuthenticodeVerifier.Valid && _config.ValidCertificateHashes.Any(h => h != null && h.AsSpan().SequenceEqual(thumbprint)))
            {
                return true;
            }

            _log.Error($"{file.Name} refused: not signed by a valid certificate (verification result {result})");
        }
        catch (Exception e)
        {
            _log.Error(e, $"{file.Name} refused: its signature could not be checked");
        }

        return false;
    }

    /// <summary>
    /// Drops the plugins whose [PluginRequires] names a plugin that is absent (or itself dropped),
    /// unless the requirement allows dynamic resolving.
    /// </summary>
    private List<LoadedPlugin> RefuseUnresolved(List<LoadedPlugin> plugins)
    {
        var kept = new List<LoadedPlugin>(plugins);
        bool changed = true;
        while (changed)
        {
            changed = false;
            foreach (LoadedPlugin plugin in kept.ToList())
            {
                Guid[] missing = plugin.HardRequirements.Where(id => !kept.Any(p => p.Id == id)).ToArray();
                if (missing.Length > 0)
                {
                    _log.Error($"Plugin {plugin} refused: required plugin {{{missing[0]}}} is absent");
                    kept.Remove(plugin);
                    changed = true;
                }
            }
        }

        return kept;
    }

    /// <summary>
    /// Required plugins come before the plugins that require them; otherwise order group, then
    /// the order found. Plugins that require each other in a circle are refused.
    /// </summary>
    private IEnumerable<LoadedPlugin> Order(List<LoadedPlugin> plugins)
    {
        var pending = plugins.OrderBy(p => p.OrderGroup).ToList();
        var done = new HashSet<Guid>();
        while (pending.Count > 0)
        {
            LoadedPlugin next = pending.FirstOrDefault(p =>
                p.AllRequirements.All(id => done.Contains(id) || !pending.Any(q => q.Id == id)));
            if (next == null)
            {
                foreach (LoadedPlugin plugin in pending)
                {
                    _log.Error($"Plugin {plugin} refused: its required plugins require it in turn");
                }

                yield break;
            }

            pending.Remove(next);
            done.Add(next.Id);
            yield return next;
        }
    }

    internal void StartPlugins()
    {
        foreach (LoadedPlugin plugin in _plugins)
        {
            try
            {
                Invoke(plugin.Instance, start: true);
                plugin.Started = true;
                _log.Info($"Started plugin {plugin}");
            }
            catch (Exception e)
            {
                _log.Error(e is TargetInvocationException { InnerException: not null } ? e.InnerException : e, $"Plugin {plugin} failed to start");
            }
        }

        var started = StartedPlugins;
        _log.Info($"{started.Count} of {_plugins.Count} plugin(s) started");
        Raise(() => PluginsStarted?.Invoke(this, new PluginsStartedEventArgs(started)), nameof(PluginsStarted));
    }

    internal void StopPlugins()
    {
        var stopped = new List<object>();
        foreach (LoadedPlugin plugin in Enumerable.Reverse(_plugins).Where(p => p.Started))
        {
            try
            {
                Invoke(plugin.Instance, start: false);
                _log.Info($"Stopped plugin {plugin}");
            }
            catch (Exception e)
            {
                _log.Error(e is TargetInvocationException { InnerException: not null } ? e.InnerException : e, $"Plugin {plugin} failed to stop");
            }

            plugin.Started = false;
            stopped.Add(plugin.Instance);
        }

        lock (Published)
        {
            Published.RemoveAll(e => e.Agent == this);
        }

        Raise(() => PluginsStopped?.Invoke(this, new PluginsStoppedEventArgs(stopped)), nameof(PluginsStopped));
    }

    /// <summary>
    /// OnStartPlugin/OnStopPlugin of a framework plugin, else its public OnStart/OnStop.
    /// </summary>
    private static void Invoke(object plugin, bool start)
    {
        if (plugin is IFrameworkPlugin frameworkPlugin)
        {
            if (start)
            {
                frameworkPlugin.OnStartPlugin();
            }
            else
            {
                frameworkPlugin.OnStopPlugin();
            }

            return;
        }

        plugin.GetType().GetMethod(start ? "OnStart" : "OnStop", BindingFlags.Public | BindingFlags.Instance, Type.EmptyTypes)?.Invoke(plugin, null);
    }

    private void Raise(Action raise, string name)
    {
        try
        {
            raise();
        }
        catch (Exception e)
        {
            _log.Error(e, $"A handler of {name} failed");
        }
    }

    /// <summary>
    /// Offers the [PublishedInterface]s of the plugins named in PluginsToPublish to the other
    /// agents of this process (remote resolution).
    /// </summary>
    private void Publish()
    {
        foreach (LoadedPlugin plugin in _plugins.Where(p => p.Started && (_config.PluginsToPublish?.Contains(p.Id) ?? false)))
        {
            foreach (PublishedInterfaceAttribute attribute in plugin.Type.GetCustomAttributes<PublishedInterfaceAttribute>(false))
            {
                foreach (Type published in attribute.Interfaces.Where(i => i.IsInstanceOfType(plugin.Instance)).Distinct())
                {
                    lock (Published)
                    {
                        Published.Add((published, this, plugin.Instance));
                    }

                    _log.Info($"Published {published.Name} of plugin {plugin}");
                }
            }
        }
    }

    #region IPluginManager

    public T FindPlugin<T>() where T : class => FindPluginsByType<T>().FirstOrDefault();

    public IEnumerable<T> FindPluginsByType<T>() where T : class => _plugins.Select(p => p.Instance).OfType<T>().ToList();

    public T FindPluginByType<T>(PluginResolution resolution = PluginResolution.Default) where T : class
    {
        var candidates = new List<T>();
        if (!resolution.HasFlag(PluginResolution.Remote))
        {
            candidates.AddRange(_plugins.Where(p => p.Started || !resolution.HasFlag(PluginResolution.Started)).Select(p => p.Instance).OfType<T>());
        }

        if (!resolution.HasFlag(PluginResolution.Local) && (candidates.Count == 0 || resolution.HasFlag(PluginResolution.Remote)))
        {
            lock (Published)
            {
                candidates.AddRange(Published.Where(e => e.Interface == typeof(T) && e.Agent != this).Select(e => e.Plugin).OfType<T>());
            }
        }

        if (resolution.HasFlag(PluginResolution.SingleInstance) && candidates.Count > 1)
        {
            _log.Warning($"{typeof(T).Name} is offered by {candidates.Count} plugins; a single instance was asked for");
            return null;
        }

        return candidates.FirstOrDefault();
    }

    public Task<T> FindPluginByTypeAsync<T>(PluginResolution resolution = PluginResolution.Default) where T : class
        => Task.FromResult(FindPluginByType<T>(resolution));

    public IFrameworkPlugin FindPluginByGuid(Guid pluginGuid)
        => _plugins.FirstOrDefault(p => p.Id == pluginGuid)?.Instance as IFrameworkPlugin;

    #endregion

    #region IAgent

    public object DynamicValueGet(string name) => name != null && _dynamicValues.TryGetValue(name, out object value) ? value : null;

    /// <summary>
    /// Sets a value that plugins read with <see cref="DynamicValueGet"/> (the start sets "args").
    /// </summary>
    public void DynamicValueSet(string name, object value) => _dynamicValues[name] = value;

    public void RegisterForEvent(string eventId, EventHandler<EventManagerArgs> handler)
        => _eventHandlers.AddOrUpdate(EventKey(eventId), handler, (_, existing) => existing + handler);

    public void UnregisterForEvent(string eventId, EventHandler<EventManagerArgs> handler)
        => _eventHandlers.AddOrUpdate(EventKey(eventId), (EventHandler<EventManagerArgs>)null, (_, existing) => existing - handler);

    public void RaiseEvent(string eventId, object sender, EventManagerArgs args, bool asynchronous)
    {
        if (!_eventHandlers.TryGetValue(EventKey(eventId), out var handler) || handler == null)
        {
            return;
        }

        if (asynchronous)
        {
            Task.Run(() => Raise(() => handler(sender, args), eventId));
        }
        else
        {
            Raise(() => handler(sender, args), eventId);
        }
    }

    private static string EventKey(string eventId) => Guid.TryParse(eventId, out Guid id) ? id.ToString("B") : eventId;

    #endregion

    public void Dispose()
    {
        if (_disposed)
        {
            return;
        }

        _disposed = true;
        StopAgent();
        if (IsThreadAlive && Thread.CurrentThread != _thread)
        {
            _thread.Join();
        }

        foreach (LoadedPlugin plugin in Enumerable.Reverse(_plugins))
        {
            try
            {
                (plugin.Instance as IDisposable)?.Dispose();
            }
            catch (Exception e)
            {
                _log.Error(e, $"Plugin {plugin} failed to dispose");
            }
        }

        _plugins.Clear();
        if (AgentInstance.Current == this)
        {
            AgentInstance.Current = null;
        }

        _stopRequested.Dispose();
    }
}
