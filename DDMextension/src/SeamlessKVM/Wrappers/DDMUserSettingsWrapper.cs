/*
 * Forwards hot key reads and writes to the static DDMUserSettings, so callers can depend on
 * IDDMUserSettingsWrapper instead; results are returned unchanged.
 */
using System.Collections.Generic;

using DorreTia.Utility;

namespace DDMextension.SeamlessKVM.Wrappers
{
    public class DDMUserSettingsWrapper : IDDMUserSettingsWrapper
    {
        public List<int> getHotKey(int function)
        {
            return DDMUserSettings.getHotKey(function);
        }

        public bool setHotKey(int function, List<int> keys)
        {
            return DDMUserSettings.setHotKey(function, keys);
        }
    }
}
