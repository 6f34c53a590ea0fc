using Torritix.DTM.Common;
using Torritix.TechHub.Common;
using Torritix.TechHub.Sdk.Common;
using Torritix.TechHub.Sdk.Common.Identifiers;
using Torritix.TechHub.Sdk.Common.PluginInterfaces;
using Xunit;

namespace Torritix.TechHub.Common.Tests;

public class TransmissionDataTests
{
    private static readonly ClientInformation Client = new(new ClientAppId("{00000000-0000-0000-0000-00000000000a}"), "client", "1.0");

    private static TransmissionData Data(DataClassificationId classification, params string[] appIds) =>
        new(Client, new TransmissionConfiguration(7, "1.0", DataClassificationId.Pseudo, Priority.Normal, null, TransmissionOptions.None),
            [new PayloadUnit(new DatatypeId("{d}"), Array.Empty<IDatatypeItem>(), classification, appIds.Select(a => new ClientAppId(a)).ToArray())
                { Status = new PayloadUnit.Success() }]);

    [Fact]
    public void Merge_takes_the_highest_classification_and_every_units_client_apps()
    {
        var first = Data(DataClassificationId.Confidential, "{b}");
        var second = Data(DataClassificationId.None, "{c}");

        var aggregate = new AggregateTransmissionData(Client, new BaseTransmissionConfiguration(Priority.High, TransmissionOptions.None), [first, second]);

        Assert.Equal(DataClassificationId.Confidential, first.Configuration.DataClassificationId);
        Assert.Equal(DataClassificationId.Pseudo, second.PayloadUnits.Single().DataClassificationId);
        var appIds = aggregate.CustomPayloadMetadata[TransmissionData.ClientAppIdsKey].Split(',');
        Assert.Equal(new[] { "{00000000-0000-0000-0000-00000000000a}", "{b}", "{c}" }, appIds.Order());
    }

    [Fact]
    public void Split_walks_nested_aggregates_and_gives_each_data_once()
    {
        var first = Data(DataClassificationId.None, "{b}");
        var second = Data(DataClassificationId.None, "{c}");
        var configuration = new BaseTransmissionConfiguration(Priority.Normal, TransmissionOptions.None);
        var inner = new AggregateTransmissionData(Client, configuration, [first, second]);
        var outer = new AggregateTransmissionData(Client, configuration, [inner, first]);
        var created = DateTimeOffset.UtcNow;

        var unit = TransmissionDataUnit.Create(outer, created);
        var split = TransmissionDataUnit<AggregateTransmissionData>.SplitAggregate((TransmissionDataUnit<AggregateTransmissionData>)unit);

        Assert.Equal(new[] { first.Id, second.Id }.OrderBy(x => x.Value), split.Select(x => x.Id).OrderBy(x => x.Value));
        Assert.All(split, x => Assert.Equal(created, x.CreationTime));
        Assert.Equal(unit.Id, TransmissionDataUnit.Create(new AggregateTransmissionData(Client, configuration, [inner, first]), created).Id);
    }
}
