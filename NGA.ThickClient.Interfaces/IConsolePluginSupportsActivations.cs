namespace NGA.ThickClient.Interfaces
{
  /// <summary>
  /// A page plugin that the console tells when its page is shown, activated and left.
  /// </summary>
  public interface IConsolePluginSupportsActivations
  {
    void OnShown();

    void OnActivated();

    void OnDeactivated();
  }
}
