using Torritix.Client.Framework.UX.WPF;

namespace NGA.ThickClient.Interfaces
{
  /// <summary>
  /// The console's gear menu.
  /// </summary>
  public interface IGearMenu
  {
    /// <summary>
    /// Adds the item at the position; items are ordered by position, an item added later standing
    /// after those of the same position.
    /// </summary>
    void AddGearMenuItem(GearMenuItem item, int position);
  }
}
