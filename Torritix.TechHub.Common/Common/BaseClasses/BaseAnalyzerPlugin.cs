using System.Reflection;
using Google.Protobuf;
using Torritix.TechHub.Metadata;
using Torritix.TechHub.Sdk.Metadata;
using Torritix.Client.Framework.Interfaces;
using Torritix.TechHub.Common.PluginInterfaces.Analytics;
using Torritix.TechHub.Sdk.Common;
using Torritix.TechHub.Sdk.Common.Identifiers;
using Torritix.TechHub.Sdk.Common.Utilities.Helpers;
using Torritix.TechHub.Sdk.Common.Utilities.Logging;

namespace Torritix.TechHub.Common.Utilities.BaseClasses;

/// <summary>
/// Base of the plugins whose methods compute datatypes of the metadata kind TMetadata from collected samples.
/// </summary>
public abstract class BaseAnalyticsMethodRegistration<TMetadata>(IAgent agent, string logId) : BaseAgentPlugin(agent, logId)
    where TMetadata : IDatatypeMetadata
{
    /// <summary>
    /// A collected value handed to an analytics method: the value and when it was taken.
    /// </summary>
    public record CollectionSample<T>(T Data, DateTimeOffset Timestamp, ItemId ItemId) where T : class, IMessage<T>, new()
    {
        /// <summary>
        /// The time since the datatype's sample before it; null for the first.
        /// </summary>
        public TimeSpan? Interval { get; init; }
    }
}

/// <summary>
/// Holds the attributes of analyzers, so an analyzer names them plainly or as <c>BaseAnalyzer.AnalysisMethod</c>.
/// </summary>
public abstract class BaseAnalyzer(IAgent agent, string logId) : BaseAnalyticsMethodRegistration<AnalysisDatatypeMetadata>(agent, logId)
{
    /// <summary>
    /// Marks the method that computes an analysis datatype from its dependencies:
    /// <c>List&lt;AnalysisDatatypeItem&lt;T&gt;&gt; M(ItemId, DateTimeOffset from, DateTimeOffset to, TDependencies, CancellationToken)</c>.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = false, Inherited = true)]
    public class AnalysisMethodAttribute : Attribute;

    /// <summary>
    /// Marks the record whose constructor parameters, each <c>IEnumerable&lt;CollectionSample&lt;T&gt;&gt;</c>, receive
    /// the collected samples of the datatypes an analysis method depends on.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = true)]
    public class AnalysisDependenciesAttribute : Attribute;
}

/// <summary>
/// Base of the analyzer plugins. An analysis request for a datatype gathers the collected items it is given into
/// the <see cref="BaseAnalyzer.AnalysisDependenciesAttribute"/> record of the <see cref="BaseAnalyzer.AnalysisMethodAttribute"/>
/// method that returns that datatype, and runs the method.
/// </summary>
public abstract class BaseAnalyzerPlugin : BaseAnalyzer
{
    private readonly IReadOnlyList<(MethodInfo Method, DatatypeId DatatypeId)> _analysisMethods;

    protected IDtpLog _log;

    protected BaseAnalyzerPlugin(string logId) : base(null, logId)
    {
        _log = DtpLog.Create(logId);
        DebugEx = new DebugEx(_log);
        _analysisMethods = PluginMethods.Find<AnalysisMethodAttribute>(GetType())
            .Select(m => (m.Method, PluginMethods.DatatypeIdOf(PluginMethods.ItemDatatype(m.Method.ReturnType, typeof(AnalysisDatatypeItem<>)))))
            .ToList();
    }

    protected DebugEx DebugEx { get; }

    /// <summary>
    /// The analysis datatypes this plugin computes.
    /// </summary>
    public IEnumerable<DatatypeId> SupportedDatatypes => _analysisMethods.Select(m => m.DatatypeId).Where(id => id != null);

    public virtual void OnStart()
    {
    }

    public virtual void OnStop()
    {
    }

    protected override void OnPluginStarting() => OnStart();

    protected override void OnPluginStopping() => OnStop();

    /// <summary>
    /// Computes the analysis datatype for an item over a time range from the collected items of its dependencies.
    /// </summary>
    public async Task<IEnumerable<IAnalysisDatatypeItem>> AnalyzeAsync(DatatypeId analysisDatatypeId, ItemId itemId,
        DateTimeOffset fromTime, DateTimeOffset toTime, IEnumerable<IDatatypeItem> collectedItems, CancellationToken ct)
    {
        var method = _analysisMethods.FirstOrDefault(m => m.DatatypeId != null && m.DatatypeId == analysisDatatypeId).Method
            ?? throw new NotSupportedException($"{GetType().Name} does not compute datatype {analysisDatatypeId}");

        var parameters = method.GetParameters();
        var dependencies = GatherDependencies(parameters[3].ParameterType, collectedItems?.ToList() ?? []);
        var result = await PluginMethods.InvokeAsync(this, method, itemId ?? ItemId.All, fromTime, toTime, dependencies, ct)
            .ConfigureAwait(false);

        var items = ((System.Collections.IEnumerable)result ?? Array.Empty<object>()).Cast<IAnalysisDatatypeItem>().ToList();
        var (pluginId, pluginVersion) = PluginMethods.Identity(GetType());
        foreach (var item in items.OfType<DatatypeItem>())
        {
            item.PluginId ??= pluginId;
            item.PluginVersion ??= pluginVersion;
        }

        foreach (var item in items)
        {
            item.AnalysisId ??= AnalysisId.New();
        }

        return items;
    }

    /// <summary>
    /// Builds the dependencies record: each constructor parameter <c>IEnumerable&lt;CollectionSample&lt;T&gt;&gt;</c> gets the
    /// items of T's datatype, oldest first (an empty list when there are none).
    /// </summary>
    private static object GatherDependencies(Type recordType, IReadOnlyList<IDatatypeItem> collectedItems)
    {
        if (recordType.GetCustomAttribute<AnalysisDependenciesAttribute>() == null)
        {
            throw new InvalidOperationException($"{recordType.Name} is not marked with {nameof(AnalysisDependenciesAttribute)}");
        }

        var constructor = recordType.GetConstructors(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
            .OrderByDescending(c => c.GetParameters().Length)
            .First();

        var arguments = constructor.GetParameters().Select(parameter =>
        {
            var sampleType = parameter.ParameterType.IsGenericType ? parameter.ParameterType.GetGenericArguments()[0] : null;
            var datatype = sampleType != null ? PluginMethods.ItemDatatype(sampleType, typeof(CollectionSample<>)) : null;
            var datatypeId = PluginMethods.DatatypeIdOf(datatype);
            if (datatypeId == null)
            {
                return null;
            }

            var samples = (System.Collections.IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(sampleType));
            var interval = sampleType.GetProperty("Interval");
            DateTimeOffset? previous = null;
            foreach (var item in collectedItems.Where(item => item.DatatypeId == datatypeId).OrderBy(item => item.Timestamp))
            {
                var sample = Activator.CreateInstance(sampleType, item.Deserialize(datatype), item.Timestamp, item.ItemId);
                interval.SetValue(sample, item.Timestamp - previous);
                samples.Add(sample);
                previous = item.Timestamp;
            }

            return samples;
        }).ToArray();

        return constructor.Invoke(arguments);
    }
}
