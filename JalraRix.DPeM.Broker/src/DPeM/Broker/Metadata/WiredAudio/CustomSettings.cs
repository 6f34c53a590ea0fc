/*
 * Serializable holder for a selected preset id and a list of custom presets, which stay an empty
 * string and empty list when absent from the JSON.
 */
using System.Text.Json.Serialization;
using JalraRix.DPeM.Broker.Metadata.Webcam;

namespace JalraRix.DPeM.Broker.Metadata.WiredAudio;

public class CustomSettings
{
    [JsonPropertyName("currentSelectedProfileId")]
    public string CurrentSelectedPresetId { get; set; } = string.Empty;

    [JsonPropertyName("customProfiles")] 
    public IList<Preset> CustomPresets { get; set; } = new List<Preset>();
}
