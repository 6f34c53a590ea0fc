/*
 * Keeps, per monitor key, an on/off flag and a list of app entries (name, icon, exe name, path),
 * and persists them as a JSON file under the user profile directory. One shared EAAppDataHandler
 * is obtained through GetInstance. Its lookup and update methods create a default entry when a key
 * is missing, and they read and write through INSTANCE, so GetInstance must run before any of
 * them. LoadAppDataFile replaces the whole dictionary from the file. SaveAppDataFile writes it
 * back under lockSave, directly or on a new thread.
 */
using Microsoft.Win32;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Diagnostics.Eventing.Reader;
using System.Threading;

#pragma warning disable CS0168 //不顯示 declared but not use的警告訊息

namespace DorreTia.Utility
{
    public class EAModeData
    {        
        public string AppName { get; set; }
        public string AppIcon { get; set; }
        public string AppExeName { get; set; }        
        public string AppPath { get; set; }

        public EAModeData(string name, string icon, string exename, string pth)
        {
            AppName = name;
            AppIcon = icon;
            AppExeName = exename;
            AppPath = pth;
        }

        /// <summary>
        /// Empty strings rather than nulls, so a default-built entry has no null fields.
        /// </summary>
        public EAModeData()
        {
            AppName = "";
            AppIcon = "";
            AppExeName = "";
            AppPath = "";
        }        
    }    

    public class MonitorEAModeData
    {
        public bool bEAMode { get; set; }

        public List<EAModeData> eaModeData { get; set; }

        public MonitorEAModeData(bool bAutoMode_, List<EAModeData> EAModeData_)
        {
            bEAMode = bAutoMode_;
            eaModeData = EAModeData_;
        }

        /// <summary>
        /// Parameterless constructor gives a disabled entry with an empty, non-null list, so
        /// callers can add apps without a null check.
        /// </summary>
        public MonitorEAModeData()
        {
            bEAMode = false;
            eaModeData = new List<EAModeData>(); ;            
        }
    }

    public class EAAppDataHandler
    {
        public static readonly string AppDatafileName = "EAAppList.json";
        public static readonly string AppDatafile = ProgramDataHandler.UserProfilePth + @"\" + AppDatafileName;      
        /// <summary>
        /// Folder path for app icons, built with a trailing backslash so a file name can be
        /// appended directly.
        /// </summary>
        public static string Iconpth = @"" + ProgramDataHandler.UserProfilePth + @"\AppIcon\";

        public Dictionary<string, MonitorEAModeData> MonitorAppDataDic { get; set; }

        /// <summary>
        /// Static lock shared by the dictionary updates and the save, so a save never serializes a
        /// dictionary that is being changed.
        /// </summary>
        private static object lockSave = new object();

        private static EAAppDataHandler INSTANCE = null;

        private Thread ThthSaveAppDataFile;

        /// <summary>
        /// Lazily creates the single instance with an empty dictionary on first call, and returns
        /// that same object on later calls.
        /// </summary>
        public static EAAppDataHandler GetInstance()
        {
            if (INSTANCE == null)
            {
                INSTANCE = new EAAppDataHandler();
                INSTANCE.MonitorAppDataDic = new Dictionary<string, MonitorEAModeData>();
            }
            return INSTANCE;
        }

        public string MonitorKey = "";
        public EAAppDataHandler()
        {
            
        }

        /// <summary>
        /// Same as GetAppDataList but keyed by the MonitorKey field. A missing key gets a new entry
        /// with the flag set to true and no apps.
        /// </summary>
        public MonitorEAModeData GetCurAppDataList()
        {            
            if (!INSTANCE.MonitorAppDataDic.ContainsKey(MonitorKey))
            {                
                List<EAModeData> eaData = new List<EAModeData>();
                MonitorEAModeData MEaData = new MonitorEAModeData(true, eaData);
                UpdateAppDic(MonitorKey, MEaData);
            }
            return INSTANCE.MonitorAppDataDic[MonitorKey];
        }

        public MonitorEAModeData GetAppDataList(string MonitorKey)
        {
            if (!INSTANCE.MonitorAppDataDic.ContainsKey(MonitorKey))
            {
                List<EAModeData> eaData = new List<EAModeData>();
                MonitorEAModeData MEaData = new MonitorEAModeData(true, eaData);
                UpdateAppDic(MonitorKey, MEaData);
            }
            return INSTANCE.MonitorAppDataDic[MonitorKey];
        }

        /// <summary>
        /// Returns whether the key already existed. On a miss it also adds a disabled entry: the
        /// first CheckAppDic("A") returns false and stores {false, []}, and a second call returns
        /// true.
        /// </summary>
        public bool CheckAppDic(string MonitorKey)
        {
            lock (lockSave)
            {
                if (!MonitorAppDataDic.ContainsKey(MonitorKey))
                {
                    List<EAModeData> eaData = new List<EAModeData>();
                    MonitorEAModeData MEaData = new MonitorEAModeData(false, eaData);
                    INSTANCE.MonitorAppDataDic.Add(MonitorKey, MEaData);
                    return false;
                }
                else
                    return true;
            }
        }

        /// <summary>
        /// Sets only the flag of an existing entry and keeps its app list. A new key gets an empty
        /// list.
        /// </summary>
        public void UpdateAppDicstatus(string MonitorKey, bool status)
        {
            lock (lockSave)
            {
                if (MonitorAppDataDic.ContainsKey(MonitorKey))
                {
                    INSTANCE.MonitorAppDataDic[MonitorKey].bEAMode = status;
                }
                else
                {
                    List<EAModeData> eaData = new List<EAModeData>();
                    MonitorEAModeData MEaData = new MonitorEAModeData(status, eaData);
                    INSTANCE.MonitorAppDataDic.Add(MonitorKey, MEaData);
                }
            }
        }

        /// <summary>
        /// Replaces the whole entry for the key, or adds it if the key is missing.
        /// </summary>
        public void UpdateAppDic(string MonitorKey, MonitorEAModeData appdata)
        {
            lock (lockSave)
            {
                if (MonitorAppDataDic.ContainsKey(MonitorKey))
                {
                    INSTANCE.MonitorAppDataDic[MonitorKey] = appdata;
                }
                else
                {
                    INSTANCE.MonitorAppDataDic.Add(MonitorKey, appdata);
                }
            }
        }

        /// <summary>
        /// A missing or empty file, or any read or parse error, leaves the current dictionary
        /// unchanged because exceptions are swallowed. Otherwise the dictionary is replaced
        /// wholesale, without taking lockSave.
        /// </summary>
        public void LoadAppDataFile()
        {
            try
            {
                if (System.IO.File.Exists(AppDatafile))
                {
                    using (System.IO.StreamReader sr = new System.IO.StreamReader(AppDatafile))
                    {
                        string content = sr.ReadToEnd();
                        if (content.Length > 0)
                        {
                            MonitorAppDataDic = Newtonsoft.Json.JsonConvert.DeserializeObject<Dictionary<string, MonitorEAModeData>>(content);
                        }
                    }
                }
            }
            catch (Exception ex)
            { }
        }

        /// <summary>
        /// Each call starts a new thread. Overlapping saves queue on lockSave, so the last one to
        /// get the lock writes the file.
        /// </summary>
        public async void SaveAppDataFile_Thread()
        {
            ThthSaveAppDataFile = new Thread(new ThreadStart(SaveAppDataFile));
            ThthSaveAppDataFile.Start();
        }

        /// <summary>
        /// The dictionary is serialized and the file is written inside the lock. Empty output is
        /// not written, and write errors are swallowed.
        /// </summary>
        public async void SaveAppDataFile()
        {
            try
            {
                lock (lockSave)
                {
                    string json = Serialization.Serialize(MonitorAppDataDic);
                    if (json.Length > 0)
                    {
                        System.IO.File.WriteAllText(AppDatafile, json);
                    }
                }
            }
            catch (Exception ex)
            { }
        }
    }
}
