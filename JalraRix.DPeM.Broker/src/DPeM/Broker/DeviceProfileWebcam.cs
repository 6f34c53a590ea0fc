/*
 * Wraps a COM device-profile object for a webcam: the constructor reads default and custom
 * settings as JSON from the COM proxy, migrates presets in the older format, and builds the public
 * PredefinedPresets and CustomPresets lists. The mutating methods change _customSettings under
 * _customSettingsLock, then send the whole object back as UTF-8 JSON through UpdateCustomSettings
 * and save the app profile. After construction, the public CustomPresets list and
 * CurrentSelectedPresetId are changed only by OnCustomSettingsChanged, which diffs incoming
 * settings against them, raises the added, removed and selection events, and then replaces
 * _customSettings.
 */
using PelneVio.Common;
using JalraRix.DPeM.Broker.Metadata.Webcam;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace JalraRix.DPeM.Broker
{
    internal class DeviceProfileWebcam : IDeviceProfileWebcam
    {
        /// <summary>
        /// Null-valued properties are left out of the JSON sent back through UpdateCustomSettings.
        /// </summary>
        private readonly static JsonSerializerOptions _defaultSerializerOptions = new JsonSerializerOptions
        {
            DefaultIgnoreCondition = JsonIgnoreCondition.WhenWritingNull
        };

        /// <summary>
        /// Predefined preset used as the template for the parameterless CreateCustomPreset and as
        /// the fallback selection when the selected custom preset is deleted; same braced uppercase
        /// GUID form that GenerateUniquePresetId produces.
        /// </summary>
        private const string DefaultPresetId = "{CFA20B04-897A-4E5F-A0C3-D95FD4594F85}";

        public event Action<IWebcamPreset> CustomPresetAdded;
        public event Action<string> CustomPresetRemoved;
        public event Action<string> CurrentSelectedPresetIdChanged;

        /// <summary>
        /// Both lists hold WebcamPreset wrappers around the metadata; OnCustomSettingsChanged
        /// relies on that when it casts entries back to WebcamPreset.
        /// </summary>
        public IList<IWebcamPreset> PredefinedPresets { get; private set; } = new List<IWebcamPreset>();
        public IList<IWebcamPreset> CustomPresets { get; private set; } = new List<IWebcamPreset>();
        /// <summary>
        /// Mirrors the selection in _customSettings, but only as of construction or the last
        /// OnCustomSettingsChanged call.
        /// </summary>
        public string CurrentSelectedPresetId { get; private set; } = String.Empty;

        private AppProfile _appProfile;

        private readonly COM.IDeviceProfile _comProxy;

        private string? _pluginId;

        /// <summary>
        /// Both settings objects are overwritten in the constructor; _customSettings is replaced
        /// wholesale again in OnCustomSettingsChanged.
        /// </summary>
        private Metadata.Webcam.Settings _defaultSettings = new Metadata.Webcam.Settings();

        private Metadata.Webcam.Settings _customSettings = new Metadata.Webcam.Settings();

        /// <summary>
        /// Held by every method that reads or writes _customSettings after construction, and around
        /// its replacement in OnCustomSettingsChanged.
        /// </summary>
        private readonly object _customSettingsLock = new object();

        public DeviceProfileWebcam(AppProfile appProfile, object comObject)
        {
            Logger.LogDebug("DeviceProfileWebcam enter");

            _appProfile = appProfile;

            // The COM object is reached through dynamic inside COM.DeviceProfile and wrapped in a
            // proxy typed by COM.IDeviceProfile.
            _comProxy = COMProxy<COM.IDeviceProfile>.CreateProxy(new COM.DeviceProfile((dynamic)comObject));

            _pluginId = _comProxy.PluginId;

            // Routes settings changes raised by the COM side into OnCustomSettingsChanged, which
            // keeps the public lists in step.
            _comProxy.CustomSettingsChanged += OnCustomSettingsChanged;

            _defaultSettings = Util.DeserializeJson<Metadata.Webcam.Settings>(_comProxy.DefaultSettings);

            _customSettings = Util.DeserializeJson<Metadata.Webcam.Settings>(_comProxy.CustomSettings);

            // Set again after migration, because migration can move the selection to a newly
            // created preset.
            CurrentSelectedPresetId = _customSettings.CurrentSelectedPresetId;

            //Performs migration for pre-migration build.

            //Removed messed up predefined presets
            _defaultSettings.PredefinedPresets.RemoveAll((o) => o.Id == null);

            //Removed messed up custom presets
            _customSettings.CustomPresets.RemoveAll((o) => o.Id == null);

            // Set by either migration step; when true, the migrated settings are written back at
            // the end of the constructor.
            bool customAndDefaultPresetsUpdated = false;

            //Migrate modified predefined presets
            foreach (Metadata.Webcam.Preset presetMetadata in _defaultSettings.PredefinedPresets)
            {
                // A custom preset that shares a predefined preset's Id is treated as an edited
                // copy of that predefined preset in the older format.
                Metadata.Webcam.Preset? modifiedPresetMetadata = _customSettings.CustomPresets.Where((o) => o.Id == presetMetadata.Id).FirstOrDefault();

                if (modifiedPresetMetadata != null)
                {
                    Logger.LogInformation($"Migrating modified predefined preset from pre-migration build : {presetMetadata}");

                    // The edited copy becomes a separate custom preset with a fresh Id and a
                    // starred name; its properties are the predefined ones combined with the
                    // edited ones, and IsMigrated keeps the later default-preset merge from
                    // touching it.
                    Metadata.Webcam.Preset newPresetMetadata = new Metadata.Webcam.Preset(GenerateUniquePresetId())
                    {
                        Name = GenerateMigratedName(presetMetadata.Name),
                        Description = "",
                        IsCustomPreset = true,
                        Properties = Metadata.Webcam.Properties.Combine(presetMetadata.Properties, modifiedPresetMetadata.Properties),
                        IsMigrated = true
                    };

                    // GenerateMigratedName ran before this Add, so the new name was checked
                    // against the presets present before the copy was added.
                    _customSettings.CustomPresets.Add(newPresetMetadata);

                    _customSettings.CustomPresets.Remove(modifiedPresetMetadata);

                    // If the user had the edited predefined preset selected, the selection follows
                    // it to the new custom preset.
                    if (_customSettings.CurrentSelectedPresetId == presetMetadata.Id)
                    {
                        //Default preset changed, User used last custom preset.
                        _customSettings.CurrentSelectedPresetId = newPresetMetadata.Id;
                    }

                    customAndDefaultPresetsUpdated = true;
                }
            }

            CurrentSelectedPresetId = _customSettings.CurrentSelectedPresetId;

            //Adds predefined presets
            _defaultSettings.PredefinedPresets.ForEach((o) => PredefinedPresets.Add(new WebcamPreset(o)));

            foreach (IWebcamPreset c in PredefinedPresets)
            {
                Logger.LogInformation($"predefined rpeset: {c.Id}");
            }

            //If default preset exists, update already existing custom presets with the new from preset (Migrating from pre-migration)
            Metadata.Webcam.Preset? defaultPresetMetadata = _defaultSettings.PredefinedPresets.Where((o) => o.Id == Metadata.Webcam.Preset.Default.Id)
                                                                                              .FirstOrDefault();

            // Without the default predefined preset there is nothing to merge, so custom presets
            // stay as they are and only an error is logged.
            if (defaultPresetMetadata != null)
            {
                foreach (Metadata.Webcam.Preset presetMetadata in _customSettings.CustomPresets)
                {
                    // Skips presets already flagged, including those created by the first
                    // migration step, so each preset is merged with the default at most once.
                    if (presetMetadata.IsMigrated != true)
                    {
                        Logger.LogInformation($"Migrating custom preset from pre-migration build : {presetMetadata}");

                        // Default properties go first and the preset's own second, so the preset
                        // is filled out with the default's values.
                        presetMetadata.Properties = Metadata.Webcam.Properties.Combine(defaultPresetMetadata.Properties, presetMetadata.Properties);

                        presetMetadata.IsMigrated = true;

                        customAndDefaultPresetsUpdated = true;
                    }
                }
            }
            else
            {
                Logger.LogError($"Default preset not found in profiles metadata!");
            }

            //Adds custom presets
            _customSettings.CustomPresets.ForEach((o) => CustomPresets.Add(new WebcamPreset(o)));

            foreach (IWebcamPreset c in CustomPresets)
            {
                Logger.LogInformation($"custom rpeset: {c.Id}");
            }

            //Apply changes if changed in migration
            if (customAndDefaultPresetsUpdated)
            {
                // Persisting only after a real migration avoids a write on every construction; the
                // COM side is updated first, then the app profile is saved.
                _comProxy.UpdateCustomSettings(JsonSerializer.SerializeToUtf8Bytes(_customSettings, _defaultSerializerOptions));
                _appProfile.Parent.SaveProfile(_appProfile, _pluginId);
            }

            Logger.LogDebug("DeviceProfileWebcam exit");
        }

        public string CreateCustomPreset()
        {
            return CreateCustomPreset(DefaultPresetId);
        }

        /// <summary>
        /// Only predefined presets are accepted as templates; an unknown Id or a custom preset's Id
        /// logs an error and returns an empty string, with nothing saved.
        /// </summary>
        public string CreateCustomPreset(string templatePresetId)
        {
            Logger.LogDebug($"CreateCustomPreset enter, templatePresetId : {templatePresetId}");

            string presetId = "";

            lock (_customSettingsLock)
            {
                Metadata.Webcam.Preset? preset = _defaultSettings.PredefinedPresets.Where((o) => o.Id == templatePresetId).FirstOrDefault();

                if (preset != null)
                {
                    presetId = GenerateUniquePresetId();

                    Logger.LogInformation($"Adding custom preset : {presetId}");

                    _customSettings.CustomPresets.Add(new Metadata.Webcam.Preset(presetId)
                    {
                        Name = "",
                        Description = "",
                        Properties = (Metadata.Webcam.Properties?)preset.Properties?.Clone(),
                        IsCustomPreset = true,
                        IsMigrated = true
                    });

                    _comProxy.UpdateCustomSettings(JsonSerializer.SerializeToUtf8Bytes(_customSettings, _defaultSerializerOptions));
                    _appProfile.Parent.SaveProfile(_appProfile, _pluginId);
                }
                else
                {
                    Logger.LogError($"Preset not found with templatePresetId : {templatePresetId}!");
                }
            }

            Logger.LogDebug("CreateCustomPreset exit");

            return presetId;
        }

        /// <summary>
        /// An Id that matches no custom preset, including a predefined one, is ignored without a
        /// log entry or a save.
        /// </summary>
        public void DeleteCustomPreset(string presetId)
        {
            Logger.LogDebug($"DeleteCustomPreset enter, presetId : {presetId}");

            lock (_customSettingsLock)
            {
                Metadata.Webcam.Preset? preset = _customSettings.CustomPresets.Where((o) => o.Id == presetId).FirstOrDefault();

                if (preset != null)
                {
                    Logger.LogInformation($"Removing custom preset : {preset.Id}");

                    _customSettings.CustomPresets.Remove(preset);

                    // Deleting the selected preset falls back to the default predefined preset so
                    // the selection never points at a removed Id.
                    if (_customSettings.CurrentSelectedPresetId == presetId)
                    {
                        _customSettings.CurrentSelectedPresetId = DefaultPresetId;
                    }

                    _comProxy.UpdateCustomSettings(JsonSerializer.SerializeToUtf8Bytes(_customSettings, _defaultSerializerOptions));
                    _appProfile.Parent.SaveProfile(_appProfile, _pluginId);
                }
            }
            Logger.LogDebug("DeleteCustomPreset exit");
        }

        /// <summary>
        /// Compares against _customSettings rather than the public property, and does not check
        /// that presetId names an existing preset; an unchanged selection causes no save.
        /// </summary>
        public void SetCurrentSelectedPresetId(string presetId)
        {
            Logger.LogDebug($"SetCurrentSelectedPresetId enter, presetId : {presetId}");

            lock (_customSettingsLock)
            {
                if (_customSettings.CurrentSelectedPresetId != presetId)
                {
                    Logger.LogInformation($"Changing current selected preset : {presetId}");

                    _customSettings.CurrentSelectedPresetId = presetId;

                    _comProxy.UpdateCustomSettings(JsonSerializer.SerializeToUtf8Bytes(_customSettings, _defaultSerializerOptions));
                    _appProfile.Parent.SaveProfile(_appProfile, _pluginId);
                }
            }

            Logger.LogDebug("SetCurrentSelectedPresetId exit");
        }
        /// <summary>
        /// Only custom presets can be edited; settings are saved only when Consume reports a
        /// change, so an unchanged set of arguments causes no write.
        /// </summary>
        public void SetCustomPresetProperties(string presetId, WebcamPresetArgs newArgs)
        {
            Logger.LogDebug($"SetCustomPresetProperties enter, presetId : {presetId}, args : {newArgs}");

            lock (_customSettingsLock)
            {
                Metadata.Webcam.Preset? preset = _customSettings.CustomPresets.Where((o) => o.Id == presetId).FirstOrDefault();

                if (preset != null)
                {
                    if (preset.Consume(newArgs))
                    {
                        _comProxy.UpdateCustomSettings(JsonSerializer.SerializeToUtf8Bytes(_customSettings, _defaultSerializerOptions));
                        _appProfile.Parent.SaveProfile(_appProfile, _pluginId);
                    } 
                }
                else
                {
                    Logger.LogError("No preset found at presetId " + presetId);
                }
            }

            Logger.LogDebug("SetCustomPresetProperties exit");
        }

        /// <summary>
        /// Runs in three steps: drop presets missing from the new data, update or add the rest,
        /// then sync the selection; _customSettings is replaced last, after all events have fired.
        /// </summary>
        private void OnCustomSettingsChanged(byte[] data)
        {
            Logger.LogDebug("OnCustomSettingsChanged enter");

            Metadata.Webcam.Settings newSettingsMetadata = Util.DeserializeJson<Metadata.Webcam.Settings>(data);

            //Remove deleted custom presets
            foreach (IWebcamPreset preset in CustomPresets.ToList())
            {
                if (!newSettingsMetadata.CustomPresets.Where((o) => o.Id == preset.Id).Any())
                {
                    Logger.LogInformation($"Custom preset removed : {preset.Id}");

                    CustomPresets.Remove(preset);

                    CustomPresetRemoved?.Invoke(preset.Id);
                }
            }

            foreach (Metadata.Webcam.Preset newPresetMetadata in newSettingsMetadata.CustomPresets)
            {
                //Sync preset if it exists
                IWebcamPreset? preset = CustomPresets.Where((o) => o.Id == newPresetMetadata.Id).FirstOrDefault();

                // Existing wrappers are updated in place, so objects already handed out stay
                // current and no added or removed event fires for them.
                if (preset != null)
                {
                    Logger.LogInformation($"Syncing custom preset : {newPresetMetadata.Id}");

                    ((WebcamPreset)preset).Update(newPresetMetadata);
                }
                else
                {
                    Logger.LogInformation($"Custom preset added : {newPresetMetadata.Id}");

                    //Add new custom preset
                    WebcamPreset newPreset = new WebcamPreset(newPresetMetadata);

                    CustomPresets.Add(newPreset);

                    CustomPresetAdded?.Invoke(newPreset);
                }
            }

            //Update current selected preset
            if (CurrentSelectedPresetId != newSettingsMetadata.CurrentSelectedPresetId)
            {
                Logger.LogInformation($"Current selected preset changed : {newSettingsMetadata.CurrentSelectedPresetId}");

                CurrentSelectedPresetId = newSettingsMetadata.CurrentSelectedPresetId;

                CurrentSelectedPresetIdChanged?.Invoke(CurrentSelectedPresetId);
            }

            // Replacing the reference under the lock keeps a mutating method from serializing a
            // half-swapped object; later edits then work on the new settings.
            lock (_customSettingsLock)
            {
                _customSettings = newSettingsMetadata;
            }

            Logger.LogDebug("OnCustomSettingsChanged exit");
        }

        /// <summary>
        /// Appends a star and, on a name clash, a counter that starts at 2: for "Bright", tries
        /// "Bright*", then "Bright*2", "Bright*3" and so on; "Bright*1" is never produced.
        /// </summary>
        private string GenerateMigratedName(string baseName)
        {
            string migratedName = baseName + "*";

            uint counter = 1;

            while (_customSettings.CustomPresets.Where((o) => o.Name == migratedName).Any())
            {
                migratedName = baseName + "*" + (++counter).ToString();
            }

            return migratedName;
        }

        /// <summary>
        /// The "B" format gives a braced GUID, uppercased to match DefaultPresetId; uniqueness is
        /// checked only against custom presets, retrying until no custom preset has the Id.
        /// </summary>
        private string GenerateUniquePresetId()
        {
            string newPresetId = Guid.NewGuid().ToString("B").ToUpper();

            while (_customSettings.CustomPresets.Where((o) => o.Id == newPresetId).Any())
            {
                newPresetId = Guid.NewGuid().ToString("B").ToUpper();
            }

            return newPresetId;
        }
    }
}
