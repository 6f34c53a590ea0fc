namespace NGA.ThickClient.PreferencesPlugin.Interfaces
{
  /// <summary>
  /// The preferences page's view model.
  /// </summary>
  public interface IPreferencesViewModel : IDisposable
  {
    /// <summary>
    /// Reads the stored selections into the page.
    /// </summary>
    void RetrieveUserSelection();
  }
}
