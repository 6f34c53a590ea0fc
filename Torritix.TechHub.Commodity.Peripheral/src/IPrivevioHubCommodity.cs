namespace Torritix.TechHub.Commodity.Peripheral
{
    using PelneVio.Common.Enums;
    using Newtonsoft.Json.Linq;
    using System;

    /// <summary>
    /// IPrivevioHubCommodity implements details specific to Realtek USB-C hub mode device details using hub SDK
    /// </summary>
    [CommodityInterface("{832023C2-C24A-48C3-ADF5-251A21C1E1AD}")]
    public interface IPrivevioHubCommodity : ICommodity
    {
        #region Properties

        /// <summary>
        /// Indicates device interface type of connected device.
        /// </summary>
        DeviceInterfaceType InterfaceType { get; }

        /// <summary>
        /// Gets device related items like battery level, capabilities
        /// </summary>
        string[] DeviceItems { get; }

        /// <summary>
        /// Gets device related items like battery level, capabilities
        /// </summary>
        JArray DeviceItemsEx { get; }

        /// <summary>
        /// Gets ParentDeviceType
        /// </summary>
        string ParentDeviceType { get; }

        /// <summary>
        /// Gets device name
        /// </summary>
        string DeviceName { get; }

        /// <summary>
        /// Gets devices unique id
        /// </summary>
        string DeviceId { get; }

        /// <summary>
        /// Gets PluginId
        /// </summary>
        string PluginId { get; }

        /// <summary>
        /// Gets current device firmware version
        /// </summary>
        string FirmwareVersion { get; }

        /// <summary>
        /// Gets ODMId
        /// </summary>
        int ODMId { get; }

        /// <summary>
        /// Gets InstanceNumber
        /// </summary>
        int InstanceNumber { get; }

        /// <summary>
        /// Gets InstanceId
        /// </summary>
        int InstanceId { get; }

        /// <summary>
        /// Gets device type for ex: Realtek USB-C hub
        /// </summary>
        string DeviceType { get; }

        /// <summary>
        /// Gets ModelNumber
        /// </summary>
        string ModelNumber { get; }

        /// <summary>
        /// Gets Realtek hub SDK API Data
        /// </summary>
        byte[] Data { get; }

        /// <summary>
        /// Gets Realtek hub SDK API Count
        /// </summary>
        byte[] Count { get; }

        /// <summary>
        /// Gets Realtek hub SDK API PPID
        /// </summary>
        byte[] PPID { get; }

        /// <summary>
        /// Gets Realtek hub SDK API Hub type
        /// </summary>
        byte[] HubType { get; }

        /// <summary>
        /// Gets Realtek hub SDK API APILibVersion
        /// </summary>
        byte[] APILibVersion { get; }

        /// <summary>
        /// Gets Realtek hub SDK API Hub PKGFWVersion
        /// </summary>
        byte[] PKGFWVersion { get; }

        /// <summary>
        /// Gets Realtek hub SDK API Hub Mode
        /// </summary>
        byte[] Mode { get; }

        /// <summary>
        /// Gets the service tag from the Realtek hub SDK as raw bytes. Decode it according to the
        /// SDK, not as a managed string.
        /// </summary>
        byte[] ServiceTag { get; }

        /// <summary>
        /// Gets the serial number from the Realtek hub SDK as raw bytes.
        /// </summary>
        byte[] SerialNumber { get; }

        /// <summary>
        /// Gets the MAC address from the Realtek hub SDK as raw bytes.
        /// </summary>
        byte[] MacAddress { get; }

        /// <summary>
        /// Gets the board ID from the Realtek hub SDK as raw bytes.
        /// </summary>
        byte[] BoardID { get; }

        /// <summary>
        /// Gets the monitor count from the Realtek hub SDK as raw bytes.
        /// </summary>
        byte[] MonitorCount { get; }

        /// <summary>
        /// Gets the USB device count from the Realtek hub SDK as raw bytes.
        /// </summary>
        byte[] USBDeviceCount { get; }

        /// <summary>
        /// Getter that issues a reboot through the Realtek hub SDK and returns the SDK response
        /// bytes. Reading it is an action, so do not read it just to inspect state.
        /// </summary>
        byte[] Reboot { get; }

        /// <summary>
        /// Gets port information from the Realtek hub SDK as raw bytes. Changes are announced
        /// through PortInfoCallbackSettingsChanged.
        /// </summary>
        byte[] PortsInfo { get; }

        /// <summary>
        /// Gets power data from the Realtek hub SDK as raw bytes.
        /// </summary>
        byte[] Power { get; }

        /// <summary>
        /// Gets error data from the Realtek hub SDK as raw bytes. Changes are announced through
        /// ErrorCallbackSettingsChanged.
        /// </summary>
        byte[] Error { get; }
        #endregion

        /// <summary>
        /// Called when connected update needed for Torritix Realtek hub devices
        /// </summary>
        new event EventHandler<ConnectedArgs> Connected;

        /// <summary>
        /// Called when disconnected update needed for Torritix Realtek hub devices
        /// </summary>
        new event EventHandler<DisconnectedArgs> Disconnected;

        /// <summary>
        /// Event which notifies if peripheral service comes and go line.
        /// </summary>
        new event EventHandler<PeripheralServiceStatusChangedArgs> PeripheralServiceStatusChanged;

        /// <summary>
        /// Called when device firmware version gets changed 
        /// </summary>
        new event EventHandler<FirmwareVersionChangedArgs> FirmwareVersionChanged;

        /// <summary>
        /// Called when the port info callback settings change. Read PortsInfo again when it fires.
        /// </summary>
        new event EventHandler<PortInfoCallbackSettingsChangedArgs> PortInfoCallbackSettingsChanged;

        /// <summary>
        /// Called when the error callback settings change. Read Error again when it fires.
        /// </summary>
        new event EventHandler<ErrorCallbackSettingsChangedArgs> ErrorCallbackSettingsChanged;
    }
}
