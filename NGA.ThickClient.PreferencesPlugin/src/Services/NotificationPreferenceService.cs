using Torritix.Client.Framework.Common;
using NGA.ThickClient.Interfaces;
using NGA.ThickClient.PreferencesPlugin.Interfaces;

namespace NGA.ThickClient.PreferencesPlugin.Services
{
  /// <summary>
  /// Keeps whether the console shows notifications under the console's product key; shown unless
  /// the user turned them off.
  /// </summary>
  public class NotificationPreferenceService : INotificationPreferenceService
  {
    private const string NotificationsEnabledValue = "NotificationsEnabled";

    private readonly IConsole _console;

    private readonly ILog _log;

    public NotificationPreferenceService(IConsole console, ILog log)
    {
      _console = console;
      _log = log;
    }

    public bool GetNotificationPreference()
    {
      return RegistryWrapper.LocalMachine.GetRegKeyBoolean(_console.ProductRegKey, NotificationsEnabledValue, true);
    }

    public void SetNotificationPreference(bool enabled)
    {
      _log.Info($"Notifications set to {enabled}");
      RegistryWrapper.LocalMachine.SetRegKeyBoolean(_console.ProductRegKey, NotificationsEnabledValue, enabled);
    }

    public void Dispose()
    {
    }
  }
}
