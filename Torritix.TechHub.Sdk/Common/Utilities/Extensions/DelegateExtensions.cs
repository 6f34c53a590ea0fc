namespace Torritix.TechHub.Sdk.Common.Utilities.Extensions;

public static class DelegateExtensions
{
    /// <summary>
    /// Calls every handler of the delegate with the arguments and gives the result of the last one that returned; an
    /// exception of one handler stops neither the others nor the caller.
    /// </summary>
    public static TResult SafeInvoke<TResult>(this Delegate handler, params object[] args)
    {
        TResult result = default;
        foreach (var single in handler?.GetInvocationList() ?? [])
        {
            try
            {
                result = (TResult)single.DynamicInvoke(args);
            }
            catch (Exception)
            {
                // A failing subscriber is its own concern.
            }
        }

        return result;
    }
}
