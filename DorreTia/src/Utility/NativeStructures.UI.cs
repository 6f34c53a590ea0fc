namespace DorreTia.Utility
{
    /// <summary>
    /// The display page's (071) lists: the scale steps and the orientations it offers, and one
    /// entry of each list with the text it shows.
    /// </summary>
    public static partial class NativeStructures
    {
        /// <summary>
        /// The scale steps of Windows' display settings, in percent.
        /// </summary>
        public static readonly uint[] DpiVals = { 100, 125, 150, 175, 200, 225, 250, 300, 350, 400, 450, 500 };

        public static readonly DisplayConfigStructure.DisplayConfigRotation[] Orientations =
        {
            DisplayConfigStructure.DisplayConfigRotation.Identity,
            DisplayConfigStructure.DisplayConfigRotation.Rotate90,
            DisplayConfigStructure.DisplayConfigRotation.Rotate180,
            DisplayConfigStructure.DisplayConfigRotation.Rotate270,
        };

        public class ScaleSelectedItem
        {
            public DPIScalingInfo dsi;
            public uint dpiPercent;

            /// <summary>
            /// "125%", marked when it is the monitor's recommended scale.
            /// </summary>
            public string ToScaleString
            {
                get
                {
                    string text = $"{dpiPercent}%";
                    if (dpiPercent == dsi.recommended)
                    {
                        string recommended = LanguageLibrary.FindResourceString("Recommended");
                        text += $" ({(string.IsNullOrEmpty(recommended) ? "Recommended" : recommended)})";
                    }
                    return text;
                }
            }
        }

        public class OrientationSelectedItem
        {
            public DisplayConfigStructure.DisplayConfigRotation Orientation;

            /// <summary>
            /// The orientation's name from the language resources (Landscape, Portrait and their
            /// flipped forms), else the rotation's own name.
            /// </summary>
            public string ToOrientationString
            {
                get
                {
                    string key = Orientation switch
                    {
                        DisplayConfigStructure.DisplayConfigRotation.Rotate90 => "Portrait",
                        DisplayConfigStructure.DisplayConfigRotation.Rotate180 => "LandscapeFlipped",
                        DisplayConfigStructure.DisplayConfigRotation.Rotate270 => "PortraitFlipped",
                        _ => "Landscape",
                    };
                    string text = LanguageLibrary.FindResourceString(key);
                    return string.IsNullOrEmpty(text) ? key : text;
                }
            }
        }
    }
}
