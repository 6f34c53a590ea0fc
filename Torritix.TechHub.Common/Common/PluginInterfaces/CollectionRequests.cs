using Torritix.TechHub.Sdk.Common.Identifiers;

namespace Torritix.TechHub.Common.PluginInterfaces.Instrumentation;

/// <summary>
/// Why a datatype is collected: on its schedule, on demand, or because an event reported a new value.
/// </summary>
public enum CollectionReason
{
    Default,
    OnDemand,
    EventBased,
}

/// <summary>
/// A client's request to collect a datatype: every <see cref="Interval"/> for <see cref="Duration"/> when scheduled.
/// </summary>
public class CollectionRequestData
{
    public ClientAppId ClientAppId { get; init; }

    public DatatypeId DatatypeId { get; init; }

    public ItemId ItemId { get; init; } = ItemId.All;

    public CollectionRequestId RequestId { get; init; } = CollectionRequestId.New();

    public DateTimeOffset Received { get; init; } = DateTimeOffset.UtcNow;

    public DateTimeOffset Expires { get; init; }

    public TimeSpan Interval { get; init; }

    public TimeSpan Duration { get; init; }

    public CollectionReason Reason { get; init; }
}

public interface ICollectionRequest
{
    ClientAppId ClientAppId { get; }

    DatatypeId DatatypeId { get; }

    ItemId ItemId { get; }

    CollectionRequestId RequestId { get; }

    TimeSpan Interval { get; }

    TimeSpan Duration { get; }

    CollectionReason Reason { get; }
}
