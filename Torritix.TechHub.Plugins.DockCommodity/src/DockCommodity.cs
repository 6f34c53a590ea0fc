/*
 * Exposes docking stations seen through the DPeM broker client to the commodity plugin host as
 * items with events, property getters and setters. The broker's status callback drives connect and
 * disconnect handling, which builds or tears down a DeviceFilterManager and replays its current
 * device list as Connected or Disconnected events. Per-device getters and setters resolve an
 * ItemId to a dock device through that manager, and setters parse the device's UTF-8 JSON reply,
 * throwing DockException on failure. All events pass through one EventHandlerIndex keyed by item
 * and event name, which the add and remove listener methods fill and drain.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using Torritix.Client.Framework.Interfaces;
using Torritix.TechHub.Common.Attributes;
using Torritix.TechHub.Common.Peripheral;
using Torritix.TechHub.Commodity.Peripheral.Model;
using Torritix.TechHub.Commodity.Peripheral;
using Torritix.TechHub.Common.PluginInterfaces.Commodity;
using Torritix.TechHub.Common.Utilities.BaseClasses;
using Torritix.TechHub.Peripheral.Common;
using Torritix.TechHub.Sdk.Common.Identifiers;
using PelneVio.Common.Enums;
using JalraRix.DPeM.Broker;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using CloudDeviceType = Torritix.TechHub.Peripheral.Common.CloudDeviceType;

namespace Torritix.TechHub.Plugins
{
    #region PluginAttributes

    /// <summary>
    /// Plugin entry registered with the host under the id, name and description constants below.
    /// One aggregate item, the PeripheralItem string, stands for the whole dock list and carries
    /// Connected, Disconnected and PeripheralServiceStatusChanged; each device gets its own item id
    /// for FirmwareVersionChanged and per-device properties.
    /// </summary>
    [DtpPlugin(DtpPluginId, PluginName, PluginDescription)]
    /// <summary>
    /// Torritix Dock Peripheral Commodity
    /// </summary>
    public class DockCommodity : BaseCommoditySupportPlugin
    {
        #endregion

        #region Local Data

        /// <summary>
        /// Broker client from the latest Connected status; set to null on disconnect, and all
        /// device access goes through _deviceFilterManager rather than this field.
        /// </summary>
        private IClient _client;
        private const string DtpPluginId = "{0c0dbe70-e66c-4200-98ad-244b2e451033}";
        private const string PluginName = "Torritix Dock Peripheral Commodity";
        private const string LogId = "DockCommodity";
        private const string PluginDescription = "Handle Dock commodities core properties and events.";

        /// <summary>
        /// Name of the aggregate item; compared against item.ToString() to tell the list item apart
        /// from per-device items, and used as the base for per-device ids.
        /// </summary>
        private readonly string PeripheralItem;
        /// <summary>
        /// Single registry of subscriptions; event names passed to InvokeEvent must match the names
        /// used when listeners are added, or observers never hear them.
        /// </summary>
        private readonly EventHandlerIndex _eventHandlers;

        /// <summary>
        /// Null while no broker client is connected; every getter, setter and enumerator checks it
        /// first and reports "Client is not ready" in some form.
        /// </summary>
        private DeviceFilterManager? _deviceFilterManager;

        /// <summary>
        /// Guards swaps of _client and _deviceFilterManager against the peripheral callbacks; C#
        /// lock is re-entrant, so nested calls on the same thread do not deadlock.
        /// </summary>
        private object _lock;

        #endregion Local Data

        /// <summary>
        /// The agent argument is not stored. The status handler is attached before
        /// StartImpersonator, so status changes raised after that reach Client_StatusEvent, and a
        /// non-null client returned directly is wired up at once as if a Connected status had
        /// arrived.
        /// </summary>
        public DockCommodity(IAgent agent)
            : base(LogId)
        {
            // Must be set before _eventHandlers and the broker wiring below, because
            // OnClientConnected raises events on this item during construction.
            PeripheralItem = "TorritixPeripheral.Dock";
            _lock = new object();
            _eventHandlers = new EventHandlerIndex(_log);

            // Static event on the broker client class, so this handler stays attached for the life
            // of the process unless removed elsewhere.
            JalraRix.DPeM.Broker.Client.StatusEvent += Client_StatusEvent;

            var client = JalraRix.DPeM.Broker.Client.StartImpersonator();

            if (client is not null)
            {
                OnClientConnected(client);
            }
        }

        /// <summary>
        /// DPeM client callback.
        /// </summary>
        private void Client_StatusEvent(ClientStatus status, IClient? client)
        {
            // Only Connected with a non-null client counts as connected; Connected with a null
            // client, and every other status, takes the disconnect path.
            if (status == ClientStatus.Connected && client is not null)
            {
                OnClientConnected(client);
            }
            else
            {
                // Runs even when no manager exists, in which case it only clears _client.
                OnClientDisconnected();
            }

            // Notify the service has updated
            InvokeEvent(new ItemId(PeripheralItem), "PeripheralServiceStatusChanged",
                    new PeripheralServiceStatusChangedArgs(status.ToString())
            );
        }

        /// <summary>
        /// Handle the DPeM client connected event.
        /// </summary>
        private void OnClientConnected(IClient client)
        {
            // Called from the constructor and from the status callback, possibly repeatedly for
            // successive Connected statuses.
            _log.Info($"Client is connected.");

            // Held across the manager swap and the replay loop so peripheral callbacks cannot run
            // against a half-built manager.
            lock (_lock)
            {
                // Detach the previous manager so it raises no further peripheral events
                if (_deviceFilterManager is not null)
                {
                    // Unhooking before replacing keeps the old manager's add and remove callbacks
                    // from raising events for this plugin after the swap.
                    _deviceFilterManager.PeripheralAdded -= OnPeripheralAdded;
                    _deviceFilterManager.PeripheralRemoved -= OnPeripheralRemoved;
                }

                // Save the client
                _client = client;
                // Filters broker devices to USB-interface docking stations only; every lookup in
                // this class (item lists, DeviceAt, DeviceIndex) works against this filtered set.
                _deviceFilterManager = new DeviceFilterManager(
                                        _log,
                                        _client.DeviceManager,
                                        DeviceInterfaceType.UsbInterface,
                                        new List<DeviceType> { DeviceType.DockingStation });

                // Register for peripheral changed
                _deviceFilterManager.PeripheralAdded += OnPeripheralAdded;
                // Handlers are attached before reading the current list so devices that appear
                // afterwards are reported through the callback rather than missed.
                _deviceFilterManager.PeripheralRemoved += OnPeripheralRemoved;

                // Invoke on current list
                foreach (var peripheral in _deviceFilterManager.GetPeripheralList())
                {
                    // Replays devices already present so subscribers get a Connected event for
                    // each; OnPeripheralAdded takes _lock again on this thread, which the
                    // re-entrant lock allows.
                    OnPeripheralAdded(peripheral);
                }
            }
        }

        /// <summary>
        /// Handle the DPeM client disconnected event.
        /// </summary>
        private void OnClientDisconnected()
        {
            // Sends Disconnected for every known dock before dropping the manager, so listeners
            // see each device leave.
            _log.Info($"Client is disconnected.");

            // Same lock as connect, so a disconnect cannot interleave with a manager swap or a
            // peripheral callback.
            lock (_lock)
            {
                // Cleared even when no manager is active.
                _client = null;

                // Cleanup peripheral manager if one is active
                if (_deviceFilterManager is not null)
                {
                    // Disconnect from peripheral changed
                    _deviceFilterManager.PeripheralAdded -= OnPeripheralAdded;
                    // Unhooked first so the manager cannot raise further adds or removes while its
                    // list is being drained below.
                    _deviceFilterManager.PeripheralRemoved -= OnPeripheralRemoved;

                    // Invoke remove on current list
                    foreach (var peripheral in _deviceFilterManager.GetPeripheralList())
                    {
                        // Invoke the peripheral removed event
                        OnPeripheralRemoved(peripheral.Id);
                    }

                    // Set to null only after the loop: OnPeripheralRemoved raises nothing when the
                    // manager is null, so nulling it earlier would suppress every Disconnected
                    // event.
                    _deviceFilterManager = null;
                }
            }
        }

        /// <summary>
        /// Handle peripheral added.
        /// </summary>
        /// <param name="device"></param>
        private void OnPeripheralAdded(IDevice device)
        {
            // Takes the shared lock, so a device callback from the manager waits while a connect
            // or disconnect is in progress.
            lock (_lock)
            {
                // Guards against a callback arriving after disconnect has nulled the manager; such
                // a device is then neither listened to nor announced.
                if (_deviceFilterManager is not null)
                {
                    // Handle property change events for this device
                    AddPeripheralListeners(device);

                    // Invoke the connected event
                    InvokeEvent(new ItemId(PeripheralItem), "Connected",
                        new ConnectedArgs(device.Id.ToString()));
                }
            }
        }

        /// <summary>
        /// Handle peripheral removed.
        /// </summary>
        /// <param name="guid"></param>
        private void OnPeripheralRemoved(Guid guid)
        {
            lock (_lock)
            {
                if (_deviceFilterManager is not null)
                {
                    // Invoke the disconnected event
                    InvokeEvent(new ItemId(PeripheralItem), "Disconnected",
                        new DisconnectedArgs(guid.ToString()));
                }
            }
        }

        /// <summary>
        /// Add property changed and other required handlers for peripheral.
        /// </summary>
        /// <param name="device"></param>
        private void AddPeripheralListeners(IDevice device)
        {
            // The lambda captures the device so the firmware event can be mapped to that device's
            // item; each call adds a further handler to the device.
            device.FirmwareVersionChanged += (fwVersion) => OnFirmwareVersionChanged(device, fwVersion);
        }

        /// <summary>
        /// Handle the firmware version changed event.
        /// </summary>
        private void OnFirmwareVersionChanged(IDevice device, uint newFirmwareVersion)
        {
            // Routed through the IDevice overload, so the event is raised on the device's own item
            // rather than the aggregate item. The value is sent as bare hex with at least four
            // digits, e.g. 0x1A2 becomes "01A2", unlike the dotted form returned by
            // GetFirmwareVersionAsync.
            InvokeEvent(device, "FirmwareVersionChanged",
                new FirmwareVersionChangedArgs(device.Id.ToString(),
                                                newFirmwareVersion.ToString("X4"))
            );
        }

        #region Event Handling Methods

        /// <summary>
        /// Each add method wraps the observer's OnNext as a handler registered under the item and
        /// event name; the subscription id returned is what the matching remove method takes back.
        /// </summary>
        [CommoditySupport(typeof(IDockCommodity), CommodityOperation.AddEventListener, "Connected")]
        public Task<CommodityEventSubscriptionId> AddConnectedAsync(ItemId item,
                                                IObserver<EventArgs> observer, CancellationToken e)
            => _eventHandlers.AddEventAsync(item, "Connected",
                                            (s, e) => observer.OnNext(e));

        /// <summary>
        /// Disconnected is raised on the aggregate item, so observers must subscribe with that item
        /// to receive it.
        /// </summary>
        [CommoditySupport(typeof(IDockCommodity), CommodityOperation.AddEventListener, "Disconnected")]
        public Task<CommodityEventSubscriptionId> AddDisconnectedAsync(ItemId item,
                                                   IObserver<EventArgs> observer, CancellationToken e)
            => _eventHandlers.AddEventAsync(item, "Disconnected",
                                            (s, e) => observer.OnNext(e));

        /// <summary>
        /// Raised on every broker status change with the status name as text, whether or not a
        /// device manager exists.
        /// </summary>
        [CommoditySupport(typeof(IDockCommodity), CommodityOperation.AddEventListener, "PeripheralServiceStatusChanged")]
        public Task<CommodityEventSubscriptionId> AddPeripheralServiceStatusChangedEventAsync(ItemId item,
                                            IObserver<EventArgs> observer, CancellationToken e)
            => _eventHandlers.AddEventAsync(item, "PeripheralServiceStatusChanged",
                                            (s, e) => observer.OnNext(e));

        /// <summary>
        /// Raised on per-device items, so a subscription on the aggregate item receives none of
        /// these.
        /// </summary>
        [CommoditySupport(typeof(IDockCommodity), CommodityOperation.AddEventListener, "FirmwareVersionChanged")]
        public Task<CommodityEventSubscriptionId> AddFirmwareVersionChangedEventAsync(ItemId item,
                                                  IObserver<EventArgs> observer, CancellationToken e)
            => _eventHandlers.AddEventAsync(item, "FirmwareVersionChanged",
                                            (s, e) => observer.OnNext(e));

        /// <summary>
        /// Every remove method forwards to the same RemoveEventAsync; the event name in the
        /// attribute only selects the entry point, and the subscription id alone picks what is
        /// removed.
        /// </summary>
        [CommoditySupport(typeof(IDockCommodity), CommodityOperation.RemoveEventListener, "Connected")]
        public Task RemoveConnectedEventAsync(CommodityEventSubscriptionId subscription, CancellationToken e)
            => _eventHandlers.RemoveEventAsync(subscription);

        [CommoditySupport(typeof(IDockCommodity), CommodityOperation.RemoveEventListener, "Disconnected")]
        public Task RemoveDisconnectedEventAsync(CommodityEventSubscriptionId subscription, CancellationToken e)
            => _eventHandlers.RemoveEventAsync(subscription);

        [CommoditySupport(typeof(IDockCommodity), CommodityOperation.RemoveEventListener, "PeripheralServiceStatusChanged")]
        public Task RemovePeripheralServiceStatusChangedEventAsync(CommodityEventSubscriptionId subscription,
                                                                   CancellationToken e)
            => _eventHandlers.RemoveEventAsync(subscription);


        [CommoditySupport(typeof(IDockCommodity), CommodityOperation.RemoveEventListener, "FirmwareVersionChanged")]
        public Task RemoveFirmwareVersionChangedEventAsync(CommodityEventSubscriptionId subscription, CancellationToken e)
            => _eventHandlers.RemoveEventAsync(subscription);

        #endregion Event Handling Methods

        #region IDtpOperations

        /// <summary>
        /// Throws instead of returning an empty list when no client is connected, so callers can
        /// tell "not ready" from "no docks"; the exception is thrown synchronously, not as a
        /// faulted task.
        /// </summary>
        [ItemEnumerator(typeof(IDockCommodity), AllowConcurrentCalls = true)]
        public Task<IEnumerable<ItemId>> ItemEnumeratorAsync(CancellationToken e)
        {
            // Check initialized
            if (_deviceFilterManager is null)
            {
                throw new NotSupportedException("Client is not ready");
            }

            // Builds a fresh formatter from a snapshot of the current device list on every call;
            // nothing is cached between calls.
            return Task.FromResult(new PeripheralListFormatter(PeripheralItem, _deviceFilterManager.GetPeripheralList())
                                                               .GetItemIdList());
        }

        /// <summary>
        /// Unlike the enumerator, answers false rather than throwing when not ready, and it ignores
        /// memberName and operation: any operation is reported supported for any item in the
        /// current list.
        /// </summary>
        [OperationSupportChecker(typeof(IDockCommodity), AllowConcurrentCalls = true)]
        public ValueTask<bool> SupportCheckerAsync(ItemId item, string memberName, CommodityOperation operation, CancellationToken e)
        {
            if (_deviceFilterManager is null)
            {
                _log.Error("Client is not ready");
                // Reported as unsupported rather than as an error to the host.
                return ValueTask.FromResult(false); // Not ready can't be supported
            }

            // Check for valid items...
            return ValueTask.FromResult(new PeripheralListFormatter(PeripheralItem, _deviceFilterManager.GetPeripheralList())
                                                                .GetItemIdList()
                                                                .Contains(item));
        }

        #endregion // IDtpOperations

        #region Property Getters

        /// <summary>
        /// Valid only on the aggregate item; a per-device item is rejected with
        /// NotSupportedException.
        /// </summary>
        [CommoditySupport(typeof(IDockCommodity), CommodityOperation.PropertyGetter, "DeviceItems", AllowConcurrentCalls = true)]
        public Task<string[]> GetDeviceItemsAsync(ItemId item, CancellationToken e)
        {
            // Check initialized
            if (_deviceFilterManager is null)
            {
                // Thrown synchronously from this non-async method rather than as a faulted task.
                throw new NotSupportedException("Client is not ready");
            }

            // Check is valid Item
            if (item.ToString() != PeripheralItem)
            {
                // Comparison is an exact, case-sensitive string match against PeripheralItem.
                throw new NotSupportedException($"Invalid Item: {item}");
            }

            // Get  deivce items from list
            return Task.FromResult(new PeripheralListFormatter(PeripheralItem, _deviceFilterManager.GetPeripheralList())
                                                               .GetDeviceItems());
        }

        /// <summary>
        /// Same checks as GetDeviceItemsAsync, but the formatter's detailed entries are converted
        /// to a JSON array with Json.NET's default serializer.
        /// </summary>
        [CommoditySupport(typeof(IDockCommodity), CommodityOperation.PropertyGetter, "DeviceItemsEx", AllowConcurrentCalls = true)]
        public Task<JArray> GetDeviceItemsExAsync(ItemId item, CancellationToken e)
        {
            // Check initialized
            if (_deviceFilterManager is null)
            {
                // Not-ready check comes first, so a wrong item with no client reports "Client is
                // not ready".
                throw new NotSupportedException("Client is not ready");
            }

            // Check is valid Item
            if (item.ToString() != PeripheralItem)
            {
                // Only the aggregate item passes; per-device items are rejected here.
                throw new NotSupportedException($"Invalid Item: {item}");
            }

            // Get detailed deivce items from list
            return Task.FromResult(JArray.FromObject(
                new PeripheralListFormatter(PeripheralItem, _deviceFilterManager.GetPeripheralList())
                                                               .GetDeviceItemsEx()));
        }

        /// <summary>
        /// The single-value getters below all resolve the item through DeviceAt, so they throw
        /// NotSupportedException when no client is connected, and the exception escapes
        /// synchronously because these methods are not async.
        /// </summary>
        [CommoditySupport(typeof(IDockCommodity), CommodityOperation.PropertyGetter, "InterfaceType", AllowConcurrentCalls = true)]
        public Task<DeviceInterfaceType> GetInterfaceTypeAsync(ItemId item, CancellationToken e)
            => Task.FromResult(DeviceAt(item).InterfaceType);

        /// <summary>
        /// Name is passed through as the device reports it.
        /// </summary>
        [CommoditySupport(typeof(IDockCommodity), CommodityOperation.PropertyGetter, "DeviceName", AllowConcurrentCalls = true)]
        public Task<string> GetDeviceNameAsync(ItemId item, CancellationToken e) => Task.FromResult(DeviceAt(item).Name);

        /// <summary>
        /// The Guid is formatted with the default "D" format, matching the id text carried by
        /// Connected and Disconnected events.
        /// </summary>
        [CommoditySupport(typeof(IDockCommodity), CommodityOperation.PropertyGetter, "DeviceId", AllowConcurrentCalls = true)]
        public Task<string> GetDeviceIdAsync(ItemId item, CancellationToken e) => Task.FromResult(DeviceAt(item).Id.ToString());

        /// <summary>
        /// Maps the device's model number to a cloud type through ModelToCloudTypeMap; the
        /// aggregate item is rejected because it has no single model.
        /// </summary>
        [CommoditySupport(typeof(IDockCommodity), CommodityOperation.PropertyGetter, "CloudDeviceType", AllowConcurrentCalls = true)]
        public Task<string> GetCloudDeviceTypeAsync(ItemId item, CancellationToken e)
        {
            // Only allow this to run against USB devices, not the enumeration aggregation
            if (item.ToString() == PeripheralItem)
            {
                // Per-device items pass this check even if they are not valid; DeviceAt below then
                // decides.
                throw new NotSupportedException($"Invalid Item: {item}");
            }

            // Read from the hardware
            var modelNumber = DeviceAt(item).ModelNumber;

            // Look for value in string model; default to blank
            if (ModelToCloudTypeMap.TryGetValue(modelNumber, out var result))
            {
                // A match ignores letter case, so a lower-case spelling of any listed key returns
                // that key's cloud type.
                return Task.FromResult(result.ToString());
            }

            // Model not mapped; return the default type
            return Task.FromResult(CloudDeviceType.Card.ToString());
        }

        /// <summary>
        /// Plugin id is read from the device object, not the DtpPluginId constant of this class.
        /// </summary>
        [CommoditySupport(typeof(IDockCommodity), CommodityOperation.PropertyGetter, "PluginId", AllowConcurrentCalls = true)]
        public Task<string> GetPluginIdAsync(ItemId item, CancellationToken e)
            => Task.FromResult(DeviceAt(item).PluginId);

        [CommoditySupport(typeof(IDockCommodity), CommodityOperation.PropertyGetter, "ODMId", AllowConcurrentCalls = true)]
        public Task<int> GetODMIdAsync(ItemId item, CancellationToken e)
            => Task.FromResult(DeviceAt(item).ODMId);

        [CommoditySupport(typeof(IDockCommodity), CommodityOperation.PropertyGetter, "DeviceType", AllowConcurrentCalls = true)]
        public Task<string> GetDeviceTypeAsync(ItemId item, CancellationToken e)
            => Task.FromResult(DeviceAt(item).Type.ToString());

        [CommoditySupport(typeof(IDockCommodity), CommodityOperation.PropertyGetter, "FirmwareVersion", AllowConcurrentCalls = true)]
        public Task<string> GetFirmwareVersionAsync(ItemId item, CancellationToken e)
        {
            return Task.FromResult(Regex.Replace((DeviceAt(item).FirmwareVersion.ToString("X4")).PadLeft(8, '0'), ".{2}", "$0.").TrimEnd('.'));
        }

        /// <summary>
        /// ToString here gives the text form of the same value that GetCloudDeviceTypeAsync looks
        /// up in the map.
        /// </summary>
        [CommoditySupport(typeof(IDockCommodity), CommodityOperation.PropertyGetter, "ModelNumber", AllowConcurrentCalls = true)]
        public Task<string> GetModelNumberAsync(ItemId item, CancellationToken e)
            => Task.FromResult(DeviceAt(item).ModelNumber.ToString());

        /// <summary>
        /// The direct cast throws InvalidCastException if the dock object does not also implement
        /// ILogicalDevice3.
        /// </summary>
        [CommoditySupport(typeof(IDockCommodity), CommodityOperation.PropertyGetter, "InstanceNumber", AllowConcurrentCalls = true)]
        public Task<int> GetInstanceNumberAsync(ItemId item, CancellationToken e)
            => Task.FromResult(((ILogicalDevice3)DeviceAt(item)).InstanceNumber);

        /// <summary>
        /// Same cast as InstanceNumber; both values come from the same device interface.
        /// </summary>
        [CommoditySupport(typeof(IDockCommodity), CommodityOperation.PropertyGetter, "InstanceId", AllowConcurrentCalls = true)]
        public Task<int> GetInstanceIdAsync(ItemId item, CancellationToken e)
            => Task.FromResult(((ILogicalDevice3)DeviceAt(item)).InstanceId);

        /// <summary>
        /// Reads through ParentPhysicalDevice, so the call fails if the device reports no parent.
        /// </summary>
        [CommoditySupport(typeof(IDockCommodity), CommodityOperation.PropertyGetter, "ParentDeviceType", AllowConcurrentCalls = true)]
        public Task<string> GetParentDeviceTypeAsync(ItemId item, CancellationToken e)
            => Task.FromResult(DeviceAt(item).ParentPhysicalDevice.Type.ToString());

        /// <summary>
        /// The byte-array getters from here on return the device's raw bytes unchanged; any
        /// decoding is left to the caller.
        /// </summary>
        [CommoditySupport(typeof(IDockCommodity), CommodityOperation.PropertyGetter, "DockPackageFwVersion", AllowConcurrentCalls = true)]
        public Task<byte[]> GetDockPackageFwVersionAsync(ItemId item, CancellationToken e)
            => Task.FromResult(DeviceAt(item).GetDockPackageFwVersion());

        [CommoditySupport(typeof(IDockCommodity), CommodityOperation.PropertyGetter, "MonitorCount", AllowConcurrentCalls = true)]
        public Task<byte[]> GetMonitorCountAsync(ItemId item, CancellationToken e)
            => Task.FromResult(DeviceAt(item).GetMonitorCount());

        [CommoditySupport(typeof(IDockCommodity), CommodityOperation.PropertyGetter, "DockData", AllowConcurrentCalls = true)]
        public Task<byte[]> GetDockDataAsync(ItemId item, CancellationToken e)
            => Task.FromResult(DeviceAt(item).GetDockData());

        [CommoditySupport(typeof(IDockCommodity), CommodityOperation.PropertyGetter, "DockInfo", AllowConcurrentCalls = true)]
        public Task<byte[]> GetDockInfoAsync(ItemId item, CancellationToken e)
            => Task.FromResult(DeviceAt(item).GetDockInfo());

        [CommoditySupport(typeof(IDockCommodity), CommodityOperation.PropertyGetter, "DockPublicKey", AllowConcurrentCalls = true)]
        public Task<byte[]> GetDockPublicKeyAsync(ItemId item, CancellationToken e)
            => Task.FromResult(DeviceAt(item).GetDockPublicKey());

        [CommoditySupport(typeof(IDockCommodity), CommodityOperation.PropertyGetter, "DockNonce", AllowConcurrentCalls = true)]
        public Task<byte[]> GetDockNonceAsync(ItemId item, CancellationToken e)
            => Task.FromResult(DeviceAt(item).GetDockNonce());

        [CommoditySupport(typeof(IDockCommodity), CommodityOperation.PropertyGetter, "SessionDetails", AllowConcurrentCalls = true)]
        public Task<byte[]> GetSessionDetailsAsync(ItemId item, CancellationToken e)
            => Task.FromResult(DeviceAt(item).GetSessionDetails());

        [CommoditySupport(typeof(IDockCommodity), CommodityOperation.PropertyGetter, "RMALogs", AllowConcurrentCalls = true)]
        public Task<byte[]> GetRMALogsAsync(ItemId item, CancellationToken e)
            => Task.FromResult(DeviceAt(item).GetRmaLogs());

        [CommoditySupport(typeof(IDockCommodity), CommodityOperation.PropertyGetter, "DockRemoteMgmtState", AllowConcurrentCalls = true)]
        public Task<byte[]> GetDockRemoteMgmtStateAsync(ItemId item, CancellationToken e)
            => Task.FromResult(DeviceAt(item).GetDockRemoteMgmtState());

        [CommoditySupport(typeof(IDockCommodity), CommodityOperation.PropertyGetter, "DockWifiStatus", AllowConcurrentCalls = true)]
        public Task<byte[]> GetDockWifiStatusAsync(ItemId item, CancellationToken e)
            => Task.FromResult(DeviceAt(item).GetDockWifiStatus());

        [CommoditySupport(typeof(IDockCommodity), CommodityOperation.PropertyGetter, "DockType", AllowConcurrentCalls = true)]
        public Task<byte[]> GetDockTypeAsync(ItemId item, CancellationToken e)
            => Task.FromResult(DeviceAt(item).GetDockType());

        [CommoditySupport(typeof(IDockCommodity), CommodityOperation.PropertyGetter, "DockServiceTag", AllowConcurrentCalls = true)]
        public Task<byte[]> GetDockServiceTagAsync(ItemId item, CancellationToken e)
            => Task.FromResult(DeviceAt(item).GetDockServiceTag());

        [CommoditySupport(typeof(IDockCommodity), CommodityOperation.PropertyGetter, "DockFwUpdateStatus", AllowConcurrentCalls = true)]
        public Task<byte[]> GetDockFwUpdateStatusAsync(ItemId item, CancellationToken e)
            => Task.FromResult(DeviceAt(item).GetDockFwUpdateStatus());

        [CommoditySupport(typeof(IDockCommodity), CommodityOperation.PropertyGetter, "DockTBTConnectionStatus", AllowConcurrentCalls = true)]
        public Task<byte[]> GetDockTBTConnectionStatusAsync(ItemId item, CancellationToken e)
            => Task.FromResult(DeviceAt(item).GetDockTBTConnectionStatus());

        [CommoditySupport(typeof(IDockCommodity), CommodityOperation.PropertyGetter, "DockMode", AllowConcurrentCalls = true)]
        public Task<byte[]> GetDockModeAsync(ItemId item, CancellationToken e)
            => Task.FromResult(DeviceAt(item).GetDockMode());

        [CommoditySupport(typeof(IDockCommodity), CommodityOperation.PropertyGetter, "DockPower", AllowConcurrentCalls = true)]
        public Task<byte[]> GetDockPowerAsync(ItemId item, CancellationToken e)
            => Task.FromResult(DeviceAt(item).GetDockPower());

        /// <summary>
        /// Returned as bytes like the other raw reads, not as a bool, despite the predicate-style
        /// name.
        /// </summary>
        [CommoditySupport(typeof(IDockCommodity), CommodityOperation.PropertyGetter, "IsFwUpdateInProgress", AllowConcurrentCalls = true)]
        public Task<byte[]> GetIsFwUpdateInProgressAsync(ItemId item, CancellationToken e)
            => Task.FromResult(DeviceAt(item).IsFwUpdateInProgress());

        [CommoditySupport(typeof(IDockCommodity), CommodityOperation.PropertyGetter, "K2DockCount", AllowConcurrentCalls = true)]
        public Task<byte[]> GetK2DockCountAsync(ItemId item, CancellationToken e)
            => Task.FromResult(DeviceAt(item).GetK2DockCount());

        [CommoditySupport(typeof(IDockCommodity), CommodityOperation.PropertyGetter, "SalomonDockCount", AllowConcurrentCalls = true)]
        public Task<byte[]> GetSalomonDockCountAsync(ItemId item, CancellationToken e)
            => Task.FromResult(DeviceAt(item).GetSalomonDockCount());

        #endregion Property Getters

        #region Property Setters

        /// <summary>
        /// Setters run the device call synchronously, then Process parses its UTF-8 JSON reply;
        /// because these methods are async, a failure from DeviceAt or Process surfaces as a
        /// faulted task rather than a synchronous throw.
        /// </summary>
        [CommoditySupport(typeof(IDockCommodity), CommodityOperation.PropertySetter, "SetDockServiceTag")]
        public async Task SetDockServiceTagAsync(ItemId item, string newValue, CancellationToken e)
            => await Process(DeviceAt(item).SetDockServiceTag(newValue));

        /// <summary>
        /// The device call takes no argument, so the newValue passed in has no effect on what is
        /// sent.
        /// </summary>
        [CommoditySupport(typeof(IDockCommodity), CommodityOperation.PropertySetter, "DockUodActions")]
        public async Task SetDockUodActionsAsync(ItemId item, bool newValue, CancellationToken e)
            => await Process(DeviceAt(item).SetDockUodActions());

        [CommoditySupport(typeof(IDockCommodity), CommodityOperation.PropertySetter, "DockPassiveDisconnectRegister")]
        public async Task SetDockPassiveDisconnectRegisterAsync(ItemId item, bool newValue, CancellationToken e)
            => await Process(DeviceAt(item).SetDockPassiveDisconnectRegister());

        [CommoditySupport(typeof(IDockCommodity), CommodityOperation.PropertySetter, "DockReadyToUpdate")]
        public async Task SetDockReadyToUpdateAsync(ItemId item, bool newValue, CancellationToken e)
            => await Process(DeviceAt(item).SetDockReadyToUpdate());

        /// <summary>
        /// The integer is handed to the device's lock call as given; its meaning is defined by the
        /// device.
        /// </summary>
        [CommoditySupport(typeof(IDockCommodity), CommodityOperation.PropertySetter, "LockDevice")]
        public async Task SetLockDeviceAsync(ItemId item, int newValue, CancellationToken e)
            => await Process(DeviceAt(item).LockDevice(newValue));

        [CommoditySupport(typeof(IDockCommodity), CommodityOperation.PropertySetter, "UnlockDevice")]
        public async Task SetUnlockDeviceAsync(ItemId item, int newValue, CancellationToken e)
            => await Process(DeviceAt(item).UnlockDevice(newValue));

        /// <summary>
        /// Shares a member name with the getter above; the attribute's operation kind tells the
        /// host which one to call.
        /// </summary>
        [CommoditySupport(typeof(IDockCommodity), CommodityOperation.PropertySetter, "DockPackageFwVersion")]
        public async Task SetDockPackageFwVersionAsync(ItemId item, byte[] data, CancellationToken e)
            => await Process(DeviceAt(item).SetDockPackageFwVersion(data));

        /// <summary>
        /// The byte payload goes to the device as is; the reply's ReturnCode decides success.
        /// </summary>
        [CommoditySupport(typeof(IDockCommodity), CommodityOperation.PropertySetter, "WifiCertificate")]
        public async Task SetWifiCertificateAsync(ItemId item, byte[] data, CancellationToken e)
            => await Process(DeviceAt(item).SetWifiCertificate(data));

        [CommoditySupport(typeof(IDockCommodity), CommodityOperation.PropertySetter, "WifiProfile")]
        public async Task SetWifiProfileAsync(ItemId item, byte[] data, CancellationToken e)
            => await Process(DeviceAt(item).SetWifiProfile(data));

        [CommoditySupport(typeof(IDockCommodity), CommodityOperation.PropertySetter, "WMSNonce")]
        public async Task SetWMSNonceAsync(ItemId item, byte[] data, CancellationToken e)
            => await Process(DeviceAt(item).SetWmsNonce(data));

        /// <summary>
        /// Like every setter, returns once Process finds a zero ReturnCode and throws DockException
        /// carrying any other code.
        /// </summary>
        [CommoditySupport(typeof(IDockCommodity), CommodityOperation.PropertySetter, "RemoteMgmtFullConfig")]
        public async Task SetRemoteMgmtFullConfigAsync(ItemId item, byte[] data, CancellationToken e)
            => await Process(DeviceAt(item).SetRemoteMgmtFullConfig(data));

        #endregion Property Setters

        #region Local Methods
        /// <summary>
        /// Static and case-insensitive, so lookups ignore letter case and need an exact
        /// whole-string match, not a prefix. Two keys that differ only in case would make the
        /// initializer throw when the class is first used, so new entries must be unique ignoring
        /// case. A null model number makes TryGetValue throw ArgumentNullException.
        /// </summary>
        private static readonly Dictionary<string, CloudDeviceType> ModelToCloudTypeMap =
            new(StringComparer.OrdinalIgnoreCase)
            {
                { "WD25TB5", CloudDeviceType.DocKV2 },

                { "SD25TB5", CloudDeviceType.DDC_K2 },

                { "WD25TB4", CloudDeviceType.DocKV2 },

                { "SD25TB4", CloudDeviceType.DDC_K2 },
                
                { "SD25",    CloudDeviceType.DDC_K2 },

                { "WD25",   CloudDeviceType.DocKV2 },
                { "WD25Z",  CloudDeviceType.DocKV2 },
                { "WD19",   CloudDeviceType.DocKV2 },
                { "WD19TB", CloudDeviceType.DocKV2 },
                { "WD19DC", CloudDeviceType.DocKV2 },
                { "WD19S", CloudDeviceType.DocKV2 },
                { "WD19TBS", CloudDeviceType.DocKV2 },
                { "WD19DCS", CloudDeviceType.DocKV2 },
                { "WD22TB4", CloudDeviceType.DocKV2 }
            };

        /// <summary>
        /// Common resolver for every per-device getter and setter; it gives the same "Client is not
        /// ready" error as the list methods.
        /// </summary>
        private ILogicalDeviceDock DeviceAt(ItemId item)
        {
            // Check initialized
            if (_deviceFilterManager is null)
            {
                // Thrown before any lookup, so an invalid item with no client reports "not ready"
                // rather than "invalid item".
                throw new NotSupportedException("Client is not ready");
            }

            // Lookup device for item
            return _deviceFilterManager.DeviceAt<ILogicalDeviceDock>(item);
        }

        /// <summary>
        /// Invoke the event with provided arguments.
        /// </summary>
        /// <typeparam name="TEventArgs"></typeparam>
        /// <param name="item"></param>
        /// <param name="eventName"></param>
        /// <param name="eventArgs"></param>
        private void InvokeEvent<TEventArgs>(ItemId item, string eventName,
                                            TEventArgs eventArgs) where TEventArgs : EventArgs
        {
            // Raises on whatever item is passed; the aggregate-item events go straight here, while
            // device events come through the overload below.
            _eventHandlers.InvokeEvent(item, eventName, eventArgs);
        }

        /// <summary>
        /// Invoke the event with provided arguments.
        /// </summary>
        /// <typeparam name="TEventArgs"></typeparam>
        /// <param name="device"></param>
        /// <param name="eventName"></param>
        /// <param name="eventArgs"></param>
        private void InvokeEvent<TEventArgs>(IDevice device, string eventName,
                                            TEventArgs eventArgs) where TEventArgs : EventArgs
        {
            // Reads the manager without _lock; with no manager the event is dropped silently.
            if (_deviceFilterManager is not null)
            {
                try
                {
                    // Converts the device's Guid to its index in the filtered list and builds the
                    // per-device item id, so the event is keyed the same way as per-device
                    // getters.
                    InvokeEvent(new PeripheralItemId(PeripheralItem,
                                _deviceFilterManager.DeviceIndex(device.Id)).ToItemId(),
                                eventName, eventArgs);
                }
                catch (NotSupportedException e)
                {
                    // Only NotSupportedException is logged and swallowed; any other exception from
                    // building the id or invoking handlers propagates to the device's event
                    // source.
                    _log.Error($"Failed to invoke device event: {e.Message}");
                }
            }
        }

        /// <summary>
        /// Validates a setter reply: the bytes are decoded as UTF-8, parsed as JSON into
        /// DockResult, and checked for a zero ReturnCode. The work is done synchronously and a
        /// completed task is returned only on success.
        /// </summary>
        private Task Process(byte[] apiResult)
        {
            // A null array throws from GetString; malformed JSON throws from Json.NET before the
            // checks below.
            var returnResult = JsonConvert.DeserializeObject<DockResult>(Encoding.UTF8.GetString(apiResult));

            if (returnResult == null)
            {
                _log.Error("Failed to deserialize API result. DockResult is null.");
                // -1 marks a reply that parsed to null, keeping it apart from codes sent by the
                // device.
                throw new DockException { ErrorCode = -1 };
            }

            var returnCode = returnResult.ReturnCode;
            // Logged before the check so failing codes are recorded too.
            _log.Info($"Return Code: {returnCode}");
            if (returnCode != 0)
            {
                // Any non-zero code is treated as failure and carried unchanged in ErrorCode; for
                // example a reply {"ReturnCode": 5} throws DockException with ErrorCode 5.
                throw new DockException { ErrorCode = returnCode };
            }

            // Only reached when ReturnCode is exactly 0.
            return Task.CompletedTask;
        }

        #endregion Local Methods
    }
}
