/*
 * Wraps a late-bound COM object behind ILogicalDeviceDock, forwarding each dock query or command
 * to a lower-camel-case method on that object and returning its result as a byte array. No state
 * is kept besides the wrapped object, and no order of calls is enforced here; any sequencing the
 * dock needs is left to callers.
 */
namespace JalraRix.DPeM.Broker.COM
{
    internal class LogicalDeviceDock : ILogicalDeviceDock
    {
        /// <summary>
        /// Held as dynamic, so every member call below is bound at run time; a misspelled or absent
        /// member on the COM object fails only when that method is called, not at compile time.
        /// </summary>
        private readonly dynamic _comObject;

        /// <summary>
        /// The object is stored without checks, so passing null makes every later call fail at run
        /// time.
        /// </summary>
        public LogicalDeviceDock(dynamic comObject)
        {
            _comObject = comObject;
        }

		/// <summary>
		/// Each result is converted from dynamic to byte[] on return, so a COM return value of
		/// another type surfaces as a run-time conversion error.
		/// </summary>
		public byte[] GetMonitorCount() => _comObject.getMonitorCount();

		public byte[] GetDockData() => _comObject.getDockData();

		public byte[] GetDockInfo() => _comObject.getDockInfo();

		public byte[] GetDockType() => _comObject.getDockType();

		public byte[] GetDockPower() => _comObject.getDockPower();

		public byte[] GetDockMode() => _comObject.getDockMode();

		public byte[] GetDockServiceTag() => _comObject.getDockServiceTag();

		public byte[] GetDockPackageFwVersion() => _comObject.getDockPackageFwVersion();

		public byte[] GetDockFwUpdateStatus() => _comObject.getDockFwUpdateStatus();

		public byte[] GetDockTBTConnectionStatus() => _comObject.getDockTBTConnectionStatus();

		public byte[] SetDockServiceTag(string serviceTag) => _comObject.setDockServiceTag(serviceTag);

		public byte[] SetDockPackageFwVersion(byte[] data) => _comObject.setDockPackageFwVersion(data);

		public byte[] SetDockUodActions() => _comObject.setDockUodActions();

		public byte[] SetDockPassiveDisconnectRegister() => _comObject.setDockPassiveDisconnectRegister();

		public byte[] SetDockReadyToUpdate() => _comObject.setDockReadyToUpdate();

		/// <summary>
		/// No range check is made here; the position is passed through unchanged, as in LockDevice.
		/// </summary>
		public byte[] UnlockDevice(int devicePosition) => _comObject.unlockDevice(devicePosition);

		public byte[] LockDevice(int devicePosition) => _comObject.lockDevice(devicePosition);

		public byte[] SetWifiProfile(byte[] data) => _comObject.setWifiProfile(data);

		public byte[] SetWifiCertificate(byte[] data) => _comObject.setWifiCertificate(data);

		public byte[] GetDockPublicKey() => _comObject.getDockPublicKey();

		public byte[] GetDockNonce() => _comObject.getDockNonce();

		public byte[] GetSessionDetails() => _comObject.getSessionDetails();

		public byte[] GetDockRemoteMgmtState() => _comObject.getDockRemoteMgmtState();

		public byte[] GetDockWifiStatus() => _comObject.getDockWifiStatus();

		public byte[] GetRmaLogs() => _comObject.getRmaLogs();

		public byte[] GetSalomonDockCount() => _comObject.getSalomonDockCount();

		public byte[] GetK2DockCount() => _comObject.getK2DockCount();

		public byte[] SetRemoteMgmtFullConfig(byte[] config) => _comObject.setRemoteMgmtFullConfig(config);

		public byte[] SetWmsNonce(byte[] nonce) => _comObject.setWmsNonce(nonce);

		/// <summary>
		/// Unlike the other members, this one's name differs from the COM method it calls.
		/// </summary>
		public byte[] IsFwUpdateInProgress() => _comObject.isFirmwareUpdateInProgress();
	}
}
