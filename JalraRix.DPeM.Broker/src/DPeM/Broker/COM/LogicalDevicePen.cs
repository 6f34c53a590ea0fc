using JalraRix.DPeM.Broker;

namespace JalraRix.DPeM.Broker.COM
{
    /// <summary>
    /// Represents a client pen device.
    /// </summary>
    internal class LogicalDevicePen : ILogicalDevicePen
    {
        /// <summary>
        /// Holds the COM object as given; no type check, cast or null check is made here.
        /// </summary>
        private readonly object _comObject;

        public LogicalDevicePen(object comObject)
        {
            _comObject = comObject;
        }
    }
}
