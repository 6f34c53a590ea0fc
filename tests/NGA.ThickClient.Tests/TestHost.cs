using System.Text.RegularExpressions;
using NGA.ThickClient.Interfaces;
using Torritix.Client.Framework.Common;
using Torritix.Client.Framework.UX.WPF;

namespace NGA.ThickClient.Tests;

/// <summary>
/// A registry in memory; like the registry, it reads a key name case-insensitively and with
/// repeated separators as one.
/// </summary>
internal sealed class TestRegistry : IRegistryLocalMachine
{
    /// <summary>
    /// The tests that put a registry in <see cref="RegistryWrapper.LocalMachine"/> run one at a time.
    /// </summary>
    public const string Collection = "registry";

    private readonly Dictionary<string, object> _values = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);

    public bool SubKeyExists(string subKey) => _values.Keys.Any(name => name.StartsWith(Normalize(subKey) + "|", StringComparison.OrdinalIgnoreCase));

    public int GetRegKeyInt(string subKey, string valueName, int defaultValue) =>
        _values.TryGetValue(Name(subKey, valueName), out object value) ? (int)value : defaultValue;

    public bool GetRegKeyBoolean(string subKey, string valueName, bool defaultValue) =>
        _values.TryGetValue(Name(subKey, valueName), out object value) ? (int)value != 0 : defaultValue;

    public void SetRegKeyBoolean(string subKey, string valueName, bool value) => _values[Name(subKey, valueName)] = value ? 1 : 0;

    public void SetRegKeyInt(string subKey, string valueName, int value) => _values[Name(subKey, valueName)] = value;

    private static string Name(string subKey, string valueName) => Normalize(subKey) + "|" + valueName;

    private static string Normalize(string subKey) => Regex.Replace(subKey, @"\\+", "\\");
}

internal sealed class TestConsole : IConsole, IPluginManager, IGearMenu, IHomePagePluginPrioritization, IDispatcherWrapper, ILog
{
    public Dictionary<Guid, object> Plugins { get; } = new Dictionary<Guid, object>();

    public List<(PrioritizedShowPlugin Plugin, int Priority)> Queued { get; } = new List<(PrioritizedShowPlugin Plugin, int Priority)>();

    public List<(GearMenuItem Item, int Position)> GearMenuItems { get; } = new List<(GearMenuItem Item, int Position)>();

    public IPluginManager PluginManager => this;

    public string ProductRegKey => "SOFTWARE\\Torritix\\NGA";

    public string ConsoleDataDirectory { get; } = Directory.CreateTempSubdirectory("nga-console-").FullName;

    public ILog CreateLog(string logId) => this;

    public void RaiseEvent(string eventId, object sender, EventManagerArgs args) { }

    public void ShowHomePage() { }

    public void ShowPluginById(string pluginId) { }

    public event EventHandler<PluginsStartedEventArgs> PluginsStarted;

    public event EventHandler<PluginsStoppedEventArgs> PluginsStopped;

    public T FindPlugin<T>() where T : class => Plugins.Values.OfType<T>().FirstOrDefault();

    public IEnumerable<T> FindPluginsByType<T>() where T : class => Plugins.Values.OfType<T>();

    public T FindPluginByType<T>(PluginResolution resolution = PluginResolution.Default) where T : class => FindPlugin<T>();

    public Task<T> FindPluginByTypeAsync<T>(PluginResolution resolution = PluginResolution.Default) where T : class => Task.FromResult(FindPlugin<T>());

    public IFrameworkPlugin FindPluginByGuid(Guid pluginGuid) => Plugins.GetValueOrDefault(pluginGuid) as IFrameworkPlugin;

    public void AddGearMenuItem(GearMenuItem item, int position) => GearMenuItems.Add((item, position));

    public void Enqueue(PrioritizedShowPlugin plugin, int priority) => Queued.Add((plugin, priority));

    public void Trace(string message, params object[] args) { }

    public void Debug(string message, params object[] args) { }

    public void Debug(Exception exception, string message, params object[] args) { }

    public void Info(string message, params object[] args) { }

    public void Warning(string message, params object[] args) { }

    public void Warning(Exception exception, string message, params object[] args) { }

    public void Error(string message, params object[] args) { }

    public void Error(Exception exception, string message, params object[] args) { }

    public void Dump(string text) { }
}
