using Torritix.Client.Framework.Interfaces;
using Torritix.TechHub.Common.Attributes;
using Torritix.TechHub.Common.Peripheral;
using Torritix.TechHub.Common.PluginInterfaces.Commodity;
using Torritix.TechHub.Common.Utilities.BaseClasses;
using Torritix.TechHub.Commodity.Peripheral;
using Torritix.TechHub.Peripheral.Common;
using Torritix.TechHub.Sdk.Common.Identifiers;
using PelneVio.Common.Enums;
using JalraRix.DPeM.Broker;
using Newtonsoft.Json.Linq;
using System.Text.RegularExpressions;

namespace Torritix.TechHub.Plugins;

/// <summary>
/// Collect the various Speaker devices found and handle the commodity.
/// </summary>
[DtpPlugin(DtpPluginId, PluginName, PluginDescription)]
public class SpeakerCommodity : BaseCommoditySupportPlugin
{
    /// Dictionary mapping Speaker model numbers to CloudDeviceType
    private static readonly Dictionary<string, CloudDeviceType> ModelToCloudTypeMap = new(StringComparer.OrdinalIgnoreCase)
    {
        {"SP3022", CloudDeviceType.Speakers},
        {"SB522", CloudDeviceType.Speakers}
    };
   
    /// <summary>
    /// Set only while a client is connected. OnPeripheralAdded and OnPeripheralRemoved check it to
    /// decide whether to raise events.
    /// </summary>
    private IClient? _client = null;

    // Plugin definitions
    private const string DtpPluginId = "{dafb7da9-3603-432a-8554-aefd3b3fdeba}";
    private const string PluginName = "Torritix Speaker Peripheral Commodity";
    private const string LogId = "SpeakerCmmdty";
    private const string PluginDescription = "Handle Speaker commodities core properties and events.";

    // Items and events
    private readonly string PeripheralItem;
    private readonly EventHandlerIndex _eventHandlers;
    /// <summary>
    /// Null until the first connect and again after each disconnect. Most public members check it
    /// and throw or return false while it is null.
    /// </summary>
    private DeviceFilterManager? _deviceFilterManager = null;

    private object _lock;

    /// <summary>
    /// Constructor
    /// </summary>
    public SpeakerCommodity(IAgent agent) : base(LogId)
    {
        // Initialization of IDs
        PeripheralItem = "TorritixPeripheral.Speaker";

        // Guards _client and _deviceFilterManager across the client status callbacks and the
        // peripheral add and remove callbacks.
        _lock =  new object();

        // Get an event handler index
        _eventHandlers = new EventHandlerIndex(_log);

        // Subscribe to the event for knowing when the client has been created.
        JalraRix.DPeM.Broker.Client.StatusEvent += Client_StatusEvent;

        // Check if the client is already ready.
        IClient? client = JalraRix.DPeM.Broker.Client.StartImpersonator();
        if (client is not null)
        {
            OnClientConnected(client);
        }
    }

    private void Client_StatusEvent(ClientStatus status, IClient? client)
    {
        // Any status other than Connected, or a Connected status with no client, is handled as a
        // disconnect. The status change is still forwarded to the GUI below in either case.
        if (status == ClientStatus.Connected && client is not null)
        {
            // The client is connected
            OnClientConnected(client);
        }
        else
        {
            // The service is not ready
            OnClientDisconnected();
        }
        
        // Send event to inform GUI of client status
        InvokeEvent(new ItemId(PeripheralItem), nameof(ISpeakerCommodity.PeripheralServiceStatusChanged),
            new PeripheralServiceStatusChangedArgs(status.ToString()));
    }
    
    private void OnClientConnected(IClient client)
    {
        _log.Info("Client is connected.");
        // Everything below runs under _lock. OnPeripheralAdded takes the same lock from inside
        // this block, which works only because C# lock (Monitor) is reentrant on the same thread.
        lock (_lock)
        {
            // A replaced client and filter manager are released first, so their handlers no
            // longer call into this plugin.
            if (_client is not null || _deviceFilterManager is not null)
            {
                OnClientDisconnected();
            }
            _client = client;
            // Limited to audio-interface devices of type Speakers. A new manager is built on every
            // connect, and the previous one is dropped on disconnect.
            _deviceFilterManager = new DeviceFilterManager(_log, _client.DeviceManager, DeviceInterfaceType.Audio, new List<DeviceType> { DeviceType.Speakers });

            // The handlers are attached before the current list is read. A device that arrives
            // between the two steps is therefore reported through PeripheralAdded rather than
            // missed.
            _deviceFilterManager.PeripheralAdded += OnPeripheralAdded;
            _deviceFilterManager.PeripheralRemoved += OnPeripheralRemoved;

            // Devices that were already attached when the client connected raise no
            // PeripheralAdded event. They are replayed here so each one gets its handlers and a
            // Connected event.
            var peripheralList = _deviceFilterManager.GetPeripheralList();
            foreach (var item in peripheralList)
            {
                OnPeripheralAdded(item);
            }
        }
    }

    private void OnClientDisconnected()
    {
        _log.Info("Client is disconnected.");
        lock (_lock)
        {
            // A disconnect can arrive with no prior connect, or twice in a row. When the manager
            // is already null, only _client is reset.
            if (_deviceFilterManager is not null)
            {
                _deviceFilterManager.PeripheralAdded -= OnPeripheralAdded;
                _deviceFilterManager.PeripheralRemoved -= OnPeripheralRemoved;

                // The peripheral list is read and a Disconnected event is raised for each device
                // before _client is cleared below. OnPeripheralRemoved only raises the event while
                // _client is not null, so clearing _client first would drop every one of these
                // events.
                var peripheralList = _deviceFilterManager.GetPeripheralList();
                foreach (var item in peripheralList)
                {
                    OnPeripheralRemoved(item.Id);
                }
                // Dropping the manager makes every getter, setter and enumerator throw
                // NotSupportedException, or return false in SupportCheckerAsync, until the client
                // connects again.
                _deviceFilterManager = null;
            }
            // Cleared last, after the Disconnected events above. From here on, OnPeripheralAdded
            // and OnPeripheralRemoved do nothing until a client connects again.
            _client = null;
        }
    }

    private void OnPeripheralAdded(IDevice device)
    {
        lock (_lock)
        {
            // Devices reported while no client is set get no handlers and no Connected event.
            if (_client is not null)
            {
                // The lambda captures the device so the forwarded event can be mapped back to its
                // item id. The new version it receives is not used; the event args read
                // device.FirmwareVersion again instead.
                device.FirmwareVersionChanged += (uint fwVersion) =>
                {
                    OnFirmwareVersionChanged(device, fwVersion);
                };
                
                // Only wired-audio logical devices carry mute, tone, noise-suppression, profile
                // and dirty-state events. Any other device still gets the firmware handler and a
                // Connected event.
                if (device is ILogicalWiredAudio logicalDeviceWiredAudio)
                {
                    logicalDeviceWiredAudio.MuteStatusChanged += OnMuteStatusChanged;
                    logicalDeviceWiredAudio.InstanceNumberChanged += OnInstanceNumberChanged;
                    logicalDeviceWiredAudio.IsIMicNSEnabledChanged += (bool value) =>
                    {
                        OnIsIMicNSEnabledChanged(logicalDeviceWiredAudio, value);
                    };
                    logicalDeviceWiredAudio.VolumeAdjustmentToneChanged += (int value) =>
                    {
                        OnVolumeAdjustmentToneChanged(logicalDeviceWiredAudio, value);
                    };
                    logicalDeviceWiredAudio.IsMicMuteSoundEnabledChanged += (bool value) =>
                    {
                        OnIsMicMuteSoundEnabledChanged(logicalDeviceWiredAudio, value);
                    };
                    logicalDeviceWiredAudio.DeviceProfileAdded += (IDeviceProfileWiredAudio deviceProfile) =>
                    {
                        OnDeviceProfileAdded(logicalDeviceWiredAudio, deviceProfile);
                    };
                    logicalDeviceWiredAudio.IsDirtyChanged += OnIsDirtyChanged;

                    // A profile that already exists when the device is added raises no
                    // DeviceProfileAdded event. It is wired here directly so its preset and
                    // equalizer events are still forwarded.
                    var deviceProfileWiredAudio = logicalDeviceWiredAudio.DeviceProfile;
                    if (deviceProfileWiredAudio != null)
                    {
                        OnDeviceProfileAdded(logicalDeviceWiredAudio, deviceProfileWiredAudio);
                    }
                }
                // Raised on the PeripheralItem root id, with the device Guid in the args.
                // Per-device events are raised on a per-device item id instead.
                InvokeEvent(new ItemId(PeripheralItem), nameof(ISpeakerCommodity.Connected),
                    new ConnectedArgs(device.Id.ToString()));
            }
        }
    }

    private void OnPeripheralRemoved(Guid guid)
    {
        lock (_lock)
        {
            if (_client is not null)
            {
                // Unlike the per-device events, this one does not need the device index. The
                // device may already be gone from the manager's list when it is removed.
                InvokeEvent(new ItemId(PeripheralItem),
                    nameof(ISpeakerCommodity.Disconnected), new DisconnectedArgs(guid.ToString()));
            }
        }
    }

    private void OnDeviceProfileAdded(ILogicalWiredAudio device, IDeviceProfileWiredAudio deviceProfile)
    {
        deviceProfile.CurrentSelectedPresetIdChanged += (string value) =>
        {
            OnCurrentSelectedPresetIdChanged(device, value);
        };

        // Only the default preset's equalizer is watched. Bass, mid range and treble changes in
        // any other preset raise no event here. A profile whose default preset has no equalizer
        // only forwards preset-id changes.
        if (deviceProfile.DefaultPreset.Equalizer is not null)
        {
            deviceProfile.DefaultPreset.Equalizer.BassChanged += (int value) =>
            {
                OnBassChanged(device, value);
            };
            deviceProfile.DefaultPreset.Equalizer.MidRangeChanged += (int value) =>
            {
                OnMidRangeChanged(device, value);
            };
            deviceProfile.DefaultPreset.Equalizer.TrebleChanged += (int value) =>
            {
                OnTrebleChanged(device, value);
            };
        }
    }

    private void OnBassChanged(ILogicalWiredAudio device, int value)
    {
        InvokeEvent(device, nameof(ISpeakerCommodity.BassChanged),
            new BassChangedArgs(device.Id.ToString(), value));
    }

    private void OnMidRangeChanged(ILogicalWiredAudio device, int value)
    {
        InvokeEvent(device, nameof(ISpeakerCommodity.MidRangeChanged),
            new MidRangeChangedArgs(device.Id.ToString(), value));
    }

    private void OnTrebleChanged(ILogicalWiredAudio device, int value)
    {
        InvokeEvent(device, nameof(ISpeakerCommodity.TrebleChanged),
            new TrebleChangedArgs(device.Id.ToString(), value));
    }
    
    private void OnFirmwareVersionChanged(IDevice device, uint newFirmwareVersion)
    {
        // The hex text is four or more uppercase digits with no dots, e.g. "1A2B". This differs
        // from the dotted form returned by GetFirmwareVersionAsync.
        InvokeEvent(device, nameof(ISpeakerCommodity.FirmwareVersionChanged),
            new FirmwareVersionChangedArgs(device.Id.ToString(), device.FirmwareVersion.ToString("X4")));
    }

    private void OnMuteStatusChanged(ILogicalWiredAudio device, bool newMuteStatus)
    {
        InvokeEvent(device, nameof(ISpeakerCommodity.MuteStatusChanged),
            new MuteStatusChangedArgs(device.Id.ToString(), newMuteStatus));
    }

    private void OnInstanceNumberChanged(ILogicalDevice3 device, int newInstanceNumber)
    {
        InvokeEvent(device, nameof(ISpeakerCommodity.InstanceNumberChanged),
            new InstanceNumberChangedArgs(device.Id.ToString(), newInstanceNumber));
    }

    private void OnCurrentSelectedPresetIdChanged(ILogicalDevice3 device, string presetId)
    {
        InvokeEvent(device, nameof(ISpeakerCommodity.CurrentSelectedPresetIdChanged),
            new CurrentSelectedPresetIdChangedArgs(device.Id.ToString(), presetId));
    }

    private void OnIsIMicNSEnabledChanged(ILogicalDevice3 device, bool newValue)
    {
        InvokeEvent(device, nameof(ISpeakerCommodity.IsIMicNSEnabledChanged), 
            new IsIMicNSEnabledChangedArgs(device.Id.ToString(), newValue));
    }

    private void OnVolumeAdjustmentToneChanged(ILogicalDevice3 device, int newValue)
    {
        InvokeEvent(device, nameof(ISpeakerCommodity.VolumeAdjustmentToneChanged), 
            new VolumeAdjustmentToneChangedArgs(device.Id.ToString(), newValue));
    }

    private void OnIsMicMuteSoundEnabledChanged(ILogicalDevice3 device, bool newValue)
    {
        InvokeEvent(device, nameof(ISpeakerCommodity.IsMicMuteSoundEnabledChanged), 
            new IsMicMuteSoundEnabledChangedArgs(device.Id.ToString(), newValue));
    }

    private void OnIsDirtyChanged(ILogicalWiredAudio device, bool newValue)
    {
        InvokeEvent(device, nameof(ISpeakerCommodity.IsDirtyChanged), 
            new IsDirtyChangedArgs(device.Id.ToString(), newValue));
    }

    #region Device Event Handlers

    /// <summary>
    /// Adds a connected event subscription
    /// </summary>
    /// <param name="item"></param>
    /// <param name="observer"></param>
    /// <param name="e"></param>
    /// <returns></returns>
    [CommoditySupport(typeof(ISpeakerCommodity), CommodityOperation.Subscribe,
        nameof(ISpeakerCommodity.Connected))]
    public Task<CommodityEventSubscriptionId> AddConnectedAsync(ItemId item, IObserver<EventArgs> observer,
        CancellationToken e) =>
        _eventHandlers.AddEventAsync(item, nameof(ISpeakerCommodity.Connected), (_, args) =>
        {
            // Each subscription forwards the raw event args to its observer. The sender and the
            // cancellation token are not used.
            observer.OnNext(args);
        });

    /// <summary>
    /// Adds a disconnected event subscription
    /// </summary>
    /// <param name="item"></param>
    /// <param name="observer"></param>
    /// <param name="e"></param>
    /// <returns></returns>
    [CommoditySupport(typeof(ISpeakerCommodity), CommodityOperation.Subscribe,
        nameof(ISpeakerCommodity.Disconnected))]
    public Task<CommodityEventSubscriptionId> AddDisconnectedAsync(ItemId item, IObserver<EventArgs> observer,
        CancellationToken e) =>
        _eventHandlers.AddEventAsync(item, nameof(ISpeakerCommodity.Disconnected), (_, args) =>
        {
            observer.OnNext(args);
        });

    /// <summary>
    /// Adds a peripheral service status changed event subscription
    /// </summary>
    /// <param name="item"></param>
    /// <param name="observer"></param>
    /// <param name="e"></param>
    /// <returns></returns>
    [CommoditySupport(typeof(ISpeakerCommodity), CommodityOperation.Subscribe,
        nameof(ISpeakerCommodity.PeripheralServiceStatusChanged))]
    public Task<CommodityEventSubscriptionId> AddPeripheralServiceStatusChangedEventAsync(ItemId item, IObserver<EventArgs> observer,
        CancellationToken e) =>
        _eventHandlers.AddEventAsync(item, nameof(ISpeakerCommodity.PeripheralServiceStatusChanged), (_, args) =>
        {
            observer.OnNext(args);
        });

    /// <summary>
    /// Adds a current selected preset id changed event subscription
    /// </summary>
    /// <param name="item"></param>
    /// <param name="observer"></param>
    /// <param name="e"></param>
    /// <returns></returns>
    [CommoditySupport(typeof(ISpeakerCommodity), CommodityOperation.Subscribe,
        nameof(ISpeakerCommodity.CurrentSelectedPresetIdChanged))]
    public Task<CommodityEventSubscriptionId> AddCurrentSelectedPresetIdChangedEventAsync(ItemId item, IObserver<EventArgs> observer,
        CancellationToken e) =>
        _eventHandlers.AddEventAsync(item, nameof(ISpeakerCommodity.CurrentSelectedPresetIdChanged), (_, args) =>
        {
            observer.OnNext(args);
        });

    /// <summary>
    /// Adds a firmware version changed event subscription
    /// </summary>
    /// <param name="item"></param>
    /// <param name="observer"></param>
    /// <param name="e"></param>
    /// <returns></returns>
    [CommoditySupport(typeof(ISpeakerCommodity), CommodityOperation.Subscribe,
        nameof(ISpeakerCommodity.FirmwareVersionChanged))]
    public Task<CommodityEventSubscriptionId> AddFirmwareVersionChangedEventAsync(ItemId item, IObserver<EventArgs> observer,
        CancellationToken e) =>
        _eventHandlers.AddEventAsync(item, nameof(ISpeakerCommodity.FirmwareVersionChanged), (_, args) =>
        {
            observer.OnNext(args);
        });

    /// <summary>
    /// Adds an instance number changed event subscription
    /// </summary>
    /// <param name="item"></param>
    /// <param name="observer"></param>
    /// <param name="e"></param>
    /// <returns></returns>
    [CommoditySupport(typeof(ISpeakerCommodity), CommodityOperation.Subscribe,
        nameof(ISpeakerCommodity.InstanceNumberChanged))]
    public Task<CommodityEventSubscriptionId> AddInstanceNumberChangedEventAsync(ItemId item, IObserver<EventArgs> observer,
        CancellationToken e) =>
        _eventHandlers.AddEventAsync(item, nameof(ISpeakerCommodity.InstanceNumberChanged), (_, args) =>
        {
            observer.OnNext(args);
        });

    /// <summary>
    /// Adds a mute status changed event subscription
    /// </summary>
    /// <param name="item"></param>
    /// <param name="observer"></param>
    /// <param name="e"></param>
    /// <returns></returns>
    [CommoditySupport(typeof(ISpeakerCommodity), CommodityOperation.Subscribe,
        nameof(ISpeakerCommodity.MuteStatusChanged))]
    public Task<CommodityEventSubscriptionId> AddMuteStatusChangedEventAsync(ItemId item, IObserver<EventArgs> observer,
        CancellationToken e) =>
        _eventHandlers.AddEventAsync(item, nameof(ISpeakerCommodity.MuteStatusChanged), (_, args) =>
        {
            observer.OnNext(args);
        });

    /// <summary>
    /// Adds an Is IMic NS Enabled event subscription
    /// </summary>
    /// <param name="item"></param>
    /// <param name="observer"></param>
    /// <param name="e"></param>
    /// <returns></returns>
    [CommoditySupport(typeof(ISpeakerCommodity), CommodityOperation.Subscribe,
        nameof(ISpeakerCommodity.IsIMicNSEnabledChanged))]
    public Task<CommodityEventSubscriptionId> AddIsIMicNSEnabledChangedAsync(ItemId item, IObserver<EventArgs> observer,
        CancellationToken e) =>
        _eventHandlers.AddEventAsync(item, nameof(ISpeakerCommodity.IsIMicNSEnabledChanged), (_, args) =>
        {
            observer.OnNext(args);
        });

    /// <summary>
    /// Adds a volume adjustment tone event subscription
    /// </summary>
    /// <param name="item"></param>
    /// <param name="observer"></param>
    /// <param name="e"></param>
    /// <returns></returns>
    [CommoditySupport(typeof(ISpeakerCommodity), CommodityOperation.Subscribe,
        nameof(ISpeakerCommodity.VolumeAdjustmentToneChanged))]
    public Task<CommodityEventSubscriptionId> AddVolumeAdjustmentToneChangedEventAsync(ItemId item, IObserver<EventArgs> observer,
        CancellationToken e) =>
        _eventHandlers.AddEventAsync(item, nameof(ISpeakerCommodity.VolumeAdjustmentToneChanged), (_, args) =>
        {
            observer.OnNext(args);
        });

    /// <summary>
    /// Adds a mic mute sound enabled changed event subscription
    /// </summary>
    /// <param name="item"></param>
    /// <param name="observer"></param>
    /// <param name="e"></param>
    /// <returns></returns>
    [CommoditySupport(typeof(ISpeakerCommodity), CommodityOperation.Subscribe,
        nameof(ISpeakerCommodity.IsMicMuteSoundEnabledChanged))]
    public Task<CommodityEventSubscriptionId> AddIsMicMuteSoundEnabledChangedEventAsync(ItemId item, IObserver<EventArgs> observer,
        CancellationToken e) =>
        _eventHandlers.AddEventAsync(item, nameof(ISpeakerCommodity.IsMicMuteSoundEnabledChanged), (_, args) =>
        {
            observer.OnNext(args);
        });

    /// <summary>
    /// Adds a bass changed event subscription
    /// </summary>
    /// <param name="item"></param>
    /// <param name="observer"></param>
    /// <param name="e"></param>
    /// <returns></returns>
    [CommoditySupport(typeof(ISpeakerCommodity), CommodityOperation.Subscribe,
        nameof(ISpeakerCommodity.BassChanged))]
    public Task<CommodityEventSubscriptionId> AddBassChangedEventAsync(ItemId item, IObserver<EventArgs> observer,
        CancellationToken e) =>
        _eventHandlers.AddEventAsync(item, nameof(ISpeakerCommodity.BassChanged), (_, args) =>
        {
            observer.OnNext(args);
        });

    /// <summary>
    /// Adds a mid range changed event subscription
    /// </summary>
    /// <param name="item"></param>
    /// <param name="observer"></param>
    /// <param name="e"></param>
    /// <returns></returns>
    [CommoditySupport(typeof(ISpeakerCommodity), CommodityOperation.Subscribe,
        nameof(ISpeakerCommodity.MidRangeChanged))]
    public Task<CommodityEventSubscriptionId> AddMidRangeChangedEventAsync(ItemId item, IObserver<EventArgs> observer,
        CancellationToken e) =>
        _eventHandlers.AddEventAsync(item, nameof(ISpeakerCommodity.MidRangeChanged), (_, args) =>
        {
            observer.OnNext(args);
        });

    /// <summary>
    /// Adds a treble changed event subscription
    /// </summary>
    /// <param name="item"></param>
    /// <param name="observer"></param>
    /// <param name="e"></param>
    /// <returns></returns>
    [CommoditySupport(typeof(ISpeakerCommodity), CommodityOperation.Subscribe,
        nameof(ISpeakerCommodity.TrebleChanged))]
    public Task<CommodityEventSubscriptionId> AddTrebleChangedEventAsync(ItemId item, IObserver<EventArgs> observer,
        CancellationToken e) =>
        _eventHandlers.AddEventAsync(item, nameof(ISpeakerCommodity.TrebleChanged), (_, args) =>
        {
            observer.OnNext(args);
        });

    /// <summary>
    /// Adds a is dirty changed event subscription
    /// </summary>
    /// <param name="item"></param>
    /// <param name="observer"></param>
    /// <param name="e"></param>
    /// <returns></returns>
    [CommoditySupport(typeof(ISpeakerCommodity), CommodityOperation.Subscribe,
        nameof(ISpeakerCommodity.IsDirtyChanged))]
    public Task<CommodityEventSubscriptionId> AddIsDirtyChangedEventAsync(ItemId item, IObserver<EventArgs> observer,
        CancellationToken e) =>
        _eventHandlers.AddEventAsync(item, nameof(ISpeakerCommodity.IsDirtyChanged), (_, args) =>
        {
            observer.OnNext(args);
        });

    /// <summary>
    /// Removes a connected event subscription
    /// </summary>
    /// <param name="subscription"></param>
    /// <param name="e"></param>
    /// <returns></returns>
    [CommoditySupport(typeof(ISpeakerCommodity), CommodityOperation.Unsubscribe,
        nameof(ISpeakerCommodity.Connected))]
    public Task RemoveConnectedEventAsync(CommodityEventSubscriptionId subscription,
        CancellationToken e) =>
        _eventHandlers.RemoveEventAsync(subscription);

    /// <summary>
    /// Removes a disconnected event subscription
    /// </summary>
    /// <param name="subscription"></param>
    /// <param name="e"></param>
    /// <returns></returns>
    [CommoditySupport(typeof(ISpeakerCommodity), CommodityOperation.Unsubscribe,
        nameof(ISpeakerCommodity.Disconnected))]
    public Task RemoveDisconnectedEventAsync(CommodityEventSubscriptionId subscription,
        CancellationToken e) =>
        _eventHandlers.RemoveEventAsync(subscription);

    /// <summary>
    /// Removes a peripheral service status changed event subscription
    /// </summary>
    /// <param name="subscription"></param>
    /// <param name="e"></param>
    /// <returns></returns>
    [CommoditySupport(typeof(ISpeakerCommodity), CommodityOperation.Unsubscribe,
        nameof(ISpeakerCommodity.PeripheralServiceStatusChanged))]
    public Task RemovePeripheralServiceStatusChangedEventAsync(CommodityEventSubscriptionId subscription,
        CancellationToken e) =>
        _eventHandlers.RemoveEventAsync(subscription);

    /// <summary>
    /// Removes a current selected preset id changed event subscription
    /// </summary>
    /// <param name="subscription"></param>
    /// <param name="e"></param>
    /// <returns></returns>
    [CommoditySupport(typeof(ISpeakerCommodity), CommodityOperation.Unsubscribe,
        nameof(ISpeakerCommodity.CurrentSelectedPresetIdChanged))]
    public Task RemoveCurrentSelectedPresetIdChangedEventAsync(CommodityEventSubscriptionId subscription,
        CancellationToken e) =>
        _eventHandlers.RemoveEventAsync(subscription);

    /// <summary>
    /// Removes a firmware version changed event subscription
    /// </summary>
    /// <param name="subscription"></param>
    /// <param name="e"></param>
    /// <returns></returns>
    [CommoditySupport(typeof(ISpeakerCommodity), CommodityOperation.Unsubscribe,
        nameof(ISpeakerCommodity.FirmwareVersionChanged))]
    public Task RemoveFirmwareVersionChangedEventAsync(CommodityEventSubscriptionId subscription,
        CancellationToken e) =>
        _eventHandlers.RemoveEventAsync(subscription);

    /// <summary>
    /// Removes an instance number changed event subscription
    /// </summary>
    /// <param name="subscription"></param>
    /// <param name="e"></param>
    /// <returns></returns>
    [CommoditySupport(typeof(ISpeakerCommodity), CommodityOperation.Unsubscribe,
        nameof(ISpeakerCommodity.InstanceNumberChanged))]
    public Task RemoveInstanceNumberChangedEventAsync(CommodityEventSubscriptionId subscription,
        CancellationToken e) =>
        _eventHandlers.RemoveEventAsync(subscription);

    /// <summary>
    /// Removes a mute status changed event subscription
    /// </summary>
    /// <param name="subscription"></param>
    /// <param name="e"></param>
    /// <returns></returns>
    [CommoditySupport(typeof(ISpeakerCommodity), CommodityOperation.Unsubscribe,
        nameof(ISpeakerCommodity.MuteStatusChanged))]
    public Task RemoveMuteStatusChangedEventAsync(CommodityEventSubscriptionId subscription,
        CancellationToken e) =>
        _eventHandlers.RemoveEventAsync(subscription);

    /// <summary>
    /// Removes an Is IMic NS Enabled event subscription
    /// </summary>
    /// <param name="subscription"></param>
    /// <param name="e"></param>
    /// <returns></returns>
    [CommoditySupport(typeof(ISpeakerCommodity), CommodityOperation.Unsubscribe,
        nameof(ISpeakerCommodity.IsIMicNSEnabledChanged))]
    public Task RemoveIsIMicNSEnabledChangedEventAsync(CommodityEventSubscriptionId subscription,
        CancellationToken e) =>
        _eventHandlers.RemoveEventAsync(subscription);

    /// <summary>
    /// Removes a volume adjustment tone changed event subscription
    /// </summary>
    /// <param name="subscription"></param>
    /// <param name="e"></param>
    /// <returns></returns>
    [CommoditySupport(typeof(ISpeakerCommodity), CommodityOperation.Unsubscribe,
        nameof(ISpeakerCommodity.VolumeAdjustmentToneChanged))]
    public Task RemoveVolumeAdjustmentToneChangedEventAsync(CommodityEventSubscriptionId subscription,
        CancellationToken e) =>
        _eventHandlers.RemoveEventAsync(subscription);

    /// <summary>
    /// Removes a mic mute sound enabled changed event subscription
    /// </summary>
    /// <param name="subscription"></param>
    /// <param name="e"></param>
    /// <returns></returns>
    [CommoditySupport(typeof(ISpeakerCommodity), CommodityOperation.Unsubscribe,
        nameof(ISpeakerCommodity.IsMicMuteSoundEnabledChanged))]
    public Task RemoveIsMicMuteSoundEnabledChangedEventAsync(CommodityEventSubscriptionId subscription,
        CancellationToken e) =>
        _eventHandlers.RemoveEventAsync(subscription);

    /// <summary>
    /// Removes a bass changed event subscription
    /// </summary>
    /// <param name="subscription"></param>
    /// <param name="e"></param>
    /// <returns></returns>
    [CommoditySupport(typeof(ISpeakerCommodity), CommodityOperation.Unsubscribe,
        nameof(ISpeakerCommodity.BassChanged))]
    public Task RemoveBassChangedEventAsync(CommodityEventSubscriptionId subscription,
        CancellationToken e) =>
        _eventHandlers.RemoveEventAsync(subscription);

    /// <summary>
    /// Removes a mid range changed event subscription
    /// </summary>
    /// <param name="subscription"></param>
    /// <param name="e"></param>
    /// <returns></returns>
    [CommoditySupport(typeof(ISpeakerCommodity), CommodityOperation.Unsubscribe,
        nameof(ISpeakerCommodity.MidRangeChanged))]
    public Task RemoveMidRangeChangedEventAsync(CommodityEventSubscriptionId subscription,
        CancellationToken e) =>
        _eventHandlers.RemoveEventAsync(subscription);

    /// <summary>
    /// Removes a treble changed event subscription
    /// </summary>
    /// <param name="subscription"></param>
    /// <param name="e"></param>
    /// <returns></returns>
    [CommoditySupport(typeof(ISpeakerCommodity), CommodityOperation.Unsubscribe,
        nameof(ISpeakerCommodity.TrebleChanged))]
    public Task RemoveTrebleChangedEventAsync(CommodityEventSubscriptionId subscription,
        CancellationToken e) =>
        _eventHandlers.RemoveEventAsync(subscription);

    /// <summary>
    /// Removes a is dirty changed event subscription
    /// </summary>
    /// <param name="subscription"></param>
    /// <param name="e"></param>
    /// <returns></returns>
    [CommoditySupport(typeof(ISpeakerCommodity), CommodityOperation.Unsubscribe,
        nameof(ISpeakerCommodity.IsDirtyChanged))]
    public Task RemoveIsDirtyChangedEventAsync(CommodityEventSubscriptionId subscription,
        CancellationToken e) =>
        _eventHandlers.RemoveEventAsync(subscription);
    #endregion

    #region Item Enumerator

    /// <summary>
    /// Enumerate the available peripherals.
    /// </summary>
    /// <param name="e"></param>
    /// <returns></returns>
    /// <exception cref="NotSupportedException"></exception>
    [ItemEnumerator(typeof(ISpeakerCommodity), AllowConcurrentCalls = true)]
    public Task<IEnumerable<ItemId>> ItemEnumeratorAsync(CancellationToken e)
    {
        // Throws rather than returning an empty list, so callers can tell "not connected" apart
        // from "no speakers attached".
        if (_deviceFilterManager is null)
        {
            throw new NotSupportedException("Client is not ready");
        }
        var peripheralList = _deviceFilterManager.GetPeripheralList();
        var formatter = new PeripheralListFormatter(PeripheralItem, peripheralList);
        return Task.FromResult(formatter.GetItemIdList());
    }

    /// <summary>
    /// Check if the item is supported by the plugin method.
    /// </summary>
    /// <returns></returns>
    [OperationSupportChecker(typeof(ISpeakerCommodity), AllowConcurrentCalls = true)]
    public ValueTask<bool> SupportCheckerAsync(ItemId item, string memberName, CommodityOperation operation,
        CancellationToken e)
    {
        // Unlike the other entry points, this one reports false instead of throwing while the
        // client is not ready.
        if (_deviceFilterManager is null)
        {
            // The client is not ready.
            _log.Error("Client is not ready");
            return ValueTask.FromResult(false);
        }
        var peripheralList = _deviceFilterManager.GetPeripheralList();
        var formatter = new PeripheralListFormatter(PeripheralItem, peripheralList);
        // An item is supported only if it appears in the current list. The list is rebuilt on
        // every call, so support follows attach and detach without caching.
        return ValueTask.FromResult(formatter.GetItemIdList().Contains(item));
    }
    #endregion

    #region Device Getter Methods
    /// <summary>
    /// Get a list of available devices
    /// </summary>
    /// <param name="e"></param>
    /// <returns></returns>
    [CommoditySupport(typeof(ISpeakerCommodity), CommodityOperation.Get,
        nameof(ISpeakerCommodity.DeviceItems), AllowConcurrentCalls = true)]
    public Task<string[]> GetDeviceItemsAsync(ItemId item, CancellationToken e)
    {
        if (_deviceFilterManager is null)
        {
            throw new NotSupportedException("Client is not ready");
        }
        // The device-list getters accept only the root PeripheralItem id, not a per-device item.
        if (item.ToString() != PeripheralItem)
        {
            throw new NotSupportedException($"Invalid Item: {item}");
        }
        var peripheralList = _deviceFilterManager.GetPeripheralList();
        var formatter = new PeripheralListFormatter(PeripheralItem, peripheralList);
        return Task.FromResult(formatter.GetDeviceItems());
    }

    /// <summary>
    /// Get a list of available devices
    /// </summary>
    /// <param name="e"></param>
    /// <returns></returns>
    [CommoditySupport(typeof(ISpeakerCommodity), CommodityOperation.Get,
        nameof(ISpeakerCommodity.DeviceItemsEx), AllowConcurrentCalls = true)]
    public Task<JArray> GetDeviceItemsExAsync(ItemId item, CancellationToken e)
    {
        if (_deviceFilterManager is null)
        {
            throw new NotSupportedException("Client is not ready");
        }
        if (item.ToString() != PeripheralItem)
        {
            throw new NotSupportedException($"Invalid Item: {item}");
        }
        var peripheralList = _deviceFilterManager.GetPeripheralList();
        var formatter = new PeripheralListFormatter(PeripheralItem, peripheralList);
        return Task.FromResult(JArray.FromObject(formatter.GetDeviceItemsEx()));
    }

    /// <summary>
    /// Gets the InterfaceType of the device.
    /// </summary>
    /// <param name="e"></param>
    /// <returns></returns>
    [CommoditySupport(typeof(ISpeakerCommodity), CommodityOperation.Get,
        nameof(ISpeakerCommodity.InterfaceType), AllowConcurrentCalls = true)]
    public Task<DeviceInterfaceType> GetInterfaceTypeAsync(ItemId item, CancellationToken e)
    {
        return Task.FromResult(DeviceAt(item).InterfaceType);
    }

    /// <summary>
    /// Get the name of the device.
    /// </summary>
    /// <param name="item"></param>
    /// <param name="e"></param>
    /// <returns></returns>
    [CommoditySupport(typeof(ISpeakerCommodity), CommodityOperation.Get,
        nameof(ISpeakerCommodity.DeviceName), AllowConcurrentCalls = true)]
    public Task<string> GetDeviceNameAsync(ItemId item, CancellationToken e)
    {
        return Task.FromResult(DeviceAt(item).Name);
    }

    /// <summary>
    /// Get the unique Id from the device.
    /// </summary>
    /// <param name="item"></param>
    /// <param name="e"></param>
    /// <returns></returns>
    [CommoditySupport(typeof(ISpeakerCommodity), CommodityOperation.Get,
        nameof(ISpeakerCommodity.DeviceId), AllowConcurrentCalls = true)]
    public Task<string> GetDeviceIdAsync(ItemId item, CancellationToken e)
    {
        return Task.FromResult(DeviceAt(item).Id.ToString());
    }

    /// <summary>
    /// Get the cloud device type.
    /// </summary>
    /// <param name="item"></param>
    /// <param name="e"></param>
    /// <returns></returns>
    [CommoditySupport(typeof(ISpeakerCommodity), CommodityOperation.Get,
        nameof(ISpeakerCommodity.CloudDeviceType), AllowConcurrentCalls = true)]
    public Task<string> GetCloudDeviceTypeAsync(ItemId item, CancellationToken e)
    {
        // The opposite of the device-list getters: the root item is rejected here, because a model
        // number exists only for a single device.
        if (item.ToString() == PeripheralItem)
        {
            throw new NotSupportedException($"Invalid Item: {item}");
        }
        var modelNumber = DeviceAt(item).ModelNumber;
        // The lookup is case-insensitive, because of the map's comparer. A model number that is
        // not listed maps to Unknown rather than failing.
        if (ModelToCloudTypeMap.TryGetValue(modelNumber, out var cloudDeviceType))
        {
            return Task.FromResult(cloudDeviceType.ToString());
        }
        else
        {
            return Task.FromResult(CloudDeviceType.Unknown.ToString());
        }
    }

    /// <summary>
    /// Get the plugin id from the device.
    /// </summary>
    /// <param name="item"></param>
    /// <param name="e"></param>
    /// <returns></returns>
    [CommoditySupport(typeof(ISpeakerCommodity), CommodityOperation.Get,
        nameof(ISpeakerCommodity.PluginId), AllowConcurrentCalls = true)]
    public Task<string> GetPluginIdAsync(ItemId item, CancellationToken e)
    {
        return Task.FromResult(DeviceAt(item).PluginId);
    }

    /// <summary>
    /// Get the ODMId from the device.
    /// </summary>
    /// <param name="item"></param>
    /// <param name="e"></param>
    /// <returns></returns>
    [CommoditySupport(typeof(ISpeakerCommodity), CommodityOperation.Get,
        nameof(ISpeakerCommodity.ODMId), AllowConcurrentCalls = true)]
    public Task<int> GetODMIdAsync(ItemId item, CancellationToken e)
    {
        return Task.FromResult(DeviceAt(item).ODMId);
    }

    /// <summary>
    /// Get the device type of the device.
    /// </summary>
    /// <param name="item"></param>
    /// <param name="e"></param>
    /// <returns></returns>
    [CommoditySupport(typeof(ISpeakerCommodity), CommodityOperation.Get,
        nameof(ISpeakerCommodity.DeviceType), AllowConcurrentCalls = true)]
    public Task<string> GetDeviceTypeAsync(ItemId item, CancellationToken e)
    {
        return Task.FromResult(DeviceAt(item).Type.ToString());
    }

    /// <summary>
    /// Gets the Firmware Version from the device.
    /// </summary>
    /// <param name="item"></param>
    /// <param name="e"></param>
    /// <returns></returns>
    [CommoditySupport(typeof(ISpeakerCommodity), CommodityOperation.Get,
        nameof(ISpeakerCommodity.FirmwareVersion), AllowConcurrentCalls = true)]
    public Task<string> GetFirmwareVersionAsync(ItemId item, CancellationToken e)
    {
        // Formats the firmware version as dotted hex digits. The value is written as at least four
        // uppercase hex digits, the regex appends a dot after every character, and the substring
        // drops the trailing dot. For example, 0x1A2B gives "1A2B", then "1.A.2.B.", then the
        // first 4 * 2 - 1 = 7 characters, "1.A.2.B". A value above 0xFFFF gives more digits, and
        // the length term follows it because it is recomputed from the same formatted string.
        return Task.FromResult(Regex.Replace(DeviceAt(item).FirmwareVersion.ToString("X4"), ".{1}", "$0.")
            .Substring(0, DeviceAt(item).FirmwareVersion.ToString("X4").Length * 2 - 1));
    }

    /// <summary>
    /// Get the model number of the device.
    /// </summary>
    /// <param name="item"></param>
    /// <param name="e"></param>
    /// <returns></returns>
    [CommoditySupport(typeof(ISpeakerCommodity), CommodityOperation.Get,
        nameof(ISpeakerCommodity.ModelNumber), AllowConcurrentCalls = true)]
    public Task<string> GetModelNumberAsync(ItemId item, CancellationToken e)
    {
        return Task.FromResult(DeviceAt(item).ModelNumber.ToString());
    }

    /// <summary>
    /// Get the instance number of the device.
    /// </summary>
    /// <param name="item"></param>
    /// <param name="e"></param>
    /// <returns></returns>
    [CommoditySupport(typeof(ISpeakerCommodity), CommodityOperation.Get,
        nameof(ISpeakerCommodity.InstanceNumber), AllowConcurrentCalls = true)]
    public Task<int> GetInstanceNumberAsync(ItemId item, CancellationToken e)
    {
        return Task.FromResult(DeviceAt(item).InstanceNumber);
    }

    /// <summary>
    /// Get the instance id of the device.
    /// </summary>
    /// <param name="item"></param>
    /// <param name="e"></param>
    /// <returns></returns>
    [CommoditySupport(typeof(ISpeakerCommodity), CommodityOperation.Get,
        nameof(ISpeakerCommodity.InstanceId), AllowConcurrentCalls = true)]
    public Task<int> GetInstanceIdAsync(ItemId item, CancellationToken e)
    {
        return Task.FromResult(DeviceAt(item).InstanceId);
    }

    /// <summary>
    /// Get the color code of the device.
    /// </summary>
    /// <param name="item"></param>
    /// <param name="e"></param>
    /// <returns></returns>
    [CommoditySupport(typeof(ISpeakerCommodity), CommodityOperation.Get,
        nameof(ISpeakerCommodity.ColorCode), AllowConcurrentCalls = true)]
    public Task<int> GetColorCodeAsync(ItemId item, CancellationToken e)
    {
        return Task.FromResult(DeviceAt(item).ColorCode);
    }

    /// <summary>
    /// Gets the current mute status that the speaker is in.
    /// </summary>
    /// <param name="item"></param>
    /// <param name="e"></param>
    /// <returns></returns>
    [CommoditySupport(typeof(ISpeakerCommodity), CommodityOperation.Get,
        nameof(ISpeakerCommodity.MuteStatus), AllowConcurrentCalls = true)]
    public Task<bool> GetMuteStatusAsync(ItemId item, CancellationToken e)
    {
        return Task.FromResult(DeviceAt(item).MuteStatus);
    }

    /// <summary>
    /// Gets the is dirty state of the current stored device configuration.
    /// </summary>
    /// <param name="item"></param>
    /// <param name="e"></param>
    /// <returns></returns>
    [CommoditySupport(typeof(ISpeakerCommodity), CommodityOperation.Get,
        nameof(ISpeakerCommodity.IsDirty), AllowConcurrentCalls = true)]
    public Task<bool> GetIsDirtyAsync(ItemId item, CancellationToken e)
    {
        return Task.FromResult(DeviceAt(item).IsDirty);
    }

    /// <summary>
    /// Gets the current selected preset id of the device.
    /// </summary>
    /// <param name="item"></param>
    /// <param name="e"></param>
    /// <returns></returns>
    [CommoditySupport(typeof(ISpeakerCommodity), CommodityOperation.Get,
        nameof(ISpeakerCommodity.CurrentSelectedPresetId), AllowConcurrentCalls = true)]
    public Task<string> GetCurrentSelectedPresetIdAsync(ItemId item, CancellationToken e)
    {
        // Getters that read the profile fall back to a default when the device has no profile: an
        // empty string, false or 0. Callers cannot tell a missing profile from a real zero or
        // false.
        return Task.FromResult(DeviceAt(item).DeviceProfile?.CurrentSelectedPresetId ?? String.Empty);
    }

    /// <summary>
    /// Checks if the equalizer is supported by the device.
    /// </summary>
    /// <param name="item"></param>
    /// <param name="e"></param>
    /// <returns></returns>
    [CommoditySupport(typeof(ISpeakerCommodity), CommodityOperation.Get,
        nameof(ISpeakerCommodity.IsAudioEqualizerSupported), AllowConcurrentCalls = true)]
    public Task<bool> GetIsAudioEqualizerSupportedAsync(ItemId item, CancellationToken e)
    {
        return Task.FromResult(DeviceAt(item).DeviceProfile?.IsAudioEqualizerSupported ?? false);
    }

    /// <summary>
    /// Checks if the bass is supported by the device.
    /// </summary>
    /// <param name="item"></param>
    /// <param name="e"></param>
    /// <returns></returns>
    [CommoditySupport(typeof(ISpeakerCommodity), CommodityOperation.Get,
        nameof(ISpeakerCommodity.IsBassEqualizerSupported), AllowConcurrentCalls = true)]
    public Task<bool> GetIsBassEqualizerSupportedAsync(ItemId item, CancellationToken e)
    {
        return Task.FromResult(DeviceAt(item).DeviceProfile?.IsBassEqualizerSupported ?? false);
    }

    /// <summary>
    /// Checks if the midrange is supported by the device.
    /// </summary>
    /// <param name="item"></param>
    /// <param name="e"></param>
    /// <returns></returns>
    [CommoditySupport(typeof(ISpeakerCommodity), CommodityOperation.Get,
        nameof(ISpeakerCommodity.IsMidRangeEqualizerSupported), AllowConcurrentCalls = true)]
    public Task<bool> GetIsMidRangeEqualizerSupportedAsync(ItemId item, CancellationToken e)
    {
        return Task.FromResult(DeviceAt(item).DeviceProfile?.IsMidRangeEqualizerSupported ?? false);
    }

    /// <summary>
    /// Checks if the treble is supported by the device.
    /// </summary>
    /// <param name="item"></param>
    /// <param name="e"></param>
    /// <returns></returns>
    [CommoditySupport(typeof(ISpeakerCommodity), CommodityOperation.Get,
        nameof(ISpeakerCommodity.IsTrebleEqualizerSupported), AllowConcurrentCalls = true)]
    public Task<bool> GetIsTrebleEqualizerSupportedAsync(ItemId item, CancellationToken e)
    {
        return Task.FromResult(DeviceAt(item).DeviceProfile?.IsTrebleEqualizerSupported ?? false);
    }

    /// <summary>
    /// Gets bass equalizer min value of the device.
    /// </summary>
    /// <param name="item"></param>
    /// <param name="e"></param>
    /// <returns></returns>
    [CommoditySupport(typeof(ISpeakerCommodity), CommodityOperation.Get,
        nameof(ISpeakerCommodity.BassEqualizerMin), AllowConcurrentCalls = true)]
    public Task<int> GetBassEqualizerMinAsync(ItemId item, CancellationToken e)
    {
        return Task.FromResult(DeviceAt(item).DeviceProfile?.BassEqualizerMin ?? 0);
    }

    /// <summary>
    /// Gets bass equalizer max value of the device.
    /// </summary>
    /// <param name="item"></param>
    /// <param name="e"></param>
    /// <returns></returns>
    [CommoditySupport(typeof(ISpeakerCommodity), CommodityOperation.Get,
        nameof(ISpeakerCommodity.BassEqualizerMax), AllowConcurrentCalls = true)]
    public Task<int> GetBassEqualizerMaxAsync(ItemId item, CancellationToken e)
    {
        return Task.FromResult(DeviceAt(item).DeviceProfile?.BassEqualizerMax ?? 0);
    }

    /// <summary>
    /// Gets bass equalizer stepping delta of the device.
    /// </summary>
    /// <param name="item"></param>
    /// <param name="e"></param>
    /// <returns></returns>
    [CommoditySupport(typeof(ISpeakerCommodity), CommodityOperation.Get,
        nameof(ISpeakerCommodity.BassEqualizerSteppingDelta), AllowConcurrentCalls = true)]
    public Task<int> GetBassEqualizerSteppingDeltaAsync(ItemId item, CancellationToken e)
    {
        return Task.FromResult(DeviceAt(item).DeviceProfile?.BassEqualizerSteppingDelta ?? 0);
    }

    /// <summary>
    /// Gets midrange equalizer min value of the device.
    /// </summary>
    /// <param name="item"></param>
    /// <param name="e"></param>
    /// <returns></returns>
    [CommoditySupport(typeof(ISpeakerCommodity), CommodityOperation.Get,
        nameof(ISpeakerCommodity.MidRangeEqualizerMin), AllowConcurrentCalls = true)]
    public Task<int> GetMidRangeEqualizerMinAsync(ItemId item, CancellationToken e)
    {
        return Task.FromResult(DeviceAt(item).DeviceProfile?.MidRangeEqualizerMin ?? 0);
    }

    /// <summary>
    /// Gets midrange equalizer max value of the device.
    /// </summary>
    /// <param name="item"></param>
    /// <param name="e"></param>
    /// <returns></returns>
    [CommoditySupport(typeof(ISpeakerCommodity), CommodityOperation.Get,
        nameof(ISpeakerCommodity.MidRangeEqualizerMax), AllowConcurrentCalls = true)]
    public Task<int> GetMidRangeEqualizerMaxAsync(ItemId item, CancellationToken e)
    {
        return Task.FromResult(DeviceAt(item).DeviceProfile?.MidRangeEqualizerMax ?? 0);
    }

    /// <summary>
    /// Gets midrange equalizer stepping delta of the device.
    /// </summary>
    /// <param name="item"></param>
    /// <param name="e"></param>
    /// <returns></returns>
    [CommoditySupport(typeof(ISpeakerCommodity), CommodityOperation.Get,
        nameof(ISpeakerCommodity.MidRangeEqualizerSteppingDelta), AllowConcurrentCalls = true)]
    public Task<int> GetMidRangeEqualizerSteppingDeltaAsync(ItemId item, CancellationToken e)
    {
        return Task.FromResult(DeviceAt(item).DeviceProfile?.MidRangeEqualizerSteppingDelta ?? 0);
    }

    /// <summary>
    /// Gets treble equalizer min value of the device.
    /// </summary>
    /// <param name="item"></param>
    /// <param name="e"></param>
    /// <returns></returns>
    [CommoditySupport(typeof(ISpeakerCommodity), CommodityOperation.Get,
        nameof(ISpeakerCommodity.TrebleEqualizerMin), AllowConcurrentCalls = true)]
    public Task<int> GetTrebleEqualizerMinAsync(ItemId item, CancellationToken e)
    {
        return Task.FromResult(DeviceAt(item).DeviceProfile?.TrebleEqualizerMin ?? 0);
    }

    /// <summary>
    /// Gets treble equalizer max value of the device.
    /// </summary>
    /// <param name="item"></param>
    /// <param name="e"></param>
    /// <returns></returns>
    [CommoditySupport(typeof(ISpeakerCommodity), CommodityOperation.Get,
        nameof(ISpeakerCommodity.TrebleEqualizerMax), AllowConcurrentCalls = true)]
    public Task<int> GetTrebleEqualizerMaxAsync(ItemId item, CancellationToken e)
    {
        return Task.FromResult(DeviceAt(item).DeviceProfile?.TrebleEqualizerMax ?? 0);
    }

    /// <summary>
    /// Gets treble equalizer stepping delta of the device.
    /// </summary>
    /// <param name="item"></param>
    /// <param name="e"></param>
    /// <returns></returns>
    [CommoditySupport(typeof(ISpeakerCommodity), CommodityOperation.Get,
        nameof(ISpeakerCommodity.TrebleEqualizerSteppingDelta), AllowConcurrentCalls = true)]
    public Task<int> GetTrebleEqualizerSteppingDeltaAsync(ItemId item, CancellationToken e)
    {
        return Task.FromResult(DeviceAt(item).DeviceProfile?.TrebleEqualizerSteppingDelta ?? 0);
    }

    /// <summary>
    /// Checks if the Is IMic NS is supported by the device.
    /// </summary>
    /// <param name="item"></param>
    /// <param name="e"></param>
    /// <returns></returns>
    [CommoditySupport(typeof(ISpeakerCommodity), CommodityOperation.Get,
        nameof(ISpeakerCommodity.IsIMicNSSupported), AllowConcurrentCalls = true)]
    public Task<bool> GetIsIMicNSSupportedAsync(ItemId item, CancellationToken e)
    {
        return Task.FromResult(DeviceAt(item).DeviceProfile?.IsIMicNSSupported ?? false);
    }

    /// <summary>
    /// Checks if Volume Adjustment Tone is supported by the device.
    /// </summary>
    /// <param name="item"></param>
    /// <param name="e"></param>
    /// <returns></returns>
    [CommoditySupport(typeof(ISpeakerCommodity), CommodityOperation.Get,
        nameof(ISpeakerCommodity.IsVolumeAdjustmentToneSupported), AllowConcurrentCalls = true)]
    public Task<bool> GetIsVolumeAdjustmentToneSupportedAsync(ItemId item, CancellationToken e)
    {
        return Task.FromResult(DeviceAt(item).DeviceProfile?.IsVolumeAdjustmentToneSupported ?? false);
    }

    /// <summary>
    /// Checks if Mic Mute Sound is supported by the device.
    /// </summary>
    /// <param name="item"></param>
    /// <param name="e"></param>
    /// <returns></returns>
    [CommoditySupport(typeof(ISpeakerCommodity), CommodityOperation.Get,
        nameof(ISpeakerCommodity.IsMicMuteSoundSupported), AllowConcurrentCalls = true)]
    public Task<bool> GetIsMicMuteSoundSupportedAsync(ItemId item, CancellationToken e)
    {
        return Task.FromResult(DeviceAt(item).DeviceProfile?.IsMicMuteSoundSupported ?? false);
    }

    /// <summary>
    /// Gets the supported presets for the device.
    /// </summary>
    /// <param name="item"></param>
    /// <param name="e"></param>
    /// <returns></returns>
    [CommoditySupport(typeof(ISpeakerCommodity), CommodityOperation.Get,
        nameof(ISpeakerCommodity.Presets), AllowConcurrentCalls = true)]
    public Task<JArray> GetPresetsAsync(ItemId item, CancellationToken e)
    {
        // An empty JSON array is returned when there is no profile, so callers always receive an
        // array.
        return Task.FromResult(JArray.FromObject(DeviceAt(item).DeviceProfile?.Presets
            ?? new List<IWiredAudioPreset>()));
    }

    /// <summary>
    /// Gets the is IMic NS Enabled state of the current stored device configuration.
    /// </summary>
    /// <param name="item"></param>
    /// <param name="e"></param>
    /// <returns></returns>
    [CommoditySupport(typeof(ISpeakerCommodity), CommodityOperation.Get,
        nameof(ISpeakerCommodity.IsWiredAudioIMicNSEnable), AllowConcurrentCalls = true)]
    public Task<bool> GetIsWiredAudioIMicNSEnableAsync(ItemId item, CancellationToken e)
    {
        return Task.FromResult(DeviceAt(item).IsIMicNSEnabled);
    }

    /// <summary>
    /// Gets the is mic mute sound enable of the current stored device configuration.
    /// </summary>
    /// <param name="item"></param>
    /// <param name="e"></param>
    /// <returns></returns>
    [CommoditySupport(typeof(ISpeakerCommodity), CommodityOperation.Get,
        nameof(ISpeakerCommodity.IsWiredAudioMicMuteSoundEnable), AllowConcurrentCalls = true)]
    public Task<bool> GetIsWiredAudioMicMuteSoundEnableAsync(ItemId item, CancellationToken e)
    {
        return Task.FromResult(DeviceAt(item).IsMicMuteSoundEnabled);
    }

    /// <summary>
    /// Gets the volume adjustment tone of the current stored device configuration.
    /// </summary>
    /// <param name="item"></param>
    /// <param name="e"></param>
    /// <returns></returns>
    [CommoditySupport(typeof(ISpeakerCommodity), CommodityOperation.Get,
        nameof(ISpeakerCommodity.WiredAudioVolumeAdjustmentTone), AllowConcurrentCalls = true)]
    public Task<int> GetWiredAudioVolumeAdjustmentToneAsync(ItemId item, CancellationToken e)
    {
        return Task.FromResult(DeviceAt(item).VolumeAdjustmentTone);
    }

    /// <summary>
    /// Gets the bass value of the default preset.
    /// </summary>
    /// <param name="item"></param>
    /// <param name="e"></param>
    /// <returns></returns>
    [CommoditySupport(typeof(ISpeakerCommodity), CommodityOperation.Get,
        nameof(ISpeakerCommodity.Bass), AllowConcurrentCalls = true)]
    public Task<int> GetBassAsync(ItemId item, CancellationToken e)
    {
        // Reads only the default preset's equalizer, the same one whose change events are
        // forwarded. It is 0 when either the profile or the equalizer is missing.
        return Task.FromResult(DeviceAt(item).DeviceProfile?.DefaultPreset.Equalizer?.Bass ?? 0);
    }

    /// <summary>
    /// Gets the mid range value of the default preset.
    /// </summary>
    /// <param name="item"></param>
    /// <param name="e"></param>
    /// <returns></returns>
    [CommoditySupport(typeof(ISpeakerCommodity), CommodityOperation.Get,
        nameof(ISpeakerCommodity.MidRange), AllowConcurrentCalls = true)]
    public Task<int> GetMidRangeAsync(ItemId item, CancellationToken e)
    {
        return Task.FromResult(DeviceAt(item).DeviceProfile?.DefaultPreset.Equalizer?.MidRange ?? 0);
    }

    /// <summary>
    /// Gets the treble value of the default preset.
    /// </summary>
    /// <param name="item"></param>
    /// <param name="e"></param>
    /// <returns></returns>
    [CommoditySupport(typeof(ISpeakerCommodity), CommodityOperation.Get,
        nameof(ISpeakerCommodity.Treble), AllowConcurrentCalls = true)]
    public Task<int> GetTrebleAsync(ItemId item, CancellationToken e)
    {
        return Task.FromResult(DeviceAt(item).DeviceProfile?.DefaultPreset.Equalizer?.Treble ?? 0);
    }
    #endregion

    #region Device Setter Methods
    /// <summary>
    /// Sets the current selected preset id of the device.
    /// </summary>
    /// <param name="item"></param>
    /// <param name="e"></param>
    /// <returns></returns>
    [CommoditySupport(typeof(ISpeakerCommodity), CommodityOperation.Set,
        nameof(ISpeakerCommodity.CurrentSelectedPresetId))]
    public async Task SetCurrentSelectedPresetId(ItemId item, string newValue, CancellationToken e)
    {
        // When the device has no profile, this setter does nothing and still completes
        // successfully.
        DeviceAt(item).DeviceProfile?.SetCurrentSelectedPresetId(newValue);
        // The device calls above are synchronous; awaiting a completed task only gives the method
        // its async Task shape.
        await Task.CompletedTask;
    }

    /// <summary>
    /// Sets the is IMic NS enabled state.
    /// </summary>
    /// <param name="item"></param>
    /// <param name="newValue"></param>
    /// <param name="e"></param>
    /// <returns></returns>
    [CommoditySupport(typeof(ISpeakerCommodity), CommodityOperation.Set,
        nameof(ISpeakerCommodity.IsWiredAudioIMicNSEnable))]
    public async Task SetIsWiredAudioIMicNSEnableAsync(ItemId item, bool newValue, CancellationToken e)
    {
        DeviceAt(item).SetIsIMicNSEnabled(newValue);
        await Task.CompletedTask;
    }

    /// <summary>
    /// Sets the is mic mute sound enable.
    /// </summary>
    /// <param name="item"></param>
    /// <param name="newValue"></param>
    /// <param name="e"></param>
    /// <returns></returns>
    [CommoditySupport(typeof(ISpeakerCommodity), CommodityOperation.Set,
        nameof(ISpeakerCommodity.IsWiredAudioMicMuteSoundEnable))]
    public async Task SetIsWiredAudioMicMuteSoundEnableAsync(ItemId item, bool newValue, CancellationToken e)
    {
        DeviceAt(item).SetIsMicMuteSoundEnabled(newValue);
        await Task.CompletedTask;
    }

    /// <summary>
    /// Sets the volume adjustment tone
    /// </summary>
    /// <param name="item"></param>
    /// <param name="newValue"></param>
    /// <param name="e"></param>
    /// <returns></returns>
    [CommoditySupport(typeof(ISpeakerCommodity), CommodityOperation.Set,
        nameof(ISpeakerCommodity.WiredAudioVolumeAdjustmentTone))]
    public async Task SetWiredAudioVolumeAdjustmentToneAsync(ItemId item, int newValue, CancellationToken e)
    {
        DeviceAt(item).SetVolumeAdjustmentTone(newValue);
        await Task.CompletedTask;
    }

    #region DeviceAdjustments
    /// <summary>
    /// Sets the bass value
    /// </summary>
    /// <param name="item"></param>
    /// <param name="newValue"></param>
    /// <param name="e"></param>
    /// <returns></returns>
    [CommoditySupport(typeof(ISpeakerCommodity), CommodityOperation.Set,
        nameof(ISpeakerCommodity.Bass))]
    public async Task SetBassAsync(ItemId item, int newValue, CancellationToken e)
    {
        // Only Bass is filled in the args. Mid range and treble are left as the args type
        // initializes them. With no profile, the call is skipped without an error.
        DeviceAt(item).DeviceProfile?.SetEqualizerProperties(new WiredAudioPresetEQArgs() 
        { 
            Bass = newValue 
        });
        await Task.CompletedTask;
    }

    /// <summary>
    /// Sets the mid range value
    /// </summary>
    /// <param name="item"></param>
    /// <param name="newValue"></param>
    /// <param name="e"></param>
    /// <returns></returns>
    [CommoditySupport(typeof(ISpeakerCommodity), CommodityOperation.Set,
        nameof(ISpeakerCommodity.MidRange))]
    public async Task SetMidRangeAsync(ItemId item, int newValue, CancellationToken e)
    {
        // Only MidRange is filled in the args, as in SetBassAsync.
        DeviceAt(item).DeviceProfile?.SetEqualizerProperties(new WiredAudioPresetEQArgs() 
        { 
            MidRange = newValue 
        });
        await Task.CompletedTask;
    }

    /// <summary>
    /// Sets the treble value
    /// </summary>
    /// <param name="item"></param>
    /// <param name="newValue"></param>
    /// <param name="e"></param>
    /// <returns></returns>
    [CommoditySupport(typeof(ISpeakerCommodity), CommodityOperation.Set,
        nameof(ISpeakerCommodity.Treble))]
    public async Task SetTrebleAsync(ItemId item, int newValue, CancellationToken e)
    {
        // Only Treble is filled in the args, as in SetBassAsync.
        DeviceAt(item).DeviceProfile?.SetEqualizerProperties(new WiredAudioPresetEQArgs() 
        { 
            Treble = newValue 
        });
        await Task.CompletedTask;
    }

    /// <summary>
    /// Resets the speaker to default.
    /// </summary>
    /// <param name="item"></param>
    /// <param name="newValue"></param>
    /// <param name="e"></param>
    /// <returns></returns>
    [CommoditySupport(typeof(ISpeakerCommodity), CommodityOperation.Set,
        nameof(ISpeakerCommodity.ResetToDefault))]
    public async Task SetResetToDefaultAsync(ItemId item, bool newValue, CancellationToken e)
    {
        // The reset runs whatever boolean is passed in; newValue is not read.
        DeviceAt(item).ResetToDefault();
        await Task.CompletedTask;
    }
    #endregion
    #endregion

    #region Device Operations
    /// <summary>
    /// Every per-device getter and setter goes through here. It throws NotSupportedException while
    /// no client is connected. Resolving the item, and failing for an unknown item, is left to the
    /// filter manager.
    /// </summary>
    private ILogicalWiredAudio DeviceAt(ItemId item)
    {
        if (_deviceFilterManager is null)
        {
            throw new NotSupportedException("Client is not ready");
        }
        // Asks the manager for the device as ILogicalWiredAudio, so every per-device member here
        // is reached through that interface.
        return _deviceFilterManager.DeviceAt<ILogicalWiredAudio>(item);
    }
    #endregion

    #region Helper Methods
    private void InvokeEvent<TEventArgs>(ItemId item, string eventName, TEventArgs eventArgs)
        where TEventArgs : EventArgs
    {
        // Passes the event to every subscriber registered for this item and event name through the
        // Add...Async methods.
        _eventHandlers.InvokeEvent(item, eventName, eventArgs);
    }

    /// <summary>
    /// Maps a device to its item id, built from PeripheralItem and the device's index in the filter
    /// manager. Events raised while no manager exists are dropped.
    /// </summary>
    private void InvokeEvent<TEventArgs>(IDevice device, string eventName, TEventArgs eventArgs)
        where TEventArgs : EventArgs
    {
        if (_deviceFilterManager is not null)
        {
            // DeviceIndex can fail with NotSupportedException, for example for a device that is no
            // longer listed. The failure is logged so it does not propagate into the device's own
            // event callback.
            try
            {
                InvokeEvent(new PeripheralItemId(PeripheralItem, 
                    _deviceFilterManager.DeviceIndex(device.Id)).ToItemId(), eventName, eventArgs);
            }
            catch (NotSupportedException ex)
            {
                _log.Error($"Failed to invoke device event: {ex.Message}");
            }
        }
    }
    #endregion
}
