using PelneVio.Common.Enums;

using System;
using System.Diagnostics.CodeAnalysis;

namespace JalraRix.DPeM.Broker
{
	/// <summary>
	/// Describes represents a physical audio device dongle.
	/// </summary>
	[SuppressMessage("Blah", "CA1711: Identifiers should not have incorrect suffix", Justification = "We like the term Audio")]
	public interface IPhysicalAudioDeviceDongle : IPhysicalDevice
	{
		/// <summary>
		/// Gets PairingStatus.
		/// </summary>
		AudioDonglePairingStatus PairingStatus { get; }

		/// <summary>
		/// Gets Max Pairing Slots.
		/// </summary>
		int MaxPairingSlots { get; }

		/// <summary>
		/// Gets paired devices count.
		/// </summary>
		int PairedDeviceCount { get; }

		/// <summary>
		/// Gets true if device dongle management is supported.
		/// </summary>
		bool IsDongleMgmtSupported { get; }

		/// <summary>
		/// Fired whenever PairingStatus property above changes
		/// </summary>
		event Action<IPhysicalAudioDeviceDongle, AudioDonglePairingStatus> PairingStatusChanged;

		/// <summary>
		/// Fired whenever PairedDeviceCount property above changes
		/// </summary>
		event Action<IPhysicalAudioDeviceDongle, int> PairedDeviceCountChanged;

		/// <summary>
		/// Fired whenever IsDongleMgmtSupported property above changes
		/// </summary>
		event Action<IPhysicalAudioDeviceDongle, bool> IsDongleMgmtSupportedChanged;

		/// <summary>
		/// Gets the ActiveDeviceId.
		/// </summary>
		Guid ActiveDeviceId { get; }

		/// <summary>
		/// Fired whenever ActiveDeviceId property above changes
		/// </summary>
		event Action<IPhysicalAudioDeviceDongle, Guid> ActiveDeviceIdChanged;

		/// <summary>
		/// Starts pairing process.
		/// </summary>
		void StartPairing();

		/// <summary>
		/// Stops pairing process.
		/// </summary>
		void StopPairing();

		/// <summary>
		/// Unpairs device with given devicePPID
		/// </summary>
		/// <param name="logicalDeviceId">The PPID.</param>
		void UnPair(string logicalDeviceId);

		/// <summary>
		/// Sets the ActiveDeviceId.
		/// </summary>
		/// <param name="id">The identifier.</param>
		void SetActiveDeviceId(Guid id);
	}
}
