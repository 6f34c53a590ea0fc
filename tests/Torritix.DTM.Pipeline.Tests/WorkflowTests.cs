using Torritix.DTM.Workflow.Interfaces;
using Torritix.TechHub.Common;
using Torritix.TechHub.Common.PluginInterfaces.Instrumentation;
using Torritix.TechHub.Datatypes;
using Torritix.TechHub.Sdk.Common;
using Torritix.TechHub.Sdk.Common.Identifiers;
using Torritix.TechHub.Sdk.Common.PluginInterfaces;
using Torritix.TechHub.Sdk.Common.PluginInterfaces.DataManager;
using Xunit;

namespace Torritix.DTM.Pipeline.Tests;

[Collection("agent")]
public class WorkflowTests
{
    private static readonly string[] Plugins =
    [
        "Torritix.DTM.Workflow.dll", "Torritix.TechHub.DataManager.dll", "Torritix.TechHub.Instrumentation.CollectionManager.dll",
        "Torritix.TechHub.Analytics.dll", "Torritix.TechHub.Analytics.AnalysisManager.dll", "Torritix.TechHub.Analytics.AlertManager.dll",
    ];

    private static readonly string UsageDatatype = new RawInputUsageInfo().Metadata.Name;

    private static string WorkflowJson(Guid clientWorkflowId, DateTimeOffset lookback) => $$"""
        { "Workflow": { "Telemetry": {
            "Header": { "ClientWorkflowId": "{{clientWorkflowId:B}}", "Version": "1.0" },
            "Instrumentation": { "Duration": "00:00:00", "WorkflowLookbackFrom": "{{lookback:O}}",
                "Datatypes": { "{{UsageDatatype}}": { "Retrieve": { "RetrievalOption": "All" } } } } } } }
        """;

    [Fact]
    public async Task AWorkflowIsCreatedOncePerClientWorkflowAndClientAndReportsItsStatus()
    {
        using var agent = new PipelineAgent(Plugins);
        var workflows = agent.Plugin<IWorkflowManager>();
        var appId = ApplicationContracts.ApplicationGuid("DDVLite");
        var client = new ClientInformation(appId, "DDVLite", "1.0");
        var json = WorkflowJson(Guid.NewGuid(), DateTimeOffset.Now.AddHours(-1));
        var otherApp = ApplicationContracts.ApplicationGuid("SomeOtherApp");
        await Assert.ThrowsAsync<WorkflowException>(() => workflows.CreateWorkflowAsync(otherApp, new ClientInformation(otherApp, "SomeOtherApp", "1.0"), json, CancellationToken.None));
        var changes = new System.Collections.Concurrent.ConcurrentQueue<WorkflowStatusChangeEventArgs>();
        using var registration = await workflows.RegisterObserverAsync(appId, new Observer<WorkflowStatusChangeEventArgs>(changes.Enqueue), CancellationToken.None);

        var workflowId = await workflows.CreateWorkflowAsync(appId, client, json, CancellationToken.None);

        Assert.IsType<WorkflowPendingStatus>(await workflows.GetStatusAsync(appId, workflowId, CancellationToken.None));
        Assert.Contains(changes, c => c.WorkflowId == workflowId && c.WorkflowStatus is WorkflowPendingStatus);
        Assert.Equal(workflowId, await workflows.CreateOrGetWorkflowAsync(appId, client, json, CancellationToken.None));
        var duplicate = await Assert.ThrowsAsync<WorkflowInstanceAlreadyExistsException>(() => workflows.CreateWorkflowAsync(appId, client, json, CancellationToken.None));
        Assert.Equal(workflowId, duplicate.WorkflowInstanceId);
        await Assert.ThrowsAsync<WorkflowAppLimitException>(() => workflows.CreateWorkflowAsync(appId, client, WorkflowJson(Guid.NewGuid(), DateTimeOffset.Now), CancellationToken.None));
        await Assert.ThrowsAsync<WorkflowConfigurationException>(() => workflows.CreateWorkflowAsync(appId, client, "{ \"Workflow\": {} }", CancellationToken.None));
        await Assert.ThrowsAsync<WorkflowException>(() => workflows.StartWorkflowAsync(otherApp, workflowId, CancellationToken.None));
    }

    [Fact]
    public async Task AStartedWorkflowCompletesAndHandsBackTheItemsOfItsDatatypes()
    {
        using var agent = new PipelineAgent(Plugins);
        var workflows = agent.Plugin<IWorkflowManager>();
        var appId = ApplicationContracts.ApplicationGuid("DDVLite");
        var usage = new RawInputUsageInfo();
        var sample = new CollectionDatatypeItem<RawInputUsageInfo>(usage, ItemId.All, DateTimeOffset.UtcNow.AddMinutes(-10));
        await agent.Plugin<IDataManager>().SaveCollectionDatatypeAsync(usage.Metadata.DatatypeId,
            [new ItemAndAppIds<ICollectionDatatypeItem>(sample, [appId], ItemId.All)], CollectionReason.OnDemand, CancellationToken.None);

        using var registration = await workflows.RegisterObserverAsync(appId, new Observer<WorkflowStatusChangeEventArgs>(_ => { }), CancellationToken.None);
        var workflowId = await workflows.StartWorkflowAsync(appId, new ClientInformation(appId, "DDVLite", "1.0"),
            WorkflowJson(Guid.NewGuid(), DateTimeOffset.Now.AddHours(-1)), CancellationToken.None);

        var deadline = DateTime.UtcNow.AddSeconds(30);
        WorkflowStatus status;
        while ((status = await workflows.GetStatusAsync(appId, workflowId, CancellationToken.None)) is not (WorkflowCompletedStatus or WorkflowFailedStatus)
               && DateTime.UtcNow < deadline)
        {
            await Task.Delay(50);
        }

        Assert.IsType<WorkflowCompletedStatus>(status);
        Assert.Equal([usage.Metadata.DatatypeId], await workflows.GetCollectionDatatypeIdsAsync(appId, workflowId, CancellationToken.None).ToListAsync());
        var result = Assert.Single(await workflows.GetCollectionDatatypeItemsAsync(appId, workflowId, [usage.Metadata.DatatypeId], CancellationToken.None).ToListAsync());
        Assert.Same(sample, Assert.Single(result.Result));
    }
}
