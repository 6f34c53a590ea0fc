using System.IO;
using Microsoft.Win32;

namespace DorreTia.Utility
{
    /// <summary>
    /// Starts the program with the user's sign-in: its entry in the user's Run key (Windows).
    /// </summary>
    public class SetAutoStart
    {
        private const string RunKey = @"Software\Microsoft\Windows\CurrentVersion\Run";

        public bool SetMeAutoStart(bool on)
        {
            try
            {
                string name = Path.GetFileNameWithoutExtension(Environment.ProcessPath ?? "DDM");
                using RegistryKey key = Registry.CurrentUser.CreateSubKey(RunKey);
                if (on)
                    key.SetValue(name, $"\"{Environment.ProcessPath}\"");
                else
                    key.DeleteValue(name, false);
                return true;
            }
            catch (Exception e)
            {
                Logger.LogLine(LogLevel.Debug, "SetMeAutoStart Exception:" + e.Message);
                return false;
            }
        }
    }
}
