/*
 * Collects a description of every monitor listed under the monitor service's registry Enum key,
 * and exposes the change event fed by the event handlers. GetAllMonitors reads the Count value
 * and, for each index from zero, CreateMonitorInfoExByIndex combines several sources into one
 * MonitorInfo. These sources are the EDID from the registry, the first display controller
 * configuration from WMI, DDC/CI data through VcpHelper, driver details from the registry, current
 * display settings, WMIMonitorID strings and the display configuration paths. Several helpers
 * reopen the Enum key and look up the same index value to reach the device instance ID, so an
 * index must name the same device for the whole collection. StartUp and CloseDown do anything only
 * when the process runs in session zero.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Management;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using Torritix.Client.Framework.Common;
using Torritix.Client.Framework.Interfaces;
using Torritix.TechHub.Datatypes;
using Torritix.TechHub.Plugins.SystemNotification;
using Torritix.TechHub.Plugins.SystemNotification.Events;
using Torritix.TechHub.Sdk.Common;
using Torritix.TechHub.Sdk.Common.Identifiers;
using Torritix.TechHub.Sdk.Common.Utilities.Extensions;
using Torritix.TechHub.Sdk.Common.Utilities.Helpers;
using Torritix.TechHub.Sdk.Common.Utilities.Logging;
using Torritix.TechHub.Sdk.Exceptions;
using Google.Protobuf.WellKnownTypes;
using Microsoft.Win32;
using MonitorInfo = Torritix.TechHub.Datatypes.MonitorInfo;

namespace Torritix.TechHub.Plugins
{
    /// <summary>
    /// The Monitor information retriever.
    /// </summary>
    public partial class MonitorInfoRetriever : DebugExProperty, IMonitorInfoRetriever
    {
        /// <summary>
        /// The Enum key holds a Count value and, under values named by index (0, 1, ...), each
        /// monitor's device instance ID. This form carries the HKLM prefix used by
        /// OpenRegistryKeyFromFullName.
        /// </summary>
        private const string MonitorEnumRegistryPath = @"HKLM\System\CurrentControlSet\Services\monitor\Enum";
        /// <summary>
        /// Relative to the local machine hive: it is prefixed with HKLM\ where a key is opened by
        /// full name, and passed as is to the path-based GetRegKeyString calls.
        /// </summary>
        private const string ControlSetEnumRegistryPath = @"SYSTEM\CurrentControlSet\Enum";
        private const string ControlClassEnumRegistryPath = @"System\CurrentControlSet\Control\Class";
        private const string FontDpiRegistryPath = @"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\Windows NT\CurrentVersion\FontDPI";
        private const string LogPixelsRegistryKey = @"LogPixels";
        /// <summary>
        /// Not cached: each read runs a fresh display configuration query through
        /// GetInternalMonitorId.
        /// </summary>
        private uint? InternalMonitorId => GetInternalMonitorId();

        /// <summary>
        /// Initializes a new instance of the <see cref="MonitorInfoRetriever"/> class.
        /// </summary>
        /// <param name="agent">The agent.</param>
        /// <param name="log">The log.</param>
        /// <param name="vcpHelper">The VCP helper.</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        public MonitorInfoRetriever(IAgent agent, IDtpLog log, VcpHelper vcpHelper, CancellationToken cancellationToken = default) : base(log)
        {
            _getAllMonitorsLock = new();
            // Both tables hold only the monitor device interface GUID. The list pairs it with
            // DISPLAY, the first '#'-separated segment expected in a matching device path.
            _monitorDevInterfaceClassDictionary = new()
            {
                { GUID_DEVINTERFACE_MONITOR, "Monitor" }
            };

            _supportedDeviceList =
            [
                (GUID_DEVINTERFACE_MONITOR, "DISPLAY")
            ];

            this._agent = agent;
            this._log = log;
            this._vcpHelper = vcpHelper;
            this._cancellationToken = cancellationToken;
        }

        /// <summary>
        /// Occurs when there is a notification of monitor information change.
        /// </summary>
        public event EventHandler<IMonitorInfoRetriever.MonitorInfoRaisedEventArgs>? MonitorInfoChangeRaised;

        /// <summary>
        /// Starts the service of monitor information retrieving.
        /// </summary>
        public void StartUp()
        {
            // Outside session zero no listeners are created, so this class never raises
            // MonitorInfoChangeRaised and CloseDown has nothing to release.
            if (_inSessionZero)
            {
                Event_StartUp();
            }
        }

        /// <summary>
        /// Closes down.
        /// </summary>
        public void CloseDown()
        {
            if (_inSessionZero)
            {
                Event_CloseDown();
            }
        }

        /// <summary>
        /// Returns null when the device's Device Parameters key or its EDID value is missing, or
        /// when the value is not a byte array.
        /// </summary>
        private byte[]? GetEDIDByIndex(int index)
        {
            using var monitorEnumKey = RegistryHelper.OpenRegistryKeyFromFullName(MonitorEnumRegistryPath);
            var deviceInstanceId = RegistryHelper.GetRegKeyString(monitorEnumKey, $"{index}");
            // For example, an index value of DISPLAY\ABC1234\4&x&0&UID1 gives
            // HKLM\SYSTEM\CurrentControlSet\Enum\DISPLAY\ABC1234\4&x&0&UID1\Device Parameters.
            var deviceParameterPath = $@"HKLM\{ControlSetEnumRegistryPath}\{deviceInstanceId}\Device Parameters";
            using var deviceParameterKey = RegistryHelper.OpenRegistryKeyFromFullName(deviceParameterPath);

            if (deviceParameterKey == null)
            {
                _log.Error("Failure during the collection of Monitor information.").Warning($"{nameof(GetEDIDByIndex)}: Registry {deviceParameterPath} cannot be opened.");
                return null;
            }

            var value = deviceParameterKey.GetValue("EDID");
            if (value == null)
            {
                _log.Error("Failure during the collection of Monitor information.").Warning($"{nameof(GetEDIDByIndex)}: Registry value EDID does not exist under {deviceParameterPath}.");
                return null;
            }

            return value as byte[];
        }

        /// <summary>
        /// Returns the first HardwareID entry with everything up to and including its first
        /// backslash removed, so MONITOR\ABC1234 becomes ABC1234. An entry with no backslash is
        /// returned whole, and a missing or empty list gives an empty string.
        /// </summary>
        private static string GetHardwareIdByIndex(int index)
        {
            string deviceInstancePath;
            using (var monitorEnumKey = RegistryHelper.OpenRegistryKeyFromFullName(MonitorEnumRegistryPath))
            {
                var deviceInstanceId = RegistryHelper.GetRegKeyString(monitorEnumKey, $"{index}");
                deviceInstancePath = $@"HKLM\{ControlSetEnumRegistryPath}\{deviceInstanceId}";
            }

            using var deviceInstanceKey = RegistryHelper.OpenRegistryKeyFromFullName(deviceInstancePath);
            var hardwareId = (deviceInstanceKey.GetValue("HardwareID") as string[])?.FirstOrDefault();
            if (string.IsNullOrEmpty(hardwareId))
            {
                return string.Empty;
            }

            var separator = hardwareId.IndexOf('\\');
            if (separator != -1)
            {
                hardwareId = hardwareId[(separator + 1)..];
            }

            return hardwareId;
        }

        /// <summary>
        /// Fills driver version, path, provider and date, the device key, the display settings and
        /// the full first HardwareID entry. The DeviceKey set here is the device instance ID that
        /// CreateMonitorInfoExByIndex later uses for FillMonitorId, the ItemId suffix and the
        /// internal-monitor check, so this must run before those.
        /// </summary>
        private void FillDriverData(int index, MonitorInfo monitorInfo)
        {
            const string guidedDateTimeFormat = "MM-dd-yyyy";
            // This format info makes DriverDate strings parse month first, as in the MM-dd-yyyy
            // pattern.
            var culture = new System.Globalization.DateTimeFormatInfo
            {
                ShortDatePattern = guidedDateTimeFormat
            };
            using var monitorEnumKey = RegistryHelper.OpenRegistryKeyFromFullName(MonitorEnumRegistryPath);
            var deviceInstanceId = RegistryHelper.GetRegKeyString(monitorEnumKey, $"{index}");
            var pciDeviceDriverPath = $@"{ControlSetEnumRegistryPath}\{deviceInstanceId}";
            // Driver names the device's subkey under Control\Class, where version, date and
            // provider are read; it is also the text matched against display device keys for the
            // resolution. Service names the driver service whose path WMI reports.
            var driverString = RegistryHelper.GetRegKeyString(pciDeviceDriverPath, @"Driver");
            var driverPath = WmiQueryHelper.QuerySystemDriverProperty(RegistryHelper.GetRegKeyString(pciDeviceDriverPath, @"Service"));
            var deviceDestailsPath = $@"{ControlClassEnumRegistryPath}\{driverString}";

            var driverVersionString = RegistryHelper.GetRegKeyString(deviceDestailsPath, "DriverVersion");
            var driverDateString = RegistryHelper.GetRegKeyString(deviceDestailsPath, "DriverDate");
            var driverProviderString = RegistryHelper.GetRegKeyString(deviceDestailsPath, "ProviderName");

            monitorInfo.DriverVersion = driverVersionString;
            monitorInfo.DriverPath = driverPath;
            monitorInfo.DriverProvider = driverProviderString;
            monitorInfo.DeviceKey = deviceInstanceId;

            if (DateTime.TryParse(driverDateString, culture, System.Globalization.DateTimeStyles.None, out var driverDateTime))
            {
                // The parsed date has no time zone; it is labeled UTC without conversion because
                // Timestamp.FromDateTime only accepts UTC values.
                monitorInfo.DriverDate = Timestamp.FromDateTime(DateTime.SpecifyKind(driverDateTime, DateTimeKind.Utc));
            }

            var screenResolution = GetScreenResolution(driverString);
            if (screenResolution != null)
            {
                monitorInfo.HorizontalResolution = screenResolution?.HorizontalResolution;
                monitorInfo.VerticalResolution = screenResolution.VerticalResolution;
                monitorInfo.BitsPerPixel = screenResolution.BitsPerPel;
                monitorInfo.DisplayFrequencyInHz = screenResolution.DisplayFrequency;
            }
            else
            {
                _log.Error(@"Failure during the collection of Monitor information.").Warning($@"No screen resolution data found for the monitor with index {index}");
            }

            using RegistryKey? deviceIdKey = RegistryHelper.OpenRegistryKeyFromFullName($@"{Registry.LocalMachine}\{pciDeviceDriverPath}");

            // Registry.LocalMachine formats as HKEY_LOCAL_MACHINE, so the key above is the same
            // device instance key opened by full name. Unlike Name, HardwareId keeps the part
            // before the backslash.
            string[] value = (string[])deviceIdKey!.GetValue("HardwareID")!;
            monitorInfo.HardwareId = value.FirstOrDefault();
        }

        /// <summary>
        /// Maps an index to its DDC/CI physical monitor handle: index to device instance ID to
        /// Driver value, then the first dictionary entry whose key contains that Driver value,
        /// ignoring case. A missing piece at any step yields VcpHelper.InvalidHandleValue. The
        /// handle belongs to the dictionary, so it is valid only until the caller releases it.
        /// </summary>
        private IntPtr GetPhysicalHandleByIndex(int index, Dictionary<string, PInvoke.Dxva2.PhysicalMonitor>? deviceIdToPhysicalMonitorDictionary)
        {
            if (deviceIdToPhysicalMonitorDictionary == null)
            {
                _log.Error("Null device id to physical monitor dictionary in GetPhysicalHandleByIndex");
                return VcpHelper.InvalidHandleValue;
            }

            string deviceInstancePath = string.Empty;

            using (var monitorEnumKey = RegistryHelper.OpenRegistryKeyFromFullName(MonitorEnumRegistryPath))
            {
                var deviceInstanceId = RegistryHelper.GetRegKeyString(monitorEnumKey, $"{index}");
                if (string.IsNullOrEmpty(deviceInstanceId))
                {
                    _log.Error($@"Unable to get monitor identifier for index [{index}] in {nameof(GetPhysicalHandleByIndex)}");
                    return VcpHelper.InvalidHandleValue;
                }
                deviceInstancePath = $@"HKLM\{ControlSetEnumRegistryPath}\{deviceInstanceId}";
            }

            string driverString = string.Empty;
            using (var deviceInstanceKey = RegistryHelper.OpenRegistryKeyFromFullName(deviceInstancePath))
            {
                driverString = RegistryHelper.GetRegKeyString(deviceInstanceKey, "Driver");
                if (string.IsNullOrEmpty(driverString))
                {
                    _log.Error($@"Unable to get driver string for device path [{deviceInstancePath}] in {nameof(GetPhysicalHandleByIndex)}");
                    return VcpHelper.InvalidHandleValue;
                }
            }
            var deviceIdToPhysicalMonitorKeyValuePair = deviceIdToPhysicalMonitorDictionary.FirstOrDefault(kvp => kvp.Key.Contains(driverString, StringComparison.OrdinalIgnoreCase));
            // FirstOrDefault on a dictionary returns a default pair with a null key when nothing
            // matches.
            if (deviceIdToPhysicalMonitorKeyValuePair.Key == null)
            {
                _log.Warning($@"Unable to find matching physical monitor handle for driver string [{driverString}] in {nameof(GetPhysicalHandleByIndex)}");
                return VcpHelper.InvalidHandleValue;
            }

            return deviceIdToPhysicalMonitorKeyValuePair.Value.hPhysicalMonitor;
        }

        private IMonitorInfoRetriever.MonitorInfoRaisedEventArgs? CreateMonitorInfoExByIndex(int index)
        {
            try
            {
                // Taken once, before any reads, so the returned arguments carry a single
                // collection time for this monitor.
                var collectionTimeUtc = DateTimeOffset.UtcNow;
                byte[]? edidBytes = GetEDIDByIndex(index);
                if (edidBytes == null)
                {
                    _log.Trace($"{nameof(CreateMonitorInfoExByIndex)}: Fail to retrieve EDID with index {index}");
                    return null;
                }

                string refreshRate = string.Empty;
                EdidParser edidParser = new EdidParser(edidBytes);

                // Only the first Win32_DisplayControllerConfiguration instance is read, so every
                // monitor gets the same RefreshRate. When no instance exists the string stays
                // empty and the timing mode ends in "@Hz".
                const string configQueryClass = @"root\CIMV2";
                const string configQueryName = @"Win32_DisplayControllerConfiguration";
                var displayControllerConfigHelper = new SmarterWmiHelper(configQueryClass, configQueryName);
                using var displayControllerConfig = displayControllerConfigHelper.Get();
                ManagementObject? managementObject = displayControllerConfig?.ToList().FirstOrDefault();
                if (managementObject != null)
                {
                    refreshRate = managementObject.GetValueOrDefault<string>("RefreshRate");
                }

                var hardwareId = GetHardwareIdByIndex(index);

                string? monitorSupplier = null;
                string? displayController = null;
                string? firmwareVersion = null;
                Dictionary<string, PInvoke.Dxva2.PhysicalMonitor>? deviceIdToPhysicalMonitorDictionary = null;
                // The dictionary is released in finally even when the lookup or a VCP query
                // throws, and the handle is used only inside the try, before that release. If
                // creating the dictionary throws, null is passed to the release call.
                try
                {
                    deviceIdToPhysicalMonitorDictionary = _vcpHelper.CreateDeviceIdToPhysicalMonitorDictionary();
                    var physicalHandle = GetPhysicalHandleByIndex(index, deviceIdToPhysicalMonitorDictionary);
                    if (physicalHandle != VcpHelper.InvalidHandleValue)
                    {
                        monitorSupplier = _vcpHelper.GetSupplier(physicalHandle);
                        displayController = _vcpHelper.GetDisplayController(physicalHandle);
                        // The firmware query receives the supplier and controller read just
                        // before, plus the EDID model name.
                        firmwareVersion = _vcpHelper.GetFirmwareVersion(physicalHandle, monitorSupplier, displayController, edidParser.ModelName);
                    }
                }
                finally
                {
                    _vcpHelper.ReleaseDeviceIdToPhysicalMonitorDictionary(deviceIdToPhysicalMonitorDictionary);
                }

                MonitorInfo monitorInfo = new()
                {
                    Name = string.IsNullOrEmpty(hardwareId) ? $"Monitor{index}" : hardwareId,
                    Description = "Monitor",
                    IsTorritixMonitor = edidParser.TorritixMonitor,
                    ModelName = edidParser.ModelName,
                    SerialNumber = edidParser.Serial,
                    HasServiceTag = edidParser.HasServiceTag,
                    VendorSpecificData = edidParser.VendorData,
                    WidthInMillimeters = edidParser.WidthInMillimeters,
                    HeightInMillimeters = edidParser.HeightInMillimeters,
                    DiagonalInInches = edidParser.DiagonalInInches,
                    TextDpi = ReadIntegerValueFromRegistry(FontDpiRegistryPath, LogPixelsRegistryKey),
                    ManufacturedYear = edidParser.ManufactureYear,
                    ManufacturedWeek = edidParser.ManufactureWeek,
                    ManufacturedWeekYear = edidParser.ManufacturedWeekYear,
                    PreferredTimingMode = edidParser.PreferredHorizontalVerticalPixels + "@" + refreshRate + "Hz",
                };

                // false parses as enum value 1 and true as 2; Enum.Parse accepts the numeric
                // string and yields that underlying value.
                int signalTypeNum = Convert.ToInt32(edidParser.IsDigital) + 1;
                monitorInfo.SignalType = Enum.Parse<SignalType>(signalTypeNum.ToString());

                // Same mapping as the signal type: false becomes value 1 and true becomes value 2.
                int displayFrequencyNum = Convert.ToInt32(edidParser.IsDisplayContinuousFrequency) + 1;
                monitorInfo.DisplayFrequencyType = Enum.Parse<DisplayFrequencyType>(displayFrequencyNum.ToString());
                monitorInfo.IsPreferredTimingModeIncludesNativeInformation = edidParser.IsPreferredTimingModeIncludesNativeInformation;
                monitorInfo.IsStandardSRgbColorSpace = edidParser.IsStandardSRgbColorSpace;
                monitorInfo.IsActiveOffSupported = edidParser.IsActiveOffSupported;
                monitorInfo.IsSuspendModeSupported = edidParser.IsSuspendModeSupported;
                monitorInfo.IsStandbyModeSupported = edidParser.IsStandbyModeSupported;
                monitorInfo.EdidVersion = edidParser.EdidVersion.ToString();
                monitorInfo.GammaValue = edidParser.GammaValue;
                monitorInfo.FirmwareVersion = firmwareVersion;
                monitorInfo.DisplayController = displayController;
                monitorInfo.Supplier = monitorSupplier;

                //Capability
                monitorInfo.Capability.Add("Monitor");

                // The parser codes start at 0 and the enum values are offset by one, so code 0
                // parses as 1; a null code leaves the field unset.
                if (edidParser.DviStandardSupportCode != null)
                {
                    monitorInfo.DviStandardSupport = Enum.Parse<DviStandardSupport>((edidParser.DviStandardSupportCode + 1).ToString());
                }

                if (edidParser.ColorBitDepthCode != null)
                {
                    monitorInfo.ColorBitDepth = Enum.Parse<ColorBitDepth>((edidParser.ColorBitDepthCode + 1).ToString());
                }

                // Analog code c becomes enum value c + 1 and digital code c becomes c + 11, so
                // analog 2 parses as 3 and digital 2 as 13.
                var colorEncodingFormatCode = !edidParser.IsDigital ? edidParser.ColorEncodingFormatCode : edidParser.ColorEncodingFormatCode + 10;
                monitorInfo.ColorEncodingFormat = Enum.Parse<ColorEncodingFormat>((colorEncodingFormatCode + 1).ToString());

                FillDriverData(index, monitorInfo);

                // Must follow FillDriverData, which sets DeviceKey, and the initializer above,
                // because the hash uses the year, week and serial taken from the EDID.
                FillMonitorId(monitorInfo.DeviceKey, monitorInfo);

                // A DeviceKey of DISPLAY\ABC1234\4&x&0&UID1 loses DISPLAY and has its backslashes
                // turned into underscores, giving _ABC1234_4&x&0&UID1 and the item ID
                // Monitor_ABC1234_4&x&0&UID1. With no key the suffix is an underscore plus Name,
                // as in Monitor_Monitor0.
                var deviceKeySuffix = string.IsNullOrWhiteSpace(monitorInfo.DeviceKey)
                    ? "_" + monitorInfo.Name
                    : monitorInfo.DeviceKey.Replace("DISPLAY", "", StringComparison.OrdinalIgnoreCase).Replace("\\", "_");

                // A target ID of 4352 from the display configuration marks this monitor internal
                // when its device key contains UID4352; with no internal path found, the flag is
                // false.
                monitorInfo.IsInternalMonitor = InternalMonitorId.HasValue && monitorInfo.DeviceKey.Contains("UID" + Convert.ToString(InternalMonitorId));

                return new IMonitorInfoRetriever.MonitorInfoRaisedEventArgs(new ItemId("Monitor" + deviceKeySuffix), monitorInfo, collectionTimeUtc);
            }
            catch (Exception ex)
            {
                // Any failure drops the whole monitor: returning null makes GetAllMonitors log the
                // index and skip it.
                _log.Error("Failure during the collection of Monitor information.").Warning(ex, $"{nameof(CreateMonitorInfoExByIndex)}: An exception occurred while creating MonitorInfoRaisedEventArgs");
                return null;
            }
        }

        /// <summary>
        /// Internal, embedded DisplayPort and embedded UDI output technologies all count as a
        /// built-in panel.
        /// </summary>
        private static bool IsInternalVideoOutput(PInvoke.User32.DISPLAYCONFIG_VIDEO_OUTPUT_TECHNOLOGY videoOutputTechnologyType)
        {
            return (videoOutputTechnologyType == PInvoke.User32.DISPLAYCONFIG_VIDEO_OUTPUT_TECHNOLOGY.DISPLAYCONFIG_OUTPUT_TECHNOLOGY_INTERNAL) ||
                   (videoOutputTechnologyType == PInvoke.User32.DISPLAYCONFIG_VIDEO_OUTPUT_TECHNOLOGY.DISPLAYCONFIG_OUTPUT_TECHNOLOGY_DISPLAYPORT_EMBEDDED) ||
                   (videoOutputTechnologyType == PInvoke.User32.DISPLAYCONFIG_VIDEO_OUTPUT_TECHNOLOGY.DISPLAYCONFIG_OUTPUT_TECHNOLOGY_UDI_EMBEDDED);
        }

        /// <summary>
        /// Returns the target ID of the first display path whose output technology is internal,
        /// searching all paths rather than only active ones. Returns null when sizing or querying
        /// fails, when an exception occurs, or when no such path exists.
        /// </summary>
        private uint? GetInternalMonitorId()
        {
            uint pathArrayElementNumber = 0;
            uint modeArrayElementNumber = 0;
            if (PInvoke.User32.GetDisplayConfigBufferSizes(PInvoke.User32.QDC_FLAGS.QDC_ALL_PATHS, ref pathArrayElementNumber, ref modeArrayElementNumber) != 0)
            {
                _log.Trace($"{nameof(GetInternalMonitorId)}: Fail to retrieve display config buffer size.");
                return null;
            }

            var pathInfoPtr = IntPtr.Zero;
            var modeInfoPtr = IntPtr.Zero;
            try
            {
                // The buffers are sized from the counts reported just before. QueryDisplayConfig
                // updates the counts by reference, and the loop uses the updated path count.
                pathInfoPtr = Marshal.AllocHGlobal((int)pathArrayElementNumber * Marshal.SizeOf(typeof(PInvoke.User32.DISPLAYCONFIG_PATH_INFO)));
                modeInfoPtr = Marshal.AllocHGlobal((int)modeArrayElementNumber * Marshal.SizeOf(typeof(PInvoke.User32.DISPLAYCONFIG_MODE_INFO)));
                if (PInvoke.User32.QueryDisplayConfig(PInvoke.User32.QDC_FLAGS.QDC_ALL_PATHS, ref pathArrayElementNumber, pathInfoPtr, ref modeArrayElementNumber, modeInfoPtr, IntPtr.Zero) != 0)
                {
                    _log.Trace($"{nameof(GetInternalMonitorId)}: Fail to query display config.");
                    return null;
                }

                var displayPathInfoArray = new PInvoke.User32.DISPLAYCONFIG_PATH_INFO[pathArrayElementNumber];
                foreach (int rangeIndex in Enumerable.Range(0, (int)pathArrayElementNumber))
                {
                    var sizeOfDisplayPathInfo = Marshal.SizeOf(typeof(PInvoke.User32.DISPLAYCONFIG_PATH_INFO));
                    // Each element is copied out of the unmanaged buffer at an offset of index
                    // times the structure size.
                    displayPathInfoArray[rangeIndex] = (PInvoke.User32.DISPLAYCONFIG_PATH_INFO)Marshal.PtrToStructure(pathInfoPtr + (rangeIndex * sizeOfDisplayPathInfo), typeof(PInvoke.User32.DISPLAYCONFIG_PATH_INFO))!;

                    if (IsInternalVideoOutput(displayPathInfoArray[rangeIndex].TargetInfo.OutputTechnology))
                    {
                        return displayPathInfoArray[rangeIndex].TargetInfo.Id;
                    }
                }
            }
            catch (Exception ex)
            {
                _log.Trace($"{nameof(GetInternalMonitorId)}: " + ex.Message);
            }
            finally
            {
                // FreeHGlobal does nothing for IntPtr.Zero, so freeing both buffers is valid even
                // when an allocation failed before the second buffer existed.
                Marshal.FreeHGlobal(pathInfoPtr);
                Marshal.FreeHGlobal(modeInfoPtr);
            }

            return null;
        }

        /// <summary>
        /// Enumerate the active monitor device info.
        /// </summary>
        /// <returns>Returns a <see cref="List{T}"/> of <see cref="IMonitorInfoRetriever.MonitorInfoRaisedEventArgs"/>that contains the list of monitors.</returns>
        public List<IMonitorInfoRetriever.MonitorInfoRaisedEventArgs> GetAllMonitors()
        {
            lock (_getAllMonitorsLock)
            {
                // This is the Enum key from MonitorEnumRegistryPath, written relative to HKLM. A
                // Count of 3 tries indexes 0, 1 and 2, and the returned list is shorter when an
                // index fails.
                int monitorCounter = RegistryHelper.GetRegKeyInt(@"System\CurrentControlSet\Services\monitor\Enum", @"Count");
                _log.Info($"{nameof(GetAllMonitors)}: The number of active monitor is {monitorCounter}.");
                var monitorInfoList = new List<IMonitorInfoRetriever.MonitorInfoRaisedEventArgs>(monitorCounter);
                for (int currentCounter = 0; currentCounter < monitorCounter; currentCounter++)
                {
                    var monitorArgs = CreateMonitorInfoExByIndex(currentCounter);
                    if (monitorArgs == null)
                    {
                        _log.Error("Failure during the collection of Monitor information.").Warning($"{nameof(GetAllMonitors)}: Fail to get monitor{currentCounter} info, skip to next.");
                        continue;
                    }

                    monitorInfoList.Add(monitorArgs);
                }

                return monitorInfoList;
            }
        }

        /// <summary>
        /// Reads an integer from a key given by full name, passing 0 to GetRegKeyInt as the
        /// default; it is used for the machine-wide LogPixels text DPI.
        /// </summary>
        private static int ReadIntegerValueFromRegistry(string path, string name)
        {
            using RegistryKey? rootKey = RegistryHelper.OpenRegistryKeyFromFullName(path);
            return RegistryHelper.GetRegKeyInt(rootKey, name, 0);
        }

        /// <summary>
        /// Walks the display adapters (EnumDisplayDevices with a null name) and, for each one, the
        /// monitors attached to it, stopping at the first monitor whose DeviceKey contains the
        /// given Driver string. The resolution returned is the current setting of that monitor's
        /// adapter, because the adapter name is kept in deviceName before the inner loop reuses
        /// ddi. Returns null when no monitor matches, the settings can't be read, or an exception
        /// occurs.
        /// </summary>
        private ScreenResolution? GetScreenResolution(string displayDeviceKey)
        {
            PInvoke.User32.DisplayDevice ddi = default;
            ddi.SizeOfStruct = Marshal.SizeOf(ddi);
            try
            {
                uint device = 0;
                while (PInvoke.User32.EnumDisplayDevices(null, device++, ref ddi, 0))
                {
                    string deviceName = ddi.DeviceName;
                    uint devMon = 0;
                    while (PInvoke.User32.EnumDisplayDevices(deviceName, devMon++, ref ddi, 0))
                    {
                        if (ddi.DeviceKey.Contains(displayDeviceKey, StringComparison.OrdinalIgnoreCase))
                        {
                            return GetCurrentResolutionSettings(deviceName);
                        }
                    }

                    // The inner calls overwrite ddi, so its size field is reset before the next
                    // adapter query, which expects it to hold the structure size.
                    ddi.SizeOfStruct = Marshal.SizeOf(ddi);
                }
            }
            catch (Exception ex)
            {
                _log.Error("Failure during the collection of Monitor information.").Warning(ex, $"{nameof(displayDeviceKey)}: An exception occurred while fetching screen resolution");
            }

            return null;
        }

        private static ScreenResolution? GetCurrentResolutionSettings(string deviceName)
        {
            const int currentResolution = -2;
            PInvoke.User32.DevMode dm = default;
            // EnumDisplaySettings expects the size field to hold the structure size before the
            // call.
            dm.Size = (ushort)Marshal.SizeOf(dm);

            if (PInvoke.User32.EnumDisplaySettings(deviceName, currentResolution, ref dm))
            {
                return new ScreenResolution()
                {
                    HorizontalResolution = dm.PelsWidth,
                    VerticalResolution = dm.PelsHeight,
                    BitsPerPel = dm.BitsPerPel,
                    DisplayFrequency = dm.DisplayFrequency,
                };
            }

            return null;
        }

        /// <summary>
        /// Copies the WMIMonitorID friendly name, product code and manufacturer onto monitorInfo,
        /// then derives MonitorId as a SHA-256 of manufacturer, year, product code, serial, week
        /// and friendly name. It returns early, leaving MonitorId untouched, when the key is empty,
        /// no WMI instance exists or none matches.
        /// </summary>
        private void FillMonitorId(string? deviceKey, MonitorInfo monitorInfo)
        {
            if (string.IsNullOrEmpty(deviceKey))
            {
                _log.Error("Invalid deviceKey. Skip filling the MonitorId.");
                return;
            }

            using DisposableEnumerable<ManagementObject>? wmiMonitorId = new SmarterWmiHelper("root\\WMI", "WMIMonitorID").Get();
            var listwmiMonitorId = wmiMonitorId?.ToList();
            if (listwmiMonitorId?.Count is null or 0)
            {
                _log.Error("Cannot enumerate any WMIMonitorID instances. Skip filling the MonitorId.");
                return;
            }

            string concatenatedString = string.Empty;
            try
            {
                // The part of InstanceName before the first '_' is compared with DeviceKey,
                // ignoring case, so DISPLAY\ABC1234\4&x&0&UID1_0 matches a DeviceKey of
                // DISPLAY\ABC1234\4&x&0&UID1.
                ManagementObject? monitorIdInstance = listwmiMonitorId.FirstOrDefault(m =>
                    string.Equals((m.GetValueOrDefault<string>("InstanceName") ?? string.Empty).Split('_')[0], deviceKey, StringComparison.OrdinalIgnoreCase));
                if (monitorIdInstance == null)
                {
                    _log.Error("Unable to find a correspond MonitorId instance at monitor " + deviceKey + ". Skip filling the MonitorId.");
                    return;
                }

                monitorInfo.UserFriendlyName = AsciiCharsToString(monitorIdInstance.GetValueOrDefault<ushort[]>("UserFriendlyName"));
                monitorInfo.ProductCode = AsciiCharsToString(monitorIdInstance.GetValueOrDefault<ushort[]>("ProductCodeID"));
                monitorInfo.ManufacturerName = AsciiCharsToString(monitorIdInstance.GetValueOrDefault<ushort[]>("ManufacturerName"));

                // The parts are joined with no separator, and the 32-byte digest becomes a
                // 64-character lowercase hex string.
                concatenatedString = monitorInfo.ManufacturerName + monitorInfo.ManufacturedYear.ToString() + monitorInfo.ProductCode + monitorInfo.SerialNumber + monitorInfo.ManufacturedWeek.ToString() + monitorInfo.UserFriendlyName;
                if (!string.IsNullOrEmpty(concatenatedString))
                {
                    using var sha256 = System.Security.Cryptography.SHA256.Create();

                    // Compute the hash and convert to a hexadecimal string
                    monitorInfo.MonitorId = string.Concat(sha256.ComputeHash(Encoding.UTF8.GetBytes(concatenatedString)).Select(item => item.ToString("x2")));
                    return;
                }

                _log.Error("Empty concatenated string for hashing a MonitorId at monitor " + deviceKey + ".");
                // Reached only when the concatenation is empty; MonitorId is then set to an empty
                // string rather than left unset.
                monitorInfo.MonitorId = string.Empty;
            }
            catch (Exception ex)
            {
                _log.Error("Failure during the collection of Monitor information.").Warning(ex, $"{nameof(FillMonitorId)}: An exception occurred while filling monitorId at monitor " + deviceKey);
            }

            // Each UTF-16 code unit is narrowed to one byte, so Convert.ToByte throws for a value
            // above 255, which the surrounding catch logs. NUL padding is trimmed from both ends.
            string AsciiCharsToString(ushort[]? asciiChars)
            {
                return asciiChars == null ? string.Empty : Encoding.ASCII.GetString(asciiChars.Select(Convert.ToByte).ToArray()).Trim('\0');
            }
        }

    }
}
