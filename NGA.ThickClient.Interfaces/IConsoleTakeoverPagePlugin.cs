using Torritix.Client.Framework.UX.WPF;

namespace NGA.ThickClient.Interfaces
{
  /// <summary>
  /// A page plugin whose page takes over the whole console window.
  /// </summary>
  public interface IConsoleTakeoverPagePlugin : IConsolePagePlugin
  {
  }
}
