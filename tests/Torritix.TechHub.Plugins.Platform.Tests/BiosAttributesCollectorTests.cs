using Torritix.TechHub.Datatypes;
using Torritix.TechHub.Plugins.CommonPlatformServices.Interfaces;
using Torritix.TechHub.Sdk.Common.Identifiers;
using Torritix.TechHub.Sdk.Exceptions;
using Xunit;

namespace Torritix.TechHub.Plugins.Platform.Tests;

public class BiosAttributesCollectorTests
{
    [Fact]
    public async Task Collects_the_attributes_that_the_platform_services_enumerate()
    {
        var host = new PluginHost();
        var cps = new FakePlatformServices();
        cps.Attributes.Add(new CommonPlatformServices.Interfaces.EnumerationAttribute("WakeOnLan", "Wake on LAN", "", null, false, "", "Disabled", "LanOnly", ["Disabled", "LanOnly"], "i0"));
        cps.Attributes.Add(new CommonPlatformServices.Interfaces.IntegerAttribute("ChargeStart", "Charge start", "", false, "", 50, 75, 50, 95, 1));
        cps.Attributes.Add(new CommonPlatformServices.Interfaces.StringAttribute("AssetTag", "Asset tag", "", false, "", "", "A-17", 0, 64));
        host.Add(cps);
        var collector = host.Start(agent => new BiosAttributesCollector(agent));

        var items = (await collector.CollectAsync(collector.SupportedDatatypes.Single(), ItemId.All, CancellationToken.None)).ToList();

        var data = BiosAttributes.Parser.ParseFrom(Assert.Single(items).SerializedBlob);
        Assert.Equal(("WakeOnLan", "LanOnly", "Disabled,LanOnly"), (data.EnumerationAttributes[0].Name, data.EnumerationAttributes[0].CurrentValue, data.EnumerationAttributes[0].PossibleValues));
        Assert.Equal((75u, 50u, 95u, 1), (data.IntegerAttributes[0].CurrentValue, data.IntegerAttributes[0].MinimumValue.Value, data.IntegerAttributes[0].MaximumValue.Value, data.IntegerAttributes[0].StepValue.Value));
        Assert.Equal(("A-17", 64), (data.StringAttributes[0].CurrentValue, data.StringAttributes[0].MaximumLength.Value));
    }

    [Fact]
    public async Task Without_platform_services_collection_fails_as_unavailable_dependency()
    {
        var collector = new PluginHost().Start(agent => new BiosAttributesCollector(agent));

        await Assert.ThrowsAnyAsync<UnavailablePluginDependencyException>(() => collector.CollectAsync(collector.SupportedDatatypes.Single(), ItemId.All, CancellationToken.None));
    }

    [Fact]
    public async Task Collection_succeeds_once_platform_services_register_after_a_failed_first_try()
    {
        var host = new PluginHost();
        var collector = host.Start(agent => new BiosAttributesCollector(agent));
        await Assert.ThrowsAnyAsync<UnavailablePluginDependencyException>(() => collector.CollectAsync(collector.SupportedDatatypes.Single(), ItemId.All, CancellationToken.None));

        var cps = new FakePlatformServices();
        cps.Attributes.Add(new CommonPlatformServices.Interfaces.StringAttribute("AssetTag", "Asset tag", "", false, "", "", "A-17", 0, 64));
        host.Add(cps);
        var items = (await collector.CollectAsync(collector.SupportedDatatypes.Single(), ItemId.All, CancellationToken.None)).ToList();

        Assert.Equal("A-17", BiosAttributes.Parser.ParseFrom(Assert.Single(items).SerializedBlob).StringAttributes[0].CurrentValue);
    }
}
