/*
 * Stores per-model monitor data as JSON files under the user's local app data folder, one file per
 * model name and firmware version. Both public calls go through ReadModelCacheFromFile, which
 * builds and validates the path with RetrieveModelCacheFilePathWithSecurityCheck and returns the
 * raw JSON text. The caller then deserializes that text into DisplayModelCacheData. A write is a
 * read-modify-write: it loads the existing object, or starts a fresh one, replaces one member and
 * serializes the whole object back. Failures are mostly logged and reported as null, an empty
 * string or false rather than thrown.
 */
using System;
using System.IO;
using Newtonsoft.Json.Linq;

using Torritix.Client.Framework.Common;
using SOLTARIX.SA.Common;
using SOLTARIX.SA.Common.Settings;
using VcpCore.Common;

namespace SOLTARIX.SA.Plugins.User.DisplayManager
{
    /// <summary>
    /// All selects the whole DisplayModelCacheData object and Capabilities selects only its
    /// Capabilities string; when writing, All changes nothing and just rewrites what was read.
    /// </summary>
    public enum ModelCacheType
    {
        All,
        Capabilities
    }

    public class DisplayModelCache : IDisposable
    {
        /// <summary>
        /// Every use is null-conditional, so once Dispose or the finalizer clears this field,
        /// logging stops without errors.
        /// </summary>
        private ILog _log = null;

        public DisplayModelCache(ILog log)
        {
            _log = log;
        }

        ~DisplayModelCache()
        {
            _log = null;
        }

        /// <summary>
        /// The class tag on each message lets these entries be picked out of a shared log; isError
        /// chooses Error over Info.
        /// </summary>
        private void WriteLog(string message, bool isError = false)
        {
            if (isError)
            {
                _log?.Error("[DisplayModelCache] " + message);
            }
            else
            {
                _log?.Info("[DisplayModelCache] " + message);
            }
        }


        public void Dispose()
        {
            _log = null;
        }

        // write MODELSTRING_FWVERSION.json to target location:
        // %LOCALAPPDATA%\Torritix\Torritix Display and Peripheral Manager\Display\ModelCache\
        // serialized string in JSON format with target data as content
        private bool WriteModelCacheToFile(MonitorInfo mo, object data)
        {
            string unusedInfo = string.Empty;

            WriteLog($"[WriteModelCacheToFile] enter");

            // get file path
            string full_file_path;
            // Path resolution also creates the cache folder if needed and validates it, so false
            // here means there is no usable location.
            if (!RetrieveModelCacheFilePathWithSecurityCheck(mo, out full_file_path))
            {
                WriteLog($"[WriteModelCacheToFile][RetrieveModelCacheFilePathWithSecurityCheck] failed");
                return false;
            }

            // The file itself is validated only when it already exists; a new file relies on the
            // folder check made during path resolution.
            if (File.Exists(full_file_path))
            {
                if (!SOLTARIXFileSecurity.ValidateFilePath(full_file_path, out unusedInfo, false, false))
                {
                    WriteLog($"[WriteModelCacheToFile][ValidateFilePath] full file path invalid: {unusedInfo}");
                    return false;
                }
            }

            // write file
            try
            {
                WriteLog($"[WriteModelCacheToFile] do SetJsonContentFromSerializedString");

                // JToken.FromObject turns the object into a JSON tree and ToString renders it as
                // indented text; a serialization or write exception falls through to return false.
                bool writeResult = SOLTARIXFileSecurity.SetJsonContentFromSerializedString(JToken.FromObject(data).ToString(), full_file_path, ref unusedInfo);

                WriteLog($"[WriteModelCacheToFile] SetJsonContentFromSerializedString result: {writeResult}, info: {unusedInfo}");

                return writeResult;
            }
            catch (Exception e)
            {
                WriteLog($"[WriteModelCacheToFile] do SetJsonContentFromSerializedString got exception: {e.Message}");
            }


            return false;
        }


        private bool RetrieveModelCacheFilePathWithSecurityCheck(MonitorInfo mo, out string cache_file_path)
        {
            // The output starts empty so callers get a defined value on every false return.
            cache_file_path = string.Empty;

            string folder_path = string.Empty;
            string local_app_folder = string.Empty;

            if ((mo == null) || (mo.edid == null))
            {
                WriteLog($"[RetrieveModelCacheFilePathWithSecurityCheck] monitor info or edid is null");
                return false;
            }

            // ServiceTag must be present even though it is not part of the file name, so two
            // monitors with the same model and firmware share one cache file.
            if ((string.IsNullOrEmpty(mo.modelName)) ||
                (string.IsNullOrEmpty(mo.FwVersion)) ||
                (string.IsNullOrEmpty(mo.edid.ServiceTag)))
            {
                WriteLog($"[RetrieveModelCacheFilePathWithSecurityCheck] at least one of necessary data is null");
                return false;
            }

            // get c:\user\ name\app data\local folder
            try
            {
                // Any exception or empty result from the helper ends the lookup, because no cache
                // folder can be built without this base path.
                local_app_folder = WTSFunction.CheckUserLocalAppDataPath((string)null, _log);
                if (string.IsNullOrEmpty(local_app_folder))
                {
                    WriteLog($"[RetrieveModelCacheFilePathWithSecurityCheck][WTSFunction.CheckUserLocalAppDataPath] get null path returned");
                    return false;
                }
            }
            catch (Exception e)
            {
                WriteLog($"[RetrieveModelCacheFilePathWithSecurityCheck][WTSFunction.CheckUserLocalAppDataPath] get exception: {e.Message}");
                return false;
            }

            // get cache path folder
            folder_path = Path.Combine(local_app_folder, @"Torritix\Torritix Display and Peripheral Manager\Display\ModelCache");
            // Because the folder is created here, even a read of a missing cache leaves the
            // directory tree in place.
            if (!Directory.Exists(folder_path))
            {
                WriteLog($"[RetrieveModelCacheFilePathWithSecurityCheck] target cache folder doesn't exist: {CommonFunctions.MaskUserName(folder_path)}");
                Directory.CreateDirectory(folder_path);
            }

            // check foldr security
            string unusedInfo;
            // Validation runs after creation so that the folder actually used is the one checked.
            if (!SOLTARIXFileSecurity.ValidateFilePath(folder_path, out unusedInfo, false, false))
            {
                WriteLog($"[RetrieveModelCacheFilePathWithSecurityCheck][ValidateFilePath] folder path invalid: {unusedInfo}");
                return false;
            }

            // Both parts are upper-cased, so model "abc" with firmware "1.0a" gives
            // "ABC_1.0A.json" and lookups differing only in case hit the same file.
            string cache_file_name = mo.modelName.ToUpper() + "_" + mo.FwVersion.ToUpper() + ".json";
            cache_file_path = Path.Combine(folder_path, cache_file_name);

            return true;
        }


        private string ReadModelCacheFromFile(VcpCore.Common.MonitorInfo mo)
        {
            string unusedInfo = string.Empty;

            WriteLog($"[ReadModelCacheFromFile] enter");

            // get file path
            string full_file_path;
            // Reads and writes resolve the path the same way, so both target the same file for a
            // given monitor.
            if (!RetrieveModelCacheFilePathWithSecurityCheck(mo, out full_file_path))
            {
                WriteLog($"[ReadModelCacheFromFile][RetrieveModelCacheFilePathWithSecurityCheck] failed");
                return string.Empty;
            }

            // if target file doesn't exist, return empty
            if (!File.Exists(full_file_path))
            {
                WriteLog($"[ReadModelCacheFromFile] target file doesn't exist: {CommonFunctions.MaskUserName(full_file_path)}");
                return string.Empty;
            }

            if (!SOLTARIXFileSecurity.ValidateFilePath(full_file_path, out unusedInfo, false, false))
            {
                WriteLog($"[ReadModelCacheFromFile][ValidateFilePath] full file path invalid: {unusedInfo}");
                return string.Empty;
            }

            // read json content
            try
            {
                WriteLog($"[ReadModelCacheFromFile] do GetSerializedJsonString");

                string json_data = SOLTARIXFileSecurity.GetSerializedJsonString(full_file_path, ref unusedInfo);
                // A null and an empty result are both treated as a miss; unusedInfo carries the
                // helper's reason into the log.
                if (string.IsNullOrEmpty(json_data))
                {
                    WriteLog($"[ReadModelCacheFromFile] do GetSerializedJsonString failed. info: {unusedInfo}");

                    return string.Empty;
                }

                return json_data;
            }
            catch (Exception e)
            {
                WriteLog($"[ReadModelCacheFromFile] do GetSerializedJsonString got exception: {e.Message}");
            }

            return String.Empty;
        }

        /// <summary>
        /// Returns the Capabilities string for Capabilities, which may be null if the file lacked
        /// it, and the whole DisplayModelCacheData for All. It returns null when there is no file,
        /// the JSON cannot be parsed, or it deserializes to null, so callers must check for null
        /// and cast by type.
        /// </summary>
        public object ReadSpecificTypeFromCache(MonitorInfo mo, ModelCacheType type)
        {
            // read all data from file
            string content = ReadModelCacheFromFile(mo);
            if (string.IsNullOrEmpty(content))
            {
                WriteLog($"[ReadSpecificTypeFromCache] content is empty");
                return null;
            }

            // check all
            DisplayModelCacheData cache_data = null;
            try
            {
                cache_data = Newtonsoft.Json.JsonConvert.DeserializeObject<DisplayModelCacheData>(content);
            }
            catch (Exception e)
            {
                WriteLog($"[ReadSpecificTypeFromCache] DeserializeObject got exception: {e.Message}");

                return null;
            }

            if (cache_data == null)
            {
                WriteLog($"[ReadSpecificTypeFromCache] DeserializeObject got null result");
                return null;
            }

            // check the type
            WriteLog($"[ReadSpecificTypeFromCache] query the type: {ModelCacheType.Capabilities}");
            if (type == ModelCacheType.Capabilities)
            {
                return cache_data.Capabilities;
            }

            return cache_data;
        }

        /// <summary>
        /// Existing content is loaded first so that members other than the one updated survive the
        /// rewrite; the return value reflects only whether the file write succeeded.
        /// </summary>
        public bool WriteSpecificTypeToCache(MonitorInfo mo, ModelCacheType type, object source)
        {
            // first read all data from file
            DisplayModelCacheData cache_data = null;
            string content = ReadModelCacheFromFile(mo);
            if (string.IsNullOrEmpty(content))
            {
                WriteLog($"[WriteSpecificTypeToCache] query content from file got empty string");
                // With no cached content, a new empty object becomes the base, so the first write
                // creates the file.
                cache_data = new DisplayModelCacheData();
            }
            else
            {
                try
                {
                    cache_data = Newtonsoft.Json.JsonConvert.DeserializeObject<DisplayModelCacheData>(content);
                }
                catch (Exception e)
                {
                    // Unparseable content is replaced rather than blocking the update, so a
                    // corrupt file gets overwritten with fresh data.
                    WriteLog($"[WriteSpecificTypeToCache] create new data due to DeserializeObject content got exception: {e.Message}");

                    cache_data = new DisplayModelCacheData();
                }

                if (cache_data == null)
                {
                    WriteLog($"[WriteSpecificTypeToCache] create new data due to DeserializeObject got null result");
                    cache_data = new DisplayModelCacheData();
                }
            }

            // check the type
            WriteLog($"[WriteSpecificTypeToCache] update the type: {ModelCacheType.Capabilities}");
            if (type == ModelCacheType.Capabilities)
            {
                // The is-test is false for null, so a null source leaves the existing Capabilities
                // value unchanged.
                if (source is string)
                {
                    cache_data.Capabilities = (string)source;
                }
                else
                {
                    WriteLog($"[WriteSpecificTypeToCache] FAILED. expected type: string, but yours: {source?.GetType()}");
                }
            }

            // write to file
            if (!WriteModelCacheToFile(mo, cache_data))
            {
                WriteLog($"[WriteSpecificTypeToCache] update to file FAILED.");
                return false;
            }

            return true;
        }
    }
}
