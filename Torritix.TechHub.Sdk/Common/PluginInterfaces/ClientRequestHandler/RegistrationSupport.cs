using Torritix.TechHub.Sdk.Common.Identifiers;
using Torritix.TechHub.Sdk.Common.PluginInterfaces.DataManager;

namespace Torritix.TechHub.Sdk.Common.PluginInterfaces.ClientRequestHandler;

/// <summary>
/// Knows which client applications are registered with the agent.
/// </summary>
public interface IRegistrationSupport
{
    Task<IEnumerable<ClientAppId>> GetRegisteredAppsAsync(CancellationToken ct);
}

public delegate Task ConfigurationProfileActivateCallback(IConfigurationProfile profile, CancellationToken ct);

public delegate Task ConfigurationProfileDisableCallback(IConfigurationProfile profile, CancellationToken ct);
