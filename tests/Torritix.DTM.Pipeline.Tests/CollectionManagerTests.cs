using System.Collections.Concurrent;
using Torritix.TechHub.Common;
using Torritix.TechHub.Datatypes;
using Torritix.TechHub.Instrumentation;
using Torritix.TechHub.Plugins;
using Torritix.TechHub.Plugins.SystemNotification.Events;
using Torritix.TechHub.Instrumentation.Interfaces;
using Torritix.TechHub.Sdk.Common;
using Torritix.TechHub.Sdk.Common.Identifiers;
using Torritix.TechHub.Sdk.Exceptions;
using Xunit;

namespace Torritix.DTM.Pipeline.Tests;

[Collection("agent")]
public class CollectionManagerTests
{
    [Fact]
    public async Task CollectedItemsAnswerWhileYoungerThanTheAskedAge()
    {
        using var agent = new PipelineAgent("Torritix.TechHub.Instrumentation.CollectionManager.dll", "Torritix.TechHub.DataManager.dll",
            "Torritix.TechHub.Plugins.SystemInformation.dll");
        var collection = agent.Plugin<ICollectionManager>();
        var appId = ApplicationContracts.ApplicationGuid("DDVLite");
        var id = new SystemInformation().Metadata.DatatypeId;

        var first = Assert.Single(await collection.CollectDatatypeAsync(appId, id, ItemId.All, TimeSpan.FromHours(1), CancellationToken.None));
        var stored = Assert.Single(await collection.CollectDatatypeAsync(appId, id, ItemId.All, TimeSpan.FromHours(1), CancellationToken.None));
        var fresh = Assert.Single(await collection.CollectDatatypeAsync(appId, id, ItemId.All, TimeSpan.Zero, CancellationToken.None));

        Assert.Equal(Environment.MachineName, first.SerializedBlob.Deserialize<SystemInformation>().Hostname);
        Assert.Same(first, stored);
        Assert.NotEqual(first.CollectionId, fresh.CollectionId);
        await Assert.ThrowsAsync<UnavailablePluginDependencyException>(() =>
            collection.CollectDatatypeAsync(appId, new RawInputUsageInfo().Metadata.DatatypeId, ItemId.All, TimeSpan.Zero, CancellationToken.None));
    }

    [Fact]
    public async Task TheRequestHandlerStoresAClientsCollectionReadsItBackAndRefusesTheClientOnceUnregistered()
    {
        using var agent = new PipelineAgent("Torritix.TechHub.Instrumentation.CollectionManager.dll", "Torritix.TechHub.DataManager.dll",
            "Torritix.TechHub.Plugins.SystemInformation.dll");
        var handler = agent.Plugin<Torritix.TechHub.Instrumentation.IClientRequestHandler>();
        var appId = ApplicationContracts.ApplicationGuid("DDVLite");
        var id = new SystemInformation().Metadata.DatatypeId;
        Assert.True(await handler.RegisterAsync(appId, CancellationToken.None));

        var collected = Assert.Single(await handler.CollectDatatypeAsync(appId, id, ItemId.All, TimeSpan.Zero, CancellationToken.None));
        var stored = Assert.Single(await handler.RetrieveCollectionDataAsync(appId, id, ItemId.All, collected.Timestamp.AddMinutes(-1),
            collected.Timestamp.AddMinutes(1), CancellationToken.None).ToListAsync());

        Assert.Equal(collected.SerializedBlob, stored.SerializedBlob);
        Assert.Empty(await handler.RetrieveCollectionDataAsync(appId, id, ItemId.All, collected.Timestamp.AddMinutes(1),
            collected.Timestamp.AddMinutes(2), CancellationToken.None).ToListAsync());
        Assert.True(await handler.UnregisterAsync(appId, CancellationToken.None));
        await Assert.ThrowsAsync<DtpException>(() => handler.CollectDatatypeAsync(appId, id, ItemId.All, TimeSpan.Zero, CancellationToken.None));
    }

    [Fact]
    public async Task ASubscribedClientIsHandedEachNewValueThatACollectorReportsAndTheValueIsStored()
    {
        using var agent = new PipelineAgent("Torritix.TechHub.Instrumentation.CollectionManager.dll", "Torritix.TechHub.DataManager.dll",
            "Torritix.TechHub.Plugins.SystemNotification.dll", "Torritix.TechHub.Plugins.BiosEvent.dll");
        var handler = agent.Plugin<Torritix.TechHub.Instrumentation.IClientRequestHandler>();
        var appId = ApplicationContracts.ApplicationGuid("DDVLite");
        var id = new BiosEventData().Metadata.DatatypeId;
        var values = new BlockingCollection<DatatypeStreamingArg>();
        await Assert.ThrowsAsync<DtpException>(() => handler.SubscribeToDatatypeAsync(appId, id, ItemId.All, new Observer<DatatypeStreamingArg>(values.Add), CancellationToken.None));
        Assert.True(await handler.RegisterAsync(appId, CancellationToken.None));
        using var subscription = await handler.SubscribeToDatatypeAsync(appId, id, ItemId.All, new Observer<DatatypeStreamingArg>(values.Add), CancellationToken.None);

        agent.Plugin<BiosEventCollector>().OnBiosEventHandler(new BiosEvent { Type = BiosEvent.EventType.SystemEvent, Data = [1, 2, 3] });

        Assert.True(values.TryTake(out var value, TimeSpan.FromSeconds(30)), "no value was handed to the subscriber");
        Assert.Equal(id, value.Datatype.DatatypeId);
        var item = Assert.Single(value.Datatypes);
        Assert.Equal(new byte[] { 1, 2, 3 }, item.SerializedBlob.Deserialize<BiosEventData>().RawData.ToByteArray());
        var stored = Assert.Single(await handler.RetrieveCollectionDataAsync(appId, id, ItemId.All, DateTimeOffset.UtcNow.AddHours(-1),
            DateTimeOffset.UtcNow.AddMinutes(1), CancellationToken.None).ToListAsync());
        Assert.Equal(item.SerializedBlob, stored.SerializedBlob);
    }
}
