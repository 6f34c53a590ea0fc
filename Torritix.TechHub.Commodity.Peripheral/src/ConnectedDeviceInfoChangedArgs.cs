/*
 * Hands over connected-device info as a raw JArray, kept by reference without parsing, so its
 * shape is left to the listener.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;

namespace Torritix.TechHub.Commodity.Peripheral
{
    public class ConnectedDeviceInfoChangedArgs : EventArgs
    {
        public JArray ConnectedDeviceInfo { get; private set; }

        [JsonConstructor]
        public ConnectedDeviceInfoChangedArgs(JArray connectedDeviceInfo)
        {
            ConnectedDeviceInfo = connectedDeviceInfo;
        }
    }

}
