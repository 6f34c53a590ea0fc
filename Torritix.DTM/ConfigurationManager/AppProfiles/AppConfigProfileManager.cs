using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Torritix.TechHub.Sdk.Common.Identifiers;
using Torritix.TechHub.Sdk.Common.Utilities.Helpers;

namespace Torritix.DTM.ConfigurationManager.AppProfiles;

/// <summary>
/// The kinds of configuration profile a client application has: the default (core) one, and its own.
/// </summary>
public enum ConfigProfileType
{
    CoreConfigProfile,
    AppConfigProfile,
}

/// <summary>
/// Keeps the configuration profiles of the client applications.
/// </summary>
public interface IAppConfigProfileManager
{
    Task ApplyDefaultAppConfigProfileAsync(ClientAppId appId, string jsonConfiguration, CancellationToken cancellationToken);

    Task ApplyAppConfigProfileAsync(ClientAppId appId, string jsonConfiguration, CancellationToken cancellationToken);

    Task ClearAppConfigProfileAsync(ClientAppId appId, CancellationToken cancellationToken);

    /// <exception cref="JsonException">The configuration is not a JSON object.</exception>
    Task ValidateAsync(ClientAppId appId, ConfigProfileType profileType, string jsonConfiguration, CancellationToken cancellationToken);

    Task<HashSet<ClientAppId>> GetClientsWithCustomAppConfigProfiles(CancellationToken cancellationToken);
}

public static class AppConfigProfileManagerFactory
{
    public static IAppConfigProfileManager CreateManager(IPersistentStore persistentStore) => new AppConfigProfileManager(persistentStore);
}

/// <summary>
/// Keeps each application's profiles as JSON in the persistent store, under the profile type and the application id.
/// </summary>
internal sealed class AppConfigProfileManager(IPersistentStore persistentStore) : IAppConfigProfileManager
{
    private const string CustomProfileClientsKey = "AppConfigProfileClients";

    public async Task ApplyDefaultAppConfigProfileAsync(ClientAppId appId, string jsonConfiguration, CancellationToken cancellationToken)
    {
        await ValidateAsync(appId, ConfigProfileType.CoreConfigProfile, jsonConfiguration, cancellationToken).ConfigureAwait(false);
        Save(Key(ConfigProfileType.CoreConfigProfile, appId), jsonConfiguration);
    }

    public async Task ApplyAppConfigProfileAsync(ClientAppId appId, string jsonConfiguration, CancellationToken cancellationToken)
    {
        await ValidateAsync(appId, ConfigProfileType.AppConfigProfile, jsonConfiguration, cancellationToken).ConfigureAwait(false);
        lock (persistentStore)
        {
            Save(Key(ConfigProfileType.AppConfigProfile, appId), jsonConfiguration);
            var clients = Clients();
            clients.Add(appId.Value);
            Save(CustomProfileClientsKey, clients);
        }
    }

    public Task ClearAppConfigProfileAsync(ClientAppId appId, CancellationToken cancellationToken)
    {
        ArgumentNullException.ThrowIfNull(appId);
        cancellationToken.ThrowIfCancellationRequested();
        lock (persistentStore)
        {
            persistentStore.Remove(Key(ConfigProfileType.AppConfigProfile, appId));
            var clients = Clients();
            clients.RemoveWhere(c => string.Equals(c, appId.Value, StringComparison.OrdinalIgnoreCase));
            Save(CustomProfileClientsKey, clients);
        }

        return Task.CompletedTask;
    }

    public Task ValidateAsync(ClientAppId appId, ConfigProfileType profileType, string jsonConfiguration, CancellationToken cancellationToken)
    {
        ArgumentNullException.ThrowIfNull(appId);
        cancellationToken.ThrowIfCancellationRequested();
        if (string.IsNullOrWhiteSpace(jsonConfiguration))
        {
            throw new ArgumentException($"The {profileType} of {appId} is empty", nameof(jsonConfiguration));
        }

        // Throws JsonReaderException when the text is not a JSON object.
        JObject.Parse(jsonConfiguration);
        return Task.CompletedTask;
    }

    public Task<HashSet<ClientAppId>> GetClientsWithCustomAppConfigProfiles(CancellationToken cancellationToken)
    {
        cancellationToken.ThrowIfCancellationRequested();
        lock (persistentStore)
        {
            return Task.FromResult(Clients().Select(c => new ClientAppId(c)).ToHashSet());
        }
    }

    private HashSet<string> Clients()
    {
        var (success, clients) = persistentStore.TryGetValue<HashSet<string>>(CustomProfileClientsKey);
        return new HashSet<string>(success && clients != null ? clients : [], StringComparer.OrdinalIgnoreCase);
    }

    private void Save<T>(string key, T value)
    {
        if (!persistentStore.SetValue(key, value))
        {
            throw new IOException($"{key} could not be saved");
        }
    }

    private static string Key(ConfigProfileType profileType, ClientAppId appId) => $"{profileType}:{appId.Value.ToUpperInvariant()}";
}
