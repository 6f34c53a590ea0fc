namespace Torritix.TechHub.Sdk.Common.Utilities.Extensions;

public static class EventHandlerAsyncExtensions
{
    /// <summary>
    /// Runs the handler; an exception it throws ends the returned task instead of reaching the
    /// caller's thread.
    /// </summary>
    public static Task SafeInvokeAsync<TEventArgs>(this EventHandler<TEventArgs> handler, object sender, TEventArgs eventArgs)
    {
        try
        {
            handler?.Invoke(sender, eventArgs);
            return Task.CompletedTask;
        }
        catch (Exception e)
        {
            return Task.FromException(e);
        }
    }
}
