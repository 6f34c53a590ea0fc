/*
 * Forwards two headset events straight to the wrapped _comObject, so this wrapper keeps no handler
 * list of its own and subscribers attach to the underlying object.
 */
using System;
using JalraRix.DPeM.Broker.COM;

namespace JalraRix.DPeM.Broker.COM
{
    internal partial class LogicalDeviceHeadset : ILogicalDeviceHeadset
    {
        public event Action<int> WearDetectionQuickPauseChanged
        {
            // Handlers live on _comObject, so unsubscribing only works when given a delegate equal
            // to the one added.
            add => _comObject.wearDetectionQuickPauseChanged += value;
            remove => _comObject.wearDetectionQuickPauseChanged -= value;
        }
        public event Action<bool> IsWearDetectionAnswerCallsEnabledChanged
        {
            add => _comObject.isWearDetectionAnswerCallsEnabledChanged += value;
            remove => _comObject.isWearDetectionAnswerCallsEnabledChanged -= value;
        }
    }
}
