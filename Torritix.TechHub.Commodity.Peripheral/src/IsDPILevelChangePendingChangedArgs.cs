/*
 * Reports a device's pending DPI level change flag; Json.NET matches the upper-case parameter name
 * to JSON keys without regard to case.
 */
using Newtonsoft.Json;

namespace Torritix.TechHub.Commodity.Peripheral
{
    public class IsDPILevelChangePendingChangedArgs : BaseEventArgs
    {
        public bool isDPILevelChangePending { get; private set; }

        [JsonConstructor]
        public IsDPILevelChangePendingChangedArgs(string deviceId, bool IsDPILevelChangePending)
        {
            DeviceId = deviceId;
            isDPILevelChangePending = IsDPILevelChangePending;
        }
    }
}
