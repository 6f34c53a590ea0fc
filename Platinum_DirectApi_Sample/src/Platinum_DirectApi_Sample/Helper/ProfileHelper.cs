/*
 * Collects the identity of the local Windows machine into a Profile. The country comes from the
 * user's geo setting; make, model, serial number, service tag and OS details come from WMI
 * queries; the UI language comes from the current thread; the OOBECompleteDate value is read from
 * the registry; and a device GUID is kept in a file. GenerateProfile runs this sequence and throws
 * as soon as a required hardware or OS field comes back empty. Registry reads go through a direct
 * RegOpenKeyEx call, so the 64-bit view can be tried before the 32-bit one, and registry failures
 * end as null rather than an exception.
 */
using Newtonsoft.Json;
using Platinum_DirectApi_Sample.Utility;
using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Management;
using System.Runtime.InteropServices;
using System.Security;
using System.Threading;
using System.Windows;
using System.Windows.Interop;
using Microsoft.Win32;
using System.Security.Principal;


namespace Platinum_DirectApi_Sample.Helper
{
    public class ProfileHelper
    {

        #region Hardware Info


        /// <summary>
        /// Returns the user's geo ID for the given geo class as a number.
        /// </summary>
        [DllImport("kernel32.dll")]
        private static extern int GetUserGeoID(int geoClass);
        private const int GEOCLASS_NATION = 16;

        /// <summary>
        /// Private enum that shadows Microsoft.Win32.RegistryView inside this class; its only job
        /// is to pick which WOW64 flag GetRegistryKey adds.
        /// </summary>
        private enum RegistryView
        {
            Registry64,
            Registry32,
        }

        /// <summary>
        /// Win32 access masks for read, write and the 64-bit or 32-bit registry view, combined with
        /// bitwise OR.
        /// </summary>
        [Flags]
        enum RegistryAccess : uint
        {
            KeyRead = 131097,
            KeyWrite = 131078,
            KeyWow6464Key = 256,
            KeyWow6432Key = 512,
        }
        [DllImport("Advapi32.dll", SetLastError = true)]
        private static extern int RegOpenKeyEx(UIntPtr hKey, string name, uint reserved, RegistryAccess permissionsMask, ref IntPtr value);

        /// <summary>
        /// Opens a key given as "ROOT\sub\key" and returns null instead of throwing when the path
        /// is null, the root is unknown, the path has no backslash, or the open fails. Example:
        /// "HKLM\Software\Foo" gives root "HKLM", handle 0x80000002 and subKey "Software\Foo",
        /// opened in the requested view.
        /// </summary>
        private static RegistryKey GetRegistryKey(string path, RegistryView hive, bool writable)
        {


            if (path == null) return null;

            int separatorIndex = path.IndexOf('\\');

            // The root is upper-cased with the invariant culture, so "hklm" and "HKLM" match the
            // same case.
            string root = separatorIndex != -1 ? path.Substring(0, separatorIndex).ToUpper(CultureInfo.InvariantCulture) : path.ToUpper(CultureInfo.InvariantCulture);

            UIntPtr hKey = UIntPtr.Zero;

            // These are the predefined Win32 root handles; HKEY_PERFORMANCE_DATA and HKEY_DYN_DATA
            // match only by their long names.
            switch (root)
            {
                case "HKLM":
                case "HKEY_LOCAL_MACHINE": hKey = (UIntPtr)0x80000002; break;
                case "HKCU":
                case "HKEY_CURRENT_USER": hKey = (UIntPtr)0x80000001; break;
                case "HKCR":
                case "HKEY_CLASSES_ROOT": hKey = (UIntPtr)0x80000000; break;
                case "HKU":
                case "HKEY_USERS": hKey = (UIntPtr)0x80000003; break;
                case "HKEY_PERFORMANCE_DATA": hKey = (UIntPtr)0x80000004; break;
                case "HKCC":
                case "HKEY_CURRENT_CONFIG": hKey = (UIntPtr)0x80000005; break;
                case "HKEY_DYN_DATA": hKey = (UIntPtr)0x80000006; break;
            }

            if (hKey == UIntPtr.Zero) return null;

            if (separatorIndex == -1 || separatorIndex == path.Length) return null;

            string subKey = path.Substring(separatorIndex + 1, path.Length - separatorIndex - 1);

            // Read or write access is OR'd with KeyWow6432Key or KeyWow6464Key, so either registry
            // view can be opened whatever the process bitness.
            RegistryAccess access = (writable ? RegistryAccess.KeyWrite : RegistryAccess.KeyRead) | (hive == RegistryView.Registry32 ? RegistryAccess.KeyWow6432Key : RegistryAccess.KeyWow6464Key);

            IntPtr subKeyHandle = IntPtr.Zero;
            // RegOpenKeyEx returns zero on success; any other code, such as for a missing key,
            // leads to null.
            int result = RegOpenKeyEx(hKey, subKey, 0, access, ref subKeyHandle);
            if (result == 0)
            {
                // The SafeRegistryHandle owns the handle, so disposing or finalizing the
                // RegistryKey closes it.
                return RegistryKey.FromHandle(new Microsoft.Win32.SafeHandles.SafeRegistryHandle(subKeyHandle, true));
            }
            return null;
        }

        /// <summary>
        /// Falls back to the 32-bit view only when the key cannot be opened in the 64-bit view. A
        /// key that opens in the 64-bit view but lacks the value returns null without the 32-bit
        /// view being checked. Exceptions are traced and also give null.
        /// </summary>
        private static object GetValue(string key, string value)
        {
            try
            {
                var regKey = GetRegistryKey(key, RegistryView.Registry64, false) ?? GetRegistryKey(key, RegistryView.Registry32, false);
                if (regKey != null)
                {
                    return regKey.GetValue(value);
                }

            }
            catch (Exception ex)
            {
                Trace.TraceError("[GetValue:ERROR]" + ex?.ToString());
            }

            return null;

        }

        /// <summary>
        /// The bytes are read as a SYSTEMTIME structure. The first 16 bytes are copied into
        /// unmanaged memory, marshaled into SystemTime, and turned into UTC text. A shorter array
        /// makes Marshal.Copy throw, a non-binary value fails the byte[] cast, and an impossible
        /// date fails the DateTime constructor. All three are caught and return null, as does a
        /// missing value.
        /// </summary>
        public static string GetOobeCompleteDate()
        {
            string OobeCompleteDate = null;
            try
            {
                byte[] DateTimeData = (byte[])GetValue(@"HKEY_LOCAL_MACHINE\Software\Torritix Computer Corporation\Updates", "OOBECompleteDate");
                if (DateTimeData != null)
                {
                    SystemTime tempTime = new SystemTime();
                    var structSize = Marshal.SizeOf(tempTime);
                    var buffer = Marshal.AllocHGlobal(structSize);
                    Marshal.Copy(DateTimeData, 0, buffer, structSize);
                    tempTime = (SystemTime)Marshal.PtrToStructure(buffer, tempTime.GetType());
                    // DayOfWeek is not used. The DateTime has Kind Unspecified, so ToUniversalTime
                    // treats the stored time as local and shifts it by the machine's current UTC
                    // offset.
                    var oobeCompleteDate = new DateTime(tempTime.Year, tempTime.Month, tempTime.Day, tempTime.Hour, tempTime.Minute,
                          tempTime.Second, tempTime.Milliseconds);
                    // The en-US culture fixes the "/" and ":" separators, so the text does not
                    // vary with the user's regional settings.
                    OobeCompleteDate = oobeCompleteDate.ToUniversalTime().ToString("yyyy/MM/dd HH:mm:ss 'UTC'",  new System.Globalization.CultureInfo("en-US"));
                }
            }
            catch (Exception ex)
            {
                Trace.TraceError("[GetCompleteDate:ERROR]" + ex?.ToString());
            }
            return OobeCompleteDate;
        }

        /// <summary>
        /// Eight sequential 16-bit fields, 16 bytes in all, in SYSTEMTIME order; reordering them
        /// would scramble the parsed date.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        struct SystemTime
        {
            [MarshalAs(UnmanagedType.U2)]
            internal short Year;
            [MarshalAs(UnmanagedType.U2)]
            internal short Month;
            [MarshalAs(UnmanagedType.U2)]
            internal short DayOfWeek;
            [MarshalAs(UnmanagedType.U2)]
            internal short Day;
            [MarshalAs(UnmanagedType.U2)]
            internal short Hour;
            [MarshalAs(UnmanagedType.U2)]
            internal short Minute;
            [MarshalAs(UnmanagedType.U2)]
            internal short Second;
            [MarshalAs(UnmanagedType.U2)]
            internal short Milliseconds;
        }
        #endregion


        private const int MaxRetryCount = 3;
        /// <summary>
        /// Returns the GUID on the first line of the file. When the file is missing or has no
        /// lines, it makes a new GUID and writes it. The file name is appended to filePath
        /// unchanged, so filePath needs its trailing separator. A first line that is not a GUID,
        /// blank included, throws FormatException to the caller and the file is left as it is;
        /// write failures also propagate.
        /// </summary>
        private static Guid GetDeviceId(string filePath)
        {
            filePath = filePath + Constants.DeviceIdFileName;
            Guid deviceId = Guid.Empty;
            bool isValidDeviceID = false;
            try
            {
                if (File.Exists(filePath))
                {
                    string[] lines = File.ReadAllLines(filePath);
                    if (lines.Length > 0)
                    {
                        try
                        {
                            deviceId = new Guid(lines[0]);
                            isValidDeviceID = true;
                        }
                        catch (Exception)
                        {
                            isValidDeviceID = false;
                            throw;
                        }
                    }

                }

                // Generate GUID if device id file does not exist or is empty.
                if (!isValidDeviceID)
                {
                    // Persisting the new GUID lets later calls return the same
                    // DeviceApplicationId.
                    deviceId = Guid.NewGuid();
                    var info = new FileInfo(filePath);
                    //Simple call to see if we can move forward and write the information
                    File.WriteAllText(filePath, deviceId.ToString());
                }
            }
            catch (Exception)
            {
                throw;
            }

            return deviceId;
        }


        #region Generic event processing
        /// <summary>
        /// Fills a Profile in a fixed order and throws at the first required field that is empty. A
        /// returned profile therefore has Manufacturer, Model, SerialNumber and ServiceTag set, and
        /// at least one of OsVersion or OSSKU. OobeDate can still be null, and
        /// Event.ValidateGenericEventSchema rejects events built from such a profile.
        /// </summary>
        public static Profile GenerateProfile(string _WebSvcApiKey, string _AppVersion, string rootFilePath)
        {
            var profile = new Profile();
            try
            {
            

                // Stored as the decimal text of the numeric geo ID.
                profile.GeoId = GetUserGeoID(GEOCLASS_NATION).ToString();

                var model = new SelectQuery(Constants.HardwareIdString);
                var serialNumberQuery = new SelectQuery(Constants.SerialNumberQuery);
                var serviceTagQuery = new SelectQuery(Constants.ServiceTagQuery);
                var osDetailsQuery = new SelectQuery(Constants.OSDetailsQuery);

                // When a query returns several objects, the values of the last one win; when it
                // returns none, the fields stay null and the check below throws. A null WMI
                // property makes ToString throw NullReferenceException.
                using (var searcher = new ManagementObjectSearcher(model))
                {
                    foreach (ManagementObject managementObject in searcher.Get())
                    {
                        managementObject.Get();
                        profile.Manufacturer = managementObject[Constants.ManufacturerRegKey].ToString();
                        profile.Model = managementObject[Constants.ModelRegKey].ToString();
                    }
                }

                if (string.IsNullOrEmpty(profile.Manufacturer) || string.IsNullOrEmpty(profile.Model))
                {
                    throw new Exception("Make and Model are empty");
                }
                using (var searcher = new ManagementObjectSearcher(serialNumberQuery))
                {
                    foreach (ManagementObject managementObject in searcher.Get())
                    {
                        profile.SerialNumber = managementObject[Constants.SerialNoRegKey].ToString();
                    }
                }
                if (string.IsNullOrEmpty(profile.SerialNumber))
                {
                    throw new Exception("Serial number is empty");
                }
                using (var searcher = new ManagementObjectSearcher(serviceTagQuery))
                {
                    foreach (ManagementObject managementObject in searcher.Get())
                    {
                        // A cast rather than ToString, so a null tag stays null and is reported by
                        // the empty check below.
                        profile.ServiceTag = (string)managementObject[Constants.ServiceTagRegKey];
                    }
                }
                if (string.IsNullOrEmpty(profile.ServiceTag))
                {
                    throw new Exception("ServiceTag is empty");
                }
                using (var searcher = new ManagementObjectSearcher(osDetailsQuery))
                {
                    foreach (ManagementObject managementObject in searcher.Get())
                    {

                        managementObject.Get();
                        profile.OsVersion = managementObject[Constants.OSVersionRegKey].ToString();
                        profile.OSSKU = managementObject[Constants.OSSKURegKey].ToString();
                    }
                }

                // Throws only when both are empty, so one of them may be empty in a returned
                // profile.
                if (string.IsNullOrEmpty(profile.OsVersion) && string.IsNullOrEmpty(profile.OSSKU))
                {
                    throw new Exception("OS Version and OS Sku is empty");
                }

                // Takes the UI culture name of the calling thread, such as "en-US", so the result
                // depends on which thread calls this.
                profile.OsLanguage = Thread.CurrentThread.CurrentUICulture.Name;
                profile.OobeDate = GetOobeCompleteDate();

                profile.ApplicationKey = _WebSvcApiKey;
                profile.ApplicationVersion = _AppVersion;
                // Runs last, so the device ID file is only read or created after every hardware
                // check has passed.
                profile.DeviceApplicationId = GetDeviceId(rootFilePath);
            }
            catch (Exception)
            {
                throw;
            }


            return profile;
        }

      
        #endregion
    }
}
