using Torritix.TechHub.Sdk.Common.Utilities.Logging;
using Torritix.TechHub.Sdk.Enums;

namespace Torritix.TechHub.Plugins.SystemNotification;

/// <summary>
/// Marks the provider that the support plugin starts for its event type.
/// </summary>
[AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
public class DefaultProviderAttribute : Attribute;

/// <summary>
/// Names the process a provider runs in: the agent's own or a worker in the user's session.
/// </summary>
[AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
public class UserProcessAttribute(OperationMode mode) : Attribute
{
    public OperationMode Mode { get; } = mode;
}

/// <summary>
/// What the support plugin drives in a provider.
/// </summary>
internal interface IEventNotificationProvider
{
    event EventHandler<object> EventDelivered;

    void Activate();

    void Deactivate();

    void OnStop();
}

/// <summary>
/// Base of the providers of one event type. A provider in the user's session sends its findings as private messages to
/// its own instance beside the support plugin, which turns them into events; in one process the message goes straight
/// to <see cref="OnPrivateMessageReceived"/>.
/// </summary>
public abstract class BaseEventNotificationProvider<T> : IEventNotificationProvider where T : class
{
    public event EventHandler<object> EventDelivered;

    public abstract void Activate();

    public abstract void Deactivate();

    public virtual void OnPrivateMessageReceived(string message)
    {
    }

    protected void SendPrivateMessage(string message) => OnPrivateMessageReceived(message);

    protected void DeliverEvent(T @event) => EventDelivered?.Invoke(this, @event);

    public virtual void OnStop()
    {
    }
}

/// <summary>
/// What the providers share.
/// </summary>
public static class Shared
{
    public static IDtpLog Log { get; } = DtpLog.Create("SysNotify");
}
