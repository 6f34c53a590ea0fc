using Torritix.Client.Framework.Common;
using NGA.ThickClient.Interfaces.Analytics;

namespace NGA.ThickClient.PreferencesPlugin.Services
{
  /// <summary>
  /// The preferences plugin's telemetry; the page's usage events go through the console's
  /// <see cref="IConsole.RaiseEvent"/>, so it holds nothing to release.
  /// </summary>
  public class TelemetryService : ITelemetryService
  {
    public TelemetryService(IConsole console, ILog log)
    {
    }

    public void Dispose()
    {
    }
  }
}
