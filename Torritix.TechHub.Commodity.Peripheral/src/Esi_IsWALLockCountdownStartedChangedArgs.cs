/*
 * Carries an IsWALLockCountdownStarted flag; the constructor takes no device id and leaves the
 * inherited DeviceId unset.
 */
using Newtonsoft.Json;

namespace Torritix.TechHub.Commodity.Peripheral
{
    public class Esi_IsWALLockCountdownStartedChangedArgs : BaseEventArgs
    {
        public bool IsWALLockCountdownStarted { get; private set; }

        [JsonConstructor]
        public Esi_IsWALLockCountdownStartedChangedArgs(bool isWALLockCountdownStarted)
        {
            IsWALLockCountdownStarted = isWALLockCountdownStarted;
        }
    }
}
