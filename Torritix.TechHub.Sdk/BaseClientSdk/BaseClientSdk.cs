using Torritix.Client.Framework.Interfaces;
using Torritix.TechHub.Sdk.Common.Identifiers;
using Torritix.TechHub.Sdk.Common.Utilities.Logging;
using Torritix.TechHub.Sdk.Exceptions;

namespace Torritix.TechHub.Sdk.BaseClientSdk;

/// <summary>
/// A client SDK: the plugin through which a client application reaches the agent's request handler T.
/// </summary>
public interface IBaseClientSdk<T> where T : class
{
    /// <summary>
    /// Binds the SDK to the client application and finds the request handler within the timeout.
    /// </summary>
    Task InitializeAsync(ClientAppId appId, TimeSpan timeout, CancellationToken ct);
}

/// <summary>
/// Base of the client SDK plugins: finds the agent's request handler T for a client application.
/// </summary>
public abstract class BaseClientSdk<T> : BaseAgentPlugin, IBaseClientSdk<T> where T : class
{
    protected BaseClientSdk(IAgent agent, string logId) : base(agent, logId) => Log = DtpLog.Create(logId);

    public new IDtpLog Log { get; }

    protected ClientAppId ClientAppId { get; private set; }

    protected T RequestHandler { get; private set; }

    public virtual async Task InitializeAsync(ClientAppId appId, TimeSpan timeout, CancellationToken ct)
    {
        ArgumentNullException.ThrowIfNull(appId, nameof(appId));
        var handler = await Agent.PluginManager.FindPluginByTypeAsync<T>().WaitAsync(timeout, ct).ConfigureAwait(false)
            ?? throw new UnavailablePluginDependencyException($"No plugin serves {typeof(T).Name}");
        (ClientAppId, RequestHandler) = (appId, handler);
    }

    /// <summary>
    /// Throws unless <see cref="InitializeAsync"/> has completed.
    /// </summary>
    protected Task EnsureReadinessAsync(CancellationToken ct)
    {
        ct.ThrowIfCancellationRequested();
        return RequestHandler is null || ClientAppId is null
            ? throw new PluginNotReadyException($"{GetType().Name} is not initialized")
            : Task.CompletedTask;
    }
}

/// <summary>
/// Log texts shared by the client SDKs.
/// </summary>
public static class LogMessages
{
    public const string SdkPrefix = "Sdk";

    public const string InitializationStartedFormat = "{0}: initialization started";

    public const string InitializationCompleteFormat = "{0}: initialization complete";

    public const string InitializationFailedFormat = "{0}: initialization failed";
}
