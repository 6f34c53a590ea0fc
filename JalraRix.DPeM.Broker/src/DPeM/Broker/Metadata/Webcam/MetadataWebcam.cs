/*
 * Models webcam presets and the settings that group them. Preset converts to WebcamPresetArgs
 * through Produce and merges changes back through Consume, which logs each changed field and
 * reports whether anything changed. Properties does the same work for its own nested values.
 * Settings keeps the id of the selected preset and two lists of presets, and Clone on either class
 * copies nested objects through their own Clone.
 */
using PelneVio.Common;
using System.Collections.Generic;
using System.Text.Json.Serialization;
using System.Linq;
using System;

namespace JalraRix.DPeM.Broker.Metadata.Webcam
{
    public class Preset : ICloneable
    {
        public const string DefaultPresetId = "{CFA20B04-897A-4E5F-A0C3-D95FD4594F85}";

        [JsonPropertyName("id")]
        public string Id { get; set; }

        /// <summary>
        /// The JSON keys use "Profile" wording (isCustomProfile, currentSelectedProfileId,
        /// presetProfiles) while the properties say Preset. Renaming either side changes the stored
        /// format.
        /// </summary>
        [JsonPropertyName("isCustomProfile")]
        public bool IsCustomPreset { get; set; } = false;

        [JsonPropertyName("properties")]
        public Webcam.Properties Properties { get; set; }

        [JsonPropertyName("isMigrated")]
        public bool? IsMigrated { get; set; } // Optional for backward-compatibility

        [JsonPropertyName("name")]
        public string Name { get; set; } = string.Empty;

        [JsonPropertyName("description")]
        public string Description { get; set; } = string.Empty;

        /// <summary>
        /// Only Id is set here. Properties stays null until it is assigned, and Produce and Consume
        /// both allow for that.
        /// </summary>
        public Preset(string id)
        {
            Id = id;
        }

        public object Clone()
        {
            // Properties is copied through its own Clone, so edits to the copy do not reach this
            // preset's properties. A null Properties stays null. The cast is needed because Clone
            // returns object.
            return new Preset(Id)
            {
                Name = this.Name,
                Description = this.Description,
                IsCustomPreset = this.IsCustomPreset,
                Properties = (Webcam.Properties?)this.Properties?.Clone(),
                IsMigrated = this.IsMigrated
            };
        }

        public override string ToString()
        {
            return $"( Id: {Id}, Name: {Name} )";
        }

        /// <summary>
        /// Properties is assigned from Webcam.Properties.Default, not cloned. IsCustomPreset is
        /// left false and IsMigrated null.
        /// </summary>
        public static Preset Default = new(DefaultPresetId)
        {
            Name = "Default",
            Description = "Neutralize your camera image and restore it to original settings",
            Properties = Webcam.Properties.Default,
        };
        /// <summary>
        /// Only Name, Description and the produced Properties are carried over. Id, IsCustomPreset
        /// and IsMigrated are not part of the args.
        /// </summary>
        public WebcamPresetArgs Produce()
        {
            return new WebcamPresetArgs()
            {
                Name = Name,
                Description = Description,
                Properties = Properties?.Produce()
            };

        }

        /// <summary>
        /// A null args returns false. A null Name or Description means "leave unchanged", so these
        /// fields cannot be cleared through here, though an empty string does overwrite. For
        /// example, Name "A" with args.Name "B" logs the update, sets Name to "B" and makes the
        /// result true.
        /// </summary>
        public bool Consume(WebcamPresetArgs args)
        {
            bool isChanged = false;

            if (args != null)
            {
                /* 
                 * Part 1: Consume own members */
                if (args.Name != null)
                {
                    var newName = args.Name;
                    // Reference equality is never the issue here; string != compares contents, so
                    // an identical name leaves isChanged false and logs nothing.
                    if (this.Name != newName)
                    {
                        Logger.LogInformation($"Updating preset Name : {newName}");

                        this.Name = newName;
                        isChanged = true;
                    }
                }

                if (args.Description != null)
                {
                    var newDescription = args.Description;

                    if (this.Description != newDescription)
                    {
                        Logger.LogInformation($"Updating preset Description : {newDescription}"); 

                        this.Description = newDescription;
                        isChanged = true;
                    }
                }
                /* 
                 * Part 2: Consume children objects */
                isChanged |= this.Properties?.Consume(args.Properties) ?? false;
            }
            return isChanged;
        }
    }

    public class Settings : ICloneable
    { 
        [JsonPropertyName("currentSelectedProfileId")]
        public string CurrentSelectedPresetId { get; set; } = string.Empty;

        [JsonPropertyName("presetProfiles")]
        public List<Preset> PredefinedPresets { get; set; } = new();

        [JsonPropertyName("customProfiles")]
        public List<Preset> CustomPresets { get; set; } = new();

        /// <summary>
        /// Each preset is cloned into new lists, so the copy shares no Preset objects with this
        /// instance. Both lists must be non-null, or Select throws.
        /// </summary>
        public object Clone()
        {
            return new Webcam.Settings
            {
                CurrentSelectedPresetId = this.CurrentSelectedPresetId,
                PredefinedPresets = PredefinedPresets.Select(o => (Preset)o.Clone()).ToList(),
                CustomPresets = CustomPresets.Select(o => (Preset)o.Clone()).ToList()
            };
        }

        /// <summary>
        /// The preset strings are joined with no separator, for example "( Id: a, Name: A )( Id: b,
        /// Name: B )".
        /// </summary>
        public override string ToString()
        {
            string str = "";
            str += "( CurrentSelectedPresetId: " + this.CurrentSelectedPresetId + ", " +
                "PredefinedPresets: [ ";
            foreach (var d in this.PredefinedPresets)
            {
                str += d.ToString();
            }

            str += " ], CustomPresets: [ ";

            foreach (var p in this.CustomPresets)
            {
                str += p.ToString();
            }

            str += " ] )";
            return str;
        }
    }
}
