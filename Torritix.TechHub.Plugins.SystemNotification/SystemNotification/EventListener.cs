using Torritix.TechHub.Plugins.SystemNotification.Events;

namespace Torritix.TechHub.Plugins.SystemNotification;

internal interface IEventListenerSink
{
    Type EventType { get; }

    void Deliver(object @event);
}

/// <summary>
/// A listener of one event type: passes the events that its user argument accepts to the handler, after the delay.
/// </summary>
internal sealed class EventListener<TEvent>(SystemNotificationSupport support, Action<TEvent> handler, object userArgument)
    : IEventListener, IEventListenerSink where TEvent : class
{
    private TimeSpan _delay = TimeSpan.Zero;
    private bool _running;

    public Type EventType => typeof(TEvent);

    public Task RunAsync()
    {
        if (!_running)
        {
            _running = true;
            try
            {
                support.Start(this);
            }
            catch (Exception ex)
            {
                // A provider that can't start (no Windows message window, no event log) fails this listener only.
                _running = false;
                Shared.Log.Error($"{typeof(TEvent).Name}: the provider did not start: {ex.Message}").Debug(ex);
                return Task.FromException(ex);
            }
        }

        return Task.CompletedTask;
    }

    public void SetDelayInterval(TimeSpan delay) => _delay = delay;

    public void Deliver(object @event)
    {
        if (@event is not TEvent typed || !Accepts(typed))
        {
            return;
        }

        if (_delay > TimeSpan.Zero)
        {
            Task.Delay(_delay).ContinueWith(_ => { if (_running) handler(typed); });
        }
        else
        {
            handler(typed);
        }
    }

    private bool Accepts(TEvent @event) => (userArgument, @event) switch
    {
        (EventLogChangedEvent.UserArgument argument, EventLogChangedEvent e) => argument.Accepts(e),
        (DeviceChangeEvent.UserArgument argument, DeviceChangeEvent e) => argument.Accepts(e),
        _ => true,
    };

    public void Dispose()
    {
        if (_running)
        {
            _running = false;
            support.Stop(this);
        }
    }
}
