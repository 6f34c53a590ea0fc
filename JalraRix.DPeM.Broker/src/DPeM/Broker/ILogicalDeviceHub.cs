using System;
using System.Diagnostics.CodeAnalysis;

namespace JalraRix.DPeM.Broker
{
	/// <summary>
	/// Describes a device for Hub logical device
    /// </summary>
	[SuppressMessage("Blah", "CA1711: Identifiers should not have incorrect suffix", Justification = "We like the term Profile")]
	public interface ILogicalDeviceHub : ILogicalDevice3
	{
		/// <summary>
		/// Gets the Hub Data
		/// </summary>
		byte[] GetData();

		/// <summary>
		/// Gets the Hub BHub Count
		/// </summary>
		byte[] GetCount();

		/// <summary>
		/// Gets the Hub BHub PPID
		/// </summary>
		byte[] GetPPID();

		/// <summary>
		/// Gets the hub type as raw bytes. All Get members below return an undecoded byte response,
		/// whose layout is set by the implementation.
		/// </summary>
		byte[] GetHubType();

		/// <summary>
		/// Gets the API library version as raw bytes.
		/// </summary>
		byte[] GetAPILibVersion();

		/// <summary>
		/// Gets the package firmware version as raw bytes.
		/// </summary>
		byte[] GetPKGFWVersion();

		/// <summary>
		/// Gets the hub mode as raw bytes.
		/// </summary>
		byte[] GetMode();

		/// <summary>
		/// Gets the service tag as raw bytes.
		/// </summary>
		byte[] GetServiceTag();

		/// <summary>
		/// Gets the serial number as raw bytes.
		/// </summary>
		byte[] GetSerialNumber();

		/// <summary>
		/// Gets the MAC address as raw bytes.
		/// </summary>
		byte[] GetMacAddress();

		/// <summary>
		/// Gets the board ID as raw bytes.
		/// </summary>
		byte[] GetBoardID();

		/// <summary>
		/// Gets the monitor count as raw bytes.
		/// </summary>
		byte[] GetMonitorCount();

		/// <summary>
		/// Gets the USB device count as raw bytes; USBDeviceCount exposes the same count as an int.
		/// </summary>
		byte[] GetUSBDeviceCount();

		/// <summary>
		/// Asks the hub to reboot and returns the raw byte response.
		/// </summary>
		byte[] SetReboot();

		/// <summary>
		/// Gets port information as raw bytes; PortInfoCallbackSettingsChanged pushes updates.
		/// </summary>
		byte[] GetPortsInfo();

		/// <summary>
		/// Gets power information as raw bytes.
		/// </summary>
		byte[] GetPower();

		/// <summary>
		/// Gets error information as raw bytes; ErrorCallbackSettingsChanged pushes updates.
		/// </summary>
		byte[] GetError();

		/// <summary>
		/// Gets the marketing name as raw bytes, not as a string.
		/// </summary>
		byte[] GetMarketingName();

		/// <summary>
		/// Gets the USB Device Count
		/// </summary>
		int USBDeviceCount { get; }

		/// <summary>
		/// Represents ILogicalDevice Hub Port Info Call back settings
		/// </summary>
		event Action<ILogicalDeviceHub, byte[]> PortInfoCallbackSettingsChanged;

		/// <summary>
		/// Represents ILogicalDevice Hub Error Call back settings
		/// </summary>
		event Action<ILogicalDeviceHub, byte[]> ErrorCallbackSettingsChanged;

		/// <summary>
		/// Represents ILogicalDevice Hub USB Device Count
		/// </summary>
		event Action<ILogicalDeviceHub, int> USBDeviceCountChanged;
	}
}
