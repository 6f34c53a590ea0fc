using Torritix.Client.Framework.Common;
using Torritix.Client.Framework.Common.Annotations;
using Torritix.Client.Framework.Common.PluginConditions;
using NGA.ThickClient.Interfaces;

namespace NGA.ThickClient.ConsoleApp
{
  /// <summary>
  /// The telemetry consent plugin that the preferences page requires: it reports itself running
  /// once started, which the preferences page follows to check the first-launch consent.
  /// </summary>
  [Plugin("{3B0E026C-40B7-4914-9067-42BEDCE5609F}", "Telemetry consent plugin", Version = "1.0.0", Category = Category.Framework)]
  public class TelemetryConsentPlugin : IThickClientPlugin, IFrameworkPluginConditionNotification
  {
    private PluginCondition _condition = new CreatedPluginCondition();

    public event EventHandler PluginConditionChangeHandler;

    public Task<PluginCondition> CurrentConditionAsync() => Task.FromResult(_condition);

    public void OnStartPlugin() => SetCondition(new PluginRunningCondition());

    public void OnStopPlugin() => SetCondition(new PluginStoppedCondition());

    private void SetCondition(PluginCondition condition)
    {
      _condition = condition;
      PluginConditionChangeHandler?.Invoke(this, EventArgs.Empty);
    }
  }

  /// <summary>
  /// The console's local telemetry plugin that the preferences page requires; no part calls more of it.
  /// </summary>
  [Plugin("{8704fea1-f55c-4100-aea7-34ee21582397}", "Console telemetry plugin", Version = "1.0.0", Category = Category.Framework)]
  public class ConsoleTelemetryPlugin : IThickClientPlugin
  {
  }

  /// <summary>
  /// The console's notification plugin that the preferences page requires; no part calls more of it.
  /// </summary>
  [Plugin("{07B84BE0-089F-41C2-896E-BCFA484B1425}", "Console notification plugin", Version = "1.0.0", Category = Category.Framework)]
  public class ConsoleNotificationPlugin : IThickClientPlugin
  {
  }
}
