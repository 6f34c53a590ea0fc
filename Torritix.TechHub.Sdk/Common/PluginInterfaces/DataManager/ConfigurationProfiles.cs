using Torritix.TechHub.Sdk.Common.Identifiers;

namespace Torritix.TechHub.Sdk.Common.PluginInterfaces.DataManager;

public enum ProfileState
{
    Deactivated,
    Activated,
}

/// <summary>
/// A client application named in a configuration profile.
/// </summary>
public interface IAssociatedClientApplication
{
    ClientAppId Id { get; }
}

/// <summary>
/// A set of settings that applies while one of its client applications is registered.
/// </summary>
public interface IConfigurationProfile
{
    Guid ProfileId { get; }

    string ProfileName { get; }

    IEnumerable<IAssociatedClientApplication> AssociatedClientApplications { get; }
}

/// <summary>
/// Where configuration profiles and their states are kept.
/// </summary>
public interface IConfigurationProfilePersistence
{
    Task<List<IConfigurationProfile>> LoadConfigurationProfilesAsync(CancellationToken ct);

    Task<ProfileState> GetProfileStateAsync(Guid profileId, CancellationToken ct);

    Task<bool> UpdateConfigurationProfileStateAsync(Guid profileId, ProfileState state, CancellationToken ct);
}
