using PelneVio.Common;
using PelneVio.Common.Enums;
using System.Runtime.InteropServices;

namespace JalraRix.DPeM.Broker
{
    /// <summary>Represents a device which supports the EMP protocol and is managed by the application.</summary>
    /// <seealso cref="IDevice"/>
    internal class Device : IDevice, IDisposable
    {
        protected bool _disposed = false; // To detect redundant calls.
        /// <summary>Fires whenever the firmware version of the device changes.</summary>
        /// <seealso cref="FirmwareVersion"/>
        /// <seealso cref="uint"/>
        public event Action<uint>? FirmwareVersionChanged;
        /// <summary>Fires whenever the name of the device changes.</summary>
        public event Action<string>? NameChanged;

        protected dynamic _comObject = null!;
        protected DeviceManager _deviceManager = null!;
        /// <summary>Gets the DeviceManager object which manages this device object.</summary>
        /// <seealso cref="IDeviceManager"/>
        public IDeviceManager DeviceManager => _deviceManager;
        public DeviceInterfaceType InterfaceType { get; }
        public DeviceType Type { get; }
        public Guid Id { get; }
        /// <seealso cref="FirmwareVersionChanged"/>
        public uint FirmwareVersion { get; private set; }
        public string Name { get; private set; } = string.Empty;
        // The name as the device service gave it, from which GetDeviceName builds the Japan name.
        private readonly string _deviceName = string.Empty;
        public int ODMId { get; }
        public string PluginId { get; } = string.Empty;
        public string ModelNumber { get; } = string.Empty;

        protected Device(DeviceManager deviceManager, object comObject)
        {
            Logger.LogDebug("Enter");

            _deviceManager = deviceManager;
            _comObject = comObject;

            try
            {
                _comObject.firmwareVersionChanged += new Action<uint>(OnFirmwareVersionChanged);
                (_deviceManager.Client.SettingsManager as SettingsManager)!.VolatileSettingsChanged += new Action<bool, string, string>(OnVolatileSettingsChanged);
                InterfaceType = (DeviceInterfaceType)_comObject.interfaceType;
                Type = (DeviceType)_comObject.type;
                _deviceName = _comObject.name;
                Name = _deviceName;
                // The model number is read before the name is built, as GetDeviceName picks the
                // Japan name by it.
                ModelNumber = _comObject.modelNumber;

                // Only names containing "UltraSharp" consult the region setting. A missing setting
                // becomes an empty string, which GetDeviceName treats as a non-Japan region.
                if (Name.Contains("UltraSharp"))
                {
                    string geoId = (_deviceManager.Client.SettingsManager as SettingsManager)!.GetVolatileSetting<string>(true, "GeoID_ForUltraSharpDeviceNames") ?? string.Empty;
                    GetDeviceName(geoId);
                }
    
                // A null or empty id yields Guid.Empty. Any other malformed id makes Guid.Parse
                // throw, which the general catch logs and rethrows.
                Id = DeviceID.Parse(_comObject.id); 
                FirmwareVersion = (uint)_comObject.firmwareVersion;
                PluginId = _comObject.pluginId;
                ODMId = _comObject.odmId;
            }
            catch (COMException ex)
            {
                Logger.LogError($"COM call failed: {ex.Message}");
                throw;
            }
            catch (Exception ex) 
            {
                Logger.LogError($"Constructor call failed: {ex.Message}");
                throw;
            }

            Logger.LogDebug("Exit");
        }

        ~Device()
        {
           // Do not re-create Dispose clean-up code here.
           // Calling Dispose(false) is optimal in terms of
           // readability and maintainability.
            Dispose(false);
        }

        // This code added to correctly implement the disposable pattern.
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (_disposed)
            {
                return;
            }

            // The flag is set first so that a second Dispose or the finalizer returns early and
            // the COM object is released at most once.
            _disposed = true;

            // The settings manager's handler is detached and the COM object released only on an
            // explicit Dispose, not from the finalizer.
            if (disposing)
            {
                (_deviceManager.Client.SettingsManager as SettingsManager)!.VolatileSettingsChanged -= OnVolatileSettingsChanged;
                if (Marshal.IsComObject(_comObject)) Marshal.ReleaseComObject(_comObject);
            }
       }

       /// <summary>
       /// Only GeoID "122" renames (the log labels it Japan). For example, "UltraSharp 32" with
       /// model U3223QZ becomes "Digital Hi-End 32 for U3223QZ", U3224KB takes a "/KBA" suffix, and
       /// any other model gets "Digital Hi-Resolution". The name is built from the one the device
       /// was read with, so setting "122" again gives the same name. NameChanged fires even when
       /// the name is unchanged.
       /// </summary>
       private void GetDeviceName(string geoId)
       {
            if (geoId == "122")
            {
                this.Name = this.ModelNumber switch
                {
                    "U3223QZ" => $"{_deviceName.Replace("UltraSharp", "Digital Hi-End")} for U3223QZ",
                    "U3224KB" => $"{_deviceName.Replace("UltraSharp", "Digital Hi-End")}/KBA",
                    _ => _deviceName.Replace("UltraSharp", "Digital Hi-Resolution")
                };
            }
            else
            {
                Logger.LogInformation($"GeoID {geoId} found for other region except Japan (122) or null");
            }
           
            NameChanged?.Invoke(this.Name);
        }

        private void OnFirmwareVersionChanged(uint fwVersion)
        {
 			Logger.LogDebug("Enter");
            // Events that arrive after disposal, or that repeat the current version, are dropped,
            // so subscribers see only real changes.
            if (!_disposed && FirmwareVersion != fwVersion)
            {
                Logger.LogInformation($"Firmware Version changed: {fwVersion}");
                FirmwareVersion = fwVersion;
                FirmwareVersionChanged?.Invoke(fwVersion);
            }
 			Logger.LogDebug("Exit");
        }

        private void OnVolatileSettingsChanged(bool isGlobal, string setting, string value)
        {
            // Only this key triggers renaming, and the new value is used as the GeoID.
            if (setting == "GeoID_ForUltraSharpDeviceNames")
            {
                GetDeviceName(value);
            }
        }
    }

    internal class DeviceID
    {
        public static Guid Parse(string id)
        {
            return string.IsNullOrEmpty(id) ? Guid.Empty : Guid.Parse(id);
        }
    }
}
