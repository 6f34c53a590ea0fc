/*
 * Defines the System.Text.Json shapes for actions metadata: a versioned list of actions, plus app
 * information naming an app and its profile. Each JSON key comes from a JsonPropertyName
 * attribute, not from the property name.
 */
using System.Collections;
using System.Collections.Generic;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace JalraRix.DPeM.Broker.Metadata.IO
{
    public class AppInfo
    {
        /// <summary>
        /// Absent keys leave these initializers in place, so missing strings read as empty rather
        /// than null.
        /// </summary>
        [JsonPropertyName("name")]
        public string Name { get; set; } = string.Empty;

        [JsonPropertyName("profileId")]
        public string ProfileId { get; set; } = string.Empty;

        [JsonPropertyName("profileName")]
        public string ProfileName { get; set; } = string.Empty;
    }

    /// <summary>
    /// Inside this namespace, this class takes the name Action over System.Action, so code here
    /// that means the delegate has to qualify it.
    /// </summary>
    public class Action
    {
        [JsonPropertyName("type")]
        public int Type { get; set; }

        /// <summary>
        /// Stored under the JSON key "id", so the property name Guid never appears in the
        /// serialized form.
        /// </summary>
        [JsonPropertyName("id")]
        public string Guid { get; set; } = string.Empty;

        [JsonPropertyName("name")]
        public string Name { get; set; } = string.Empty;

        [JsonPropertyName("defaultSuggestedFor")]
        public IEnumerable<string> DefaultSuggestedFor { get; set; } = new List<string>();

        [JsonPropertyName("dataOnPress")]
        public string DataOnPress { get; set; } = string.Empty;

        [JsonPropertyName("dataOnRelease")]
        public string DataOnRelease { get; set; } = string.Empty;

        [JsonPropertyName("displayData")]
        public string DisplayData { get; set; } = string.Empty;

        [JsonPropertyName("category")]
        public string Category { get; set; } = string.Empty;
    }

    public class ActionsMetaData
    {
        [JsonPropertyName("version")]
        public int Version { get; set; }

        [JsonPropertyName("actions")]
        public IList<Action> Actions { get; set; } = new List<Action>();
    }
}
