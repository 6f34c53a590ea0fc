using Torritix.Client.Framework.Common;

namespace NGA.ThickClient.Interfaces
{
  /// <summary>
  /// A plugin that the thick client console creates and starts; a plugin that has nothing to do at
  /// start or stop leaves both out.
  /// </summary>
  public interface IThickClientPlugin : IFrameworkPlugin
  {
    void IFrameworkPlugin.OnStartPlugin()
    {
    }

    void IFrameworkPlugin.OnStopPlugin()
    {
    }
  }
}
