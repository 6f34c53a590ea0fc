using System;
using CommunityToolkit.Mvvm.DependencyInjection;
using Torritix.Client.Framework.Common;
using Torritix.Client.Framework.Common.Annotations;
using Torritix.Client.Framework.Interfaces;
using Torritix.Client.Framework.UX.WPF;
using Microsoft.Extensions.DependencyInjection;
using NGA.ThickClient.Interfaces;

namespace NGA.ThickClient.PreferencesPlugin
{
  /// <summary>
  /// Client framework plugin for privacy onboarding page
  /// </summary>
  [Publisher(Name = "MyTorritix", Support = "Contact NGA Team")]
  [PluginRequires(Id = "{858910c4-72ca-4dec-8d73-bee7bd2b3346}")]
  [Plugin(PluginId, PluginName, Version = PluginVersion, Category = Category.Page)]
  public class TelemetryConsentPagePlugin : IConsolePagePlugin, IThickClientPlugin, IConsolePluginSupportsActivations, IDisposable
  {
    /// <summary>
    /// GUID for privacyOnboarding plugin
    /// </summary>
    private const string PluginId = "{80B32010-684C-46AF-98B4-2AC5C1FED3C1}";

    /// <summary>
    /// Plugin name
    /// </summary>
    private const string PluginName = "Privacy notice page plugin";

    /// <summary>
    /// Plugin version
    /// </summary>
    private const string PluginVersion = "1.0";

    /// <summary>
    /// GUID for the telemetry preference page.
    /// </summary>
    internal static readonly Guid TelemetryPreferenceGuid = new Guid("{E458696A-82E3-4904-9391-784483F0B17E}");

    /// <summary>
    /// The I/O C. for the truly global shared services for this plugin.
    /// </summary>
    internal static readonly Ioc TelemetryConsentPagePluginIoc = new Ioc();

    /// <summary>
    /// Resource key for telemetry consent title text
    /// </summary>
    const string TelemetryConsentTitleText = "TelemetryConsent_TitleText";

    /// <summary>
    /// Is our services configured
    /// </summary>
    private static bool _isConfigured;

    /// <summary>
    /// Is disposed
    /// </summary>
    private bool _disposedValue;

    /// <summary>
    /// Client framework logger
    /// </summary>
    private readonly ILog _log;

    /// <summary>
    /// Client framework console
    /// </summary>
    private readonly IConsole _console;

    /// <summary>
    /// Client framework form application
    /// </summary>
    private readonly IFormApplication _formApplication;

    /// <summary>
    /// The parent plugin that will show us
    /// </summary>
    private readonly IShowPluginManager _showPluginManager;

    /// <summary>
    /// The overall name of this application.
    /// </summary>
    private readonly string _applicationName;

    /// <summary>
    /// Constructor
    /// </summary>
    /// <param name="console">The console</param>
    /// <param name="formApplication">The form applications</param>
    /// <param name="showPluginManager">The plugin that views this instance</param>
    public TelemetryConsentPagePlugin(IConsole console, IFormApplication formApplication, IShowPluginManager showPluginManager)
    {
      _console = console;
      _log = console.CreateLog("TCPP");
      _formApplication = formApplication;
      _showPluginManager = showPluginManager;
      // The application name may be null when no localization manager exists. string.Format then
      // inserts an empty string for it.
      _applicationName = LocalizationManager.Instance?.ResourceManager?.GetString("ApplicationName");
      // The handler is empty but kept subscribed, and Dispose removes it.
      _formApplication.PluginsLoadedEvent += _formApplication_PluginsLoadedEvent;
      // The title resource must contain a {0} placeholder for the application name. A stray brace
      // in the resource makes string.Format throw during construction.
      HeaderText = string.Format(LocalizationManager.Instance?.ResourceManager?.GetString(TelemetryConsentTitleText) ?? NGA.Resources.Resources.TelemetryConsent_TitleText, _applicationName);
      _log.Info($"TelemetryConsentPagePlugin - Constructed");
    }

    /// <summary>
    /// Handles the plugins loaded event.
    /// </summary>
    /// <param name="sender">The sender</param>
    /// <param name="e">The event arguments</param>
    private void _formApplication_PluginsLoadedEvent(object sender, EventArgs e)
    {
    }

    /// <summary>
    /// Retrieve header's text used for the specific plugin
    /// </summary>
    public string HeaderText { get; }

    /// <summary>
    /// Retrieve pagetype to display on the console
    /// </summary>
    public Type PageType => typeof(TelemetryConsentPage);

    /// <summary>
    /// Called immediately after the plugin is activated. If <see cref="Type"/> is a WPF Page, then the page is displayed.
    /// </summary>
    public void OnActivated()
    {
      // The container is not built until OnShown runs, so activation before the first show does
      // nothing.
      var telemetryConsentPageViewModel = _isConfigured ? TelemetryConsentPagePluginIoc.GetService<ITelemetryConsentViewModel>() : null;
      if (telemetryConsentPageViewModel == null)
      {
        return;
      }

      // Preferences are read on every activation, so values changed elsewhere, such as on the
      // first-launch page, appear here.
      telemetryConsentPageViewModel.GetTelemetryPreferences();
      _log.Trace($"Invoked {nameof(OnActivated)}, {nameof(ITelemetryConsentViewModel.GetTelemetryPreferences)} has been called");
    }

    /// <summary>
    /// Called right before the plugin is switched; saves the telemetry preferences.
    /// </summary>
    public void OnDeactivated()
    {
      var telemetryConsentPageViewModel = _isConfigured ? TelemetryConsentPagePluginIoc.GetService<ITelemetryConsentViewModel>() : null;
      if (telemetryConsentPageViewModel == null)
      {
        return;
      }

      // Saving on deactivation means any navigation away commits the current choices. There is no
      // separate cancel path here.
      telemetryConsentPageViewModel.SaveTelemetryPreferences();
      _log.Trace($"Invoked {nameof(OnDeactivated)}, {nameof(ITelemetryConsentViewModel.SaveTelemetryPreferences)} has been called");
    }

    /// <summary>
    /// This happens *after* Init. So, just like all of our other plugins, we're going to create our services here.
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

      // The page depends on the preferences plugin being loaded. If the lookup returns null, the
      // AddSingleton calls below throw.
      var plugin = _console.PluginManager.FindPluginByType<INgaPreferencesPlugin>();
      ServiceProvider serviceProvider = new ServiceCollection()
        .AddSingleton(_console)
        .AddSingleton(_log)
        .AddSingleton(_showPluginManager)
        .AddSingleton(plugin.PrivacyHtmlStorage)
        .AddSingleton(plugin.TelemetryConsentService)
        .AddSingleton(plugin.DispatcherWrapper)
        .AddSingleton<ITelemetryConsentViewModel, TelemetryConsentPageViewModel>()
        .BuildServiceProvider();

      // The Ioc is static, so its container outlives this instance and is shared by every instance
      // of the class.
      TelemetryConsentPagePluginIoc.ConfigureServices(serviceProvider);

      _isConfigured = true;
      _log.Info($"ConfigureServices - Called");
    }

    /// <summary>
    /// Implements the IDisposable interface.
    /// </summary>
    public void Dispose()
    {
      Dispose(true);
      GC.SuppressFinalize(this);
    }

    /// <summary>
    /// Dispose unmanaged resources of the plugin
    /// </summary>
    /// <param name="disposing">To release unmanaged resources</param>
    /// <remarks>
    /// It is recommended to follow a standard dispose pattern and use <see cref="GC.SuppressFinalize"/>
    /// https://msdn.microsoft.com/en-us/library/system.idisposable.aspx
    /// </remarks>
    protected virtual void Dispose(bool disposing)
    {
      if (!_disposedValue)
      {
        if (disposing)
        {
          // cleanup
          _formApplication.PluginsLoadedEvent -= _formApplication_PluginsLoadedEvent;
        }

        _disposedValue = true;
      }
    }
  }
}
