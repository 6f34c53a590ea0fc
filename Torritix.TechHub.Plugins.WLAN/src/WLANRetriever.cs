/*
 * Builds wireless adapter records from three views of the machine: WMI MSFT_NetAdapter objects for
 * physical wireless adapters, .NET network interfaces for traffic counters, and native WLAN
 * interfaces for radio state. The WMI objects drive the loop, and the other two views are indexed
 * by interface description and matched by the name held in each adapter's static data. Static data
 * is built once per PnP device ID and cached, while dynamic data is rebuilt on every call that
 * asks for it. An adapter whose details cannot be read is logged and left out.
 */
using System.Management;
using System.Net.NetworkInformation;
using Torritix.Client.Framework.Common;
using Torritix.TechHub.Common.Utilities.Helpers;
using Torritix.TechHub.Datatypes;
using Torritix.TechHub.Sdk.Common.Utilities.Extensions;
using Torritix.TechHub.Sdk.Common.Utilities.Helpers;
using Torritix.TechHub.Sdk.Common.Utilities.Logging;
using Torritix.TechHub.Sdk.Exceptions;
using static Torritix.TechHub.Plugins.WlanClient;

namespace Torritix.TechHub.Plugins
{
    public class WLANRetriever : DebugExProperty, IWLANRetriever
    {
        private readonly IDtpLog _log;

        private readonly WlanClient _client;
        /// <summary>
        /// Static data cache keyed by PnP device ID; entries are never removed, and a device whose
        /// static data failed is not cached, so it is retried on the next call.
        /// </summary>
        private readonly Dictionary<string, WLANStaticData> _stationaryWLans = new Dictionary<string, WLANStaticData>();

        public WLANRetriever(IDtpLog log) : base(log)
        {
            _log = log;
            _client = new WlanClient(_log);
        }

        public List<WLANDataItem>? GetWLANData(bool getDynamicData)
        {
            List<ManagementObject> allNetAdapter = QueryWLANModule("MSFT_NetAdapter");
            NetworkInterface[] allNetworkInterface = NetworkInterface.GetAllNetworkInterfaces();
            WlanInterface[] allWlanInterface = _client.Interfaces;

            // All three sources must be non-empty; if any is missing the whole call returns null,
            // which the plugin turns into an empty result.
            if (allNetworkInterface is null || allNetworkInterface.Length == 0 || allWlanInterface is null || allWlanInterface.Length == 0 || allNetAdapter == null || allNetAdapter.Count == 0)
            {
                return null;
            }

            Dictionary<string, NetworkInterface> interfaceInformationMap = new();
            // Keyed by description so entries can be matched to the WMI adapter's
            // InterfaceDescription; Dictionary.Add throws if two entries share a description.
            allNetworkInterface.ForEach(intf => { interfaceInformationMap.Add(intf.Description, intf); });

            Dictionary<string, WlanInterface> wlanInterfaceMap = new();
            allWlanInterface.ForEach(intf => { wlanInterfaceMap.Add(intf.InterfaceInfo.InterfaceDescription, intf); });

            List<WLANDataItem> wirelessLanDataList = new List<WLANDataItem>(allNetAdapter.Count);
            foreach (ManagementObject pnpEntityObj in allNetAdapter)
            {
                string pnpDeviceId;
                string name = "N/A";
                try
                {
                    // The description is needed both as the static Name and as the lookup key for
                    // dynamic data, so an empty one is forced into the catch and the adapter is
                    // skipped.
                    name = pnpEntityObj.GetValueOrDefault<string>("InterfaceDescription")!;
                    if (string.IsNullOrEmpty(name))
                    {
                        throw new DtpException("invalid InterfaceDescription");
                    }
                    pnpDeviceId = pnpEntityObj.GetValueOrDefault<string>("PnPDeviceID")!;

                }
                catch (Exception ex)
                {
                    _log.Error("Failure during the collection of Wireless Local Area Network information.")
                         .Debug($"{nameof(GetWLANData)}: Fail to get this {name} info: {ex}");
                    continue;
                }

                if (!_stationaryWLans.TryGetValue(pnpDeviceId, out WLANStaticData? staticData))
                {
                    staticData = GetStaticData(pnpEntityObj);
                    if (staticData == null)
                    {
                        _log.Error("Failure during the collection of Wireless Local Area Network information.")
                             .Debug($"{nameof(GetWLANData)}: Fail to get this {name} info, skip to next.");
                        continue;
                    }
                    _stationaryWLans.Add(pnpDeviceId, staticData);
                }

                WLANDynamicData? dynamicData = null;
                if (getDynamicData)
                {
                    NetworkInterface? intf = null;
                    WlanInterface? intfWlan = null;
                    // Matching uses the cached static Name, which is the WMI InterfaceDescription
                    // read when the device was first seen.
                    interfaceInformationMap.TryGetValue(staticData.Name, out intf);
                    wlanInterfaceMap.TryGetValue(staticData.Name, out intfWlan);
                    // The assignment inside the condition runs only when both interfaces were
                    // found; any of the three failures skips the adapter entirely rather than
                    // returning it without dynamic data.
                    if (intf is null || intfWlan is null || (dynamicData = GetDynamicData(intf, intfWlan, pnpEntityObj)) == null)
                    {
                        _log.Error("Failure during the collection of Wireless Local Area Network information.")
                             .Debug($"{nameof(GetWLANData)}: Fail to get this {name} info, skip to next.");
                        continue;
                    }
                }

                // The identifier derives from the PnP device ID and so stays the same across
                // calls; DynamicData stays null when dynamic data was not requested.
                WLANDataItem item = new WLANDataItem
                {
                    ItemId = new ItemId($"Wlan_{pnpDeviceId}"),
                    CollectionTime = DateTimeOffset.UtcNow,
                    StaticData = staticData,
                    DynamicData = dynamicData!
                };

                wirelessLanDataList.Add(item);
            }

            return wirelessLanDataList;
        }

        private WLANStaticData? GetStaticData(ManagementObject pnpEntityObj)
        {
            try
            {
                string name = pnpEntityObj.GetValueOrDefault<string>("InterfaceDescription")!;
                string macAddress = pnpEntityObj.GetValueOrDefault<string>("PermanentAddress")!;
                List<string> capabilities = new List<string>() { "Wireless", "Network Card" };
                string devInsId = pnpEntityObj.GetValueOrDefault<string>("PNPDeviceID")!;
                // Case-insensitive check: a device ID containing pci in any case adds PCI to the
                // two fixed capabilities.
                if (devInsId.ToLower().Contains("pci"))
                {
                    capabilities.Add("PCI");
                }

                // Inserts a colon every two characters, because the increment runs after each
                // passing test: for 001122334455, colons go in at 2, 5, 8, 11 and 14, and the loop
                // ends when i reaches 17, the new length, giving 00:11:22:33:44:55; an address of
                // two characters or fewer is left unchanged.
                for (int i = 2; i < macAddress.Length; macAddress = macAddress.Insert(i, ":"), i += 3)
                {
                }

                WLANStaticData staticData = new WLANStaticData
                {
                    Name = name,
                    MACAddress = macAddress,
                    DeviceInstanceId = devInsId
                };
                staticData.Capability.Add(capabilities);
                return staticData;
            }
            catch (Exception ex)
            {
                _log.Error("Failure during the collection of Wireless Local Area Network information.")
                     .Debug($" An exception occurred while creating {nameof(GetStaticData)} : {ex}");
                return null;
            }
        }

        private WLANDynamicData? GetDynamicData(NetworkInterface intf, WlanInterface intfWlan, ManagementObject pnpEntityObj)
        {
            try
            {
                long totalBytes = 0;
                long currentTransferSpeed = 0;
                bool connectionStatus = false;
                int connectedStatusCode = pnpEntityObj.GetValueOrDefault<int>("MediaConnectState", 0); // 1 means connected
                bool wirelessStatus = false;

                // Traffic counters and link speed are read only while connected; otherwise they
                // stay zero and ConnectionStatus stays false.
                if (connectedStatusCode == 1)
                {
                    totalBytes = GetTotalDataBytes(intf);

                    connectionStatus = true;
                    // Integer division by one million, so a Speed of 866700000 is stored as 866.
                    currentTransferSpeed = pnpEntityObj.GetValueOrDefault<long>("Speed", 0) / 1000000;
                }

                // Only the first PHY's software radio state is checked, by the text of its enum
                // name; a null or empty array throws and is caught below, which drops the adapter.
                if (intfWlan.RadioState.PhyRadioState[0].Dot11SoftwareRadioState.ToString().Contains("On"))
                {
                    wirelessStatus = true;
                }

                return new WLANDynamicData
                {
                    SpeedInMbps = currentTransferSpeed,
                    ConnectionStatus = connectionStatus,
                    BytesTotal = totalBytes,
                    RadioOn = wirelessStatus,
                    PowerStatus = PowerStatusHelper.GetCurrentPowerStatus()
                };
            }
            catch (Exception ex)
            {
                _log.Error("Failure during the collection of Wireless Local Area Network information.")
                     .Debug($" An exception occurred while creating {nameof(GetDynamicData)} : {ex}");
                return null;
            }
        }

        private List<ManagementObject>? QueryWLANModule(string className)
        {
            using (WmiHelper helper = new WmiHelper(null, null, "."))
            {
                // In WQL LIKE, _ stands for one character and % for any run, so names must be
                // wireless followed by at least one character.
                string qStr = $"{className} WHERE InterfaceName Like 'wireless_%%' AND Virtual = 'False' ";
                helper.ConnectAndQueryObjects(@"root\StandardCimv2", qStr, false);
                List<ManagementObject> allManagementObject = helper.Collection?.OfType<ManagementObject>()
                                                                    .ToList()!;
                bool? result = allManagementObject?.Any();
                if (result == null || result == false)
                {
                    _log.Error("Failure during the collection of Wireless Local Area Network information.")
                        .Debug($"Unknown error during WMI query, class: {className}");
                    return null;
                }
                if (allManagementObject!.Count() == 1)
                {
                    return allManagementObject;
                }

                //Next Step: check if it is a Full-Duplex Wireless device which should be excluded.
                helper.ConnectAndQueryObjects(@"root\StandardCimv2", $"{qStr} AND FullDuplex = 'False'", false);
                // The second query narrows the same filter to half-duplex adapters; when it
                // returns as many objects as the first, none were full duplex.
                List<ManagementObject>? allHalfDuplexObject = helper.Collection?.OfType<ManagementObject>().ToList();

                if (allHalfDuplexObject?.Count == allManagementObject.Count)
                {
                    return allManagementObject;
                }

                // Full-duplex adapters are those in the first result but not the second; they are
                // only logged, then left out.
                List<ManagementObject>? fullDuplex = allManagementObject.Except(allHalfDuplexObject ?? new List<ManagementObject>()).ToList();
                foreach (string interfaceDescription in fullDuplex?.Select(x => x.GetValueOrDefault<string>("InterfaceDescription")).ToList()!)
                {
                    _log.Error($"Find a Full-Duplex wireless device: [{interfaceDescription}]");
                }

                result = allHalfDuplexObject?.Any();
                // Only half-duplex adapters are returned, or null when none remain, which makes
                // GetWLANData return null.
                return (result != null && result == true) ? allHalfDuplexObject : null;
            }
        }

        private long GetTotalDataBytes(NetworkInterface currentInterface)
        {
            try
            {
                IPInterfaceStatistics stats = currentInterface.GetIPStatistics();

                // Sum of bytes received and sent; any failure is logged and reported as zero
                // rather than dropping the adapter.
                return stats.BytesReceived + stats.BytesSent;
            }
            catch (Exception ex)
            {
                _log.Error("Failure during the collection of Wireless Local Area Network information.")
                     .Debug(ex, nameof(GetTotalDataBytes));
                return 0;
            }
        }
    }
}
