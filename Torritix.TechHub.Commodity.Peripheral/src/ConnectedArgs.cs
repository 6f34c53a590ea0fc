/*
 * Signals a device connection by id alone; it extends EventArgs directly and defines its own
 * DeviceId with a private setter.
 */
using Newtonsoft.Json;
using System;

namespace Torritix.TechHub.Commodity.Peripheral
{
    public class ConnectedArgs : EventArgs
    {
        public string DeviceId { get; private set; }

        [JsonConstructor]
        public ConnectedArgs(string deviceId)
        {
            DeviceId = deviceId;
        }
    }
}
