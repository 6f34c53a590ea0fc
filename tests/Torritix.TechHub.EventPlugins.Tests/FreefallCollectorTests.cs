using System.Collections.Concurrent;
using System.Reflection;
using Torritix.DTM.Workflow.Interfaces;
using Torritix.TechHub.Common;
using Torritix.TechHub.Datatypes;
using Torritix.TechHub.Devices;
using Torritix.TechHub.Instrumentation;
using Torritix.TechHub.Plugins.FreefallSensorCollector;
using Torritix.TechHub.Sdk.Common;
using Torritix.TechHub.Sdk.Common.Identifiers;
using Torritix.TechHub.Sdk.Common.PluginInterfaces;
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

        public bool Listened => ReadingChanged != null;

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

    /// <summary>The observer that a client registers (a workflow's status, a datatype subscription).</summary>
    private sealed class Observer<T>(Action<T> onNext) : IObserver<T>
    {
        public void OnNext(T value) => onNext(value);

        public void OnError(Exception error) { }

        public void OnCompleted() { }
    }

    /// <summary>The collector reads the test's sensor.</summary>
    private static FakeSensor SensorOf(FreefallCollector collector)
    {
        var sensor = new FakeSensor();
        typeof(FreefallCollector).GetField("_sensor", BindingFlags.NonPublic | BindingFlags.Instance)!
            .SetValue(collector, new FreefallSensor(sensor, DtpLog.Create("FreefallTest"), "Maker", "FF-1"));
        return sensor;
    }

    [Fact]
    public async Task FallIsReportedAsStartingAndEndedWithTheSensorInfo()
    {
        using var agent = new EventAgent("Torritix.TechHub.Plugins.FreefallSensorCollector.dll");
        var collector = agent.Plugin<FreefallCollector>();
        var sensor = SensorOf(collector);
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
    public async Task AWorkflowGetsTheFallsSensedWhileItHasTheirDatatypeTurnedOn()
    {
        using var agent = new EventAgent("Torritix.TechHub.Plugins.FreefallSensorCollector.dll", "Torritix.TechHub.Instrumentation.CollectionManager.dll",
            "Torritix.TechHub.DataManager.dll", "Torritix.DTM.Workflow.dll", "Torritix.TechHub.Analytics.dll", "Torritix.TechHub.Analytics.AnalysisManager.dll",
            "Torritix.TechHub.Analytics.AlertManager.dll");
        var sensor = SensorOf(agent.Plugin<FreefallCollector>());
        var workflows = agent.Plugin<IWorkflowManager>();
        var appId = ApplicationContracts.ApplicationGuid("DDVLite");
        async Task Until(Func<Task<bool>> condition)
        {
            var deadline = DateTime.UtcNow.AddSeconds(30);
            while (!await condition() && DateTime.UtcNow < deadline)
            {
                await Task.Delay(10);
            }
        }

        using var registration = await workflows.RegisterObserverAsync(appId, new Observer<WorkflowStatusChangeEventArgs>(_ => { }), CancellationToken.None);
        // The readings are turned on for the first three of the workflow's six seconds.
        var workflowId = await workflows.StartWorkflowAsync(appId, new ClientInformation(appId, "DDVLite", "1.0"), $$"""
            { "Workflow": { "Telemetry": {
                "Header": { "ClientWorkflowId": "{{Guid.NewGuid():B}}", "Version": "1.0" },
                "Instrumentation": { "Duration": "00:00:06",
                    "Datatypes": { "{{new FreefallSensorReading().Metadata.Name}}": { "Collect": { "Duration": "00:00:03" } } } } } } }
            """, CancellationToken.None);
        await Until(() => Task.FromResult(sensor.Listened));
        var start = new DateTimeOffset(2026, 3, 1, 10, 0, 0, TimeSpan.Zero);
        sensor.Raise(start, 1, 1, 0);
        sensor.Raise(start.AddMilliseconds(350), 1, 0, 350);
        sensor.Raise(start.AddSeconds(1), 1, 1, 0);
        sensor.Raise(start.AddSeconds(1.2), 1, 0, 200);
        // Turned off (the collector resets the report interval), a third fall is not stored.
        await Until(() => Task.FromResult(sensor.ReportInterval == 0));
        sensor.Raise(start.AddSeconds(2), 1, 1, 0);
        await Until(async () => await workflows.GetStatusAsync(appId, workflowId, CancellationToken.None) is WorkflowCompletedStatus or WorkflowFailedStatus);

        Assert.IsType<WorkflowCompletedStatus>(await workflows.GetStatusAsync(appId, workflowId, CancellationToken.None));
        var results = await workflows.GetCollectionDatatypeItemsAsync(appId, workflowId, [ReadingId], CancellationToken.None).ToListAsync();
        Assert.Equal(new[] { (Datatypes.FreefallSensorStatus.Starting, start), (Datatypes.FreefallSensorStatus.Ended, start.AddMilliseconds(350)),
                (Datatypes.FreefallSensorStatus.Starting, start.AddSeconds(1)), (Datatypes.FreefallSensorStatus.Ended, start.AddSeconds(1.2)) },
            results.SelectMany(result => result.Result).Select(item => item.SerializedBlob.Deserialize<FreefallSensorReading>())
                .Select(r => (r.Status, r.Timestamp.ToDateTimeOffset())).OrderBy(r => r.Item2));
    }

    [Fact]
    public async Task ASubscriberGetsEachFallSensedWhileItHasTheirDatatypeTurnedOnAndEachIsStoredOnce()
    {
        using var agent = new EventAgent("Torritix.TechHub.Plugins.FreefallSensorCollector.dll", "Torritix.TechHub.Instrumentation.CollectionManager.dll",
            "Torritix.TechHub.DataManager.dll");
        var sensor = SensorOf(agent.Plugin<FreefallCollector>());
        var handler = agent.Plugin<IClientRequestHandler>();
        var appId = ApplicationContracts.ApplicationGuid("DDVLite");
        var notices = new BlockingCollection<DatatypeStreamingArg>();
        Assert.True(await handler.RegisterAsync(appId, CancellationToken.None));
        using var subscription = await handler.SubscribeToDatatypeAsync(appId, ReadingId, ItemId.All, new Observer<DatatypeStreamingArg>(notices.Add), CancellationToken.None);
        await handler.EnableEventBasedDatatypeAsync(appId, ReadingId, Timeout.InfiniteTimeSpan, CancellationToken.None);

        var start = new DateTimeOffset(2026, 3, 1, 10, 0, 0, TimeSpan.Zero);
        var falls = Enumerable.Range(0, 3).SelectMany(fall => new[] { (Datatypes.FreefallSensorStatus.Starting, start.AddSeconds(fall)),
            (Datatypes.FreefallSensorStatus.Ended, start.AddSeconds(fall).AddMilliseconds(300)) }).ToList();
        for (var fall = 0; fall < 3; fall++)
        {
            sensor.Raise(start.AddSeconds(fall), 1, 1, 0);
            sensor.Raise(start.AddSeconds(fall).AddMilliseconds(300), 1, 0, 300);
        }

        static (Datatypes.FreefallSensorStatus, DateTimeOffset) Of(byte[] blob)
        {
            var reading = blob.Deserialize<FreefallSensorReading>();
            return (reading.Status, reading.Timestamp.ToDateTimeOffset());
        }

        var handed = new List<(Datatypes.FreefallSensorStatus, DateTimeOffset)>();
        while (handed.Count < falls.Count && notices.TryTake(out var notice, TimeSpan.FromSeconds(30)))
        {
            handed.AddRange(notice.Datatypes.Select(item => Of(item.SerializedBlob)));
        }

        Assert.Equal(falls, handed.OrderBy(r => r.Item2));
        var stored = await handler.RetrieveCollectionDataAsync(appId, ReadingId, ItemId.All, DateTimeOffset.UtcNow.AddHours(-1), DateTimeOffset.UtcNow.AddMinutes(1),
            CancellationToken.None).ToListAsync();
        Assert.Equal(falls, stored.Select(item => Of(item.SerializedBlob)).OrderBy(r => r.Item2));
    }
}
