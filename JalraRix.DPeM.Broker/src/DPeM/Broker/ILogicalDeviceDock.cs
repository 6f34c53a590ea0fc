using System.Diagnostics.CodeAnalysis;

namespace JalraRix.DPeM.Broker
{
	/// <summary>
	/// Describes a device for getting GetRemoteManagementState
    /// </summary>
	[SuppressMessage("Blah", "CA1711: Identifiers should not have incorrect suffix", Justification = "We like the term Profile")]
	public interface ILogicalDeviceDock : ILogicalDevice3
	{
		/// <summary>
		/// Gets the Monitor Count
		/// </summary>
		byte[] GetMonitorCount();

		/// <summary>
		/// Gets the Dock Data
		/// </summary>
		byte[] GetDockData();

		/// <summary>
		/// Gets the Dock Info
		/// </summary>
		byte[] GetDockInfo();

		/// <summary>
		/// Gets the Dock Type
		/// </summary>
		byte[] GetDockType();

		/// <summary>
		/// Gets the Dock Power
		/// </summary>
		byte[] GetDockPower();

		/// <summary>
		/// Gets the Dock Mode
		/// </summary>
		byte[] GetDockMode();

		/// <summary>
		/// Gets the Dock Service Tag
		/// </summary>
		byte[] GetDockServiceTag();

		/// <summary>
		/// Gets the Dock Package Firmware Version
		/// </summary>
		byte[] GetDockPackageFwVersion();

		/// <summary>
		/// Gets the Dock Firmware Update Status
		/// </summary>
		byte[] GetDockFwUpdateStatus();
		 /// <summary>
		/// Gets the Dock TBT Connection Status
		/// </summary>
		byte[] GetDockTBTConnectionStatus();
		 /// <summary>
		/// Sets the Dock Service Tag
		/// </summary>
		byte[] SetDockServiceTag(string serviceTag);

		/// <summary>
		/// Sets the Dock Package Firmware Version
		/// </summary>
		byte[] SetDockPackageFwVersion(byte[] data);

		/// <summary>
		/// Sets the Dock Un_Mount_Device Actions.
		/// </summary>
		byte[] SetDockUodActions();

		/// <summary>
		/// Sets the Dock Passive Disconnect Register
		/// </summary>
		byte[] SetDockPassiveDisconnectRegister();

		/// <summary>
		/// Returns the raw byte response. Its layout is set by the implementation, not by this
		/// contract, like the other byte[] members of this interface.
		/// </summary>
		byte[] SetDockReadyToUpdate();

		/// <summary>
		/// Unlocks the device at the given position and returns the raw byte response.
		/// </summary>
		byte[] UnlockDevice(int devicePosition);

		/// <summary>
		/// Locks the device at the given position. Use the same position numbering as UnlockDevice,
		/// so that a lock can be undone.
		/// </summary>
		byte[] LockDevice(int devicePosition);

		/// <summary>
		/// Sends a Wi-Fi profile as an opaque byte payload and returns the raw byte response.
		/// </summary>
		byte[] SetWifiProfile(byte[] data);

		/// <summary>
		/// Sends a Wi-Fi certificate as an opaque byte payload and returns the raw byte response.
		/// </summary>
		byte[] SetWifiCertificate(byte[] data);

		/// <summary>
		/// Reads the dock public key as raw bytes.
		/// </summary>
		byte[] GetDockPublicKey();

		/// <summary>
		/// Reads a nonce from the dock as raw bytes.
		/// </summary>
		byte[] GetDockNonce();

		/// <summary>
		/// Reads session details as raw bytes.
		/// </summary>
		byte[] GetSessionDetails();

		/// <summary>
		/// Reads the remote management state as raw bytes.
		/// </summary>
		byte[] GetDockRemoteMgmtState();

		/// <summary>
		/// Reads the Wi-Fi status as raw bytes.
		/// </summary>
		byte[] GetDockWifiStatus();

		/// <summary>
		/// Reads RMA logs as raw bytes.
		/// </summary>
		byte[] GetRmaLogs();

		/// <summary>
		/// Returns the GetSalomonDockCount result as raw bytes.
		/// </summary>
		byte[] GetSalomonDockCount();

		/// <summary>
		/// Returns the GetK2DockCount result as raw bytes.
		/// </summary>
		byte[] GetK2DockCount();

		/// <summary>
		/// Sends a full remote management configuration as one byte payload and returns the raw
		/// byte response.
		/// </summary>
		byte[] SetRemoteMgmtFullConfig(byte[] config);

		/// <summary>
		/// Sends a nonce to the dock and returns the raw byte response.
		/// </summary>
		byte[] SetWmsNonce(byte[] nonce);

		/// <summary>
		/// Returns raw bytes, not a bool, despite the Is prefix. Callers must interpret the payload
		/// to learn whether an update is running.
		/// </summary>
		byte[] IsFwUpdateInProgress();
	}
}
