using Torritix.Client.Framework.Common;
using Torritix.TechHub.Analytics;
using Torritix.TechHub.Common;
using Torritix.TechHub.Common.Utilities.Extensions;
using Torritix.TechHub.Common.PluginInterfaces.Analytics;
using Torritix.TechHub.Common.PluginInterfaces.Instrumentation;
using Torritix.TechHub.Common.PluginInterfaces.Transmission;
using Torritix.TechHub.Instrumentation;
using Torritix.TechHub.Sdk.Common.DataManager;
using Torritix.TechHub.Sdk.Common.Identifiers;
using Torritix.TechHub.Sdk.Common.PluginInterfaces;
using Torritix.TechHub.Sdk.Common.Utilities.Logging;
using Torritix.TechHub.Metadata.Interfaces;

namespace Torritix.DTM.Orchestration;

/// <summary>
/// A collected item with the protobuf type of its datatype.
/// </summary>
public record CollectionDatatypeWithItem(Type Type, ICollectionDatatypeItem DatatypeItem);

/// <summary>
/// An analysis result with the protobuf type of its datatype.
/// </summary>
public record AnalysisDatatypeWithItem(Type Type, IAnalysisDatatypeItem Value);

/// <summary>
/// An alert with the protobuf type of its datatype.
/// </summary>
public record AlertDatatypeWithItem(Type Type, IAlertDatatypeItem Value);

/// <summary>
/// Told of each state change of a transmission that the orchestrator made.
/// </summary>
public delegate void TransmissionNotificationCallback(TransmissionId transmissionId, Transmitter transmitter, TransmissionState state);

/// <summary>
/// The orchestrator's view of one request handler: whether it can be used, and its start and end.
/// </summary>
public interface IExecutor
{
    enum ExecutorStatus
    {
        Unknown,
        Available,
        Unavailable,
    }

    Task<ExecutorStatus> GetStatusAsync();

    Task InitializeAsync(CancellationToken ct);

    Task InitializeAsync(TimeSpan timeout, CancellationToken ct);

    Task<bool> UninitializeAsync(CancellationToken ct);

    Task<bool> UninitializeAsync(TimeSpan timeout, CancellationToken ct);
}

/// <summary>
/// Writes the orchestrator's record of a bundle.
/// </summary>
public interface IBundleTransmission
{
    Task CreateBundleTransmissionRecordAsync(BundleTransmissionRecord bundleTransmissionRecord, CancellationToken ct);
}

public interface ITransmissionExecutor : IBundleTransmission
{
    Task<bool> IsAvailableAsync();

    Task<TransmissionId> TransmitCollectionAndAnalysisDatatypeItems(ClientInformation clientInfo, TransmissionConfiguration configuration, IEnumerable<CollectionDatatypeWithItem> collectionData, IEnumerable<AnalysisDatatypeWithItem> analysisData, DateOnly targetDate, CancellationToken ct);

    Task<TransmissionId> TransmitAlertDatatypeItems(ClientInformation clientInfo, TransmissionConfiguration configuration, IEnumerable<AlertDatatypeWithItem> data, BundleType bundleType, DateOnly targetDate, CancellationToken ct);

    Task<bool> RegisterAsync(ClientAppId clientAppId, CancellationToken ct);

    Task<bool> UnregisterAsync(CancellationToken ct);

    bool IsRegistered(ClientAppId clientAppId);

    void RegisterTransmissionStateChanged(TransmissionNotificationCallback func);

    void UnregisterTransmissionStateChanged(TransmissionNotificationCallback func);
}

public interface ICollectionExecutor
{
    Task<bool> IsAvailableAsync();

    Task<IAsyncEnumerable<ICollectionDatatypeItem>> CollectDatatypeAsync(ClientAppId clientAppId, DatatypeId datatypeId, ItemId itemId, TimeSpan maximumAge, CancellationToken ct);

    Task<IEnumerable<CollectionDatatypeWithItem>> CollectDatatypeAsync(ClientAppId clientAppId, IEnumerable<(DatatypeId DatatypeId, ItemId ItemId)> datatypeIdWithItemId, TimeSpan maximumAge, CancellationToken ct);

    Task<IEnumerable<CollectionDatatypeWithItem>> RetrieveHistoricalCollectionDataAsync(ClientAppId clientAppId, IEnumerable<(DatatypeId DatatypeId, ItemId ItemId)> datatypeIdWithItemId, DateTimeOffset from, DateTimeOffset to, CancellationToken ct);

    Task<IMarshalableDisposable> SubscribeToDatatypeAsync(ClientAppId clientAppId, DatatypeId datatypeId, ItemId itemId, IObserver<DatatypeStreamingArg> observer, CancellationToken ct);

    Task<IMarshalableDisposable> SubscribeToDatatypeAsync(ClientAppId clientAppId, IEnumerable<(DatatypeId DatatypeId, ItemId ItemId)> typeIdAndItemId, IObserver<DatatypeStreamingArg> observer, CancellationToken ct);

    Task<bool> RegisterAsync(ClientAppId clientAppId, CancellationToken ct);

    Task<bool> UnregisterAsync(ClientAppId clientAppId, CancellationToken ct);

    bool IsRegistered(ClientAppId clientAppId);
}

public interface IAnalyticsExecutor
{
    Task<bool> IsAvailableAsync();

    Task<IEnumerable<AlertDatatypeWithItem>> RunCustomAlertAsync(ClientAppId clientAppId, IEnumerable<(DatatypeId DatatypeId, ItemId ItemId)> datatypeIdWithItemId, DateTimeOffset fromTime, DateTimeOffset toTime, IAlertParameters parameter, CancellationToken ct);

    Task<IEnumerable<AlertDatatypeWithItem>> RunDefaultDailyAlertAsync(ClientAppId clientAppId, IEnumerable<(DatatypeId DatatypeId, ItemId ItemId)> datatypeIdWithItemId, DateOnly date, CancellationToken ct);

    Task<IEnumerable<AlertDatatypeWithItem>> RetrieveHistoricalAlertDataAsync(ClientAppId clientAppId, IEnumerable<(DatatypeId DatatypeId, ItemId ItemId)> datatypeIdWithItemId, DateTimeOffset fromTime, DateTimeOffset toTime, CancellationToken ct);

    Task SubscribeForDefaultAlertsAsync(ClientAppId clientAppId, DatatypeId datatypeId, ItemId itemId, IObserver<IAlertDatatypeItem> observer, CancellationToken ct);

    Task UnsubscribeFromAlertsAsync(ClientAppId clientAppId, DatatypeId datatypeId, ItemId itemId, CancellationToken ct);

    Task<IEnumerable<AnalysisDatatypeWithItem>> RunDailyAnalysisAsync(ClientAppId clientAppId, IEnumerable<(DatatypeId DatatypeId, ItemId ItemId)> dataWithItemId, DateOnly date, CancellationToken ct);

    Task<IEnumerable<AnalysisDatatypeWithItem>> RetrieveHistoricalAnalysisDataAsync(ClientAppId clientAppId, IEnumerable<(DatatypeId DatatypeId, ItemId ItemId)> dataWithItemId, DateTimeOffset fromTime, DateTimeOffset toTime, CancellationToken ct);

    Task<bool> RegisterAsync(ClientAppId clientAppId, CancellationToken ct);

    Task<bool> UnregisterAsync(ClientAppId clientAppId, CancellationToken ct);

    bool IsRegistered(ClientAppId clientAppId);
}

/// <summary>
/// What the executors over a request handler share: its availability from its initialization state, and the
/// clients registered through it.
/// </summary>
public abstract class RequestHandlerExecutor(IInitializationNotificationSupport requestHandler, IDtpLog log) : IExecutor
{
    private readonly HashSet<ClientAppId> _registered = new();

    protected IDtpLog Log { get; } = log;

    public async Task<bool> IsAvailableAsync() => await GetStatusAsync().ConfigureAwait(false) == IExecutor.ExecutorStatus.Available;

    public async Task<IExecutor.ExecutorStatus> GetStatusAsync()
    {
        try
        {
            var state = await requestHandler.GetCurrentInitializationStateAsync().ConfigureAwait(false);
            return state is InitializationState.Running or InitializationState.Complete ? IExecutor.ExecutorStatus.Available : IExecutor.ExecutorStatus.Unavailable;
        }
        catch (Exception ex)
        {
            Log?.Warning($"{GetType().Name}.{nameof(GetStatusAsync)}: {ex.Message}");
            return IExecutor.ExecutorStatus.Unknown;
        }
    }

    public bool IsRegistered(ClientAppId clientAppId)
    {
        lock (_registered)
        {
            return _registered.Contains(clientAppId);
        }
    }

    protected void SetRegistered(ClientAppId clientAppId, bool registered)
    {
        lock (_registered)
        {
            _ = registered ? _registered.Add(clientAppId) : _registered.Remove(clientAppId);
        }
    }

    Task IExecutor.InitializeAsync(CancellationToken ct) => Task.CompletedTask;

    Task IExecutor.InitializeAsync(TimeSpan timeout, CancellationToken ct) => Task.CompletedTask;

    Task<bool> IExecutor.UninitializeAsync(CancellationToken ct) => UnregisterAllAsync(ct);

    Task<bool> IExecutor.UninitializeAsync(TimeSpan timeout, CancellationToken ct) => UnregisterAllAsync(ct);

    private async Task<bool> UnregisterAllAsync(CancellationToken ct)
    {
        List<ClientAppId> clients;
        lock (_registered)
        {
            clients = _registered.ToList();
        }

        foreach (var client in clients)
        {
            await UnregisterClientAsync(client, ct).ConfigureAwait(false);
        }

        return true;
    }

    protected abstract Task<bool> UnregisterClientAsync(ClientAppId clientAppId, CancellationToken ct);
}

/// <summary>
/// Collection for the orchestrator through the instrumentation request handler.
/// </summary>
public class CollectionExecutor(Torritix.TechHub.Instrumentation.IClientRequestHandler requestHandler, IDtpLog log)
    : RequestHandlerExecutor(requestHandler, log), ICollectionExecutor
{
    public async Task<IAsyncEnumerable<ICollectionDatatypeItem>> CollectDatatypeAsync(ClientAppId clientAppId, DatatypeId datatypeId, ItemId itemId, TimeSpan maximumAge, CancellationToken ct) =>
        (await requestHandler.CollectDatatypeAsync(clientAppId, datatypeId, itemId, maximumAge, ct).ConfigureAwait(false)).ToAsyncEnumerable();

    public async Task<IEnumerable<CollectionDatatypeWithItem>> CollectDatatypeAsync(ClientAppId clientAppId, IEnumerable<(DatatypeId DatatypeId, ItemId ItemId)> datatypeIdWithItemId, TimeSpan maximumAge, CancellationToken ct)
    {
        var result = new List<CollectionDatatypeWithItem>();
        foreach (var (datatypeId, itemId) in datatypeIdWithItemId)
        {
            var type = datatypeId.DatatypeToType();
            var items = await requestHandler.CollectDatatypeAsync(clientAppId, datatypeId, itemId, maximumAge, ct).ConfigureAwait(false);
            result.AddRange(items.Select(item => new CollectionDatatypeWithItem(type, item)));
        }

        return result;
    }

    public async Task<IEnumerable<CollectionDatatypeWithItem>> RetrieveHistoricalCollectionDataAsync(ClientAppId clientAppId, IEnumerable<(DatatypeId DatatypeId, ItemId ItemId)> datatypeIdWithItemId, DateTimeOffset from, DateTimeOffset to, CancellationToken ct)
    {
        var result = new List<CollectionDatatypeWithItem>();
        foreach (var (datatypeId, itemId) in datatypeIdWithItemId)
        {
            var type = datatypeId.DatatypeToType();
            await foreach (var item in requestHandler.RetrieveCollectionDataAsync(clientAppId, datatypeId, itemId, from, to, ct).ConfigureAwait(false))
            {
                result.Add(new CollectionDatatypeWithItem(type, item));
            }
        }

        return result;
    }

    public Task<IMarshalableDisposable> SubscribeToDatatypeAsync(ClientAppId clientAppId, DatatypeId datatypeId, ItemId itemId, IObserver<DatatypeStreamingArg> observer, CancellationToken ct) =>
        requestHandler.SubscribeToDatatypeAsync(clientAppId, datatypeId, itemId, observer, ct);

    public async Task<IMarshalableDisposable> SubscribeToDatatypeAsync(ClientAppId clientAppId, IEnumerable<(DatatypeId DatatypeId, ItemId ItemId)> typeIdAndItemId, IObserver<DatatypeStreamingArg> observer, CancellationToken ct)
    {
        var subscriptions = new List<IMarshalableDisposable>();
        foreach (var (datatypeId, itemId) in typeIdAndItemId)
        {
            subscriptions.Add(await requestHandler.SubscribeToDatatypeAsync(clientAppId, datatypeId, itemId, observer, ct).ConfigureAwait(false));
        }

        return new Subscriptions(subscriptions);
    }

    public async Task<bool> RegisterAsync(ClientAppId clientAppId, CancellationToken ct)
    {
        var registered = await requestHandler.RegisterAsync(clientAppId, ct).ConfigureAwait(false);
        SetRegistered(clientAppId, registered);
        return registered;
    }

    public Task<bool> UnregisterAsync(ClientAppId clientAppId, CancellationToken ct) => UnregisterClientAsync(clientAppId, ct);

    protected override async Task<bool> UnregisterClientAsync(ClientAppId clientAppId, CancellationToken ct)
    {
        SetRegistered(clientAppId, false);
        return await requestHandler.UnregisterAsync(clientAppId, ct).ConfigureAwait(false);
    }

    private sealed class Subscriptions(List<IMarshalableDisposable> subscriptions) : IMarshalableDisposable
    {
        public void Dispose() => subscriptions.ForEach(s => s.Dispose());
    }
}

/// <summary>
/// Analyses and alerts for the orchestrator through the analytics request handler. A day runs from local midnight
/// to the next.
/// </summary>
public class AnalyticsExecutor(Torritix.TechHub.Analytics.IClientRequestHandler requestHandler, IDtpLog log)
    : RequestHandlerExecutor(requestHandler, log), IAnalyticsExecutor
{
    public async Task<IEnumerable<AlertDatatypeWithItem>> RunCustomAlertAsync(ClientAppId clientAppId, IEnumerable<(DatatypeId DatatypeId, ItemId ItemId)> datatypeIdWithItemId, DateTimeOffset fromTime, DateTimeOffset toTime, IAlertParameters parameter, CancellationToken ct)
    {
        var result = new List<AlertDatatypeWithItem>();
        foreach (var (datatypeId, itemId) in datatypeIdWithItemId)
        {
            var type = datatypeId.DatatypeToType();
            var alerts = await requestHandler.RunDefaultAlertAsync(clientAppId, datatypeId, itemId, fromTime, toTime, ct).ConfigureAwait(false);
            result.AddRange(alerts.Select(alert => new AlertDatatypeWithItem(type, alert)));
        }

        return result;
    }

    public Task<IEnumerable<AlertDatatypeWithItem>> RunDefaultDailyAlertAsync(ClientAppId clientAppId, IEnumerable<(DatatypeId DatatypeId, ItemId ItemId)> datatypeIdWithItemId, DateOnly date, CancellationToken ct)
    {
        var (fromTime, toTime) = Day(date);
        return RunCustomAlertAsync(clientAppId, datatypeIdWithItemId, fromTime, toTime, null, ct);
    }

    public async Task<IEnumerable<AlertDatatypeWithItem>> RetrieveHistoricalAlertDataAsync(ClientAppId clientAppId, IEnumerable<(DatatypeId DatatypeId, ItemId ItemId)> datatypeIdWithItemId, DateTimeOffset fromTime, DateTimeOffset toTime, CancellationToken ct)
    {
        var selectors = datatypeIdWithItemId.Select(x => new DatatypeItemSelector(x.DatatypeId, x.ItemId)).ToHashSet();
        var result = new List<AlertDatatypeWithItem>();
        if (selectors.Count == 0)
        {
            return result;
        }

        await foreach (var (datatypeId, (alert, _)) in requestHandler.RetrieveAlertDataAsync(clientAppId, selectors, new TimeRange(fromTime, toTime), ct).ConfigureAwait(false))
        {
            result.Add(new AlertDatatypeWithItem(datatypeId.DatatypeToType(), alert));
        }

        return result;
    }

    /// <summary>
    /// The analytics request handler hands out no stream of alerts, so a subscription is refused.
    /// </summary>
    public Task SubscribeForDefaultAlertsAsync(ClientAppId clientAppId, DatatypeId datatypeId, ItemId itemId, IObserver<IAlertDatatypeItem> observer, CancellationToken ct) =>
        throw new NotSupportedException($"The analytics request handler streams no alerts of {datatypeId}");

    public Task UnsubscribeFromAlertsAsync(ClientAppId clientAppId, DatatypeId datatypeId, ItemId itemId, CancellationToken ct) => Task.CompletedTask;

    public async Task<IEnumerable<AnalysisDatatypeWithItem>> RunDailyAnalysisAsync(ClientAppId clientAppId, IEnumerable<(DatatypeId DatatypeId, ItemId ItemId)> dataWithItemId, DateOnly date, CancellationToken ct)
    {
        var (fromTime, toTime) = Day(date);
        var result = new List<AnalysisDatatypeWithItem>();
        foreach (var (datatypeId, itemId) in dataWithItemId)
        {
            var type = datatypeId.DatatypeToType();
            await foreach (var analysis in requestHandler.RunCustomAnalysisAsync(clientAppId, datatypeId, itemId, fromTime, toTime, ct).ConfigureAwait(false))
            {
                result.Add(new AnalysisDatatypeWithItem(type, analysis));
            }
        }

        return result;
    }

    public async Task<IEnumerable<AnalysisDatatypeWithItem>> RetrieveHistoricalAnalysisDataAsync(ClientAppId clientAppId, IEnumerable<(DatatypeId DatatypeId, ItemId ItemId)> dataWithItemId, DateTimeOffset fromTime, DateTimeOffset toTime, CancellationToken ct)
    {
        var result = new List<AnalysisDatatypeWithItem>();
        foreach (var (datatypeId, itemId) in dataWithItemId)
        {
            var type = datatypeId.DatatypeToType();
            await foreach (var analysis in requestHandler.RetrieveAnalysisDataAsync(clientAppId, datatypeId, itemId, fromTime, toTime, ct).ConfigureAwait(false))
            {
                result.Add(new AnalysisDatatypeWithItem(type, analysis));
            }
        }

        return result;
    }

    public async Task<bool> RegisterAsync(ClientAppId clientAppId, CancellationToken ct)
    {
        var registered = await requestHandler.RegisterAsync(clientAppId, ct).ConfigureAwait(false);
        SetRegistered(clientAppId, registered);
        return registered;
    }

    public Task<bool> UnregisterAsync(ClientAppId clientAppId, CancellationToken ct) => UnregisterClientAsync(clientAppId, ct);

    // The analytics request handler keeps its clients until the agent stops; only this executor forgets the client.
    protected override Task<bool> UnregisterClientAsync(ClientAppId clientAppId, CancellationToken ct)
    {
        SetRegistered(clientAppId, false);
        return Task.FromResult(true);
    }

    private static (DateTimeOffset From, DateTimeOffset To) Day(DateOnly date)
    {
        var from = new DateTimeOffset(date.ToDateTime(TimeOnly.MinValue, DateTimeKind.Local));
        return (from, from.AddDays(1));
    }
}
