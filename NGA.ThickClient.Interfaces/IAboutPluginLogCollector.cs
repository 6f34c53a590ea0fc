using System.Windows;

namespace NGA.ThickClient.Interfaces
{
  /// <summary>
  /// A plugin that adds a log collection panel to the About page.
  /// </summary>
  public interface IAboutPluginLogCollector
  {
    FrameworkElement AboutPluginLogCollectorUI { get; }

    /// <summary>
    /// The About page that showed the panel is left.
    /// </summary>
    void OnAboutPluginLogCollectorUnloaded();
  }
}
