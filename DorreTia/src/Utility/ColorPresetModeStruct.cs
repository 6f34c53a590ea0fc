/*
 * Translates between a monitor's preset-mode numbers (the E2 list) and the names and values
 * written through three VCP codes (DC, F0 and 14). To set a mode, FindE2toSetColorCode turns an E2
 * number into a name with VCPE2, renames it for the model in CheckSpecialCase, then looks the name
 * up in VCPDC, VCPF0 and VCP14 in that order. To read a mode, FindColorE2Code maps a value read on
 * one code back to every name sharing it, then to an E2 number through VCPE2 or VCPE2_HardCode,
 * preferring one the monitor's E2 capability lists. All tables are public static dictionaries
 * shared process-wide, so any change to one affects both directions. The file also holds
 * ambient-light bit masks with their lock, a settings holder and audio profile names.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DorreTia.Monitor;

namespace DorreTia.Utility
{
    /// <summary>
    /// Holds only static lookup tables and helpers, so it keeps no per-instance state.
    /// </summary>
    public class ColorPresetModeStruct
    {
        /// <summary>
        /// Several names share one value (Standard and Native are both 0x00, Game and Game1 both
        /// 0x05), so a reverse lookup by value can give more than one name.
        /// </summary>
        public static Dictionary<string, byte> VCPDC = new()
        {
            //大背景
            {"Standard",            0x00},
            {"Native",              0x00},
            {"Multimedia",          0x02},
            {"Movie",               0x03},
            {"Nature",              0x04},
            {"Game",                0x05},
            {"Game1",               0x05},
            {"Sport",               0x06}
        };
        /// <summary>
        /// Many values have several alias names, for example 0x09 has five; the long model-specific
        /// names are the ones CheckSpecialCase produces.
        /// </summary>
        public static Dictionary<string, byte> VCPF0 = new()
        {
            //Color Preset
            {"Text",                0x01},
            {"AdobeRGB",            0x02},
            {"AdobeRGB1",           0x21},
            {"AdobeRGB2",           0x22},
            {"Adobe RGB D65 G2.2 L160", 0x21},
            {"Adobe RGB D50 G2.2 L160", 0x22},
            {"Adobe RGB D65 G2.2 L250", 0x21},
            {"Adobe RGB D50 G2.2 L250", 0x22},
            {"xvMode",              0x03},
            {"DICOM",               0x04},
            {"CAL1",                0x05},
            {"Custom 1",            0xC1},
            {"Custom 2",            0xC2},
            {"Custom 3",            0xC3},
            {"User 1",              0xC1},
            {"User 2",              0xC2},
            {"User 3",              0xC3},
            {"CAL2",                0x06},
            {"Metro",               0x07},
            {"Paper",               0x08},
            {"Rec. 709",            0x09},
            {"Rec709",              0x09},
            {"BT.709",              0x09},
            {"Rec. 709/BT.709",     0x09},
            {"BT.709 D65 BT1886 L100", 0x09},
            {"DCI-P3",              0x0A},
            {"DCI P3 D65 G2.4 L100",0x0A},
            {"Rec2020",             0x0B},
            {"BT.2020 D65 BT1886 L100", 0x0B},
            {"ComfortView",         0x0C},
            {"Game2",               0x0D},
            {"Game3",               0x0E},
            {"FPS Game",            0x0F},
            {"RTS Game",            0x10},
            {"RPG Game",            0x11},
            {"SPORTS Game",         0x13},
            {"Standard HDR",        0x30},
            {"Movie HDR",           0x31},
            {"Game HDR"  ,          0x32},
            {"Vivid HDR" ,          0x33},
            {"Desktop" ,            0x34},
            {"Reference" ,          0x35},
            {"Multiscreen Match",   0x12},
            {"DisplayHDR",          0x36},
            {"HDR10",               0x37},
            {"HLG",                 0x38},
            {"Display P3",          0xA1}
        };
        /// <summary>
        /// Warm shares 0x0B with 5700K and Cool shares 0x08 with 9300K, so these pairs cannot be
        /// told apart from the value alone.
        /// </summary>
        public static Dictionary<string, byte> VCP14 = new()
        {
            {"sRGB",                 0x01},
            {"sRGB D65 sRGB L120",   0x01},
            {"sRGB D65 sRGB L250",   0x01},
            {"5000K",                0x04},
            {"5700K",                0x0B},
            {"Warm",                 0x0B},
            {"6500K",                0x05},
            {"7500K",                0x06},
            {"9300K",                0x08},
            {"Cool",                 0x08},
            {"10000K",               0x09},
            {"Custom Color",         0x0C}
        };
        /// <summary>
        /// Keys are E2 mode numbers and are not listed in numeric order; 0x7F "Presets Disabled"
        /// appears in none of the three set tables, so FindE2toSetColorCode leaves it with
        /// VcpTypes.None.
        /// </summary>
        public static Dictionary<int, string> VCPE2 = new()
        {
            //Preset Mode List
            {0x00, "Standard"},
            {0x01, "Multimedia"},
            {0x02, "Movie"},
            {0x03, "Nature"},
            {0x04, "Game"},
            {0x05, "Sport"},
            {0x06, "Text"},
            {0x07, "AdobeRGB"},
            {0x2A, "AdobeRGB1"},
            {0x2B, "AdobeRGB2"},
            {0x08, "xvMode"},
            {0x09, "DICOM"},
            {0x0A, "CAL1"},
            {0x0B, "sRGB"},
            {0x0C, "5000K"},
            {0x0D, "5700K"},
            {0x0E, "Warm"},
            {0x0F, "6500K"},
            {0x10, "7500K"},
            {0x11, "9300K"},
            {0x12, "Cool"},
            {0x13, "10000K"},
            {0x14, "Custom Color"},
            {0x2C, "Custom 1"},
            {0x2D, "Custom 2"},
            {0x2E, "Custom 3"},
            {0x15, "CAL2"},
            {0x18, "Metro"},
            {0x19, "Paper"},
            {0x1A, "Rec. 709"},
            {0x1B, "DCI-P3"},
            {0x1C, "Rec2020"},
            {0x1D, "ComfortView"},
            {0x1E, "Game2"},
            {0x1F, "Game3"},
            {0x20, "FPS Game"},
            {0x21, "RTS Game"},
            {0x22, "RPG Game"},
            {0x2F, "SPORTS Game"},
            {0x25, "Standard HDR"},
            {0x23, "Movie HDR"},
            {0x24, "Game HDR"},
            {0x26, "Vivid HDR"},
            {0x27, "Desktop"},
            {0x28, "Reference"},
            {0x29, "Multiscreen Match"},
            {0x3A, "DisplayHDR"},
            {0x3B, "HDR10"},
            {0x3C, "HLG"},
            {0x7F, "Presets Disabled"},
            {0x3D, "Display P3"}
        };

        /// <summary>
        /// Maps alias names that are not VCPE2 values back to the E2 number of their base name,
        /// e.g. "Rec709" gives 0x1A, the same as "Rec. 709"; lowercase hex such as 0x2c is the same
        /// number as 0x2C.
        /// </summary>
        public static Dictionary<string, int> VCPE2_HardCode = new()
        {
            {"Native",                   0x00},
            {"User 1",                   0x2c},
            {"User 2",                   0x2d},
            {"User 3",                   0x2e},
            {"Game1",                    0x04},
            {"Adobe RGB D65 G2.2 L160",  0x2a},
            {"Adobe RGB D50 G2.2 L160",  0x2b},
            {"BT.709 D65 BT1886 L100" ,  0x1a},
            {"BT.2020 D65 BT1886 L100",  0x1c},
            {"sRGB D65 sRGB L120",       0x0B},
            {"Adobe RGB D65 G2.2 L250",  0x2a},
            {"Adobe RGB D50 G2.2 L250",  0x2b},
            {"sRGB D65 sRGB L250",       0x0B},
            {"DCI P3 D65 G2.4 L100",     0x1b},
            {"Rec. 709/BT.709",          0x1a},
            {"BT.709",                   0x1a},
            {"Rec709",                   0x1a}
        };
        //CLI Color Setting Name & Value
        public static Dictionary<string, string> Cli_PresetName_HardCode = new()
        {
           {"Rec709",           VCPF0.FirstOrDefault(x => x.Value == 0x09).Key},
           {"Custom",           VCP14.FirstOrDefault(x => x.Value == 0x0C).Key},
           {"DisplayP3",        VCPF0.FirstOrDefault(x => x.Value == 0xA1).Key},
           {"MultiscreenMatch", VCPF0.FirstOrDefault(x => x.Value == 0x12).Key},
           {"BT709",            VCPF0.FirstOrDefault(x => x.Value == 0x09).Key},
           {"BT2020",           VCPF0.FirstOrDefault(x => x.Value == 0x0B).Key},
           //avoid cli test case fail, cli to mapping to the UI style
           {"User1",            VCPF0.FirstOrDefault(x => x.Value == 0xC1).Key},
           {"User2",            VCPF0.FirstOrDefault(x => x.Value == 0xC2).Key},
           {"User3",            VCPF0.FirstOrDefault(x => x.Value == 0xC3).Key},
           {"Custom1",          VCPF0.FirstOrDefault(x => x.Value == 0xC1).Key},
           {"Custom2",          VCPF0.FirstOrDefault(x => x.Value == 0xC2).Key},
           {"Custom3",          VCPF0.FirstOrDefault(x => x.Value == 0xC3).Key}
        };
        //HDR专用, 需要在output signal中禁用以防止其他子模式误发送遥控指令
        public static int[] HDRPresets =
        {
            0x23,//HDR Movie
            0x24,//HDR Game
            0x25,//HDR Standard
            0x26,//HDR Vivid
            0x27,//HDR Desktop
            0x28,//HDR Reference
            0x3A,//DisplayHDR
            0x3B,//HDR10
            0x3C,//HLG
        };
        //这类更改UI后下发停顿0.5s 保证用户更改颜色预览正常
        public static int[] CustomHDR =
        {
            0x0A,
            0x15,
            0x2c,
            0x2d,
            0x2e
        };
        /// <summary>
        /// "Off" appears under both 0x40 and 0xA0, so looking up a key from this name is ambiguous.
        /// </summary>
        public static Dictionary<int, string> VCPF4 = new()
        {
            // MSO
            {0x40, "Off"},  // DDM_HDR_MODE_F4_DISABLE
            {0x41, "Desktop"},  // DDM_HDR_MODE_F4_DESKTOP
            {0x42, "MovieHDR"}, // DDM_HDR_MODE_F4_HDR_MOVIE
            {0x43, "GameHDR"},  // DDM_HDR_MODE_F4_HDR_SRGB_GAME
            {0x44, "DisplayHDR600"},  // DDM_HDR_MODE_F4_DISPLAY_HDR
            {0x45, "CustomColorHDR"},  // DDM_HDR_MODE_F4_CUSTOM_COLOR_HDR
            {0x46, "HDRPeak1000"},  // DDM_HDR_MODE_F4_HDR_PEAK
            // Dolby Vision HDR
            {0xA0, "Off"},  // Dolby Vision Off
            {0xA1, "Bright"},  // DDM_HDR_MODE_F4_DOLBY_BRIGHT
            {0xA2, "Dark"},  // DDM_HDR_MODE_F4_DOLBY_DARK
            {0xA3, "Game"}  // DDM_HDR_MODE_F4_DOLBY_GAME
        };
        /// <summary>
        /// Returns the value of a name from the first of VCPDC, VCPF0 or VCP14 that contains it,
        /// without saying which code it belongs to.
        /// </summary>
        public static int FindColorCode(string codestr)
        {
            // An unknown name falls through to 0, which is also the value of Standard and Native.
            int modeVal = 0;
            if (VCPDC.ContainsKey(codestr))
            {
                modeVal = VCPDC[codestr];
            }
            else if (VCPF0.ContainsKey(codestr))
            {
                modeVal = VCPF0[codestr];
            }
            else if (VCP14.ContainsKey(codestr))
            {
                modeVal = VCP14[codestr];
            }
            return modeVal;
        }
        /// <summary>
        /// Scans VCPE2 for the name and falls back to the alias table, e.g. "Movie" gives 0x02 and
        /// "BT.709" gives 0x1A through VCPE2_HardCode.
        /// </summary>
        public static int FindColorE2Code(string codestr)
        {
            // -1 marks "not found yet", because 0 is a real mode (Standard).
            int modeVal = -1;
            var keys = VCPE2.Keys;
            foreach (var key in keys)
            {
                if (VCPE2[key] == codestr)
                {
                    modeVal = key;
                    break;
                }
            }

            // An unknown name ends as 0, the same result as "Standard".
            if (modeVal == -1)
            {
                if (VCPE2_HardCode.ContainsKey(codestr))
                {
                    modeVal = VCPE2_HardCode[codestr];
                }
                else
                    modeVal = 0;
            }
            return modeVal;
        }

        /// <summary>
        /// Collects every name in the chosen table whose value matches, resolves each to an E2
        /// number and returns the first one found in the monitor's E2 capability entry; if none is
        /// listed, the last resolved number is returned.
        /// </summary>
        public static int FindColorE2Code(DorreTia.Monitor.MonitorInfo info, VcpTypes vcpcode, int value)
        {
            int modeVal = -1;
            try
            {
                // Holds the candidate names in the table's enumeration order; a VcpTypes other
                // than the three color codes leaves it empty and the result stays -1.
                List<string> VcpColorMap = new List<string>();

                if (vcpcode == VcpTypes.ColorSpaceDC)
                {
                    foreach (var kvp in VCPDC)
                    {
                        string scode = kvp.Key;
                        byte vcpVal = kvp.Value;
                        // The cast keeps only the low byte, so 0x121 matches entries with value
                        // 0x21.
                        if ((byte)value == vcpVal)
                            VcpColorMap.Add(scode);
                    }
                }
                else if (vcpcode == VcpTypes.ColorSpaceF0)
                {
                    foreach (var kvp in VCPF0)
                    {
                        string scode = kvp.Key;
                        byte vcpVal = kvp.Value;
                        if ((byte)value == vcpVal)
                            VcpColorMap.Add(scode);
                    }
                }
                else if (vcpcode == VcpTypes.ColorSpace14)
                {
                    foreach (var kvp in VCP14)
                    {
                        string scode = kvp.Key;
                        byte vcpVal = kvp.Value;
                        if ((byte)value == vcpVal)
                            VcpColorMap.Add(scode);
                    }
                }


                // For F0 value 0x21 the candidates are AdobeRGB1 and both D65 long names, all of
                // which resolve to 0x2A.
                foreach (string scode in VcpColorMap)
                {
                    // Checks VCPE2 names first; a name found in neither table leaves modeVal at
                    // the previous candidate's result.
                    if (VCPE2.ContainsValue(scode))
                    {
                        modeVal = VCPE2.FirstOrDefault(x => x.Value == scode).Key;
                    }
                    else if (VCPE2_HardCode.ContainsKey(scode))
                    {
                        modeVal = VCPE2_HardCode[scode];
                    }

                    // Uppercase two-digit hex, e.g. 42 becomes "2A", is the form searched for in
                    // the capability entry.
                    var tmpVal = modeVal.ToString("X2");
                    // Without an E2 capability entry nothing is returned early, and the loop ends
                    // on the last candidate's number.
                    if (info.CapsDataMap.ContainsKey("E2"))
                    {
                        if (info.CapsDataMap["E2"].Contains(tmpVal))
                            return modeVal;
                    }
                }
            }
            catch { }
            // Also reached after any exception in the loop, returning whatever number had been
            // resolved by then.
            return modeVal;
        }

        /// <summary>
        /// Renames a preset in place to the name a given model uses; each name it can produce is a
        /// key in VCPE2_HardCode and in VCPDC, VCPF0 or VCP14, so both lookup directions still
        /// resolve it.
        /// </summary>
        public static void CheckSpecialCase(string ModelName, ref string code, object[] colorarray = null)
        {
            // Model year is checked first: year 24 models use "Rec. 709/BT.709" and year 25 or
            // later use "BT.709"; because this runs first, a name renamed here no longer matches
            // the "Rec. 709" cases further down.
            if (MonitorCategoryTable.GetModelYear(ModelName) == 24)
            {
                switch (code)
                {
                    case "Rec. 709":
                        code = "Rec. 709/BT.709";
                        break;
                    default:
                        break;
                }
            }
            else if (MonitorCategoryTable.GetModelYear(ModelName) >= 25)
            {
                switch (code)
                {
                    case "Rec. 709":
                        code = "BT.709";
                        break;
                    default:
                        break;
                }
            }

            //W03
            if (ModelName.Contains("UP32") && !ModelName.Contains("UP3218K"))
            {
                // Applies to UP32 models other than UP3218K: Custom 1 to 3 become User 1 to 3, and
                // the Adobe RGB, sRGB, BT.709 and BT.2020 names take their L160 and L120 long
                // forms.
                switch (code)
                {
                    case "Custom 1":
                    case "Custom 2":
                    case "Custom 3":
                        code = code.Replace("Custom", "User");
                        break;
                    case "AdobeRGB1":
                        code = $"Adobe RGB D65 G2.2 L160";
                        break;
                    case "AdobeRGB2":
                        code = $"Adobe RGB D50 G2.2 L160";
                        break;
                    case "sRGB":
                        code = $"sRGB D65 sRGB L120";
                        break;
                    case "Rec. 709":
                        code = $"BT.709 D65 BT1886 L100";
                        break;
                    case "Rec2020":
                        code = $"BT.2020 D65 BT1886 L100";
                        break;
                    default:
                        break;
                }
            }
            else if (ModelName.Contains("UP27"))
            {
                // UP27 models use the L250 long names for Adobe RGB and sRGB.
                switch (code)
                {
                    case "AdobeRGB1":
                        code = "Adobe RGB D65 G2.2 L250";
                        break;
                    case "AdobeRGB2":
                        code = "Adobe RGB D50 G2.2 L250";
                        break;
                    case "sRGB":
                        code = "sRGB D65 sRGB L250";
                        break;
                    case "Rec. 709":
                        code = $"BT.709 D65 BT1886 L100";
                        break;
                    case "Rec2020":
                        code = $"BT.2020 D65 BT1886 L100";
                        break;
                    default:
                        break;
                }
            }
            //W06
            //UP3224U(K) still using UP-series naming rules;
            if (MonitorCategoryTable.IsUPSeries(ModelName))
            {
                // The model-series check runs separately from the checks above, so a model can
                // match both and have one name renamed by each.
                switch (code)
                {
                    case "Standard":
                        code = $"Native";
                        break;
                    case "DCI-P3":
                        code = $"DCI P3 D65 G2.4 L100";
                        break;
                    default:
                        break;
                }
            }
            //Game2 <-> Game1,1E
            if (colorarray != null && code == "Game")
            {
                // "Game" becomes "Game1" when the model's color list has a "Game2" or "1E" entry;
                // both names have value 0x05 in VCPDC, but they resolve differently in the E2
                // tables.
                for (int i = 0; i < colorarray.Length; i++)
                {
                    if (colorarray[i].ToString() == "Game2" || colorarray[i].ToString() == "1E")
                    {
                        code = "Game1";
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Returns through the ref parameters the VCP code and value to write for an E2 mode, e.g.
        /// E2 0x0F ("6500K") gives ColorSpace14 with 0x05.
        /// </summary>
        public static void FindE2toSetColorCode(MonitorInfo info, int E2Val, ref VcpTypes SetVcp, ref int iSetVal)
        {
            // The indexer throws KeyNotFoundException for an E2 number missing from VCPE2.
            string scode = VCPE2[E2Val];
            SetVcp = VcpTypes.None;
            iSetVal = 0;
            // Renaming must happen before the lookups, because model names such as "BT.709 D65
            // BT1886 L100" are only matched in VCPF0 after the rewrite.
            CheckSpecialCase(info.name, ref scode, info.ColorArray);

            // A name found in none of the three tables leaves SetVcp as None and iSetVal as 0, for
            // example "Presets Disabled".
            if (VCPDC.ContainsKey(scode))
            {
                iSetVal = VCPDC[scode];
                SetVcp = VcpTypes.ColorSpaceDC;
            }
            else if (VCPF0.ContainsKey(scode))
            {
                iSetVal = VCPF0[scode];
                SetVcp = VcpTypes.ColorSpaceF0;
            }
            else if (VCP14.ContainsKey(scode))
            {
                iSetVal = VCP14[scode];
                SetVcp = VcpTypes.ColorSpace14;
            }
        }
    }

    /// <summary>
    /// Bit masks for one combined ambient-light settings word, plus a shared lock object.
    /// </summary>
    public class ALSStructure
    {
        // ALS 2.0 Support
        public const int BIT_MASK_ALS_SUPPORT = 0x0100;

        // Automatic Brightness 
        public const int BIT_MASK_AUTO_BRIGHTNESS_CLEAR = 0xFFFC;
        /// <summary>
        /// ON and OFF occupy bits 1 and 0; ANDing with the clear mask 0xFFFC zeroes both before one
        /// of them is set.
        /// </summary>
        public const int BIT_MASK_AUTO_BRIGHTNESS_ON = 0x0002;
        public const int BIT_MASK_AUTO_BRIGHTNESS_OFF = 0x0001;

        // Automatic Brightness - Range Level from S0 to S255
        public const int BIT_MASK_AUTO_BRIGHTNESS_RANGE_LEVEL_CLEAR = 0xFF3F;   // 2 Bytes (High/LOW)
        /// <summary>
        /// The range level sits in bits 6 and 7: clear with 0xFF3F, then OR in the level shifted by
        /// 6, so Mid (1) becomes 0x40 and High (2) becomes 0x80.
        /// </summary>
        public const int BIT_MASK_AUTO_BRIGHTNESS_RANGE_LEVEL_SHIFT_BITS = 6;

        // Automatic Colot Temperature
        public const int BIT_MASK_AUTO_COLOR_TEMPERATURE_ON = 0x0010;

        // Primary Monitor for Sync
        public const int BIT_MASK_PRIMARY_MONITOR_FOR_SYNC_ON = 0x0020;

        //ALS wmi lock
        public static readonly object ALSVCPLock = new object();
        /// <summary>
        /// Low, Mid and High are the values placed in the two-bit range field.
        /// </summary>
        public enum AutoBrightnessRange
        {
            /// <summary>
            /// 0x00FF lies outside the 0 to 2 range of the other members.
            /// </summary>
            UnKnow = 0x00FF,
            Low = 0,
            Mid = 1,
            /// <summary>
            /// Med is an alias of Mid, so both have value 1 and compare equal.
            /// </summary>
            Med = Mid,
            High = 2
        }
    }

    /// <summary>
    /// Groups the three settings objects so they can be passed around as one unit.
    /// </summary>
    public class ApplicationSettingsStructure
    {
        public DDMAppSettings AppSettings { get; set; }
        public DDMUserSettings UserSettings { get; set; }
        public DDMMonitorSettings MonitorSettings { get; set; }
    }

    public class AudioStructure
    {
        /// <summary>
        /// Keys are compared ignoring case, so "2f" and "2F" both find CustomAudio.
        /// </summary>
        public static readonly Dictionary<string, string> AudioProfilesName = new Dictionary<string, string>(StringComparer.InvariantCultureIgnoreCase)
        {
            { "20", "Standard" },
            { "21", "Voice" },
            { "22", "Movie" },
            { "23", "Game" },
            { "24", "Music" },
            { "2F", "CustomAudio" }
        };
    }
}
