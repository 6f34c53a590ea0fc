using System.Security;
using Torritix.DTM.Common;
using Torritix.DTM.Orchestration;
using Torritix.DTM.Orchestration.Interfaces;
using Torritix.TechHub.Common;
using Torritix.TechHub.Common.NonTransmissionReasons;
using Torritix.TechHub.Common.PluginInterfaces.Instrumentation;
using Torritix.TechHub.Datatypes;
using Torritix.TechHub.Sdk.Common;
using Torritix.TechHub.Sdk.Common.DataManager;
using Torritix.TechHub.Sdk.Common.Identifiers;
using Torritix.TechHub.Sdk.Common.PluginInterfaces.DataManager;
using Torritix.TechHub.Sdk.Common.PluginInterfaces.Orchestrator;
using Torritix.TechHub.Sdk.Exceptions;
using Xunit;

namespace Torritix.DTM.Pipeline.Tests;

[Collection("agent")]
public class OrchestratorTests
{
    private static readonly string[] Pipeline =
    [
        "Torritix.DTM.Orchestration.dll", "Torritix.Client.Framework.Plugin.Scheduler.dll", "Torritix.TechHub.DataManager.dll",
        "Torritix.TechHub.Instrumentation.CollectionManager.dll", "Torritix.TechHub.Plugins.SystemInformation.dll", "Torritix.TechHub.Analytics.dll",
        "Torritix.TechHub.Analytics.AnalysisManager.dll", "Torritix.TechHub.Analytics.AlertManager.dll", "Torritix.TechHub.Transmission.dll",
        "Torritix.DTM.Workflow.dll", "Torritix.DTM.Pipeline.Tests.dll", "Torritix.NGA.Manager.dll",
    ];

    [Fact]
    public async Task BundleStatusOfADayIsReportedFromItsRecords()
    {
        using var agent = new PipelineAgent("Torritix.DTM.Orchestration.dll", "Torritix.Client.Framework.Plugin.Scheduler.dll",
            "Torritix.TechHub.DataManager.dll");
        var orchestrator = agent.Plugin<IOrchestrator>();
        var dataManager = agent.Plugin<IDataManager>();
        var day = new DateTimeOffset(DateTime.Today.AddDays(-1));
        var bundleId = GuidIdentifier<BundleId>.New();
        await dataManager.CreateBundleTransmissionRecordAsync(new BundleTransmissionRecord(GuidIdentifier<TransmissionId>.New(), bundleId,
            BundleType.CollectionAnalysis, day, (int)TransmissionExecutor.SchemaId.DTMStandardBundleId, NonTransmissionReasonKind.NoDataAvailable), CancellationToken.None);
        // No transmission request handler runs, so the status of a transmitted alert bundle cannot be read.
        await dataManager.CreateBundleTransmissionRecordAsync(new BundleTransmissionRecord(GuidIdentifier<TransmissionId>.New(), bundleId,
            BundleType.Alert, day, (int)TransmissionExecutor.SchemaId.AlertsId), CancellationToken.None);

        var days = await orchestrator.RetrieveBundleTransmissionStatusItemsAsync(new TimeRange(day.AddDays(-1), day.AddDays(1)), CancellationToken.None);

        var report = Assert.Single(days);
        Assert.Equal(day.Date, report.LocalDate.Date);
        Assert.Equal(bundleId, report.BundleId);
        Assert.IsType<NoUploadableData>(Assert.Single(report.BundleDetails, d => d.BundleType == BundleType.CollectionAnalysis).NonTransmissionReason);
        Assert.IsType<DtpInternalError>(Assert.Single(report.BundleDetails, d => d.BundleType == BundleType.Alert).NonTransmissionReason);
    }

    [Fact]
    public async Task TheStartUpRunCollectsTheDatatypesOfTheActionList()
    {
        using var agent = new PipelineAgent(Pipeline);
        var dataManager = agent.Plugin<IDataManager>();
        var id = new SystemInformation().Metadata.DatatypeId;
        var rows = new List<(long, ICollectionDatatypeItem)>();
        for (var deadline = DateTime.UtcNow.AddSeconds(30); rows.Count == 0 && DateTime.UtcNow < deadline; await Task.Delay(100))
        {
            rows = await dataManager.RetrieveSavedCollectionDataWithIdsAsync(id, ItemId.All, DateTimeOffset.UtcNow.AddHours(-1), DateTimeOffset.UtcNow.AddMinutes(1),
                CancellationToken.None).ToListAsync();
        }

        Assert.Equal(Environment.MachineName, Assert.Single(rows).Item2.SerializedBlob.Deserialize<SystemInformation>().Hostname);
    }

    [Fact]
    public async Task EmergencyRetrievalRunsTodaysPartialDayWorkflowAndReportsEarlierDaysWithoutANightlyReport()
    {
        using var agent = new PipelineAgent(Pipeline);

        var days = await RunEmergencyRetrievalOnceRegisteredAsync(agent);

        // Today's bundle is built from the embedded partial-day workflow; no transmission manager runs here, so its upload fails.
        var today = Assert.Single(days, d => d.LocalDate.Date == DateTime.Today);
        Assert.IsType<DtpInternalError>(Assert.Single(today.BundleDetails).NonTransmissionReason);
        Assert.Equal(2, days.Count(d => d.LocalDate.Date < DateTime.Today));
        Assert.All(days.Where(d => d.LocalDate.Date < DateTime.Today), d => Assert.IsType<NightlyReportNotAvailable>(Assert.Single(d.BundleDetails).NonTransmissionReason));
    }

    [Fact]
    public async Task EmergencyRetrievalRunsWhenTodayAlreadyHasAFailedBundle()
    {
        using var agent = new PipelineAgent(Pipeline);
        // A failed bundle dated today's midnight, which the run's range still takes in.
        await agent.Plugin<IDataManager>().CreateBundleTransmissionRecordAsync(new BundleTransmissionRecord(GuidIdentifier<TransmissionId>.New(),
            GuidIdentifier<BundleId>.New(), BundleType.CollectionsAndAnalysesResults, new DateTimeOffset(DateTime.Today),
            (int)TransmissionExecutor.SchemaId.DTMStandardBundleId, NonTransmissionReasonKind.Failed), CancellationToken.None);

        var days = await RunEmergencyRetrievalOnceRegisteredAsync(agent);

        Assert.Single(days, d => d.LocalDate.Date == DateTime.Today);
        Assert.Equal(2, days.Count(d => d.LocalDate.Date < DateTime.Today));
    }

    // The orchestrator registers with instrumentation only once its scheduling is set up, after the plugins start.
    private static async Task<IReadOnlyList<DailyBundleTransmissions>> RunEmergencyRetrievalOnceRegisteredAsync(PipelineAgent agent)
    {
        for (var deadline = DateTime.UtcNow.AddSeconds(30); ; await Task.Delay(100))
        {
            try { return await agent.Plugin<IOrchestrator>().RunEmergencyDataRetrievalAsync(2, CancellationToken.None); }
            catch (DtpException e) when (e.Message.Contains("is not registered") && DateTime.UtcNow < deadline) { }
        }
    }

    [Fact]
    public void UploadIsRefusedWhenTheOrchestratorsSignatureDoesNotVerify()
    {
        // The build here is not signed, so its Authenticode signature does not verify.
        var refusal = Assert.Throws<SecurityException>(() =>
            TransmissionExecutor.InitTDUConfiguration(TransmissionExecutor.SchemaId.DTMStandardBundleId, Priority.Normal, TransmissionOptions.None));
        Assert.Contains("Not allowed upload", refusal.Message);
    }
}
