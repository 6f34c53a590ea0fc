namespace Torritix.TechHub.Sdk.Common.Utilities.Extensions;

/// <summary>
/// Enumerable helpers of the SDK.
/// </summary>
public static class EnumerableExtensions
{
    /// <summary>
    /// Runs the action on each element, in order.
    /// </summary>
    public static void ForEach<T>(this IEnumerable<T> source, Action<T> action)
    {
        foreach (var item in source)
        {
            action(item);
        }
    }
}
