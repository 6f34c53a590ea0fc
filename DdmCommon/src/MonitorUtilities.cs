using System.Drawing;
using System.Windows.Forms;
using DdmCommon.VCP;
using DDMextension.SeamlessKVM;
using SoltarixJsonCommon;
using Microsoft.Win32;
using Microsoft.Win32.SafeHandles;
using System.Runtime.InteropServices;
using System.Text;

namespace DdmCommon
{
    /// <summary>
    /// Utilities methods for all monitors.
    /// </summary>
    public class MonitorUtilities : IMonitorUtilities
    {
        /// <summary>
        /// Delegate declare EnumDisplayMonitors callback function.
        /// </summary>
        /// <param name="hMonitor">The monitor handle.</param>
        /// <param name="hdcMonitor">The device context handle.</param>
        /// <param name="lprcMonitor">The monitor rectangle.</param>
        /// <param name="dwData">The data.</param>
        /// <returns>Whether to continue enum.</returns>
        public delegate bool EnumMonitorsDelegate(nint hMonitor, nint hdcMonitor, ref RECT lprcMonitor, nint dwData);

        /// <summary>
        /// Get display device flags allow to get monitor device ID.
        /// </summary>
        public const uint EDD_GET_DEVICE_INTERFACE_NAME = 0x00000001;

        /// <summary>
        /// Enumerates all logical monitors.
        /// </summary>
        /// <returns>Whether the enumeration succeeded.</returns>
        [DllImport("user32.dll", SetLastError = true)]
        [return: MarshalAs(UnmanagedType.Bool)]
        [DefaultDllImportSearchPaths(DllImportSearchPath.System32)]
        public static extern bool EnumDisplayMonitors(nint hdc, nint lprcClip, EnumMonitorsDelegate callback,
            nint dwData);

        /// <summary>
        /// Gets the monitor information from a monitor handle.
        /// </summary>
        /// <param name="hMonitor">The monitor handle.</param>
        /// <param name="lpmi">The monitor information object.</param>
        /// <returns>Whether the monitor information was retrieved successfully.</returns>
        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        [return: MarshalAs(UnmanagedType.Bool)]
        [DefaultDllImportSearchPaths(DllImportSearchPath.System32)]
        public static extern bool GetMonitorInfo(nint hMonitor, [In, Out] MONITORINFOEX lpmi);

        /// <summary>
        /// Gets the number of physical monitors from a logical monitor handle.
        /// </summary>
        /// <param name="hMonitor">The logical monitor handle.</param>
        /// <param name="pdwNumberOfPhysicalMonitors">The number of physical monitors. Could be 0 or more than one.</param>
        /// <returns>Whether the physical monitor count was retrieved successfully.</returns>
        [DllImport("dxva2.dll", SetLastError = true)]
        [return: MarshalAs(UnmanagedType.Bool)]
        [DefaultDllImportSearchPaths(DllImportSearchPath.System32)]
        public static extern bool GetNumberOfPhysicalMonitorsFromHMONITOR(
            nint hMonitor,            // Handle to the logical monitor
            ref uint pdwNumberOfPhysicalMonitors      // Pointer to a DWORD to receive the number of physical monitors
        );

        /// <summary>
        /// Gets the physical monitors from a logical monitor handle.
        /// </summary>
        /// <param name="hMonitor">The logical monitor handle.</param>
        /// <param name="dwPhysicalMonitorArraySize">The physical monitors size. Could be 0 or more than one.</param>
        /// <param name="pPhysicalMonitorArray">The physical monitor present.</param>
        /// <returns>Whether the physical monitor were retrieved successfully.</returns>
        [DllImport("dxva2.dll", SetLastError = true)]
        [return: MarshalAs(UnmanagedType.Bool)]
        [DefaultDllImportSearchPaths(DllImportSearchPath.System32)]
        public static extern bool GetPhysicalMonitorsFromHMONITOR(
            nint hMonitor,             // Handle to the logical monitor
            uint dwPhysicalMonitorArraySize,   // Number of physical monitors to retrieve
            [Out] PHYSICAL_MONITOR[] pPhysicalMonitorArray     // Array to receive the physical monitor handles
        );

        /// <summary>
        /// Gets the length of a monitor's capabilities string.
        /// </summary>
        /// <param name="hMonitor">The logical monitor handle.</param>
        /// <param name="pdwCapabilitiesStringLengthInCharacters">The capabilities string length.
        /// The length value does not include the terminating null character.</param>
        /// <returns>Whether the capability string length was retrieved successfully.</returns>
        [DllImport("dxva2.dll", SetLastError = true)]
        [return: MarshalAs(UnmanagedType.Bool)]
        [DefaultDllImportSearchPaths(DllImportSearchPath.System32)]
        public static extern bool GetCapabilitiesStringLength(
            nint hMonitor,                        // Handle to the physical monitor
            ref uint pdwCapabilitiesStringLengthInCharacters  // Pointer to a DWORD to receive the length
        );

        /// <summary>
        /// Gets the capabilities string associated with a monitor.
        /// </summary>
        /// <param name="hMonitor">The logical monitor handle.</param>
        /// <param name="pszASCIICapabilitiesString">The buffer the function fills with a capabilities string for the monitor,
        /// including a terminating null character. The buffer size must be at least the value returned
        /// by the GetCapabilitiesStringLength.</param>
        /// <param name="dwCapabilitiesStringLengthInCharacters">The length of the pszASCIICapabilitiesString array,
        /// in characters, including the space needed for the terminating null character.</param>
        /// <returns>Whether the capability string was retrieved successfully.</returns>
        [DllImport("dxva2.dll", SetLastError = true)]
        [return: MarshalAs(UnmanagedType.Bool)]
        [DefaultDllImportSearchPaths(DllImportSearchPath.System32)]
        public static extern bool CapabilitiesRequestAndCapabilitiesReply(
            nint hMonitor,                          // Handle to the physical monitor
            StringBuilder pszASCIICapabilitiesString,         // ASCII string to receive capabilities
            uint dwCapabilitiesStringLengthInCharacters       // Length of pszASCIICapabilitiesString buffer
        );

        [DllImport("dxva2.dll", SetLastError = true)]
        [return: MarshalAs(UnmanagedType.Bool)]
        [DefaultDllImportSearchPaths(DllImportSearchPath.System32)]
        private static extern bool DestroyPhysicalMonitors(uint dwPhysicalMonitorArraySize,
            PHYSICAL_MONITOR[] pPhysicalMonitorArray);

        /// <summary>
        /// Display device state flags.
        /// </summary>
        [Flags]
        public enum DisplayDeviceStateFlags : int
        {
            /// <summary>
            /// The device is part of the desktop.
            /// </summary>
            AttachedToDesktop = 0x1,

            /// <summary>
            /// The device uses multiple drivers.
            /// </summary>
            MultiDriver = 0x2,

            /// <summary>
            /// The primary desktop is on the device.
            /// </summary>
            PrimaryDevice = 0x4,

            /// <summary>
            /// Represents a pseudo device used to mirror application drawing for remoting or other purposes.
            /// </summary>
            MirroringDriver = 0x8,

            /// <summary>
            /// The device has VGA compatible.
            /// </summary>
            VGACompatible = 0x10,

            /// <summary>
            /// The device is removable; it cannot be the primary display.
            /// </summary>
            Removable = 0x20,

            /// <summary>
            /// The device has more display modes than its output devices support.
            /// </summary>
            ModesPruned = 0x8000000,

            /// <summary>
            /// The device is remote.
            /// </summary>
            Remote = 0x4000000,

            /// <summary>
            /// The device is disconnected.
            /// </summary>
            Disconnect = 0x2000000
        }

        /// <summary>
        /// The display device structure contains defines information for the device driver.
        /// </summary>
        public struct DISPLAY_DEVICE
        {
            /// <summary>
            /// The structure size of this structure in bytes .
            /// </summary>
            [MarshalAs(UnmanagedType.U4)]
            public int cb;

            /// <summary>
            /// The device name of the device to enumerate.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
            public string DeviceName;

            /// <summary>
            /// The device string.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
            public string DeviceString;

            /// <summary>
            /// The device state.
            /// </summary>
            [MarshalAs(UnmanagedType.U4)]
            public DisplayDeviceStateFlags StateFlags;

            /// <summary>
            /// The device ID.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
            public string DeviceID;

            /// <summary>
            /// The device key.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
            public string DeviceKey;
        }

        /// <summary>
        /// Gets the information of a display device.
        /// </summary>
        /// <param name="lpDevice">The device name.</param>
        /// <param name="iDevNum">The devie number.</param>
        /// <param name="lpDisplayDevice">The display device structure.</param>
        /// <param name="dwFlags">The flags that control this function's behavior.</param>
        /// <returns>Whether the device information was retrieved.</returns>
        [DllImport("user32.dll")]
        [return: MarshalAs(UnmanagedType.Bool)]
        [DefaultDllImportSearchPaths(DllImportSearchPath.System32)]
        public static extern bool EnumDisplayDevices(string lpDevice, uint iDevNum, ref DISPLAY_DEVICE lpDisplayDevice,
            uint dwFlags);

        /// <summary>
        /// Gets the handles of all logical monitors.
        /// </summary>
        /// <returns>The list of monitor handles.</returns>
        public List<nint> GetLogicalMonitorHandles()
        {
            // Handles are stored in the order the enumeration callback delivers them; the list is
            // captured by the anonymous delegate and filled during the call.
            var monitorHandles = new List<nint>();

            // Null device context and null clip rectangle enumerate every display monitor. The
            // return value is ignored, so a failed enumeration yields an empty or partial list
            // rather than an error.
            EnumDisplayMonitors(IntPtr.Zero, IntPtr.Zero,
                delegate (nint hMonitor, nint hdcMonitor, ref RECT lprcMonitor, nint dwData)
                {
                    monitorHandles.Add(hMonitor);
                    // Returning true asks the enumeration to continue; returning false here would
                    // stop after the first monitor.
                    return true;
                }, IntPtr.Zero);
            return monitorHandles;
        }

        /// <summary>
        /// Gets the device name of a monitor from a monitor handle. The device name can be used
        /// to retrieve the information directly from the display device.
        /// Please see <see cref="GetDeviceIDs"/> method to retrieve the device ID from the device name.
        /// </summary>
        /// <param name="hMonitor">The monitor handle.</param>
        /// <returns>The device name of the monitor. Returns empty if failed.</returns>
        public string GetDeviceName(nint hMonitor)
        {
            // The Size field is set by the field initializer, so every new instance already
            // carries the structure size the API reads before filling the rest.
            MONITORINFOEX monitorInfo = new MONITORINFOEX();

            // The object is passed [In, Out], so DeviceName and the rectangles are written into
            // this same instance.
            var hasInfo = GetMonitorInfo(hMonitor, monitorInfo);
            if (hasInfo)
            {
                return monitorInfo.DeviceName;
            }

            // An empty string is the only failure signal; callers such as GetDeviceIDs test for
            // it.
            return String.Empty;
        }

        /// <summary>
        /// Gets the number of physical monitors from a logical monitor handle.
        /// </summary>
        /// <param name="hMonitor">The monitor handle.</param>
        /// <returns>The number of physical monitors. Could be 0 or more than one.</returns>
        public uint GetPhysicalMonitorCount(nint hMonitor)
        {
            uint physicalMonitorCount = 0;

            // The count is only meaningful when the call succeeds; on failure 0 is returned, so
            // callers cannot tell a failure from a monitor with no physical monitors.
            bool hasCount = GetNumberOfPhysicalMonitorsFromHMONITOR(hMonitor,
                ref physicalMonitorCount);

            if (hasCount)
            {
                return physicalMonitorCount;
            }

            return 0;
        }

        /// <summary>
        /// Gets the list of capability strings of all of physical monitors.
        /// </summary>
        /// <param name="hMonitor">The logical monitor handle.</param>
        /// <returns>Returns an empty list if failed(not support or access denied).
        /// Otherwise, return the list of capability strings of all of physical monitors.</returns>
        public List<string> GetCapabilityStrings(nint hMonitor)
        {
            uint physicalMonitorCount = 0;

            // If the count cannot be read, no physical monitor handles are requested at all.
            if (!GetNumberOfPhysicalMonitorsFromHMONITOR(hMonitor, ref physicalMonitorCount))
                return new List<string>();

            // With a count of 0 the array is empty, the loop below does nothing and an empty list
            // comes back.
            PHYSICAL_MONITOR[] physicalMonitors = new PHYSICAL_MONITOR[physicalMonitorCount];

            if (!GetPhysicalMonitorsFromHMONITOR(hMonitor, physicalMonitorCount,
                    physicalMonitors))
                return new List<string>();

            var values = new List<string>();
            // Exactly one entry is added per physical monitor, in array order, so index i of the
            // result matches physicalMonitors[i].
            foreach (var t in physicalMonitors)
            {
                uint capabilitiesStringLength = 0;
                if (!GetCapabilitiesStringLength(t.hPhysicalMonitor, ref capabilitiesStringLength))
                {
                    // A monitor whose length query fails still gets an empty string, keeping the
                    // result aligned with the physical monitor array.
                    values.Add(string.Empty);
                    continue;
                }

                // The builder capacity and the buffer length passed below are both the reported
                // capabilities string length.
                StringBuilder capabilitiesStringBuilder = new StringBuilder((int)capabilitiesStringLength);
                if (!CapabilitiesRequestAndCapabilitiesReply(t.hPhysicalMonitor,
                        capabilitiesStringBuilder, capabilitiesStringLength))
                {
                    // A failed request keeps its slot as an empty string for the same alignment
                    // reason.
                    values.Add(string.Empty);
                    continue;
                }

                values.Add(capabilitiesStringBuilder.ToString());
            }
            DestroyPhysicalMonitors(physicalMonitorCount, physicalMonitors);
            return values;
        }

        /// <summary>
        /// Gets the list of device IDs of all of physical monitors.
        /// </summary>
        /// <param name="hMonitor">The logical monitor handle.</param>
        /// <returns>Returns an empty list if failed(not support or access denied).
        /// Otherwise, return the list of device IDs of all of physical monitors.</returns>
        public List<string> GetDeviceIDs(nint hMonitor)
        {
            // Retrieve the device name
            var deviceName = GetDeviceName(hMonitor);

            // Without a device name there is no adapter to enumerate, so an empty list is
            // returned.
            if (string.IsNullOrEmpty(deviceName))
                return new List<string>();

            var values = new List<string>();
            var displayDevice = new DISPLAY_DEVICE();
            // cb must hold the structure size before EnumDisplayDevices is called.
            displayDevice.cb = Marshal.SizeOf(displayDevice);
            uint deviceIndex = 0;

            // Retrieve the monitor device ID
            while (EnumDisplayDevices(deviceName, deviceIndex, ref displayDevice,
                       EDD_GET_DEVICE_INTERFACE_NAME))
            {
                // A separate string is stored for each device, so later calls that refill
                // displayDevice do not change entries already in the list.
                values.Add(new string(displayDevice.DeviceID));

                // cb is set again before each further call so every request carries the structure
                // size.
                displayDevice.cb = Marshal.SizeOf(displayDevice);
                deviceIndex++;
            }

            return values;
        }

        /// <summary>
        /// Gets the list of model names of all of physical monitors.
        /// </summary>
        /// <param name="hMonitor">The logical monitor handle.</param>
        /// <returns>Returns an empty list if failed(not support or access denied).
        /// Otherwise, return the list of model names of all of physical monitors.</returns>
        public List<string> GetModelNames(nint hMonitor)
        {
            var values = new List<string>();

            // Retrieve the device identifier
            var deviceIds = GetDeviceIDs(hMonitor);

            // Devices whose registry lookup returns empty are skipped, so this list can be shorter
            // than the device ID list and its indexes need not match it.
            foreach (var deviceId in deviceIds)
            {
                var modelName = GetModelNameFromRegistry(deviceId);

                if (!string.IsNullOrEmpty(modelName))
                    values.Add(modelName);
            }

            return values;
        }

        /// <summary>
        /// Gets the device IDs from a device ID string.
        /// </summary>
        /// <param name="deviceID">The device ID string.</param>
        /// <returns>Returns empty if failed.
        /// Otherwise, returns the device IDs.</returns>
        public string[] GetIDsFromDeviceID(string deviceID)
        {
            // Split on '#'. For example "\\?\DISPLAY#ABC1234#5&1a2b&0&UID256#{x}" gives ids[1] =
            // "ABC1234" and ids[2] = "5&1a2b&0&UID256", which the registry lookups use.
            string[] ids = deviceID.Split('#');

            // Split never returns null; the check that matters is at least three parts, because
            // callers index ids[1] and ids[2].
            if (ids != null && ids.Length >= 3)
            {
                return ids;
            }

            return Array.Empty<string>();
        }

        /// <summary>
        /// Gets the model name of a device from registry by using a device ID.
        /// </summary>
        /// <param name="deviceID">The device ID string.</param>
        /// <returns>Returns empty if failed.
        /// Otherwise, returns the model name.</returns>
        public string GetModelNameFromRegistry(string deviceID)
        {
            string[] ids = GetIDsFromDeviceID(deviceID);

            if (ids.Length < 3)
                return string.Empty;

            // Device instance key built from the second and third parts of the device ID.
            var registryPath =
                $@"SYSTEM\CurrentControlSet\Enum\DISPLAY\{ids[1]}\{ids[2]}";

            // Access the local machine registry
            using RegistryKey? key = Registry.LocalMachine.OpenSubKey(registryPath);

            if (key != null)
            {
                // The "as string" cast gives null when the value is missing or is not a string,
                // and the check below treats that as empty.
                string friendlyName = key.GetValue("FriendlyName") as string;
                if (string.IsNullOrEmpty(friendlyName))
                {
                    return string.Empty;
                }

                // Get all parts of friendly name
                string[] names = friendlyName.Split(';');

                // Only the last ';'-separated part is used; for "a;b;(X1)" that is "(X1)".
                string name = names.LastOrDefault();
                if (string.IsNullOrEmpty(name))
                {
                    return string.Empty;
                }

                // Remove extraneous brackets
                string modelName = name;
                // Brackets are removed only when both are present, so "(X1)" becomes "X1" while
                // "(X1" stays unchanged.
                if (name.StartsWith("(") && name.EndsWith(")"))
                {
                    modelName = name.Substring(1, name.Length - 2); // Strip off the ()
                }

                // Upper-cased with the current culture's rules.
                return modelName.ToUpper(); // Return the value of E1980DZ
            }

            return string.Empty;
        }

        /// <summary>
        /// Unlike GetModelNameFromRegistry, which reads FriendlyName, this reads the name from the
        /// stored EDID bytes.
        /// </summary>
        public string GetModelName(string deviceID)
        {
            var edid = GetEDIDFromRegistry(deviceID);
            var modelName = GetModelNameFromEdid(edid);
            return modelName;
        }

        /// <summary>
        /// Gets the model name of a device from EDID data.
        /// </summary>
        /// <param name="edid">The EDID data, can't get EID from d3d.</param>
        /// <returns>Returns empty if failed.
        /// Otherwise, returns the model name.</returns>
        public string GetModelNameFromEdid(byte[] edid)
        {
            // Define the sequence of bytes to search for
            byte[] pattern = new byte[] { 0x00, 0x00, 0x00, 0xFC, 0x00 };

            // Find the index of the pattern
            int startIndex = IndexOfSequence(edid, pattern);

            // No descriptor header found gives an empty name.
            if (startIndex == -1)
                return string.Empty;

            // Calculate the starting position and length of the display product name
            startIndex += pattern.Length; // Skip the 5-byte sequence

            // A header at the very end of the buffer leaves no name bytes to read.
            if (startIndex >= edid.Length)
            {
                return string.Empty;
            }

            // The descriptor text field holds at most 13 bytes after the 5-byte header.
            byte[] displayProductNameBytes = new byte[13]; // Maximum product name length

            int length = 0;

            // Extract the display product name bytes
            int displayProductNameIndex = 0;
            for (length = 0; length < 13; length++) // 14th byte is newline ('\n')
            {
                // A truncated buffer ends the scan early instead of reading past its end.
                if (startIndex + length >= edid.Length)
                    break;

                // Check for valid characters
                if (IsAlphanumericOrSpace(edid[startIndex + length]))
                {
                    displayProductNameBytes[displayProductNameIndex] = edid[startIndex + length];

                    // displayProductNameIndex counts only the kept bytes and is the length passed
                    // to GetString.
                    displayProductNameIndex++;
                }
            }

            // Convert bytes to ASCII string
            string displayProductName =
                Encoding.ASCII.GetString(displayProductNameBytes, 0, displayProductNameIndex);

            // Trim any unwanted characters (e.g., spaces at the end)
            displayProductName = displayProductName.Trim();

            // Upper-cased with the current culture, matching GetModelNameFromRegistry.
            return displayProductName.ToUpper();
        }

        public bool IsAlphanumericOrSpace(byte b)
        {
            // Accepts '0' (0x30) through '~' (0x7E); space 0x20 and control bytes fall outside
            // this range.
            if (b >= 0x30 && b <= 0x7E)
                return true;

            return false;
        }

        /// <summary>
        /// Gets the list of emdid data of all of physical monitors.
        /// </summary>
        /// <param name="hMonitor">The logical monitor handle.</param>
        /// <returns>Returns an empty list if failed(not support or access denied).
        /// Otherwise, return the list of emdid data of all of physical monitors.</returns>
        public List<byte[]> GetEDIDs(nint hMonitor)
        {
            var values = new List<byte[]>();

            // Retrieve the device identifier
            var deviceIds = GetDeviceIDs(hMonitor);

            foreach (var deviceId in deviceIds)
            {
                var edid = GetEDIDFromRegistry(deviceId);

                // GetEDIDFromRegistry returns an empty array instead of null; empty results are
                // skipped, so indexes need not match the device ID list.
                if (edid != null && edid.Length > 0)
                    values.Add(edid);
            }

            return values;
        }

        public byte[] GetEDIDFromRegistry(string deviceID)
        {
            string[] ids = GetIDsFromDeviceID(deviceID);

            if (ids.Length < 3)
                return Array.Empty<byte>();

            // Raw EDID is read from the "EDID" value under the instance's "Device Parameters"
            // subkey.
            var registryPath =
                $@"SYSTEM\CurrentControlSet\Enum\DISPLAY\{ids[1]}\{ids[2]}\Device Parameters";

            // Access the local machine registry
            using RegistryKey? key = Registry.LocalMachine.OpenSubKey(registryPath);

            if (key != null)
            {
                // The "as byte[]" cast gives null when the value is missing or has another
                // registry type.
                byte[] edidData = key.GetValue("EDID") as byte[];
                if (edidData != null)
                {
                    return edidData;
                }
            }

            // Failure always gives an empty array, never null.
            return Array.Empty<byte>();
        }

        /// <summary>
        /// Gets the list of serial numbers of all of physical monitors.
        /// </summary>
        /// <param name="hMonitor">The logical monitor handle.</param>
        /// <returns>Returns an empty list if failed(not support or access denied).
        /// Otherwise, return the list of serial numbers of all of physical monitors.</returns>
        public List<string> GetSerialNums(nint hMonitor)
        {
            var values = new List<string>();

            var deviceIds = GetDeviceIDs(hMonitor);

            foreach (var deviceId in deviceIds)
            {
                var serialNum = GetSerialNum(deviceId);

                // GetSerialNumFromEdid returns at least "0", so this check drops nothing and every
                // device ID adds an entry.
                if (!string.IsNullOrEmpty(serialNum))
                    values.Add(serialNum);
            }

            return values;
        }

        public string GetSerialNumFromRegistry(string deviceID)
        {
            var edid = GetEDIDFromRegistry(deviceID);
            var serialNum = GetSerialNumFromEdid(edid);
            return serialNum;
        }

        public string GetSerialNum(string deviceID)
        {
            var serialNum = GetSerialNumFromRegistry(deviceID);
            return serialNum;
        }

        public string GetSerialNumFromEdid(byte[] edid)
        {
            int serialNumber = 0;
            // At least 16 bytes are needed to reach byte 15; shorter or null input gives "0".
            if (edid != null && edid.Length > 15)
            {
                // Serial number is stored in bytes 12 to 15
                serialNumber = (edid[15] << 24) | (edid[14] << 16) | (edid[13] << 8) | edid[12];
            }

            return serialNumber.ToString();
        }

        /// <summary>
        /// Gets the list of service tags of all of physical monitors.
        /// </summary>
        /// <param name="hMonitor">The logical monitor handle.</param>
        /// <returns>Returns an empty list if failed(not support or access denied).
        /// Otherwise, return the list of service tags of all of physical monitors.</returns>
        public List<string> GetServiceTags(nint hMonitor)
        {
            var values = new List<string>();

            var deviceIds = GetDeviceIDs(hMonitor);

            foreach (var deviceId in deviceIds)
            {
                var serialNum = GetServiceTag(deviceId);

                // Entries with an empty service tag are dropped, so indexes need not match the
                // device ID list.
                if (!string.IsNullOrEmpty(serialNum))
                    values.Add(serialNum);
            }

            return values;
        }

        /// <summary>
        /// Gets the service tag of a monitor.
        /// </summary>
        /// <param name="deviceId">The device ID from EnumDisplayDevices().</param>
        /// <returns>The monitor service tag.</returns>
        public string GetServiceTagFromRegistry(string deviceId)
        {
            var edid = GetEDIDFromRegistry(deviceId);
            var modelName = GetServiceTag(edid);
            return modelName;
        }

        public string GetServiceTag(string deviceId)
        {
            var serialNum = GetServiceTagFromRegistry(deviceId);
            return serialNum;
        }

        public string GetServiceTag(byte[] edid)
        {
            // Define the sequence of bytes to search for
            byte[] pattern = new byte[] { 0x00, 0x00, 0x00, 0xFF, 0x00 };

            // Find the index of the pattern
            int startIndex = IndexOfSequence(edid, pattern);

            if (startIndex == -1)
                return string.Empty;

            // Calculate the starting position and length of the display product name
            startIndex += pattern.Length; // Skip the 5-byte sequence

            // A header at the very end of the buffer leaves no tag bytes to read.
            if (startIndex >= edid.Length)
            {
                return string.Empty;
            }

            byte[] serviceTagBytes = new byte[13]; // Maximum product name length

            int length = 0;

            // Extract the display product name bytes
            for (length = 0; length < 13; length++) // 14th byte is newline ('\n')
            {
                if (startIndex + length >= edid.Length)
                    break;
                // The scan stops at the first 0x0A, so padding after the newline is not copied.
                // Unlike the model name, no character filter is applied.
                if (edid[startIndex + length] == 0x0A) // 13th byte is newline ('\n')
                    break;

                // Bytes are copied at their own position, so length equals the number of bytes
                // copied when the loop ends.
                serviceTagBytes[length] = edid[startIndex + length];
            }

            // Convert bytes to ASCII string
            string serviceTag = Encoding.ASCII.GetString(serviceTagBytes, 0, length);

            return serviceTag;
        }

        // Helper method to find a sequence of bytes in a byte array
        private int IndexOfSequence(byte[] buffer, byte[] pattern)
        {
            // When the buffer is shorter than the pattern the loop runs zero times and -1 is
            // returned. buffer must not be null; the registry readers never return null.
            for (int i = 0; i < buffer.Length - pattern.Length + 1; i++)
            {
                // Compares the window starting at i byte by byte against the pattern; the first
                // match wins.
                if (buffer.Skip(i).Take(pattern.Length).SequenceEqual(pattern))
                {
                    return i;
                }
            }
            return -1;
        }

        public bool IsTorritixMonitor(string deviceId)
        {
            string[] ids = GetIDsFromDeviceID(deviceId);
            // Device IDs that do not split into at least three parts are never matched.
            if (ids.Length < 3)
                return false;

            // Only the second ID part is checked, and only for the "DEL" prefix.
            if (ids[1].StartsWith("DEL"))
                return true;
            return false;
        }

        /// <summary>
        /// Parses the monitor's capability string.
        /// All supportted value of VCP code are in "vcp(X(A B)(C D)(Y(B C)))" format.
        /// For example, "vcp(02 04(01 02 03) C0 DF(00 02 03))" will be parsed into a dictionary:
        /// 0x02 -> []
        /// 0x04 -> [01, 02, 03]
        /// 0xC0 -> []
        /// 0xDF -> [00, 02, 03]
        /// </summary>
        /// <param name="capabilityString">The monitor's capability string.</param>
        /// <returns>The dictionary represent all supported opcode and their supported values.</returns>
        public Dictionary<int, List<int>> ParseCapabilityStringVcp(string capabilityString)
        {
            // A new parser per call; the parser keeps no state between calls.
            var t = new CapabilityStringParser();
            return t.ParseVcp(capabilityString);
        }

        public string RemovePrefix(string input, string prefix)
        {
            // A null or empty input gives an empty string; a null or empty prefix returns input
            // untouched and untrimmed.
            if (string.IsNullOrEmpty(input))
                return string.Empty;
            if (string.IsNullOrEmpty(prefix))
                return input;

            // Both strings are trimmed before comparing, so surrounding spaces do not block a
            // match: RemovePrefix("  vcp(02) ", "vcp") gives "(02)".
            input = input.Trim();
            prefix = prefix.Trim();

            // The comparison is case-sensitive and culture-sensitive; a string without the prefix
            // is returned trimmed but otherwise unchanged.
            if (input.StartsWith(prefix))
            {
                string result = input.Substring(prefix.Length);
                return result.Trim();
            }

            return input;
        }

        /// <summary>
        /// Gets the monitor information from a monitor handle.
        /// </summary>
        /// <returns>The monitor information.</returns>
        [StructLayout(LayoutKind.Sequential, Pack = 4, CharSet = CharSet.Auto)]
        public class MONITORINFOEX
        {
            /// <summary>
            /// Marshal.SizeOf is used to avoid this assertion failure:
            /// "Debug Assertion Failed!
            /// Program: ...MonitorTest.exe
            /// File: f:dd\vctools\vc7libs\ship\atlmfc\include\atlconv.h
            ///Line: 59
            /// Expression: 0"
            /// </summary>
            public int Size = Marshal.SizeOf(typeof(MONITORINFOEX));

            /// <summary>
            /// Monitor rectangle
            /// </summary>
            public RECT Monitor;

            /// <summary>
            /// Work area rectangle
            /// </summary>
            public RECT WorkArea;

            /// <summary>
            /// The reserved flag
            /// </summary>
            public uint Flags;

            /// <summary>
            /// The device name
            /// </summary>
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
            public string DeviceName;
        }

        /// <summary>
        /// Represents physical monitor information.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        public struct PHYSICAL_MONITOR
        {
            /// <summary>
            /// The physical monitor handle.
            /// </summary>
            public nint hPhysicalMonitor;
            /// <summary>
            /// The monitor description. Theo description is typically the monitor's model name.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
            public string szPhysicalMonitorDescription;
        }

        /// <summary>
        /// Represents a rectangle.
        /// </summary>
        public struct RECT
        {
            /// <summary>
            /// The left edge
            /// </summary>
            public int Left;

            /// <summary>
            /// The top edge
            /// </summary>
            public int Top;

            /// <summary>
            /// The right edge
            /// </summary>
            public int Right;

            /// <summary>
            /// The bottom edge
            /// </summary>
            public int Bottom;
        }

        /// <summary>
        /// Gets all of information of current screens.
        /// </summary>
        /// <returns>The screen information list.</returns>
        public List<ScreenInfo> GetAllScreenInfo()
        {
            List<ScreenInfo> screenInfos = new List<ScreenInfo>();

            // Entries follow the order of Screen.AllScreens.
            foreach (Screen screen in Screen.AllScreens)
            {
                ScreenInfo info = new ScreenInfo(screen);
                screenInfos.Add(info);
            }

            return screenInfos;
        }

        /// <summary>
        /// Whether they are same between them.
        /// Don't support case as following:
        /// E1 H1 H2
        /// H1 E1 H2
        /// </summary>
        /// <param name="screenInfos1">The first screen list.</param>
        /// <param name="screenInfos2">The second screen list.</param>
        /// <returns>Whether the screens are the same.</returns>
        public bool AreSameScreens(List<ScreenInfo> screenInfos1, List<ScreenInfo> screenInfos2)
        {
            if (screenInfos1 == null || screenInfos2 == null)
                return false;
            // With equal counts and every first-list device found in the second list, the two
            // lists cover the same devices unless device names repeat.
            if (screenInfos1.Count != screenInfos2.Count)
                return false;

            foreach (var screenInfo1 in screenInfos1)
            {
                // Screens are matched by DeviceName, not by position in the list; with duplicate
                // names the first match is used.
                var screenInfo2 = screenInfos2.FirstOrDefault(s => s.DeviceName == screenInfo1.DeviceName);
                if (screenInfo2 == null)
                {
                    return false;
                }

                // Position and Size are value types, so != compares the coordinates and
                // dimensions.
                if (screenInfo1.Position != screenInfo2.Position)
                {
                    return false;
                }
                if (screenInfo1.Resolution != screenInfo2.Resolution)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Whether they are same between them.
        /// Don't support case as following:
        /// E1 H1 H2
        /// H1 E1 H2
        /// </summary>
        /// <param name="screenInfos1">The first screen list.</param>
        /// <param name="screenInfos2">The second screen list.</param>
        /// <returns>Whether the screen positions are the same.</returns>
        public bool AreSameScreenPositions(List<ScreenInfo> screenInfos1, List<ScreenInfo> screenInfos2)
        {
            // There is no count check here. Extra screens in the second list still give true, and
            // an empty first list gives true even when the second list is null.
            if (screenInfos1 == null )
                return false;

            foreach (var screenInfo1 in screenInfos1)
            {
                // A null second list makes every lookup null, so any non-empty first list returns
                // false.
                var screenInfo2 = screenInfos2?.FirstOrDefault(s => s.DeviceName == screenInfo1.DeviceName);
                if (screenInfo2 == null)
                {
                    return false;
                }

                if (screenInfo1.Position != screenInfo2.Position)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Whether they are same between them.
        /// Don't support case as following:
        /// E1 H1 H2
        /// H1 E1 H2
        /// </summary>
        /// <param name="screenInfos1">The first screen list.</param>
        /// <param name="screenInfos2">The second screen list.</param>
        /// <returns>Whether the screen resolutions are the same.</returns>
        public bool AreSameScreenResolutions(List<ScreenInfo> screenInfos1, List<ScreenInfo> screenInfos2)
        {
            // Same rules as AreSameScreenPositions, but only the sizes are compared.
            if (screenInfos1 == null)
                return false;

            foreach (var screenInfo1 in screenInfos1)
            {
                var screenInfo2 = screenInfos2?.FirstOrDefault(s => s.DeviceName == screenInfo1.DeviceName);
                if (screenInfo2 == null)
                {
                    return false;
                }

                if (screenInfo1.Resolution != screenInfo2.Resolution)
                {
                    return false;
                }
            }

            return true;
        }
    }
}
