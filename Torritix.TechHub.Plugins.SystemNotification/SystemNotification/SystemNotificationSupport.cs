using System.Reflection;
using Torritix.Client.Framework.Interfaces;
using Torritix.TechHub.Common.Attributes;

namespace Torritix.TechHub.Plugins.SystemNotification;

/// <summary>
/// The system-notification support plugin: finds the default provider of each event type in its assembly, starts it
/// while a listener of that type runs, and hands the provider's events to the listeners.
/// </summary>
[DtpPlugin(Id, "System Notification Support Plugin", "Delivers the events that the system reports")]
public class SystemNotificationSupport : BaseAgentPlugin, ISystemNotificationSupport
{
    public const string Id = "{b06f1a67-adc4-44e2-9cb8-d178e3d5f0c5}";

    private readonly object _sync = new();
    private readonly Dictionary<Type, Func<IEventNotificationProvider>> _providerFactories;
    private readonly Dictionary<Type, IEventNotificationProvider> _activeProviders = new();
    private readonly List<IEventListenerSink> _listeners = new();

    public SystemNotificationSupport(IAgent agent) : this(agent, typeof(SystemNotificationSupport).Assembly.GetTypes())
    {
    }

    internal SystemNotificationSupport(IAgent agent, IEnumerable<Type> providerTypes) : base(agent, "SysNotify")
    {
        _providerFactories = providerTypes
            .Where(t => !t.IsAbstract && t.GetCustomAttribute<DefaultProviderAttribute>() != null
                        && EventTypeOf(t) != null && t.GetConstructor(Type.EmptyTypes) != null)
            .Select(t => (Type: t, Event: EventTypeOf(t)))
            .GroupBy(p => p.Event)
            .ToDictionary(g => g.Key, g => (Func<IEventNotificationProvider>)(() => (IEventNotificationProvider)Activator.CreateInstance(g.First().Type)));
    }

    /// <summary>
    /// The event type T of a provider that derives from BaseEventNotificationProvider&lt;T&gt;.
    /// </summary>
    private static Type EventTypeOf(Type providerType)
    {
        for (var type = providerType; type != null; type = type.BaseType)
        {
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(BaseEventNotificationProvider<>))
            {
                return type.GetGenericArguments()[0];
            }
        }

        return null;
    }

    public IEventListener GetEventListener<TEvent>(Action<TEvent> handler, object userArgument = null) where TEvent : class
    {
        ArgumentNullException.ThrowIfNull(handler);
        if (!_providerFactories.ContainsKey(typeof(TEvent)))
        {
            throw new NotSupportedException($"no provider of {typeof(TEvent).Name}");
        }

        return new EventListener<TEvent>(this, handler, userArgument);
    }

    internal void Start(IEventListenerSink listener)
    {
        lock (_sync)
        {
            if (!_activeProviders.ContainsKey(listener.EventType))
            {
                var provider = _providerFactories[listener.EventType]();
                provider.EventDelivered += Deliver;
                provider.Activate();
                _activeProviders[listener.EventType] = provider;
            }

            _listeners.Add(listener);
        }
    }

    internal void Stop(IEventListenerSink listener)
    {
        lock (_sync)
        {
            if (!_listeners.Remove(listener) || _listeners.Any(l => l.EventType == listener.EventType))
            {
                return;
            }

            if (_activeProviders.Remove(listener.EventType, out var provider))
            {
                provider.Deactivate();
                provider.EventDelivered -= Deliver;
                provider.OnStop();
            }
        }
    }

    private void Deliver(object sender, object @event)
    {
        IEventListenerSink[] listeners;
        lock (_sync)
        {
            listeners = _listeners.Where(l => l.EventType == @event.GetType()).ToArray();
        }

        foreach (var listener in listeners)
        {
            listener.Deliver(@event);
        }
    }

    protected override void OnPluginStopping()
    {
        lock (_sync)
        {
            foreach (var listener in _listeners.ToList())
            {
                Stop(listener);
            }
        }
    }
}
