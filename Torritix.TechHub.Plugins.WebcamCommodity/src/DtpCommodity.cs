using System.Text.Json.Serialization;
using JalraRix.DPeM.Broker;

namespace Torritix.TechHub.Plugins
{
    /// <summary>
    /// Names of the webcam commodity's items and events.
    /// </summary>
    public static class DtpCommodity
    {
        public static class Peripheral
        {
            public const string ItemNamePrefix = "TorritixPeripheral";

            public static class EventName
            {
                public const string Connected = nameof(Connected);
                public const string Disconnected = nameof(Disconnected);
                public const string PeripheralServiceStatusChanged = nameof(PeripheralServiceStatusChanged);
                public const string DeviceNameChanged = nameof(DeviceNameChanged);
                public const string FirmwareVersionChanged = nameof(FirmwareVersionChanged);
                public const string SerialNumberChanged = nameof(SerialNumberChanged);
                public const string CurrentSelectedPresetIdChanged = nameof(CurrentSelectedPresetIdChanged);
                public const string CustomPresetAdded = nameof(CustomPresetAdded);
                public const string CustomPresetRemoved = nameof(CustomPresetRemoved);
                public const string CurrentSelectedResolutionChanged = nameof(CurrentSelectedResolutionChanged);
                public const string SupportedResolutionsChanged = nameof(SupportedResolutionsChanged);
                public const string IsAllSupportedResolutionsFoundChanged = nameof(IsAllSupportedResolutionsFoundChanged);
                public const string IsWindowsHelloCapabilityVerifiedChanged = nameof(IsWindowsHelloCapabilityVerifiedChanged);
                public const string IsMicEnumerationOnChanged = nameof(IsMicEnumerationOnChanged);
                public const string PriorityChanged = nameof(PriorityChanged);
                public const string IsFocusOnChanged = nameof(IsFocusOnChanged);
                public const string FocusChanged = nameof(FocusChanged);
                public const string PanChanged = nameof(PanChanged);
                public const string TiltChanged = nameof(TiltChanged);
                public const string ZoomChanged = nameof(ZoomChanged);
                public const string BrightnessChanged = nameof(BrightnessChanged);
                public const string ContrastChanged = nameof(ContrastChanged);
                public const string AntiFlickerChanged = nameof(AntiFlickerChanged);
                public const string SaturationChanged = nameof(SaturationChanged);
                public const string SharpnessChanged = nameof(SharpnessChanged);
                public const string IsAutoWhiteBalanceOnChanged = nameof(IsAutoWhiteBalanceOnChanged);
                public const string AutoWhiteBalanceChanged = nameof(AutoWhiteBalanceChanged);
                public const string IsAutoFramingOnChanged = nameof(IsAutoFramingOnChanged);
                public const string AutoFramingSensitivityChanged = nameof(AutoFramingSensitivityChanged);
                public const string AutoFramingFrameSizeChanged = nameof(AutoFramingFrameSizeChanged);
                public const string IsAutoFramingTransitionOnChanged = nameof(IsAutoFramingTransitionOnChanged);
                public const string FieldOfViewChanged = nameof(FieldOfViewChanged);
                public const string IsHDROnChanged = nameof(IsHDROnChanged);
                public const string BgBlurChanged = nameof(BgBlurChanged);
                public const string IsBgBlurOnChanged = nameof(IsBgBlurOnChanged);
            }
        }
    }

    public enum PeripheralType
    {
        Webcam
    }

    /// <summary>
    /// A webcam resolution as clients read and set it: "1920x1080" and its frame rates as text.
    /// </summary>
    public class WebcamResolutionDTO
    {
        [JsonPropertyName("resolution")]
        public string Resolution { get; set; }

        [JsonPropertyName("fps")]
        public IList<string> FPS { get; set; }

        [JsonConstructor]
        public WebcamResolutionDTO()
        {
        }

        public WebcamResolutionDTO(SupportedResolution resolution)
        {
            Resolution = $"{resolution.Width}x{resolution.Height}";
            FPS = resolution.FpsModels.Select(f => f.MaxFrameRate.ToString()).ToList();
        }

        public WebcamResolutionDTO(SupportedResolution resolution, SupportedFps fps)
        {
            Resolution = $"{resolution.Width}x{resolution.Height}";
            FPS = new List<string> { fps.MaxFrameRate.ToString() };
        }
    }
}
