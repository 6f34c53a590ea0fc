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
[Collection(TestRegistry.Collection)]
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
        Assert.Equal(NGA.Resources.Resources.Preferences_GearMenuItem, Assert.Single(_console.GearMenuItems).Item.Header);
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
}
