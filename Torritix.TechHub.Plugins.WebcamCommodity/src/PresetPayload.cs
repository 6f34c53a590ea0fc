using JalraRix.DPeM.Broker;

namespace Torritix.TechHub.Plugins
{
    /// <summary>
    /// The JSON that a client sends to set a custom preset: its id, and its name, description and
    /// camera controls in one object.
    /// </summary>
    public class PresetPayload
    {
        public string Id { get; set; }
        public PresetPayloadProperties Properties { get; set; } = new();
    }

    public class PresetPayloadProperties : WebcamPresetPropertiesArgs
    {
        public string Name { get; set; }
        public string Description { get; set; }
    }
}
