/*
 * Maps language indexes 0 to 12 to language name strings, and separately lists the same thirteen
 * names in a different order.
 */
using System.Collections.Generic;

namespace DorreTia.Data
{
    public class SupportLanguage
    {
        public static Dictionary<int, string> LanguagesMap = new Dictionary<int, string>()
        {
            {0,   "English"},
            {1,   "Deutsch" },
            {2,   "Spanish" },
            {3,   "French" },
            {4,   "Japanese" },
            {5,   "Portuguese" },
            {6,   "Russian" },
            {7,   "Chinese_S" },
            {8,   "Chinese_T" },
            {9,   "Korean" },
            {10,  "Italian" },
            {11,  "French_C" },
            {12,  "preferredLanguage" },
        };

        /// <summary>
        /// The order here differs from the map's keys, so an array position is not a map index:
        /// "Deutsch" is key 1 but position 3.
        /// </summary>
        public static string[] Languages = { "English", "Chinese_S", "Chinese_T", "Deutsch", "Spanish", "French", "Japanese", "Portuguese", "Russian", "Korean", "Italian", "French_C", "preferredLanguage" };
    }
}
