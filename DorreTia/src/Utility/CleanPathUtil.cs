/*
 * Filters a path string one character at a time. ASCII digits, ASCII letters, / . - _ and space
 * are kept, and every other character becomes '%', so the length never changes. For example,
 * "a:b\c" becomes "a%b%c", and null returns null.
 */
namespace DorreTia.Utility
{
    public class CleanPathUtil
    {
        public static string cleanString(string aString)
        {
            if (aString == null)
            {
                return null;
            }
            string cleanString = "";
            for (int i = 0; i < aString.Length; ++i)
            {
                cleanString = cleanString + cleanChar(aString[i]);
            }
            return cleanString;
        }

        /// <summary>
        /// The three loops test the ASCII ranges 48–57 ('0'–'9'), 65–90 ('A'–'Z') and 97–122
        /// ('a'–'z'). Letters outside ASCII, such as 'é', fall through to '%'.
        /// </summary>
        private static char cleanChar(char aChar)
        {

            // 0 - 9
            for (int i = 48; i < 58; ++i)
            {
                if (aChar == i) return (char)i;
            }
            // allow ascii letters
            for (int i = 65; i < 91; ++i)
            {
                if (aChar == i) return (char)i;
            }
            for (int i = 97; i < 123; ++i)
            {
                if (aChar == i) return (char)i;
            }

            // other valid characters
            switch (aChar)
            {
                case '/': return '/';
                case '.': return '.';
                case '-': return '-';
                case '_': return '_';
                case ' ': return ' ';
            }
            return '%';
        }
    }
}
