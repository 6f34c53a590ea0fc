namespace NGA.ThickClient.Interfaces
{
  /// <summary>
  /// The console's UI thread, handed to the page view models.
  /// </summary>
  public interface IDispatcherWrapper
  {
  }
}
