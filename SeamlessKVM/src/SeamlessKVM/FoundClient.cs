/*
 * Holds one discovered client's client and cluster ids, IP address, and online and same-monitor
 * flags.
 */
using System.Net;

namespace SeamlessKVM
{
    public class FoundClient
    {
        public string ClientId;
        public string ClusterId;
        public IPAddress IpAddress;
        public bool IsOnline;
        public bool IsSameMoniter = false;
    }
}
