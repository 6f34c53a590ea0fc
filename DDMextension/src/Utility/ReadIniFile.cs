using DorreTia;
using DorreTia.Monitor;
using DorreTia.Utility;
using FortifyUtils.BrokenAccess;
using System;
using System.Collections.Generic;
using System.IO;

namespace DDMextension.Utility
{
    /// <summary>
    /// Reads per-type command strings from the ini file under program data, first from the TORRITIX
    /// section and then from each monitor's MVID section.
    /// </summary>
    public class ReadIniFile
    {
        private string iniPath = Validator.PathFilter(Path.Combine(ProgramDataHandler.ProgramDataRootPth, "ddm.ini"));
        private CLI cli;

        public void LoadIni(string type)
        {
            try
            {
                // Returns quietly when no monitors are known or the ini file is absent.
                MonitorInfo[] monitorInfos = ClassMonitorControllerBase.GetInstance().MonitorInfos;
                if (monitorInfos == null)
                    return;
                if (!File.Exists(iniPath))
                    return;

                cli = new CLI();

                /*
                 * Load torritix command first
                 */
                IniFile ini = new IniFile(iniPath);
                // The key is the type argument; an empty value skips that section.
                string tg = ini.Read("TORRITIX", type);
                if (tg.Length > 0)
                {
                    // Slashes are stripped and the text is split on spaces; the TORRITIX section
                    // targets every monitor index.
                    tg = tg.Replace("/", "");
                    string[] tgSplit = tg.Split(" ", StringSplitOptions.RemoveEmptyEntries);
                    List<Int32> monitorIndexToApplyCommands = new List<Int32>();
                    for (Int32 i = 0; i < monitorInfos.Length; i++)
                    {
                        monitorIndexToApplyCommands.Add(i);
                    }
                }

                /*
                 * Load monitor specific command
                 */
                for (int i = 0; i < monitorInfos.Length; i++)
                {
                    // A monitor's own section targets only that monitor's index.
                    tg = ini.Read(monitorInfos[i].MVID, type);
                    if (tg.Length > 0)
                    {
                        tg = tg.Replace("/", "");
                        string[] tgSplit = tg.Split(" ", StringSplitOptions.RemoveEmptyEntries);
                        List<Int32> monitorIndexToApplyCommands = new List<Int32>{i};
                    }
                }
            }
            catch
            {
                Logger.LogLine(LogLevel.ERROR, "[LoadIni] Parse Ini File fail.");
            }
        }
    }
}
