using System.Text.Json.Serialization;

namespace JalraRix.DPeM.Broker.Metadata.WiredAudio;

/// <summary>
/// A wired audio preset as the device profile stores it; the JSON keys say "profile".
/// </summary>
public class Preset
{
    [JsonPropertyName("id")]
    public string Id { get; set; }

    [JsonPropertyName("name")]
    public string Name { get; set; } = string.Empty;

    [JsonPropertyName("description")]
    public string Description { get; set; } = string.Empty;

    [JsonPropertyName("properties")]
    public PresetProperties Properties { get; set; } = new();

    public Preset(string id)
    {
        Id = id;
    }

    public static Preset Default = new("{CFA20B04-897A-4E5F-A0C3-D95FD4594F85}")
    {
        Name = "Default"
    };
}

public class PresetProperties
{
    [JsonPropertyName("audioEqualizer")]
    public AudioEqualizer AudioEqualizer { get; set; } = new();
}

public class AudioEqualizer
{
    [JsonPropertyName("bass")]
    public EqualizerValue Bass { get; set; }

    [JsonPropertyName("midRange")]
    public EqualizerValue MidRange { get; set; }

    [JsonPropertyName("treble")]
    public EqualizerValue Treble { get; set; }
}

public class EqualizerValue
{
    [JsonPropertyName("defaultValue")]
    public int DefaultValue { get; set; }
}

/// <summary>
/// The device's factory data: its predefined presets and the properties it supports.
/// </summary>
public class DefaultSettings
{
    [JsonPropertyName("presetProfiles")]
    public IList<Preset> PredefinedPresets { get; set; } = new List<Preset>();

    [JsonPropertyName("supportedProperties")]
    public SupportedProperties SupportedProperties { get; set; } = new();
}

public class SupportedProperties
{
    [JsonPropertyName("audioEqualizer")]
    public SupportedAudioEqualizer AudioEqualizer { get; set; } = new();

    [JsonPropertyName("iMicNS")]
    public SupportedValue<bool> IMicNS { get; set; }

    [JsonPropertyName("volumeAdjustmentTone")]
    public SupportedValue<int> VolumeAdjustmentTone { get; set; }

    [JsonPropertyName("micMuteSound")]
    public SupportedValue<bool> MicMuteSound { get; set; }
}

public class SupportedAudioEqualizer
{
    [JsonPropertyName("bass")]
    public EqualizerRange Bass { get; set; }

    [JsonPropertyName("midRange")]
    public EqualizerRange MidRange { get; set; }

    [JsonPropertyName("treble")]
    public EqualizerRange Treble { get; set; }
}

public class EqualizerRange
{
    [JsonPropertyName("min")]
    public int Min { get; set; }

    [JsonPropertyName("max")]
    public int Max { get; set; }

    [JsonPropertyName("steppingDelta")]
    public int SteppingDelta { get; set; }

    [JsonPropertyName("defaultValue")]
    public int DefaultValue { get; set; }
}

public class SupportedValue<T>
{
    [JsonPropertyName("defaultValue")]
    public T DefaultValue { get; set; }
}
