/*
 * Exposes two boolean change events on the headset wrapper, forwarding each subscription and
 * unsubscription straight to the matching event on the wrapped _comObject.
 */
using System;

namespace JalraRix.DPeM.Broker.COM;
#pragma warning disable

internal partial class LogicalDeviceHeadset : ILogicalDeviceHeadset
{
    public event Action<bool> IsDirtyChanged
    {
        // Handlers are stored on _comObject itself, so they are invoked whenever that object
        // raises the event.
        add { _comObject.isDirtyChanged += value; }
        remove { _comObject.isDirtyChanged -= value; }
    }

    public event Action<bool> MicNoiseCancellationChanged
    {
        add { _comObject.micNoiseCancellationChanged += value; }
        remove { _comObject.micNoiseCancellationChanged -= value; }
    }
}
