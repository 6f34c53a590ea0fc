namespace NGA.ThickClient.Interfaces
{
  /// <summary>
  /// Runs work on the console's UI thread.
  /// </summary>
  public interface IDispatcherWrapper
  {
    void Invoke(Action action);
  }
}
