using System;
using System.Diagnostics;
using System.Linq;
using System.IO;

namespace Torritix.TechHub.Sdk.Common.Utilities.Helpers
{
    /// <summary>
    /// Helper methods to built more in depth version string of a file.
    /// </summary>
    public static class FileVersionInfoHelper
    {
        /// <summary>
        /// Retrives the extended product version of the given executable
        /// </summary>
        /// <param name="exePath">Executable to retrieve version information from</param>
        /// <returns>Product version separated with '.', with the private part in the 4th digit</returns>
        public static (string? ProductVersion, string? ErrorMessage) GetProductVersion(string exePath)
        {
            string? errorMessage = null;

            // A missing file is reported through the message with a null version instead of
            // throwing.
            if (!File.Exists(exePath))
            {
                return (null, $"{exePath} did not exist, not able to retrieve version information.");
            }

            var fileVersionInfo = FileVersionInfo.GetVersionInfo(exePath);
            var simpleProductVersion = fileVersionInfo.ProductVersion;

            // Null or non-numeric strings such as "1.2.3-beta" fail to parse and are returned
            // unchanged, with no error.
            if (!Version.TryParse(simpleProductVersion, out var version))
            {
                return (simpleProductVersion, null);
            }

            try
            {
                // Revision is -1 when the version has only two or three parts, e.g. "1.2.3", so
                // there is no fourth digit to replace.
                if (version.Revision == -1)
                {
                    return (simpleProductVersion, null);
                }

                if (version.Revision != fileVersionInfo.ProductPrivatePart)
                {
                    // Just setting ProductPrivatePart doesn't change the reported ProductVersion,
                    // so we construct the string ourselves
                    var parts = simpleProductVersion!.Split('.');

                    if (parts.Count() >= 3)
                    {
                        return ($"{parts[0]}.{parts[1]}.{parts[2]}.{fileVersionInfo.ProductPrivatePart}", null);
                    }
                }
            }
            catch (Exception ex)
            {
                // The unmodified product version is still returned next to this message.
                errorMessage = $"{ex}, failed to retrieve version information of '{exePath}'";
            }

            return (simpleProductVersion, errorMessage);
        }
    }
}
