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
    private static readonly DatatypeId SuspendAndShutdown = new SuspendAndShutdownAnalysis().Metadata.DatatypeId;
    private static readonly DateTimeOffset T0 = new(2026, 12, 1, 8, 0, 0, TimeSpan.Zero);

    private static Timestamp At(int minutes) => Timestamp.FromDateTimeOffset(T0.AddMinutes(minutes));

    private static CollectionDatatypeItem<T> Item<T>(T value, int minutes) where T : class, Google.Protobuf.IMessage<T>, new() =>
        new(value, new ItemId(typeof(T).Name), T0.AddMinutes(minutes));

    private static CollectionDatatypeItem<SuspendResumeEvent> Power(SuspendResumeEventType type, int minutes) =>
        Item(new SuspendResumeEvent { Type = type, Timestamp = At(minutes) }, minutes);

    [Fact]
    public async Task SuspendsBetweenBootAndShutdownAreTimedAndCounted()
    {
        using var agent = new EventAgent(Plugin);
        var analyzer = agent.Plugin<PowerManagementAnalyzer>();

        var result = Assert.IsType<AnalysisDatatypeItem<SuspendAndShutdownAnalysis>>(Assert.Single(
            await analyzer.AnalyzeAsync(SuspendAndShutdown, ItemId.All, T0, T0.AddDays(1),
            [
                Item(new OsBootInfo { LastStartTime = At(10) }, 10),
                Power(SuspendResumeEventType.Suspend, 60),
                Power(SuspendResumeEventType.Resume, 105),
                Power(SuspendResumeEventType.ModernStandby, 240),
                Power(SuspendResumeEventType.ResumeFromModernStandby, 390),
                Power(SuspendResumeEventType.Hibernate, 720),
                Power(SuspendResumeEventType.ResumeFromHibernate, 730),
                Power(SuspendResumeEventType.Suspend, -60),
                Item(new OsRestartShutdownInfo { LastRestartTime = At(800), LastShutdownTime = At(900) }, 900),
            ], CancellationToken.None))).Value;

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

        await Assert.ThrowsAsync<InsufficientAnalyticsDependenciesException>(() =>
            analyzer.AnalyzeAsync(SuspendAndShutdown, ItemId.All, T0, T0.AddDays(1), [], CancellationToken.None));
    }
}
