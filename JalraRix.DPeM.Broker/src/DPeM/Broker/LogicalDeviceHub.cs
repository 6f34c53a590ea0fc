/*
 * Wraps a hub's COM object behind a proxy built by COMProxy and exposes its queries as byte-array
 * pass-through methods. The constructor builds the proxy and forwards the port-info and error
 * callbacks unchanged, with this object as sender. The USB device count callback goes through a
 * handler that drops repeats. The constructor then seeds USBDeviceCount from the proxy, so that
 * property is a cached int, while GetUSBDeviceCount asks the hub again on each call.
 */
using System;
using JalraRix.DPeM.Broker.COM;

namespace JalraRix.DPeM.Broker
{
    /// <summary>
    /// LogicalDeviceHub
    /// </summary>
    internal class LogicalDeviceHub : LogicalDevice, ILogicalDeviceHub
    {
        public event Action<ILogicalDeviceHub, byte[]> PortInfoCallbackSettingsChanged;

        public event Action<ILogicalDeviceHub, byte[]> ErrorCallbackSettingsChanged;

        public event Action<ILogicalDeviceHub, int> USBDeviceCountChanged;

        /// <summary>
        /// Set once in the constructor; every method in the region below reads through it.
        /// </summary>
        private COM.ILogicalDeviceHub _comProxy;

        /// <summary>
        /// Constructor
        /// </summary>
        public LogicalDeviceHub(DeviceManager deviceManager, PhysicalDevice physicalDevice, object comObject)
            : base(deviceManager, physicalDevice, comObject)

        {
            // Subscribe to callbacks
            _comProxy = COMProxy<COM.ILogicalDeviceHub>.CreateProxy(new COM.LogicalDeviceHub(_comObject));
            // These two callbacks are relayed every time with no comparison against earlier data,
            // unlike the USB count.
            _comProxy.PortInfoCallbackSettingsChanged += (data) => PortInfoCallbackSettingsChanged?.Invoke(this, data);
            _comProxy.ErrorCallbackSettingsChanged += (data) => ErrorCallbackSettingsChanged?.Invoke(this, data);
            _comProxy.USBDeviceCountChanged += OnUSBDeviceCountChanged;
            // Read after the handler is attached; this is the starting value that
            // OnUSBDeviceCountChanged compares against.
            USBDeviceCount = _comProxy.USBDeviceCount;
        }

        /// <summary>
        /// Raise when the USB device count changes.
        /// </summary>
        private void OnUSBDeviceCountChanged(int count)
        {
            // Example: with USBDeviceCount at 3, a callback of 3 does nothing; a callback of 4
            // stores 4 and raises USBDeviceCountChanged with 4.
            if (USBDeviceCount != count)
            {
                USBDeviceCount = count;
                USBDeviceCountChanged?.Invoke(this, count);
            }
        }

        /// <summary>
        /// Only the constructor and OnUSBDeviceCountChanged write this value.
        /// </summary>
        public int USBDeviceCount { get; private set; }

        #region Method call handling

        /// <summary>
        /// GetData
        /// </summary>
        public byte[] GetData()
        {
            // Each method in this region returns the proxy's byte array as is, with no parsing,
            // caching or exception handling here, so any error from the proxy reaches the caller.
            return _comProxy.GetData();
        }

        /// <summary>
        /// GetCount
        /// </summary>
        public byte[] GetCount()
        {
            return _comProxy.GetCount();
        }

        /// <summary>
        /// GetPPID
        /// </summary>
        public byte[] GetPPID()
        {
            return _comProxy.GetPPID();
        }

        /// <summary>
        /// GetHubType
        /// </summary>
        public byte[] GetHubType()
        {
            return _comProxy.GetHubType();
        }

        /// <summary>
        /// GetAPILibVersion
        /// </summary>
        public byte[] GetAPILibVersion()
        {
            return _comProxy.GetAPILibVersion();
        }

        /// <summary>
        /// GetPKGFWVersion
        /// </summary>
        public byte[] GetPKGFWVersion()
        {
            return _comProxy.GetPKGFWVersion();
        }

        /// <summary>
        /// GetMode
        /// </summary>
        public byte[] GetMode()
        {
            return _comProxy.GetMode();
        }

        /// <summary>
        /// GetServiceTag
        /// </summary>
        public byte[] GetServiceTag()
        {
            return _comProxy.GetServiceTag();
        }

        /// <summary>
        /// GetSerialNumber
        /// </summary>
        public byte[] GetSerialNumber()
        {
            return _comProxy.GetSerialNumber();
        }

        /// <summary>
        /// GetMacAddress
        /// </summary>
        public byte[] GetMacAddress()
        {
            return _comProxy.GetMacAddress();
        }

        /// <summary>
        /// GetBoardID
        /// </summary>
        public byte[] GetBoardID()
        {
            return _comProxy.GetBoardID();
        }

        /// <summary>
        /// GetMonitorCount
        /// </summary>
        public byte[] GetMonitorCount()
        {
            return _comProxy.GetMonitorCount();
        }

        /// <summary>
        /// GetUSBDeviceCount
        /// </summary>
        public byte[] GetUSBDeviceCount()
        {
            // Returns the raw response and leaves the USBDeviceCount property unchanged.
            return _comProxy.GetUSBDeviceCount();
        }

        /// <summary>
        /// SetReboot
        /// </summary>
        public byte[] SetReboot()
        {
            // Forwarded like the queries; the returned bytes go back to the caller uninterpreted.
            return _comProxy.SetReboot();
        }

        /// <summary>
        /// GetPortsInfo
        /// </summary>
        public byte[] GetPortsInfo()
        {
            return _comProxy.GetPortsInfo();
        }

        /// <summary>
        /// GetPower - API request to hub to get the power status
        /// </summary>
        /// <returns>Power status in byte arrays</returns>
        public byte[] GetPower()
        {
            return _comProxy.GetPower();
        }

        public byte[] GetError()
        {
            return _comProxy.GetError();
        }

        public byte[] GetMarketingName()
        {
            return _comProxy.GetMarketingName();
        }
        #endregion
    }
}
