/*
 * Reports a device's auto power-off interval as a bare int; the code attaches no unit or range to
 * it.
 */
using Newtonsoft.Json;

namespace Torritix.TechHub.Commodity.Peripheral
{
    public class AutoPowerOffIntervalChangedArgs : BaseEventArgs
    {
        public int Interval { get; private set; }

        [JsonConstructor]
        public AutoPowerOffIntervalChangedArgs(string deviceId, int interval)
        {
            DeviceId = deviceId;
            Interval = interval;
        }
    }
}
