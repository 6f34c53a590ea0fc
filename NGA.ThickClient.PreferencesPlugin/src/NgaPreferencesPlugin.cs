using System;
using CommunityToolkit.Mvvm.DependencyInjection;
using CommunityToolkit.Mvvm.Input;
using Torritix.Client.Framework.Common;
using Torritix.Client.Framework.Common.Annotations;
using Torritix.Client.Framework.Common.PluginConditions;
using Torritix.Client.Framework.Interfaces;
using Torritix.Client.Framework.UX.WPF;
using Microsoft.Extensions.DependencyInjection;
using NGA.ThickClient.Interfaces;
using NGA.ThickClient.Interfaces.Analytics;
using NGA.ThickClient.PreferencesPlugin.Interfaces;
using NGA.ThickClient.PreferencesPlugin.Services;
using System.Threading.Tasks;

namespace NGA.ThickClient.PreferencesPlugin
{
  /// <summary>
  /// Client framework plugin for preferences page
  /// </summary>
  [Plugin(PluginId, PluginName, Version = PluginVersion, Category = Category.Page)]
  [Descriptor(Description = TileDetailText)]
  [PluginRequires(Id = "{8704fea1-f55c-4100-aea7-34ee21582397}", Version = "1.0.0", AllowDynamicResolving = false)]
  [PluginRequires(Id = "{3B0E026C-40B7-4914-9067-42BEDCE5609F}", Version = "1.0.0", AllowDynamicResolving = true)]
  [PluginRequires(Id = "{07B84BE0-089F-41C2-896E-BCFA484B1425}", Version = "1.0.0", AllowDynamicResolving = true)]
  [Publisher(Name = "MyTorritix Preferences", Support = "Contact DCF Team")]
  public class NgaPreferencesPlugin : INgaPreferencesPlugin, IConsolePluginSupportsActivations
  {
    /// <summary>
    /// GUID for the preferences plugin
    /// </summary>
    private const string PluginId = "{858910c4-72ca-4dec-8d73-bee7bd2b3346}";

    /// <summary>
    /// Plugin name
    /// </summary>
    private const string PluginName = "Preferences page plugin";

    /// <summary>
    /// Plugin version
    /// </summary>
    private const string PluginVersion = "1.0";

    /// <summary>
    /// Tile detail text
    /// </summary>
    private const string TileDetailText = "MyTorritix Preferences page";

    /// <summary>
    /// The priority for the telemetry plugin on the home page.
    /// </summary>
    private const int TelemetryPluginPriority = 100;

    /// <summary>
    /// The automation ID for the preferences menu item
    /// </summary>
    private const string AutomationId = "PreferencesMenuItemId";

    /// <summary>
    /// Registry value name for the preferences menu position
    /// </summary>
    private const string PreferencesPosition = "PreferencesPosition";

    /// <summary>
    /// Default preferences menu position
    /// </summary>
    private const int PreferencesPositionValue = 0;

    /// <summary>
    /// Event id raised when the preferences page is loaded
    /// </summary>
    private const string PageLoadMetricId = "6AE8F239-2BD3-4341-9354-4D64654A3CBE";

    /// <summary>
    /// Client framework logger
    /// </summary>
    private readonly ILog _log;

    /// <summary>
    /// Client framework console
    /// </summary>
    private readonly IConsole _console;

    /// <summary>
    /// The privacy HTML storage instance.
    /// </summary>
    private readonly IPrivacyHtmlStorage _privacyHtmlStorage;

    /// <summary>
    /// The telemetry service
    /// </summary>
    private readonly ITelemetryService _telemetryService;

    /// <summary>
    /// The telemetry consent service
    /// </summary>
    private readonly ITelemetryConsentService _telemetryConsentService;

    /// <summary>
    /// The dispatcher wrapper
    /// </summary>
    private readonly IDispatcherWrapper _dispatcherWrapper;

    /// <summary>
    /// The HomePagePluginPrioritization
    /// </summary>
    private readonly IHomePagePluginPrioritization _homePagePluginPrioritization;

    /// <summary>
    /// The systray details
    /// </summary>
    private readonly ISystrayDetails _systrayDetails;

    /// <summary>
    /// The IoC container for the preferences plugin
    /// </summary>
    public static readonly Ioc PreferencesPluginIoc = new Ioc();

    /// <summary>
    /// Preferences view model
    /// </summary>
    private IPreferencesViewModel _preferencesViewModel;

    /// <summary>
    /// Preferences header text
    /// </summary>
    public string HeaderText => NGA.Resources.Resources.Preferences_Header_Text;

    /// <summary>
    /// Preferences page type
    /// </summary>
    public Type PageType => typeof(NGAPreferencesPage);

    /// <summary>
    /// The privacy HTML storage instance.
    /// </summary>
    public IPrivacyHtmlStorage PrivacyHtmlStorage => _privacyHtmlStorage;

    /// <summary>
    /// The telemetry service
    /// </summary>
    public ITelemetryService TelemetryService => _telemetryService;

    /// <summary>
    /// The telemetry consent service
    /// </summary>
    public ITelemetryConsentService TelemetryConsentService => _telemetryConsentService;

    /// <summary>
    /// The dispatcher wrapper
    /// </summary>
    public IDispatcherWrapper DispatcherWrapper => _dispatcherWrapper;

    /// <summary>
    /// The NotificationPreferenceService
    /// </summary>
    public INotificationPreferenceService NotificationPreferenceService => _notificationPreferenceService;

    /// <summary>
    /// The registry wrapper instance for handling ALL of our registry-based needs.
    /// </summary>
    private readonly IRegistryLocalMachine _registryWrapper = RegistryWrapper.LocalMachine;

    /// <summary>
    /// The NotificationPreferenceService
    /// </summary>
    private readonly INotificationPreferenceService _notificationPreferenceService;

    /// <summary>
    /// The ThickClientTheme
    /// </summary>
    private readonly IThickClientTheme _thickClientTheme;

    /// <summary>
    /// Is our services configured
    /// </summary>
    private static bool _isConfigured;

    /// <summary>
    /// Is disposed
    /// </summary>
    private bool _disposedValue;

    /// <summary>
    /// Whether the first launch view check has been done
    /// </summary>
    private bool _showFirstLaunchViewChecked;


    /// <summary>
    /// Constructor
    /// </summary>
    /// <param name="console">The console</param>
    /// <param name="gearMenu">The gear menu</param>
    /// <param name="dispatcherWrapper">The dispatcher wrapper</param>
    /// <param name="homePagePrioritization">The HomePagePluginPrioritization</param>
    /// <param name="thickClientTheme">Optional ThickClientTheme.</param>
    /// <param name="systrayDetails">Optional ISystrayDetails instance</param>
    public NgaPreferencesPlugin(IConsole console, IGearMenu gearMenu, IDispatcherWrapper dispatcherWrapper, IHomePagePluginPrioritization homePagePrioritization, IThickClientTheme thickClientTheme = null, ISystrayDetails systrayDetails = null)
    {
      _console = console;
      // The log must exist before anything else runs, because the services built below receive it.
      _log = console.CreateLog("MDPrefs");
      _log.Info($"NGAPreferencesPage - Constructed");

      // These services are created here rather than taken from a container, and ConfigureServices
      // later registers these same instances so the page and the consent plugins share them.
      _privacyHtmlStorage = new PrivacyHtmlStorage();
      _telemetryService = new TelemetryService(_console, _log);
      _telemetryConsentService = new TelemetryConsentService(_console, _log);
      _dispatcherWrapper = dispatcherWrapper;
      _homePagePluginPrioritization = homePagePrioritization;
      _systrayDetails = systrayDetails;
      _thickClientTheme = thickClientTheme;
      // Subscribing before any start call lets a running-condition event, even one that arrives
      // before OnStartPlugin, still trigger the first-launch consent check.
      _telemetryConsentService.TelemetryConsentPluginConditionEvent += TelemetryConsentService_TelemetryConsentPluginConditionEvent;
      _notificationPreferenceService = new NotificationPreferenceService(_console, _log);

      // The menu item is added during construction, so the gear menu entry exists before the
      // plugin is started or shown.
      AddPreferencesMenuItem(gearMenu);

      // Set the environment variable to make use of "Windows-to-visual composition" mode in the WebView2 control
      Environment.SetEnvironmentVariable("COREWEBVIEW2_FORCED_HOSTING_MODE", "COREWEBVIEW2_HOSTING_MODE_WINDOW_TO_VISUAL");
    }

    /// <summary>
    /// Adds the preferences item to the gear menu.
    /// </summary>
    /// <param name="gearMenu">The gear menu</param>
    private void AddPreferencesMenuItem(IGearMenu gearMenu)
    {
      _log.Trace("AddPreferencesMenuItem - Creating Gear Menu Item");

      // A registry override can move the item within the gear menu; without the value, the item
      // goes to position 0.
      var menuPosition = _registryWrapper.GetRegKeyInt(_console.ProductRegKey, PreferencesPosition, PreferencesPositionValue);

      GearMenuItem item = new GearMenuItem(NGA.Resources.Resources.Preferences_GearMenuItem, new RelayCommand(ShowPreferencesPage), AutomationId);
      gearMenu.AddGearMenuItem(item, menuPosition);
    }

    /// <summary>
    /// Plugin start implementation
    /// </summary>
    public void OnStartPlugin()
    {
      _log.Info($"{nameof(OnStartPlugin)} - Called");
      try
      {
        // Write throws if called again while the file is locked, so it is skipped once a lock is
        // held. A failure here also skips the consent check, because both steps sit in the same
        // try block.
        if (!_privacyHtmlStorage.Locked)
        {
          _privacyHtmlStorage.Write(_console.ConsoleDataDirectory);
        }


        _log.Info("Show TelemetryConsent FirstLaunchPage ");
        // The consent check runs after the privacy file is written, which lets the consent page
        // refer to that file.
        ShowTelemetryConsentFirstLaunchPage();
      }
      catch (Exception ex)
      {
        _log.Error(ex, $"{nameof(OnStartPlugin)} - Issue creating privacy HTML");
      }
    }

    /// <summary>
    /// Plugin stop implementation
    /// </summary>
    public void OnStopPlugin()
    {
    }

    /// <summary>
    /// Invoked when our plugin is activated. Retrieves the user selection in the preferences view model.
    /// </summary>
    public void OnActivated()
    {
      // The view model is looked up lazily because the container is only filled by
      // ConfigureServices, which runs in OnShown. Until then, the lookup is skipped and the view model stays null.
      if (_preferencesViewModel == null && _isConfigured)
      {
        _preferencesViewModel = PreferencesPluginIoc.GetService<IPreferencesViewModel>();
      }

      // If the page has not been shown yet, no services exist and activation does nothing.
      if (_preferencesViewModel == null)
      {
        return;
      }

      _preferencesViewModel.RetrieveUserSelection();
      _log.Trace($"Invoked {nameof(OnActivated)}, {nameof(IPreferencesViewModel.RetrieveUserSelection)} has been called");
    }

    /// <summary>
    /// Invoked when our plugin is no longer used. Unloads the preferences custom content UI.
    /// </summary>
    public void OnDeactivated()
    {
      if (_isConfigured)
      {
        (PreferencesPluginIoc.GetService<IPreferencesViewModel>() as PreferencesViewModel)?.UnloadPreferencesCustomContentUI();
      }
    }

    /// <summary>
    /// Configures the services when the plugin is shown.
    /// </summary>
    public void OnShown()
    {
      ConfigureServices();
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
    /// Shows the preferences page
    /// </summary>
    private void ShowPreferencesPage()
    {
      _log.Info("Navigating to Preferences page");
      // The page-load metric is raised on every menu click, before navigation, even when the page
      // is already visible.
      _console.RaiseEvent(PageLoadMetricId, this, EventManagerArgs.Empty);
      _console.ShowPluginById(PluginId);
    }

    /// <summary>
    /// Shows the Telemetry Consent First Launch page
    /// </summary>
    private void ShowTelemetryConsentFirstLaunchPage()
    {
      try
      {
        _log.Trace("ShowTelemetryConsentFirstLaunchPage entry");
        // The flag is set before the registry check, so a later running-condition event will not
        // queue the page again, even if this attempt throws.
        _showFirstLaunchViewChecked = true;
        _log.Info($"ShowFirstLaunchViewChecked is set to {_showFirstLaunchViewChecked}");

        _log.Info("Check for TelemetryConsentAsked registry key whether TelemetryConsent is already set or not");
        bool consentConfirmed = false;
        // A missing key counts as not confirmed, so the consent page is queued on a machine that
        // has never stored a choice.
        if (RegistryWrapper.LocalMachine.SubKeyExists("SOFTWARE\\\\Torritix\\\\DCFShared\\\\Telemetry"))
        {
          _log.Info("Telemetry reg key found");
          consentConfirmed = RegistryWrapper.LocalMachine.GetRegKeyBoolean("SOFTWARE\\\\Torritix\\\\DCFShared\\\\Telemetry", "ConsentConfirmed", false);
        }
        _log.Info($"ConsentConfirmed reg value is {consentConfirmed}");

        if (consentConfirmed == false)
        {
          _log.Info("Find TelemetryConsentFirstLaunchPlugin and add to HomePagePluginPrioritization Queue ");
          // Gets TelemetryConsentFirstLaunchPlugin instance
          IFrameworkPlugin consentPlugin = _console.PluginManager.FindPluginByGuid(new Guid("{9C0454AA-6B66-49A8-9AEE-33E8869923A2}"));
          // The GUID belongs to TelemetryConsentFirstLaunchPlugin. If that plugin is not loaded,
          // nothing is queued and no error is logged.
          if (consentPlugin != null)
          {
            // Creates object of prioritized ShowPlugin
            PrioritizedShowPlugin consentPluginShow = new PrioritizedShowPlugin(consentPlugin as IConsolePagePlugin, string.Empty);
            _log.Info("Adding Telemetry consent first launch page to HomePagePluginPriotization Queue");

            // Enqueue telemetry consent plugin to Prioritization queue with high priority (lower number)
            _homePagePluginPrioritization.Enqueue(consentPluginShow, priority: TelemetryPluginPriority);
          }
        }
      }
      catch (Exception ex)
      {
        _log.Error(ex, $"Exception occurred in {nameof(ShowTelemetryConsentFirstLaunchPage)}");
      }
    }


    /// <summary>
    /// Telemetry Consent plugin condition changed
    /// </summary>
    /// <param name="sender">Sender object</param>
    /// <param name="pluginCondition">Plugin condition changed</param>
    private void TelemetryConsentService_TelemetryConsentPluginConditionEvent(object sender, Torritix.Client.Framework.Common.PluginConditions.PluginCondition pluginCondition)
    {
      _log.Info("TelemetryConsentService_TelemetryConsentPluginConditionEvent Received plugin condition changed");
      // Only a PluginRunningCondition starts the check; null and every other condition type are
      // ignored.
      if (pluginCondition == null)
      {
        _log.Info("TelemetryConsentService_TelemetryConsentPluginConditionEvent plugin condition is null");
        return;
      }

      if (pluginCondition is not PluginRunningCondition)
      {
        return;
      }
      // The check runs on a thread-pool thread, so Enqueue and the registry read happen off the
      // caller's thread. The flag only prevents a repeat once the first attempt has set it, so two
      // close events can both start a run.
      if(!_showFirstLaunchViewChecked)
      {
        Task.Run(() =>
        {
          ShowTelemetryConsentFirstLaunchPage();
        });
      }
    }

    /// <summary>
    /// Configures the services within the service collection and eventually builds the service provider.
    /// </summary>
    private void ConfigureServices()
    {
      // The container is built once per process. Later calls to OnShown reuse the same static Ioc
      // and the same view model singletons.
      if (_isConfigured)
      {
        return;
      }

      // Concrete instances are registered by their runtime type, while the view models resolve
      // them by constructor parameter type.
      IServiceCollection collection =
        new ServiceCollection()
          .AddSingleton(_console)
          .AddSingleton(_log)
          .AddSingleton(_privacyHtmlStorage)
          .AddSingleton(_telemetryService)
          .AddSingleton(_telemetryConsentService)
          .AddSingleton(_dispatcherWrapper)
          .AddSingleton(_notificationPreferenceService)
          .AddSingleton<IPreferencesViewModel, PreferencesViewModel>()
          .AddSingleton<ITelemetryConsentViewModel, TelemetryConsentViewModelBase>();

      // The optional dependencies are registered only when supplied. This keeps null out of the
      // container, so a view model that needs them fails to resolve instead of receiving null.
      if (_systrayDetails != null)
      {
        collection.AddSingleton(_systrayDetails);
      }

      if (_thickClientTheme != null)
      {
        collection.AddSingleton(_thickClientTheme);
      }

      PreferencesPluginIoc.ConfigureServices(collection.BuildServiceProvider());

      _isConfigured = true;
    }

    /// <summary>
    /// Dispose your resources.
    /// </summary>
    /// <param name="disposing">Determines if we are in fact disposing our instance</param>
    protected virtual void Dispose(bool disposing)
    {
      if (!_disposedValue)
      {
        if (disposing)
        {
          try
          {
            _log.Info($"{nameof(Dispose)} - Called");
            // Cleanup comes first, so the privacy file is unlocked and deleted even if a later
            // dispose throws. Any exception stops the rest of the disposal, because all of it sits
            // in one try block.
            _privacyHtmlStorage.Cleanup();
            // The handler is removed before the consent service is disposed, so a late event
            // cannot call back into a plugin that is being disposed.
            _telemetryConsentService.TelemetryConsentPluginConditionEvent -= TelemetryConsentService_TelemetryConsentPluginConditionEvent;
            _telemetryService.Dispose();
            _telemetryConsentService.Dispose();
            _preferencesViewModel?.Dispose();
            _notificationPreferenceService.Dispose();
          }
          catch (Exception ex)
          {
            _log.Error(ex, $"{nameof(Dispose)} - Issue cleaning up privacy HTML");
          }
        }

        // The disposed flag is set even when cleanup failed, so a second Dispose does not retry.
        _disposedValue = true;
      }
    }
  }
}
