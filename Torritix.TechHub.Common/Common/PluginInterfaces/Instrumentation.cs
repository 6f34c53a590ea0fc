using Torritix.TechHub.Sdk.Common;
using Torritix.TechHub.Sdk.Common.Identifiers;

namespace Torritix.TechHub.Common.PluginInterfaces.Instrumentation;

/// <summary>
/// A collected item.
/// </summary>
public interface ICollectionDatatypeItem : IDatatypeItem
{
    CollectionId CollectionId { get; set; }

    TimeSpan Interval { get; set; }

    new string PluginId { get; set; }

    new string PluginVersion { get; set; }
}

/// <summary>
/// A plugin that collects datatypes: on request, and by telling when a datatype has a new value.
/// </summary>
public interface ICollector
{
    IEnumerable<DatatypeId> SupportedDatatypes { get; }

    event EventHandler<DatatypeValueChangedArg> DatatypeValueChanged;

    Task<IEnumerable<ICollectionDatatypeItem>> CollectAsync(DatatypeId datatypeId, ItemId itemId, CancellationToken ct);

    Task ActivateAsync(DatatypeId datatypeId, CancellationToken ct);

    Task DeactivateAsync(DatatypeId datatypeId, CancellationToken ct);
}
