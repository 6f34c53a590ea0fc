using System.Globalization;

namespace App.Kvm
{
    /// <summary>
    /// The text form of times sent over the service pipe: round-trip ISO 8601.
    /// </summary>
    internal static class DateTimeUtils
    {
        /// <summary>Empty for a default time.</summary>
        public static string ToString(DateTime time) =>
            time == default ? string.Empty : time.ToString("O", CultureInfo.InvariantCulture);

        /// <summary>A default time for text that is not a time.</summary>
        public static DateTime ToDateTime(string text) =>
            DateTime.TryParse(text, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind, out var time) ? time : default;
    }
}
