using System.Diagnostics.CodeAnalysis;
using System.Reflection;
using Torritix.TechHub.Common.PluginInterfaces.Analytics;

namespace Torritix.TechHub.Common;

/// <summary>
/// Compares 2 <see cref="IAnalysisDatatypeItem"/>s 
/// </summary>
/// <typeparam name="T">The type of the property being evaluated</typeparam>
public class AnalysisDatatypeItemComparer<T> : IEqualityComparer<IAnalysisDatatypeItem>
{
    private readonly MethodInfo _getter;

    /// <param name="property">The name of the property for comparison</param>
    public AnalysisDatatypeItemComparer(string property)
    {
        // Only properties declared on IAnalysisDatatypeItem itself are found, because lookup on an
        // interface type skips inherited interfaces.
        var propertyInfo = typeof(IAnalysisDatatypeItem).GetProperty(property);
        var getter = propertyInfo?.GetGetMethod();

        if (getter is null)
        {
            // Also thrown when the property exists but has no public getter.
            throw new ArgumentException($"Unknown property {property}");
        }

        _getter = getter;
    }

    /// <inheritdoc />
    public bool Equals(IAnalysisDatatypeItem? x, IAnalysisDatatypeItem? y)
    {
        // x and y must be non-null, and T must match the property's type, e.g. AnalysisId for
        // "AnalysisId", or the cast throws.
        var xValue = (T)_getter.Invoke(x, null)!;
        return xValue.Equals((T)_getter.Invoke(y, null)!);
    }

    /// <inheritdoc />
    public int GetHashCode([DisallowNull] IAnalysisDatatypeItem obj)
    {
        return ((T)_getter.Invoke(obj, null)!).GetHashCode();
    }
}
