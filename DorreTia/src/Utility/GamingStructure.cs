/*
 * Holds gaming-feature types: a combo item pairing a mode number with its text, the vision-engine
 * state, and tables mapping numeric codes to string keys. Each table uses its own range: 16-23,
 * 32-35, 48-51, 64-70 and 160-163. So the upper hex digit (0x1, 0x2, 0x3, 0x4, 0xA) tells the
 * tables apart, and the lower digit counts within one.
 */
using System.Collections.Generic;

namespace DorreTia.Utility
{
    public class GamingStructure
    {
        public class HotkeysGameEyeComboItem
        {
            public int mode { get; set; }
            public string displayString { get; set; }
        }

        /// <summary>
        /// Nothing here ties mode and bIsEnable together, so setting one leaves the other
        /// unchanged.
        /// </summary>
        public class VisionEngine
        {
            // 0:off,1:nightvision,2:clearvision,3:binovision, 4:Chroma, 
            // 5:Steady, 6:CrossHair
            public GameEyeMode mode = GameEyeMode.Off;      //v2
            public bool bIsEnable = false;  //v1
        }

        /// <summary>
        /// The ordinals run 0 to 6 in the order listed in VisionEngine's comment, so casting an int
        /// from that numbering yields the matching mode.
        /// </summary>
        public enum GameEyeMode
        {
            Off, NightVision, ClearVision, BinoVision, ChromaVision, Steady,
            Crosshair
        }

        public static Dictionary<int, string> GameEnhancementModeName { get; } = new Dictionary<int, string>()
        {
            {16, "GamingGameEyeOff"},
            {17, "FrameRate"},
            {18, "DisplayAlignment"},
            {19, "Timer30min"},
            {20, "Timer40min"},
            {21, "Timer50min"},
            {22, "Timer60min"},
            {23, "Timer90min"},
        };

        public static Dictionary<int, string> ResponseTimeName { get; } = new Dictionary<int, string>()
        {
            {32, "Extreme"},
            {33, "SuperFast"},
            {34, "Fast"},
            {35, "Normal"},
        };

        public static Dictionary<int, string> DarkStabilizerName { get; } = new Dictionary<int, string>()
        {
            {48, "Level0"},
            {49, "Level1"},
            {50, "Level2"},
            {51, "Level3"},
        };

        /// <summary>
        /// Code 64 maps to the same GamingGameEyeOff key as code 16 in GameEnhancementModeName.
        /// </summary>
        public static Dictionary<int, string> SHDRName { get; } = new Dictionary<int, string>()
        {
            {64, "GamingGameEyeOff"},
            {65, "Desktop"},
            {66, "MovieHDR"},
            {67, "GameHDR"},
            {68, "DisplayHDR600"},
            {69, "CustomColorHDR"},
            {70, "HDRPeak1000"},
        };

        public static Dictionary<int, string> DolbyVisionName { get; } = new Dictionary<int, string>()
        {
            {160, "Off"},
            {161, "Bright"},
            {162, "Dark"},
            {163, "Game"},
        };
    }
}
