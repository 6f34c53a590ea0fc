namespace Torritix.TechHub.Plugins.SystemNotification;

/// <summary>
/// Hands out listeners for the events that the system reports (Torritix.TechHub.Plugins.SystemNotification.Events).
/// </summary>
public interface ISystemNotificationSupport
{
    /// <summary>
    /// A listener that calls the handler with each event of type TEvent that the user argument (the event's own
    /// UserArgument, or null for all) accepts, once it runs.
    /// </summary>
    IEventListener GetEventListener<TEvent>(Action<TEvent> handler, object userArgument = null) where TEvent : class;
}

/// <summary>
/// One subscription to an event type; disposing it ends the subscription.
/// </summary>
public interface IEventListener : IDisposable
{
    /// <summary>
    /// Starts delivering events to the handler.
    /// </summary>
    Task RunAsync();

    /// <summary>
    /// Holds each event back for the interval before it reaches the handler.
    /// </summary>
    void SetDelayInterval(TimeSpan delay);
}
