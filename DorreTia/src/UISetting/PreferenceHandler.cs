/*
 * Holds one lazily created handler around ClassSetting that checks the stored preference version.
 * An empty version clears the stored preferences, then stamps the current
 * DDMConfig.PREFERENCE_VERSION. Otherwise both versions are parsed as integers, and non-numeric
 * text throws FormatException to the caller.
 */
using DorreTia;
using DorreTia.Utility;

namespace DorreTia.UISetting
{
    public class PreferenceHandler
    {
        private static PreferenceHandler INSTANCE;
        public ClassSetting cs { get; set; }

        public PreferenceHandler()
        {
            if (cs == null)
            {
                cs = new ClassSetting();
            }

        }

        public static PreferenceHandler GetInstance()
        {
            if (INSTANCE == null)
            {
                INSTANCE = new PreferenceHandler();
            }
            return INSTANCE;
        }

        public void checkPreference()
        {
            string pVer = cs.getPreferenceVersion();
            if (pVer.Length == 0) //empty
            {
                // Clearing comes before stamping, so a blank version always restarts from empty
                // preferences.
                cs.clearPreference();
                cs.setPreferenceVersion(Utility.DDMConfig.PREFERENCE_VERSION);
            }
            else
            {
                var nCur = int.Parse(pVer);
                var nNew = int.Parse(Utility.DDMConfig.PREFERENCE_VERSION);
            }
        }
    }
}
