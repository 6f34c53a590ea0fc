using Google.Protobuf.WellKnownTypes;
using Torritix.TechHub.AnalyticsDatatypes;
using Torritix.TechHub.Common;
using Torritix.TechHub.Datatypes;
using Torritix.TechHub.Exceptions;
using Torritix.TechHub.Plugins;
using Torritix.TechHub.Sdk.Common;
using Torritix.TechHub.Sdk.Common.Identifiers;
using Xunit;

namespace Torritix.TechHub.EventPlugins.Tests;

[Collection("agent")]
public class PowerManagementAnalyzerTests
{
    private const string Plugin = "Torritix.TechHub.Plugins.PowerManagement.dll";
    private static readonly DateTimeOffset T0 = new(2026, 12, 1, 8, 0, 0, TimeSpan.Zero);

    private static Timestamp At(int minutes) => Timestamp.FromDateTimeOffset(T0.AddMinutes(minutes));

    private static CollectionDatatypeItem<T> Item<T>(T value, int minutes) where T : class, Google.Protobuf.IMessage<T>, new() =>
        new(value, new ItemId(typeof(T).Name), T0.AddMinutes(minutes));

    private static async Task<T> Analyze<T>(PowerManagementAnalyzer analyzer, params IDatatypeItem[] items)
        where T : class, Google.Protobuf.IMessage<T>, Torritix.TechHub.Sdk.Metadata.IMetadataProvider<Torritix.TechHub.Metadata.AnalysisDatatypeMetadata>, new() =>
        Assert.IsType<AnalysisDatatypeItem<T>>(Assert.Single(
            await analyzer.AnalyzeAsync(new T().Metadata.DatatypeId, ItemId.All, T0, T0.AddDays(1), items, CancellationToken.None))).Value;

    private static CollectionDatatypeItem<SuspendResumeEvent> Power(SuspendResumeEventType type, int minutes) =>
        Item(new SuspendResumeEvent { Type = type, Timestamp = At(minutes) }, minutes);

    [Fact]
    public async Task SuspendsBetweenBootAndShutdownAreTimedAndCounted()
    {
        using var agent = new EventAgent(Plugin);
        var analyzer = agent.Plugin<PowerManagementAnalyzer>();

        var result = await Analyze<SuspendAndShutdownAnalysis>(analyzer,
                Item(new OsBootInfo { LastStartTime = At(10) }, 10),
                Power(SuspendResumeEventType.Suspend, 60),
                Power(SuspendResumeEventType.Resume, 105),
                Power(SuspendResumeEventType.ModernStandby, 240),
                Power(SuspendResumeEventType.ResumeFromModernStandby, 390),
                Power(SuspendResumeEventType.Hibernate, 720),
                Power(SuspendResumeEventType.ResumeFromHibernate, 730),
                Power(SuspendResumeEventType.Suspend, -60),
                Item(new OsRestartShutdownInfo { LastRestartTime = At(800), LastShutdownTime = At(900) }, 900));

        Assert.Equal(TimeSpan.FromMinutes(45 + 150 + 10), result.TotalSuspendTime.ToTimeSpan());
        Assert.Equal((1u, 1u, 0u, 1u, 0u), (result.SuspendEventBin0To30Mins, result.SuspendEventBin30To60Mins,
            result.SuspendEventBin60To120Mins, result.SuspendEventBin120To240Mins, result.SuspendEventBin240To480Mins));
        Assert.Equal((2u, 1u, 1u, 1u), (result.SuspendRequestsCounter, result.MordenStandbyRequestsCount,
            result.LegacySuspendRequestsCount, result.HibernateRequestsCount));
        Assert.Equal((1u, 1u), (result.ShutdownRequestsCounter, result.RestartRequestsCount));
    }

    [Fact]
    public async Task NoBootShutdownOrSuspendSamplesRefuseTheAnalysis()
    {
        using var agent = new EventAgent(Plugin);
        var analyzer = agent.Plugin<PowerManagementAnalyzer>();

        await Assert.ThrowsAsync<InsufficientAnalyticsDependenciesException>(() => Analyze<SuspendAndShutdownAnalysis>(analyzer));
    }

    [Fact]
    public async Task AcSessionsCarryTheirPowerModesAndChargerEventsWithBiosAndPowerPlanFindings()
    {
        using var agent = new EventAgent(Plugin);
        var biosAttributes = new BiosAttributes { BiosVersion = "1.0" };
        biosAttributes.EnumerationAttributes.Add(new EnumerationAttribute { Name = "expresscharge", CurrentValue = "Enabled" });
        biosAttributes.EnumerationAttributes.Add(new EnumerationAttribute { Name = "BootMode", CurrentValue = "Uefi" });

        var result = await Analyze<AcSessionAnalysis>(agent.Plugin<PowerManagementAnalyzer>(),
            Item(new OsBootInfo { LastStartTime = At(0) }, 0),
            Item(new ServiceStatus { Timestamp = At(0) }, 0),
            Item(new PowerSource { State = PowerStatus.Ac }, 0),
            Item(new EffectivePowerModeEvent { EffectivePowerMode = EffectivePowerMode.Balanced }, 5),
            Item(new ChargerBiosEventInfo { AttachedAdapterWattage = 65, MinimumRequiredAdapterWattage = 90, Causes = { ChargerEventCause.LessThanSysMin, ChargerEventCause.OverCurrent } }, 6),
            Item(new ChargerBiosEventInfo { AttachedAdapterWattage = 45, MinimumRequiredAdapterWattage = 0, Causes = { ChargerEventCause.OverCurrent } }, 8),
            Item(new PowerSourceChangeEvent { StateChange = PowerStatus.Battery, Timestamp = At(10) }, 10),
            Item(new PowerSourceChangeEvent { StateChange = PowerStatus.Ac, Timestamp = At(20) }, 20),
            Item(new OsRestartShutdownInfo { LastShutdownTime = At(30) }, 30),
            Item(new PowerPlan { Name = "Balanced", Active = true }, 0),
            Item(new PowerPlan { Name = "Saver", Active = false }, 0),
            Item(new BiosIqGenericEvent { EventName = "POST 0x3808195", IsLogTimeGenerated = false, DataMapTimestamp = At(60) }, 60),
            Item(biosAttributes, 0));

        Assert.Equal([(0, 10), (20, 30)], result.AcSessions.Select(s => (
            (int)(s.StartTime.ToDateTimeOffset() - T0).TotalMinutes, (int)(s.EndTime.ToDateTimeOffset() - T0).TotalMinutes)));
        var first = result.AcSessions[0];
        Assert.Equal(EffectivePowerMode.Balanced, Assert.Single(first.PowerModes).EffectivePowerMode);
        Assert.Equal((45u, 90u), (first.InsertedAdaptorWattage, first.MinimumRequiredWattage));
        Assert.Equal([ChargerEventCause.OverCurrent, ChargerEventCause.LessThanSysMin], first.ChargerEventCauses);
        Assert.Empty(result.AcSessions[1].PowerModes);
        Assert.Equal("expresscharge", Assert.Single(Assert.Single(result.BiosSettings).BiosAttributes.EnumerationAttributes).Name);
        Assert.Equal("0x3808195", Assert.Single(result.BiosIqErrorInfos).ErrorCode);
        Assert.Equal("Balanced", Assert.Single(result.PowerPlanSettings).PowerPlans.Name);
    }

    [Fact]
    public async Task BatterySessionsAreTimedBetweenPowerSourceChanges()
    {
        using var agent = new EventAgent(Plugin);

        var result = await Analyze<BatterySessionAnalysis>(agent.Plugin<PowerManagementAnalyzer>(),
            Item(new OsBootInfo { LastStartTime = At(0) }, 0),
            Item(new ServiceStatus { Timestamp = At(0), Status = ServiceStatus.Types.StatusType.Running }, 0),
            Item(new PowerSource { State = PowerStatus.Ac }, 0),
            Item(new PowerSourceChangeEvent { StateChange = PowerStatus.Dc, Timestamp = At(10) }, 10),
            Item(new PowerSourceChangeEvent { StateChange = PowerStatus.Ac, Timestamp = At(20) }, 20),
            Item(new OsRestartShutdownInfo { LastShutdownTime = At(30) }, 30));

        Assert.Equal([0.5, 0.3333, 0.1667], new double[] { result.HoursOn.Value, result.HoursOnAc.Value, result.HoursOnBattery.Value }.Select(h => Math.Round(h, 4)));
        Assert.Equal((1, 1, 1), (result.NumberOfAcInsertion, result.NumberOfBatterySession, result.BatterySession0To30Mins));
    }

    [Fact]
    public async Task LidHoursAreSplitBetweenOpenAndClosed()
    {
        using var agent = new EventAgent(Plugin);

        var result = await Analyze<LidStateAnalysis>(agent.Plugin<PowerManagementAnalyzer>(),
            Item(new OsBootInfo { LastStartTime = At(0) }, 0),
            Item(new ServiceStatus { Timestamp = At(0), Status = ServiceStatus.Types.StatusType.Running }, 0),
            Item(new LidState { State = LidState.Types.StateType.Open }, 0),
            Item(new LidStateChangeEvent { StateChange = LidStateChangeEvent.Types.ChangeType.OpenToClosedSwitch, Timestamp = At(10) }, 10),
            Item(new LidStateChangeEvent { StateChange = LidStateChangeEvent.Types.ChangeType.ClosedToOpenSwitch, Timestamp = At(20) }, 20),
            Item(new OsRestartShutdownInfo { LastShutdownTime = At(30) }, 30));

        Assert.Equal(2, result.LidTransitions);
        Assert.Equal([0.3333, 0.1667], new double[] { result.LidHoursOpen, result.LidHoursClosed }.Select(h => Math.Round(h, 4)));
    }

    [Fact]
    public async Task LidReadingsWithoutSwitchEventsOrOtherSamplesAreAnalyzed()
    {
        using var agent = new EventAgent(Plugin);

        var result = await Analyze<LidStateAnalysis>(agent.Plugin<PowerManagementAnalyzer>(),
            Item(new LidState { State = LidState.Types.StateType.Open }, 0),
            Item(new LidState { State = LidState.Types.StateType.Closed }, 30));

        Assert.Equal(0.25f, result.LidHoursClosed);
    }
}
