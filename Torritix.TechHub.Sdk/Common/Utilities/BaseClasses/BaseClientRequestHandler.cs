using System.Collections.Concurrent;
using System.Runtime.CompilerServices;
using Torritix.Client.Framework.Common;
using Torritix.Client.Framework.Common.PluginConditions;
using Torritix.Client.Framework.Interfaces;
using Torritix.TechHub.Sdk.Common.Identifiers;
using Torritix.TechHub.Sdk.Common.PluginInterfaces;
using Torritix.TechHub.Sdk.Common.Utilities.Extensions;
using Torritix.TechHub.Sdk.Common.Utilities.Logging;
using Torritix.TechHub.Sdk.Exceptions;

namespace Torritix.TechHub.Sdk.Common.Utilities.BaseClasses;

/// <summary>
/// Base of the client request handler plugins: the data manager they read through, the client applications
/// registered with them, the wait for the plugin's start, and the filter of the results they hand back.
/// </summary>
public abstract class BaseClientRequestHandler<TDataManager> : BaseAgentPlugin, IInitializationNotificationSupport
    where TDataManager : class
{
    private readonly ConcurrentDictionary<ClientAppId, byte> _registeredApps = new();
    private readonly ConcurrentDictionary<(ClientAppId, DatatypeId), long> _lastSeenMarks = new();
    private readonly CancellationTokenSource _cts = new();
    protected readonly IDtpLog _log;
    protected readonly InitializationNotificationSupport _notificationSupport;

    protected BaseClientRequestHandler(IAgent agent, string logId)
        : base(agent, logId)
    {
        _log = DtpLog.Create(logId);
        DataManager = PluginProxy.Create<TDataManager>(agent, _log);
        _notificationSupport = new InitializationNotificationSupport(this, _log, Array.Empty<InitializationNotificationCondition>());
    }

    protected TDataManager DataManager { get; }

    public event EventHandler<InitializationStateEventArgs> InitializationStateNotification
    {
        add => _notificationSupport.InitializationStateNotification += value;
        remove => _notificationSupport.InitializationStateNotification -= value;
    }

    public ValueTask<InitializationState> GetCurrentInitializationStateAsync() => _notificationSupport.GetCurrentInitializationStateAsync();

    public Task<bool> RegisterAsync(ClientAppId clientAppId, CancellationToken ct)
    {
        ArgumentNullException.ThrowIfNull(clientAppId);
        ct.ThrowIfCancellationRequested();
        _registeredApps[clientAppId] = 0;
        return Task.FromResult(true);
    }

    /// <summary>
    /// Forgets the client; false when it was not registered.
    /// </summary>
    public Task<bool> UnregisterAsync(ClientAppId clientAppId, CancellationToken ct)
    {
        ArgumentNullException.ThrowIfNull(clientAppId);
        ct.ThrowIfCancellationRequested();
        return Task.FromResult(_registeredApps.TryRemove(clientAppId, out _));
    }

    protected override void OnPluginStarting() => Agent.PluginManager.PluginsStarted += OnPluginsStarted;

    /// <summary>
    /// The handler serves through the plugins that the agent starts with it: once they are all started, it runs and
    /// tells of its start.
    /// </summary>
    private void OnPluginsStarted(object sender, PluginsStartedEventArgs e)
    {
        Agent.PluginManager.PluginsStarted -= OnPluginsStarted;
        PluginCondition = new PluginRunningCondition();
        _notificationSupport.SignalInitialization();
    }

    protected override void OnPluginStopping() => _cts.Cancel();

    /// <summary>
    /// A token that is cancelled with the caller's token or when the plugin stops.
    /// </summary>
    protected CancellationTokenSource LinkToken(CancellationToken ct) => _cts.LinkToken(ct);

    protected Task ValidateClientRegisteredAsync(ClientAppId clientAppId, CancellationToken ct)
    {
        ct.ThrowIfCancellationRequested();
        return clientAppId != null && _registeredApps.ContainsKey(clientAppId)
            ? Task.CompletedTask
            : throw new DtpException($"Client {clientAppId} is not registered with {GetType().Name}");
    }

    /// <summary>
    /// The row ids handed to a client; from its last seen mark of the datatype, only those after the last row that it
    /// was handed. The mark moves to the last row handed.
    /// </summary>
    protected List<long> ApplyLastSeenMark(ClientAppId clientAppId, DatatypeId datatypeId, List<long> rowIds, bool fromLastSeenMark)
    {
        if (fromLastSeenMark)
        {
            var mark = _lastSeenMarks.GetValueOrDefault((clientAppId, datatypeId));
            rowIds = rowIds.Where(id => id > mark).ToList();
        }

        if (rowIds.Count > 0)
        {
            _lastSeenMarks.AddOrUpdate((clientAppId, datatypeId), rowIds.Max(), (_, mark) => Math.Max(mark, rowIds.Max()));
        }

        return rowIds;
    }

    /// <summary>
    /// The results handed back to a client: the stored items, without the empty ones.
    /// </summary>
    protected static async IAsyncEnumerable<T> ResultFilterAsync<T>(IAsyncEnumerable<T> items, [EnumeratorCancellation] CancellationToken ct = default)
    {
        await foreach (T item in items.WithCancellation(ct).ConfigureAwait(false))
        {
            if (item != null)
            {
                yield return item;
            }
        }
    }
}
