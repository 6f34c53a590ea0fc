/*
 * Carries a device's new back-lighting controls value as an int; the private setter leaves the
 * constructor as its only writer.
 */
using Newtonsoft.Json;

namespace Torritix.TechHub.Commodity.Peripheral
{
    public class BackLightingControlsChangedArgs : BaseEventArgs
    {
        public int BackLightingControls {  get; private set; }

        [JsonConstructor]
        public BackLightingControlsChangedArgs(string deviceId, int backLightingControls)
        {
            DeviceId = deviceId;
            BackLightingControls = backLightingControls;
        }
    }
}
