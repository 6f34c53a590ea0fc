/*
 * Carries an IsDongleMgmtSupported flag; it extends EventArgs directly, so it has no DeviceId at
 * all.
 */
using Newtonsoft.Json;
using System;

namespace Torritix.TechHub.Commodity.Peripheral
{
    public class IsDongleMgmtSupportedChangedArgs : EventArgs
    {
        public bool IsDongleMgmtSupported { get; private set; }

        [JsonConstructor]
        public IsDongleMgmtSupportedChangedArgs(bool isDongleMgmtSupported)
        {
            IsDongleMgmtSupported = isDongleMgmtSupported;
        }
    }
}
