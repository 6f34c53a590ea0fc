using System.Text.RegularExpressions;
using NGA.ThickClient.Interfaces;
using CommunityToolkit.Mvvm.DependencyInjection;
using NGA.ThickClient.PreferencesPlugin;
using NGA.ThickClient.PreferencesPlugin.Interfaces;
using NGA.ThickClient.PreferencesPlugin.Services;
using Torritix.Client.Framework.Common;
using Torritix.Client.Framework.UX.WPF;
using Xunit;

namespace NGA.ThickClient.Tests;

/// <summary>
/// The preferences plugin: the first-launch consent page is queued at start only while no consent
/// has been confirmed; its page reads and stores the user's choices.
/// </summary>
public sealed class PreferencesPluginTests : IDisposable
{
    private readonly TestConsole _console = new TestConsole();

    public PreferencesPluginTests()
    {
        RegistryWrapper.LocalMachine = new TestRegistry();
    }

    public void Dispose() => Directory.Delete(_console.ConsoleDataDirectory, true);

    [Fact]
    public void Start_WithoutConsent_QueuesTheFirstLaunchPage()
    {
        var firstLaunch = new TelemetryConsentFirstLaunchPlugin(_console);
        _console.Plugins[new Guid("{9C0454AA-6B66-49A8-9AEE-33E8869923A2}")] = firstLaunch;

        using (var plugin = new NgaPreferencesPlugin(_console, _console, _console, _console))
        {
            plugin.OnStartPlugin();
        }

        (PrioritizedShowPlugin queued, int priority) = Assert.Single(_console.Queued);
        Assert.Same(firstLaunch, queued.Plugin);
        Assert.Equal(100, priority);
        Assert.Equal(NGA.Resources.Resources.Preferences_GearMenuItem, Assert.Single(_console.GearMenuItems).Header);
    }

    [Fact]
    public void Start_WithConsentConfirmedByTheConsentService_QueuesNothing()
    {
        _console.Plugins[new Guid("{9C0454AA-6B66-49A8-9AEE-33E8869923A2}")] = new TelemetryConsentFirstLaunchPlugin(_console);
        new TelemetryConsentService(_console, _console).SetTelemetryConsent(false);

        using (var plugin = new NgaPreferencesPlugin(_console, _console, _console, _console))
        {
            plugin.OnStartPlugin();
        }

        Assert.Empty(_console.Queued);
    }

    [Fact]
    public void PreferencesPage_ShowsTheStoredChoicesAndStoresTheChangedOnesWhenLeft()
    {
        new TelemetryConsentService(_console, _console).SetTelemetryConsent(true);
        using var plugin = new NgaPreferencesPlugin(_console, _console, _console, _console);

        plugin.OnShown();
        plugin.OnActivated();
        var page = (PreferencesViewModel)NgaPreferencesPlugin.PreferencesPluginIoc.GetService<IPreferencesViewModel>();
        var consent = (TelemetryConsentViewModelBase)page.TelemetryConsent;
        Assert.True(consent.IsTelemetryEnabled);
        Assert.True(page.NotificationsEnabled);
        consent.IsTelemetryEnabled = false;
        page.NotificationsEnabled = false;
        plugin.OnDeactivated();

        Assert.False(plugin.TelemetryConsentService.GetTelemetryConsent());
        Assert.False(new NotificationPreferenceService(_console, _console).GetNotificationPreference());
    }

    /// <summary>
    /// A registry in memory; like the registry, it reads a key name case-insensitively and with
    /// repeated separators as one.
    /// </summary>
    private sealed class TestRegistry : IRegistryLocalMachine
    {
        private readonly Dictionary<string, object> _values = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);

        public bool SubKeyExists(string subKey) => _values.Keys.Any(name => name.StartsWith(Normalize(subKey) + "|", StringComparison.OrdinalIgnoreCase));

        public int GetRegKeyInt(string subKey, string valueName, int defaultValue) =>
            _values.TryGetValue(Name(subKey, valueName), out object value) ? (int)value : defaultValue;

        public bool GetRegKeyBoolean(string subKey, string valueName, bool defaultValue) =>
            _values.TryGetValue(Name(subKey, valueName), out object value) ? (int)value != 0 : defaultValue;

        public void SetRegKeyBoolean(string subKey, string valueName, bool value) => _values[Name(subKey, valueName)] = value ? 1 : 0;

        private static string Name(string subKey, string valueName) => Normalize(subKey) + "|" + valueName;

        private static string Normalize(string subKey) => Regex.Replace(subKey, @"\\+", "\\");
    }

    private sealed class TestConsole : IConsole, IPluginManager, IGearMenu, IHomePagePluginPrioritization, IDispatcherWrapper, ILog
    {
        public Dictionary<Guid, object> Plugins { get; } = new Dictionary<Guid, object>();

        public List<(PrioritizedShowPlugin Plugin, int Priority)> Queued { get; } = new List<(PrioritizedShowPlugin Plugin, int Priority)>();

        public List<GearMenuItem> GearMenuItems { get; } = new List<GearMenuItem>();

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

        public void AddGearMenuItem(GearMenuItem item, int position) => GearMenuItems.Add(item);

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
}
