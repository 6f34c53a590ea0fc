/*
 * Carries an IsCameraSensorCovered flag with no device id, so the inherited DeviceId stays null
 * unless assigned later.
 */
using Newtonsoft.Json;

namespace Torritix.TechHub.Commodity.Peripheral
{
    public class Esi_IsCameraSensorCoveredChangedArgs : BaseEventArgs
    {
        public bool IsCameraSensorCovered { get; private set; }

        [JsonConstructor]
        public Esi_IsCameraSensorCoveredChangedArgs(bool isCameraSensorCovered)
        {
            IsCameraSensorCovered = isCameraSensorCovered;
        }
    }
}
