namespace Torritix.TechHub.Sdk.Common.Identifiers;

/// <summary>
/// The item of a datatype: a named instance (a device, a log, ...), <see cref="All"/> for every item, or
/// <see cref="System"/> for the system itself.
/// </summary>
public sealed class ItemId(string value) : Identifier(value)
{
    public static ItemId All { get; } = new("*");

    public static ItemId System { get; } = new("System");

    public bool IsAll => Equals(All);

    public bool IsSpecific => !IsAll;
}

public sealed class DatatypeId(string value) : Identifier(value);

public sealed class ClientAppId(string value) : GuidIdentifier<ClientAppId>(value);

public sealed class TransmissionId(string value) : GuidIdentifier<TransmissionId>(value);

public sealed class WorkflowId(string value) : GuidIdentifier<WorkflowId>(value);

public sealed class BundleId(string value) : GuidIdentifier<BundleId>(value);

public sealed class CollectionRequestId(string value) : GuidIdentifier<CollectionRequestId>(value);

public sealed class CollectionId(string value) : GuidIdentifier<CollectionId>(value);

public sealed class AlertId(string value) : GuidIdentifier<AlertId>(value);

public sealed class AnalysisId(string value) : GuidIdentifier<AnalysisId>(value);

public sealed class OrchestratorId(string value) : GuidIdentifier<OrchestratorId>(value);

public sealed class DatatypeStateChangeRequestId(string value) : GuidIdentifier<DatatypeStateChangeRequestId>(value);

public sealed class CommodityEventSubscriptionId(string value) : GuidIdentifier<CommodityEventSubscriptionId>(value);

public sealed class CommodityInterfaceId(string value) : Identifier(value);
