/*
 * Keeps an ordered, duplicate-free list of string keys in memory and mirrors it to a JSON array
 * file in the resource folder. Initialize clears the list and reloads it from that file. Adds and
 * removals change the list and then rewrite the whole file. Every change and every file write
 * takes one shared lock object, and because C# locks are reentrant the add and remove paths can
 * call the writer while already holding it. Exceptions are caught and turned into a message in the
 * out info string with a false return.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using SOLTARIX.SA.Common.Settings;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace SOLTARIX.SA.Plugins.SettingsManager
{
    public static class TemporaryResource
    {
        /// <summary>
        /// AddToTemporaryResourceList replaces this field with a new list, while RemoveItem and
        /// LoadResourceList change the existing instance in place.
        /// </summary>
        private static List<string> _temporaryResourceList = new List<string>();
        private static readonly object _lock = new object();

        /// <summary>
        /// Computed once, when the class is first used, from the resource folder path at that
        /// moment.
        /// </summary>
        private static string _filePath = Path.Combine(GlobalDefinitions.ResourcePath, "TemporaryResource.txt");

        public static void Initialize()
        {
            _temporaryResourceList = new List<string>();
            LoadResourceList(out _);
        }

        /// <summary>
        /// Returns the field itself, not a copy, so a caller holding it sees later removals but not
        /// a list replaced by a later add.
        /// </summary>
        public static List<string> GetTemporaryResourceList()
        {
            return _temporaryResourceList;
        }

        public static bool AddToTemporaryResourceList(string key, out string info)
        {
            info = string.Empty;

            try
            {
                // update in-memory list under lock
                lock (_lock) {
                    // Prepend puts the key first and Distinct keeps each first occurrence, so an
                    // existing key moves to the front: [b, a] plus a gives [a, b, a], then [a, b].
                    _temporaryResourceList = _temporaryResourceList
                                              .Prepend(key)
                                              .Distinct()
                                              .ToList();

                    // write inside lock
                    WriteToResourceList(out info);
                }

                return true;
            }
            catch (Exception e)
            {
                info = "[TemporaryResource] WriteToResourceList Exception: " + e.Message;
                return false;
            }
        }

        public static bool RemoveItem(string key, out string info)
        {
            info = string.Empty;

            try
            {
                lock (_lock) {
                    // Only the first match is removed; an absent key leaves the list unchanged,
                    // but the file is still rewritten.
                    _temporaryResourceList.Remove(key);
                    WriteToResourceList(out info);
                }

                return true;
            }
            catch (Exception e)
            {
                info = "[TemporaryResource] RemoveItem Exception: " + e.Message;
                return false;
            }
        }

        public static bool WriteToResourceList(out string info)
        {
            info = string.Empty;
            try
            {
                if (!Directory.Exists(GlobalDefinitions.ResourcePath))
                {
                    Directory.CreateDirectory(GlobalDefinitions.ResourcePath);
                }

                // The folder check must pass before anything is written, whereas a failed
                // permission change below only records a message in info and the write still goes
                // ahead.
                if (!SOLTARIXFileSecurity.CheckFold(GlobalDefinitions.ResourcePath, out string message, out string _))
                {
                    info = "[TemporaryResource] WriteToResourceList SOLTARIXFileSecurity.CheckFold failed: " + message;
                    return false;
                }

                if (!SOLTARIXFileSecurity.SetFolderPermissions_UserReadAndExecute(GlobalDefinitions.ResourcePath, out info))
                {
                    info = "[TemporaryResource] WriteToResourceList SetFolderPermissions_UserReadAndExecute failed: " + info;
                }
            }
            catch (Exception e)
            {
                info = "[TemporaryResource] WriteToResourceList CreateDirectory Exception: " + e.Message;
                return false;
            }

            try
            {
                lock (_lock) {
                    // Serializes the whole current list as a JSON array and hands it to the file
                    // helper for the target path.
                    SOLTARIXFileSecurity.SetJsonContentFromSerializedString(JToken.FromObject(_temporaryResourceList).ToString(), _filePath, ref info);
                }

                return true;
            }
            catch (Exception e)
            {
                info = "[TemporaryResource] WriteToResourceList SetJsonContentFromSerializedString Exception: " + e.Message;
                return false;
            }
        }

        public static bool LoadResourceList(out string info)
        {
            info = string.Empty;

            try
            {
                // Initialize ignores this result, so on a first run with no file the list simply
                // starts empty.
                if (!File.Exists(_filePath))
                {
                    info = "[TemporaryResource] LoadResourceList file not found: " + _filePath;
                    return false;
                }

                if (!SOLTARIXFileSecurity.ValidateFilePath(_filePath, out string message, false, false))
                {
                    info = "[TemporaryResource] LoadResourceList SOLTARIXFileSecurity.ValidateFilePath failed: " + message;
                    return false;
                }

                string jsonContent = SOLTARIXFileSecurity.GetSerializedJsonString(_filePath, ref info);
                // An empty or null file body counts as success and adds no items.
                if (string.IsNullOrEmpty(jsonContent))
                {
                    return true;
                }

                lock (_lock)
                {
                    var array = JArray.Parse(jsonContent);
                    foreach (var item in array)
                    {
                        // Items are appended after whatever the list already holds, with no
                        // duplicate removal; Initialize clears the list before calling this.
                        _temporaryResourceList.Add(item.ToString());
                    }
                }

                return true;
            }
            catch (Exception e)
            {
                info = "[TemporaryResource] LoadResourceList exception: " + e.Message;
                return false;
            }
        }
    }
}
