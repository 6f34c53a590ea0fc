using Torritix.TechHub.Sdk.Common.Identifiers;

namespace Torritix.DTM.ConfigurationManager.Interfaces;

/// <summary>
/// Applies, clears and validates the configuration profiles of the client applications, and the
/// transmission flags that SupportAssist sets.
/// </summary>
public interface IConfigurationRequestHandler
{
    Task ApplyCoreConfigurationAsync(ClientAppId appId, string jsonConfiguration, CancellationToken cancellationToken);

    Task ApplyAppConfigurationAsync(ClientAppId appId, string jsonConfiguration, CancellationToken cancellationToken);

    Task ClearAppConfigurationAsync(ClientAppId appId, CancellationToken cancellationToken);

    Task ValidateAppConfigurationAsync(ClientAppId appId, string jsonConfiguration, CancellationToken cancellationToken);

    Task<HashSet<ClientAppId>> GetClientsWithCustomAppConfigProfilesAsync(CancellationToken cancellationToken);

    Task ApplyITProConfiguration(ClientAppId appId, string jsonConfiguration, CancellationToken cancellationToken);

    /// <summary>
    /// Applies the transmission flags and privacy mode of the <c>Profile:Orchestrator</c> section.
    /// </summary>
    /// <exception cref="UnsupportedAppException">The application may not set flags.</exception>
    Task ApplyFlagConfiguration(ClientAppId appId, string jsonConfiguration, CancellationToken cancellationToken);
}

/// <summary>
/// The transmission flags that SupportAssist sets through <see cref="IConfigurationRequestHandler.ApplyFlagConfiguration"/>.
/// </summary>
public interface ISupportAssistTransmissionFlagsProvider
{
    event EventHandler<EventArgs> SupportAssistTransmissionFlagsChanged;

    Task<bool> IsMidnightTransmissionEnabledAsync(CancellationToken ct);

    Task<bool> IsRealtimeTransmissionEnabledAsync(CancellationToken ct);

    Task<bool> IsTransmissionRequiredAsync(CancellationToken ct = default);
}

/// <summary>
/// Whether transmissions are audited (the client device manager is present).
/// </summary>
public interface ITelemetryAuditFlagsProvider
{
    Task<bool> RetrieveClientDeviceManagerEnabledAsync(CancellationToken ct);
}

/// <summary>
/// A configuration could not be applied, cleared or validated.
/// </summary>
public class ConfigurationException : Exception
{
    public ConfigurationException(string message, Exception innerException) : base(message, innerException) { }
}

/// <summary>
/// The client application may not make this request.
/// </summary>
public class UnsupportedAppException : Exception
{
    public UnsupportedAppException(string message) : base(message) { }
}
