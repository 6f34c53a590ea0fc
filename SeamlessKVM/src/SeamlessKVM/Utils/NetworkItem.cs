/*
 * Holds a network entry's id, name, IP and broadcast addresses and two flags, and prints as its
 * name followed by the IP address in brackets.
 */
using System.Net;

namespace SeamlessKVM.Utils;

public class NetworkItem
{
    public string Id;

    public string Name;

    public IPAddress IpAddress;

    public IPAddress BroadcastAddress;

    public bool supportIPv4;

    public bool zerogateway;

    public override string ToString()
    {
        return $"{Name} [{IpAddress}]";
    }
}
