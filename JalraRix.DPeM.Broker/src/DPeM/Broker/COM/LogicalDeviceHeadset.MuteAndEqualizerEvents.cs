/*
 * Exposes mute-status and equalizer band-gain change notifications by attaching and detaching
 * handlers directly on the matching events of _comObject, without wrapping them.
 */
using System;

namespace JalraRix.DPeM.Broker.COM
{
    internal partial class LogicalDeviceHeadset : ILogicalDeviceHeadset
    {
        public event Action<bool> MuteStatusChanged
        {
            add => _comObject.muteStatusChanged += value;
            remove => _comObject.muteStatusChanged -= value;
        }

        /// <summary>
        /// The two int arguments are passed unchanged from bandsGainChanged, so their meaning comes
        /// from whatever raises that event.
        /// </summary>
        public event Action<int, int> BandsGainChanged
        {
            add => _comObject.bandsGainChanged += value;
            remove => _comObject.bandsGainChanged -= value;
        }
    }
}
