using System;
using System.Diagnostics.CodeAnalysis;

namespace JalraRix.DPeM.Broker
{
	/// <summary>
	/// Describes a device for Pen logical device
	/// </summary>
	[SuppressMessage("Blah", "CA1711: Identifiers should not have incorrect suffix", Justification = "We like the term Profile")]
	public interface ILogicalDevicePen : ILogicalDevice3
	{
		/// <summary>
		/// Gets a value indicating whether this instance is BLE.
		/// </summary>
		bool IsBLE { get; }

		/// <summary>
		/// Gets or sets the tip sensitivity.
		/// </summary>
		int TipSensitivity { get; set; }

		/// <summary>
		/// Gets the tip sensitivity values.
		/// </summary>
		byte[] TipSensitivityValues { get; }

		/// <summary>
		/// Gets or sets the tilt sensitivity.
		/// </summary>
		int TiltSensitivity { get; set; }

		/// <summary>
		/// Gets the tilt sensitivity values.
		/// </summary>
		byte[] TiltSensitivityValues { get; }

		/// <summary>
		/// Gets or sets the eraser single press setting.
		/// </summary>
		byte[] EraserSinglePressSetting { get; set; }

		/// <summary>
		/// Gets the eraser single press setting values.
		/// </summary>
		byte[] EraserSinglePressValues { get; }

		/// <summary>
		/// Gets or sets the eraser double press setting.
		/// </summary>
		byte[] EraserDoublePressSetting { get; set; }

		/// <summary>
		/// Gets the eraser double press values.
		/// </summary>
		byte[] EraserDoublePressValues { get; }

		/// <summary>
		/// Gets or sets the eraser long press setting.
		/// </summary>
		byte[] EraserLongPressSetting { get; set; }

		/// <summary>
		/// Gets the eraser long press values.
		/// </summary>
		byte[] EraserLongPressValues { get; }

		/// <summary>
		/// Gets or sets the side top switch single press action.
		/// </summary>
		byte[] SideTopSwitchSinglePressSetting { get; set; }

		/// <summary>
		/// Gets or sets the side bottom switch single press action.
		/// </summary>
		byte[] SideBottomSwitchSinglePressSetting { get; set; }

		/// <summary>
		/// Gets the side switch single press action values.
		/// </summary>
		byte[] SideSwitchSinglePressValues { get; }

		/// <summary>
		/// Gets or sets the menu single press setting.
		/// Used to get the user friendly data ,the output is structured like this: 
		/// Launchable app ID (first 2 byte) + whether it is installed or not (3rd and 4th byte)
		/// </summary>
		byte[] MenuSinglePressSetting { get; set; }

		/// <summary>
		/// Gets the menu single press values.
		/// </summary>
		byte[] MenuSinglePressValues { get; }

		/// <summary>
		/// Gets or sets the menu single press light pen settings. (Currently set to Not Supported)
		/// </summary>
		bool MenuCenterRightClickSetting { get; set; }

		/// <summary>
		/// Gets the software library values. This output is of sets of 4. 
		/// </summary>
		byte[] LaunchableAppValues { get; }

		/// <summary>
		/// Gets or sets if the SideTop Button is enable for Hover Click.
		/// </summary>
		/// <value>
		/// True or False, based on customer requirement.
		/// </value>
		bool IsSideTopButtonHoverClick { get; set; }

		/// <summary>
		/// Gets or sets  if the Bottom Top Button is enable for Hover Click.
		/// </summary>
		/// <value>
		/// True or False, based on customer requirement.
		/// </value>
		bool IsSideBottomButtonHoverClick { get; set; }

		/// <summary>
		/// Called when [pen setting changed].
		/// </summary>
		event Action<ILogicalDevicePen, string> PenSettingChanged;

		/// <summary>
		/// Starts the key capture.
		/// </summary>
		void StartKeyCapture();

		/// <summary>
		/// Finishes the key capture.
		/// </summary>
		void FinishKeyCapture();

		/// <summary>
		/// Gets the button configuration from the device.
		/// </summary>
		string KeyCaptureData { get; }

		/// <summary>
		/// Gets the progress text from the device.
		/// </summary>
		string KeyCaptureProgressData { get; }

		/// <summary>
		/// Used to signal to the client to when the device specifies that it is ready to start recording the button presses and the progress display to start
		/// </summary>
		event Action<ILogicalDevicePen> KeyCaptureStarted;

		/// <summary>
		/// Used to signal to the client to when the device specifies that it is done recording the button presses and all records are fetchable and queryable using the interface
		/// </summary>
		event Action<ILogicalDevicePen> KeyCaptureFinished;

		/// <summary>
		/// Used to signal to the client when there is a new string to show in the Technician's Menu as the client is polling.
		/// </summary>
		event Action<ILogicalDevicePen, string> KeyCaptureDataChanged;

		/// <summary>
		/// Used to signal to the client when there is a new string to show in the Display Settings UI view as the client is polling.
		/// </summary>
		event Action<ILogicalDevicePen, string> KeyCaptureProgressDataChanged;
	}
}
