/*
 * Collects the I/O device profiles that belong to this device's plugin from every app profile in
 * the profile manager. It keeps at most one global profile and one app-specific profile per guid.
 * The constructor subscribes to new app profiles and replays existing ones through the same
 * handler, which in turn subscribes to each app profile's later device-profile additions. Every
 * candidate passes through TryAddDeviceProfile, which raises GlobalProfileAdded or
 * AppSpecificProfileAdded once per accepted profile.
 */
using System;
using System.Linq;
using JalraRix.DPeM.Broker.COM;
using PelneVio.Common;

namespace JalraRix.DPeM.Broker
{
    /// <summary>
    /// LogicalDeviceIO
    /// </summary>
    internal class LogicalDeviceIO : LogicalDevice, ILogicalDeviceIO
    {
        public IDeviceProfileIO GlobalProfile { get; private set; }

        public event Action<IDeviceProfileIO> GlobalProfileAdded;

        public event Action<IDeviceProfileIO> AppSpecificProfileAdded;

        private ProfileManager _profileManager;
        private IDeviceProfileIO _currentSelectedAppSpecificProfile;
        public IDeviceProfileIO CurrentSelectedAppSpecificProfile
        {
            get => _currentSelectedAppSpecificProfile;
            set {
                // For an interface-typed value != compares references, so assigning the same
                // profile again raises nothing, while assigning null over a selection raises the
                // event with null.
                if (_currentSelectedAppSpecificProfile != value) {
                    _currentSelectedAppSpecificProfile = value;
                    CurrentSelectedAppSpecificProfileChanged?.Invoke(_currentSelectedAppSpecificProfile);
                } 
            }
        }
        public event Action<IDeviceProfileIO> CurrentSelectedAppSpecificProfileChanged;

        /// <summary>
        /// Only TryAddDeviceProfile adds to this list, and it skips any guid already present.
        /// </summary>
        public System.Collections.Generic.IList<IDeviceProfileIO> AppSpecificProfiles { get; private set; } = new System.Collections.Generic.List<IDeviceProfileIO>();

        public LogicalDeviceIO(DeviceManager deviceManager, PhysicalDevice physicalDevice, object comObject)
            : base(deviceManager, physicalDevice, comObject)

        {
            Logger.LogDebug("LogicalDeviceIO enter");
         
            // The cast requires the device manager's client to be a Client; any other type throws
            // InvalidCastException here.
            _profileManager = ((Client)_deviceManager.Client).ProfileManager;
            _profileManager.AppProfileCreated += OnAppProfileCreated;
            // Replaying after subscribing also covers app profiles created before this device
            // existed.
            foreach (var appProfile in _profileManager.AppProfiles) {
                OnAppProfileCreated(appProfile);
            }

            Logger.LogDebug("LogicalDeviceIO exit");
        }

        /// <summary>
        /// Detaches the handlers that the constructor and OnAppProfileCreated attached, for every
        /// app profile known to the profile manager at the time the device is disposed.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                _profileManager.AppProfileCreated -= OnAppProfileCreated;
                foreach (var appProfile in _profileManager.AppProfiles)
                {
                    appProfile.DeviceProfileAdded -= OnDeviceProfileAdded;
                }
            }
            // Base cleanup runs only after the handlers are detached.
            base.Dispose(disposing);
        }

        private void OnAppProfileCreated(AppProfile appProfile)
        {
            Logger.LogDebug("OnAppProfileCreated enter");

            appProfile.DeviceProfileAdded += OnDeviceProfileAdded;

            // The factory builds a DeviceProfileIO; a null result means this app profile has no
            // profile for this plugin yet, and the DeviceProfileAdded handler attached just above
            // can still deliver it later.
            var deviceProfile = (IDeviceProfileIO)appProfile.GetDeviceProfile(PluginId, (appProfileDelegate, comObject) => new DeviceProfileIO(appProfileDelegate, comObject));
            if (deviceProfile != null) { 
                TryAddDeviceProfile(deviceProfile);
            }

            Logger.LogDebug("OnAppProfileCreated exit");
        }

        private void OnDeviceProfileAdded(string pluginId, object deviceProfile) {
            // Profiles for other plugins are ignored; a matching one is cast to IDeviceProfileIO,
            // which throws if the object is of another type.
            if (pluginId == PluginId)
            {
                TryAddDeviceProfile((IDeviceProfileIO)deviceProfile);
            }
        }

        private void TryAddDeviceProfile(IDeviceProfileIO deviceProfile)
        {
            Logger.LogDebug("TryAddDeviceProfile enter");

            // Example: with GlobalProfile already set, a second profile carrying
            // AppProfile.GlobalProfileId is dropped silently; an app-specific profile whose guid
            // is already listed is dropped likewise, so the first arrival wins.
            if (deviceProfile.ProfileGuid == AppProfile.GlobalProfileId)
            {
                // Global profiles
                if (GlobalProfile == null)
                {
                    Logger.LogInformation("Adding global profile guid : " + deviceProfile.ProfileGuid);
                    GlobalProfile = deviceProfile;
                    GlobalProfileAdded?.Invoke(GlobalProfile);
                }
            }
            else
            {
                // App specific profiles
                if (!AppSpecificProfiles.Where(o => o.ProfileGuid == deviceProfile.ProfileGuid).Any())
                {
                    Logger.LogInformation("Adding app specific profile guid : " + deviceProfile.ProfileGuid);
                    AppSpecificProfiles.Add(deviceProfile);
                    AppSpecificProfileAdded?.Invoke(deviceProfile);
                }
            }
            Logger.LogDebug("TryAddDeviceProfile exit");
        }
    }
}
