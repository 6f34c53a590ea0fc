using Torritix.Client.Framework.UX.WPF;

namespace NGA.ThickClient.Interfaces
{
  /// <summary>
  /// The pages that the console shows, before its home page, when it starts.
  /// </summary>
  public interface IHomePagePluginPrioritization
  {
    /// <summary>
    /// Queues the page; the lower the priority number, the earlier it is shown.
    /// </summary>
    void Enqueue(PrioritizedShowPlugin plugin, int priority);
  }

  /// <summary>
  /// A page plugin to show, with the parameter to show it with.
  /// </summary>
  public class PrioritizedShowPlugin
  {
    public PrioritizedShowPlugin(IConsolePagePlugin plugin, string parameter)
    {
      Plugin = plugin;
      Parameter = parameter;
    }

    public IConsolePagePlugin Plugin { get; }

    public string Parameter { get; }
  }
}
