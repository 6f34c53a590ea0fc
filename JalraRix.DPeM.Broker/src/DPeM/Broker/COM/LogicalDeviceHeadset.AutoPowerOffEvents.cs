/*
 * Forwards auto power-off change subscriptions to the matching events on _comObject, so handlers
 * are stored and raised there rather than here.
 */
using System;

namespace JalraRix.DPeM.Broker.COM
{
    internal partial class LogicalDeviceHeadset : ILogicalDeviceHeadset
    {
        public event Action<bool> IsAutoPowerOffEnabledChanged
        {
            add => _comObject.isAutoPowerOffEnabledChanged += value;
            // Removal needs a delegate equal to the one added, or the handler stays attached.
            remove => _comObject.isAutoPowerOffEnabledChanged -= value;
        }

        public event Action<int> AutoPowerOffIntervalChanged
        {
            add => _comObject.autoPowerOffIntervalChanged += value;
            remove => _comObject.autoPowerOffIntervalChanged -= value;
        }
    }
}
