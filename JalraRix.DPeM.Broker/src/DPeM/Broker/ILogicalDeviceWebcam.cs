using System;
using System.Diagnostics.CodeAnalysis;

using PelneVio.Common.Enums;

namespace JalraRix.DPeM.Broker
{
	/// <summary>
	/// Describes a device for webcam logical device
	/// </summary>
	[SuppressMessage("Blah", "CA1711: Identifiers should not have incorrect suffix", Justification = "We like the term Profile")]
	public interface ILogicalDeviceWebcam : ILogicalDevice3
    {
        /// <summary>
        /// Gets the webcam device profile
        /// </summary>
		IDeviceProfileWebcam DeviceProfile { get; }

		/// <summary>
		/// Fired when a device profile is added, useful when device requires interrogation prior to initialization of profiles
		/// </summary>
		event Action<IDeviceProfileWebcam> DeviceProfileAdded;

		/// <summary>
		/// Gets the Symbolic Link of the device, useful for Redirection
		/// </summary>
		string DeviceSymbolicLink { get; }

		/// <summary>
		/// Gets ParentDevInstanceID
		/// </summary>
		string ParentDevInstanceId { get; }

		/// <summary>
		/// Indicates if ESI (Extended System Properties) is supported or not
		/// </summary>
		bool IsESISupported { get; }

		/// <summary>
		/// Used to get the supported FoV
		/// </summary>
		string[] FOVValues { get; }

		/// <summary>
		/// Int value that has all the supported values set
		/// </summary>
		int SupportedFeatures { get; }

		/// <summary>
		/// Int value that has all the supported values set
		/// </summary>
		int CurrentFeatures { get; }

		/// <summary>
		/// Used to get microphone enumeration support
		/// </summary>
		bool IsMicEnumerationSupported { get; }

		/// <summary>
		/// GEt microphone enumeration support
		/// </summary>
		bool IsMicEnumerationOn { get; }

		/// <summary>
		/// Get Windows Hello support state
		/// </summary>
		bool IsWindowsHelloSupported { get; }

		/// <summary>
		/// Get Windows Hello wUserPresenceTriggerState state
		/// </summary>
		bool HasWindowsHelloPowerConstraint { get; }

		/// <summary>
		/// Gets serial number
		/// </summary>
		string SerialNumber { get; }

		/// <summary>
		/// Method to SetIsMicEnumerationOn. 
		/// </summary>
		void SetIsMicEnumerationOn(bool newValue);

		/// <summary>
		/// Gets a Boolean value indicating whether FoV property is supported or not
		/// </summary>
		bool IsPropertyFOVSupported { get; }

		/// <summary>
		/// Gets a Boolean value indicating whether Auto Framing property is supported or not
		/// </summary>
		bool IsPropertyAutoFramingSupported { get; }

		/// <summary>
		/// Gets a Boolean value indicating whether Auto Framing property is supported or not
		/// </summary>
		bool IsPropertyAutoFramingTransitionSupported { get; }

		/// <summary>
		/// Gets a Boolean value indicating whether Auto Framing property is supported or not
		/// </summary>
		bool IsPropertyAutoFramingSensitivitySupported { get; }

		/// <summary>
		/// Gets a Boolean value indicating whether Auto Framing property is supported or not
		/// </summary>
		bool IsPropertyAutoFramingSizeSupported { get; }

		/// <summary>
		/// Gets a Boolean value indicating whether Zoom property is supported or not
		/// </summary>
		bool IsPropertyZoomSupported { get; }

		/// <summary>
		/// Gets a Boolean value indicating whether Focus property is supported or not
		/// </summary>
		bool IsPropertyFocusSupported { get; }

		/// <summary>
		/// Gets a Boolean value indicating whether Priority property is supported or not
		/// </summary>
		bool IsPropertyPrioritySupported { get; }

		/// <summary>
		/// Gets a Boolean value indicating whether HDR property is supported or not
		/// </summary>
		bool IsPropertyHDRSupported { get; }

		/// <summary>
		/// Gets a Boolean value indicating whether White Balance property is supported or not
		/// </summary>
		bool IsPropertyWhiteBalanceSupported { get; }

		/// <summary>
		/// Gets a Boolean value indicating whether Brightness property is supported or not
		/// </summary>
		bool IsPropertyBrightnessSupported { get; }

		/// <summary>
		/// Gets a Boolean value indicating whether Sharpness property is supported or not
		/// </summary>
		bool IsPropertySharpnessSupported { get; }

		/// <summary>
		/// Gets a Boolean value indicating whether Contrast property is supported or not
		/// </summary>
		bool IsPropertyContrastSupported { get; }

		/// <summary>
		/// Gets a Boolean value indicating whether Saturation property is supported or not
		/// </summary>
		bool IsPropertySaturationSupported { get; }

		/// <summary>
		/// Gets a Boolean value indicating whether Anti Flicker property is supported or not
		/// </summary>
		bool IsPropertyAntiFlickerSupported { get; }

		/// <summary>
		/// Gets a Boolean value indicating whether Tilt property is supported or not
		/// </summary>
		bool IsPropertyTiltSupported { get; }

		/// <summary>
		/// Gets a Boolean value indicating whether Pan property is supported or not
		/// </summary>
		bool IsPropertyPanSupported { get; }

		/// <summary>
		/// Gets a Boolean value indicating whether BgBlur property is supported or not
		/// </summary>
		bool IsPropertyBgBlurSupported { get; }

		/// <summary>
		/// Gets the Min value of the Zoom property
		/// </summary>
		int ZoomMin { get; }

		/// <summary>
		/// Gets the Max value of the Zoom property
		/// </summary>
		int ZoomMax { get; }

		/// <summary>
		/// Gets the SteppingDelta for the Zoom property
		/// </summary>
		int ZoomSteppingDelta { get; }

		/// <summary>
		/// Gets the Min value of the Focus property
		/// </summary>
		int FocusMin { get; }

		/// <summary>
		/// Gets the Max value of the Focus property
		/// </summary>
		int FocusMax { get; }

		/// <summary>
		/// Gets the SteppingDelta for the Focus property
		/// </summary>
		int FocusSteppingDelta { get; }

		/// <summary>
		/// Gets the Min value of the WhiteBalance property
		/// </summary>
		int WhiteBalanceMin { get; }

		/// <summary>
		/// Gets the Max value of the WhiteBalance property
		/// </summary>
		int WhiteBalanceMax { get; }

		/// <summary>
		/// Gets the SteppingDelta for the WhiteBalance property
		/// </summary>
		int WhiteBalanceSteppingDelta { get; }

		/// <summary>
		/// Gets the Min value of the Brightness property
		/// </summary>
		int BrightnessMin { get; }

		/// <summary>
		/// Gets the Max value of the Brightness property
		/// </summary>
		int BrightnessMax { get; }

		/// <summary>
		/// Gets the SteppingDelta for the Brightness property
		/// </summary>
		int BrightnessSteppingDelta { get; }

		/// <summary>
		/// Gets the Min value of the Sharpness property
		/// </summary>
		int SharpnessMin { get; }

		/// <summary>
		/// Gets the Max value of the Sharpness property
		/// </summary>
		int SharpnessMax { get; }

		/// <summary>
		/// Gets the SteppingDelta for the Sharpness property
		/// </summary>
		int SharpnessSteppingDelta { get; }

		/// <summary>
		/// Gets the Min value of the Contrast property
		/// </summary>
		int ContrastMin { get; }

		/// <summary>
		/// Gets the Max value of the Contrast property
		/// </summary>
		int ContrastMax { get; }

		/// <summary>
		/// Gets the SteppingDelta for the Contrast property
		/// </summary>
		int ContrastSteppingDelta { get; }

		/// <summary>
		/// Gets the Min value of the Saturation property
		/// </summary>
		int SaturationMin { get; }

		/// <summary>
		/// Gets the Max value of the Saturation property
		/// </summary>
		int SaturationMax { get; }

		/// <summary>
		/// Gets the SteppingDelta for the Saturation property
		/// </summary>
		int SaturationSteppingDelta { get; }

		/// <summary>
		/// Gets the Min value of the Tilt property
		/// </summary>
		int TiltMin { get; }

		/// <summary>
		/// Gets the Max value of the Tilt property
		/// </summary>
		int TiltMax { get; }

		/// <summary>
		/// Gets the SteppingDelta for the Tilt property
		/// </summary>
		int TiltSteppingDelta { get; }

		/// <summary>
		/// Gets the Min value of the Pan property
		/// </summary>
		int PanMin { get; }

		/// <summary>
		/// Gets the Max value of the Pan property
		/// </summary>
		int PanMax { get; }

		/// <summary>
		/// Gets the SteppingDelta for the Pan property
		/// </summary>
		int PanSteppingDelta { get; }

		/// <summary>
		/// Gets Priority
		/// </summary>
		int Priority { get; }

		/// <summary>
		/// Gets Focus On
		/// </summary>
		bool IsFocusOn { get; }

		/// <summary>
		/// Gets Focus
		/// </summary>
		int Focus { get; }

		/// <summary>
		/// Gets Pan in the range of -5 to 5
		/// </summary>
		int Pan { get; }

		/// <summary>
		/// Gets Tilt in the range of -5 to 5
		/// </summary>
		int Tilt { get; }

		/// <summary>
		/// Gets Zoom
		/// </summary>
		int Zoom { get; }

		/// <summary>
		/// Gets Brightness
		/// </summary>
		int Brightness { get; }

		/// <summary>
		/// Gets Contrast
		/// </summary>
		int Contrast { get; }

		/// <summary>
		/// Gets AntiFlicker
		/// </summary>
		int AntiFlicker { get; }

		/// <summary>
		/// Gets Saturation
		/// </summary>
		int Saturation { get; }

		/// <summary>
		/// Gets Sharpness
		/// </summary>
		int Sharpness { get; }

		/// <summary>
		/// Gets IsAutoWhiteBalanceOn status
		/// </summary>
		bool IsAutoWhiteBalanceOn { get; }

		/// <summary>
		/// Gets WhiteBalance
		/// </summary>
		int AutoWhiteBalance { get; }

		/// <summary>
		/// Gets IsAutoFramingOn status
		/// </summary>
		bool IsAutoFramingOn { get; }

		/// <summary>
		/// Gets AutoFramingSensitivity
		/// </summary>
		int AutoFramingSensitivity { get; }

		/// <summary>
		/// Gets AutoFramingFrameSize
		/// </summary>
		int AutoFramingFrameSize { get; }

		/// <summary>
		/// Gets IsAutoFramingTransitionOn status
		/// </summary>
		bool IsAutoFramingTransitionOn { get; }

		/// <summary>
		/// Gets FieldOfView in the range of -5 to 5.
		/// </summary>
		int FieldOfView { get; }

		/// <summary>
		/// Gets IsHDROn status
		/// </summary>
		bool IsHDROn { get; }

		/// <summary>
		/// Gets BgBlur
		/// </summary>
		int BgBlur { get; }

		/// <summary>
		/// Gets IsAutoBgBlurOn status
		/// </summary>
		bool IsBgBlurOn { get; }

		/// <summary>
		/// Method to SetBgBlur. 
		/// </summary>
		void SetBgBlur(int value);

		/// <summary>
		/// Method to SetIsBgBlurOn. 
		/// </summary>
		void SetIsBgBlurOn(bool value);

		/// <summary>
		/// Gets a property indicating all the possible resolutions this webcam supports.
		/// </summary>
		ISupportedResolutions SupportedResolutions { get; }

		/// <summary>
		/// Fired when supported resolutions are added, it is a compound event and signals when new resolution is added
		/// </summary>
		event Action<ILogicalDeviceWebcam, ISupportedResolutions> SupportedResolutionsAdded;

		/// <summary>
		/// Gets a property which when true, indicates that all the supported resolutions are already identified
		/// </summary>
		bool IsAllSupportedResolutionsFound { get; }

		/// <summary>
		/// Gets a Boolean value which when true, indicates that initial part containing Start of Windows Hello has been completed and we can poll for results
		/// </summary>
		bool IsWindowsHelloCapabilityVerified { get; }

		/// <summary>
		/// Sets the current selected resolution
		/// </summary>
		/// <param name="resolutionId">The resolution's Id to set as current</param>
		/// <param name="fpsId">The frame rate (FPS) Id to set as current</param>
		void SetCurrentSelectedResolution(string resolutionId, string fpsId);

		/// <summary>
		/// Fired whenever the IsAllSupportedResolutionsFound property above changes
		/// </summary>
		event Action<ILogicalDeviceWebcam, bool> IsAllSupportedResolutionsFoundChanged;

		/// <summary>
		/// Fired whenever the IsWindowsHelloCapabilityVerified property above changes
		/// </summary>
		event Action<ILogicalDeviceWebcam, bool> IsWindowsHelloCapabilityVerifiedChanged;

		/// <summary>
		/// Fired whenever the IsMicEnumerationOn property above changes
		/// </summary>
		event Action<ILogicalDeviceWebcam, bool> IsMicEnumerationOnChanged;

		/// <summary>
		/// Fired whenever the SerialNumber property above changes
		/// </summary>
		event Action<ILogicalDeviceWebcam, string> SerialNumberChanged;

		/// <summary>
		/// Fired whenever the Priority property above changes
		/// </summary>
		event Action<ILogicalDeviceWebcam, int> PriorityChanged;

		/// <summary>
		/// Fired whenever the Focus On property above changes
		/// </summary>
		event Action<ILogicalDeviceWebcam, bool> IsFocusOnChanged;

		/// <summary>
		/// Fired whenever the Focus property above changes
		/// </summary>
		event Action<ILogicalDeviceWebcam, int> FocusChanged;

		/// <summary>
		/// Fired whenever the Pan property above changes
		/// </summary>
		event Action<ILogicalDeviceWebcam, int> PanChanged;

		/// <summary>
		/// Fired whenever the Tilt property above changes
		/// </summary>
		event Action<ILogicalDeviceWebcam, int> TiltChanged;

		/// <summary>
		/// Fired whenever the Zoom property above changes
		/// </summary>
		event Action<ILogicalDeviceWebcam, int> ZoomChanged;

		/// <summary>
		/// Fired whenever the Brightness property above changes
		/// </summary>
		event Action<ILogicalDeviceWebcam, int> BrightnessChanged;

		/// <summary>
		/// Fired whenever the Contrast property above changes
		/// </summary>
		event Action<ILogicalDeviceWebcam, int> ContrastChanged;

		/// <summary>
		/// Fired whenever the AntiFlicker property above changes
		/// </summary>
		event Action<ILogicalDeviceWebcam, int> AntiFlickerChanged;

		/// <summary>
		/// Fired whenever the Saturation property above changes
		/// </summary>
		event Action<ILogicalDeviceWebcam, int> SaturationChanged;

		/// <summary>
		/// Fired whenever the Sharpness property above changes
		/// </summary>
		event Action<ILogicalDeviceWebcam, int> SharpnessChanged;

		/// <summary>
		/// Fired whenever the IsAutoWhiteBalanceOn property above changes
		/// </summary>
		event Action<ILogicalDeviceWebcam, bool> IsAutoWhiteBalanceOnChanged;

		/// <summary>
		/// Fired whenever the AutoWhiteBalance property above changes
		/// </summary>
		event Action<ILogicalDeviceWebcam, int> AutoWhiteBalanceChanged;

		/// <summary>
		/// Fired whenever the IsAutoFramingOn property above changes
		/// </summary>
		event Action<ILogicalDeviceWebcam, bool> IsAutoFramingOnChanged;

		/// <summary>
		/// Fired whenever the AutoFramingSensitivity property above changes
		/// </summary>
		event Action<ILogicalDeviceWebcam, int> AutoFramingSensitivityChanged;

		/// <summary>
		/// Fired whenever the AutoFramingFrameSize property above changes
		/// </summary>
		event Action<ILogicalDeviceWebcam, int> AutoFramingFrameSizeChanged;

		/// <summary>
		/// Fired whenever the AutoFramingTransitionOn property above changes
		/// </summary>
		event Action<ILogicalDeviceWebcam, bool> IsAutoFramingTransitionOnChanged;

		/// <summary>
		/// Fired whenever the FieldOfView property above changes
		/// </summary>
		event Action<ILogicalDeviceWebcam, int> FieldOfViewChanged;

		/// <summary>
		/// Fired whenever the IsHDROn property above changes
		/// </summary>
		event Action<ILogicalDeviceWebcam, bool> IsHDROnChanged;

		/// <summary>
		/// Fired whenever the BgBlur property above changes
		/// </summary>
		event Action<ILogicalDeviceWebcam, int> BgBlurChanged;

		/// <summary>
		/// Fired whenever the IsBgBlurOn property above changes
		/// </summary>
		event Action<ILogicalDeviceWebcam, bool> IsBgBlurOnChanged;
	}
}
