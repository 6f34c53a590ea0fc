using PelneVio.Common.Enums;

using System;

namespace JalraRix.DPeM.Broker
{
	/// <summary> 
	/// Describes a logical device
	/// </summary>
	public interface ILogicalDeviceHeadset : ILogicalDevice3
	{
		/// <summary>
		/// Gets the device handle identifier.
		/// </summary>
		int DeviceHandleId { get; }

		/// <summary>
		/// Gets a value indicating whether this instance is ready.
		/// </summary>
		bool IsReady { get; }

		/// <summary>
		/// Gets a value indicating whether this instance is dirty.
		/// </summary>
		bool IsDirty { get; }

		/// <summary>
		/// Indicates whether this device supports mic noise cancellation.
		/// </summary>
		bool IsMicNoiseCancellationSupported { get; }

		/// <summary>
		/// Indicates whether this device supports sidetone.
		/// </summary>
		bool IsSidetoneSupported { get; }

		/// <summary>
		/// Indicates whether this device supports busylight.
		/// </summary>
		bool IsBusyLightSupported { get; }

		/// <summary>
		/// Indicates whether this device supports voice guidance.
		/// </summary>
		bool IsVoiceGuidanceSupported { get; }

		/// <summary>
		/// Indicates whether this device supports Predefined EQ presets.
		/// </summary>
		bool IsPresetsSupported { get; }

		/// <summary>
		/// Indicates whether this device supports Custom EQ Settings.
		/// </summary>
		bool IsEqualizerSupported { get; }

		/// <summary>
		/// Indicates whether this device supports Connection Type.
		/// </summary>
		HeadsetConnectionType ConnectionType { get; }

		/// <summary>
		/// Indicate whether device supports ANC or not.
		/// </summary>
		bool IsANCSupported { get; }

		/// <summary>
		/// Indicate whether device supports Wear Detection or not.
		/// </summary>
		bool IsWearDetectionSupported { get; }

		/// <summary>
		/// Indicate whether device supports Wear Detection Sensitivity or not.
		/// </summary>
		bool IsWearDetectionSensitivitySupported { get; }

		/// <summary>
		/// Indicate whether device supports Pause Music in Wear Detection or not.
		/// </summary>
		bool IsWearDetectionPauseMusicSupported { get; }

		/// <summary>
		/// Indicate whether device supports Mute Microphone in Wear Detection or not.
		/// </summary>
		bool IsWearDetectionMuteMicSupported { get; }

		/// <summary>
		/// Indicate whether device supports Quick PauseUnpause in Wear Detection or not.
		/// </summary>
		bool IsWearDetectionQuickPauseSupported { get; }

		/// <summary>
		/// Indicate whether device supports Answering Calls in Wear Detection or not.
		/// </summary>
		bool IsWearDetectionAnswerCallsSupported { get; }

		/// <summary>
		/// Indicate whether device supports Noisy Environment Override or not.
		/// </summary>
		bool IsMicNCIncomingSupported { get; }

		/// <summary>
		/// Gets a value indicating whether this instance indicates mic noise cancellation enbaled or not.
		/// </summary>
		bool MicNoiseCancellation { get; }

		/// <summary>
		/// Gets a value indicating whether this instance indicates mic noise cancellation enbaled or not.
		/// </summary>
		bool MicNCIncoming { get; }

		/// <summary>
		/// Gets a value indicating whether indicates sidetone enbaled or not.
		/// </summary>
		bool Sidetone { get; }

		/// <summary>
		/// Gets a value indicating whether indicates Busy Light On
		/// </summary>
		bool BusyLight { get; }

		/// <summary>
		/// Gets a value indicating VoiceGuidance
		/// </summary>
		bool VoiceGuidance { get; }

		/// <summary>
		/// Gets a value indicating SelectedPreset
		/// </summary>
		int SelectedPreset { get; }

		/// <summary>
		/// Gets a value indicating SidetoneLevel
		/// </summary>
		int SidetoneLevel { get; }

		/// <summary>
		/// Gets a value indicating Mute ON/OFF Status on headset
		/// </summary>
		bool MuteStatus { get; }

		/// <summary>
		/// Gets a value indicating Band1Gain
		/// </summary>
		int Band1Gain { get; }

		/// <summary>
		/// Gets a value indicating Band2Gain
		/// </summary>
		int Band2Gain { get; }

		/// <summary>
		/// Gets a value indicating Band3Gain
		/// </summary>
		int Band3Gain { get; }

		/// <summary>
		/// Gets a value indicating Band4Gain
		/// </summary>
		int Band4Gain { get; }

		/// <summary>
		/// Gets a value indicating Band5Gain
		/// </summary>
		int Band5Gain { get; }

		/// <summary>
		/// Gets a value indicating ANC Mode of operation (off, on, transparency) using 0,1,2
		/// </summary>
		int AncMode { get; }

		/// <summary>
		/// Gets a value ANC Gain (0-10)
		/// </summary>
		int AncGain { get; }

		/// <summary>
		/// Gets a value indicating whether this instance is wear detection enabled.
		/// </summary>
		bool IsWearDetectionEnabled { get; }

		/// <summary>
		/// Gets a value indicating whether this instance is wear detection Pause Music enabled.
		/// </summary>
		bool IsWearDetectionPauseMusicEnabled { get; }

		/// <summary>
		/// Gets a value indicating whether this instance is wear detection Mute Mic enabled.
		/// </summary>
		bool IsWearDetectionMuteMicEnabled { get; }

		/// <summary>
		/// Gets the wear detection sensitivity.
		/// </summary>
		WearDetectionSensitivity WearDetectionSensitivity { get; }

		/// <summary>
		/// Gets the wear detection quick pause.
		/// </summary>
		WearDetectionQuickPause WearDetectionQuickPause { get; }

		/// <summary>
		/// Indicates whether [wear detection answer calls enabled].
		/// </summary>
		bool IsWearDetectionAnswerCallsEnabled { get; }

		/// <summary>
		/// Gets the serial number.
		/// </summary>
		string SerialNumber { get; }

		/// <summary>
		/// Gets the Boom Mic.
		/// </summary>
		bool IsBoomMicSupported { get; }

		/// <summary>
		/// Gets the Boom Mic.
		/// </summary>
		bool BoomMic { get; }

		/// <summary>
		/// Indicate whether device is connected or not.
		/// </summary>
		bool IsConnected { get; }

		/// <summary>
		/// Gets a value indicating whether more than one wired headset is connected at the same
		/// time. It is read-only; IsMultipleWiredHeadsetsConnectedChanged reports each change
		/// together with the new value.
		/// </summary>
		bool IsMultipleWiredHeadsetsConnected { get; }

		/// <summary>
		/// Called to set Boom Mic.
		/// </summary>
		void SetBoomMic(bool value);

		/// <summary>
		/// Called to set mic noise cancellation.
		/// </summary>
		void SetMicNoiseCancellation(bool value);

		/// <summary>
		/// Called to set sidetone.
		/// </summary>
		void SetSidetone(bool value);

		/// <summary>
		/// Called to set busylight.
		/// </summary>
		void SetBusyLight(bool value);

		/// <summary>
		/// Called to set voice guidance.
		/// </summary>
		void SetVoiceGuidance(bool value);

		/// <summary>
		/// Called to set selected preset.
		/// </summary>
		void SetSelectedPreset(int value);

		/// <summary>
		/// Called to set sidetone level.
		/// </summary>
		void SetSidetoneLevel(int value);

		/// <summary>
		/// Called to set Band1Gain.
		/// </summary>
		void SetBand1Gain(int value);

		/// <summary>
		/// Called to set Band2Gain.
		/// </summary>
		void SetBand2Gain(int value);

		/// <summary>
		/// Called to set Band3Gain.
		/// </summary>
		void SetBand3Gain(int value);

		/// <summary>
		/// Called to set Band4Gain.
		/// </summary>
		void SetBand4Gain(int value);

		/// <summary>
		/// Called to set Band5Gain.
		/// </summary>
		void SetBand5Gain(int value);

		/// <summary>
		/// Set ANC Mode (off, on, transparency)
		/// </summary>
		void SetAncMode(int value);

		/// <summary>
		/// Set ANC Gain (0-10)
		/// </summary>
		void SetAncGain(int value);

		/// <summary>
		/// Sets is wear detection enabled.
		/// </summary>
		/// <param name="value">if set to <c>true</c> [value].</param>
		void SetIsWearDetectionEnabled(bool value);

		/// <summary>
		/// Sets is wear detection Pause Music enabled.
		/// </summary>
		/// <param name="value">if set to <c>true</c> [value].</param>
		void SetIsWearDetectionPauseMusicEnabled(bool value);

		/// <summary>
		/// Sets is wear detection Mute Mic enabled.
		/// </summary>
		/// <param name="value">if set to <c>true</c> [value].</param>
		void SetIsWearDetectionMuteMicEnabled(bool value);

		/// <summary>
		/// Sets the wear detection sensitivity.
		/// </summary>
		void SetWearDetectionSensitivity(WearDetectionSensitivity value);

		/// <summary>
		/// Sets the wear detection quick pause.
		/// </summary>
		void SetWearDetectionQuickPause(WearDetectionQuickPause value);

		/// <summary>
		/// Sets is wear detection answer calls enabled.
		/// </summary>
		/// <param name="value">if set to <c>true</c> [value].</param>
		void SetIsWearDetectionAnswerCallsEnabled(bool value);

		/// <summary>
		/// Sets is Mic NC incoming enabled.
		/// </summary>
		/// <param name="value">if set to <c>true</c> [value].</param>
		void SetMicNCIncoming(bool value);

		/// <summary>
		/// Performs a factory reset.
		/// </summary>
		void FactoryReset();

		/// <summary>
		/// Represents ILogicalDeviceHeadset Event ReadyRead
		/// </summary>
		event Action<ILogicalDeviceHeadset, bool> IsReadyChanged;

		/// <summary>
		/// Represents ILogicalDeviceHeadset Dirty Event
		/// </summary>
		event Action<ILogicalDeviceHeadset, bool> IsDirtyChanged;

		/// <summary>
		/// Represents ILogicalDeviceHeadset Event noise canceling changed
		/// </summary>
		event Action<ILogicalDeviceHeadset, bool> MicNoiseCancellationChanged;

		/// <summary>
		/// Represents ILogicalDeviceHeadset Event MicNC incoming changed
		/// </summary>
		event Action<ILogicalDeviceHeadset, bool> MicNCIncomingChanged;

		/// <summary>
		/// Represents ILogicalDeviceHeadset Event Sidetone
		/// </summary>
		event Action<ILogicalDeviceHeadset, bool> SidetoneChanged;

		/// <summary>
		/// Represents ILogicalDeviceHeadset Event BusyLight Status
		/// </summary>
		event Action<ILogicalDeviceHeadset, bool> BusyLightChanged;

		/// <summary>
		/// Represents ILogicalDeviceHeadset Event Voice Guidance Status
		/// </summary>
		event Action<ILogicalDeviceHeadset, bool> VoiceGuidanceChanged;

		/// <summary>
		/// Represents ILogicalDeviceHeadset selected preset
		/// </summary>
		event Action<ILogicalDeviceHeadset, int> SelectedPresetChanged;

		/// <summary>
		/// Represents ILogicalDeviceHeadset Event SidetoneLevel
		/// </summary>
		event Action<ILogicalDeviceHeadset, int> SidetoneLevelChanged;

		/// <summary>
		/// Represents Mute State ON/OFF
		/// </summary>
		event Action<ILogicalDeviceHeadset, bool> MuteStatusChanged;

		/// <summary>
		/// Represents ILogicalDeviceHeadset Event Band1Gain
		/// </summary>
		event Action<ILogicalDeviceHeadset, int> Band1GainChanged;

		/// <summary>
		/// Represents ILogicalDeviceHeadset Event Band2Gain
		/// </summary>
		event Action<ILogicalDeviceHeadset, int> Band2GainChanged;

		/// <summary>
		/// Represents ILogicalDeviceHeadset Event Band3Gain
		/// </summary>
		event Action<ILogicalDeviceHeadset, int> Band3GainChanged;

		/// <summary>
		/// Represents ILogicalDeviceHeadset Event Band4Gain
		/// </summary>
		event Action<ILogicalDeviceHeadset, int> Band4GainChanged;

		/// <summary>
		/// Represents ILogicalDeviceHeadset Event Band5Gain
		/// </summary>
		event Action<ILogicalDeviceHeadset, int> Band5GainChanged;

		/// <summary>
		/// Represents ILogicalDeviceHeadset Event ANC Mode
		/// </summary>
		event Action<ILogicalDeviceHeadset, int> AncModeChanged;

		/// <summary>
		/// Represents ILogicalDeviceHeadset Event ANC Gain
		/// </summary>
		event Action<ILogicalDeviceHeadset, int> AncGainChanged;

		/// <summary>
		/// Represents ILogicalDeviceHeadset Event when there is any change in wear detection enabled status.
		/// </summary>
		event Action<ILogicalDeviceHeadset, bool> IsWearDetectionEnabledChanged;

		/// <summary>
		/// Represents ILogicalDeviceHeadset Event when there is any change in wear detection Pause Music enabled status.
		/// </summary>
		event Action<ILogicalDeviceHeadset, bool> IsWearDetectionPauseMusicEnabledChanged;

		/// <summary>
		/// Represents ILogicalDeviceHeadset Event when there is any change in wear detection Mute Mic enabled status.
		/// </summary>
		event Action<ILogicalDeviceHeadset, bool> IsWearDetectionMuteMicEnabledChanged;

		/// <summary>
		/// Represents ILogicalDeviceHeadset Event when there is any change in wear detection sensitivity.
		/// </summary>
		event Action<ILogicalDeviceHeadset, WearDetectionSensitivity> WearDetectionSensitivityChanged;

		/// <summary>
		/// Represents ILogicalDeviceHeadset Event when there is any change in wear detection quick pause.
		/// </summary>
		event Action<ILogicalDeviceHeadset, WearDetectionQuickPause> WearDetectionQuickPauseChanged;

		/// <summary>
		/// Represents ILogicalDeviceHeadset Event when there is any change in wear detection answer calls enabled status.
		/// </summary>
		event Action<ILogicalDeviceHeadset, bool> IsWearDetectionAnswerCallsEnabledChanged;

		/// <summary>
		/// Represents ILogicalDeviceHeadset Event Boom Mic
		/// </summary>
		event Action<ILogicalDeviceHeadset, bool> BoomMicChanged;

		/// <summary>
		/// Represents ILogicalDeviceHeadset Event Boom Mic is supported
		/// </summary>
		event Action<ILogicalDeviceHeadset, bool> IsBoomMicSupportedChanged;

		/// <summary>
		/// Represents ILogicalDeviceHeadset Event when serial number is changed.
		/// </summary>
		event Action<ILogicalDeviceHeadset, string> SerialNumberChanged;

		/// <summary>
		/// Represents ILogicalDeviceHeadset Event when device connection is changed.
		/// </summary>
		event Action<ILogicalDeviceHeadset, bool> IsConnectedChanged;

		/// <summary>
		/// Fired whenever IsMultipleWiredHeadsetsConnected changes. The bool carries the new value,
		/// so handlers need not read the property again.
		/// </summary>
		event Action<ILogicalDeviceHeadset, bool> IsMultipleWiredHeadsetsConnectedChanged;

		/// <summary>
		/// Represents ILogicalDeviceHeadset Event when device handle identifier is changed.
		/// </summary>
		event Action<ILogicalDeviceHeadset, int> DeviceHandleIdChanged;

		/// <summary>
		/// Serial Number for the Charging Case.
		/// </summary>
		string SerialNumberCase { get; }

		/// <summary>
		/// Firmware Version for the Charging Case.
		/// </summary>
		uint FirmwareVersionCase { get; }

		/// <summary>
		/// Battery Level for left bud
		/// </summary>
		int BatteryLevelLeft { get; }

		/// <summary>
		/// Battery Level for right bud
		/// </summary>
		int BatteryLevelRight { get; }

		/// <summary>
		/// Battery Level for case
		/// </summary>
		int BatteryLevelCase { get; }

		/// <summary>
		/// Battery Status for left bud
		/// </summary>
		BatteryStatus BatteryStatusLeft { get; }

		/// <summary>
		/// Battery Status for right bud
		/// </summary>
		BatteryStatus BatteryStatusRight { get; }

		/// <summary>
		/// Battery Status for case
		/// </summary>
		BatteryStatus BatteryStatusCase { get; }

		/// <summary>
		/// Is Auto power off enabled
		/// </summary>
		bool IsAutoPowerOffEnabled { get; }

		/// <summary>
		/// Auto Power off
		/// </summary>
		int AutoPowerOffInterval { get; }

		/// <summary>
		/// Gesture Actions
		/// </summary>
		byte[] GetGestureControlAssignedActions();

		/// <summary>
		/// Get Gesture Control Supported Actions
		/// </summary>
		byte[] GetGestureControlSupportedActions();

		/// <summary>
		/// Set Gesture Control Assigned Actions
		/// </summary>
		void SetGestureControlAssignedAction(byte[] data);

		/// <summary> 
		/// Set the auto power off state when idle
		/// </summary>
		/// <param name="value">To set the value</param>
		void SetIsAutoPowerOffEnabled(bool value);

		/// <summary>
		/// Set the auto power off setting when idle
		/// </summary>
		/// <param name="minutes">Auto power off setting</param>
		void SetAutoPowerOffInterval(int minutes);

		/// <summary>
		/// Indicates left bud is connected
		/// </summary>
		bool IsConnectedLeft { get; }

		/// <summary>
		/// Indicates right bud is connected
		/// </summary>
		bool IsConnectedRight { get; }

		/// <summary>
		/// Indicate whether device supports Auto Power Off
		/// </summary>
		bool IsAutoPowerOffSupported { get; }

		/// <summary>
		/// Indicate whether Gesture Control settings are dirty
		/// </summary>
		bool IsGestureControlDirty { get; }

		/// <summary>
		/// Indicate whether Gesture Control settings are dirty
		/// </summary>
		bool IsGestureControlDirtyLeft { get; }
		
		/// <summary>
		/// Indicate whether Gesture Control settings are dirty
		/// </summary>
		bool IsGestureControlDirtyRight { get; }

		/// <summary>
		/// Resets the gesture control action.
		/// </summary>
		void ResetGestureControlActions();

		/// <summary>
		/// Resets the left gesture control action.
		/// </summary>
		void ResetGestureControlActionsLeft();

		/// <summary>
		/// Resets the right gesture control action.
		/// </summary>
		void ResetGestureControlActionsRight();

		/// <summary>
		/// Represents Case serial number changed.
		/// </summary>
		event Action<ILogicalDeviceHeadset, string> SerialNumberCaseChanged;

		/// <summary>
		/// Represents Case firmware version changed.
		/// </summary>
		event Action<ILogicalDeviceHeadset, uint> FirmwareVersionCaseChanged;

		/// <summary>
		/// Represents Left bud battery level changed.
		/// </summary>
		event Action<ILogicalDeviceHeadset, int> BatteryLevelLeftChanged;

		/// <summary>
		/// Represents Right bud battery level changed.
		/// </summary>
		event Action<ILogicalDeviceHeadset, int> BatteryLevelRightChanged;

		/// <summary>
		/// Represents Case battery level changed.
		/// </summary>
		event Action<ILogicalDeviceHeadset, int> BatteryLevelCaseChanged;

		/// <summary>
		/// Represents Left bud battery changed.
		/// </summary>
		event Action<ILogicalDeviceHeadset, BatteryStatus> BatteryStatusLeftChanged;

		/// <summary>
		/// Represents Right bud battery changed.
		/// </summary>
		event Action<ILogicalDeviceHeadset, BatteryStatus> BatteryStatusRightChanged;

		/// <summary>
		/// Represents Case battery changed.
		/// </summary>
		event Action<ILogicalDeviceHeadset, BatteryStatus> BatteryStatusCaseChanged;

		/// <summary>
		/// Represents Auto power off enabled status changed.
		/// </summary>
		event Action<ILogicalDeviceHeadset, bool> IsAutoPowerOffEnabledChanged;

		/// <summary>
		/// Represents Auto power off state when idle.
		/// </summary>
		event Action<ILogicalDeviceHeadset, int> AutoPowerOffIntervalChanged;

		/// <summary>
		/// Represents Gesture Action Net changed.
		/// </summary>
		event Action<ILogicalDeviceHeadset, byte[]> GestureControlAssignedActionChanged;

		/// <summary>
		/// Represents Left bud connected status changed.
		/// </summary>
		event Action<ILogicalDeviceHeadset, bool> IsConnectedLeftChanged;

		/// <summary>
		/// Represents Right bud battery connected changed.
		/// </summary>
		event Action<ILogicalDeviceHeadset, bool> IsConnectedRightChanged;

		/// <summary>
		/// Represents Auto Power Off Supported status changed.
		/// </summary>
		event Action<ILogicalDeviceHeadset, bool> IsAutoPowerOffSupportedChanged;

		/// <summary>
		/// Represents Gesture Control Dirty changed.
		/// </summary>
		event Action<ILogicalDeviceHeadset, bool> IsGestureControlDirtyChanged;

		/// <summary>
		/// Represents Left bud Gesture Control Dirty changed.
		/// </summary>
		event Action<ILogicalDeviceHeadset, bool> IsGestureControlDirtyLeftChanged;
		
		/// <summary>
		/// Represents Right bud Gesture Control Dirty changed.
		/// </summary>
		event Action<ILogicalDeviceHeadset, bool> IsGestureControlDirtyRightChanged;
	}
}
