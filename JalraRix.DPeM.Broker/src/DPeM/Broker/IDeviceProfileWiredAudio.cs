using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace JalraRix.DPeM.Broker
{
	/// <summary>
	/// Describes a device profile for a wired audio device
    /// </summary>
	[SuppressMessage("Blah", "CA1711: Identifiers should not have incorrect suffix", Justification = "We like the term Profile")]
	public interface IDeviceProfileWiredAudio
	{
        /// <summary>
        /// Gets the default preset for this profile
        /// </summary>
		IWiredAudioPreset DefaultPreset { get; }

		/// <summary>
		/// Gets the list of presets for this profile
		/// </summary>
		IList<IWiredAudioPreset> Presets { get; }

        /// <summary>
        /// Fired whenever option selected (current preset) in this profile changes
        /// </summary>
		event Action<string> CurrentSelectedPresetIdChanged;

		/// <summary>
		/// Gets the current selected preset's Id in this device profile
        /// </summary>
		string CurrentSelectedPresetId { get; }

		/// <summary>
		/// Sets the current selected preset
		/// </summary>
		/// <param name="presetId">The preset's Id to set as current</param>
		void SetCurrentSelectedPresetId(string presetId);

        /// <summary>
        /// Gets a Boolean indicating whether audio is supported or not
        /// </summary>
        bool IsAudioEqualizerSupported { get; }

        /// <summary>
        /// Gets a Boolean indicating whether bass is supported or not
        /// </summary>
        bool IsBassEqualizerSupported { get; }

        /// <summary>
        /// Gets a Boolean indicating whether mid range is supported or not
        /// </summary>
        bool IsMidRangeEqualizerSupported { get; }

        /// <summary>
        /// Gets a Boolean indicating whether treble is supported or not
        /// </summary>
        bool IsTrebleEqualizerSupported { get; }

        /// <summary>
        /// Gets the bass equalizer min.
        /// </summary>
        int BassEqualizerMin { get; }

        /// <summary>
        /// Gets the bass equalizer max.
        /// </summary>
        int BassEqualizerMax { get; }

        /// <summary>
        /// Gets the bass equalizer stepping delta.
        /// </summary>
        int BassEqualizerSteppingDelta { get; }

        /// <summary>
        /// Gets the mid-range equalizer minimum.
        /// </summary>
        int MidRangeEqualizerMin { get; }

        /// <summary>
        /// Gets the mid-range equalizer maximum.
        /// </summary>
        int MidRangeEqualizerMax { get; }

        /// <summary>
        /// Gets the mid-range equalizer stepping delta.
        /// </summary>
        int MidRangeEqualizerSteppingDelta { get; }

        /// <summary>
        /// Gets the treble equalizer minimum.
        /// </summary>
        int TrebleEqualizerMin { get; }

        /// <summary>
        /// Gets the treble equalizer maximum.
        /// </summary>
        int TrebleEqualizerMax { get; }

        /// <summary>
        /// Gets the treble equalizer stepping delta.
        /// </summary>
        int TrebleEqualizerSteppingDelta { get; }

        /// <summary>
        /// Gets the Boolean value indicating IMicNS support for this device.
        /// </summary>
        bool IsIMicNSSupported { get; }

        /// <summary>
        /// Gets the Boolean value indicating Volume Adjustment Tone support for this device.
        /// </summary>
        bool IsVolumeAdjustmentToneSupported { get; }

        /// <summary>
        /// Gets the Boolean value indicating Mic Mute Sound support for this device.
        /// </summary>
        bool IsMicMuteSoundSupported { get; }

        /// <summary>
        /// Sets the equalizer properties in bulk mode.
        /// </summary>
        /// <param name="properties">The properties.</param>
        void SetEqualizerProperties(WiredAudioPresetEQArgs properties);
	}
}
