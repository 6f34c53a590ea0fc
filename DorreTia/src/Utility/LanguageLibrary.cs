using System.Windows;

namespace DorreTia.Utility
{
    /// <summary>
    /// The UI strings: looked up by key in the running WPF application's resources (its language
    /// dictionary); outside a WPF application the key itself is returned.
    /// </summary>
    public static class LanguageLibrary
    {
        public static string FindResourceString(string key)
        {
            if (string.IsNullOrEmpty(key))
                return "";
            try
            {
                var app = Application.Current;
                if (app != null && app.Dispatcher.Invoke(() => app.TryFindResource(key)) is string text)
                    return text;
            }
            catch (Exception e)
            {
                Logger.LogLine(LogLevel.Debug, "FindResourceString " + key + ": " + e.Message);
            }
            return key;
        }

        /// <summary>
        /// The string in the language; only the current UI language is loaded, so others give the
        /// current language's string.
        /// </summary>
        public static string GetLocalizationString<TLanguage>(string key, TLanguage language) where TLanguage : Enum => FindResourceString(key);

        /// <summary>
        /// Stores the language as the user's choice when save is set; returns the language.
        /// </summary>
        public static TLanguage changeLanguage<TLanguage>(TLanguage language, bool save = true) where TLanguage : Enum
        {
            if (save)
                DDMUserSettings.setLanguage(Convert.ToInt32(language));
            return language;
        }
    }

    /// <summary>
    /// Maps an effective DPI to the Windows scale factor.
    /// </summary>
    public static partial class CalMouseLocation
    {
        public static readonly Dictionary<int, float> DPImapping = new Dictionary<int, float>
        {
            { 96, 1.0f }, { 120, 1.25f }, { 144, 1.5f }, { 168, 1.75f }, { 192, 2.0f },
            { 216, 2.25f }, { 240, 2.5f }, { 288, 3.0f }, { 336, 3.5f }, { 384, 4.0f },
            { 432, 4.5f }, { 480, 5.0f },
        };
    }

    /// <summary>
    /// Rotation lock that an import sets so the imported orientation is not turned back.
    /// </summary>
    public class LockRotateHandler
    {
        private static readonly LockRotateHandler _instance = new LockRotateHandler();
        private bool _lockAfterImport;

        public static LockRotateHandler GetInstance() => _instance;

        public void SetLockRotateAfterImport(bool on) => _lockAfterImport = on;

        public bool IsLockRotateAfterImport() => _lockAfterImport;
    }
}
