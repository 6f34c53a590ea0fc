using DorreTia.Utility;

namespace DorreTia.Profiles
{
    /// <summary>
    /// The application settings of the EVRANO profile store, by version.
    /// </summary>
    public class EVRANOAppSettings
    {
        public double Version { get; set; }
    }

    /// <summary>
    /// The monitor settings of the EVRANO profile store: its version and Easy Arrange desktops.
    /// </summary>
    public class EVRANOMonitorSettings
    {
        public double Version { get; set; }
        public EasyArrangementSettings EasyArrangement { get; set; } = new EasyArrangementSettings();
    }
}

namespace DorreTia.Utility
{
    /// <summary>
    /// The user's custom Easy Arrange layouts as the EVRANO profile store names them; they are the
    /// display manager's user settings.
    /// </summary>
    public static class EVRANOUserSettings
    {
        public static List<CustLayout> getCustLayouts() => DDMUserSettings.getCustLayouts();
    }

    /// <summary>
    /// Window counts of the predefined Easy Arrange layouts, read from the layout table: one line
    /// a layout (line n is layout n + 1), one '#'-separated field a window.
    /// </summary>
    public static class ClassEAData
    {
        private static Dictionary<int, int> _counts;
        private static readonly object _lock = new object();

        public static string LayoutFile => System.IO.Path.Combine(AppContext.BaseDirectory, "HorizontalEALayout.txt");

        public static int GetWindowCount(int layoutId)
        {
            lock (_lock)
            {
                if (_counts == null)
                {
                    _counts = new Dictionary<int, int>();
                    if (System.IO.File.Exists(LayoutFile) && !MISCLibrary.IsSymbolic(LayoutFile, true))
                    {
                        var lines = System.IO.File.ReadAllLines(LayoutFile);
                        for (int i = 0; i < lines.Length; i++)
                            if (!string.IsNullOrWhiteSpace(lines[i]))
                                _counts[i + 1] = lines[i].Split('#').Length;
                    }
                }
                return _counts.TryGetValue(layoutId, out var n) ? n : 0;
            }
        }
    }

    public static class EasyArrangementStyleTableXML
    {
        public enum DesktopLayoutTemplate
        {
            Empty = 0,
        }
    }

    /// <summary>
    /// Monitor models whose firmware version (VCP 0xC9) bytes are coded differently.
    /// </summary>
    public static class FWVersionTable
    {
        public static readonly HashSet<string> Case2_HEXHEX = new HashSet<string>();
        public static readonly HashSet<string> Case4_BCDHEX = new HashSet<string>();
        public static readonly HashSet<string> HideFWModel = new HashSet<string>();
    }
}
