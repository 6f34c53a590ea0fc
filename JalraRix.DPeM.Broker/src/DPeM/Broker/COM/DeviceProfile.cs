/*
 * Exposes a COM device profile through IDeviceProfile by forwarding every property read, method
 * call and event subscription to the wrapped object with late-bound dynamic dispatch, so member
 * names are resolved against the COM object only at runtime.
 */
using System;
using System.Collections.Generic;

namespace JalraRix.DPeM.Broker.COM
{
    internal class DeviceProfile : IDeviceProfile
    {
        /// <summary>
        /// Stored as dynamic, so a missing or misnamed member fails with a runtime binder
        /// exception, not a compile error.
        /// </summary>
        private readonly dynamic _comObject;

        public DeviceProfile(object comObject)
        {
            _comObject = comObject;
        }

        public string PluginId => _comObject.pluginId;

        public byte[] DefaultSettings => _comObject.defaultSettings;

        public byte[] CustomSettings => _comObject.customSettings;

        public void UpdateCustomSettings(byte[] customSettings)
        {
            _comObject.updateCustomSettings(customSettings);
        }

        /// <summary>
        /// Handlers attach directly to the COM event and no local handler list is kept, so removal
        /// needs the same delegate instance.
        /// </summary>
        public event Action<byte[]> CustomSettingsChanged
        {
            add => _comObject.customSettingsChanged += value;
            remove => _comObject.customSettingsChanged -= value;
        }

        /// <summary>
        /// The dynamic result is converted to IEnumerable&lt;object&gt; at runtime, which throws if
        /// the value cannot be converted.
        /// </summary>
        public IEnumerable<object> DefaultActions => _comObject.defaultActions;

        public IEnumerable<object> AssignedActions => _comObject.assignedActions;

        public void AssignAction(int buttonOrKeyId, string actionId, string dataOnPress, string dataOnRelease, string displayData, string buttonOrKeyName)
        {
            _comObject.assignAction(buttonOrKeyId, actionId, dataOnPress, dataOnRelease, displayData, buttonOrKeyName);
        }

        public void DeleteAssignedAction(int buttonOrKeyId)
        {
            _comObject.deleteAssignedAction(buttonOrKeyId);
        }

        public void DeleteAllAssignedActions()
        {
            _comObject.deleteAllAssignedActions();
        }

        public event Action<int, object> AssignedActionAdded
        {
            // Forwards to the COM event assignedActionsAdded.
            add => _comObject.assignedActionsAdded += value;
            remove => _comObject.assignedActionsAdded -= value;
        }

        public event Action<int> AssignedActionRemoved
        {
            // Forwards to the COM event assignedActionsDeleted.
            add => _comObject.assignedActionsDeleted += value;
            remove => _comObject.assignedActionsDeleted -= value;
        }
    }
}
