/*
 * Mirrors a COM sensor's distance, confidence and presence readings in three cached fields and
 * republishes changes as a .NET event. The constructor attaches to the COM change callback and
 * then reads the current values into the cache. Later callbacks update the cache only when a value
 * differs, and GetHODData answers from the cache without calling COM.
 */
using JalraRix.DPeM.Broker.COM;
using PelneVio.Common;
using System;
using System.Runtime.InteropServices;

namespace JalraRix.DPeM.Broker
{
    /// <summary>
    /// LogicalDeviceHODSensor
    /// </summary>
    internal class LogicalDeviceHODSensor : LogicalDevice, ILogicalDeviceHODSensor
    {
        private int _distance = 0;
        private int _confidance = 0;
        private bool _presence = false;

        public event Action<ILogicalDeviceHODSensor, int, int, bool> HodDataChanged;

        public LogicalDeviceHODSensor(DeviceManager deviceManager, PhysicalDevice physicalDevice, object comObject)
            : base(deviceManager, physicalDevice, comObject)
        {
            Logger.LogDebug("Enter");
            try
            {
                // Subscribe to callback
                dynamic comObjectDynamic = _comObject;
                comObjectDynamic.hodDataChanged += new Action<int, int, bool>(OnHodDataChanged);

                // Invoke the method and set return value
                _comObject.getHODData(ref _distance, ref _confidance, ref _presence);
            }
            catch (COMException e)
            {
                // Only COMException is caught; it is logged and rethrown, so construction fails
                // and no device object is produced.
                Logger.LogError("COM call failed: " + e.Message);
                throw;
            }
            Logger.LogDebug("Exit");
        }

        private void OnHodDataChanged(int distance, int confidance, bool presence)
        {
            // Example: cache (120, 80, true) and callback (120, 80, false) differ in presence, so
            // all three fields are overwritten and HodDataChanged fires once; a repeat of (120,
            // 80, false) then raises nothing.
            if (_distance != distance || _confidance != confidance || _presence != presence)
            {
                _distance = distance;
                _confidance = confidance;
                _presence = presence;
                Logger.LogInformation($"Updated (distance, confidence, presence) = ({distance}, {confidance}, {presence})");
                HodDataChanged?.Invoke(this, distance, confidance, presence);
            }
        }

        public void GetHODData(ref int distance, ref int confidance, ref int presence)
        {
            Logger.LogInformation($"Returning => (distance, confidence, presence) = ({_distance}, {_confidance}, {_presence})");
            distance = _distance;
            confidance = _confidance;
            // Presence leaves through an int parameter: true becomes 1, false becomes 0.
            presence = _presence == true ? 1 : 0;
        }
    }
}
