namespace NGA.ThickClient.Interfaces
{
  /// <summary>
  /// The console's theme, where the console has one.
  /// </summary>
  public interface IThickClientTheme
  {
  }
}
