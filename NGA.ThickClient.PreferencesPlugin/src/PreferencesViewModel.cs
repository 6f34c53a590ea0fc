using CommunityToolkit.Mvvm.ComponentModel;
using NGA.ThickClient.PreferencesPlugin.Interfaces;

namespace NGA.ThickClient.PreferencesPlugin
{
  /// <summary>
  /// The preferences page: telemetry consent and notifications.
  /// </summary>
  public class PreferencesViewModel : ObservableObject, IPreferencesViewModel
  {
    private readonly INotificationPreferenceService _notificationPreferenceService;

    private bool _notificationsEnabled;

    public PreferencesViewModel(ITelemetryConsentViewModel telemetryConsent, INotificationPreferenceService notificationPreferenceService)
    {
      TelemetryConsent = telemetryConsent;
      _notificationPreferenceService = notificationPreferenceService;
    }

    public ITelemetryConsentViewModel TelemetryConsent { get; }

    public bool NotificationsEnabled
    {
      get => _notificationsEnabled;
      set => SetProperty(ref _notificationsEnabled, value);
    }

    public void RetrieveUserSelection()
    {
      TelemetryConsent.GetTelemetryPreferences();
      NotificationsEnabled = _notificationPreferenceService.GetNotificationPreference();
    }

    /// <summary>
    /// The page's content is left: its selections are stored.
    /// </summary>
    public void UnloadPreferencesCustomContentUI()
    {
      TelemetryConsent.SaveTelemetryPreferences();
      _notificationPreferenceService.SetNotificationPreference(NotificationsEnabled);
    }

    public void Dispose()
    {
    }
  }
}
