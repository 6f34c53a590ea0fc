using System;
using System.Diagnostics.CodeAnalysis;

namespace JalraRix.DPeM.Broker
{
	/// <summary>
	/// Describes a device for Wired Audio logical device
	/// </summary>
	[SuppressMessage("Blah", "CA1711: Identifiers should not have incorrect suffix", Justification = "We like the term Profile")]
	public interface ILogicalWiredAudio : ILogicalDevice3
    {
        /// <summary>
        /// Gets the audio device profile
        /// </summary>
		IDeviceProfileWiredAudio DeviceProfile { get; }

        /// <summary>
        /// Fired whenever the DeviceProfile property above changes
        /// </summary>
		event Action<IDeviceProfileWiredAudio> DeviceProfileAdded;

		/// <summary>
		/// Gets the Boolean value indicating whether this instance is iMicNS enabled.
		/// </summary>
		bool IsIMicNSEnabled { get; }

		/// <summary>
		/// Gets the Volume Adjustment Tone.
		/// </summary>
		int VolumeAdjustmentTone { get; }

		/// <summary>
		/// Gets a value indicating whether [mic mute sound enabled].
		/// </summary>
		bool IsMicMuteSoundEnabled { get; }

		/// <summary>
		/// Sets a flag whether to enable IMicNS.
		/// </summary>
		/// <param name="value">if set to <c>true</c> [value].</param>
		void SetIsIMicNSEnabled(bool value);

		/// <summary>
		/// Sets the Volume Adjustment Tone.
		/// </summary>
		/// <param name="value">The value.</param>
		void SetVolumeAdjustmentTone(int value);

		/// <summary>
		/// Sets a flag whether to enable MicMuteSound.
		/// </summary>
		/// <param name="value">if set to <c>true</c> [mic mute sound enabled].</param>
		void SetIsMicMuteSoundEnabled(bool value);

		#region Events

		/// <summary>
		/// Represents IsIMicNSEnabledChanged event.
		/// </summary>
		event Action<bool> IsIMicNSEnabledChanged;

		/// <summary>
		/// Represents VolumeAdjustmentToneChanged event.
		/// </summary>
		event Action<int> VolumeAdjustmentToneChanged;

		/// <summary>
		/// Represents IsMicMuteSoundEnabledChanged event.
		/// </summary>
		event Action<bool> IsMicMuteSoundEnabledChanged;

		/// <summary>
		/// Represents MuteStatusChanged event.
		/// </summary>
		event Action<ILogicalWiredAudio, bool> MuteStatusChanged;

		#endregion
		/// <summary>
		/// Gets a value indicating whether this instance is mute on
		/// </summary>
		bool MuteStatus { get; }

		/// <summary>
		/// Resets the settings to default.
		/// </summary>
		void ResetToDefault();

		/// <summary>
		/// Gets a value indicating whether this instance is device settings updated on device
		/// </summary>
		bool IsDirty { get; }

		/// <summary>
		/// Fires when there is update from device that the headset settings change was successfully
		/// updated on device.
		/// </summary>
		event Action<ILogicalWiredAudio, bool> IsDirtyChanged;
	}
}
