/*
 * Describes the active pen in one event: ids, support, pairing, proximity and pen-type flags, and
 * an int battery level. It extends EventArgs directly, so it has no DeviceId and the pen is known
 * only by its own ids.
 */
using Newtonsoft.Json;
using System;

namespace Torritix.TechHub.Commodity.Peripheral
{
    public class ActivePenInformationChangedArgs : EventArgs
    {
        public string  ItemId { get; private set;}
        public string PenId { get; private set; }
        public string AesSn { get; private set; }
        public string BtId { get; private set; }
        public bool IsSupported { get; private set; }
        public bool IsPaired { get; private set; }
        public bool IsInProx { get; private set; }
        public bool IsBtPen { get; private set; }
        public int BatteryLevel { get; private set; }

        /// <summary>
        /// Json.NET calls this constructor and matches each parameter to a JSON key by name,
        /// ignoring case; the private setters give it no other way in.
        /// </summary>
        [JsonConstructor]
        public ActivePenInformationChangedArgs(
            string itemId, 
            string penId, 
            string aesSn, 
            string btId, 
            bool isSupported, 
            bool isPaired,
            bool isInProx,
            bool isBtPen,
            int batteryLevel
            )
        {
            ItemId = itemId;
            PenId = penId;
            AesSn = aesSn;
            BtId = btId;
            IsSupported = isSupported;
            IsPaired = isPaired;
            IsInProx = isInProx;
            IsBtPen = isBtPen;
            BatteryLevel = batteryLevel;
        }
    }
}
