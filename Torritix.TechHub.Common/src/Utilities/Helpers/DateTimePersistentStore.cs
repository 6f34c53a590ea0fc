/*
 * Keeps one DateTime per key in a persistent store. Every read and write goes under one static
 * lock. A missing key, a failed read or an exception all yield DateTime.MinValue instead of an
 * error. GetTimeInfoAndNormalizeDate clamps a stored time to at most maxDays before now.
 */
using Torritix.TechHub.Sdk.Common.Utilities.Logging;
using Torritix.TechHub.Sdk.Common.Utilities.Helpers;

namespace Torritix.TechHub.Common.Utilities.Helpers;

public class DateTimePersistentStore
{
    private readonly IDtpLog _log;
    private readonly IPersistentStore _persistentStore;
    private const string DateTimePersistentStoreErrorMsg = "Exception occurs in DateTimePersistentStore";
    /// <summary>
    /// Static, so instances wrapping different stores still serialize against each other.
    /// </summary>
    private static readonly object _dataPeristentStoreLock = new();

    public DateTimePersistentStore(IDtpLog log, IPersistentStore persistentStore)
    {
        _log = log;
        _persistentStore = persistentStore;
    }

    /// <summary>
    /// Duration() makes far-future times count as out of range too. With maxDays 7, a time 3 days
    /// ago is returned unchanged, while one 10 days ago becomes now minus 7 days.
    /// </summary>
    private DateTime NormalizeDate(string key, DateTime rawTime, uint maxDays = 7)
    {
        var now = DateTime.UtcNow;

        if ((now - rawTime).Duration() < TimeSpan.FromDays(maxDays))
        {
            _log.Trace($"{nameof(NormalizeDate)}: Last collecting time is {rawTime}");
            return rawTime;
        }

        _log.Debug($"{nameof(NormalizeDate)}({key}): Data from {rawTime} is older than {maxDays} days. Skipping outdated records and collecting only the last {maxDays} days.");
        return now.AddDays(-(1 * maxDays));
    }

    /// <summary>
    /// A missing key gives DateTime.MinValue, which normalizes to now minus maxDays.
    /// </summary>
    public DateTime GetTimeInfoAndNormalizeDate(string key, uint maxDays = 7)
    {
        return NormalizeDate(key, GetTimeInfo(key), maxDays);
    }

    public DateTime GetTimeInfo(string key)
    {
        try
        {
            lock (_dataPeristentStoreLock)
            {
                // A key that exists but cannot be read as a DateTime falls through to the final
                // MinValue return.
                if (_persistentStore.ContainsKey(key))
                {
                    (bool success, DateTime value) = _persistentStore.TryGetValue<DateTime>(key);
                    if (success)
                    {
                        _log.Trace($"{nameof(GetTimeInfo)}: Last collecting time is {value}");
                        return value;
                    }
                }
                else
                {
                    // Not found
                    return DateTime.MinValue;
                }
            }

        }
        catch (Exception ex)
        {
            // The exception is logged and swallowed, and the caller gets MinValue.
            _log.Error(ex, DateTimePersistentStoreErrorMsg).Debug(ex, $"Accessing {key} from persistent store.");
        }

        // Not found
        return DateTime.MinValue;
    }

    public void SetTimeInfo(string key, DateTime timeInfo)
    {
        try
        {
            lock (_dataPeristentStoreLock)
            {
                // The old entry is removed before writing. If SetValue then returns false, the key
                // stays absent.
                if (_persistentStore.ContainsKey(key))
                {
                    _persistentStore.Remove(key);
                }

                if (!_persistentStore.SetValue(key, timeInfo))
                {
                    _log.Trace($"{nameof(SetTimeInfo)}: Failed to set value of {key} to persistent store.");
                }
            }
        }
        catch (Exception ex)
        {
            // Write errors are logged and swallowed, so callers cannot tell whether the value was
            // saved.
            _log.Error(ex, DateTimePersistentStoreErrorMsg).Debug(ex, $"Accessing {key} from persistent store.");
        }
    }
}
