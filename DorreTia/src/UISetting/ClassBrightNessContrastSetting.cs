/*
 * Caches one BrightNessContrastPageSetting per monitor ID inside a lazily created shared instance.
 * Callers asking again for the same monitor get the same object, so its values are loaded only
 * once.
 */
using System.Collections.Generic;

namespace DorreTia.UISetting
{
    public class ClassBrightNessContrastSetting
    {

        private static ClassBrightNessContrastSetting INSTANCE = null;

        public Dictionary<string, BrightNessContrastPageSetting> ColorSettings { get; set; }

        public ClassBrightNessContrastSetting()
        {
            // The property has no initializer, so this check always finds null and creates an
            // empty map.
            if (ColorSettings == null)
            {
                ColorSettings = new Dictionary<string, BrightNessContrastPageSetting>();
            }

        }


        public static ClassBrightNessContrastSetting GetInstance()
        {
            if (INSTANCE == null)
            {
                INSTANCE = new ClassBrightNessContrastSetting();
            }

            return INSTANCE;
        }

        public BrightNessContrastPageSetting GetBrightNessContrastSetting(string monitorID)
        {
            // On a miss, the new setting loads its stored values in its constructor and is then
            // cached. For example, two calls with "A" return one object.
            if(ColorSettings.TryGetValue(monitorID, out BrightNessContrastPageSetting _BrightNessContrastSetting) == false)
            {
                _BrightNessContrastSetting = new BrightNessContrastPageSetting(monitorID);
                ColorSettings[monitorID] = _BrightNessContrastSetting;
            }

            return _BrightNessContrastSetting;
        }

    }

}
