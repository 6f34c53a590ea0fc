/*
 * Receives serialized events for one subscription and replays them as .NET events. OnNext finds
 * the named EventArgs type among the loaded assemblies, deserializes the JSON into it, and calls
 * the stored handler with Sender as the sender. The client proxy builds one of these for each
 * added handler.
 */
using Torritix.TechHub.Common.PluginInterfaces.Commodity;
using Torritix.TechHub.Sdk.Common.Utilities.Extensions;
using Torritix.TechHub.Sdk.Common.Utilities.Logging;
using Newtonsoft.Json;

namespace Torritix.TechHub.Commodity;

/// <summary>
/// return a observable delegate to handle event 
/// </summary>
internal class CommodityObserver : IObserver<SerializedEventArgs>
{
    internal ICommodity Sender { get; init; }
    internal EventHandler<EventArgs> Handler { get; init; }
    internal string EventName { get; init; }
    internal IDtpLog Log { get; init; }

    internal CommodityObserver(ICommodity sender, string eventName, EventHandler<EventArgs> handler, IDtpLog log)
    {
        Sender = sender;
        EventName = eventName;
        Handler = handler;
        Log = log;
    }
  
    void IObserver<SerializedEventArgs>.OnCompleted()
    {
        throw new NotImplementedException();
    }

    void IObserver<SerializedEventArgs>.OnError(Exception error)
    {
        throw new NotImplementedException();
    }

    void IObserver<SerializedEventArgs>.OnNext(SerializedEventArgs value)
    {
        // The first loaded assembly that defines the full name wins; an unknown type, or one not
        // deriving from EventArgs, drops the event without logging.
        var type = AppDomain.CurrentDomain.GetAssemblies()
            .Select(assembly => assembly.GetType(value.FullyQualifiedName)).FirstOrDefault(t => t != null);
        if (type is null || !type.IsAssignableTo(typeof(EventArgs)))
        {
            return;
        }

        try
        {
            // A JSON mismatch lands in the catch and is logged as an error instead of reaching the
            // subscription source.
            var args = JsonConvert.DeserializeObject(value.SerializedJson, type);
            this.Handler.SafeInvoke<object>(this.Sender, args!);
            this.Log.Debug(
                $"deserialize {value.SerializedJson} to {value.FullyQualifiedName} successfully");
        }
        catch (Exception ex)
        {
            this.Log.Error(ex,
                $"Failed to deserialize {value.SerializedJson} to {value.FullyQualifiedName}");
        }
    }
}
