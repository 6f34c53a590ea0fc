/*
 * Cleans path and text input using strings taken from StringDecoder. RemoveSpecialCharacters keeps
 * only characters that appear in a fixed one-character list. PathFilter and SecurityPathFilter
 * share the same normalisation: a character swap, replacement of characters the platform rejects
 * in paths and file names, then a rebuild through Path.Combine. SecurityPathFilter goes further:
 * paths under a Common.WHITE_LIST_PATH entry pass as they are, while others are lowercased and
 * stripped of fixed patterns until none remain, and an exact Common.BLACK_LIST_PATH match becomes
 * an empty string.
 */
using EncodedStrings;
using System;
using System.IO;
using System.Collections.Generic;
using System.Text;

namespace FortifyUtils.BrokenAccess
{
    public class Validator
    {
        /// <summary>
        /// Keys and values are the same strings, so a lookup both tests membership and returns the
        /// character to keep. The initializer calls Add, so two entries that decoded to the same
        /// string would throw and make the Validator type unusable.
        /// </summary>
        private readonly static Dictionary<string, string> pathCharWhiteList = new Dictionary<string, string>()
        {
            {StringDecoder.StringEntry22(), StringDecoder.StringEntry22()}, { StringDecoder.StringEntry23(), StringDecoder.StringEntry23()}, {StringDecoder.StringEntry08(), StringDecoder.StringEntry08()}, {StringDecoder.StringEntry24(), StringDecoder.StringEntry24()}, {StringDecoder.StringEntry25(), StringDecoder.StringEntry25()}, {StringDecoder.StringEntry26(), StringDecoder.StringEntry26()}, {StringDecoder.StringEntry27(), StringDecoder.StringEntry27()}, {StringDecoder.StringEntry28(), StringDecoder.StringEntry28()}, {StringDecoder.StringEntry29(), StringDecoder.StringEntry29()}
            , { StringDecoder.StringEntry30(), StringDecoder.StringEntry30()}, {StringDecoder.StringEntry31(), StringDecoder.StringEntry31()}, {StringDecoder.StringEntry32(), StringDecoder.StringEntry32()}, {StringDecoder.StringEntry33(), StringDecoder.StringEntry33()}, {StringDecoder.StringEntry34(), StringDecoder.StringEntry34()}, {StringDecoder.StringEntry35(), StringDecoder.StringEntry35()}, {StringDecoder.StringEntry36(), StringDecoder.StringEntry36()}, {StringDecoder.StringEntry37(), StringDecoder.StringEntry37()}, {StringDecoder.StringEntry38(), StringDecoder.StringEntry38()}
            , { StringDecoder.StringEntry39(), StringDecoder.StringEntry39()}, {StringDecoder.StringEntry40(), StringDecoder.StringEntry40()}, {StringDecoder.StringEntry41(), StringDecoder.StringEntry41()}, {StringDecoder.StringEntry42(), StringDecoder.StringEntry42()}, {StringDecoder.StringEntry43(), StringDecoder.StringEntry43()}, {StringDecoder.StringEntry44(), StringDecoder.StringEntry44()}, {StringDecoder.StringEntry45(), StringDecoder.StringEntry45()}, {StringDecoder.StringEntry46(), StringDecoder.StringEntry46()}, {StringDecoder.StringEntry47(), StringDecoder.StringEntry47()}
            , { StringDecoder.StringEntry48(), StringDecoder.StringEntry48()}, {StringDecoder.StringEntry49(), StringDecoder.StringEntry49()}, {StringDecoder.StringEntry50(), StringDecoder.StringEntry50()}, {StringDecoder.StringEntry51(), StringDecoder.StringEntry51()}, {StringDecoder.StringEntry52(), StringDecoder.StringEntry52()}, {StringDecoder.StringEntry53(), StringDecoder.StringEntry53()}, {StringDecoder.StringEntry54(), StringDecoder.StringEntry54()}, {StringDecoder.StringEntry55(), StringDecoder.StringEntry55()}, {StringDecoder.StringEntry56(), StringDecoder.StringEntry56()}, {StringDecoder.StringEntry57(), StringDecoder.StringEntry57()}
            , { StringDecoder.StringEntry58(), StringDecoder.StringEntry58()}, {StringDecoder.StringEntry59(), StringDecoder.StringEntry59()}, {StringDecoder.StringEntry60(), StringDecoder.StringEntry60()}, {StringDecoder.StringEntry61(), StringDecoder.StringEntry61()}, {StringDecoder.StringEntry62(), StringDecoder.StringEntry62()}, {StringDecoder.StringEntry63(), StringDecoder.StringEntry63()}, {StringDecoder.StringEntry64(), StringDecoder.StringEntry64()}, {StringDecoder.StringEntry65(), StringDecoder.StringEntry65()}, {StringDecoder.StringEntry66(), StringDecoder.StringEntry66()}, {StringDecoder.StringEntry67(), StringDecoder.StringEntry67()}, {StringDecoder.StringEntry68(), StringDecoder.StringEntry68()}, {StringDecoder.StringEntry69(), StringDecoder.StringEntry69()}, {StringDecoder.StringEntry70(), StringDecoder.StringEntry70()}, {StringDecoder.StringEntry71(), StringDecoder.StringEntry71()}, {StringDecoder.StringEntry72(), StringDecoder.StringEntry72()}, {StringDecoder.StringEntry73(), StringDecoder.StringEntry73()}, {StringDecoder.StringEntry74(), StringDecoder.StringEntry74()}, {StringDecoder.StringEntry75(), StringDecoder.StringEntry75()}, {StringDecoder.StringEntry76(), StringDecoder.StringEntry76()}, {StringDecoder.StringEntry77(), StringDecoder.StringEntry77()}, {StringDecoder.StringEntry78(), StringDecoder.StringEntry78()}, {StringDecoder.StringEntry79(), StringDecoder.StringEntry79()}, {StringDecoder.StringEntry80(), StringDecoder.StringEntry80()}, {StringDecoder.StringEntry81(), StringDecoder.StringEntry81()}, {StringDecoder.StringEntry82(), StringDecoder.StringEntry82()}, {StringDecoder.StringEntry83(), StringDecoder.StringEntry83()}, {StringDecoder.StringEntry84(), StringDecoder.StringEntry84()}, {StringDecoder.StringEntry85(), StringDecoder.StringEntry85()}, {StringDecoder.StringEntry86(), StringDecoder.StringEntry86()}, {StringDecoder.StringEntry10(), StringDecoder.StringEntry10()}, {StringDecoder.StringEntry09(), StringDecoder.StringEntry09()}, {StringDecoder.StringEntry87(), StringDecoder.StringEntry87()}, {StringDecoder.StringEntry88(), StringDecoder.StringEntry88()}, {StringDecoder.StringEntry89(), StringDecoder.StringEntry89()}, {StringDecoder.StringEntry90(), StringDecoder.StringEntry90()}, {StringDecoder.StringEntry91(), StringDecoder.StringEntry91()}, {StringDecoder.StringEntry92(), StringDecoder.StringEntry92()}, {StringDecoder.StringEntry93(), StringDecoder.StringEntry93()}, {StringDecoder.StringEntry94(), StringDecoder.StringEntry94()}, {StringDecoder.StringEntry95(), StringDecoder.StringEntry95()}, {StringDecoder.StringEntry96(), StringDecoder.StringEntry96()}, {StringDecoder.StringEntry97(), StringDecoder.StringEntry97()}, {StringDecoder.StringEntry98(), StringDecoder.StringEntry98()}, {StringDecoder.StringEntry99(), StringDecoder.StringEntry99()}, {StringDecoder.StringEntry100(), StringDecoder.StringEntry100()}, {StringDecoder.StringEntry101(), StringDecoder.StringEntry101()}, {StringDecoder.StringEntry102(), StringDecoder.StringEntry102()}, {StringDecoder.StringEntry103(), StringDecoder.StringEntry103()}, {StringDecoder.StringEntry104(), StringDecoder.StringEntry104()}, {StringDecoder.StringEntry105(), StringDecoder.StringEntry105()}, {StringDecoder.StringEntry106(), StringDecoder.StringEntry106() }
        };

        /// <summary>
        /// Walks the input one char at a time and appends only those chars whose one-character
        /// string is a key, keeping their order. A null input throws from ToCharArray, and an empty
        /// one returns an empty string. If only the first of two characters is listed, the result
        /// is that one character.
        /// </summary>
        public static string RemoveSpecialCharacters(string str)
        {
            char[] chars = str.ToCharArray();
            StringBuilder builderString = new StringBuilder();
            foreach (char c in chars)
            {
                string allowedChar;
                if (pathCharWhiteList.TryGetValue(c.ToString(), out allowedChar))
                {
                    builderString.Append(allowedChar);
                }
            }
            return builderString.ToString();
        }

        /// <summary>
        /// Returns one of three things: the normalised path unchanged inside a whitelisted base, a
        /// lowercased and pattern-stripped copy otherwise, or an empty string when that copy equals
        /// a blacklisted path.
        /// </summary>
        public static string SecurityPathFilter(string path)
        {
            bool allowAccess = false;

            char[] invalids = Path.GetInvalidPathChars();
            char[] invalidFilenameChars = Path.GetInvalidFileNameChars();

            try
            {
                // Swaps every occurrence of entry 09 for entry 10 before splitting; any exception
                // here is swallowed, and the path goes on unchanged.
                path = path.Replace(StringDecoder.StringEntry09(), StringDecoder.StringEntry10());
            }
            catch { }

            foreach (var c in invalids) path = path.Replace(c.ToString(), StringDecoder.StringEntry11());
            var dirs = path.Split(Path.DirectorySeparatorChar);
            if (dirs != null && dirs.Length > 0)
            {
                // Each segment has every character the platform rejects in file names replaced by
                // entry 11, which catches characters the path-level pass above allows.
                string root; for (int i = 0; i < dirs.Length; i++) foreach (var c in invalidFilenameChars) dirs[i] = dirs[i].Replace(c.ToString(), StringDecoder.StringEntry11());
                // The first segment starts the result, and entry 12 is appended to it only when
                // more segments follow; Path.Combine then adds the rest one by one. For segments
                // a, b and c the result is Combine(Combine(a + entry 12, b), c), and Path.Combine
                // drops everything before a segment it treats as rooted.
                root = dirs[0]; if (dirs.Length > 1) root += StringDecoder.StringEntry12();
                for (int i = 1; i < dirs.Length; i++) root = Path.Combine(root, dirs[i]);
                path = root;
            }

            // A path passes only if it begins with a whitelist entry, ignoring case, and still
            // lies inside that entry once both are made absolute. The first match ends the search.
            foreach (string whitePath in Common.WHITE_LIST_PATH)
            {
                if (path.StartsWith(whitePath, StringComparison.OrdinalIgnoreCase) && StaysWithin(path, whitePath))
                {
                    allowAccess = true;
                    break;
                }
            }

            if (!allowAccess)
            {
                // Lowercasing first means every pattern below is matched against lowercase text,
                // and the value returned for a path outside the whitelist is lowercase even when
                // no pattern matches.
                path = path.ToLower();

                string previous;
                // Removal repeats until a whole pass changes nothing, because deleting one
                // occurrence can join the text around it into a new one that a single pass would
                // leave behind. Every pattern is decoded from at least two bytes and so is
                // non-empty, which means each pass that changes the path shortens it and the loop
                // ends.
                do
                {
                    previous = path;

                    // The first two patterns join entry 13 with entry 14 or 15 through the
                    // platform separator, so the text they look for differs between Windows and
                    // Unix-like systems.
                    path = path.Replace(StringDecoder.StringEntry13() + Path.DirectorySeparatorChar + StringDecoder.StringEntry14(), string.Empty);

                    path = path.Replace(StringDecoder.StringEntry13() + Path.DirectorySeparatorChar + StringDecoder.StringEntry15(), string.Empty);

                    path = path.Replace(StringDecoder.StringEntry16(), string.Empty);

                    path = path.Replace(StringDecoder.StringEntry17(), string.Empty);

                    path = path.Replace(StringDecoder.StringEntry18(), string.Empty);

                    path = path.Replace(StringDecoder.StringEntry19(), string.Empty);

                    path = path.Replace(StringDecoder.StringEntry20(), string.Empty);

                    path = path.Replace(StringDecoder.StringEntry21(), string.Empty);
                } while (!string.Equals(path, previous, StringComparison.Ordinal));

                // A blacklist match compares the whole cleaned path, ignoring case, and yields an
                // empty string instead of the path. A path that only contains a blacklisted value
                // still passes.
                foreach (string blackPath in Common.BLACK_LIST_PATH)
                {
                    if (path.ToLower().Equals(blackPath.ToLower()))
                    {
                        return string.Empty;
                    }
                }
            }

            return path;
        }

        /// <summary>
        /// Resolves both paths with Path.GetFullPath, which applies the current directory to
        /// relative paths and collapses dot segments. A path such as base/../other, which starts
        /// with base as text, is therefore rejected once resolved.
        /// </summary>
        private static bool StaysWithin(string path, string basePath)
        {
            try
            {
                string fullPath = Path.GetFullPath(path);
                string fullBase = Path.GetFullPath(basePath).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
                // The base must match whole or be followed by a separator, so sibling names that
                // only start with the same text are not accepted.
                return fullPath.Equals(fullBase, StringComparison.OrdinalIgnoreCase)
                    || fullPath.StartsWith(fullBase + Path.DirectorySeparatorChar, StringComparison.OrdinalIgnoreCase);
            }
            catch
            {
                // Any exception while resolving either path, such as one for an invalid or
                // overlong path, counts as not inside the base.
                return false;
            }
        }

        /// <summary>
        /// Runs the same swap, character replacement and rebuild as the start of
        /// SecurityPathFilter, with no list checks and no lowercasing, so the two copies must be
        /// changed together to keep their results alike.
        /// </summary>
        public static string PathFilter(string path)
        {
            char[] invalids = Path.GetInvalidPathChars();
            char[] invalidFilenameChars = Path.GetInvalidFileNameChars();

            try
            {
                path = path.Replace(StringDecoder.StringEntry09(), StringDecoder.StringEntry10());
            }
            catch { }

            foreach (var c in invalids) path = path.Replace(c.ToString(), StringDecoder.StringEntry11());
            var dirs = path.Split(Path.DirectorySeparatorChar);
            if (dirs != null && dirs.Length > 0)
            {
                string root; for (int i = 0; i < dirs.Length; i++) foreach (var c in invalidFilenameChars) dirs[i] = dirs[i].Replace(c.ToString(), StringDecoder.StringEntry11());
                root = dirs[0]; if (dirs.Length > 1) root += StringDecoder.StringEntry12();
                for (int i = 1; i < dirs.Length; i++) root = Path.Combine(root, dirs[i]);
                path = root;
            }

            return path;
        }

        /// <summary>
        /// A null argument becomes entry 11; any other value, including an empty string, is
        /// returned as it is.
        /// </summary>
        public static string CheckArguments(string sArg)
        {
            if (sArg == null)
                sArg = StringDecoder.StringEntry11();
            return sArg;
        }

        #region Constructors

        public Validator() { }

        #endregion
    }
}
