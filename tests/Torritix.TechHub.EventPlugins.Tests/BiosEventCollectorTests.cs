using Torritix.TechHub.Common;
using Torritix.TechHub.Datatypes;
using Torritix.TechHub.Plugins;
using Torritix.TechHub.Plugins.SystemNotification.Events;
using Torritix.TechHub.Sdk.Common.Identifiers;
using Xunit;
using static Torritix.TechHub.EventPlugins.Tests.EventAgent;

namespace Torritix.TechHub.EventPlugins.Tests;

[Collection("agent")]
public class BiosEventCollectorTests
{
    private static readonly DatatypeId ChargerInfo = new ChargerBiosEventInfo().Metadata.DatatypeId;
    private static readonly DatatypeId RawEvents = new BiosEventData().Metadata.DatatypeId;

    /// <summary>
    /// A made-up system event: subtype at bytes 2..3, attached wattage at 4, status mask at 6..7, impact mask at 8..9,
    /// required wattage at 10.
    /// </summary>
    private static BiosEvent SystemEvent(int length, ushort subType, byte attached, ushort causes, ushort impacts, byte required)
    {
        var data = new byte[length];
        if (length >= 4) BitConverter.GetBytes(subType).CopyTo(data, 2);
        if (length >= 8) { data[4] = attached; BitConverter.GetBytes(causes).CopyTo(data, 6); }
        if (length >= 11) { BitConverter.GetBytes(impacts).CopyTo(data, 8); data[10] = required; }
        return new BiosEvent { Type = BiosEvent.EventType.SystemEvent, Data = data };
    }

    [Fact]
    public async Task ChargerEventsAreParsedAndEveryEventIsKeptRaw()
    {
        using var agent = new EventAgent("Torritix.TechHub.Plugins.SystemNotification.dll", "Torritix.TechHub.Plugins.BiosEvent.dll");
        var collector = agent.Plugin<BiosEventCollector>();

        collector.OnBiosEventHandler(SystemEvent(14, 0, 45, 0x0006, 0x0005, 65));
        collector.OnBiosEventHandler(SystemEvent(14, 2, 90, 0x0023, 0x0010, 130));
        collector.OnBiosEventHandler(SystemEvent(10, 8, 0, 0x0009, 0, 0));

        var charger = await Collect<ChargerBiosEventInfo>(collector, ChargerInfo);
        Assert.Equal(3, charger.Count);
        Assert.Equal((45u, 65u), (charger[0].AttachedAdapterWattage, charger[0].MinimumRequiredAdapterWattage));
        Assert.Equal(new[] { SystemImpact.NotEnoughPowerToRun, SystemImpact.SystemThrottled }, charger[0].Impacts);
        Assert.Equal(new[] { ChargerEventCause.LessThanSysMin, ChargerEventCause.LessThanExpCharge }, charger[0].Causes);
        Assert.Equal(new[] { ChargerEventCause.NbLessThanExpCharge }, charger[1].Causes);
        Assert.Equal(new[] { SystemImpact.NoExpressCharge }, charger[1].Impacts);
        Assert.Equal(new[] { ChargerEventCause.NonPdPort, ChargerEventCause.OverCurrent }, charger[2].Causes);
        Assert.Null(charger[2].AttachedAdapterWattage);
        Assert.Empty(await Collect<ChargerBiosEventInfo>(collector, ChargerInfo));

        var raw = await Collect<BiosEventData>(collector, RawEvents);
        Assert.Equal(3, raw.Count);
        Assert.All(raw, r => Assert.Equal(BiosEventData.Types.EventType.SystemEvent, r.Type));
    }

    [Theory]
    [InlineData(3, 0)]
    [InlineData(13, 0)]
    [InlineData(14, 5)]
    [InlineData(14, 8)]
    public async Task ShortOrUnknownEventsGiveNoChargerInfo(int length, ushort subType)
    {
        using var agent = new EventAgent("Torritix.TechHub.Plugins.SystemNotification.dll", "Torritix.TechHub.Plugins.BiosEvent.dll");
        var collector = agent.Plugin<BiosEventCollector>();

        collector.OnBiosEventHandler(SystemEvent(length, subType, 45, 0x0002, 0x0001, 65));

        Assert.Empty(await Collect<ChargerBiosEventInfo>(collector, ChargerInfo));
        Assert.Equal(SystemEvent(length, subType, 45, 0x0002, 0x0001, 65).Data, Assert.Single(await Collect<BiosEventData>(collector, RawEvents)).RawData.ToByteArray());
    }
}
