namespace Torritix.TechHub.Common.PluginInterfaces.Transmission.Interfaces;

/// <summary>
/// Names the servers of one Astra environment: the Astra agent server first, the core-services server second.
/// </summary>
public interface IAstraServerConfig
{
    (Uri, Uri) GetServerUri();
}
