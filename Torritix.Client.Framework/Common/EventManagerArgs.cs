namespace Torritix.Client.Framework.Common;

/// <summary>
/// Arguments of an event raised through the agent's or console's event manager.
/// </summary>
public class EventManagerArgs : EventArgs
{
    public static new readonly EventManagerArgs Empty = new EventManagerArgs(null);

    public EventManagerArgs(object data)
    {
        Data = data;
    }

    public object Data { get; }
}
