/*
 * Keeps a record of firmware version and capability string per model in an XML file under the
 * program data folder. The file has a root element DDM holding Model children, each with Key, FW
 * and Capabilities. OpenFile reads the whole file into a dictionary keyed by Key, creating an
 * empty document first if none exists. AddModelCap appends a record and Update rewrites the record
 * whose Key matches; both reload the file from disk before the change and save it straight back
 * while holding a shared lock. When the file cannot be read or parsed, OpenFile resets it to an
 * empty root, so one bad record costs every stored entry.
 */
using System;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using System.IO;
using DorreTia.Utility;

namespace DorreTia.Utility
{
    /// <summary>
    /// Pair stored per model key: the firmware version text and the raw capability string, both
    /// taken as-is from the XML elements.
    /// </summary>
    public class CapStruct
    {
        public string FW = "";
        public string cap = "";

        public CapStruct(string FW, string Cap)
        {
            this.FW = FW;
            this.cap = Cap;
        }
    }
    
    class MonitorCapStrFile
    {
        /// <summary>
        /// Full path of the record file; OpenFile, CreateCap, CleanCapFile, AddModelCap and Update
        /// all read and write this one location.
        /// </summary>
        public readonly static string filePth = FortifyUtils.BrokenAccess.Validator.PathFilter(ProgramDataHandler.ProgramDataRootPth + @"\CapabilitiesRecord.xml");
        /// <summary>
        /// Taken by every writer. Monitor locks are re-entrant on the same thread, so CleanCapFile
        /// can call CreateCap while it already holds this lock.
        /// </summary>
        static object lockFile = new object();

        /// <summary>
        /// Shared scratch document, replaced by a fresh load at the start of OpenFile, AddModelCap
        /// and Update; none of them relies on its previous contents.
        /// </summary>
        static XDocument xDocument = null;

        /// <summary>
        /// Returns an empty dictionary when the file had to be created; otherwise one entry per
        /// Model element.
        /// </summary>
        public static Dictionary<string, CapStruct> OpenFile()
        {
            Dictionary<string, CapStruct> ret = new Dictionary<string, CapStruct>();

            try
            {
                string path = FortifyUtils.BrokenAccess.Validator.PathFilter(ProgramDataHandler.ProgramDataRootPth);
                if (!Directory.Exists(path))
                {
                    DirectoryInfo dir = Directory.CreateDirectory(path);
                }

                if (!File.Exists(filePth))
                {
                    XmlWriterSettings settings = new XmlWriterSettings();
                    settings.Indent = true;
                    settings.NewLineOnAttributes = true;
                    using (XmlWriter xmlWriter = XmlWriter.Create(filePth, settings))
                    {
                        xmlWriter.WriteStartDocument();
                        xmlWriter.WriteStartElement("DDM");
                        xmlWriter.WriteEndElement();
                        xmlWriter.WriteEndDocument();
                        xmlWriter.Flush();
                        xmlWriter.Close();
                    }
                }
                else
                {
                    // create a XML document from the path of our file
                    xDocument = XDocument.Load(filePth);

                    // get our root element and all descendants elements
                    XElement ddm = xDocument.Element("DDM");
                    // Descendants matches Model at any depth, while Update searches only the
                    // direct children of DDM.
                    var modelList = ddm.Descendants("Model");

                    List<string> keyList = new List<string>();

                    foreach (XElement element in modelList)
                    {
                        string key = element.Element("Key").Value;
                        string FW = element.Element("FW").Value;
                        string Cap = element.Element("Capabilities").Value;
                        // Dictionary.Add throws on a repeated Key, and reading .Value throws when
                        // a Model lacks Key, FW or Capabilities; either case lands in the catch
                        // below.
                        ret.Add(key, (new CapStruct(FW, Cap)));
                    }
                }

                return ret;
            }
            catch (Exception exx)
            {
                if (File.Exists(filePth))
                {
                    CleanCapFile();
                }

                return ret;
            }
        }

        /// <summary>
        /// Overwrites the file with a document that holds only an empty DDM root, discarding every
        /// record.
        /// </summary>
        public static void CreateCap()
        {
            try
            {
                lock (lockFile)
                {
                    System.Collections.Generic.Dictionary<string, string> DDMcollect = new System.Collections.Generic.Dictionary<string, string>();

                    XmlWriterSettings settings = new XmlWriterSettings();
                    settings.Indent = true;
                    settings.NewLineOnAttributes = true;
                    using (XmlWriter xmlWriter = XmlWriter.Create(filePth, settings))
                    {
                        xmlWriter.WriteStartDocument();
                        xmlWriter.WriteStartElement("DDM");                        
                        xmlWriter.WriteEndElement();
                        xmlWriter.WriteEndDocument();
                        xmlWriter.Flush();
                        xmlWriter.Close();
                    }
                }
            }
            catch (Exception exx)
            {

            }
        }

        /// <summary>
        /// Does nothing when the file is absent; otherwise it empties the file and rebuilds the
        /// bare root through CreateCap.
        /// </summary>
        public static void CleanCapFile()
        {
            try
            {
                lock (lockFile)
                {
                    if (File.Exists(filePth))
                    {
                        File.WriteAllText(filePth, string.Empty);
                        CreateCap();
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.LogLine(LogLevel.Debug, ex.ToString());
            }
        }

        /// <summary>
        /// Appends without checking for an existing Key, so callers must use Update for keys
        /// already stored. A second record with the same Key makes the next OpenFile throw on
        /// Dictionary.Add and wipe the file. Errors are swallowed, and the file stays as it was.
        /// </summary>
        public static void AddModelCap(string ModerKey, string FWVer, string CapStr)
        {
            try
            {
                lock (lockFile)
                {
                    // create a XML document from the path of our file
                    xDocument = XDocument.Load(filePth);
                
                    // get our root element and all descendants elements
                    XElement ddm = xDocument.Element("DDM");
                    ddm.Add(new XElement("Model",
                                         new XElement("Key", ModerKey),
                                         new XElement("FW", FWVer),
                                         new XElement("Capabilities", CapStr)));

                    xDocument.Save(filePth);
                }
            }
            catch (Exception ex)
            {

            }
        }

        public static void Update(string ModerKey, string FWVer, string CapStr)
        {
            try
            {
                lock (lockFile)
                {
                    // create a XML document from the path of our file
                    xDocument = XDocument.Load(filePth);

                    // get our root element
                    XElement ddm = xDocument.Element("DDM");

                    // Single throws when no Model, or more than one Model, has this Key. The
                    // exception is caught below, so nothing is saved and the call returns
                    // silently.
                    XElement model = ddm.Elements("Model")
                                           .Where(e => e.Element("Key").Value == ModerKey)
                                           .Single();

                    model.Element("FW").Value = FWVer;                    
                    model.Element("Capabilities").Value = CapStr;

                    xDocument.Save(filePth);
                }
            }
            catch (Exception ex)
            {

            }
        }
           

        public static void ExportFile(Object saveObj, bool bAppend = true)
        {
            try
            {
                lock (lockFile)
                {
                }
            }
            catch
            {

            }
        }

        public static void ImportFile()
        {
            try
            {
                lock (lockFile)
                {
                }
            }
            catch
            {

            }
        }
    }
}
