/*
 * Defines the dock commodity contract on top of ICommodity. It has identity and firmware values as
 * strings and ints, dock state returned as raw byte arrays, and write-only properties that take a
 * value with no matching getter. Its events report connection, disconnection, peripheral service
 * status and firmware version changes. Nothing here decodes the byte arrays, so their layout is
 * set by the implementation.
 */
using Newtonsoft.Json.Linq;
using System;
using PelneVio.Common.Enums;

namespace Torritix.TechHub.Commodity.Peripheral
{
    [CommodityInterface("{592D74E3-D0CA-4BAB-82B4-010965EC27D4}")]
    public interface IDockCommodity : ICommodity
    {
        DeviceInterfaceType InterfaceType { get; }
        string[] DeviceItems { get; }
        JArray DeviceItemsEx { get; }
        string ParentDeviceType { get; }
        string DeviceName { get; }
        string DeviceId { get; }
        string CloudDeviceType { get; }
        string PluginId { get; }
        string FirmwareVersion { get; }
        int ODMId { get; }
        int InstanceNumber { get; }
        int InstanceId { get; }
        string DeviceType { get; }
        string ModelNumber { get; }
        /// <summary>
        /// From here on, dock state comes back as byte arrays rather than typed values, so callers
        /// must decode them. This holds even for counts such as MonitorCount.
        /// </summary>
        byte[] MonitorCount { get; }
        byte[] DockData { get; }
        byte[] DockInfo { get; }
        byte[] DockPublicKey { get; }
        byte[] DockNonce { get; }
        byte[] SessionDetails { get; }
        byte[] RMALogs { get; }
        byte[] DockRemoteMgmtState { get; }
        byte[] DockWifiStatus { get; }
        /// <summary>
        /// Set-only: the value can be written but not read back through this interface, so a caller
        /// cannot confirm what the implementation stored.
        /// </summary>
        byte[] RemoteMgmtFullConfig { set; }
        byte[] WMSNonce { set; }
        byte[] DockType { get; }
        byte[] DockMode { get; }
        byte[] DockPower { get; }
        int LockDevice { set; }
        int UnlockDevice { set; }
        byte[] WifiCertificate { set; }
        byte[] WifiProfile { set; }
        byte[] DockServiceTag { get; }
        string SetDockServiceTag { set; }
        /// <summary>
        /// This is the one dock byte-array property with both a getter and a setter.
        /// </summary>
        byte[] DockPackageFwVersion { get; set; }
        bool DockUodActions { set; }
        bool DockPassiveDisconnectRegister { set; }
        bool DockReadyToUpdate { set; }
        byte[] DockFwUpdateStatus { get; }
        byte[] DockTBTConnectionStatus { get; }
        byte[] IsFwUpdateInProgress { get; }
        byte[] SalomonDockCount { get; }
        byte[] K2DockCount { get; }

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
        /// Event occurs when firmware version changes.
        /// </summary>
        event EventHandler<FirmwareVersionChangedArgs> FirmwareVersionChanged;
    }
}
