/*
 * Carries an IsQuickAccessMenuOSDEnabled flag with no device id, separate from the plain quick
 * access menu flag.
 */
using Newtonsoft.Json;

namespace Torritix.TechHub.Commodity.Peripheral
{
    public class IsQuickAccessMenuOSDEnabledChangedArgs : BaseEventArgs
    {
        public bool IsQuickAccessMenuOSDEnabled { get; private set; }

        [JsonConstructor]
        public IsQuickAccessMenuOSDEnabledChangedArgs(bool isQuickAccessMenuOSDEnabled) 
        { 
            IsQuickAccessMenuOSDEnabled = isQuickAccessMenuOSDEnabled;
        }
    }
}
