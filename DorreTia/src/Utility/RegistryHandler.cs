/*
 * Keeps per-user settings under HKCU\SOFTWARE\Torritix\DDPMW-NKVM and reads, writes and deletes
 * named values in subkeys of that key. Every method resolves its path against the shared static
 * rigKey. That key starts at HKCU\SOFTWARE and is moved down to DDPMW-NKVM by init, so init must
 * run first or paths land directly under SOFTWARE. Keys created here get the security descriptor
 * held in rs, which init fills. DeleteDDMRootRegistry removes the whole DDPMW-NKVM tree and then
 * rebuilds it through init.
 */
using Microsoft.Win32;
using System.Security.AccessControl;
using System.Security.Principal;

namespace DorreTia.Utility
{
    public class RegistryHandler
    {
        #region function
        private static string szKeyPath = @"SOFTWARE\";
        /// <summary>
        /// Opened writable so that init and the write methods can create subkeys beneath it.
        /// </summary>
        private static RegistryKey rigKey = Registry.CurrentUser.OpenSubKey(szKeyPath, true);
        private static RegistrySecurity rs = new RegistrySecurity();
        private static SecurityIdentifier sid = new SecurityIdentifier(WellKnownSidType.AuthenticatedUserSid, null);

        public static void init()
        {
            try
            {
                // Grants Authenticated Users write access on every key later created with rs.
                rs.AddAccessRule(new RegistryAccessRule(sid, RegistryRights.WriteKey, InheritanceFlags.None, PropagationFlags.None, AccessControlType.Allow));
                rigKey = Registry.CurrentUser.OpenSubKey(szKeyPath, true);
                // rigKey is reassigned at each level, so after the next line it points at
                // DDPMW-NKVM. The two settings subkeys are then created without moving it.
                rigKey = rigKey.CreateSubKey(@"Torritix", RegistryKeyPermissionCheck.ReadWriteSubTree, rs);
                rigKey = rigKey.CreateSubKey(@"DDPMW-NKVM", RegistryKeyPermissionCheck.ReadWriteSubTree, rs);
                rigKey.CreateSubKey(@"DDMSettings", RegistryKeyPermissionCheck.ReadWriteSubTree, rs);
                rigKey.CreateSubKey(@"MonitorSettings", RegistryKeyPermissionCheck.ReadWriteSubTree, rs);
            }
            catch (Exception ex)
            {
                // Failures are only logged, which leaves rigKey at whatever level it last reached.
                DorreTia.Logger.LogLine(DorreTia.LogLevel.Official, "[RegistryHandler init] error:" + ex.ToString());
            }
        }

        public static object ReadRegistry(string path, string Name, object objDefault)
        {
            object objReturn = objDefault;
            // Opened read-only; rkSub is null when the subkey is missing, and the null-conditional
            // below treats that as a missing value.
            using (RegistryKey rkSub = rigKey.OpenSubKey(path))
            {
                object OB = rkSub?.GetValue(Name);
                // When no value exists, the default is written back, creating the subkey if
                // needed, so the next read finds it; objDefault is still returned.
                if (OB != null)
                {
                    objReturn = OB;
                }
                else
                {
                    // registry no exist
                    WriteRegistry(path, Name, objDefault);  // default value create
                }
                return objReturn;
            }
        }

        public static object ReadRegistry(string path, string Name)
        {
            object objReturn = null;
            try
            {
                using (RegistryKey rkSub = rigKey.OpenSubKey(path))
                {
                    object OB = rkSub?.GetValue(Name);
                    if (OB != null)
                    {
                        objReturn = OB;
                    }
                    // Returns null both when the value is missing and, through the catch, when
                    // reading throws.
                    return objReturn; // nullable       
                }
            }
            catch (Exception ex)
            {
                DorreTia.Logger.LogLine(DorreTia.LogLevel.Official, "[ReadRegistry]" + ex.ToString());
            }
            return objReturn;
        }

        public static void WriteRegistry(string path, string Name, object value)
        {
            // Opens the subkey writable, creating it with rs if it is missing.
            using (RegistryKey rkSub = rigKey.CreateSubKey(path, RegistryKeyPermissionCheck.ReadWriteSubTree, rs))
            {
                rkSub.SetValue(Name, value);
                rkSub.Close();
            }
        }
        public static void DeleteRegistry(string path, string Name)
        {
            try
            {
                using (RegistryKey rkSub = rigKey.CreateSubKey(path, RegistryKeyPermissionCheck.ReadWriteSubTree, rs))
                {
                    // DeleteValue throws when Name is absent; the empty catch turns that and any
                    // other failure into a no-op, and a missing subkey gets created as a side
                    // effect.
                    rkSub.DeleteValue(Name);
                }
            }
            catch
            {
            }
        }

        public static void DeleteDDMRootRegistry()
        {
            try
            {
                using (RegistryKey localKey = RegistryKey.OpenBaseKey(RegistryHive.CurrentUser, RegistryView.Registry64))
                using (RegistryKey rkSub = localKey.OpenSubKey(@"SOFTWARE\Torritix\DDPMW-NKVM"))
                {
                    if (rkSub != null)
                    {
                        // Deleting the tree leaves rigKey pointing at a removed key, so it is
                        // reset to SOFTWARE and init recreates the store and its subkeys.
                        Registry.CurrentUser.DeleteSubKeyTree(@"SOFTWARE\Torritix\DDPMW-NKVM\");
                        rigKey = Registry.CurrentUser.OpenSubKey(szKeyPath, true);
                        init();
                    }

                }
            }
            catch
            {
            }
        }

        public static void CreateSubKey(string folder)
        {
            // The handle is closed at once because only the key's existence is wanted.
            rigKey.CreateSubKey(folder, RegistryKeyPermissionCheck.ReadWriteSubTree, rs)?.Close();
        }

        public static string[] GetAllValueNames(string path)
        {
            using (RegistryKey rkSub = rigKey.OpenSubKey(path))
            {
                // Returns null when the subkey does not exist.
                return rkSub?.GetValueNames();
            }
        }
        #endregion function
    }
}
