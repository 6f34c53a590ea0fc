
/*
 * Exposes two headset change notifications by passing each subscribe and unsubscribe straight to
 * the matching event on _comObject, so that object holds and raises the handlers and this class
 * keeps none.
 */
namespace JalraRix.DPeM.Broker.COM
{
    internal partial class LogicalDeviceHeadset : ILogicalDeviceHeadset
    {
        public event Action<bool> IsConnectedRightChanged
        {
            add
            {
                // Handlers get the bool value that _comObject supplies when it raises the event.
                _comObject.isConnectedRightChanged += value;
            }
            remove
            {
                _comObject.isConnectedRightChanged -= value;
            }
        }
        public event Action<bool> IsAutoPowerOffSupportedChanged
        {
            add
            {
                _comObject.isAutoPowerOffSupportedChanged += value;
            }
            remove
            {
                _comObject.isAutoPowerOffSupportedChanged -= value;
            }
        }
    }
}
