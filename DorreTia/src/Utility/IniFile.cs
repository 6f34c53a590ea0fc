/*
 * Wraps the Win32 private-profile calls for one INI path fixed at construction. Reads return
 * lower-cased text, and deletes are writes with a null value or a null key.
 */
using System.Text;

using DorreTia.Monitor;

namespace DorreTia.Utility
{
    public class IniFile
    {
        string Path;

        public IniFile(string IniPath)
        {
            Path = IniPath;
        }

        public string    Read(string Key, string Section = null)
        {
            // The 255-character buffer truncates longer values. A missing key yields the ""
            // default.
            var RetVal = new StringBuilder(255);
            NativeMethods.GetPrivateProfileString(Section, Key, "", RetVal, 255, Path);
            return RetVal.ToString().ToLower();
        }

        public void Write(string Key, string Value, string Section = null)
        {
            NativeMethods.WritePrivateProfileString(Section, Key, Value, Path);
        }

        public void DeleteKey(string Key, string Section = null)
        {
            Write(Key, null, Section);
        }

        public void DeleteSection(string Section = null)
        {
            Write(null, null, Section);
        }

        public bool KeyExists(string Key, string Section = null)
        {
            // An empty value and an absent key both give length 0, so both count as missing.
            return Read(Key, Section).Length > 0;
        }

    }
}
