/*
 * Carries a WALLockCountdown int with no device id; the code gives the number no unit.
 */
using Newtonsoft.Json;

namespace Torritix.TechHub.Commodity.Peripheral
{
    public class Esi_WALLockCountdownChangedArgs : BaseEventArgs
    {
        public int WALLockCountdown { get; private set; }

        [JsonConstructor]
        public Esi_WALLockCountdownChangedArgs(int wALLockCountdown)
        {
            WALLockCountdown = wALLockCountdown;
        }
    }
}
