/*
 * Reports five band gains for one device in a single event. Json.NET matches band1Gain to
 * band5Gain against JSON keys by name; a key absent from the payload leaves that band at zero.
 */
using Newtonsoft.Json;

namespace Torritix.TechHub.Commodity.Peripheral
{
    public class BandsGainChangedArgs : BaseEventArgs
    {
        public int Band1Gain { get; private set; }
        public int Band2Gain { get; private set; }
        public int Band3Gain { get; private set; }
        public int Band4Gain { get; private set; }
        public int Band5Gain { get; private set; }

        [JsonConstructor]

        public BandsGainChangedArgs(string deviceId, int band1Gain, int band2Gain, int band3Gain, int band4Gain, int band5Gain)
        {
            DeviceId = deviceId;
            Band1Gain = band1Gain;
            Band2Gain = band2Gain;
            Band3Gain = band3Gain;
            Band4Gain = band4Gain;
            Band5Gain = band5Gain;
        }
    }
}
