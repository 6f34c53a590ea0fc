using Torritix.Client.Framework.Common;
using Torritix.Client.Framework.Common.Annotations;
using Torritix.Client.Framework.Interfaces;
using Torritix.TechHub.Analytics.Interfaces;
using Torritix.TechHub.Common;
using Torritix.TechHub.Common.Attributes;
using Torritix.TechHub.Common.PluginInterfaces.Analytics;
using Torritix.TechHub.Common.Utilities.BaseClasses;
using Torritix.TechHub.Sdk.Common;
using Torritix.TechHub.Sdk.Common.Identifiers;
using Torritix.TechHub.Sdk.Common.PluginInterfaces;
using Torritix.TechHub.Sdk.Common.PluginInterfaces.DataManager;
using Torritix.TechHub.Sdk.Common.Utilities.Logging;
using Torritix.TechHub.Sdk.Exceptions;

namespace Torritix.TechHub.Analytics.AnalysisManager;

/// <summary>
/// Computes analysis datatypes through the analyzer plugins that support them, from the collected items of the
/// datatypes each analysis depends on, read through the data manager; the results are stored there too.
/// </summary>
[DtpPlugin("{7655467a-8988-4e0b-879a-db79ca2d6c4a}", "Analysis Manager Plugin", "Computes analysis datatypes through the analyzer plugins")]
[DtpPublisher]
[PluginRequires(Id = "{3C9306B7-CFBE-4936-8B45-B60C8ACA7EDC}", Version = "3.6.7.9056", AllowDynamicResolving = true)]
[PublishedInterface(typeof(IAnalysisManager))]
public sealed class AnalysisManager : BaseAgentPlugin, IAnalysisManager
{
    private readonly IDtpLog _log;
    private readonly IDataManager _dataManager;

    public AnalysisManager(IAgent agent)
        : base(agent, "AnalysisManager")
    {
        _log = DtpLog.Create("AnalysisManager");
        _dataManager = PluginProxy.Create<IDataManager>(agent, _log);
    }

    public async Task<IEnumerable<IAnalysisDatatypeItem>> AnalyzeAsync(ClientAppId clientAppId, DatatypeId datatypeId, ItemId itemId,
        DateTimeOffset fromTime, DateTimeOffset toTime, CancellationToken ct)
    {
        var metadata = DatatypeMetadataVault.Analysis.GetMetadata(datatypeId)
            ?? throw new DtpException($"{datatypeId} is not a known analysis datatype");
        var analyzer = Agent.PluginManager.FindPluginsByType<BaseAnalyzerPlugin>()
            .FirstOrDefault(plugin => plugin.SupportedDatatypes.Contains(datatypeId))
            ?? throw new UnavailablePluginDependencyException($"No analyzer computes {metadata.Name}");

        var collectedItems = new List<IDatatypeItem>();
        foreach (var rule in metadata.DependencyRules ?? [])
        {
            await foreach (var (_, item) in _dataManager.RetrieveSavedCollectionDataWithIdsAsync(rule.DatatypeId, ItemId.All, fromTime, toTime, ct).ConfigureAwait(false))
            {
                collectedItems.Add(item);
            }
        }

        _log.Trace($"{nameof(AnalyzeAsync)}: {metadata.Name} from {collectedItems.Count} collected items");
        var results = (await analyzer.AnalyzeAsync(datatypeId, itemId, fromTime, toTime, collectedItems, ct).ConfigureAwait(false)).ToList();
        await _dataManager.SaveAnalysisDatatypeAsync(datatypeId, results.Select(item => new ItemAndAppIds<IAnalysisDatatypeItem>(item, [clientAppId], item.ItemId)), ct)
            .ConfigureAwait(false);
        return results;
    }
}
