using System.Diagnostics;
using System.Windows.Input;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using NGA.ThickClient.PreferencesPlugin.Interfaces;

namespace NGA.ThickClient.PreferencesPlugin
{
  /// <summary>
  /// The telemetry consent choice, with the privacy notice to read before making it.
  /// </summary>
  public class TelemetryConsentViewModelBase : ObservableObject, ITelemetryConsentViewModel
  {
    private readonly ITelemetryConsentService _telemetryConsentService;

    private readonly IPrivacyHtmlStorage _privacyHtmlStorage;

    private bool _isTelemetryEnabled;

    public TelemetryConsentViewModelBase(ITelemetryConsentService telemetryConsentService, IPrivacyHtmlStorage privacyHtmlStorage)
    {
      _telemetryConsentService = telemetryConsentService;
      _privacyHtmlStorage = privacyHtmlStorage;
      PrivacyNoticeCommand = new RelayCommand(OpenPrivacyNotice);
    }

    public bool IsTelemetryEnabled
    {
      get => _isTelemetryEnabled;
      set => SetProperty(ref _isTelemetryEnabled, value);
    }

    public ICommand PrivacyNoticeCommand { get; }

    public void GetTelemetryPreferences()
    {
      IsTelemetryEnabled = _telemetryConsentService.GetTelemetryConsent();
    }

    public void SaveTelemetryPreferences()
    {
      _telemetryConsentService.SetTelemetryConsent(IsTelemetryEnabled);
    }

    /// <summary>
    /// Opens the privacy notice that the preferences plugin wrote into the console's data folder.
    /// </summary>
    private void OpenPrivacyNotice()
    {
      Process.Start(new ProcessStartInfo { FileName = _privacyHtmlStorage.FilePath, UseShellExecute = true });
    }
  }
}
