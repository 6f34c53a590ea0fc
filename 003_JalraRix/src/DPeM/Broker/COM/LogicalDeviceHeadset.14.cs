using System;
using JalraRix.DPeM.Common.Models;
using static JalraRix.DPeM.Common.SysDevices;
using static JalraRix.DPeM.Common.SysObjects;
using static JalraRix.DPeM.Broker.Service.SysServices;
using static JalraRix.DPeM.Broker.DevOpsProxies;
using static DPeMClient.Reg;

using static System.Threading.Tasks.Task;
using static JalraRix.DPeM.Common.FUNCs;
using static JalraRix.DPeM.Common.ConstVals;
using static JalraRix.DPeM.Common.Structs;

using JalraRix.DPeM.Broker.Logging;
using static DPeMClient.MapArrays;
using DPeMClientRpcHelper;
using PelneVio.Common;

using JalraRix.DPeM.Broker.WIN;
using static JalraRix.DPeM.Broker.WIN.WinAPIs;

using System.Security.Principal;
using System.Runtime.InteropServices.Marshalling;
using JalraRix.DPeM.Broker.Service;

namespace JalraRix.DPeM.Broker.COM
{
    internal partial class LogicalDeviceHeadset : ILogicalDeviceHeadset
    {
        /// <summary>
        /// Subscriptions are not stored here; each handler is added straight to the underlying
        /// device object, so it is raised by that object and stays attached as long as that object
        /// lives.
        /// </summary>
        public event Action<bool> BoomMicChanged
        {
            add => _comObject.boomMicChanged += value;
            // Removal must pass the same delegate instance that was added, or the handler stays
            // attached.
            remove => _comObject.boomMicChanged -= value;
        }
        /// <summary>
        /// Forwards to the device object's support-change notification the same way as
        /// BoomMicChanged.
        /// </summary>
        public event Action<bool> IsBoomMicSupportedChanged
        {
            add => _comObject.isBoomMicSupportedChanged += value;
            remove => _comObject.isBoomMicSupportedChanged -= value;
        }
    }
}
