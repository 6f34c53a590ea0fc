using Torritix.TechHub.Sdk.Common.Utilities.Logging;
using Windows.Devices.Enumeration;
using Windows.Devices.Sensors.Custom;
using Windows.Foundation;

namespace Torritix.TechHub.Devices;

/// <summary>
/// One reading of the freefall sensor: a fall starting or ended, when, and how long it has lasted.
/// </summary>
internal sealed class FreefallReading(FreefallSensorStatus status, DateTimeOffset timestamp, TimeSpan duration) : EventArgs
{
    public FreefallSensorStatus Status { get; } = status;

    public DateTimeOffset Timestamp { get; } = timestamp;

    public TimeSpan Duration { get; } = duration;
}

/// <summary>
/// The freefall sensor: the system's custom sensor of the freefall type, whose readings carry the interruption, the
/// fall's status and duration and the sensor's configuration (accelerometer data rate, threshold, duration) as
/// properties under the keys below.
/// </summary>
internal sealed class FreefallSensor : IDisposable
{
    /// <summary>The custom sensor type of the freefall sensor.</summary>
    internal static readonly Guid SensorTypeId = new("8f2c6b1e-4d3a-4e5f-9a7b-2c1d0e3f4a5b");

    private const string PropertySet = "{8f2c6b1e-4d3a-4e5f-9a7b-2c1d0e3f4a5b}";
    internal const string InterruptionKey = PropertySet + " 2";
    internal const string StatusKey = PropertySet + " 3";
    internal const string DurationKey = PropertySet + " 4";
    internal const string AccelerometerOdrKey = PropertySet + " 5";
    internal const string ThresholdKey = PropertySet + " 6";
    internal const string ConfiguredDurationKey = PropertySet + " 7";
    private const int MaxExceptionCount = 10;

    private readonly ICustomSensor _sensor;
    private readonly IDtpLog _log;
    private EventHandler<FreefallReading> _readingChanged;
    private int _exceptionCount;

    internal FreefallSensor(ICustomSensor sensor, IDtpLog log, string manufacturer, string model)
    {
        _sensor = sensor;
        _log = log;
        Manufacturer = manufacturer;
        Model = model;
    }

    public string Manufacturer { get; }

    public string Model { get; }

    public uint? AccelerometerOdr { get; private set; }

    public uint? Threshold { get; private set; }

    public uint? ConfiguredDuration { get; private set; }

    public bool IsExceptionCountExceeded => _exceptionCount >= MaxExceptionCount;

    public TimeSpan MinimumReportInterval => TimeSpan.FromMilliseconds(_sensor.MinimumReportInterval);

    public TimeSpan ReportInterval
    {
        get => TimeSpan.FromMilliseconds(_sensor.ReportInterval);
        set => _sensor.ReportInterval = (uint)value.TotalMilliseconds;
    }

    /// <summary>
    /// The falls that the sensor reports; the sensor is listened to while someone listens here.
    /// </summary>
    public event EventHandler<FreefallReading> ReadingChanged
    {
        add
        {
            if (_readingChanged == null)
            {
                _sensor.ReadingChanged += OnSensorReadingChanged;
            }

            _readingChanged += value;
        }
        remove
        {
            _readingChanged -= value;
            if (_readingChanged == null)
            {
                _sensor.ReadingChanged -= OnSensorReadingChanged;
            }
        }
    }

    /// <summary>
    /// Finds the system's freefall sensor.
    /// </summary>
    public static async Task<FreefallSensor> CreateAsync(IDtpLog log, CancellationToken ct)
    {
        // The custom sensor API is WinRT's, which runs on Windows only; a failed WinRT start elsewhere ends the process.
        if (!OperatingSystem.IsWindows()) throw new PlatformNotSupportedException("no freefall sensor: WinRT runs on Windows only");
        string[] properties = ["System.Devices.Manufacturer", "System.Devices.ModelName"];
        var devices = await DeviceInformation.FindAllAsync(CustomSensor.GetDeviceSelector(SensorTypeId), properties).AsTask(ct).ConfigureAwait(false);
        var device = devices.FirstOrDefault() ?? throw new InvalidOperationException("no freefall sensor");
        var sensor = await CustomSensor.FromIdAsync(device.Id).AsTask(ct).ConfigureAwait(false)
            ?? throw new InvalidOperationException($"the freefall sensor {device.Id} cannot be opened");
        return new FreefallSensor(new CustomSensorAdapter(sensor), log,
            device.Properties.TryGetValue(properties[0], out var manufacturer) ? manufacturer as string : null,
            device.Properties.TryGetValue(properties[1], out var model) ? model as string : device.Name);
    }

    /// <summary>
    /// Reads the sensor's configuration from its current reading.
    /// </summary>
    public void GetCurrentReading()
    {
        var properties = _sensor.GetCurrentReading()?.Properties;
        AccelerometerOdr = Number(properties, AccelerometerOdrKey);
        Threshold = Number(properties, ThresholdKey);
        ConfiguredDuration = Number(properties, ConfiguredDurationKey);
    }

    private static uint? Number(IReadOnlyDictionary<string, object> properties, string key) =>
        properties != null && properties.TryGetValue(key, out var value) && value != null ? Convert.ToUInt32(value) : null;

    /// <summary>
    /// A reading with a freefall interruption (or none named) becomes a <see cref="FreefallReading"/>; a reading that
    /// cannot be read counts towards <see cref="IsExceptionCountExceeded"/>.
    /// </summary>
    private void OnSensorReadingChanged(ICustomSensor sender, ICustomSensorReadingChangedEventArgs args)
    {
        try
        {
            var reading = args.Reading;
            var interruption = (FreefallInterruptionStatus?)Number(reading.Properties, InterruptionKey);
            if (interruption is { } flags && !flags.HasFlag(FreefallInterruptionStatus.Freefall))
            {
                return;
            }

            var status = (FreefallSensorStatus)(Number(reading.Properties, StatusKey) ?? throw new InvalidDataException("no freefall status"));
            var duration = TimeSpan.FromMilliseconds(Number(reading.Properties, DurationKey) ?? 0);
            _readingChanged?.Invoke(this, new FreefallReading(status, reading.Timestamp, duration));
        }
        catch (Exception ex)
        {
            Interlocked.Increment(ref _exceptionCount);
            _log.Error("failed to read the freefall sensor").Debug(ex);
        }
    }

    public void Dispose()
    {
        if (_readingChanged != null)
        {
            _sensor.ReadingChanged -= OnSensorReadingChanged;
            _readingChanged = null;
        }
    }

    /// <summary>
    /// The system's custom sensor as <see cref="ICustomSensor"/>.
    /// </summary>
    private sealed class CustomSensorAdapter(CustomSensor sensor) : ICustomSensor
    {
        private readonly Dictionary<TypedEventHandler<ICustomSensor, ICustomSensorReadingChangedEventArgs>,
            TypedEventHandler<CustomSensor, CustomSensorReadingChangedEventArgs>> _handlers = new();

        public string DeviceId => sensor.DeviceId;
        public uint MaxBatchSize => sensor.MaxBatchSize;
        public uint MinimumReportInterval => sensor.MinimumReportInterval;

        public uint ReportInterval
        {
            get => sensor.ReportInterval;
            set => sensor.ReportInterval = value;
        }

        public uint ReportLatency
        {
            get => sensor.ReportLatency;
            set => sensor.ReportLatency = value;
        }

        public ICustomSensorReading GetCurrentReading() => sensor.GetCurrentReading() is { } reading ? new Reading(reading) : null;

        public event TypedEventHandler<ICustomSensor, ICustomSensorReadingChangedEventArgs> ReadingChanged
        {
            add
            {
                TypedEventHandler<CustomSensor, CustomSensorReadingChangedEventArgs> inner = (_, e) => value(this, new ChangedArgs(new Reading(e.Reading)));
                _handlers[value] = inner;
                sensor.ReadingChanged += inner;
            }
            remove
            {
                if (_handlers.Remove(value, out var inner))
                {
                    sensor.ReadingChanged -= inner;
                }
            }
        }

        private sealed class Reading(CustomSensorReading reading) : ICustomSensorReading
        {
            public TimeSpan? PerformanceCount => reading.PerformanceCount;
            public IReadOnlyDictionary<string, object> Properties => reading.Properties;
            public DateTimeOffset Timestamp => reading.Timestamp;
        }

        private sealed class ChangedArgs(ICustomSensorReading reading) : ICustomSensorReadingChangedEventArgs
        {
            public ICustomSensorReading Reading { get; } = reading;
        }
    }
}
