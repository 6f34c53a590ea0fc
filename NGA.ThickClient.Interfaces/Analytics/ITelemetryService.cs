namespace NGA.ThickClient.Interfaces.Analytics
{
  /// <summary>
  /// The console's telemetry for a plugin.
  /// </summary>
  public interface ITelemetryService : IDisposable
  {
  }
}
