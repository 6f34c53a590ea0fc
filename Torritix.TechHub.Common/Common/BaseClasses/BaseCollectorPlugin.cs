using System.Reflection;
using Torritix.Client.Framework.Interfaces;
using Torritix.TechHub.Common.Attributes;
using Torritix.TechHub.Common.PluginInterfaces.Instrumentation;
using Torritix.TechHub.Sdk.Common.Identifiers;
using Torritix.TechHub.Sdk.Common.Utilities.Helpers;
using Torritix.TechHub.Sdk.Common.Utilities.Logging;

namespace Torritix.TechHub.Common.Utilities.BaseClasses;

/// <summary>
/// Holds the attribute of collector methods, so a collector names it plainly or as <c>BaseCollector.CollectionMethod</c>.
/// </summary>
public abstract class BaseCollector(IAgent agent, string logId) : BaseAgentPlugin(agent, logId)
{
    /// <summary>
    /// Marks a collector method that returns the items of one datatype:
    /// <c>List&lt;CollectionDatatypeItem&lt;T&gt;&gt; M(ItemId, CancellationToken)</c>.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = false, Inherited = true)]
    public class CollectionMethodAttribute : Attribute;
}

/// <summary>
/// Base of the collector plugins. A request to collect a datatype for an item runs the plugin's
/// <see cref="CollectionMethodAttribute"/> method that returns that datatype's items; <see cref="ActivateAttribute"/> and
/// <see cref="DeactivateAttribute"/> methods start and stop the collection of event datatypes.
/// </summary>
public abstract class BaseCollectorPlugin : BaseCollector, ICollector
{
    private readonly IReadOnlyList<(MethodInfo Method, Type Datatype, DatatypeId DatatypeId)> _collectionMethods;

    protected IDtpLog _log;

    /// <summary>
    /// The agent that created the collector; its constructor keeps it here.
    /// </summary>
    protected IAgent _agent;

    protected BaseCollectorPlugin(string logId) : base(null, logId)
    {
        _log = DtpLog.Create(logId);
        DebugEx = new DebugEx(_log);
        _collectionMethods = PluginMethods.Find<CollectionMethodAttribute>(GetType())
            .Select(m => (m.Method, Datatype: PluginMethods.ItemDatatype(m.Method.ReturnType, typeof(CollectionDatatypeItem<>))))
            .Where(m => m.Datatype != null)
            .Select(m => (m.Method, m.Datatype, PluginMethods.DatatypeIdOf(m.Datatype)))
            .ToList();
    }

    protected DebugEx DebugEx { get; }

    public event EventHandler<DatatypeValueChangedArg> DatatypeValueChanged;

    public IEnumerable<DatatypeId> SupportedDatatypes => _collectionMethods.Select(m => m.DatatypeId).Where(id => id != null);

    public virtual void OnStart()
    {
    }

    public virtual void OnStop()
    {
    }

    protected override void OnPluginStarting() => OnStart();

    protected override void OnPluginStopping() => OnStop();

    /// <summary>
    /// Tells the host that a datatype has a new value to collect.
    /// </summary>
    protected void OnDatatypeValueChanged(DatatypeValueChangedArg arg) => DatatypeValueChanged?.Invoke(this, arg);

    public async Task<IEnumerable<ICollectionDatatypeItem>> CollectAsync(DatatypeId datatypeId, ItemId itemId, CancellationToken ct)
    {
        var (method, datatype, _) = _collectionMethods.FirstOrDefault(m => m.DatatypeId != null && m.DatatypeId == datatypeId);
        if (method == null)
        {
            throw new NotSupportedException($"{GetType().Name} does not collect datatype {datatypeId}");
        }

        var result = await PluginMethods.InvokeAsync(this, method, itemId ?? ItemId.All, ct).ConfigureAwait(false);
        var items = ((System.Collections.IEnumerable)result ?? Array.Empty<object>()).Cast<ICollectionDatatypeItem>().ToList();
        var (pluginId, pluginVersion) = PluginMethods.Identity(GetType());
        foreach (var item in items)
        {
            item.PluginId ??= pluginId;
            item.PluginVersion ??= pluginVersion;
        }

        return items;
    }

    public Task ActivateAsync(DatatypeId datatypeId, CancellationToken ct) => RunActivationAsync<ActivateAttribute>(datatypeId, a => a.Datatype, ct);

    public Task DeactivateAsync(DatatypeId datatypeId, CancellationToken ct) => RunActivationAsync<DeactivateAttribute>(datatypeId, a => a.Datatype, ct);

    private async Task RunActivationAsync<T>(DatatypeId datatypeId, Func<T, Type> datatypeOf, CancellationToken ct) where T : Attribute
    {
        foreach (var (method, _) in PluginMethods.Find<T>(GetType()).Where(m => PluginMethods.DatatypeIdOf(datatypeOf(m.Attribute)) == datatypeId))
        {
            await PluginMethods.InvokeAsync(this, method, ct).ConfigureAwait(false);
        }
    }
}
