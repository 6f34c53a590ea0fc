/*
 * Builds LAN adapter records by querying WMI MSFT_NetAdapter for non-virtual Ethernet adapters and
 * matching each to a NetworkInterface by its description. Static details (name, colon-separated
 * MAC, capabilities) are built once per PnP device id and kept in a dictionary on the instance, so
 * later calls reuse them. Dynamic details (link state, speed, byte counters, power status) are
 * read fresh on each call, but only when requested. A failure for one adapter is logged and that
 * adapter is skipped. An empty interface list or WMI result makes the whole call return null.
 */
using Torritix.Client.Framework.Common;
using Torritix.TechHub.Common.Utilities.Helpers;
using Torritix.TechHub.Datatypes;
using Torritix.TechHub.Sdk.Common.Identifiers;
using Torritix.TechHub.Sdk.Common.Utilities.Extensions;
using Torritix.TechHub.Sdk.Common.Utilities.Helpers;
using Torritix.TechHub.Sdk.Common.Utilities.Logging;
using Torritix.TechHub.Sdk.Exceptions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Management;
using System.Net.NetworkInformation;

namespace Torritix.TechHub.Plugins
{
    /// <summary>
    /// Implementations return null when nothing can be enumerated, otherwise one record per adapter
    /// that could be read.
    /// </summary>
    public interface ILANRetriever
    {
        List<LANDataItem> GetLANData(bool getDynamicData = false);
    }

    public class LANRetriever : DebugExProperty, ILANRetriever
    {
        private readonly IDtpLog _log;
        /// <summary>
        /// Keyed by PnP device id; entries are never removed, so a cached name or MAC stays as
        /// first read for the life of the instance.
        /// </summary>
        private readonly Dictionary<string, LANStaticData> _stationaryLans = [];

        public LANRetriever(IDtpLog log) : base(log)
        {
            _log = log;
        }

        public List<LANDataItem> GetLANData(bool getDynamicData)
        {
            var ntAdapters = QueryLANModule("MSFT_NetAdapter");
            var intfs = NetworkInterface.GetAllNetworkInterfaces();
            // Null here is turned into an empty collection by the plugin.
            if (intfs == null || intfs.Length == 0 || ntAdapters == null || ntAdapters.Count == 0)
            {
                return null;
            }

            var interfaceInformationMap = new Dictionary<string, NetworkInterface>();
            // Keyed by description so it can be matched against the adapter's
            // InterfaceDescription; Add throws if two interfaces share a description, which ends
            // the whole call.
            intfs.ForEach((intf) => interfaceInformationMap.Add(intf.Description, intf));

            var lanList = new List<LANDataItem>(ntAdapters.Count);
            foreach (var item in ntAdapters)
            {
                // Preset so the log message still has a value if reading ComponentID itself
                // throws.
                var componentId = "N/A";
                string deviceId;
                LANStaticData _lanStaticData;
                LANDynamicData _lanDynamicData;
                try
                {
                    componentId = item.GetValueOrDefault<string>("ComponentID");
                    // An empty ComponentID is raised as an exception so it goes through the same
                    // log-and-skip path as read failures.
                    if (string.IsNullOrEmpty(componentId))
                    {
                        throw new DtpException("invalid ComponentID");
                    }

                    deviceId = item.GetValueOrDefault<string>("PnPDeviceID");
                }
                catch (Exception e)
                {
                    _log.Error(LANPlugin.ErrorMessage).Debug($"{nameof(GetLANData)}: Fail to get this {componentId} info: {e}");
                    continue;
                }

                if (!_stationaryLans.TryGetValue(deviceId, out _lanStaticData))
                {
                    _lanStaticData = GetStaticData(componentId, item);
                    if (_lanStaticData is null)
                    {
                        _log.Error(LANPlugin.ErrorMessage).Debug($"GetLANData: Fail to get this {componentId} info, skip to next.");
                        continue;
                    }

                    // The device id is set on the record before caching, so cached entries already
                    // carry it.
                    _lanStaticData.DeviceInstanceId = deviceId;
                    _stationaryLans.Add(deviceId, _lanStaticData);
                }

                _lanDynamicData = null;
                if (getDynamicData)
                {
                    NetworkInterface currentInterface = null;
                    // Static Name holds the adapter's InterfaceDescription, which is the key of
                    // the interface map.
                    interfaceInformationMap.TryGetValue(_lanStaticData.Name, out currentInterface);
                    // The assignment in the condition runs only when an interface was found; a
                    // missing interface or null dynamic data skips the adapter.
                    if (currentInterface == null || (_lanDynamicData = GetDynamicData(currentInterface, item)) == null)
                    {
                        _log.Error(LANPlugin.ErrorMessage).Debug($"GetLANData: Fail to get this {componentId} info, skip to next.");
                        continue;
                    }
                }

                // Item id comes from the device id, e.g. device id ABC gives Lan_ABC, and each
                // record gets its own current UTC time.
                var lanData = new LANDataItem
                {
                    ItemId = new ItemId($"Lan_{deviceId}"),
                    CollectionTime = DateTimeOffset.UtcNow,
                    StaticData = _lanStaticData,
                    DynamicData = _lanDynamicData
                };

                lanList.Add(lanData);
            }

            return lanList;
        }

        private LANStaticData GetStaticData(string componentId, ManagementObject pnpEntityObj)
        {
            try
            {
                var name = pnpEntityObj.GetValueOrDefault<string>("InterfaceDescription");
                var mac = pnpEntityObj.GetValueOrDefault<string>("PermanentAddress");

                var capabilities = new List<string>()
                {
                    "Ethernet",
                    "Network Card"
                };
                // Lower-cased check, so any ComponentID containing pci adds PCI after the two
                // fixed capabilities.
                if (componentId.ToLower().Contains("pci"))
                {
                    capabilities.Add("PCI");
                }

                // Each insert lengthens the string by one, so stepping by three puts a colon after
                // every two characters: 001122334455 gets colons at 2, 5, 8, 11 and 14, giving
                // 00:11:22:33:44:55, and the loop stops at 17, the new length. A null address
                // throws and makes this method return null.
                for (var i = 2; i < mac.Length; i = i + 3)
                {
                    mac = mac.Insert(i, ":");
                }

                var staticData = new LANStaticData()
                {
                    Name = name,
                    MACAddress = mac
                };

                staticData.Capability.Add(capabilities);
                return staticData;
            }
            catch (Exception e)
            {
                _log.Error(LANPlugin.ErrorMessage).Debug($" An exception occurred while creating {nameof(GetStaticData)} : {e}");
                return null;
            }
        }

        private LANDynamicData GetDynamicData(NetworkInterface intf, ManagementObject pnpEntityObj)
        {
            try
            {
                long totalDataBytes = 0;
                long speedInMbps = 0;
                var connectionStatus = false;

                // Only a MediaConnectState of 1 marks the link connected; otherwise speed and byte
                // total stay 0 and status stays false.
                if (pnpEntityObj.GetValueOrDefault<int>("MediaConnectState") == 1)
                {
                    totalDataBytes = GetTotalDataBytes(intf);
                    connectionStatus = true;
                    // Integer division by one million truncates, e.g. 1000000000 gives 1000 and
                    // 2500000 gives 2.
                    speedInMbps = pnpEntityObj.GetValueOrDefault<long>("Speed") / 1000000;
                }

                var dynamicData = new LANDynamicData()
                {
                    SpeedInMbps = speedInMbps,
                    ConnectionStatus = connectionStatus,
                    BytesTotal = totalDataBytes,
                    PowerStatus = PowerStatusHelper.GetCurrentPowerStatus(),
                };

                return dynamicData;
            }
            catch (Exception e)
            {
                _log.Error(LANPlugin.ErrorMessage).Debug($" An exception occurred while creating {nameof(GetDynamicData)} : {e}");
                return null;
            }
        }

        private List<ManagementObject> QueryLANModule(string className)
        {
            using var _wmiHelper = new WmiHelper(null, null, ".");
            // In the LIKE pattern the underscore is itself a one-character wildcard; the query's
            // return value is discarded and results are read from Collection.
            _ = _wmiHelper.ConnectAndQueryObjects("root\\StandardCimv2", $"{className} WHERE InterfaceName Like 'ethernet_%%' AND Virtual = 'False'", false);
            var collection = _wmiHelper.Collection;
            // A null collection gives null, which the caller treats as no adapters; an empty one
            // gives an empty list.
            var result = collection?.OfType<ManagementObject>().ToList();

            if (result == null)
            {
                _log.Error(LANPlugin.ErrorMessage).Debug($"Unknown error during WMI query, class: {className}");
            }

            return result;
        }

        private long GetTotalDataBytes(NetworkInterface currentInterface)
        {
            try
            {
                var statistics = currentInterface.GetIPStatistics();
                // Received and sent counts are summed into one total; any failure yields 0 so the
                // dynamic record is still built.
                return statistics.BytesReceived + statistics.BytesSent;
            }
            catch (Exception e)
            {
                _log.Error(LANPlugin.ErrorMessage).Debug($"{nameof(GetTotalDataBytes)}: An exception occurred : {e}");
                return 0;
            }
        }
    }
}
