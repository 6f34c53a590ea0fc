using Torritix.Client.Framework.Common.PluginConditions;

namespace NGA.ThickClient.PreferencesPlugin.Interfaces
{
  /// <summary>
  /// The user's telemetry consent.
  /// </summary>
  public interface ITelemetryConsentService : IDisposable
  {
    /// <summary>
    /// Raised when the telemetry consent plugin's condition changes.
    /// </summary>
    event EventHandler<PluginCondition> TelemetryConsentPluginConditionEvent;

    /// <summary>
    /// The stored consent; <tt>false</tt> while none is stored.
    /// </summary>
    bool GetTelemetryConsent();

    /// <summary>
    /// Stores the consent and marks it as confirmed by the user.
    /// </summary>
    void SetTelemetryConsent(bool consent);
  }
}
