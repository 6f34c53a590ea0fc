/*
 * Forwards subscriptions for the selected-preset and sidetone-level events directly to delegates
 * on _comObject, so handlers are stored there rather than in this wrapper.
 */
using System;

namespace JalraRix.DPeM.Broker.COM
{
    internal partial class LogicalDeviceHeadset : ILogicalDeviceHeadset
    {
        public event Action<int> SelectedPresetChanged
        {
            add => _comObject.selectedPresetChanged += value;
            // Removal drops one matching registration, so a handler added twice needs two
            // removals.
            remove => _comObject.selectedPresetChanged -= value;
        }
        public event Action<int> SidetoneLevelChanged
        {
            add => _comObject.sidetoneLevelChanged += value;
            remove => _comObject.sidetoneLevelChanged -= value;
        }
    }
}
