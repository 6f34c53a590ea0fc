namespace NGA.ThickClient.PreferencesPlugin.Interfaces
{
  /// <summary>
  /// Whether the console shows notifications.
  /// </summary>
  public interface INotificationPreferenceService : IDisposable
  {
    bool GetNotificationPreference();

    void SetNotificationPreference(bool enabled);
  }
}
