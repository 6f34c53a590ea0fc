/*
 * Holds the global application options as public fields with defaults, plus a nested
 * ClassShortcuts of shortcut texts, so Json.NET can serialize the whole object by field name.
 * getJsonString renders it as indented JSON. The two match helpers compare Model and Service_Tag
 * with a monitor's values, and parseHotkey turns shortcut text such as "Ctrl+Shift+F5" into a
 * HotkeyWinform.
 */
using DorreTia.Monitor;
using DorreTia.Utility;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Windows.Forms;

namespace DorreTia.UISetting
{
    public class DDM_settings
    {
        //Global

        public string Model = "";
        public string Service_Tag = "";
        public bool Diagnostic_Mode = false;
        public bool Enabled_Auto_Launch = true;
        public bool Enabled_Live_Update = true;
        public int Auto_Launch = -1;
        public bool Application_Window_Snap = true;
        public bool Auto_Restored = false;
        public bool Onscreen_Notification = true;
        public bool Matrix_Control = false;
        public string EA_X_By_Y_23 = "2*3";
        public string EA_X_By_Y_34 = "3*4";

        public bool EA_Shiftkey = false;
        public bool EA_Span = false;
        public int Active_Monitor_Idx = 0;
        public string Command_Line_Log = "None";
        public bool Rescan = false;
        public bool Live_Update = false;

        public bool Modified_By_Console = false;

        public bool DDCSet = false;
        public bool Console_Start = false;
        public ClassShortcuts Shortcuts = new ClassShortcuts();

        public DDM_settings() { }

        /// <summary>
        /// Return json string
        /// </summary>
        /// <returns></returns>
        public string getJsonString()
        {
            string val = JsonConvert.SerializeObject(this);
            // The object is serialized first, then parsed back into a JToken only to re-emit it
            // indented.
            string text = Newtonsoft.Json.Linq.JToken.Parse(val).ToString(Formatting.Indented);
            return text;
        }


        public bool isSameModel(MonitorInfo info)
        {
            // String.Equals is ordinal and case-sensitive, and the model is compared with the
            // monitor's name field.
            return Model.Equals(info.name);
        }

        public bool isSameServiceTag(string tagInfo)
        {
            return Service_Tag.Equals(tagInfo);
        }
        public HotkeyWinform parseHotkey(string sHotkey)
        {
            HotkeyWinform hk = new HotkeyWinform();
            try
            {
                // Tokens are trimmed and modifier names matched case-insensitively; any other
                // token is parsed as a Keys name and the last one wins. Example: "ctrl + Alt + F5"
                // gives isControl, isAlt and key 116.
                string[] keys = sHotkey.Split("+", StringSplitOptions.None);
                foreach (string key in keys)
                {
                    string processedKey = key.Trim();
                    switch (processedKey.ToLower())
                    {
                        case "ctrl":
                            hk.isControl = true;
                            continue;
                        case "alt":
                            hk.isAlt = true;
                            continue;
                        case "shift":
                            hk.isShift = true;
                            continue;
                        default:
                            break;
                    }

                    // Enum.Parse is case-sensitive and also accepts numeric text. An unknown or
                    // empty token throws, and the catch below returns hk with whatever flags were
                    // set before it. keyExclusiveSpecial is never set here, so getDisplayString on
                    // the result shows the no-hotkey text.
                    Keys hotKey = (Keys)Enum.Parse(typeof(Keys), processedKey);
                    hk.key = (int)hotKey;

                }

            }
            catch (Exception e)
            {
                Logger.LogLine(LogLevel.Debug, System.String.Format("{0} parseHotkey exception, e = {1}", this.GetType().Name, e.ToString()));
            }

            return hk;
        }
    }

    public class ClassShortcuts
    {
        public string Open_UI = "";
        public string Open_FullUI = "";
        public string Snapping_Effect = "";
        public string EA_MRU = "";
        public string PBP_ZoomIn = "";
        public string PIP_Positioning = "";
        public string Underscan = "";
        public string Dark_Stablizer = "";
        public string Video_Switch = "";
        public string USB_Switch = "";
    }
}
