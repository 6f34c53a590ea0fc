/*
 * Polls the current user's default ICC color profile for the first monitor on the first display
 * adapter and reacts when the profile name changes. The constructor wires the shared static
 * BackgroundWorker and reads the profile once, so pfName holds a baseline. startService runs a
 * loop that rereads the profile until the name differs or stopService sets the stop flag. The
 * completion handler then calls ChangeColor_DoWork. pfName is public and static, so the latest
 * name read is visible to callers.
 */
using System;
using System.ComponentModel;
using System.Text;
using System.Threading;
using System.Windows;
using Microsoft.Win32;
using System.Runtime.InteropServices;

namespace DDMextension.BackGroundWorker
{
    public class D_FileChangeService
    {
        /// <summary>
        /// Layout filled by EnumDisplayDevices; cb must hold the struct's marshaled size before the
        /// call.
        /// </summary>
        public struct DISPLAY_DEVICE
        {
            public int cb;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
            public string DeviceName;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
            public string DeviceString;
            public int StateFlags;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
            public string DeviceID;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
            public string DeviceKey;

            /// <summary>
            /// Every field is assigned before Marshal.SizeOf(this), because a struct constructor
            /// cannot use this until then; the argument only seeds StateFlags.
            /// </summary>
            public DISPLAY_DEVICE(int flags)
            {
                cb = 0;
                StateFlags = flags;
                DeviceName = new string(' ', 32);
                DeviceString = new string(' ', 128);
                DeviceID = new string(' ', 128);
                DeviceKey = new string(' ', 128);
                cb = Marshal.SizeOf(this);
            }
        }

        private enum COLORPROFILESUBTYPE
        {
            CPST_NONE = 0,
            CPST_RGB_WORKING_SPACE = 1,
            CPST_PERCEPTUAL = 2,
            CPST_ABSOLUTE_COLORIMETRIC = 4,
            CPST_RELATIVE_COLORIMETRIC = 8,
            CPST_SATURATION = 16,
            CPST_CUSTOM_WORKING_SPACE = 32
        }

        private enum COLORPROFILETYPE
        {
            CPT_ICC = 1,
            CPT_DMP = 2,
            CPT_CAMP = 3,
            CPT_GMMP = 4
        }

        private enum WCS_PROFILE_MANAGEMENT_SCOPE
        {
            WCS_PROFILE_MANAGEMENT_SCOPE_SYSTEM_WIDE = 0,
            WCS_PROFILE_MANAGEMENT_SCOPE_CURRENT_USER = 1
        }

        /// <summary>
        /// Shared by all instances, so the static startService and stopService can act on it
        /// without an instance.
        /// </summary>
        private static BackgroundWorker FCService = new System.ComponentModel.BackgroundWorker();
        private static ManualResetEvent allDone = new ManualResetEvent(false);
        static Boolean stop = false;
        public static string pfName = "";
        static System.Windows.Forms.Timer myTimer = new System.Windows.Forms.Timer();

        public D_FileChangeService()
        {
            FCService.DoWork += new System.ComponentModel.DoWorkEventHandler(BackGroundWorker_DoWork);
            FCService.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(BackGroundWorker_RunWorkerCompleted);
            FCService.WorkerSupportsCancellation = true;

            isFileChange();
        }

        /// <summary>
        /// A busy worker is left running, so a second start is ignored.
        /// </summary>
        public static void startService()
        {
               if (FCService.IsBusy) return;
            stop = false;
            FCService.RunWorkerAsync();
        }
        /// <summary>
        /// The loop in BackGroundWorker_DoWork ends through the stop flag.
        /// </summary>
        public static void stopService()
        {
            stop = true;
            FCService.WorkerSupportsCancellation = true;
            FCService.CancelAsync();
        }

        /// <summary>
        /// Returns after the first change; returning also completes the worker, so the completion
        /// handler runs both after a change and after a stop.
        /// </summary>
        private void BackGroundWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            while (!stop)
            {
                if (isFileChange()) return;
            }
        }
        /// <summary>
        /// Compares the name before and after a fresh read; equal names, including two empty ones,
        /// mean no change.
        /// </summary>
        private bool isFileChange()
        {
            string old = pfName;
            GetProfile();
            return !old.Equals(pfName);
        }
        void BackGroundWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            ChangeColor_DoWork();
        }
        public static void ChangeColor_DoWork()
        {
        }

        /// <summary>
        /// Leaves pfName unchanged when no adapter or no monitor is returned.
        /// </summary>
        public static void GetProfile()
        {
            DISPLAY_DEVICE display_device = new DISPLAY_DEVICE(0);
            DISPLAY_DEVICE display_device2 = new DISPLAY_DEVICE(0);

            // The enumeration starts at device index 0, the first adapter.
            var  devNum = 0;
            // The body runs at most once because of the break, so only the adapter at index 0 is
            // read.
            while (EnumDisplayDevices(null, devNum, ref display_device, 0))
            {
                var iDevNum2 = 0;
                // Passing the adapter's device name enumerates the monitors attached to it, and
                // index 0 is the first monitor.
                if (EnumDisplayDevices(display_device.DeviceName, iDevNum2, ref display_device2, 0))
                {
                    uint profileSize = 0;
                    // The size is in bytes of UTF-16 text, so halving gives the character
                    // capacity; for example, 40 bytes make room for 20 characters.
                    GetDefaultColorProfileSize(WCS_PROFILE_MANAGEMENT_SCOPE.WCS_PROFILE_MANAGEMENT_SCOPE_CURRENT_USER, display_device2.DeviceKey, COLORPROFILETYPE.CPT_ICC, COLORPROFILESUBTYPE.CPST_RGB_WORKING_SPACE, 1u, out profileSize);
                    int value = (int)profileSize / 2;

                    StringBuilder stringBuilder = new StringBuilder(value);

                    GetDefaultColorProfile(WCS_PROFILE_MANAGEMENT_SCOPE.WCS_PROFILE_MANAGEMENT_SCOPE_CURRENT_USER,  display_device2.DeviceKey, COLORPROFILETYPE.CPT_ICC, COLORPROFILESUBTYPE.CPST_RGB_WORKING_SPACE, 1u, profileSize, stringBuilder);
                    pfName = stringBuilder.ToString();
                }
                break;
            }

        }
        //Win APIS
        [DllImport("Mscms.dll", EntryPoint = "WcsGetDefaultColorProfileSize", CharSet = CharSet.Unicode)]
        private static extern bool GetDefaultColorProfileSize(WCS_PROFILE_MANAGEMENT_SCOPE profileManagementScope, [In][MarshalAs(UnmanagedType.LPWStr)] string pDeviceName, COLORPROFILETYPE cptColorProfileType, COLORPROFILESUBTYPE cpstColorProfileSubType, uint dwProfileID, out uint pcbProfileSize);
        // #define WCS_PROFILE_MANAGEMENT_SCOPE_CURRENT_USER            1

        [DllImport("Mscms.dll", EntryPoint = "WcsGetDefaultColorProfile", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern bool GetDefaultColorProfile(WCS_PROFILE_MANAGEMENT_SCOPE profileManagementScope, [In][MarshalAs(UnmanagedType.LPWStr)] string pDeviceName, COLORPROFILETYPE cptColorProfileType, COLORPROFILESUBTYPE cpstColorProfileSubType, uint dwProfileID, uint cbProfileName, StringBuilder pProfileName);

        /// <summary>
        /// Called with a null device to list adapters and with an adapter name to list its
        /// monitors; it returns false once the index is past the last device.
        /// </summary>
        [DllImport("User32.dll", EntryPoint = "EnumDisplayDevices")]
        [DefaultDllImportSearchPaths(DllImportSearchPath.System32)]
        private static extern bool EnumDisplayDevices(string lpDevice, int iDevNum, ref DISPLAY_DEVICE lpDisplayDevice, int dwFlags);
        //End: Win APIS
    }
}
