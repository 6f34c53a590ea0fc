/*
 * Keeps a wired audio device's three plugin settings (IMicNS, volume adjustment tone, mic mute
 * sound) and its mute status in step with the settings manager, the global app profile and the COM
 * object. The Set methods only write to the settings manager. New values come back through
 * OnDevicePluginSettingsChanged, which updates the property and raises its changed event. The
 * device profile may exist at construction or arrive later through DeviceProfileAdded; either way
 * InitializeDeviceProfile loads stored values or profile defaults once. IsDirty is recomputed
 * after each change.
 */
using PelneVio.Common;
using System;
using ILogicalWiredAudioCOM = JalraRix.DPeM.Broker.COM.ILogicalWiredAudio;
using LogicalWiredAudioCOM = JalraRix.DPeM.Broker.COM.LogicalWiredAudio;

namespace JalraRix.DPeM.Broker
{
    internal class LogicalWiredAudio : LogicalDevice, ILogicalWiredAudio
    {
        #region Fields

        /// <summary>
        /// Global app profile looked up at construction. When it is null, no device profile is ever
        /// attached, because both routes to InitializeDeviceProfile go through it.
        /// </summary>
        private AppProfile _appProfile;
        private SettingsManager _settingsManager;
        /// <summary>
        /// Proxy over the COM wrapper, and the source of MuteStatus and its change notifications.
        /// </summary>
        private ILogicalWiredAudioCOM _comProxy;

        #endregion

        #region Public methods

        public LogicalWiredAudio(DeviceManager deviceManager, PhysicalDevice physicalDevice, object comObject) :
            base(deviceManager, physicalDevice, comObject)
        {
            Logger.LogDebug("LogicalWiredAudio enter");

            _appProfile = ((Client)DeviceManager.Client).ProfileManager.GetAppProfile(AppProfile.GlobalProfileId);
            _settingsManager = (SettingsManager)((Client)DeviceManager.Client).SettingsManager;
            _comProxy = COMProxy<ILogicalWiredAudioCOM>.CreateProxy(new LogicalWiredAudioCOM(_comObject));

            // After initialization, settings written through the Set methods reach the properties
            // only through this handler.
            _settingsManager.DevicePluginSettingsChanged += OnDevicePluginSettingsChanged;

            // The handler is attached before the first read. The initial MuteStatus is copied from
            // the COM object without raising MuteStatusChanged.
            _comProxy.MuteStatusChanged += OnMuteStatusChanged;
            MuteStatus = _comProxy.MuteStatus;

            if (_appProfile != null)
            {
                // Subscribing first covers a profile added later. If GetDeviceProfile already
                // returns one, it is initialized here, and InitializeDeviceProfile then ignores
                // any further profile because DeviceProfile is no longer null.
                _appProfile.DeviceProfileAdded += OnDeviceProfileAdded;
                // The lambda builds a DeviceProfileWiredAudio from the app profile and p. Whether
                // it runs is up to GetDeviceProfile. A null result leaves DeviceProfile unset
                // until OnDeviceProfileAdded supplies one.
                object deviceProfile = _appProfile.GetDeviceProfile(PluginId, (appProfile, p) => new DeviceProfileWiredAudio(appProfile, p));
                if (deviceProfile != null)
                {
                    InitializeDeviceProfile((IDeviceProfileWiredAudio)deviceProfile);
                }
            }

            Logger.LogDebug("LogicalWiredAudio exit");
        }

        ~LogicalWiredAudio()
        {
            Logger.LogDebug("~LogicalWiredAudio exit");

            if (_appProfile != null)
            {
                _appProfile.DeviceProfileAdded -= OnDeviceProfileAdded;
            }

            Logger.LogDebug("~LogicalWiredAudio exit");
        }

        /// <summary>
        /// Detaches the handlers attached to the settings manager, the app profile and the device
        /// profile, which outlive a removed device, so they no longer reach this object.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Handlers are detached only on explicit disposal, while the base Dispose runs in both
            // cases.
            if (disposing)
            {
                _settingsManager.DevicePluginSettingsChanged -= OnDevicePluginSettingsChanged;
                if (_appProfile != null)
                {
                    _appProfile.DeviceProfileAdded -= OnDeviceProfileAdded;
                }
                if (DeviceProfile != null)
                {
                    ((DeviceProfileWiredAudio)DeviceProfile).IsDirtyChanged -= OnDeviceProfileIsDirtyChanged;
                }
            }
            base.Dispose(disposing);
        }

        public IDeviceProfileWiredAudio DeviceProfile { get; private set; }

        public event Action<IDeviceProfileWiredAudio> DeviceProfileAdded;

        /// <summary>
        /// Writes each supported setting's profile default through the Set methods, then resets the
        /// profile's own state. The properties change through OnDevicePluginSettingsChanged, not
        /// here. Does nothing when no profile is attached.
        /// </summary>
        public void ResetToDefault()
        {
            Logger.LogDebug("ResetToDefault enter");

            if (DeviceProfile != null)
            {
                if (DeviceProfile.IsIMicNSSupported)
                {
                    SetIsIMicNSEnabled(((DeviceProfileWiredAudio)DeviceProfile).DefaultIsIMicNSEnabled);
                }

                if (DeviceProfile.IsVolumeAdjustmentToneSupported)
                {
                    SetVolumeAdjustmentTone(((DeviceProfileWiredAudio)DeviceProfile).DefaultVolumeAdjustmentTone);
                }

                if (DeviceProfile.IsMicMuteSoundSupported)
                {
                    SetIsMicMuteSoundEnabled(((DeviceProfileWiredAudio)DeviceProfile).DefaultIsMicMuteSoundEnabled);
                }

                ((DeviceProfileWiredAudio)DeviceProfile).ResetToDefault();
            }


            Logger.LogDebug("ResetToDefault exit");
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Only the first profile is attached; later calls are ignored. DeviceProfileAdded fires
        /// before settings are loaded, so subscribers see the new profile while the properties
        /// still hold their earlier values.
        /// </summary>
        private void InitializeDeviceProfile(IDeviceProfileWiredAudio deviceProfile)
        {
            if (DeviceProfile == null)
            {
                Logger.LogInformation("Initializing device profile for pluginId : " + PluginId);

                DeviceProfile = deviceProfile;

                DeviceProfileAdded?.Invoke(deviceProfile);

                ((DeviceProfileWiredAudio)DeviceProfile).IsDirtyChanged += OnDeviceProfileIsDirtyChanged;

                if (DeviceProfile.IsIMicNSSupported)
                {
                    // A stored value wins over the default, and a null (nothing stored) falls back
                    // to the profile default. The changed event fires only if the result differs
                    // from the current property.
                    object currentIsIMicNSEnabled = _settingsManager.GetDevicePluginSettingBase(PluginId, "WiredAudioIMicNS");
                    bool newIsIMicNSEnabled = (currentIsIMicNSEnabled != null) ?
                            Convert.ToBoolean(currentIsIMicNSEnabled) :
                            ((DeviceProfileWiredAudio)DeviceProfile).DefaultIsIMicNSEnabled;
                    if (IsIMicNSEnabled != newIsIMicNSEnabled)
                    {
                        IsIMicNSEnabled = newIsIMicNSEnabled;
                        IsIMicNSEnabledChanged?.Invoke(newIsIMicNSEnabled);
                    }
                }

                if (DeviceProfile.IsVolumeAdjustmentToneSupported)
                {
                    object currentVolumeAdjustmentTone = _settingsManager.GetDevicePluginSettingBase(PluginId, "WiredAudioVolumeAdjustmentTone");
                    // A missing setting becomes -1, and any negative value falls back to the
                    // default. For example, stored 3 gives 3, while stored -5 or nothing stored
                    // gives DefaultVolumeAdjustmentTone.
                    int newVolumeAdjustmentToneValue = (currentVolumeAdjustmentTone != null) ?
                            Convert.ToInt32(currentVolumeAdjustmentTone) :
                            -1;
                    int newVolumeAdjustmentTone = (newVolumeAdjustmentToneValue >= 0) ?
                            newVolumeAdjustmentToneValue :
                            ((DeviceProfileWiredAudio)DeviceProfile).DefaultVolumeAdjustmentTone;
                    if (VolumeAdjustmentTone != newVolumeAdjustmentTone)
                    {
                        VolumeAdjustmentTone = newVolumeAdjustmentTone;
                        VolumeAdjustmentToneChanged?.Invoke(newVolumeAdjustmentTone);
                    }
                }

                if (DeviceProfile.IsMicMuteSoundSupported)
                {
                    object currentMicMuteSoundEnabled = _settingsManager.GetDevicePluginSettingBase(PluginId, "WiredAudioMicMuteSound");
                    bool newIsMicMuteSoundEnabled = (currentMicMuteSoundEnabled != null) ?
                            Convert.ToBoolean(currentMicMuteSoundEnabled) :
                            ((DeviceProfileWiredAudio)DeviceProfile).DefaultIsMicMuteSoundEnabled;
                    if (IsMicMuteSoundEnabled != newIsMicMuteSoundEnabled)
                    {
                        IsMicMuteSoundEnabled = newIsMicMuteSoundEnabled;
                        IsMicMuteSoundEnabledChanged?.Invoke(newIsMicMuteSoundEnabled);
                    }
                }

                // Runs after all three properties are settled, so the comparison uses their final
                // values.
                UpdateIsDirty();
            }
        }

        private void OnDeviceProfileAdded(string pluginId, object deviceProfile)
        {
            Logger.LogDebug("OnDeviceProfileAdded enter");

            // The app profile raises this for profiles of any plugin, and only one matching this
            // device's plugin id is taken.
            if (pluginId == PluginId)
            {
                InitializeDeviceProfile((IDeviceProfileWiredAudio)deviceProfile);
            }

            Logger.LogDebug("OnDeviceProfileAdded exit");
        }

        private void OnMuteStatusChanged(bool newValue)
        {
            // Events fire only on a real change, so repeated COM notifications with the same value
            // are dropped.
            if (MuteStatus != newValue)
            {
                Logger.LogInformation($"Updating to newValue = {newValue}");

                MuteStatus = newValue;

                MuteStatusChanged?.Invoke(this, newValue);
            }
        }

        private void OnDevicePluginSettingsChanged(bool isGlobal, string pluginId, string key, string value)
        {
            // Global settings and other plugins' settings are ignored. Values arrive as strings.
            // Convert.ToBoolean accepts "True" or "False" in any case, Convert.ToInt32 expects a
            // decimal integer, and other text throws a FormatException.
            if (!isGlobal && (pluginId == PluginId))
            {
                if (key == "WiredAudioIMicNS")
                {
                    bool newIsIMicNSEnabled = Convert.ToBoolean(value);
                    if (IsIMicNSEnabled != newIsIMicNSEnabled)
                    {
                        Logger.LogInformation($"Updating isIMicNSEnabled = {newIsIMicNSEnabled}");

                        IsIMicNSEnabled = newIsIMicNSEnabled;

                        IsIMicNSEnabledChanged?.Invoke(newIsIMicNSEnabled);
                    }
                }
                else if (key == "WiredAudioVolumeAdjustmentTone")
                {
                    int newVolumeAdjustmentTone = Convert.ToInt32(value);
                    if (VolumeAdjustmentTone != newVolumeAdjustmentTone)
                    {
                        Logger.LogInformation($"Updating volumeAdjustmentTone = {newVolumeAdjustmentTone}");

                        VolumeAdjustmentTone = newVolumeAdjustmentTone;

                        VolumeAdjustmentToneChanged?.Invoke(newVolumeAdjustmentTone);
                    }
                }
                else if (key == "WiredAudioMicMuteSound")
                {
                    bool newIsMicMuteSoundEnabled = Convert.ToBoolean(value);
                    if (IsMicMuteSoundEnabled != newIsMicMuteSoundEnabled)
                    {
                        Logger.LogInformation($"Updating isMicMuteSoundEnabled = {newIsMicMuteSoundEnabled}");

                        IsMicMuteSoundEnabled = newIsMicMuteSoundEnabled;

                        IsMicMuteSoundEnabledChanged?.Invoke(newIsMicMuteSoundEnabled);
                    }
                }

                // Runs for every non-global key of this plugin, whether or not it is one of the
                // three handled above.
                UpdateIsDirty();
            }
        }

        #endregion

        #region ILogicalWiredAudio impementation

        public bool IsIMicNSEnabled { get; private set; }

        public int VolumeAdjustmentTone { get; private set; }

        public bool IsMicMuteSoundEnabled { get; private set; }

        /// <summary>
        /// Only persists the value. IsIMicNSEnabled changes solely through
        /// OnDevicePluginSettingsChanged or InitializeDeviceProfile. The same holds for the two
        /// setters below.
        /// </summary>
        public void SetIsIMicNSEnabled(bool value)
        {
            _settingsManager.SetDevicePluginSetting(PluginId, "WiredAudioIMicNS", value);
        }

        public void SetVolumeAdjustmentTone(int value)
        {
            _settingsManager.SetDevicePluginSetting(PluginId, "WiredAudioVolumeAdjustmentTone", value);
        }

        public void SetIsMicMuteSoundEnabled(bool value)
        {
            _settingsManager.SetDevicePluginSetting(PluginId, "WiredAudioMicMuteSound", value);
        }

        public event Action<bool> IsIMicNSEnabledChanged;

        public event Action<int> VolumeAdjustmentToneChanged;

        public event Action<bool> IsMicMuteSoundEnabledChanged;

        /// <summary>
        /// The sender argument is this instance, so one handler can serve several devices.
        /// </summary>
        public event Action<ILogicalWiredAudio, bool> MuteStatusChanged;

        public bool MuteStatus { get; private set; }

        #endregion

        #region IClientPluginComponent implementation

        public bool IsDirty { get; private set; }

        public event Action<ILogicalWiredAudio, bool> IsDirtyChanged;

        /// <summary>
        /// Recombines the profile's own dirty flag with the setting comparisons.
        /// </summary>
        private void OnDeviceProfileIsDirtyChanged(bool isDirty)
        {
            UpdateIsDirty();
        }

        #endregion

        #region Private methods

        /// <summary>
        /// IsDirtyChanged fires only on a transition, not on every recomputation.
        /// </summary>
        private void UpdateIsDirty()
        {
            bool isDirty = GetIsDirty();

            if (IsDirty != isDirty)
            {
                IsDirty = isDirty;
                IsDirtyChanged?.Invoke(this, isDirty);
            }
        }

        /// <summary>
        /// Dirty when any supported setting differs from its profile default or the profile reports
        /// itself dirty. Unsupported settings are ignored, and with no profile the result is false.
        /// For example, with tone supported, default 2 and current 5, the result is true even if
        /// the other settings match.
        /// </summary>
        private bool GetIsDirty()
        {
            bool isDirty = false;

            if (DeviceProfile != null)
            {
                if (DeviceProfile.IsIMicNSSupported && IsIMicNSEnabled != ((DeviceProfileWiredAudio)DeviceProfile).DefaultIsIMicNSEnabled)
                {
                    isDirty = true;
                }

                if (DeviceProfile.IsVolumeAdjustmentToneSupported && VolumeAdjustmentTone != ((DeviceProfileWiredAudio)DeviceProfile).DefaultVolumeAdjustmentTone)
                {
                    isDirty = true;
                }

                if (DeviceProfile.IsMicMuteSoundSupported && IsMicMuteSoundEnabled != ((DeviceProfileWiredAudio)DeviceProfile).DefaultIsMicMuteSoundEnabled)
                {
                    isDirty = true;
                }

                isDirty |= ((DeviceProfileWiredAudio)DeviceProfile).IsDirty;
            }

            return isDirty;
        }

        #endregion
    }
}
