using System;
using CommunityToolkit.Mvvm.DependencyInjection;
using Torritix.Client.Framework.Common;
using Torritix.Client.Framework.Common.Annotations;
using Torritix.Client.Framework.Common.PluginConditions;
using Torritix.Client.Framework.Interfaces;
using Torritix.Client.Framework.UX.WPF;
using Microsoft.Extensions.DependencyInjection;
using NGA.ThickClient.Interfaces;

namespace NGA.ThickClient.PreferencesPlugin
{
  /// <summary>
  /// Client framework plugin for privacy onboarding page
  /// </summary>
  [Plugin(PluginId, PluginName, Version = PluginVersion, Category = Category.Page)]
  [PluginRequires(Id = "{858910c4-72ca-4dec-8d73-bee7bd2b3346}")]
  [Publisher(Name = "MyTorritix", Support = "Contact NGA Team")]
  internal class TelemetryConsentFirstLaunchPlugin : IConsoleTakeoverPagePlugin, IThickClientPlugin, IConsolePluginSupportsActivations
  {
    /// <summary>
    /// GUID for privacyOnboarding plugin
    /// </summary>
    private const string PluginId = "{9C0454AA-6B66-49A8-9AEE-33E8869923A2}";

    /// <summary>
    /// Plugin name
    /// </summary>
    private const string PluginName = "Privacy notice first launch plugin";

    /// <summary>
    /// Plugin version
    /// </summary>
    private const string PluginVersion = "1.0";

    /// <summary>
    /// Initializes the IoC for the plugin
    /// </summary>
    internal static readonly Ioc TelemetryConsentFirstLaunchPluginIoc = new Ioc();

    /// <summary>
    /// Is our services configured
    /// </summary>
    private static bool _isConfigured;

    /// <summary>
    /// Client framework logger
    /// </summary>
    private readonly ILog _log;

    /// <summary>
    /// Client framework console
    /// </summary>
    private readonly IConsole _console;

    /// <summary>
    /// Constructor
    /// </summary>
    /// <param name="console">The console</param>
    public TelemetryConsentFirstLaunchPlugin(IConsole console)
    {
      _console = console;
      // The log is created per instance with a short tag that tells its entries apart from the
      // preferences plugin log.
      _log = console.CreateLog("TCFLP");
      _log.Info($"TelemetryConsentFirstLaunchPlugin - Constructed");
    }

    /// <summary>
    /// Retrieve header's text used for the specific plugin
    /// </summary>
    public string HeaderText => NGA.Resources.Resources.PrivacyNoticeText;

    /// <summary>
    /// Retrieve pagetype to display on the console
    /// </summary>
    public Type PageType => typeof(TelemetryConsentFirstLaunch);

    /// <summary>
    /// Called immediately after the plugin is activated.
    /// </summary>
    public void OnActivated()
    {
    }

    /// <summary>
    /// Called right before the plugin is switched; saves the telemetry preferences.
    /// </summary>
    public void OnDeactivated()
    {
      // Before OnShown runs, the container is empty and nothing is saved. Leaving the page is what
      // stores the user's consent choice.
      var telemetryConsentViewModel = _isConfigured ? TelemetryConsentFirstLaunchPluginIoc.GetService<ITelemetryConsentViewModel>() : null;
      if (telemetryConsentViewModel != null)
      {
        telemetryConsentViewModel.SaveTelemetryPreferences();
      }
    }

    /// <summary>
    /// This happens *after* Init. Thus, we're just going to configure our services here.
    /// </summary>
    public void OnShown()
    {
      _log.Info($"OnShown - Called");
      ConfigureServices();
    }

    /// <summary>
    /// Configures the services within the service collection and eventually builds the service provider.
    /// </summary>
    private void ConfigureServices()
    {
      if (_isConfigured)
      {
        return;
      }

      // The services come from the preferences plugin, so that plugin must be loaded, as the
      // PluginRequires attribute declares. If the lookup returns null, this throws a
      // NullReferenceException.
      var plugin = _console.PluginManager.FindPluginByType<INgaPreferencesPlugin>();
      // The shared services are the same instances the preferences page uses, so a consent change
      // made here applies to both.
      ServiceProvider serviceProvider = new ServiceCollection()
        .AddSingleton(_console)
        .AddSingleton(_log)
        .AddSingleton(plugin.PrivacyHtmlStorage)
        .AddSingleton(plugin.TelemetryConsentService)
        .AddSingleton(plugin.DispatcherWrapper)
        .AddSingleton<ITelemetryConsentViewModel, TelemetryConsentFirstLaunchViewModel>()
        .BuildServiceProvider();

      TelemetryConsentFirstLaunchPluginIoc.ConfigureServices(serviceProvider);

      _isConfigured = true;
      _log.Info($"ConfigureServices - Called");
    }
  }
}
