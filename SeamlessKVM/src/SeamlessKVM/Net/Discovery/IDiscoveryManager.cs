using SeamlessKVM.Common;

namespace SeamlessKVM.Net.Discovery
{
    /// <summary>
    /// Finds peers on the LAN by UDP discovery and answers their scans.
    /// </summary>
    public interface IDiscoveryManager
    {
        event EventHandler<DateTime> OnSecurityLockChanged;

        void Start(int port);
        void Stop();
        Task<DiscoveryReport> ScanAll(string interfaceId, DiscoveryReportHandler scanResultHandler, CancellationToken ct);
        Dictionary<string, int> GetEventHandlersSubscribeCount();
    }
}
