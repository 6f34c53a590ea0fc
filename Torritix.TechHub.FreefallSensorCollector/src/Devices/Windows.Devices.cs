/*
 * Declares the freefall interrupt flags, the two status codes a freefall sensor reports, and
 * interfaces for a custom sensor. The sensor interface exposes batching and reporting settings, a
 * current reading, and a ReadingChanged event whose arguments carry a reading with a timestamp and
 * a property dictionary.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
namespace Torritix.TechHub.Devices
{
    /// <summary>
    /// Flag values can combine, so 0x3 means both Freefall and WakeUp.
    /// </summary>
    [System.Flags]
    internal enum FreefallInterruptionStatus : uint
    {
        Freefall = 0x00000001,
        WakeUp = 0x00000002
    }

    /// <summary>
    /// The collector's OnReadingChanged matches on these two values and treats any other value as
    /// an unknown status.
    /// </summary>
    internal enum FreefallSensorStatus : uint
    {
        Ended = 0x00000000,
        Starting = 0x00000001
    }

    public interface ICustomSensor
    {
        string DeviceId { get; }
        uint MaxBatchSize { get; }
        uint MinimumReportInterval { get; }
        uint ReportInterval { get; set; }
        uint ReportLatency { get; set; }

        ICustomSensorReading GetCurrentReading();

        event Windows.Foundation.TypedEventHandler<ICustomSensor, ICustomSensorReadingChangedEventArgs> ReadingChanged;
    }

    public interface ICustomSensorReading
    {
        TimeSpan? PerformanceCount { get; }
        IReadOnlyDictionary<string, object> Properties { get; }
        DateTimeOffset Timestamp { get; }
    }

    public interface ICustomSensorReadingChangedEventArgs
    {
        ICustomSensorReading Reading { get; }
    }
}
