namespace NGA.ThickClient.PreferencesPlugin
{
  /// <summary>
  /// The telemetry consent choice that a page shows.
  /// </summary>
  public interface ITelemetryConsentViewModel
  {
    /// <summary>
    /// Reads the stored consent into the page.
    /// </summary>
    void GetTelemetryPreferences();

    /// <summary>
    /// Stores the page's consent.
    /// </summary>
    void SaveTelemetryPreferences();
  }
}
