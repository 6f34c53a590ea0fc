namespace Torritix.TechHub.Common.Utilities.Helpers;

/// <summary>
/// Counts measured values: how often each value occurs, and how many fall in a range of values.
/// </summary>
public static class NumericalMeasureHelper
{
    /// <summary>
    /// The measures of a set of values; <see cref="Distribution"/> maps each value to the times it occurs, ordered by value.
    /// </summary>
    public sealed record Statistics(IReadOnlyDictionary<double, int> Distribution);

    public static Statistics ComputeStatistics(IEnumerable<double> values)
    {
        var distribution = new SortedDictionary<double, int>();
        foreach (var value in values ?? [])
        {
            distribution[value] = distribution.GetValueOrDefault(value) + 1;
        }

        return new Statistics(distribution);
    }

    /// <summary>
    /// How many values lie between <paramref name="from"/> and <paramref name="to"/>, each end counted where asked.
    /// </summary>
    public static int SumInRange(IReadOnlyDictionary<double, int> distribution, double from, double to, bool includeFrom = true, bool includeTo = true) =>
        distribution.Where(x => (includeFrom ? x.Key >= from : x.Key > from) && (includeTo ? x.Key <= to : x.Key < to)).Sum(x => x.Value);

    /// <summary>
    /// How many values lie above <paramref name="threshold"/>.
    /// </summary>
    public static int SumOverRange(IReadOnlyDictionary<double, int> distribution, double threshold) =>
        distribution.Where(x => x.Key > threshold).Sum(x => x.Value);
}
