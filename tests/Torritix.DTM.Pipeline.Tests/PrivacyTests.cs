using Google.Protobuf;
using Torritix.DTM.PrivacyPlugin;
using Torritix.DTM.Common;
using Torritix.DTM.PrivacyPlugin.Interfaces;
using Torritix.TechHub.Common;
using Torritix.TechHub.Datatypes;
using Torritix.TechHub.Sdk.Common;
using Torritix.TechHub.Sdk.Common.Identifiers;
using Torritix.TechHub.Sdk.Common.PluginInterfaces;
using Xunit;

namespace Torritix.DTM.Pipeline.Tests;

[Collection("agent")]
public class PrivacyTests
{
    private static TransmissionDataUnit DataUnit(IMessage message, DatatypeId datatypeId)
    {
        var item = new CollectionDatatypeItem { DatatypeId = datatypeId, ItemId = ItemId.System, Timestamp = DateTimeOffset.UtcNow,
            SerializedBlob = message.ToByteArray() };
        var data = new TransmissionData(new ClientInformation(ApplicationContracts.ApplicationGuid("DDVLite"), "DDVLite", "1.0"),
            new TransmissionConfiguration(7, "1.0", DataClassificationId.Pseudo, Priority.Normal, null, TransmissionOptions.None),
            [new PayloadUnit(datatypeId, [item]) { Status = new PayloadUnit.Success() }]);
        return TransmissionDataUnit.Create(data, DateTimeOffset.UtcNow);
    }

    private static T Single<T>(TransmissionDataUnit unit) where T : class, IMessage<T>, new()
    {
        var item = Assert.Single(Assert.Single(((TransmissionData)unit.Data).PayloadUnits).Content);
        return item.SerializedBlob.Deserialize<T>();
    }

    [Fact]
    public async Task ListedFieldsAreHashedOnlyWhenAnonymizing()
    {
        using var agent = new PipelineAgent("Torritix.DTM.PrivacyPlugin.dll");
        var privacy = agent.Plugin<IPrivacy>();
        var id = new SystemInformation().Metadata.DatatypeId;
        var unit = DataUnit(new SystemInformation { Hostname = "alice-laptop", AssetTag = "" }, id);

        var anonymized = Single<SystemInformation>(await privacy.AnonymizeAsync(unit));
        var masked = Single<SystemInformation>(await privacy.MaskAsync(unit));

        Assert.Matches("^[0-9a-f]{64}$", anonymized.Hostname);
        Assert.Equal(anonymized.Hostname, Single<SystemInformation>(await privacy.AnonymizeAsync(unit)).Hostname);
        Assert.Equal("", anonymized.AssetTag);
        Assert.Equal("alice-laptop", masked.Hostname);
    }

    [Fact]
    public async Task Privacy_hashes_the_address_of_each_connected_bluetooth_device_in_a_snapshot()
    {
        using var agent = new PipelineAgent("Torritix.DTM.PrivacyPlugin.dll");
        var privacy = agent.Plugin<IPrivacy>();
        var snapshot = new PeripheralInfo();
        foreach (var address in new[] { "001A7DDA7113", "D0C5F3A12B45" })
        {
            snapshot.ConnectedBluetoothPeripheralData.Add(new ConnectedBluetoothPeripheralData { ConnectedBluetoothStaticData = new() { ConnectedBluetoothInfo = new() { Name = "Headset", MacAddress = address } } });
        }

        var unit = await privacy.AnonymizeAsync(DataUnit(snapshot, snapshot.Metadata.DatatypeId));

        var infos = Single<PeripheralInfo>(unit).ConnectedBluetoothPeripheralData.Select(b => b.ConnectedBluetoothStaticData.ConnectedBluetoothInfo).ToList();
        Assert.Equal(2, infos.Count);
        Assert.All(infos, i => Assert.Matches("^[0-9a-f]{64}$", i.MacAddress));
        Assert.NotEqual(infos[0].MacAddress, infos[1].MacAddress);
        Assert.Equal("Headset", infos[0].Name);
    }

    [Fact]
    public async Task Privacy_keeps_the_items_after_one_whose_nested_message_is_unset()
    {
        using var agent = new PipelineAgent("Torritix.DTM.PrivacyPlugin.dll");
        var privacy = agent.Plugin<IPrivacy>();
        var id = new PeripheralInfo().Metadata.DatatypeId;
        var unset = new PeripheralInfo();
        unset.ConnectedBluetoothPeripheralData.Add(new ConnectedBluetoothPeripheralData());
        var set = new PeripheralInfo();
        set.ConnectedBluetoothPeripheralData.Add(new ConnectedBluetoothPeripheralData { ConnectedBluetoothStaticData = new() { ConnectedBluetoothInfo = new() { Name = "Headset", MacAddress = "001A7DDA7113" } } });
        CollectionDatatypeItem Item(IMessage message) => new() { DatatypeId = id, ItemId = ItemId.System, Timestamp = DateTimeOffset.UtcNow, SerializedBlob = message.ToByteArray() };
        var data = new TransmissionData(new ClientInformation(ApplicationContracts.ApplicationGuid("DDVLite"), "DDVLite", "1.0"),
            new TransmissionConfiguration(7, "1.0", DataClassificationId.Pseudo, Priority.Normal, null, TransmissionOptions.None),
            [new PayloadUnit(id, [Item(unset), Item(set)]) { Status = new PayloadUnit.Success() }]);

        var unit = await privacy.AnonymizeAsync(TransmissionDataUnit.Create(data, DateTimeOffset.UtcNow));

        var infos = Assert.Single(((TransmissionData)unit.Data).PayloadUnits).Content
            .Select(i => i.SerializedBlob.Deserialize<PeripheralInfo>())
            .SelectMany(p => p.ConnectedBluetoothPeripheralData)
            .Where(b => b.ConnectedBluetoothStaticData != null)
            .Select(b => b.ConnectedBluetoothStaticData.ConnectedBluetoothInfo).ToList();
        var info = Assert.Single(infos);
        Assert.Equal("Headset", info.Name);
        Assert.Matches("^[0-9a-f]{64}$", info.MacAddress);
    }
}
