/*
 * Turns configuration profiles on or off depending on which client apps each profile lists. It
 * reads profiles and their states from a profile persistence store and gets the registered app
 * list from registration support. Activation activates each profile that lists the client and is
 * not yet activated, then runs the caller's callback. Disabling deactivates profiles that no
 * longer have any registered app. It keeps going past per-profile failures and throws them
 * together at the end. Both paths read profiles through LoadConfigurationProfilesAsync.
 */
#nullable enable
using Torritix.TechHub.Common.PluginInterfaces;
using Torritix.TechHub.Sdk.Common.PluginInterfaces.ClientRequestHandler;
using Torritix.TechHub.Sdk.Common.Utilities.Helpers;
using Torritix.TechHub.Sdk.Common.Utilities.Logging;
using Torritix.TechHub.Sdk.Exceptions;
using Torritix.TechHub.Sdk.Common.PluginInterfaces.DataManager;
using Torritix.TechHub.Sdk.Common.Identifiers;

namespace Torritix.TechHub.Common.Utilities.Helpers;

public class ConfigurationProfileRequestHandlerHelper : DebugExProperty
{
    private readonly IDtpLog _log;

    private readonly IConfigurationProfilePersistence _profileStore;

    private readonly IRegistrationSupport _registrationSupport;

    /// <summary>
    /// Casts one owner object to both interfaces. If it implements neither, `as` yields null and
    /// the chained constructor throws ArgumentNullException.
    /// </summary>
    public ConfigurationProfileRequestHandlerHelper(object owner, IDtpLog log) : this(owner as IConfigurationProfilePersistence, owner as IRegistrationSupport, log) { }

    public ConfigurationProfileRequestHandlerHelper(IConfigurationProfilePersistence profileStore, IRegistrationSupport registration, IDtpLog log) : base(log)
    {
        ArgumentNullException.ThrowIfNull(profileStore, nameof(profileStore));
        ArgumentNullException.ThrowIfNull(registration, nameof(registration));

        _profileStore = profileStore;
        _registrationSupport = registration;
        _log = log;
    }

    public async Task ActivateConfigurationProfilesForClientAsync(ClientAppId clientAppId, ConfigurationProfileActivateCallback onProfileActivated, CancellationToken ct)
    {
        // A null id is rejected with ArgumentException rather than ArgumentNullException.
        if (clientAppId == null)
        {
            throw new ArgumentException("Parameter must be valid", nameof(clientAppId));
        }

        var config = await LoadConfigurationProfilesAsync(ct);

        // With no profiles, nothing is activated and the callback never runs.
        if (config == null || !config.Any())
        {
            return;
        }

        // Only profiles whose associated app ids contain this client are considered.
        IEnumerable<IConfigurationProfile> profilesToEnableClient = config.Where(profile => profile.AssociatedClientApplications.Select((x) => x.Id).Contains(clientAppId));

        foreach(var configProfile in profilesToEnableClient)
        {
            // Profiles that are already activated are skipped, so the callback fires only on a
            // real state change.
            if(ProfileState.Activated != (await _profileStore.GetProfileStateAsync(configProfile.ProfileId, ct)))
            {
                // A failed update throws and ends the loop. Profiles handled earlier stay
                // activated and their callbacks have already run.
                if (!await _profileStore.UpdateConfigurationProfileStateAsync(configProfile.ProfileId, ProfileState.Activated, ct))
                {
                    throw new DtpException($"Failed to activate {configProfile.ProfileName} | {configProfile.ProfileId}");
                }
                _log.Debug($"Activated {configProfile.ProfileId} as it's requested by {clientAppId}");

                _log.Debug($"Firing {nameof(onProfileActivated)} callback for known app {clientAppId} in profile {configProfile.ProfileId}");
                await onProfileActivated(configProfile, ct);
            }
        }
    }

    public async Task DisableConfigurationProfilesForClientAsync(ClientAppId clientAppId, ConfigurationProfileDisableCallback onProfileDisabled, CancellationToken ct)
    {
        // A null profile list throws, but an empty list simply leads to no work.
        var configurationProfiles = await LoadConfigurationProfilesAsync(ct)
            ?? throw new ArgumentNullException("configurationProfiles", "No configuration profiles exist");

        var registeredApps = await _registrationSupport.GetRegisteredAppsAsync(ct);

        // If the registered app list is null, every profile is a candidate. Otherwise only
        // profiles listing this client are, with ids compared as GuidIdentifier values.
        var profilesToDisable = registeredApps == null ? configurationProfiles : configurationProfiles.Where(profile => profile.AssociatedClientApplications.FirstOrDefault(x => (GuidIdentifier<ClientAppId>)x.Id == (GuidIdentifier<ClientAppId>)clientAppId) != null);

        if(profilesToDisable == null)
        {
            _log.Debug($"No profile associated with {clientAppId}");
            return;
        }

        // The list is created only when a profile fails, so a clean run allocates nothing.
        Lazy<List<Exception>> exs = new(() => new());

        foreach (var configProfile in profilesToDisable)
        {
            try
            {
                // A profile is deactivated only when none of its apps is still registered. For
                // example, a profile listing apps A and B stays active after A unregisters if B is
                // still registered.
                if (registeredApps == null || !configProfile.AssociatedClientApplications.Select((x) => x.Id).Intersect(registeredApps).Any())
                {
                    // A false result is only logged as a warning and is not counted among the
                    // thrown exceptions.
                    if (await _profileStore.UpdateConfigurationProfileStateAsync(configProfile.ProfileId, ProfileState.Deactivated, ct))
                    {
                        _log.Info($"Disabled profile {configProfile.ProfileId} as the only app {clientAppId} in it has unregistered");

                        await onProfileDisabled(configProfile, ct);
                    }
                    else
                    {
                        _log.Warning($"Failed to disable profile {configProfile.ProfileId}");
                    }
                }
            }
            catch(Exception ex)
            {
                // Each failure is logged and collected so the remaining profiles are still
                // processed.
                _log.Warning(ex, $"Failed to handle disablement of {configProfile.ProfileName}|{configProfile.ProfileId}");
                exs.Value.Add(ex);
            }
        }

        // All collected failures are rethrown together as one AggregateException after every
        // profile has been tried.
        if (exs.IsValueCreated && exs.Value.Any())
        {
            throw new AggregateException(exs.Value);
        }
    }

    /// <summary>
    /// Returns the store's list as is, which may be null or empty. Callers handle both cases.
    /// </summary>
    public async Task<IEnumerable<IConfigurationProfile>?> LoadConfigurationProfilesAsync(CancellationToken ct)
    {
        List<IConfigurationProfile>? configurationProfiles = await _profileStore.LoadConfigurationProfilesAsync(ct);
        _log.Debug(configurationProfiles?.Any() != true ? $"{nameof(LoadConfigurationProfilesAsync)}: No configuration profiles exist" : $"{nameof(LoadConfigurationProfilesAsync)}: {configurationProfiles.Count} Configuration profile(s) exist");
        return configurationProfiles;
    }
}
