using System.Collections.Concurrent;
using System.Reflection;
using Newtonsoft.Json.Linq;
using Torritix.Client.Framework.Interfaces;
using Torritix.TechHub.Commodity;
using Torritix.TechHub.Common.PluginInterfaces.Commodity;
using Torritix.TechHub.Sdk.Common.Identifiers;
using Torritix.TechHub.Sdk.Common.Utilities.Helpers;
using Torritix.TechHub.Sdk.Common.Utilities.Logging;

namespace Torritix.TechHub.Common.Utilities.BaseClasses;

/// <summary>
/// Holds the attributes of commodity support plugins, so a plugin names them plainly.
/// </summary>
public abstract class BaseCommoditySupport(IAgent agent, string logId) : BaseAgentPlugin(agent, logId)
{
    /// <summary>
    /// Marks the method that serves one operation on one member of a commodity interface.
    /// Get: <c>Task&lt;T&gt; M(ItemId, CancellationToken)</c>; Set: <c>Task M(ItemId, T, CancellationToken)</c>;
    /// Subscribe: <c>Task&lt;CommodityEventSubscriptionId&gt; M(ItemId, IObserver&lt;EventArgs&gt;, CancellationToken)</c>;
    /// Unsubscribe: <c>Task M(CommodityEventSubscriptionId, CancellationToken)</c>.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = true, Inherited = true)]
    public class CommoditySupportAttribute(Type commodityInterface, CommodityOperation operation, string memberName) : Attribute
    {
        public Type CommodityInterface { get; } = commodityInterface;

        public CommodityOperation Operation { get; } = operation;

        public string MemberName { get; } = memberName;

        /// <summary>
        /// Whether calls may run at the same time as others; otherwise the plugin serves them one at a time.
        /// </summary>
        public bool AllowConcurrentCalls { get; set; }
    }

    /// <summary>
    /// Marks the method that lists the items of a commodity interface: <c>Task&lt;IEnumerable&lt;ItemId&gt;&gt; M(CancellationToken)</c>.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = true, Inherited = true)]
    public class ItemEnumeratorAttribute(Type commodityInterface) : Attribute
    {
        public Type CommodityInterface { get; } = commodityInterface;

        public bool AllowConcurrentCalls { get; set; }
    }

    /// <summary>
    /// Marks the method that tells whether an item supports an operation on a member:
    /// <c>ValueTask&lt;bool&gt; M(ItemId, string, CommodityOperation, CancellationToken)</c>.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = true, Inherited = true)]
    public class OperationSupportCheckerAttribute(Type commodityInterface) : Attribute
    {
        public Type CommodityInterface { get; } = commodityInterface;

        public bool AllowConcurrentCalls { get; set; }
    }
}

/// <summary>
/// Base of the commodity support plugins. Get, set, subscribe and unsubscribe on a member of a commodity interface
/// run the plugin's method marked <see cref="BaseCommoditySupport.CommoditySupportAttribute"/> for that interface,
/// operation and member; <see cref="BaseCommoditySupport.ItemEnumeratorAttribute"/> lists the items and
/// <see cref="BaseCommoditySupport.OperationSupportCheckerAttribute"/> tells what an item supports. Calls of methods
/// that do not allow concurrent calls run one at a time.
/// </summary>
public abstract class BaseCommoditySupportPlugin : BaseCommoditySupport, ICommoditySupport
{
    private readonly Dictionary<(CommodityInterfaceId, CommodityOperation, string), (MethodInfo Method, bool Concurrent)> _members = new();
    private readonly Dictionary<CommodityInterfaceId, (MethodInfo Method, bool Concurrent)> _enumerators = new();
    private readonly Dictionary<CommodityInterfaceId, (MethodInfo Method, bool Concurrent)> _checkers = new();
    private readonly ConcurrentDictionary<CommodityEventSubscriptionId, (CommodityInterfaceId Interface, string Member)> _subscriptions = new();
    private readonly SemaphoreSlim _serialCalls = new(1, 1);

    protected IDtpLog _log;

    protected BaseCommoditySupportPlugin(string logId) : base(null, logId)
    {
        _log = DtpLog.Create(logId);
        DebugEx = new DebugEx(_log);

        foreach (var (method, attribute) in PluginMethods.Find<CommoditySupportAttribute>(GetType()))
        {
            _members[(InterfaceId(attribute.CommodityInterface), attribute.Operation, attribute.MemberName)] = (method, attribute.AllowConcurrentCalls);
        }

        foreach (var (method, attribute) in PluginMethods.Find<ItemEnumeratorAttribute>(GetType()))
        {
            _enumerators[InterfaceId(attribute.CommodityInterface)] = (method, attribute.AllowConcurrentCalls);
        }

        foreach (var (method, attribute) in PluginMethods.Find<OperationSupportCheckerAttribute>(GetType()))
        {
            _checkers[InterfaceId(attribute.CommodityInterface)] = (method, attribute.AllowConcurrentCalls);
        }
    }

    protected DebugEx DebugEx { get; }

    public IEnumerable<CommodityInterfaceId> CommodityInterfaces =>
        _members.Keys.Select(k => k.Item1).Concat(_enumerators.Keys).Distinct();

    public virtual void OnStart()
    {
    }

    public virtual void OnStop()
    {
    }

    protected override void OnPluginStarting() => OnStart();

    protected override void OnPluginStopping() => OnStop();

    public async Task<IEnumerable<ItemId>> GetItemsAsync(CommodityInterfaceId commodityInterfaceId, CancellationToken ct) =>
        _enumerators.TryGetValue(commodityInterfaceId, out var enumerator)
            ? (IEnumerable<ItemId>)await CallAsync(enumerator, ct).ConfigureAwait(false) ?? []
            : [];

    public async Task<bool> IsOperationSupportedAsync(CommodityInterfaceId commodityInterfaceId, ItemId itemId,
        CommodityOperation operation, string memberName, CancellationToken ct)
    {
        if (!_members.ContainsKey((commodityInterfaceId, operation, memberName)))
        {
            return false;
        }

        return !_checkers.TryGetValue(commodityInterfaceId, out var checker)
            || (bool)await CallAsync(checker, itemId, memberName, operation, ct).ConfigureAwait(false);
    }

    public Task<object> GetPropertyAsync(CommodityInterfaceId commodityInterfaceId, ItemId itemId, string memberName, CancellationToken ct) =>
        CallAsync(Member(commodityInterfaceId, CommodityOperation.Get, memberName), itemId, ct);

    public Task SetPropertyAsync(CommodityInterfaceId commodityInterfaceId, ItemId itemId, string memberName, object value, CancellationToken ct)
    {
        var member = Member(commodityInterfaceId, CommodityOperation.Set, memberName);
        return CallAsync(member, itemId, ConvertValue(value, member.Method.GetParameters()[1].ParameterType), ct);
    }

    public async Task<CommodityEventSubscriptionId> SubscribeAsync(CommodityInterfaceId commodityInterfaceId, ItemId itemId,
        string memberName, IObserver<EventArgs> observer, CancellationToken ct)
    {
        var id = (CommodityEventSubscriptionId)await CallAsync(Member(commodityInterfaceId, CommodityOperation.Subscribe, memberName),
            itemId, observer, ct).ConfigureAwait(false);
        _subscriptions[id] = (commodityInterfaceId, memberName);
        return id;
    }

    public async Task UnsubscribeAsync(CommodityInterfaceId commodityInterfaceId, ItemId itemId,
        CommodityEventSubscriptionId subscriptionId, CancellationToken ct)
    {
        if (!_subscriptions.TryGetValue(subscriptionId, out var subscription))
        {
            throw new KeyNotFoundException($"Unknown subscription {subscriptionId}");
        }

        await CallAsync(Member(subscription.Interface, CommodityOperation.Unsubscribe, subscription.Member), subscriptionId, ct)
            .ConfigureAwait(false);
        _subscriptions.TryRemove(subscriptionId, out _);
    }

    private (MethodInfo Method, bool Concurrent) Member(CommodityInterfaceId commodityInterfaceId, CommodityOperation operation, string memberName) =>
        _members.TryGetValue((commodityInterfaceId, operation, memberName), out var member)
            ? member
            : throw new NotSupportedException($"{GetType().Name} does not support {operation} of {memberName} on {commodityInterfaceId}");

    private async Task<object> CallAsync((MethodInfo Method, bool Concurrent) target, params object[] args)
    {
        if (target.Concurrent)
        {
            return await PluginMethods.InvokeAsync(this, target.Method, args).ConfigureAwait(false);
        }

        await _serialCalls.WaitAsync((CancellationToken)args[^1]).ConfigureAwait(false);
        try
        {
            return await PluginMethods.InvokeAsync(this, target.Method, args).ConfigureAwait(false);
        }
        finally
        {
            _serialCalls.Release();
        }
    }

    /// <summary>
    /// A value set by a client arrives as it was sent (often as JSON); it is converted to the setter's type.
    /// </summary>
    private static object ConvertValue(object value, Type type) => value switch
    {
        null => null,
        _ when type.IsInstanceOfType(value) => value,
        JToken token => token.ToObject(type),
        _ => JToken.FromObject(value).ToObject(type),
    };

    private static CommodityInterfaceId InterfaceId(Type commodityInterface) =>
        CommodityInterfaceAttribute.GetInterfaceId(commodityInterface)
        ?? throw new InvalidOperationException($"{commodityInterface} must be decorated with {nameof(CommodityInterfaceAttribute)}");
}
