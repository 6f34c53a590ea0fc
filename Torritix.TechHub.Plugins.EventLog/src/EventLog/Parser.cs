using System.Globalization;

namespace Torritix.TechHub.Plugins.EventLog.Utilities
{
    public static class Parser
    {
        public static bool TryParseDecimalToUlong(string text, out ulong value) =>
            ulong.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out value);
    }
}
