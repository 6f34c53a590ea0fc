
namespace JalraRix.DPeM.Broker.COM
{
    internal partial class LogicalDeviceHeadset : ILogicalDeviceHeadset
    {
        /// <summary>
        /// Handlers are forwarded to the underlying component object rather than stored here.
        /// </summary>
        public event Action<bool> IsConnectedRightChanged
        {
            add
            {
                // Binding through dynamic resolves the event on the underlying component object at
                // run time, so a missing or renamed member fails only when a handler is attached
                // or removed.
                dynamic comObject = _comObject;
                comObject.isConnectedRightChanged += value;
            }
            remove
            {
                dynamic comObject = _comObject;
                // Removal has to pass the same delegate instance that was added, or the handler
                // stays subscribed.
                comObject.isConnectedRightChanged -= value;
            }
        }
        public event Action<bool> IsAutoPowerOffSupportedChanged
        {
            add
            {
                dynamic comObject = _comObject;
                comObject.isAutoPowerOffSupportedChanged += value;
            }
            remove
            {
                dynamic comObject = _comObject;
                comObject.isAutoPowerOffSupportedChanged -= value;
            }
        }
    }
}
