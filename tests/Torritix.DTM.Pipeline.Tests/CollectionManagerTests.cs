using Torritix.TechHub.Common;
using Torritix.TechHub.Datatypes;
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
}
