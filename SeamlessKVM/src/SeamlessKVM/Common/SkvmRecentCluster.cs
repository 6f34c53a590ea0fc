/*
 * Delegate type for callbacks that receive a DiscoveryReport.
 */
namespace SeamlessKVM.Common
{
    public delegate void DiscoveryReportHandler(DiscoveryReport _reort);
}
