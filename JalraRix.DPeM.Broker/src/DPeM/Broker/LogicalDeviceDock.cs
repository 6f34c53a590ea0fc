/*
 * Exposes a docking station as a logical device by forwarding each dock query, setting and lock
 * call to a COM-side object, and hands back the byte array it returns unchanged. The constructor
 * builds one proxy from the inherited COM object, and every method goes through that proxy. The
 * class keeps no state of its own beyond it.
 */
namespace JalraRix.DPeM.Broker
{
    class LogicalDeviceDock : LogicalDevice, ILogicalDeviceDock
    {
        /// <summary>
        /// Assigned once in the constructor; every method below calls through it, so none can run
        /// before construction finishes.
        /// </summary>
        COM.ILogicalDeviceDock _comProxy;
        public LogicalDeviceDock(DeviceManager deviceManager, PhysicalDevice physicalDevice, object comObject) :
            base(deviceManager, physicalDevice, comObject)
        {
            // The base constructor has already run, so the inherited _comObject is read here as
            // the base left it. It is wrapped in COM.LogicalDeviceDock and then passed through
            // COMProxy.CreateProxy.
            _comProxy = COMProxy<COM.ILogicalDeviceDock>.CreateProxy(new COM.LogicalDeviceDock(_comObject));
        }
        /// <summary>
        /// Each getter returns the proxy's byte array as is, with no parsing, checking or caching
        /// here.
        /// </summary>
        public byte[] GetMonitorCount() => _comProxy.GetMonitorCount();
        public byte[] GetDockData() => _comProxy.GetDockData();
        public byte[] GetDockInfo() => _comProxy.GetDockInfo();
        public byte[] GetDockType() => _comProxy.GetDockType();
        public byte[] GetDockPower() => _comProxy.GetDockPower();
        public byte[] GetDockServiceTag() => _comProxy.GetDockServiceTag();
        public byte[] GetDockPackageFwVersion() => _comProxy.GetDockPackageFwVersion();
        public byte[] GetDockFwUpdateStatus() => _comProxy.GetDockFwUpdateStatus();
        public byte[] GetDockTBTConnectionStatus() => _comProxy.GetDockTBTConnectionStatus();
        public byte[] GetDockMode() => _comProxy.GetDockMode();
        /// <summary>
        /// Setters pass their argument on untouched, including null, and return the proxy's bytes.
        /// </summary>
        public byte[] SetDockServiceTag(string serviceTag) => _comProxy.SetDockServiceTag(serviceTag);
        public byte[] SetDockPackageFwVersion(byte[] data) => _comProxy.SetDockPackageFwVersion(data);
        public byte[] SetDockUodActions() => _comProxy.SetDockUodActions();
        public byte[] SetDockPassiveDisconnectRegister() => _comProxy.SetDockPassiveDisconnectRegister();
        public byte[] SetDockReadyToUpdate() => _comProxy.SetDockReadyToUpdate();
        /// <summary>
        /// The position is forwarded without any range check.
        /// </summary>
        public byte[] UnlockDevice(int devicePosition) => _comProxy.UnlockDevice(devicePosition);
        public byte[] LockDevice(int devicePosition) => _comProxy.LockDevice(devicePosition);
        public byte[] SetWifiProfile(byte[] data) => _comProxy.SetWifiProfile(data);
        public byte[] SetWifiCertificate(byte[] data) => _comProxy.SetWifiCertificate(data);
        public byte[] GetDockPublicKey() => _comProxy.GetDockPublicKey();
        public byte[] GetDockNonce() => _comProxy.GetDockNonce();
        public byte[] GetSessionDetails() => _comProxy.GetSessionDetails();
        public byte[] GetDockRemoteMgmtState() => _comProxy.GetDockRemoteMgmtState();
        public byte[] GetDockWifiStatus() => _comProxy.GetDockWifiStatus();
        public byte[] GetRmaLogs() => _comProxy.GetRmaLogs();
        public byte[] GetSalomonDockCount() => _comProxy.GetSalomonDockCount();
        public byte[] GetK2DockCount() => _comProxy.GetK2DockCount();
        public byte[] SetRemoteMgmtFullConfig(byte[] config) => _comProxy.SetRemoteMgmtFullConfig(config);
        public byte[] SetWmsNonce(byte[] nonce) => _comProxy.SetWmsNonce(nonce);
        /// <summary>
        /// Returns raw bytes rather than a bool, so callers must read the answer themselves.
        /// </summary>
        public byte[] IsFwUpdateInProgress() => _comProxy.IsFwUpdateInProgress();
    }
}
