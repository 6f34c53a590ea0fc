/*
 * Adapts a WPF Dispatcher to IDispatcherWrapper, so callers can queue an action on the
 * dispatcher's thread and await it.
 */
using SeamlessKVM.Utils;

namespace AuthHandlers;
internal class DispatcherWrapper : IDispatcherWrapper
{
    private System.Windows.Threading.Dispatcher _dispatcher;

    public DispatcherWrapper(System.Windows.Threading.Dispatcher dispatcher)
    {
        if (dispatcher == null)
        {
            throw new System.ArgumentNullException("dispatcher");
        }

        _dispatcher = dispatcher;
    }

    public System.Threading.Tasks.Task InvokeAsync(System.Action callback)
    {
        // The returned Task completes once the callback has run on the dispatcher thread.
        return _dispatcher.InvokeAsync(callback).Task;
    }
}
