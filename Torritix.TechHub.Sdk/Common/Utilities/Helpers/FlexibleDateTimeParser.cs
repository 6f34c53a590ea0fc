using System.Globalization;

namespace Torritix.TechHub.Sdk.Common.Utilities.Helpers;

/// <summary>
/// Parses the date and time texts that firmware and system logs write: the invariant culture's form, the current
/// culture's form and the compact and day-first forms below.
/// </summary>
public static class FlexibleDateTimeParser
{
    private static readonly string[] ExactFormats =
    [
        "yyyyMMddHHmmss",
        "dd/MM/yyyy HH:mm:ss",
        "dd.MM.yyyy HH:mm:ss",
    ];

    public static bool TryParse(string text, out DateTime result)
    {
        result = default;
        if (string.IsNullOrWhiteSpace(text))
        {
            return false;
        }

        text = text.Trim();
        return DateTime.TryParse(text, CultureInfo.InvariantCulture, DateTimeStyles.AllowWhiteSpaces, out result)
            || DateTime.TryParse(text, CultureInfo.CurrentCulture, DateTimeStyles.AllowWhiteSpaces, out result)
            || DateTime.TryParseExact(text, ExactFormats, CultureInfo.InvariantCulture, DateTimeStyles.AllowWhiteSpaces, out result);
    }

    public static DateTime Parse(string text) =>
        TryParse(text, out var result) ? result : throw new FormatException($"'{text}' is not a date and time");
}
