using System;
using Torritix.Client.Framework.Common;
using Torritix.Client.Framework.Common.PluginConditions;
using NGA.ThickClient.Interfaces;
using NGA.ThickClient.PreferencesPlugin.Interfaces;

namespace NGA.ThickClient.PreferencesPlugin.Services
{
  /// <summary>
  /// Keeps the user's telemetry consent in the registry's shared telemetry key, and passes on the
  /// condition changes of the telemetry consent plugin.
  /// </summary>
  public class TelemetryConsentService : ITelemetryConsentService
  {
    /// <summary>
    /// The telemetry consent plugin that the preferences plugin requires.
    /// </summary>
    private const string TelemetryConsentPluginId = "{3B0E026C-40B7-4914-9067-42BEDCE5609F}";

    /// <summary>
    /// The key that the first-launch check reads.
    /// </summary>
    internal const string TelemetryKey = "SOFTWARE\\Torritix\\DCFShared\\Telemetry";

    /// <summary>
    /// Set once the user has made a choice.
    /// </summary>
    internal const string ConsentConfirmedValue = "ConsentConfirmed";

    /// <summary>
    /// The choice itself.
    /// </summary>
    internal const string ConsentValue = "TelemetryConsent";

    private readonly ILog _log;

    private readonly IFrameworkPluginConditionNotification _consentPlugin;

    public TelemetryConsentService(IConsole console, ILog log)
    {
      _log = log;
      _consentPlugin = console.PluginManager.FindPluginByGuid(new Guid(TelemetryConsentPluginId)) as IFrameworkPluginConditionNotification;
      if (_consentPlugin != null)
      {
        _consentPlugin.PluginConditionChangeHandler += ConsentPlugin_PluginConditionChangeHandler;
      }
    }

    public event EventHandler<PluginCondition> TelemetryConsentPluginConditionEvent;

    public bool GetTelemetryConsent()
    {
      return RegistryWrapper.LocalMachine.GetRegKeyBoolean(TelemetryKey, ConsentValue, false);
    }

    public void SetTelemetryConsent(bool consent)
    {
      _log.Info($"Telemetry consent set to {consent}");
      RegistryWrapper.LocalMachine.SetRegKeyBoolean(TelemetryKey, ConsentValue, consent);
      RegistryWrapper.LocalMachine.SetRegKeyBoolean(TelemetryKey, ConsentConfirmedValue, true);
    }

    private async void ConsentPlugin_PluginConditionChangeHandler(object sender, EventArgs e)
    {
      try
      {
        PluginCondition pluginCondition = await _consentPlugin.CurrentConditionAsync();
        TelemetryConsentPluginConditionEvent?.Invoke(this, pluginCondition);
      }
      catch (Exception ex)
      {
        _log.Error(ex, "Telemetry consent plugin condition could not be read");
      }
    }

    public void Dispose()
    {
      if (_consentPlugin != null)
      {
        _consentPlugin.PluginConditionChangeHandler -= ConsentPlugin_PluginConditionChangeHandler;
      }
    }
  }
}
