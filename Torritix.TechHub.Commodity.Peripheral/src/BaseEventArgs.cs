/*
 * Base for most device events: holds DeviceId, which derived constructors assign through its
 * public setter.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;

namespace Torritix.TechHub.Commodity.Peripheral
{
    public class BaseEventArgs : EventArgs
    {
        public string DeviceId { get; set; }

        public BaseEventArgs() { }
    }
}
