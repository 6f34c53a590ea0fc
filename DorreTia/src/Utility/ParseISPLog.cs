/*
 * Reads a firmware update log line by line to decide whether the update succeeded. CheckLog tracks
 * two outcomes: an update result, and a scaler reboot result matched under either spelling.
 * CheckISPLog judges each outcome as pass or not, and CheckLog then combines them. An ISPMessages
 * line can also fill the caller's FWUpdateFailure with an error code and message. Errors while
 * filtering or reading are swallowed, so an unreadable file yields NotFound, while an error
 * partway through keeps the results already seen.
 */
using FortifyUtils.BrokenAccess;
using System;
using System.IO;

namespace DorreTia.Utility
{
    /// <summary>
    /// Error code and message for a failed update; the default constructor sets both to None, so a
    /// caller sees None when the log reports no qualifying failure.
    /// </summary>
    public class FWUpdateFailure
    {

        public string ErrorCode { get; set; }
        public string FailureMessage { get; set; }
        public FWUpdateFailure()
        {
            ErrorCode = "None";
            FailureMessage = "None";
        }
        public FWUpdateFailure(string errorCode, string failureMessage)
        {
            ErrorCode = errorCode;
            FailureMessage = failureMessage;
        }
    }

    public class ParseISPLog
    {
        /// <summary>
        /// Markers are searched for anywhere in a line; both reboot spellings feed the same result.
        /// </summary>
        private const string UpdateResult = "UpdateResult:";
        private const string ScalerRebootResult = "ScalerRebootResult:";
        private const string ScalarRebootResult = "ScalarRebootResult:";
        private const string ISPMessages = "ISPMessages:";

        //Return value in ISPLog: Pass/Fail
        public static ParseISPLogRes CheckLog(string ISPLogPath, ref FWUpdateFailure FWUpdateResult)
        {
            // Both results start as NotFound; a later matching line overwrites an earlier one, so
            // the last occurrence wins.
            ParseISPLogRes updateResult = ParseISPLogRes.NotFound;
            ParseISPLogRes scalarResult = ParseISPLogRes.NotFound;
            try
            {
                var path = Validator.SecurityPathFilter(ISPLogPath);
                using (var sr = File.OpenText(path))
                {
                    string line;
                    while ((line = sr.ReadLine()) != null)
                    {
                        // Checks run in this order, so a line holding several markers counts only
                        // under the first one that matches.
                        if (line.Contains(UpdateResult))
                        {
                            updateResult = CheckISPLog(line, UpdateResult) ? ParseISPLogRes.Success : ParseISPLogRes.Fail;
                        }
                        else if (line.Contains(ScalerRebootResult))
                        {
                            scalarResult = CheckISPLog(line, ScalerRebootResult) ? ParseISPLogRes.Success : ParseISPLogRes.Fail;
                        }
                        else if (line.Contains(ScalarRebootResult))
                        {
                            scalarResult = CheckISPLog(line, ScalarRebootResult) ? ParseISPLogRes.Success : ParseISPLogRes.Fail;
                        }
                        else if (line.Contains(ISPMessages))
                        {
                            Logger.LogLine(LogLevel.Official, string.Format("[ParseISPLog.CheckLog] line: {0}", line));
                            // Only the first non-empty piece is used: for a line starting with the
                            // marker, e.g. 'ISPMessages:<3,Timeout><70,X>', it is
                            // '<3,Timeout><70,X>'; any text before the marker would be taken
                            // instead.
                            string[] words = line.Split(ISPMessages, StringSplitOptions.RemoveEmptyEntries);
                            if (words != null && words.Length != 0)
                            {
                                string failures = words[0];
                                // Splitting the example on '<' gives '3,Timeout>' and '70,X>'.
                                string[] items = failures?.Split("<", StringSplitOptions.RemoveEmptyEntries);
                                if (items != null)
                                {
                                    foreach (string item in items)
                                    {
                                        string temp = item?.Replace(">", "");
                                        // With '>' removed, '3,Timeout' splits into code 3 and
                                        // message Timeout; items without a comma are skipped.
                                        string[] message = temp?.Split(",", StringSplitOptions.RemoveEmptyEntries);
                                        if (message != null && message.Length > 1)
                                        {
                                            // A non-numeric code throws FormatException, which
                                            // ends all parsing through the outer catch.
                                            int errorCode = Convert.ToInt32(message[0]);
                                            // Only codes 1-12 and 61-62 are recorded, and a later
                                            // match overwrites an earlier one; in the example 3 is
                                            // kept and 70 ignored.
                                            if ((errorCode >= 1 && errorCode <= 12) || (errorCode >= 61 && errorCode <= 62))
                                            {
                                                FWUpdateResult.ErrorCode = message[0];
                                                FWUpdateResult.FailureMessage = message[1];
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
            // NotFound in either result gives NotFound, both Success gives Success, and any other
            // mix, such as Success with Fail, gives Fail.
            if (updateResult == ParseISPLogRes.NotFound || scalarResult == ParseISPLogRes.NotFound)
                return ParseISPLogRes.NotFound;
            else if (updateResult == ParseISPLogRes.Success && scalarResult == ParseISPLogRes.Success)
                return ParseISPLogRes.Success;
            else
                return ParseISPLogRes.Fail;
        }

        /// <summary>
        /// Lowercases the first non-empty piece after splitting on key and strips its spaces, so
        /// 'UpdateResult: Pass ' gives 'pass' and true; text before the key, if any, is what gets
        /// tested, and anything but pass returns false.
        /// </summary>
        public static bool CheckISPLog(string line, string key)
        {
            Logger.LogLine(LogLevel.Official, string.Format("[ParseISPLog.CheckISPLog] line: {0}", line));
            string[] words = line.Split(key, StringSplitOptions.RemoveEmptyEntries);
            if (words != null && words.Length != 0)
            {
                string result = words[0].ToLower().Replace(" ", "");
                if (result.Equals("pass"))
                {
                    return true;
                }
            }
            return false;
        }
    }
}
