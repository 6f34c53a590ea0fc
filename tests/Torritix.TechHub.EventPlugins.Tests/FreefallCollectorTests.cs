using System.Reflection;
using Torritix.TechHub.Common;
using Torritix.TechHub.Datatypes;
using Torritix.TechHub.Devices;
using Torritix.TechHub.Instrumentation;
using Torritix.TechHub.Plugins.FreefallSensorCollector;
using Torritix.TechHub.Sdk.Common;
using Torritix.TechHub.Sdk.Common.Identifiers;
using Torritix.TechHub.Sdk.Common.Utilities.Logging;
using Torritix.TechHub.Sdk.Exceptions;
using Windows.Foundation;
using Xunit;
using static Torritix.TechHub.EventPlugins.Tests.EventAgent;

namespace Torritix.TechHub.EventPlugins.Tests;

[Collection("agent")]
public class FreefallCollectorTests
{
    private static readonly DatatypeId ReadingId = new FreefallSensorReading().Metadata.DatatypeId;
    private static readonly DatatypeId InfoId = new FreefallSensorInfo().Metadata.DatatypeId;

    /// <summary>A custom sensor whose readings the test raises.</summary>
    private sealed class FakeSensor : ICustomSensor, ICustomSensorReading, ICustomSensorReadingChangedEventArgs
    {
        public string DeviceId => "freefall";
        public uint MaxBatchSize => 1;
        public uint MinimumReportInterval => 60_000;
        public uint ReportInterval { get; set; }
        public uint ReportLatency { get; set; }
        public TimeSpan? PerformanceCount => null;
        public IReadOnlyDictionary<string, object> Properties { get; set; } = new Dictionary<string, object>();
        public DateTimeOffset Timestamp { get; set; }
        public ICustomSensorReading Reading => this;

        public ICustomSensorReading GetCurrentReading() => this;

        public event TypedEventHandler<ICustomSensor, ICustomSensorReadingChangedEventArgs> ReadingChanged;

        public void Raise(DateTimeOffset time, uint interruption, uint status, uint durationMs)
        {
            Timestamp = time;
            Properties = new Dictionary<string, object>
            {
                [FreefallSensor.InterruptionKey] = interruption,
                [FreefallSensor.StatusKey] = status,
                [FreefallSensor.DurationKey] = durationMs,
                [FreefallSensor.AccelerometerOdrKey] = 400u,
                [FreefallSensor.ThresholdKey] = 350u,
                [FreefallSensor.ConfiguredDurationKey] = 30u,
            };
            ReadingChanged?.Invoke(this, this);
        }
    }

    [Fact]
    public async Task FallIsReportedAsStartingAndEndedWithTheSensorInfo()
    {
        using var agent = new EventAgent("Torritix.TechHub.Plugins.FreefallSensorCollector.dll");
        var collector = agent.Plugin<FreefallCollector>();
        var sensor = new FakeSensor();
        typeof(FreefallCollector).GetField("_sensor", BindingFlags.NonPublic | BindingFlags.Instance)!
            .SetValue(collector, new FreefallSensor(sensor, DtpLog.Create("FreefallTest"), "Maker", "FF-1"));
        await collector.ActivateAsync(ReadingId, CancellationToken.None);
        Assert.Equal(60_000u, sensor.ReportInterval);

        var start = new DateTimeOffset(2026, 3, 1, 10, 0, 0, TimeSpan.Zero);
        sensor.Raise(start, 2, 1, 0);
        sensor.Raise(start, 1, 1, 0);
        sensor.Raise(start.AddMilliseconds(350), 1, 0, 350);

        var readings = await Collect<FreefallSensorReading>(collector, ReadingId);
        Assert.Equal(new[] { (Datatypes.FreefallSensorStatus.Starting, start, TimeSpan.Zero), (Datatypes.FreefallSensorStatus.Ended, start.AddMilliseconds(350), TimeSpan.FromMilliseconds(350)) },
            readings.Select(r => (r.Status, r.Timestamp.ToDateTimeOffset(), r.Duration.ToTimeSpan())));
        Assert.Empty(await Collect<FreefallSensorReading>(collector, ReadingId));

        var info = Assert.Single(await Collect<FreefallSensorInfo>(collector, InfoId));
        Assert.Equal((FreefallSensorState.Available, "Maker", "FF-1", 400u, 350u, 30u),
            (info.State, info.Manufacturer, info.Model, info.AccelerometerOutputDataRateInHertz, info.ThresholdInMilligravity, info.ConfiguredDurationInMillisecond));
        await Assert.ThrowsAsync<DtpException>(() => collector.CollectAsync(InfoId, ItemId.All, CancellationToken.None));
    }

    [Fact]
    public async Task ReadingsAreCollectedWhileTheRequestHandlerHasTheirDatatypeTurnedOn()
    {
        using var agent = new EventAgent("Torritix.TechHub.Plugins.FreefallSensorCollector.dll", "Torritix.TechHub.Instrumentation.CollectionManager.dll",
            "Torritix.TechHub.DataManager.dll");
        var sensor = new FakeSensor();
        typeof(FreefallCollector).GetField("_sensor", BindingFlags.NonPublic | BindingFlags.Instance)!
            .SetValue(agent.Plugin<FreefallCollector>(), new FreefallSensor(sensor, DtpLog.Create("FreefallTest"), "Maker", "FF-1"));
        var handler = agent.Plugin<IClientRequestHandler>();
        var appId = ApplicationContracts.ApplicationGuid("DDVLite");
        Assert.True(await handler.RegisterAsync(appId, CancellationToken.None));
        async Task<List<FreefallSensorReading>> Readings() => (await handler.CollectDatatypeAsync(appId, ReadingId, ItemId.All, TimeSpan.Zero, CancellationToken.None))
            .Select(item => item.SerializedBlob.Deserialize<FreefallSensorReading>()).ToList();

        var start = new DateTimeOffset(2026, 3, 1, 10, 0, 0, TimeSpan.Zero);
        sensor.Raise(start, 1, 1, 0);
        Assert.Empty(await Readings());
        var request = await handler.EnableEventBasedDatatypeAsync(appId, ReadingId, TimeSpan.FromHours(1), CancellationToken.None);
        sensor.Raise(start, 1, 1, 0);
        Assert.Equal(Datatypes.FreefallSensorStatus.Starting, Assert.Single(await Readings()).Status);
        await handler.UndoDatatypeStateRequestAsync(appId, request, CancellationToken.None);
        sensor.Raise(start.AddMilliseconds(350), 1, 0, 350);
        Assert.Empty(await Readings());
    }
}
