using System;
using System.Diagnostics.CodeAnalysis;

using PelneVio.Common.Enums;

namespace JalraRix.DPeM.Broker
{
	/// <summary>
	/// Describes a logical device
    /// </summary>
	[SuppressMessage("Blah", "CA1711: Identifiers should not have incorrect suffix", Justification = "We like the term Profile")]
	public interface ILogicalDevice3 : ILogicalDevice2
	{
		/// <summary>
		/// Gets a value indicating the instance number.
		/// </summary>
		int InstanceNumber { get; }

		/// <summary>
		/// Gets a value indicating the instance ID.
		/// </summary>
		int InstanceId { get; }

		/// <summary>
		/// Gets a Boolean value indicating whether DPI value is supported or not
		/// </summary>
		bool IsDPIValueSupported { get; }

		/// <summary>
		/// Gets a Sets the DPI level.
		/// </summary>
		int DpiLevel { get; set; }

		/// <summary>
		/// Gets a Sets the DPI value.
		/// </summary>
		int DpiValue { get; set; }

		/// <summary>
		/// Gets the DPI level values.
		/// </summary>
		/// <value>
		/// The DPI level values.
		/// </value>
		string[] DpiLevelValues { get; }

		/// <summary>
		/// Gets Boolean indicator for DPI level change pending status
		/// </summary>
		bool IsDPILevelChangePending { get; }

		/// <summary>
		/// Gets Boolean indicator for DPI value change pending
		/// </summary>
		bool IsDPIValueChangePending { get; }

		/// <summary>
		/// Gets the minimum DPI value
		/// </summary>
		int DpiMin { get; }

		/// <summary>
		/// Gets the maximum DPI value
		/// </summary>
		int DpiMax { get; }

		/// <summary>
		/// Gets the DPI change granularity (step increase or decrease value)
		/// </summary>
		int DpiDelta { get; }

		/// <summary>
		/// Gets the paired host names.
		/// </summary>
		/// <value>
		/// The paired host names.
		/// </value>
		string[] PairedHostNames { get; set; }

		/// <summary>
		/// Indicates that touch scroll sensitivity level is supported for this device.
		/// </summary>
		bool IsTouchScrollSensitivitySupported { get; }

		/// <summary>
		/// Gets or sets the touch scroll sensitivity level.
		/// </summary>
		int TouchScrollSensitivityLevel { get; set; }

		/// <summary>
		/// Indicates that Report Rate is supported for this device.
		/// </summary>
		bool IsReportRateSupported { get; }

		/// <summary>
		/// Gets or sets the Report Rate.
		/// </summary>
		int ReportRate { get; set; }

		/// <summary>
		/// Gets the report rate values.
		/// </summary>
		/// <value>The report rate values.</value>
		string[] ReportRateValues { get; }

		/// <summary>
		/// Gets the report rate values pending status.
		/// </summary>
		/// <value>The report rate values pending status.</value>
		bool IsReportRateChangePending { get; }

		/// <summary>
		/// Gets the color code.
		/// </summary>
		int ColorCode { get; }

		/// <summary>
		/// Gets a value indicating whether illumination is supported.
		/// </summary>
		bool IsIlluminationSupported { get; }

		/// <summary>
		/// Gets or sets the back lighting controls.
		/// </summary>
		int BackLightingControls { get; set; }

		/// <summary>
		/// Gets or sets the back lighting level.
		/// </summary>
		int BackLightingLevel { get; set; }

		/// <summary>
		/// Used to indicate overall whether key press is enabled or not.
		/// </summary>
		bool IsCollaborationKeyEnable { get; }

		/// <summary>
		/// Used to indicate whether camera collab button is enabled or not.
		/// </summary>
		bool IsCollaborationCameraEnable { get; }

		/// <summary>
		/// Used to indicate whether screen share collab button is enabled or not.
		/// </summary>
		bool IsCollaborationScreenShareEnable { get; }

		/// <summary>
		/// Used to indicate whether chat collab button is enabled or not.
		/// </summary>
		bool IsCollaborationChatEnable { get; }

		/// <summary>
		/// Used to indicate whether mic collab button is enabled or not.
		/// </summary>
		bool IsCollaborationMicEnable { get; }

		/// <summary>
		/// Indicates that Blink is enabled for this device.
		/// </summary>
		bool IsCollaborationBlinkEffectEnable { get; }

		/// <summary>
		/// Indicates that whether double tap is enable or not.
		/// </summary>
		bool IsCollaborationDoubleTapEnable { get; }

		/// <summary>
		/// Indicates whether device supports Copilot Button or not.
		/// </summary>
		bool IsCopilotKeyPresent { get; }

		/// <summary>
		/// Sets enablement for key pressing of this collab key.
		/// </summary>
		/// <param name="newValue">if set to <c>true</c> [new value].</param>
		void SetCollaborationKeyEnable(bool newValue);

		/// <summary>
		/// Sets enablement for key pressing of this camera key.
		/// </summary>
		/// <param name="newValue">if set to <c>true</c> [new value].</param>
		void SetCollaborationCameraEnable(bool newValue);

		/// <summary>
		/// Sets enablement for key pressing of this screen share key.
		/// </summary>
		/// <param name="newValue">if set to <c>true</c> [new value].</param>
		void SetCollaborationScreenShareEnable(bool newValue);

		/// <summary>
		/// Sets enablement for key pressing of this chat key.
		/// </summary>
		/// <param name="newValue">if set to <c>true</c> [new value].</param>
		void SetCollaborationChatEnable(bool newValue);

		/// <summary>
		/// Sets enablement for key pressing of this mic key.
		/// </summary>
		/// <param name="newValue">if set to <c>true</c> [new value].</param>
		void SetCollaborationMicEnable(bool newValue);

		/// <summary>
		/// Sets to enable the collab blink effect.
		/// </summary>
		/// <param name="newValue">if set to <c>true</c> [new value].</param>
		void SetCollaborationBlinkEffectEnable(bool newValue);

		/// <summary>
		/// Sets enablement for double tap the collab key.
		/// </summary>
		/// <param name="newValue">if set to <c>true</c> [new value].</param>
		void SetCollaborationDoubleTapEnable(bool newValue);

		/// <summary>
		/// Event to notify Collab key support status.
		/// </summary>
		event Action<ILogicalDevice3, bool> IsCollaborationKeyEnableChanged;

		/// <summary>
		/// Event to notify Camera key support status.
		/// </summary>
		event Action<ILogicalDevice3, bool> IsCollaborationCameraEnableChanged;

		/// <summary>
		/// Event to notify Screen Share key support status.
		/// </summary>
		event Action<ILogicalDevice3, bool> IsCollaborationScreenShareEnableChanged;

		/// <summary>
		/// Event to notify Chat key support status.
		/// </summary>
		event Action<ILogicalDevice3, bool> IsCollaborationChatEnableChanged;

		/// <summary>
		/// Event to notify Mic key support status.
		/// </summary>
		event Action<ILogicalDevice3, bool> IsCollaborationMicEnableChanged;

		/// <summary>
		/// Event to notify collab blink effect support status.
		/// </summary>
		event Action<ILogicalDevice3, bool> IsCollaborationBlinkEffectEnableChanged;

		/// <summary>
		/// Event to notify double tap collab key support status.
		/// </summary>
		event Action<ILogicalDevice3, bool> IsCollaborationDoubleTapEnableChanged;

		/// <summary>
		/// Sets back lighting controls.
		/// </summary>
		/// <param name="newValue">The new value.</param>
		void SetBackLightingControls(int newValue);

		/// <summary>
		/// Sets back lighting level.
		/// </summary>
		/// <param name="newValue">The new value.</param>
		void SetBackLightingLevel(int newValue);

		/// <summary>
		/// Sets touch scroll sensitivity level
		/// </summary>
		/// <param name="newTouchScrollSensitivityLevel">The new touch scroll sensitivity level.</param>
		void SetTouchScrollSensitivityLevel(int newTouchScrollSensitivityLevel);

		/// <summary>
		/// Sets the DPI level.
		/// </summary>
		/// <param name="newDPILevel">The new DPI level.</param>
		void SetDPILevel(int newDPILevel);

		/// <summary>
		/// Sets the report rate.
		/// </summary>
		/// <param name="newReportRate">The new report rate.</param>
		void SetReportRate(int newReportRate);

		/// <summary>
		/// Event indicates that the DPI value has changed.
		/// </summary>
		event Action<ILogicalDevice3, int> DPIValueChanged;

		/// <summary>
		/// Indicates the touch scroll sensitivity level has changed
		/// </summary>
		event Action<ILogicalDevice3, int> TouchScrollSensitivityLevelChanged;

		/// <summary>
		/// Indicates back lighting control has changed.
		/// </summary>
		event Action<ILogicalDevice3, int> BackLightingControlsChanged;

		/// <summary>
		/// Indicates the brackLighting level has changed.
		/// </summary>
		event Action<ILogicalDevice3, int> BackLightingLevelChanged;

		/// <summary>
		/// Indicates the state of support for DPI level has changed
		/// </summary>
		event Action<ILogicalDevice3, bool> IsDPILevelSupportedChanged;

		/// <summary>
		/// Indicates the DPI minimum values has changed.
		/// </summary>
		event Action<ILogicalDevice3, int> DpiMinChanged;

		/// <summary>
		/// Indicates the DPI maximum values has changed.
		/// </summary>
		event Action<ILogicalDevice3, int> DpiMaxChanged;

		/// <summary>
		/// Indicates the DPI delta value has changed.
		/// </summary>
		event Action<ILogicalDevice3, int> DpiDeltaChanged;

		/// <summary>
		/// Indicates the paired name has changes
		/// </summary>
		event Action<ILogicalDevice3, int, string> PairedHostNameChanged;

		/// <summary>
		/// Indicates the Instance Number has changed.
		/// </summary>
		event Action<ILogicalDevice3, int> InstanceNumberChanged;

		/// <summary>
		/// Indicate the state of support for DPI value has changed
		/// </summary>
		event Action<ILogicalDevice3, bool> IsDPIValueSupportedChanged;

		/// <summary>
		/// Indicates the state of DPI level change pending has changed
		/// </summary>
		event Action<ILogicalDevice3, bool> IsDPILevelChangePendingChanged;

		/// <summary>
		/// Indicates the state of DPI Value change pending state has changed.
		/// </summary>
		event Action<ILogicalDevice3, bool> IsDPIValueChangePendingChanged;

		/// <summary>
		/// Indicates the report rate supported state has changed.
		/// </summary>
		event Action<ILogicalDevice3, bool> IsReportRateSupportedChanged;

		/// <summary>
		/// Indicates the report rate has changed.
		/// </summary>
		event Action<ILogicalDevice3, int> ReportRateChanged;

		/// <summary>
		/// Indicates the report rate change pending state has changed.
		/// </summary>
		event Action<ILogicalDevice3, bool> IsReportRateChangePendingChanged;

		/// <summary>
		/// Indicates the report rate values changed.
		/// </summary>
		event Action<ILogicalDevice3, string[]> ReportRateValuesChanged;

		/// <summary>
		/// Gets the primary mouse button
		/// </summary>
		MouseButton MousePrimaryButton { get; set; }

		/// <summary>
		/// Indicates primary mouse select changes
		/// </summary>
		event Action<ILogicalDevice3, MouseButton> MousePrimaryButtonChanged;

		/// <summary>
		/// Sets the primary mouse button
		/// </summary>
		void SetPrimaryMouseButton(MouseButton newMouseButton);
	}
}
