using Torritix.DTM.Workflow.Interfaces;
using Torritix.TechHub.Common;
using Torritix.TechHub.Datatypes;
using Torritix.TechHub.Sdk.Common;
using Torritix.TechHub.Sdk.Common.Identifiers;
using Torritix.TechHub.Sdk.Common.PluginInterfaces;
using Xunit;

namespace Torritix.DTM.Pipeline.Tests;

[Collection("agent")]
public class WorkflowCancelTests
{
    private static readonly string[] Plugins =
    [
        "Torritix.DTM.Workflow.dll", "Torritix.TechHub.DataManager.dll", "Torritix.TechHub.Instrumentation.CollectionManager.dll",
        "Torritix.TechHub.Analytics.dll", "Torritix.TechHub.Analytics.AnalysisManager.dll", "Torritix.TechHub.Analytics.AlertManager.dll",
    ];

    private static string WorkflowJson(Guid clientWorkflowId) => $$"""
        { "Workflow": { "Telemetry": {
            "Header": { "ClientWorkflowId": "{{clientWorkflowId:B}}", "Version": "1.0" },
            "Instrumentation": { "Duration": "00:00:00",
                "Datatypes": { "{{new RawInputUsageInfo().Metadata.Name}}": { "Retrieve": { "RetrievalOption": "All" } } } } } } }
        """;

    [Fact]
    public async Task Cancelling_a_workflow_that_does_not_exist_keeps_the_clients_workflow()
    {
        using var agent = new PipelineAgent(Plugins);
        var workflows = agent.Plugin<IWorkflowManager>();
        var appId = ApplicationContracts.ApplicationGuid("DDVLite");
        var client = new ClientInformation(appId, "DDVLite", "1.0");
        using var registration = await workflows.RegisterObserverAsync(appId, new Observer<WorkflowStatusChangeEventArgs>(_ => { }), CancellationToken.None);
        await workflows.CreateWorkflowAsync(appId, client, WorkflowJson(Guid.NewGuid()), CancellationToken.None);

        await Assert.ThrowsAsync<WorkflowException>(() => workflows.CancelWorkflowAsync(appId, new WorkflowId(Guid.NewGuid().ToString()), CancellationToken.None));

        await Assert.ThrowsAsync<WorkflowAppLimitException>(() => workflows.CreateWorkflowAsync(appId, client, WorkflowJson(Guid.NewGuid()), CancellationToken.None));
    }
}
