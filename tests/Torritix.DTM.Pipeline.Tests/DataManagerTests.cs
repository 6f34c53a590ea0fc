using Torritix.DTM.Common;
using Torritix.DTM.Workflow.Interfaces;
using Torritix.TechHub.AnalyticsDatatypes;
using Torritix.TechHub.Common;
using Torritix.TechHub.Common.PluginInterfaces.Analytics;
using Torritix.TechHub.Common.PluginInterfaces.Instrumentation;
using Torritix.TechHub.Common.PluginInterfaces.Transmission;
using Torritix.TechHub.Datatypes;
using Torritix.TechHub.Sdk.Common;
using Torritix.TechHub.Sdk.Common.DataManager;
using Torritix.TechHub.Sdk.Common.Identifiers;
using Torritix.TechHub.Sdk.Common.PluginInterfaces;
using Torritix.TechHub.Sdk.Common.PluginInterfaces.DataManager;
using Torritix.TechHub.Sdk.Exceptions;
using Xunit;

namespace Torritix.DTM.Pipeline.Tests;

[Collection("agent")]
public class DataManagerTests
{
    [Fact]
    public async Task WhatOneDataManagerStoredANewOneOverTheSameFolderReadsBack()
    {
        string folder = Directory.CreateTempSubdirectory("data-manager").FullName;
        var ct = CancellationToken.None;
        var appId = ApplicationContracts.ApplicationGuid("DDVLite");
        var now = DateTimeOffset.UtcNow;
        var system = new SystemInformation { Hostname = "host" };
        var collected = new CollectionDatatypeItem<SystemInformation>(system, ItemId.System, now) { CollectionId = GuidIdentifier<CollectionId>.New() };
        var analysisValue = new InputDeviceAnalysis();
        var analysis = new AnalysisDatatypeItem<InputDeviceAnalysis>(analysisValue, ItemId.All, now, 0.5)
        {
            CollectionDetails = [(system.Metadata.DatatypeId, new CollectionInfo(collected.CollectionId, ItemId.System, now))],
        };
        var data = new TransmissionData(new ClientInformation(appId, "DDVLite", "1.0"),
            new TransmissionConfiguration(7, "1.0", DataClassificationId.Pseudo, Priority.Normal, null, TransmissionOptions.None),
            [new PayloadUnit(system.Metadata.DatatypeId, [collected]) { Status = new PayloadUnit.Success() }]);
        var unit = TransmissionDataUnit.Create(data, now);
        var removed = TransmissionDataUnit.Create(data, now);
        var workflow = new WorkflowRecord(GuidIdentifier<WorkflowId>.New(), appId, "{}", null, new WorkflowPendingStatus(), null, null,
            GuidIdentifier<WorkflowId>.New(), "1", "DDVLite", "1.0");
        var bundle = new BundleTransmissionRecord(unit.Id, GuidIdentifier<BundleId>.New(), BundleType.CollectionAnalysis, now, 3, NonTransmissionReasonKind.NoUploadableData);
        long collectedRow, analysisRow, workflowRow;

        using (var agent = new PipelineAgent(folder, ["Torritix.TechHub.DataManager.dll"]))
        {
            var dataManager = agent.Plugin<IDataManager>();
            collectedRow = Assert.Single(await dataManager.SaveCollectionDatatypeAsync(system.Metadata.DatatypeId,
                [new ItemAndAppIds<ICollectionDatatypeItem>(collected, [appId], ItemId.System)], CollectionReason.OnDemand, ct));
            analysisRow = Assert.Single(await dataManager.SaveAnalysisDatatypeAsync(analysisValue.Metadata.DatatypeId,
                [new ItemAndAppIds<IAnalysisDatatypeItem>(analysis, [appId], ItemId.All)], ct));
            await dataManager.PersistQueueItemAsync(now.AddHours(1), unit, ct);
            await dataManager.PersistQueueItemAsync(now, removed, ct);
            await dataManager.RemoveQueueItemAsync(removed.Id, ct);
            await dataManager.PersistSubscriberAsync(appId, unit.Id, ct);
            await dataManager.PersistCurrentNotificationStateAsync(appId, new TransmissionStatus(unit.Id, Transmitter.Astra, TransmissionState.Queued, "queued"), ct);
            await dataManager.PersistNotifiedStateAsync(appId, new TransmissionStatus(unit.Id, Transmitter.Astra, TransmissionState.Pending), ct);
            workflowRow = await dataManager.CreateWorkflowAsync(workflow, ct);
            await dataManager.SetWorkflowStatusAsync(workflow.WorkflowId, new WorkflowFailedStatus("no consent"), ct);
            await dataManager.SaveRequestedInstrumentationResultsAsync(workflowRow, [collectedRow], system.Metadata.DatatypeId, ct);
            await dataManager.SaveRequestedDatatypeExceptionAsync(workflowRow, new DatatypeId("{8E6F5A52-0000-4000-8000-000000000001}"),
                new LocalDataException("nothing local"), ct);
            await dataManager.SaveWorkflowTransmissionEntryAsync(workflowRow, unit.Id, "Daily", "Now", null, ct);
            await dataManager.SaveWorkflowMissedNotificationAsync(appId, workflow.WorkflowId, ct);
            await dataManager.CreateBundleTransmissionRecordAsync(bundle, ct);
        }

        try
        {
            using var agent = new PipelineAgent(folder, ["Torritix.TechHub.DataManager.dll"]);
            var dataManager = agent.Plugin<IDataManager>();

            var (rowId, item) = Assert.Single(await dataManager.RetrieveSavedCollectionDataWithIdsAsync(system.Metadata.DatatypeId, ItemId.All, now, now, ct).ToListAsync());
            Assert.Equal(collectedRow, rowId);
            Assert.Equal(collected.CollectionId, item.CollectionId);
            Assert.Equal("host", item.SerializedBlob.Deserialize<SystemInformation>().Hostname);
            var (_, analysed) = Assert.Single(await dataManager.RetrieveSavedAnalysisDataByRowIdsAsync([analysisRow], ct).ToListAsync());
            Assert.Equal(0.5, analysed.AnalysisScore);
            Assert.Equal(collected.CollectionId, Assert.Single(analysed.CollectionDetails).CollectionInfo.CollectionId);

            var (actionTime, queued) = Assert.Single(await dataManager.ReadPersistedQueueAsync(ct));
            Assert.Equal(now.AddHours(1), actionTime);
            var restored = Assert.IsType<TransmissionDataUnit<TransmissionData>>(queued);
            Assert.Equal(unit.Id, restored.Id);
            var payload = Assert.Single(restored.Data.PayloadUnits);
            Assert.IsType<PayloadUnit.Success>(payload.Status);
            Assert.Equal(collected.SerializedBlob, Assert.Single(payload.Content).SerializedBlob);
            Assert.Equal(7, restored.Data.Configuration.SchemaId);

            Assert.Equal((appId, unit.Id), Assert.Single(await dataManager.GetSubscribersAsync(ct)));
            var (state, message, _) = await dataManager.GetCurrentNotificationStateAsync(appId, unit.Id, ct);
            Assert.Equal((TransmissionState.Queued, "queued"), (state, message));
            Assert.Equal(TransmissionState.Pending, await dataManager.GetNotifiedStateAsync(appId, unit.Id, ct));

            var stored = await dataManager.GetWorkflowAsync(workflow.WorkflowId, ct);
            Assert.Equal(workflowRow, stored.RowId);
            Assert.Equal("no consent", Assert.IsType<WorkflowFailedStatus>(stored.Status).Message);
            var results = await dataManager.GetRequestedInstrumentationResultsAsync(workflowRow, null, ct).ToListAsync();
            Assert.Equal(collectedRow, results[0].rowId);
            Assert.IsType<LocalDataException>(results[1].exception);
            Assert.Equal((unit.Id, "Daily", "Now", (string)null), Assert.Single(await dataManager.GetWorkflowTransmissionEntriesAsync(workflowRow, ct)));
            Assert.Equal(workflow.WorkflowId, Assert.Single(await dataManager.GetWorkflowMissedNotificationAsync(appId, ct)).Id);
            Assert.Equal(bundle, Assert.Single(await dataManager.RetrieveBundleTransmissionRecordsAsync(bundle.BundleType, bundle.BundleId, ct)));

            // New rows are numbered after the ones read back.
            Assert.True(Assert.Single(await dataManager.SaveCollectionDatatypeAsync(system.Metadata.DatatypeId,
                [new ItemAndAppIds<ICollectionDatatypeItem>(collected, [appId], ItemId.System)], CollectionReason.OnDemand, ct)) > workflowRow);
        }
        finally
        {
            Directory.Delete(folder, true);
        }
    }
}
