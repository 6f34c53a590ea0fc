/*
 * Presents a device's wired-audio settings built from two JSON blobs read through a COM proxy:
 * default settings, which describe supported features, their ranges and the predefined presets,
 * and custom settings, which hold the user's overrides and the selected preset id. The constructor
 * parses both, drops presets without an id, builds the default preset with custom band values
 * taking priority over predefined ones, and derives the capability flags and ranges. The setters
 * change the custom settings under a lock, push them back to the proxy as UTF-8 JSON and save the
 * owning app profile. The proxy's change event replaces the custom settings and refreshes the
 * default preset's equalizer and the selected id. IsDirty is then recomputed from that state.
 */
using JalraRix.DPeM.Broker.Metadata;
using JalraRix.DPeM.Broker.Metadata.WiredAudio;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Serialization;
using Common = PelneVio.Common;

namespace JalraRix.DPeM.Broker
{
    internal class DeviceProfileWiredAudio : IDeviceProfileWiredAudio
    {
        /// <summary>
        /// Owning profile, whose Parent saves it after each custom-settings update pushed to the
        /// proxy.
        /// </summary>
        private AppProfile _appProfile;
        /// <summary>
        /// Source of the settings JSON and the plugin id, target of UpdateCustomSettings, and
        /// raiser of CustomSettingsChanged.
        /// </summary>
        private readonly COM.IDeviceProfile _comProxy;
        private string _pluginId;
        /// <summary>
        /// Parsed once in the constructor and never replaced; it supplies the ranges, the feature
        /// defaults and the predefined presets.
        /// </summary>
        private DefaultSettings _defaultSettings;
        /// <summary>
        /// Replaced wholesale by OnCustomSettingsChanged, and also the object the setters lock on.
        /// </summary>
        private CustomSettings _customSettings;

        /// <summary>
        /// The only preset that carries equalizer values; it is always the first entry of Presets.
        /// </summary>
        public IWiredAudioPreset DefaultPreset { get; private set; }
        /// <summary>
        /// Holds DefaultPreset followed by each predefined preset other than the default, and those
        /// entries carry only an id and a name.
        /// </summary>
        public IList<IWiredAudioPreset> Presets { get; private set; } = new List<IWiredAudioPreset>();
        public string CurrentSelectedPresetId { get; private set; }
        public event Action<string> CurrentSelectedPresetIdChanged;

        /// <summary>
        /// Set when at least one of the three bands is supported.
        /// </summary>
        public bool IsAudioEqualizerSupported { get; private set; }

        public bool IsBassEqualizerSupported { get; private set; }
        public bool IsMidRangeEqualizerSupported { get; private set; }
        public bool IsTrebleEqualizerSupported { get; private set; }

        public int BassEqualizerMin { get; private set; }
        public int BassEqualizerMax { get; private set; }
        public int BassEqualizerSteppingDelta { get; private set; }

        public int MidRangeEqualizerMin { get; private set; }
        public int MidRangeEqualizerMax { get; private set; }
        public int MidRangeEqualizerSteppingDelta { get; private set; }

        public int TrebleEqualizerMin { get; private set; }
        public int TrebleEqualizerMax { get; private set; }
        public int TrebleEqualizerSteppingDelta { get; private set; }

        public bool IsIMicNSSupported { get; private set; }

        public bool IsVolumeAdjustmentToneSupported { get; private set; }

        public bool IsMicMuteSoundSupported { get; private set; }

        /// <summary>
        /// These feature defaults come from SupportedProperties and keep false or 0 when the
        /// matching Is...Supported flag stays false.
        /// </summary>
        public bool DefaultIsIMicNSEnabled { get; private set; }

        public int DefaultVolumeAdjustmentTone { get; private set; }

        public bool DefaultIsMicMuteSoundEnabled { get; private set; }

        /// <summary>
        /// Writes each band's device default into the default custom preset and then selects the
        /// default preset; each step persists only if it actually changes something.
        /// </summary>
        public void ResetToDefault()
        {
            Common.Logger.LogDebug(string.Empty);

            SetEqualizerProperties(new WiredAudioPresetEQArgs() 
            {
                Bass = _defaultSettings.SupportedProperties.AudioEqualizer.Bass?.DefaultValue ?? default,
                MidRange = _defaultSettings.SupportedProperties.AudioEqualizer.MidRange?.DefaultValue ?? default,
                Treble = _defaultSettings.SupportedProperties.AudioEqualizer.Treble?.DefaultValue ?? default
            });

            SetCurrentSelectedPresetId(Preset.Default.Id);

            Common.Logger.LogDebug(string.Empty);
        }

        public bool IsDirty { get; private set; }
        public event Action<bool> IsDirtyChanged;

        public DeviceProfileWiredAudio(AppProfile appProfile, object comObject)
        {
            Common.Logger.LogDebug(string.Empty);

            _appProfile= appProfile;
            // The raw COM object is wrapped in a DeviceProfile through dynamic dispatch, and the
            // result is proxied.
            _comProxy = COMProxy<COM.IDeviceProfile>.CreateProxy(new COM.DeviceProfile((dynamic)comObject));
            _pluginId = _comProxy.PluginId;
            _comProxy.CustomSettingsChanged += OnCustomSettingsChanged;


            _defaultSettings = Util.DeserializeJson<DefaultSettings>(_comProxy.DefaultSettings);
            _customSettings = Util.DeserializeJson<CustomSettings>(_comProxy.CustomSettings);
            
            // Iterates over a ToList copy so that removing entries does not invalidate the
            // enumerator of the list being modified.
            foreach (Preset item in _defaultSettings.PredefinedPresets.ToList())
            {
                if (item.Id == null)
                {
                    _defaultSettings.PredefinedPresets.Remove(item);
                }
            }


            foreach (Preset item in _customSettings.CustomPresets.ToList())
            {
                if (item.Id == null)
                {
                    _customSettings.CustomPresets.Remove(item);
                }
            }

            // CurrentSelectedPresetId is assigned only here and in OnCustomSettingsChanged, never
            // by SetCurrentSelectedPresetId.
            CurrentSelectedPresetId = _customSettings.CurrentSelectedPresetId;

            // Either lookup may be null; the initializer below falls back band by band.
            var predifinedPreset = _defaultSettings.PredefinedPresets.Where(o => o.Id == Preset.Default.Id).FirstOrDefault();
            var customPreset = _customSettings.CustomPresets.Where(o => o.Id == Preset.Default.Id).FirstOrDefault();
            
            // Each band takes the custom value first, then the predefined one, and otherwise stays
            // null. For example, a custom Bass of 3 over a predefined Bass of 0 gives 3, and with
            // no custom preset and no predefined Treble, Treble stays null.
            DefaultPreset = new WiredAudioPreset(Preset.Default.Id) 
            {
                Name = predifinedPreset?.Name ?? Preset.Default.Name, 
                Equalizer = new WiredAudioPresetEQ() 
                { 
                    Bass = customPreset?.Properties.AudioEqualizer.Bass?.DefaultValue ?? predifinedPreset?.Properties.AudioEqualizer.Bass?.DefaultValue, 
                    MidRange = customPreset?.Properties.AudioEqualizer.MidRange?.DefaultValue ?? predifinedPreset?.Properties.AudioEqualizer.MidRange?.DefaultValue, 
                    Treble = customPreset?.Properties.AudioEqualizer.Treble?.DefaultValue ?? predifinedPreset?.Properties.AudioEqualizer.Treble?.DefaultValue
                } 
            };


            Presets.Add(DefaultPreset);

            foreach (Preset item in _defaultSettings.PredefinedPresets)
            {
                if (item.Id != Preset.Default.Id)
                {
                    Presets.Add(new WiredAudioPreset(item.Id) { Name = item.Name });
                }
            }


            // A missing band leaves Min, Max and SteppingDelta at 0 and its supported flag false.
            if (_defaultSettings.SupportedProperties.AudioEqualizer.Bass != null)
            {
                BassEqualizerMin = _defaultSettings.SupportedProperties.AudioEqualizer.Bass.Min;
                BassEqualizerMax = _defaultSettings.SupportedProperties.AudioEqualizer.Bass.Max;
                BassEqualizerSteppingDelta = _defaultSettings.SupportedProperties.AudioEqualizer.Bass.SteppingDelta;

                IsBassEqualizerSupported = true;
            }

            if (_defaultSettings.SupportedProperties.AudioEqualizer.MidRange != null)
            {
                MidRangeEqualizerMin = _defaultSettings.SupportedProperties.AudioEqualizer.MidRange.Min;
                MidRangeEqualizerMax = _defaultSettings.SupportedProperties.AudioEqualizer.MidRange.Max;
                MidRangeEqualizerSteppingDelta = _defaultSettings.SupportedProperties.AudioEqualizer.MidRange.SteppingDelta;

                IsMidRangeEqualizerSupported = true;
            }

            if (_defaultSettings.SupportedProperties.AudioEqualizer.Treble != null)
            {
                TrebleEqualizerMin = _defaultSettings.SupportedProperties.AudioEqualizer.Treble.Min;
                TrebleEqualizerMax = _defaultSettings.SupportedProperties.AudioEqualizer.Treble.Max;
                TrebleEqualizerSteppingDelta = _defaultSettings.SupportedProperties.AudioEqualizer.Treble.SteppingDelta;

                IsTrebleEqualizerSupported = true;
            }

            if (IsBassEqualizerSupported || IsMidRangeEqualizerSupported || IsTrebleEqualizerSupported)
            {
                IsAudioEqualizerSupported = true;
            }


            if (_defaultSettings.SupportedProperties.IMicNS != null)
            {
                DefaultIsIMicNSEnabled = _defaultSettings.SupportedProperties.IMicNS.DefaultValue;

                IsIMicNSSupported = true;
            }

            if (_defaultSettings.SupportedProperties.VolumeAdjustmentTone != null)
            {
                DefaultVolumeAdjustmentTone = _defaultSettings.SupportedProperties.VolumeAdjustmentTone.DefaultValue;

                IsVolumeAdjustmentToneSupported = true;
            }

            if (_defaultSettings.SupportedProperties.MicMuteSound != null)
            {
                DefaultIsMicMuteSoundEnabled = _defaultSettings.SupportedProperties.MicMuteSound.DefaultValue;

                IsMicMuteSoundSupported = true;
            }


            // IsDirty starts false, so IsDirtyChanged fires here only if the loaded state is
            // already dirty.
            UpdateIsDirty();

            Common.Logger.LogDebug(string.Empty);
        }

        /// <summary>
        /// Passing the id that is already stored persists nothing. Otherwise the whole custom
        /// settings object is sent to the proxy and the profile is saved.
        /// </summary>
        public void SetCurrentSelectedPresetId(string presetId)
        {
            Common.Logger.LogDebug($"presetId : {presetId}");


            lock (_customSettings)
            {
                if (_customSettings.CurrentSelectedPresetId != presetId)
                {
                    Common.Logger.LogInformation($"Changing current selected preset : {presetId}");

                    _customSettings.CurrentSelectedPresetId = presetId;
                    // Serializes the entire custom settings with null-skipping options, pushes
                    // them to the device before saving the profile, and does both inside the lock.
                    _comProxy.UpdateCustomSettings(JsonSerializer.SerializeToUtf8Bytes(_customSettings, _defaultSerializerOptions));
                    _appProfile.Parent.SaveProfile(_appProfile, _pluginId);
                }
            }

            Common.Logger.LogDebug(string.Empty);
        }

        /// <summary>
        /// Edits only the custom copy of the default preset. A null band in the arguments leaves
        /// that band untouched.
        /// </summary>
        public void SetEqualizerProperties(WiredAudioPresetEQArgs newProperties)
        {
            Common.Logger.LogDebug(string.Empty);


            lock (_customSettings)
            {
                bool isDirty = false;
                bool isNewCustomPreset = false;


                var preset = _customSettings.CustomPresets.Where(o => o.Id == Preset.Default.Id).FirstOrDefault();
                if (preset == null)
                {
                    // The new preset is added to CustomPresets only when some band actually
                    // changes, so a call that changes nothing leaves the list as it was.
                    preset = new(Preset.Default.Id)
                    {
                        Name = Preset.Default.Name,
                        Description = ""
                    };

                    isNewCustomPreset = true;
                }


                if (newProperties.Bass != null)
                {
                    int newValue = newProperties.Bass.Value;

                    if (preset.Properties.AudioEqualizer.Bass == null)
                    {
                        // A band missing from the preset starts at the device default, or 0 when
                        // the device has none. With a device Bass default of 2, a new value of 2
                        // changes nothing and a new value of 5 marks the preset dirty.
                        preset.Properties.AudioEqualizer.Bass = new() 
                        {
                            DefaultValue = _defaultSettings.SupportedProperties.AudioEqualizer.Bass?.DefaultValue ?? 0
                        };
                    }

                    if (preset.Properties.AudioEqualizer.Bass.DefaultValue != newValue)
                    {
                        Common.Logger.LogInformation($"Updating Bass to new value : {newValue}");

                        preset.Properties.AudioEqualizer.Bass.DefaultValue = newValue;
                        isDirty = true;
                    }
                }

                if (newProperties.MidRange != null)
                {
                    int newValue = newProperties.MidRange.Value;

                    if (preset.Properties.AudioEqualizer.MidRange == null)
                    {
                        preset.Properties.AudioEqualizer.MidRange = new()
                        {
                            DefaultValue = _defaultSettings.SupportedProperties.AudioEqualizer.MidRange?.DefaultValue ?? 0
                        };
                    }

                    if (preset.Properties.AudioEqualizer.MidRange.DefaultValue != newValue)
                    {
                        Common.Logger.LogInformation($"Updating MidRange to new value : {newValue}");

                        preset.Properties.AudioEqualizer.MidRange.DefaultValue = newValue;
                        isDirty = true;
                    }
                }

                if (newProperties.Treble != null)
                {
                    int newValue = newProperties.Treble.Value;

                    if (preset.Properties.AudioEqualizer.Treble == null)
                    {
                        preset.Properties.AudioEqualizer.Treble = new()
                        {
                            DefaultValue = _defaultSettings.SupportedProperties.AudioEqualizer.Treble?.DefaultValue ?? 0
                        };
                    }

                    if (preset.Properties.AudioEqualizer.Treble.DefaultValue != newValue)
                    {
                        Common.Logger.LogInformation($"Updating Treble to new value : {newValue}");

                        preset.Properties.AudioEqualizer.Treble.DefaultValue = newValue;
                        isDirty = true;
                    }
                }


                // Nothing is persisted unless at least one band changed value.
                if (isDirty)
                {
                    if (isNewCustomPreset)
                    {
                        _customSettings.CustomPresets.Add(preset);
                    }

                    _comProxy.UpdateCustomSettings(JsonSerializer.SerializeToUtf8Bytes(_customSettings, _defaultSerializerOptions));
                    _appProfile.Parent.SaveProfile(_appProfile, _pluginId);
                }
            }

            Common.Logger.LogDebug(string.Empty);
        }


        /// <summary>
        /// Order matters here: the default preset's equalizer and the selected id are refreshed
        /// first, and UpdateIsDirty runs last because it reads both of them.
        /// </summary>
        private void OnCustomSettingsChanged(byte[] data)
        {
            Common.Logger.LogDebug(string.Empty);

            var newCustomSettings = Util.DeserializeJson<CustomSettings>(data);
            
            // If the new settings have no custom default preset, DefaultPreset keeps its current
            // band values.
            var newPreset = newCustomSettings.CustomPresets.Where(o => o.Id == DefaultPreset.Id).FirstOrDefault();
            if (newPreset != null)
            {
                (DefaultPreset.Equalizer as WiredAudioPresetEQ)?.UpdateProperties(new WiredAudioPresetEQArgs()
                {
                    Bass = newPreset.Properties.AudioEqualizer.Bass?.DefaultValue,
                    MidRange = newPreset.Properties.AudioEqualizer.MidRange?.DefaultValue,
                    Treble = newPreset.Properties.AudioEqualizer.Treble?.DefaultValue
                });
            }

            // The event fires only on an actual change, carrying the new id, which may be null.
            if (CurrentSelectedPresetId != newCustomSettings.CurrentSelectedPresetId)
            {
                Common.Logger.LogInformation($"Current selected preset changed : {newCustomSettings.CurrentSelectedPresetId}");

                CurrentSelectedPresetId = newCustomSettings.CurrentSelectedPresetId;
                CurrentSelectedPresetIdChanged?.Invoke(CurrentSelectedPresetId);
            }


            lock (_customSettings)
            {
                // Replaced under the same lock the setters use, so a setter does not see the swap
                // halfway through its update.
                _customSettings = newCustomSettings;
            }

            UpdateIsDirty();

            Common.Logger.LogDebug(string.Empty);
        }

        /// <summary>
        /// Raises IsDirtyChanged only when the computed value differs from the stored one.
        /// </summary>
        private void UpdateIsDirty()
        {
            var newIsDirty = GetIsDirty();
            if (IsDirty != newIsDirty)
            {
                IsDirty = newIsDirty;
                IsDirtyChanged?.Invoke(IsDirty);
            }
        }

        /// <summary>
        /// Compares each non-null band of DefaultPreset with the predefined default band, using 0
        /// when that band is absent and Preset.Default when there is no predefined default. For
        /// example, predefined Bass 0 against current Bass 2 makes the state dirty. Null bands are
        /// ignored, and selecting any preset other than the default is also dirty.
        /// </summary>
        private bool GetIsDirty()
        {
            var newIsDirty = false;

            var predifinedPreset = _defaultSettings.PredefinedPresets.Where(o => o.Id == Preset.Default.Id).FirstOrDefault() ?? Preset.Default;

            if (DefaultPreset.Equalizer != null)
            {
                if (DefaultPreset.Equalizer.Bass != null)
                {
                    var newValue = DefaultPreset.Equalizer.Bass.Value;
                    var predifinedPresetValue = predifinedPreset.Properties.AudioEqualizer.Bass?.DefaultValue ?? 0;

                    if (newValue != predifinedPresetValue)
                        newIsDirty = true;
                }

                if (DefaultPreset.Equalizer.MidRange != null) 
                {
                    var newValue = DefaultPreset.Equalizer.MidRange.Value;
                    var predifinedPresetValue = predifinedPreset.Properties.AudioEqualizer.MidRange?.DefaultValue ?? 0;

                    if (newValue != predifinedPresetValue)
                        newIsDirty = true;
                }

                if (DefaultPreset.Equalizer.Treble != null)
                {
                    var newValue = DefaultPreset.Equalizer.Treble.Value;
                    var predifinedPresetValue = predifinedPreset.Properties.AudioEqualizer.Treble?.DefaultValue ?? 0;

                    if (newValue != predifinedPresetValue)
                        newIsDirty = true;
                }
            }

            if (CurrentSelectedPresetId != Preset.Default.Id)
            {
                newIsDirty = true;
            }
            
            return newIsDirty;
        }


        /// <summary>
        /// Null properties are omitted, so bands the preset does not set stay absent from the JSON
        /// sent to the device.
        /// </summary>
        private static readonly JsonSerializerOptions _defaultSerializerOptions = new() { DefaultIgnoreCondition = JsonIgnoreCondition.WhenWritingNull};
    }
}
