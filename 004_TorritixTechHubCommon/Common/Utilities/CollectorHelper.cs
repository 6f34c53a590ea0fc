using Torritix.TechHub.Common.PluginInterfaces.Instrumentation;

namespace Torritix.TechHub.Common.Utilities;

public static class CollectorHelper
{
    /// <summary>
    /// Applies the states requested for the items' datatypes before they are stored. No datatype state change is
    /// requested in this build, so the items stay as collected.
    /// </summary>
    public static Task ApplyStateAsync(IEnumerable<ICollectionDatatypeItem> items, CancellationToken ct)
    {
        ArgumentNullException.ThrowIfNull(items);
        ct.ThrowIfCancellationRequested();
        return Task.CompletedTask;
    }
}
