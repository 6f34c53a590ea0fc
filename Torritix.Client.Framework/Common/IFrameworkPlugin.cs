namespace Torritix.Client.Framework.Common;

/// <summary>
/// A plugin that the agent starts after every plugin has been created, and stops before disposal.
/// </summary>
public interface IFrameworkPlugin
{
    void OnStartPlugin();

    void OnStopPlugin();
}
