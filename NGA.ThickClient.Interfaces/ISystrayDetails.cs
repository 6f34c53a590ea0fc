namespace NGA.ThickClient.Interfaces
{
  /// <summary>
  /// The console's system tray icon, where the console has one.
  /// </summary>
  public interface ISystrayDetails
  {
  }
}
