using Torritix.TechHub.Sdk.Common.Identifiers;

namespace Torritix.TechHub.Platform.Common;

/// <summary>
/// What the orchestrator and the workflows do with a datatype.
/// </summary>
public enum ActionType
{
    Collection,
    Analytics,
    ComputedAlert,
    Transmission,
    CollectionMetadata,
    AnalyticsMetadata,
    ComputedAlertMetadata,
}

/// <summary>
/// When in the day an action runs.
/// </summary>
public enum ActionTime
{
    OnStartup,
    Midday,
    Midnight,
    Realtime,
}

public enum ActionPriority
{
    Low,
    Normal,
    High,
}

/// <summary>
/// One datatype (and item) that an action runs on.
/// </summary>
public record ActionElement(DatatypeId DatatypeId, ItemId ItemId);
