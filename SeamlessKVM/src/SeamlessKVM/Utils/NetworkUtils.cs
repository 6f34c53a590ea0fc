/*
 * Reports which up network adapters have a gateway and an IPv4 address, and answers lookups
 * against that list. GetAvailableNetworks is the core: it enumerates adapters again on every call,
 * and the other public methods call it rather than keep a cached copy, so each result reflects the
 * moment of the call. CheckNetworkChange compares a list saved from an earlier call with the
 * current adapters. The class is shared through one lazily created instance.
 */
using App.Kvm;
using Google.Protobuf;
using Google.Protobuf.Collections;
using SeamlessKVM.Common.Proto;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Security.Cryptography;
namespace SeamlessKVM.Utils
{
    public class NetworkUtils : INetworkUtils
    {
        #region Class
        /// <summary>
        /// Lock object that makes the creation in GetInstance happen once even when threads race to
        /// the first call.
        /// </summary>
        private static object _padlock = new object();
        private static NetworkUtils _networkUtils;

        public static NetworkUtils GetInstance()
        {
            lock (_padlock)
            {
                if (_networkUtils == null)
                {
                    _networkUtils = new NetworkUtils();
                }
                return _networkUtils;
            }
        }

        /// <summary>
        /// Enumerates the operational network adapters that have a gateway and an IPv4 address.
        /// </summary>
        public List<NetworkItem> GetAvailableNetworks()
        {
            var ret = new List<NetworkItem>();
            foreach (NetworkInterface ni in AllNetworkInterfaces)
            {
                IPInterfaceProperties adapterProperties = ni.GetIPProperties();
                var gatewayAddresses = adapterProperties.GatewayAddresses;
                // Adapters with no gateway entry are skipped without a log line; only those with a
                // gateway but no IPv4 address are logged below.
                if (gatewayAddresses.Count > 0)
                {
                    // Takes the first IPv4 unicast address, so an adapter with several keeps only
                    // that one and an IPv6-only adapter yields null.
                    var ipv4 = ni.GetIPProperties().UnicastAddresses
                        .FirstOrDefault(addr => addr.Address.AddressFamily == AddressFamily.InterNetwork);
                    if (ipv4 != null)
                    {
                        NetworkItem networkItem = new NetworkItem
                        {
                            Id = ni.Id,
                            Name = ni.Name,
                            IpAddress = ipv4.Address,
                            BroadcastAddress = GetBroadcastAddress(ipv4.Address, ipv4.IPv4Mask),
                            zerogateway = false,
                        };
                        foreach (GatewayIPAddressInformation dnsIpAddress in gatewayAddresses)
                        {
                            SKvmLogger.Verbose("  Gateway Address ......................... : " + dnsIpAddress.Address.ToString());
                            if (string.Equals(dnsIpAddress.Address.ToString(), "0.0.0.0")) networkItem.zerogateway = true;
                        }
                        ret.Add(networkItem);
                        SKvmLogger.Verbose($"  GetAvailableNetworks {ni.Id} {ni.Name} : {ipv4.Address.ToString()}");
                    }
                    else
                    {
                        SKvmLogger.Verbose("  GetAvailableNetworks with no address " + ni.Id + " " + ni.Name);
                    }
                }
            }

            return ret;
        }

        public IPAddress GetIPAddressFromNetworkInterface(string networkInterface)
        {
            // Returns null when no available network has that Id, which includes adapters that are
            // down or lack a gateway.
            return GetAvailableNetworks().Where(nw => nw.Id == networkInterface).FirstOrDefault()?.IpAddress;
        }

        public bool CheckNetworkChange(List<NetworkItem> networks)
        {
            // A different count is treated as a change without looking further.
            if (networks.Count != GetAvailableNetworks().Count)
            {
                // changed
                return true;
            }

            // This loop has no gateway filter: every up adapter with an IPv4 address is visited,
            // but only one whose Id is in the saved list can report a change.
            foreach (NetworkInterface ni in AllNetworkInterfaces)
            {
                var ipv4 = ni.GetIPProperties().UnicastAddresses
                           .FirstOrDefault(addr => addr.Address.AddressFamily == AddressFamily.InterNetwork);
                if (ipv4 == null)
                {
                    continue;
                }

                foreach (var network in networks)
                {
                    if (SKvmLogger.VERBOSE_DISCOVERY)
                        SKvmLogger.Verbose("  CheckNetworkChange " + ni.Id + ", " + network.Id);
                    if (string.Equals(ni.Id, network.Id))
                    {
                        if (!string.Equals(ipv4.Address.ToString(), network.IpAddress.ToString()))
                        {
                            if (SKvmLogger.VERBOSE_DISCOVERY) SKvmLogger.Verbose("  CheckNetworkChange " + ni.Name + " ");
                            // ip Changed
                            if (SKvmLogger.VERBOSE_DISCOVERY)
                                SKvmLogger.Verbose($"  CheckNetworkChange {ipv4.Address.ToString()} :: {network.IpAddress.ToString()} : equal?{network.IpAddress.Equals(ipv4.Address)}");
                            return true;
                        }
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Gets the network interfaces that are up.
        /// </summary>
        /// <value>The network interfaces.</value>
        private IEnumerable<NetworkInterface> AllNetworkInterfaces
        {
            get
            {
                // Keeps only adapters whose status is Up.
                return NetworkInterface.GetAllNetworkInterfaces().Where(a => a.OperationalStatus == OperationalStatus.Up);
            }
        }

        private IPAddress GetBroadcastAddress(IPAddress address, IPAddress mask)
        {
            uint ipAddress = BitConverter.ToUInt32(address.GetAddressBytes(), 0);
            uint ipMaskV4 = BitConverter.ToUInt32(mask.GetAddressBytes(), 0);
            uint broadCastIP = ipAddress | ~ipMaskV4;

            return new IPAddress(BitConverter.GetBytes(broadCastIP));
        }

        public NetworkItem GetNetworkItemFromIP(IPAddress ipAddress)
        {
            try
            {
                // IPAddress.Equals compares address values, so a separately built address with the
                // same value matches; no match gives null.
                return GetAvailableNetworks().Where(nw => nw.IpAddress.Equals(ipAddress)).FirstOrDefault();
            }
            catch (System.Exception ex)
            {
                // Any failure while enumerating is logged with the IP passed through
                // SKvmLogger.BuildPrivacyText and turned into a null result.
                SKvmLogger.Error(ex, $"GetNetworkItemFromIP({SKvmLogger.BuildPrivacyText(new PrivacyValue[] { new PrivacyValue(PrivacyType.IP, ipAddress) })}) failed {ex}");
                return null;
            }
        }
        #endregion
    }

}
