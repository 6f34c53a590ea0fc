using System.Collections.Concurrent;
using System.Reflection;
using Torritix.TechHub.Common.PluginInterfaces.Commodity;
using Torritix.TechHub.Common.Utilities.Helpers;
using Torritix.TechHub.Sdk.Common;
using Torritix.TechHub.Sdk.Common.Identifiers;
using Torritix.TechHub.Sdk.Common.Utilities.Extensions;
using Torritix.TechHub.Sdk.Common.Utilities.Helpers;
using Torritix.TechHub.Sdk.Common.Utilities.Logging;
using Torritix.TechHub.Sdk.Exceptions;
using Newtonsoft.Json.Linq;
using ArgumentNullException = System.ArgumentNullException;
using EventHandler = System.EventHandler;

namespace Torritix.TechHub.Commodity;

/// <summary>
/// Provides a typed client for interacting with a commodity interface through dynamic method interception and event
/// forwarding.
/// </summary>
/// <remarks>CommodityClientProxy enables consumers to invoke methods and subscribe to events on a remote or
/// abstracted commodity interface using familiar .NET event and method semantics. All interface methods must
/// conform to the expected naming and parameter conventions for event accessors (add/remove). The proxy is typically
/// used to decouple client code from the underlying commodity communication mechanism, allowing for testable and
/// maintainable integration with commodity-based systems.</remarks>
/// <typeparam name="T">The commodity interface type to be proxied. Must derive from <see cref="ICommodity"/>.</typeparam>
internal class CommodityClientProxy<T> : DispatchProxy, ICommodityMemberSupport
    where T : class, ICommodity
{
    /// <summary>
    /// Assigned by Wrap right after the proxy is created; the parameterless constructor leaves it
    /// null until then.
    /// </summary>
    DebugEx DebugEx = null!;
    IDtpLog Log { get; set; } = null!;
    ItemId ItemId { get; set; }
    IClientRequestHandler RequestHandler { get; set; } = null!;
    ClientAppId ClientAppId { get; set; }

    CommodityInterfaceId CommodityInterfaceId { get; set; }
    CancellationToken CancellationToken { get; set; }

    /// <summary>
    /// Only support get_, set_, add add_, and remove_ for the properties and events
    /// </summary>
    private readonly IEnumerable<string> SupportedMethodPrefix =
        new[]
        {
            "get_",
            "set_",
            "add_",
            "remove_"
        };

    /// <summary>
    /// Keyed by the accessor method name, such as get_Speed or add_Changed, which is the name
    /// Invoke receives from DispatchProxy.
    /// </summary>
    private readonly Dictionary<string, CommodityMember> MethodNameToCommodityMember = new();

    /// <summary>
    /// Guards writes to _observers; subscribe and unsubscribe calls can arrive on different
    /// threads.
    /// </summary>
    private readonly SemaphoreSlim _observersAccess = new (1, 1);
    /// <summary>
    /// One entry per service subscription, with the caller's delegate, so the same event can appear
    /// under several subscription ids.
    /// </summary>
    private readonly Dictionary<CommodityEventSubscriptionId, (string EventName, CommodityObserver Observer, Delegate? Handler)> _observers = new ();
    
    private readonly string InterfaceName = typeof(T).Name;
    
    
    /// <summary>
    /// Discover and populate CommodityMember which includes method name, method kind and event argument type T
    /// </summary>
    public CommodityClientProxy()
    {
        Type type = typeof(T);
        // The base ICommodity declares no members of its own to map, so the member table stays
        // empty.
        if (type == typeof(ICommodity))
        {
            return;
        }

        GetAndSetMembersToInterface(type);
        foreach (var inheritedType in type.GetInterfaces())
        {
            if (!inheritedType.IsAssignableFrom(typeof(ICommodity)))
            {
                GetAndSetMembersToInterface(inheritedType);
            }
        }

        return;

        void GetAndSetMembersToInterface(Type interfaceType)
        {
            // GetMembers on an interface returns only the members it declares itself, not those of
            // interfaces it inherits.
            var members = interfaceType.GetMembers();
            foreach (var memberInfo in members)
            {
                switch (memberInfo.MemberType)
                {
                    case MemberTypes.Method:
                        if (SupportedMethodPrefix.Any(p => memberInfo.Name.StartsWith(p)))
                        {
                            // TryAdd keeps the first entry when a name repeats instead of
                            // throwing.
                            MethodNameToCommodityMember.TryAdd(memberInfo.Name,
                                CreateCommodityMember(interfaceType, memberInfo));
                            continue;
                        }

                        // Falls through to the throw below, so any ordinary method rejects the
                        // whole interface at construction time.
                        break;
                    case MemberTypes.Event:
                        // Events and properties are reached through their add_/remove_/get_/set_
                        // accessors, which are listed as methods.
                        continue;
                    case MemberTypes.Property:
                        continue;
                }

                throw new NotSupportedException(
                    $"The {memberInfo.MemberType} from {interfaceType.Name}.{memberInfo.Name}  is not supported.");
            }
        }

        MemberKind GetMemberKind(MemberInfo memberInfo)
        {
            // Takes the text before the first underscore, so get_Speed gives "get".
            var prefix = memberInfo.Name[..memberInfo.Name.IndexOf('_')];
            return prefix switch
            {
                "get" => MemberKind.Get,
                "set" => MemberKind.Set,
                "add" => MemberKind.Add,
                "remove" => MemberKind.Remove,
                _ => throw new NotSupportedException()
            };
        }

        string GetMemberName(MemberInfo memberInfo)
        {
            var prefixUnDto = memberInfo.Name.IndexOf('_');
            // Strips only the first prefix: "get_Max_Speed" gives "Max_Speed"; a name ending in
            // '_' is kept whole.
            return prefixUnDto > 0 && prefixUnDto != memberInfo.Name.Length - 1
                ? memberInfo.Name[(prefixUnDto + 1)..]
                : memberInfo.Name;
        }

        Type GetArgumentOrReturnType(MethodInfo mi)
        {
            var miName = mi.Name;
            if (miName.StartsWith("get_"))
            {
                return mi.ReturnType;
            }

            var arguments = mi.GetParameters();
            // Setters and event accessors must take exactly one parameter.
            if (arguments.Length != 1)
            {
                throw new NotSupportedException();
            }

            var argument = arguments[0].ParameterType;

            if (miName.StartsWith("add_") || miName.StartsWith("remove_"))
            {
                // Only the generic EventHandler<T> form is accepted; a plain EventHandler is not
                // generic, so GetGenericTypeDefinition throws on it.
                if (argument.GetGenericTypeDefinition() != typeof(EventHandler<>))
                {
                    throw new NotSupportedException("The generic type of the event handler must be EventHandler.");
                }

                if (!argument.GetGenericArguments().First().IsAssignableTo(typeof(EventArgs)))
                {
                    throw new NotSupportedException("The EventHandler<T> generic argument type must be assignable to EventArgs.");
                }
            }

            return argument;
        }

        CommodityMember CreateCommodityMember(Type interfaceType, MemberInfo memberInfo) =>
            new(GetMemberName(memberInfo), GetMemberKind(memberInfo), interfaceType,
                GetArgumentOrReturnType((MethodInfo)memberInfo));
    }

    /// <summary>
    /// Returns CommodityInterfaceId for a Commodity interface
    /// </summary>
    /// <param name="type"></param>
    /// <returns></returns>
    /// <exception cref="DtpException"></exception>
    private static CommodityInterfaceAttribute RetrieveCommodityId(Type type)
        =>  (CommodityInterfaceAttribute)type.GetCustomAttribute(typeof(CommodityInterfaceAttribute)) ??
                 throw new DtpException($"{type} must be decorated with {nameof(CommodityInterfaceAttribute)}");

    /// <summary>
    /// Created the object of Commodity Interface.  New request will be sent through Dcf Client with default timeout
    /// </summary>
    /// <param name="log">The logger </param>
    /// <param name="requestHandler">The object handling all the Request between Client and Service</param>
    /// <param name="itemId">The interface id of the Commodity</param>
    /// <param name="clientAppId">The id of this Client app</param>
    /// <param name="ct">The user can cancelled the request with the given token.  Will be linked with the Default Linked Token timeout</param>
    /// <returns></returns>
    public static T Wrap(IDtpLog log, IClientRequestHandler requestHandler, ItemId itemId, ClientAppId clientAppId, CancellationToken ct)
    {
        // A proxy addresses one item; a wildcard item id is rejected before any state is set.
        if (itemId.IsAll)
        {
            throw new ArgumentException("A Commodity Interface is for a specific item, not all of them.");
        }

        // DispatchProxy.Create runs the constructor, which builds the member table and may throw
        // NotSupportedException for a bad interface.
        var commodityClientProxy = (Create<T,  CommodityClientProxy<T>>() as CommodityClientProxy<T>)!;
        commodityClientProxy.Log = log;
        commodityClientProxy.DebugEx = new DebugEx(log);
        commodityClientProxy.RequestHandler = requestHandler;
        commodityClientProxy.ClientAppId = clientAppId;
        commodityClientProxy.ItemId = itemId;
        // Throws DtpException when T lacks CommodityInterfaceAttribute, so Wrap fails before
        // returning a half-configured proxy.
        commodityClientProxy.CommodityInterfaceId = RetrieveCommodityId(typeof(T)).InterfaceId;
        // Every request from this proxy uses this token; the overload below passes
        // CancellationToken.None.
        commodityClientProxy.CancellationToken = ct;

        return commodityClientProxy as T;
    }

    public static T Wrap(IDtpLog log, IClientRequestHandler requestHandler, ItemId itemId, ClientAppId clientAppId)
    {
        return Wrap(log, requestHandler, itemId, clientAppId, CancellationToken.None);
    }

    /// <summary>
    /// Implementation of the interface method of Commodity Client.  The method with be proxy (forward) to the Commodity
    /// service
    /// </summary>
    /// <param name="methodInfo">The method information to be invoked</param>
    /// <param name="args">The arguments to be applied for the method</param>
    /// <returns></returns>
    protected override object? Invoke(MethodInfo? methodInfo, object?[]? args)
    {
        ArgumentNullException.ThrowIfNull(methodInfo);

        var methodName = methodInfo.Name;

        // ItemId and InterfaceId are answered locally without a round trip, and they take
        // precedence over the member table.
        if (ProcessProxyAdditionMethods(methodName) is { } value)
        {
            return value;
        }

        if (!MethodNameToCommodityMember.TryGetValue(methodName, out var member))
        {
            throw new NotSupportedException($"Member {methodName} is not supported.");
        }

        try
        {
            // Failures inside the handlers are logged and rethrown as DtpException, so callers see
            // only the message and not the inner exception.
            return member.Kind switch
            {
                MemberKind.Get => ProcessGet(member),
                MemberKind.Set => ProcessSet(member),
                MemberKind.Add => ProcessAdd(member),
                MemberKind.Remove => ProcessRemove(member),
                _ => throw new NotSupportedException($"Unknown {member.Kind} member kind value.")
            };
        }
        catch (Exception ex)
        {
            var errMessage = $"{member.Name} operation failed";
            Log.Error(errMessage).Debug(ex);
            throw new DtpException(errMessage);
        }

        object? ProcessProxyAdditionMethods(string name) => name switch
        {
            "get_" + nameof(ItemId) => ItemId,
            "get_InterfaceId" => CommodityInterfaceId,
            _ => null
        };

        object? ProcessGet(CommodityMember member)
        {
            // A null args also fails this test, because null != 0.
            if (args?.Length != 0)
            {
                throw new NotSupportedException(InterfaceName + "." + member.Name + " must be assigned a single value");
            }

            // Blocks the caller until the async request completes, because property accessors are
            // synchronous.
            var value = RequestHandler.GetPropertyAsync(ClientAppId, CommodityInterfaceId, ItemId, member.Name,
                CancellationToken).Synchronize();

            return ConvertValue(member.ParameterOrReturnType, value);
        }

        object? ProcessSet(CommodityMember member)
        {
            if (args?.Length != 1)
            {
                throw new NotSupportedException(InterfaceName + "." + member.Name + " must be assigned a single value");
            }

            RequestHandler.SetPropertyAsync(ClientAppId, CommodityInterfaceId, ItemId, member.Name,
                args[0]!, CancellationToken).Synchronize();

            return null;
        }

        object? ProcessAdd(CommodityMember member)
        {
            if (args?.Length != 1 || args is null)
            {
                throw new NotSupportedException(InterfaceName + "." + member.Name + " must be added a single valid delegate");
            }
            var eventHandler = args[0] as Delegate;
            // The caller's delegate is wrapped; the observer passes the proxy as sender, but this
            // wrapper calls the handler with a null sender.
            var observer = new CommodityObserver((ICommodity)this, member.Name,
                (ss, args) => { eventHandler.SafeInvoke<object>(null, args); },
                Log);

            // The subscription id comes from the service and is the key needed later to
            // unsubscribe.
            var subscriptionId = RequestHandler
                .SubscribeAsync(ClientAppId, CommodityInterfaceId, ItemId, member.Name, observer,
                    CancellationToken)
                .Synchronize();
                
            using (_observersAccess.DisposableWait(CancellationToken.None))
            {
                _ = _observers.TryAdd(subscriptionId, (member.Name, observer, eventHandler));
            }

            return null;
        }

        object? ProcessRemove(CommodityMember member)
        {
            if (args?.Length != 1 || args[0] is null)
            {
                throw new NotSupportedException(InterfaceName + "." + member.Name + " must be removed a single value");
            }

            try
            {
                // Matches by event name and by handler, so the subscription made with the passed
                // delegate is removed. With no matching subscription, First throws and the catch
                // reports a DtpException.
                var subscriptionId = _observers.First(o=> o.Value.EventName == member.Name
                    && Equals(o.Value.Handler, args[0])).Key;

                RequestHandler
                    .UnsubscribeAsync(ClientAppId, CommodityInterfaceId, ItemId, subscriptionId, CancellationToken)
                    .Synchronize();
                // The local entry is dropped only after the service confirms the unsubscribe.
                using (_observersAccess.DisposableWait(CancellationToken.None))
                {
                    _ = _observers.Remove(subscriptionId);
                }

                return null;
            }
            catch (Exception ex)
            {
                var errMessage = $"While unsubscribing to the {InterfaceName}.{member.Name} event";
                Log.Debug(ex, errMessage);
                throw new DtpException(errMessage);
            }
        }
    }

    public async Task<bool> IsPropertySupportedAsync(string name)
        => await this.RequestHandler.IsOperationSupportedAsync(this.ClientAppId, this.CommodityInterfaceId, this.ItemId, CommodityOperation.GetProperty , name, this.CancellationToken);
    
    public async Task<bool> IsEventSupportedAsync(string @event)
        => await this.RequestHandler.IsOperationSupportedAsync(this.ClientAppId, this.CommodityInterfaceId, this.ItemId, CommodityOperation.Subscribe , @event, this.CancellationToken);
    
    
    /// <summary>
    /// Maps a service value to the declared type: null stays null, and Nullable&lt;X&gt; converts
    /// as X.
    /// </summary>
    internal static object? ConvertValue(Type parameterType, object? value)
    {
        if (value == null)
        {
            return null;
        }

        // https://stackoverflow.com/questions/2344725/how-to-check-if-type-is-a-nullable-type-c
        var nullableUnderlyingType = Nullable.GetUnderlyingType(parameterType);
        if (nullableUnderlyingType != null)
        {
            return ConvertValue(nullableUnderlyingType, value);
        }

        if (parameterType.IsEnum)
        {
            // Enum and TimeSpan values are expected as strings; any other runtime type makes the
            // cast throw InvalidCastException.
            return Enum.Parse(parameterType, (string)value);
        }

        if (parameterType == typeof(TimeSpan))
        {
            return TimeSpan.Parse((string)value);
        }
        
        if (parameterType == typeof(string))
        {
            return (string)value;
        }

        if (value.GetType() == typeof(JArray))
        {
            // Calls JArray.ToObject<T>() through reflection with T set to the declared type, for
            // example List<int>.
            return value.GetType()?.
                GetMethod(nameof(JArray.ToObject), Type.EmptyTypes)?.
                MakeGenericMethod(parameterType)?.
                Invoke(value, null);
        }

        if (value is JObject jObject)
        {
            return jObject?.ToObject(parameterType);
        }

        // When parameterType is byte[], and value is a string, we assume that the string is base64, and return bytes
        if (parameterType == typeof(byte[]) && value is string valueString)
        {
            // A string bound for byte[] is read as base64, so "AQID" becomes {1, 2, 3}.
            return Convert.FromBase64String(valueString);
        }
      


        // Covers primitives, for example a long 5 to an int 5; the value must implement
        // IConvertible.
        return Convert.ChangeType(value, parameterType);
    }
}
