/*
 * Carries a device's new anti-flicker setting as a plain int, set once in the constructor that
 * Json.NET uses.
 */
using Newtonsoft.Json;

namespace Torritix.TechHub.Commodity.Peripheral
{
    public class AntiFlickerChangedArgs : BaseEventArgs
    {
        public int AntiFlicker { get; private set; }

        [JsonConstructor]
        public AntiFlickerChangedArgs(string deviceId, int antiFlicker)
        {
            DeviceId = deviceId;
            AntiFlicker = antiFlicker;
        }
    }
}
