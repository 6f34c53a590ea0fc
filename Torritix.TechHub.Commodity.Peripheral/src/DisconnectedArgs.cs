/*
 * Signals a device disconnection by id; like the connect event it extends EventArgs directly and
 * keeps DeviceId privately settable.
 */
using Newtonsoft.Json;
using System;

namespace Torritix.TechHub.Commodity.Peripheral
{
    public class DisconnectedArgs : EventArgs
    {
        public string DeviceId { get; private set;}

        [JsonConstructor]

        public DisconnectedArgs(string deviceId)
        {
            DeviceId = deviceId;
        }
    }
}
