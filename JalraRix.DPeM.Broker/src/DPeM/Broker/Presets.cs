using System.Text.Json;
using PelneVio.Common;

namespace JalraRix.DPeM.Broker
{
    /// <summary>
    /// Request arguments for a webcam preset; a null member means "leave unchanged".
    /// </summary>
    public class WebcamPresetArgs
    {
        public string Name { get; set; }
        public string Description { get; set; }
        public WebcamPresetPropertiesArgs Properties { get; set; }
    }

    /// <summary>
    /// The camera controls of a webcam preset; a null member means "leave unchanged".
    /// </summary>
    public class WebcamPresetPropertiesArgs
    {
        public int? Priority { get; set; }
        public bool? IsFocusOn { get; set; }
        public int? Focus { get; set; }
        public int? Pan { get; set; }
        public int? Tilt { get; set; }
        public int? Zoom { get; set; }
        public int? Brightness { get; set; }
        public int? Contrast { get; set; }
        public int? AntiFlicker { get; set; }
        public int? Saturation { get; set; }
        public int? Sharpness { get; set; }
        public bool? IsAutoWhiteBalanceOn { get; set; }
        public int? AutoWhiteBalance { get; set; }
        public bool? IsAutoFramingOn { get; set; }
        public int? AutoFramingSensitivity { get; set; }
        public int? AutoFramingFrameSize { get; set; }
        public bool? IsAutoFramingTransitionOn { get; set; }
        public int? FieldOfView { get; set; }
        public bool? IsHDROn { get; set; }
    }

    /// <summary>
    /// A webcam preset built from its stored metadata; Update takes a newer copy of that metadata.
    /// </summary>
    internal class WebcamPreset : IWebcamPreset
    {
        public string Id { get; private set; }
        public bool IsCustomPreset { get; private set; }
        public WebcamPresetArgs Properties { get; private set; }

        public WebcamPreset(Metadata.Webcam.Preset preset)
        {
            Id = preset.Id;
            Update(preset);
        }

        public void Update(Metadata.Webcam.Preset preset)
        {
            IsCustomPreset = preset.IsCustomPreset;
            Properties = preset.Produce();
        }
    }

    /// <summary>
    /// Equalizer values of a wired audio preset; a null member means "leave unchanged".
    /// </summary>
    public class WiredAudioPresetEQArgs
    {
        public int? Bass { get; set; }
        public int? MidRange { get; set; }
        public int? Treble { get; set; }
    }

    internal class WiredAudioPresetEQ : IWiredAudioPresetEQ
    {
        public int? Bass { get; set; }
        public int? MidRange { get; set; }
        public int? Treble { get; set; }
        public event Action<int> BassChanged;
        public event Action<int> MidRangeChanged;
        public event Action<int> TrebleChanged;

        /// <summary>
        /// Takes each non-null value and raises the band's event when it differs from the held one.
        /// </summary>
        public void UpdateProperties(WiredAudioPresetEQArgs args)
        {
            if (args.Bass != null && args.Bass != Bass)
            {
                Bass = args.Bass;
                BassChanged?.Invoke(args.Bass.Value);
            }
            if (args.MidRange != null && args.MidRange != MidRange)
            {
                MidRange = args.MidRange;
                MidRangeChanged?.Invoke(args.MidRange.Value);
            }
            if (args.Treble != null && args.Treble != Treble)
            {
                Treble = args.Treble;
                TrebleChanged?.Invoke(args.Treble.Value);
            }
        }
    }

    internal class WiredAudioPreset(string id) : IWiredAudioPreset
    {
        public string Id { get; } = id;
        public string Name { get; set; } = string.Empty;
        public IWiredAudioPresetEQ Equalizer { get; set; }
    }

    public class SupportedFps
    {
        public string Guid { get; set; }
        public uint MaxFrameRate { get; set; }
    }

    public class SupportedResolution
    {
        public string Id { get; set; }
        public uint Width { get; set; }
        public uint Height { get; set; }
        public List<SupportedFps> FpsModels { get; set; } = new();

        public override string ToString() => $"{Width}x{Height}";
    }

    /// <summary>
    /// What the service reports for one camera: its resolutions, and whether the scan found them
    /// all.
    /// </summary>
    public class SupportedResolutionsAttrib
    {
        public List<SupportedResolution> SupportedResolutions { get; set; } = new();
        public bool IsAllSupportedResolutionsFound { get; set; }
    }

    /// <summary>
    /// A camera's resolutions and the one selected, keyed "resolutionId:fpsId".
    /// </summary>
    internal class SupportedResolutions : ISupportedResolutions
    {
        public IList<SupportedResolution> Resolutions { get; }
        public Tuple<SupportedResolution, SupportedFps> CurrentSelected { get; private set; }
        public event Action<Tuple<SupportedResolution, SupportedFps>> CurrentSelectedChanged;

        public SupportedResolutions(IList<SupportedResolution> resolutions)
        {
            Resolutions = resolutions;
        }

        /// <summary>
        /// Selects the resolution and frame rate that the key names; an unknown key changes nothing.
        /// </summary>
        public void SetCurrentSelected(string resKey)
        {
            var parts = (resKey ?? string.Empty).Split(':');
            if (parts.Length != 2)
            {
                Logger.LogWarning($"Invalid resolution key : {resKey}");
                return;
            }
            var resolution = Resolutions.FirstOrDefault(r => r.Id == parts[0]);
            var fps = resolution?.FpsModels.FirstOrDefault(f => f.Guid == parts[1]);
            if (fps == null)
            {
                Logger.LogWarning($"No supported resolution for key : {resKey}");
                return;
            }
            if (CurrentSelected?.Item1 != resolution || CurrentSelected?.Item2 != fps)
            {
                CurrentSelected = Tuple.Create(resolution, fps);
                CurrentSelectedChanged?.Invoke(CurrentSelected);
            }
        }

        /// <summary>
        /// The ids of the first resolution with the given width and height and a frame rate equal
        /// to the given one, or null.
        /// </summary>
        public Tuple<string, string> FindMatchingResolutionAndFpsId(Tuple<Tuple<uint, uint>, uint> trio)
        {
            foreach (var resolution in Resolutions)
            {
                if (resolution.Width == trio.Item1.Item1 && resolution.Height == trio.Item1.Item2)
                {
                    var fps = resolution.FpsModels.FirstOrDefault(f => f.MaxFrameRate == trio.Item2);
                    if (fps != null)
                    {
                        return Tuple.Create(resolution.Id, fps.Guid);
                    }
                }
            }
            return null;
        }
    }
}
