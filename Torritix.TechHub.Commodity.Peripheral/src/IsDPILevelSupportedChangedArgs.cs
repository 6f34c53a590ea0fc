/*
 * Reports a device's DPI level support flag through a property named IsDPILevelSupportedChanged,
 * holding the bool as passed.
 */
using Newtonsoft.Json;

namespace Torritix.TechHub.Commodity.Peripheral
{
    public class IsDPILevelSupportedChangedArgs : BaseEventArgs
    {
        public bool IsDPILevelSupportedChanged { get; private set; }

        [JsonConstructor]
        public IsDPILevelSupportedChangedArgs(string deviceId, bool isDPILevelSupportedChanged)
        {
            DeviceId = deviceId;
            IsDPILevelSupportedChanged = isDPILevelSupportedChanged;
        }
    }
}
