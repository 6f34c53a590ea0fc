/*
 * Keeps two JSON files of layout records in the user profile folder, one horizontal and one
 * vertical, each holding a dictionary keyed by the layout ID as a string, and copies them into the
 * static caches of EADataDictionary. CreateEALayoutFile seeds both files from copies in the
 * startup folder, merges the user's customized layouts into them, then loads both caches;
 * ConvertEASetting instead builds the horizontal file from a text file of "#"-separated lines. Add
 * and Remove read a whole file, change one entry and rewrite it through WriteEAData, which can
 * reload the matching cache. The static Lock guards these read-modify-write cycles, and because C#
 * locks are re-entrant, a method already holding it can still call GetAllEAObject, which takes it
 * again.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Newtonsoft.Json;
namespace DorreTia.Utility
{
    /// <summary>
    /// One layout record; Newtonsoft fills its public fields by name when a layout file is read, so
    /// renaming a field changes the JSON property it is written to and read from.
    /// </summary>
    public class EADataObject
    {
        /// <summary>
        /// Set to "Predefined" for layouts built by ConvertEASetting and to "Customized" for
        /// layouts built by checkCustomObject.
        /// </summary>
        public string Title;
        /// <summary>
        /// Its string form is also the record's key in the layout files, so two records with the
        /// same ID cannot coexist in one file.
        /// </summary>
        public int LayoutID;
        /// <summary>
        /// Keyed by window index as a string ("0", "1", ...); values are the "#"-separated pieces
        /// of a setting line, or "left,top,right,bottom" strings from GetLTRB.
        /// </summary>
        public Dictionary<string, string> EAData;
        /// <summary>
        /// Not derived from EAData: predefined layouts take it from ClassEAData.GetWindowCount,
        /// customized ones from the number of rectangles.
        /// </summary>
        public int WindowCount;
        /// <summary>
        /// Predefined or Customized for records built here; None is only the constructor default.
        /// </summary>
        public LayoutStatus Status;
        /// <summary>
        /// Built as "EA-" plus the layout ID plus ".png" by both ConvertEASetting and
        /// checkCustomObject.
        /// </summary>
        public string ImageLocation;
        /// <summary>
        /// One static lock shared by every caller, so reads and rewrites of both files are
        /// serialized across threads.
        /// </summary>
        private static readonly object Lock = new object();

        /// <summary>
        /// Newtonsoft calls this constructor before setting fields, so any field absent from the
        /// JSON keeps these defaults and EAData is never null after reading.
        /// </summary>
        public EADataObject()
        {
            Title = "";
            LayoutID = 999;
            EAData = new Dictionary<string, string>();
            WindowCount = 0;
            Status = LayoutStatus.None;
            ImageLocation = "EA-NonOverlap.png";
        }

        /// <summary>
        /// Builds the horizontal layout file from HorizontalEASetting.txt in the startup folder,
        /// one predefined layout per line, and writes it to the profile folder through
        /// CreateEAObject; errors are logged, not thrown.
        /// </summary>
        public static void ConvertEASetting()
        {
            int i = 0;
            string path2 = "\\\\HorizontalEASetting.txt";
            string eaSettingPath = Application.StartupPath + path2;
            List<float[]> eaSettings = new List<float[]>();
            Dictionary<string, string> eaData = new Dictionary<string, string>();
            try
            {
                // A missing setting file leaves eaData empty, and the empty dictionary is still
                // serialized and written below.
                if (File.Exists(eaSettingPath))
                {
                    foreach (string line in File.ReadLines(eaSettingPath))
                    {
                        // Keys are zero-based line numbers as strings, so the dictionary keeps
                        // file order.
                        eaData.Add(i.ToString(), line);
                        i += 1;
                    }
                }

                Dictionary<string, EADataObject> EADataDic = new Dictionary<string, EADataObject>();
                foreach (var ea in eaData)
                {
                    // Layout IDs start at 1: the first line (key "0") becomes ID 1 and image
                    // "EA-1.png", the third becomes ID 3.
                    int id = Convert.ToInt32(ea.Key) + 1;
                    EADataObject EAdata = new EADataObject();
                    EAdata.Title = "Predefined";
                    EAdata.LayoutID = id;
                    // Each "#"-separated piece becomes one window entry, e.g. a line "p#q#r" gives
                    // EAData {"0":"p", "1":"q", "2":"r"}.
                    string[] eaNumData = ea.Value.Split("#");
                    for (int counter = 0; counter < eaNumData.Length; counter++)
                    {
                        EAdata.EAData.Add(counter.ToString(), eaNumData[counter]);
                    }

                    EAdata.WindowCount = ClassEAData.GetWindowCount(id);
                    EAdata.Status = LayoutStatus.Predefined;
                    EAdata.ImageLocation = "EA-" + id.ToString() + ".png";

                    // This dictionary is keyed by LayoutID, matching the keys used by
                    // AddEADataObject and RemoveEADataObject.
                    EADataDic.Add(id.ToString(), EAdata);
                }

                string HDataFile = "HorizontalEALayout.txt";
                string VDataFile = "VerticalEALayout.txt";
                // Only the horizontal file is written here; its previous content is replaced, not
                // merged.
                EADataObject.CreateEAObject(EADataDic, HDataFile);


            }
            catch (Exception ex)
            {
                // The logged count is the number of lines read before the failure, so it shows how
                // far reading got.
                string log = string.Format("[EasyArrange] GetAllEAData, open EASetting.txt error: {0}, eaData count: {1}",
                ex.Message, eaData.Count.ToString());
                Logger.LogLine(LogLevel.Official, log);

            }
        }

        /// <summary>
        /// Serializes the dictionary and writes it as one line to the named file in the profile
        /// folder, replacing any earlier content; nothing is written when IsSymbolic returns true,
        /// and exceptions are only logged.
        /// </summary>
        internal static void CreateEAObject(Dictionary<string, EADataObject> EAobjectDic, string fileName)
        {
            string path = ProgramDataHandler.UserProfilePth + "\\" + fileName;
            try
            {
                if (!MISCLibrary.IsSymbolic(path, true))
                {
                    string eaDataSerialized = Serialization.Serialize(EAobjectDic);
                    // FileMode.Create truncates an existing file, so a shorter dictionary leaves
                    // no trailing old text.
                    FileStream fileStream = new FileStream(path, FileMode.Create, FileAccess.ReadWrite);
                    using (StreamWriter sw = new StreamWriter(fileStream))
                    {
                        // GetAllEAObject reads only the first line, so the serialized text must
                        // stay on a single line to be read back whole.
                        sw.WriteLine(eaDataSerialized);
                        sw.Close();
                    }
                }
            }
            catch (Exception ex)
            {
                string log = string.Format("[EasyArrange] testSetAllEAData() get EALayout.txt info error: {0}",
                                                ex.ToString());
                Logger.LogLine(LogLevel.Official, log);
            }

        }

        /// <summary>
        /// Loads one layout file into a dictionary: the path argument only chooses the horizontal
        /// or vertical file via getDatafilePath, so both "Horizontal" and a full file path work.
        /// Always returns a dictionary, empty on null or empty path, empty file, failure or when
        /// IsSymbolic returns true.
        /// </summary>
        public static Dictionary<string, EADataObject> GetAllEAObject(string path)
        {
            Dictionary<string, EADataObject> eaData = new Dictionary<string, EADataObject>();

            lock (Lock)
            {
                if (!string.IsNullOrEmpty(path))
                {
                    string filePath = getDatafilePath(path);

                    try
                    {
                        if (!MISCLibrary.IsSymbolic(filePath, true))
                        {
                            if (File.Exists(filePath))
                            {
                                string eaDataDeserialized;
                                FileStream fileStream = new FileStream(filePath, FileMode.Open, FileAccess.ReadWrite);
                                using (StreamReader sw = new StreamReader(fileStream))
                                {
                                    // Only the first line is read; the writers in this class put
                                    // the whole dictionary on that line.
                                    eaDataDeserialized = sw.ReadLine();
                                    sw.Close();
                                }

                                // An empty first line, such as the one left by the branch below,
                                // yields an empty dictionary rather than a parse error.
                                if (!string.IsNullOrEmpty(eaDataDeserialized))
                                {
                                    eaData = Newtonsoft.Json.JsonConvert.DeserializeObject<Dictionary<string, EADataObject>>(eaDataDeserialized);
                                }
                            }
                            else
                            {
                                // Creates an empty file when none exists, so later reads find it
                                // and still return an empty dictionary.
                                FileStream fileStream = new FileStream(filePath, FileMode.Create, FileAccess.ReadWrite);
                                using (StreamWriter sw = new StreamWriter(fileStream))
                                {
                                    sw.Close();
                                }
                            }
                        }

                    }
                    catch (Exception ex)
                    {
                        string log = string.Format("[EasyArrange] GetAllEAObject() get EALayout.txt info error: {0}",
                                                        ex.ToString());
                        Logger.LogLine(LogLevel.Official, log);
                    }
                }
            }
            return eaData;
        }//public static Dictionary<string, EADataObject> GetAllEAObject

        /// <summary>
        /// Maps any text containing "Horizontal" to the horizontal file and every other non-empty
        /// text to the vertical file; null or empty gives "".
        /// </summary>
        internal static string getDatafilePath(string path)
        {
            string dataFileName = "";
            if (string.IsNullOrEmpty(path)) { return ""; }
            else if (path.Contains("Horizontal")) { dataFileName = "HorizontalEALayout.txt"; }
            else { dataFileName = "VerticalEALayout.txt"; }

            string filePath = ProgramDataHandler.UserProfilePth + "\\" + dataFileName;
            return filePath;
        }

        /// <summary>
        /// Inserts or replaces one layout in the file chosen by orientation and rewrites the file;
        /// returns the WriteEAData result, or false when nothing was written.
        /// </summary>
        public static bool AddEADataObject(EADataObject EAobject, string orientation, bool updateObj = true)
        {
            string HDataFile = "HorizontalEALayout.txt";
            string VDataFile = "VerticalEALayout.txt";

            lock (Lock)
            {
                // The horizontal check runs first; a null orientation throws
                // NullReferenceException, which is not caught here.
                if (orientation.Contains("EAlayoutImgHorizontal"))
                {
                    Dictionary<string, EADataObject> eaData = GetAllEAObject(ProgramDataHandler.UserProfilePth + "\\" + HDataFile);

                    // An empty or unreadable file returns false without writing, so a layout can
                    // only be added once the file already holds at least one record, as after
                    // CreateEALayoutFile's copy.
                    if (eaData.Count > 0)
                    {
                        // Removing first lets Add succeed for an ID already present, so the new
                        // record replaces the old one with the same key.
                        if (eaData.Keys.Contains(EAobject.LayoutID.ToString()))
                        {
                            eaData.Remove(EAobject.LayoutID.ToString());
                        }

                        eaData.Add(EAobject.LayoutID.ToString(), EAobject);
                        if (WriteEAData(eaData, orientation, updateObj))
                        {
                            return true;
                        }
                        else { return false; }
                    }
                }
                else if (orientation.Contains("EAlayoutImgVertical"))
                {
                    Dictionary<string, EADataObject> eaData = GetAllEAObject(ProgramDataHandler.UserProfilePth + "\\" + VDataFile);
                    if (eaData.Count > 0)
                    {
                        if (eaData.Keys.Contains(EAobject.LayoutID.ToString()))
                        {
                            eaData.Remove(EAobject.LayoutID.ToString());
                        }

                        eaData.Add(EAobject.LayoutID.ToString(), EAobject);
                        if (WriteEAData(eaData, orientation, updateObj))
                        {
                            return true;
                        }
                        else { return false; }

                    }
                }
            }
            // Reached when orientation contains neither marker or the loaded file was empty.
            return false;
        }//public static bool AddEADataObject

        /// <summary>
        /// Deletes one layout by ID from the file chosen by orientation and rewrites the file,
        /// under the same rules as AddEADataObject.
        /// </summary>
        public static bool RemoveEADataObject(int layoutID, string orientation, bool updateObj = true)
        {
            string HDataFile = "HorizontalEALayout.txt";
            string VDataFile = "VerticalEALayout.txt";

            lock (Lock)
            {
                if (orientation.Contains("EAlayoutImgHorizontal"))
                {
                    Dictionary<string, EADataObject> eaData = GetAllEAObject(ProgramDataHandler.UserProfilePth + "\\" + HDataFile);
                    if (eaData.Count > 0)
                    {
                        // Removing an absent ID is not an error: the file is still rewritten and
                        // true is returned if the write succeeds.
                        eaData.Remove(layoutID.ToString());
                        if (WriteEAData(eaData, orientation, updateObj))
                        {
                            return true;
                        }
                        else { return false; }
                    }
                }
                else if (orientation.Contains("EAlayoutImgVertical"))
                {
                    Dictionary<string, EADataObject> eaData = GetAllEAObject(ProgramDataHandler.UserProfilePth + "\\" + VDataFile);
                    if (eaData.Count > 0)
                    {
                        eaData.Remove(layoutID.ToString());
                        if (WriteEAData(eaData, orientation, updateObj))
                        {
                            return true;
                        }
                        else { return false; }
                    }
                }
            }

            return false;
        }//public static bool RemoveEADataObject

        /// <summary>
        /// Replaces the file chosen by orientation with the given dictionary and, when updateObj is
        /// true, reloads that file into the matching EADataDictionary cache so the cache reflects
        /// what is on disk.
        /// </summary>
        public static bool WriteEAData(Dictionary<string, EADataObject> EAobjectDic, string orientation, bool updateObj = true)
        {
            string HDataFile = "HorizontalEALayout.txt";
            string VDataFile = "VerticalEALayout.txt";

            try
            {
                // Serialization happens before the orientation check, so a serialization failure
                // is logged and returns false for either file.
                string eaDataSerialized = Serialization.Serialize(EAobjectDic);
                if (orientation.Contains("EAlayoutImgHorizontal"))
                {
                    string path = ProgramDataHandler.UserProfilePth + "\\" + HDataFile;
                    // When IsSymbolic returns true, the file is left unchanged and false is
                    // returned without a log entry.
                    if (!MISCLibrary.IsSymbolic(path, true))
                    {
                        FileStream fileStream = new FileStream(path, FileMode.Create, FileAccess.ReadWrite);
                        using (StreamWriter sw = new StreamWriter(fileStream))
                        {
                            sw.WriteLine(eaDataSerialized);
                            sw.Close();
                        }
                        // The cache is reloaded from disk rather than set to EAobjectDic, so it
                        // holds the deserialized form of what was just written.
                        if (updateObj)
                        {
                            EADataDictionary.EADataDic_H = GetAllEAObject("Horizontal");
                        }
                        return true;
                    }
                }
                else if (orientation.Contains("EAlayoutImgVertical"))
                {
                    string path = ProgramDataHandler.UserProfilePth + "\\" + VDataFile;
                    if (!MISCLibrary.IsSymbolic(path, true))
                    {
                        FileStream fileStream = new FileStream(path, FileMode.Create, FileAccess.ReadWrite);
                        StreamWriter sw = new StreamWriter(fileStream);
                        sw.WriteLine(eaDataSerialized);
                        sw.Close();
                        if (updateObj)
                        {
                            EADataDictionary.EADataDic_V = GetAllEAObject("Vertical");
                        }
                        return true;
                    }
                }
                // An orientation matching neither marker writes nothing.
                return false;
            }
            catch (Exception ex)
            {
                string log = string.Format("[EasyArrange] EADataObject() write EALayout.txt info error: {0}",
                                                ex.ToString());
                Logger.LogLine(LogLevel.Official, log);
                return false;
            }
        }//public static bool WriteEAData

        /// <summary>
        /// Resets both profile layout files from the copies in the startup folder, re-adds the
        /// user's customized layouts, then loads both caches, all under Lock; errors are logged.
        /// </summary>
        public static void CreateEALayoutFile()
        {
            lock (Lock)
            {
                try
                {
                    // The horizontal source and target are checked for symbolic links before the
                    // copy; the vertical pair is checked before its own copy.
                    if (!MISCLibrary.IsSymbolic(Path.Combine(Application.StartupPath, "HorizontalEALayout.txt"), true)
                    && !MISCLibrary.IsSymbolic(Path.Combine(ProgramDataHandler.UserProfilePth, "HorizontalEALayout.txt"), true))
                    {
                        // Overwriting discards every record in the profile file, customized ones
                        // included, which is why checkCustomObject must run after the copy.
                        File.Copy(Path.Combine(Application.StartupPath, "HorizontalEALayout.txt"), Path.Combine(ProgramDataHandler.UserProfilePth, "HorizontalEALayout.txt"), true);
                        if (!MISCLibrary.IsSymbolic(Path.Combine(Application.StartupPath, "VerticalEALayout.txt"), true)
                        && !MISCLibrary.IsSymbolic(Path.Combine(ProgramDataHandler.UserProfilePth, "VerticalEALayout.txt"), true))
                        {
                            File.Copy(Path.Combine(Application.StartupPath, "VerticalEALayout.txt"), Path.Combine(ProgramDataHandler.UserProfilePth, "VerticalEALayout.txt"), true);
                        }
                        // Must come after the copies: AddEADataObject refuses to write into an
                        // empty file, so the copied records have to be in place first.
                        checkCustomObject();
                        // Both caches are loaded once here because checkCustomObject adds with
                        // updateObj false and never refreshes them.
                        EADataDictionary.EADataDic_H = GetAllEAObject("Horizontal");
                        EADataDictionary.EADataDic_V = GetAllEAObject("Vertical");
                    }
                }

                catch (Exception ex)
                {
                    string log = string.Format("[EasyArrange] CreateEADataFile() create EALayout.txt error: {0}",
                                                ex.ToString());
                    Logger.LogLine(LogLevel.Official, log);
                }
            }
        }//public static void CreateEALayoutFile

        /// <summary>
        /// Converts each customized layout from user settings into a "Customized" record and adds
        /// it to the horizontal file, then again to the vertical file; the caches are left as they
        /// were.
        /// </summary>
        public static void checkCustomObject()
        {
            string HDataFile = "HorizontalEALayout.txt";
            string VDataFile = "VerticalEALayout.txt";

            System.Globalization.CultureInfo culture_info = new System.Globalization.CultureInfo("en-US");
            List<CustLayout> customizedLayouts = new List<CustLayout>();
            // The same list feeds both passes below, so both files receive the same set of
            // customized layouts.
            customizedLayouts = DDMUserSettings.getCustLayouts();

            lock (Lock)
            {
                // Each AddEADataObject call reads and rewrites the whole file, so N layouts cost N
                // full rewrites; a customized ID equal to a predefined one replaces that record.
                foreach (CustLayout customized in customizedLayouts)
                {
                    EADataObject customizedEA = new EADataObject();
                    customizedEA.Title = "Customized";
                    customizedEA.LayoutID = customized.ID;
                    customizedEA.WindowCount = customized.Rects.Count;
                    customizedEA.Status = LayoutStatus.Customized;
                    customizedEA.ImageLocation = $"EA-{customized.ID}.png";
                    for (int winIndex = 0; winIndex < customized.Rects.Count; winIndex++)
                    {
                        // Window index i maps to the i-th rectangle as "left,top,right,bottom".
                        customizedEA.EAData.Add(winIndex.ToString(), GetLTRB(customized.Rects[winIndex]));
                    }

                    // updateObj false skips a cache reload after every layout; CreateEALayoutFile
                    // reloads both caches once at the end.
                    EADataObject.AddEADataObject(customizedEA, "EAlayoutImgHorizontal", false);
                }

                // A fresh record is built for the vertical file instead of reusing the horizontal
                // one.
                foreach (CustLayout customized in customizedLayouts)
                {
                    EADataObject customizedEA = new EADataObject();
                    customizedEA.Title = "Customized";
                    customizedEA.LayoutID = customized.ID;
                    customizedEA.WindowCount = customized.Rects.Count;
                    customizedEA.Status = LayoutStatus.Customized;
                    customizedEA.ImageLocation = $"EA-{customized.ID}.png";
                    for (int winIndex = 0; winIndex < customized.Rects.Count; winIndex++)
                    {
                        customizedEA.EAData.Add(winIndex.ToString(), GetLTRB(customized.Rects[winIndex]));
                    }

                    EADataObject.AddEADataObject(customizedEA, "EAlayoutImgVertical", false);
                }

            }
        }//public static void checkCustomObject

        /// <summary>
        /// Turns an x, y, width, height rectangle into "left,top,right,bottom"; en-US formatting
        /// keeps any decimal separator a period so it cannot be confused with the comma between
        /// values.
        /// </summary>
        internal static string GetLTRB(EARect rect)
        {
            System.Globalization.CultureInfo culture_info = new System.Globalization.CultureInfo("en-US");
            List<string> eaStr = new List<string>() { Convert.ToString(rect.x, culture_info),
                                                Convert.ToString(rect.y, culture_info),
                                                Convert.ToString(rect.w + rect.x, culture_info), //left, top, right, bottom
                                                Convert.ToString(rect.h + rect.y, culture_info) };
            // Example: x=10, y=20, w=300, h=200 gives "10,20,310,220".
            return string.Join(",", eaStr.ToArray());
        }
    }//public class EADataObject

    /// <summary>
    /// Process-wide caches of the two layout files, null until first assigned; they are replaced as
    /// whole dictionaries by WriteEAData and CreateEALayoutFile, never edited in place here.
    /// </summary>
    public class EADataDictionary
    {
        /// <summary>
        /// Holds the horizontal file's records, keyed by layout ID string; EADataDic_V holds the
        /// vertical file's records in the same way.
        /// </summary>
        public static Dictionary<string, EADataObject> EADataDic_H { get; set; }
        public static Dictionary<string, EADataObject> EADataDic_V { get; set; }
    }
}
