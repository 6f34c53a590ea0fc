/*
 * Holds one monitor's brightness and contrast values and their two on/off flags. The values are
 * read through the inherited GetValueWithDefault when the object is built and written back through
 * SetValue in SavePreference. Each value is keyed by the monitor ID plus a fixed suffix, so
 * loading and saving must use the same four suffixes.
 */
using System;
using DorreTia.Utility;

namespace DorreTia.UISetting
{
    public class BrightNessContrastPageSetting : ClassSetting
    {
        public string monitorID { get; set; }
        public int BrightnessVal { get; set; } = -1;
        public int ContrastVal { get; set; } = -1;
        public bool bBrightness { get; set; } = true;
        public bool bContrast { get; set; } = true;

        public BrightNessContrastPageSetting(string monitorID)
        {
            this.monitorID = monitorID;
            // Loading runs inside the constructor, so the property initializers above are replaced
            // by the loaded or fallback values before any caller sees the object.
            LoadPreference();
        }

        public bool SavePreference()
        {
            SetValue(monitorID, "_BrightnessVal", BrightnessVal);
            SetValue(monitorID, "_ContrastVal", ContrastVal);
            SetValue(monitorID, "_bBrightness", bBrightness);
            SetValue(monitorID, "_bContrast", bContrast);
            return true;
        }

        public bool LoadPreference()
        {
            // The fallbacks passed here (-1 and true) are the same as the property initializers.
            BrightnessVal = Convert.ToInt32(GetValueWithDefault(monitorID,"_BrightnessVal", -1));
            ContrastVal = Convert.ToInt32(GetValueWithDefault(monitorID, "_ContrastVal", -1));
            bBrightness = Convert.ToBoolean(GetValueWithDefault(monitorID, "_bBrightness", true));
            bContrast = Convert.ToBoolean(GetValueWithDefault(monitorID, "_bContrast", true));
            return true;
        }
    }

}
