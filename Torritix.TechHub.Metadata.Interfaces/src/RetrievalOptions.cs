namespace Torritix.TechHub.Metadata.Interfaces;

/// <summary>
/// Values start at 1 and are explicit, so zero is never a valid option; keep existing numbers when
/// adding members.
/// </summary>
public enum RetrievalOptions
{
  /// <summary>
  /// Historical periodic data.  Requires a StartTime, EndTime, and Interval
  /// </summary>
  HistoricalPeriodic = 1,

  /// <summary>
  /// Historical periodic data.  You supply the StartTime and EndTime.  The system
  /// requests the interval from the underlying equipment
  /// </summary>
  HistoricalNonPeriodic = 2,

  /// <summary>
  /// Retrieve the data available now
  /// </summary>
  Current = 3,

  /// <summary>
  /// Receives data by subscription rather than a one-time request.
  /// </summary>
  Subscribe = 4,

  /// <summary>
  /// Retrieves the last N samples.  In preview - not yet used.
  /// </summary>
  LastNSamples = 5,

  /// <summary>
  /// Retrieves the data from the last N days.  In preview - not yet used.
  /// </summary>
  LastNDays = 6,

  /// <summary>
  /// Retrieves the last sample for each day over the last N days.  In preview - not yet used.
  /// </summary>
  LastSampleLastNDays = 7,

  /// <summary>
  /// Retrieves the last sample.
  /// </summary>
  Last = 8,

  /// <summary>
  /// Retrieves the samples of the last calendar day.
  /// </summary>
  LastDay = 9,

  /// <summary>
  /// Retrieves the samples of the last 24 hours.
  /// </summary>
  Last24Hours = 10,

  /// <summary>
  /// Retrieves the samples of the last stored file.
  /// </summary>
  LastFile = 11,

  /// <summary>
  /// Retrieves the latest sample.
  /// </summary>
  Latest = 12,

  /// <summary>
  /// Retrieves every sample kept.
  /// </summary>
  AllTime = 13,

  /// <summary>
  /// Retrieves the samples stamped after a given age.
  /// </summary>
  TimeStampAfter = 14,
}
