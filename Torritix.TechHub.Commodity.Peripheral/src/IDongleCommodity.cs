using PelneVio.Common.Enums;
using Newtonsoft.Json.Linq;
using System;

namespace Torritix.TechHub.Commodity.Peripheral
{
    /// <summary>
    /// This identifier string binds the dongle contract. Keep it stable.
    /// </summary>
    [CommodityInterface("{DA49949E-1ABB-4357-AF0A-78426AF0D86E}")]
    public interface IDongleCommodity : ICommodity
    {
        string[] DeviceItems { get; }
        JArray DeviceItemsEx { get; }
        /// <summary>
        /// This flag has its own change event, so it can flip while the app is running.
        /// </summary>
        bool IsMultipleAudioDonglesConnected { get; }
        DeviceInterfaceType InterfaceType { get; }
        string DeviceName { get; }
        string DeviceType { get; }
        string DeviceId { get; }
        string PluginId { get; }
        string FirmwareVersion { get; }
        int ODMId { get; }
        /// <summary>
        /// This JSON array is replaced as devices come and go, as ConnectedDeviceInfoChanged shows.
        /// Re-read it on that event rather than holding the old array.
        /// </summary>
        JArray ConnectedDeviceInfo { get; }
        int MaxPairingSlots { get; }
        int PairedDeviceCount { get; }
        string PairingStatusName { get; }
        /// <summary>
        /// ActiveDeviceId is the one writable selector here. ActiveDeviceIdChanged reports changes
        /// to it, including ones made elsewhere.
        /// </summary>
        string ActiveDeviceId { get; set; }
        /// <summary>
        /// Pair is get-only and returns a string, so pairing is started by reading this property.
        /// </summary>
        string Pair { get; }
        bool IsDongleMgmtSupported { get; }

        /// <summary>
        /// Event occurs when device is connected.
        /// </summary>
        event EventHandler<ConnectedArgs> Connected;

        /// <summary>
        /// Event occurs when device is disconnected.
        /// </summary>
        event EventHandler<DisconnectedArgs> Disconnected;

        /// <summary>
        /// Event occurs when peripheral service is disconnected/service status change events will be notified.
        /// </summary>
        event EventHandler<PeripheralServiceStatusChangedArgs> PeripheralServiceStatusChanged;

        /// <summary>
        /// Event occurs when IsMultipleAudioDonglesConnected changes.
        /// </summary>
        event EventHandler<IsMultipleAudioDonglesConnectedChangedArgs> IsMultipleAudioDonglesConnectedChanged;

        /// <summary>
        /// Event occurs when ConnectedDevicesInfo changes.
        /// </summary>
        event EventHandler<ConnectedDeviceInfoChangedArgs> ConnectedDeviceInfoChanged;

        /// <summary>
        /// Event occurs when PairedDeviceCount changes.
        /// </summary>
        event EventHandler<PairedDeviceCountChangedArgs> PairedDeviceCountChanged;

        /// <summary>
        /// Event occurs when PairingStatus changes.
        /// </summary>
        event EventHandler<IOPairingStatusChangedArgs> IOPairingStatusChanged;

        /// <summary>
        /// Event occurs when Audio device IsPairing changes.
        /// </summary>
        event EventHandler<AudioPairingStatusChangedArgs> AudioPairingStatusChanged;

        /// <summary>
        /// Event occurs when IsDongleMgmtSupported changes.
        /// </summary>
        event EventHandler<IsDongleMgmtSupportedChangedArgs> IsDongleMgmtSupportedChanged;

        /// <summary>
        /// Event occurs when ActiveDeviceId changes.
        /// </summary>
        event EventHandler<ActiveDeviceIdChangedArgs> ActiveDeviceIdChanged;
    }
}
