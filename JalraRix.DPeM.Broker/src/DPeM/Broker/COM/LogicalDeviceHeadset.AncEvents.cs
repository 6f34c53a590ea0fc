using System;

namespace JalraRix.DPeM.Broker.COM
{
    partial class LogicalDeviceHeadset : ILogicalDeviceHeadset
    {
        /// <summary>
        /// Custom accessors keep no local handler list; every subscription lives only on
        /// _comObject, resolved at runtime.
        /// </summary>
        public event Action<int> AncModeChanged
        {
            add
            {
                // Here we delegate the event subscription to the underlying COM object
                _comObject.ancModeChanged += value;
            }
            // Unsubscribing goes through the same dynamic member, so the COM object's
            // ancModeChanged must accept removal of the very delegate instance that was added; a
            // different but equal-looking lambda may not detach.
            remove
            {
                _comObject.ancModeChanged -= value;
            }
        }

        public event Action<int> AncGainChanged
        {
            add
            {
                // Here we delegate the event subscription to the underlying COM object
                _comObject.ancGainChanged += value;
            }
            remove
            {
                _comObject.ancGainChanged -= value;
            }
        }

    }
}
