using Google.Protobuf.WellKnownTypes;
using Torritix.TechHub.Analytics;
using Torritix.TechHub.AnalyticsDatatypes;
using Torritix.TechHub.Common;
using Torritix.TechHub.Common.PluginInterfaces.Instrumentation;
using Torritix.TechHub.Datatypes;
using Torritix.TechHub.Sdk.Common;
using Torritix.TechHub.Sdk.Common.Identifiers;
using Torritix.TechHub.Sdk.Common.PluginInterfaces.DataManager;
using Torritix.TechHub.Sdk.Exceptions;
using Xunit;

namespace Torritix.DTM.Pipeline.Tests;

[Collection("agent")]
public class AnalyticsTests
{
    [Fact]
    public async Task AnAnalysisIsComputedFromTheStoredItemsForARegisteredClientAndReadBack()
    {
        using var agent = new PipelineAgent("Torritix.TechHub.Analytics.dll", "Torritix.TechHub.Analytics.AnalysisManager.dll",
            "Torritix.TechHub.Analytics.AlertManager.dll", "Torritix.TechHub.DataManager.dll", "Torritix.TechHub.Plugins.InputDeviceAnalyzer.dll");
        var analytics = agent.Plugin<IClientRequestHandler>();
        var appId = ApplicationContracts.ApplicationGuid("DDVLite");
        var analysisId = new InputDeviceAnalysis().Metadata.DatatypeId;
        var (from, to) = (DateTimeOffset.UtcNow.AddHours(-1), DateTimeOffset.UtcNow.AddMinutes(1));
        var usage = new RawInputUsageInfo
        {
            SamplingInterval = Duration.FromTimeSpan(TimeSpan.FromMinutes(5)),
            Data = { new RawInputUsageData { Type = RawInputType.Keyboard, TotalUsage = Duration.FromTimeSpan(TimeSpan.FromSeconds(30)) } },
        };
        await agent.Plugin<IDataManager>().SaveCollectionDatatypeAsync(usage.Metadata.DatatypeId,
            [new ItemAndAppIds<ICollectionDatatypeItem>(new CollectionDatatypeItem<RawInputUsageInfo>(usage, ItemId.All, from.AddMinutes(5)), [appId], ItemId.All)],
            CollectionReason.OnDemand, CancellationToken.None);

        await Assert.ThrowsAsync<DtpException>(async () => await analytics.RunCustomAnalysisAsync(appId, analysisId, ItemId.All, from, to, CancellationToken.None).ToListAsync());
        Assert.True(await analytics.RegisterAsync(appId, CancellationToken.None));
        var computed = Assert.Single(await analytics.RunCustomAnalysisAsync(appId, analysisId, ItemId.All, from, to, CancellationToken.None).ToListAsync());
        var stored = Assert.Single(await analytics.RetrieveAnalysisDataAsync(appId, analysisId, ItemId.All, from, to, CancellationToken.None).ToListAsync());

        Assert.Same(computed, stored);
        var keyboard = stored.SerializedBlob.Deserialize<InputDeviceAnalysis>().UsageAnalysis.Single(u => u.Type == RawInputType.Keyboard);
        Assert.Equal(TimeSpan.FromSeconds(30), keyboard.TotalUsage.ToTimeSpan());
    }
}
