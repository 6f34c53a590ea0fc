using System.Resources;

namespace NGA.ThickClient.Interfaces
{
  /// <summary>
  /// The console's localized strings; the plugins read them here first and fall back to their own
  /// resources when no instance or string is there.
  /// </summary>
  public class LocalizationManager
  {
    public LocalizationManager(ResourceManager resourceManager)
    {
      ResourceManager = resourceManager;
    }

    /// <summary>
    /// Set by the console at start.
    /// </summary>
    public static LocalizationManager Instance { get; set; }

    public ResourceManager ResourceManager { get; }
  }
}
