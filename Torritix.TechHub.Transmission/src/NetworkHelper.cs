using System.Net;
using System.Net.NetworkInformation;

namespace Torritix.TechHub.Transmission
{
    /// <summary>
    /// Tells whether the machine has a network, and the system's proxy.
    /// </summary>
    internal interface INetworkHelper
    {
        /// <summary>
        /// How the network's availability is checked.
        /// </summary>
        enum AvailabilityCheckStrategy
        {
            /// <summary>
            /// A network interface other than loopback or a tunnel is up.
            /// </summary>
            DotnetApi,
        }

        Task<bool> IsNetworkAvailableAsync(AvailabilityCheckStrategy strategy);

        IWebProxy GetWebProxy();
    }

    internal class NetworkHelper : INetworkHelper
    {
        public Task<bool> IsNetworkAvailableAsync(INetworkHelper.AvailabilityCheckStrategy strategy) => strategy switch
        {
            INetworkHelper.AvailabilityCheckStrategy.DotnetApi => Task.FromResult(NetworkInterface.GetIsNetworkAvailable()),
            _ => throw new ArgumentOutOfRangeException(nameof(strategy), strategy, null),
        };

        public IWebProxy GetWebProxy() => WebRequest.GetSystemWebProxy();
    }
}
