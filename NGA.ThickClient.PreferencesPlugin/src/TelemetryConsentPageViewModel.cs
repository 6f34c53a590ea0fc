using NGA.ThickClient.PreferencesPlugin.Interfaces;

namespace NGA.ThickClient.PreferencesPlugin
{
  /// <summary>
  /// The telemetry consent page; its plugin reads the consent on every activation and stores it
  /// when the page is left.
  /// </summary>
  public class TelemetryConsentPageViewModel : TelemetryConsentViewModelBase
  {
    public TelemetryConsentPageViewModel(ITelemetryConsentService telemetryConsentService, IPrivacyHtmlStorage privacyHtmlStorage)
      : base(telemetryConsentService, privacyHtmlStorage)
    {
    }
  }
}
