using Torritix.Client.Framework.Common.Annotations;
using NGA.ThickClient.Interfaces;

namespace NGA.ThickClient.ConsoleApp
{
  // The telemetry consent plugin {3B0E026C-...} that the preferences page also requires is the agent's
  // (Torritix.NGA.Manager); the page resolves it dynamically, so the console runs without it.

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
