namespace Torritix.Client.Framework.Common.Extensions;

public static class EventHandlerExtensions
{
    /// <summary>
    /// Raises the event on the thread pool, each handler on its own; a handler's exception does not reach the caller.
    /// </summary>
    public static void AsyncFireAndForget<T>(this EventHandler<T> handler, object sender, T args, CancellationToken cancellationToken = default)
    {
        if (handler == null)
        {
            return;
        }
        foreach (EventHandler<T> single in handler.GetInvocationList())
        {
            _ = Task.Run(() =>
            {
                try
                {
                    single(sender, args);
                }
                catch (Exception)
                {
                }
            }, cancellationToken);
        }
    }
}
