/*
 * Turns a device broker's client connection into plugin events for one family of software audio
 * peripherals. The constructor subscribes to the broker's status event and connects at once when
 * an impersonated client is already available. Each connect builds a DeviceFilterManager over that
 * client, and each disconnect takes it down again. Peripherals reported by the filter manager are
 * announced as Connected and get per-property listeners, and each listener turns a device change
 * into an InvokeEvent call with a matching args object. _lock guards the client and the filter
 * manager; connect and disconnect re-enter it on the same thread through the peripheral callbacks,
 * which C# lock allows.
 */
using System;
using Torritix.Client.Framework.Interfaces;
using Torritix.TechHub.Common;
using Torritix.TechHub.Common.Attributes;
using Torritix.TechHub.Common.Peripheral;
using Torritix.TechHub.Common.Utilities.BaseClasses;
using Torritix.TechHub.Commodity.Peripheral;
using Torritix.TechHub.Sdk.Common.Identifiers;
using Torritix.TechHub.Sdk.Common.Utilities.Logging;
using PelneVio.Common.Enums;
using JalraRix.DPeM.Broker;

namespace Torritix.TechHub.Plugins
{
	[DtpPlugin(DtpId, PluginName, PluginDescription)]
	public partial class AirAudioCommodity : BaseCommoditySupportPlugin
	{
		/// <summary>
		/// DtpId, PluginName and PluginDescription feed the DtpPlugin attribute on the class; LogId
		/// is handed to the base constructor.
		/// </summary>
		private const string DtpId = "{06f28485-13b4-4c4c-a9fa-56bf96d4e1b1}";
		private const string PluginName = "Torritix AirAudio Peripheral Commodity";
		private const string LogId = "AirAudioCommodity";
		private const string PluginDescription = "Handle AirAudio commodities core properties and events.";
		/// <summary>
		/// Item id for service-level events (service status, Connected, Disconnected); property
		/// changes are raised against the device itself instead.
		/// </summary>
		private readonly string PeripheralItem = "TorritixPeripheral.AirAudio";
		private readonly EventHandlerIndex _eventHandlers;
		/// <summary>
		/// Current broker client, or null while disconnected; written only under _lock.
		/// </summary>
		private IClient _client = null;
		/// <summary>
		/// Non-null only while a client is connected; the add and remove callbacks test it so that
		/// callbacks arriving after a disconnect raise nothing.
		/// </summary>
		private DeviceFilterManager? _deviceFilterManager = null;
		/// <summary>
		/// Guards _client and _deviceFilterManager across the constructor, the broker status
		/// callback and the filter manager's add and remove callbacks.
		/// </summary>
		private object _lock = new object();

		public AirAudioCommodity(IAgent agent) : base(LogId)
		{
			_eventHandlers = new EventHandlerIndex(_log);
			JalraRix.DPeM.Broker.Client.StatusEvent += Client_StatusEvent;

			// Start the impersonator and pass to our connection handler if user is logged in.
			IClient? impersonator = JalraRix.DPeM.Broker.Client.StartImpersonator();
			// A null result leaves the plugin idle until a User_Connected status arrives through
			// Client_StatusEvent.
			if (impersonator is not null)
			{
				OnClientConnected(impersonator);
			}
		}

		private void Client_StatusEvent(ClientStatus status, IClient client)
		{
			// Any other status, or User_Connected with a null client, counts as a disconnect.
			// OnClientDisconnected is harmless when nothing is connected, because it then only
			// logs and sets _client to null.
			if (status == ClientStatus.User_Connected && client is not null)
			{
				OnClientConnected(client);
			}
			else
			{
				OnClientDisconnected();
			}
			
			// Raised for every status, after the connect or disconnect work, with the enum name as
			// the payload, e.g. "User_Connected".
			InvokeEvent(new ItemId(PeripheralItem), PeripheralEventNames.PeripheralServiceStatusChanged, new PeripheralServiceStatusChangedArgs(status.ToString()));
		}

		private void OnClientConnected(IClient client)
		{
			_log.Info("Client is connected.");
			lock (_lock)
			{
				// A replaced client and filter manager are released first, so their handlers no
				// longer call into this plugin.
				if (_client is not null || _deviceFilterManager is not null)
				{
					// The nested lock is re-entered on this thread, so the old client's
					// peripherals get their Disconnected events before any Connected event for the
					// new client.
					OnClientDisconnected();
				}
				_client = client;
				// Only software-interface devices of the single listed DeviceType are surfaced by
				// this filter.
				_deviceFilterManager = new DeviceFilterManager(_log, _client.DeviceManager, DeviceInterfaceType.Software, [DeviceType.SoftwareAirAudioAltadOohma]);
				_deviceFilterManager.PeripheralAdded += OnPeripheralAdded;
				_deviceFilterManager.PeripheralRemoved += OnPeripheralRemoved;

				// There may be devices already, so notify everything we know of.
				var peripherals = _deviceFilterManager.GetPeripheralList();
				// Devices already present go through the same path as a live add, so each one gets
				// listeners and a Connected event; OnPeripheralAdded re-enters the lock on this
				// thread.
				foreach (var peripheral in peripherals)
				{
					OnPeripheralAdded(peripheral);
				}
			}
		}

		private void OnClientDisconnected()
		{
			_log.Info("Client is disconnected.");
			lock (_lock)
			{
				// _deviceFilterManager stays non-null until after the loop below, because
				// OnPeripheralRemoved raises nothing when it is null.
				_client = null;
				if (_deviceFilterManager is not null)
				{
					// After unsubscribing, this filter manager can no longer reach
					// OnPeripheralAdded or OnPeripheralRemoved, so a later add from it is not
					// reported alongside a replacement client.
					_deviceFilterManager.PeripheralAdded -= OnPeripheralAdded;
					_deviceFilterManager.PeripheralRemoved -= OnPeripheralRemoved;

					var peripherals = _deviceFilterManager.GetPeripheralList();
					// Every device still listed gets a Disconnected event. For example, a client
					// drop with two listed devices raises two Disconnected events before the
					// manager is released.
					foreach (var peripheral in peripherals)
					{
						OnPeripheralRemoved(peripheral.Id);
					}

					// Setting this to null makes the guards in OnPeripheralAdded and
					// OnPeripheralRemoved ignore any later callbacks.
					_deviceFilterManager = null;
				}
			}
		}

		private void OnPeripheralAdded(IDevice device)
		{
			lock (_lock)
			{
				// False after a disconnect, so a callback that was waiting on the lock while the
				// handlers were removed raises nothing.
				if (_deviceFilterManager is not null)
				{
					AddPeripheralListeners(device);
					// Listeners are attached before the Connected event is raised, inside the same
					// lock.
					InvokeEvent(new ItemId(PeripheralItem), PeripheralEventNames.Connected, new ConnectedArgs(device.Id.ToString()));
				}
			}
		}

		private void OnPeripheralRemoved(Guid guid)
		{
			lock (_lock)
			{
				if (_deviceFilterManager is not null)
				{
					// The Guid's default string form is sent: 32 hex digits split by hyphens into
					// groups of 8-4-4-4-12.
					InvokeEvent(new ItemId(PeripheralItem), PeripheralEventNames.Disconnected, new DisconnectedArgs(guid.ToString()));
				}
			}
		}

		private void AddPeripheralListeners(IDevice device)
		{
			// The lambda captures device because FirmwareVersionChanged supplies only the new
			// version, while the handler needs the device to raise the event.
			device.FirmwareVersionChanged += new Action<uint>(version => OnFirmwareVersionChanged(device, version));

			// Headset properties are wired only when the device implements ILogicalDeviceHeadset;
			// other devices get just the firmware listener.
			if (device is ILogicalDeviceHeadset logicalDeviceHeadset)
			{
				logicalDeviceHeadset.PairedHostNameChanged += OnPairedHostNameChanged;
				logicalDeviceHeadset.IsReadyChanged += OnIsReadyChanged;
				logicalDeviceHeadset.IsDirtyChanged += OnIsDirtyChanged;
				logicalDeviceHeadset.BatteryLevelChanged += OnBatteryLevelChanged;
				logicalDeviceHeadset.BatteryStatusChanged += OnBatteryStatusChanged;
				logicalDeviceHeadset.MicNoiseCancellationChanged += OnMicNoiseCancellationChanged;
				logicalDeviceHeadset.MicNCIncomingChanged += OnMicNCIncomingChanged;
				logicalDeviceHeadset.SidetoneChanged += OnSidetoneChanged;
				logicalDeviceHeadset.BusyLightChanged += OnBusyLightChanged;
				logicalDeviceHeadset.VoiceGuidanceChanged += OnVoiceGuidanceChanged;
				logicalDeviceHeadset.SelectedPresetChanged += OnSelectedPresetChanged;
				logicalDeviceHeadset.SidetoneLevelChanged += OnSidetoneLevelChanged;
				logicalDeviceHeadset.MuteStatusChanged += OnMuteStatusChanged;
				// All five band events share one handler, which sends the whole set of gains
				// rather than only the band that changed.
				logicalDeviceHeadset.Band1GainChanged += OnBandsGainChanged;
				logicalDeviceHeadset.Band2GainChanged += OnBandsGainChanged;
				logicalDeviceHeadset.Band3GainChanged += OnBandsGainChanged;
				logicalDeviceHeadset.Band4GainChanged += OnBandsGainChanged;
				logicalDeviceHeadset.Band5GainChanged += OnBandsGainChanged;
				logicalDeviceHeadset.AncModeChanged += OnAncModeChanged;
				logicalDeviceHeadset.AncGainChanged += OnAncGainChanged;
				logicalDeviceHeadset.IsWearDetectionEnabledChanged += OnIsWearDetectionEnabledChanged;
				logicalDeviceHeadset.IsWearDetectionPauseMusicEnabledChanged += OnIsWearDetectionPauseMusicEnabledChanged;
				logicalDeviceHeadset.IsWearDetectionMuteMicEnabledChanged += OnIsWearDetectionMuteMicEnabledChanged;
				logicalDeviceHeadset.WearDetectionSensitivityChanged += OnWearDetectionSensitivityChanged;
				logicalDeviceHeadset.WearDetectionQuickPauseChanged += OnWearDetectionQuickPauseChanged;
				logicalDeviceHeadset.IsWearDetectionAnswerCallsEnabledChanged += OnIsWearDetectionAnswerCallsEnabledChanged;
				logicalDeviceHeadset.BoomMicChanged += OnBoomMicChanged;
				logicalDeviceHeadset.IsBoomMicSupportedChanged += OnIsBoomMicSupportedChanged;
				logicalDeviceHeadset.SerialNumberChanged += OnSerialNumberChanged;
				logicalDeviceHeadset.SerialNumberCaseChanged += OnSerialNumberCaseChanged;
				logicalDeviceHeadset.BatteryLevelLeftChanged += OnBatteryLevelLeftChanged;
				logicalDeviceHeadset.BatteryLevelRightChanged += OnBatteryLevelRightChanged;
				logicalDeviceHeadset.BatteryLevelCaseChanged += OnBatteryLevelCaseChanged;
				logicalDeviceHeadset.BatteryStatusLeftChanged += OnBatteryStatusLeftChanged;
				logicalDeviceHeadset.BatteryStatusRightChanged += OnBatteryStatusRightChanged;
				logicalDeviceHeadset.BatteryStatusCaseChanged += OnBatteryStatusCaseChanged;
				logicalDeviceHeadset.AutoPowerOffIntervalChanged += OnAutoPowerOffIntervalChanged;
				logicalDeviceHeadset.IsAutoPowerOffEnabledChanged += OnIsAutoPowerOffEnabledChanged;
				logicalDeviceHeadset.GestureControlAssignedActionChanged += OnGestureControlAssignedActionChanged;
				logicalDeviceHeadset.IsConnectedChanged += OnIsConnectedChanged;
				logicalDeviceHeadset.IsConnectedLeftChanged += OnIsConnectedLeftChanged;
				logicalDeviceHeadset.IsConnectedRightChanged += OnIsConnectedRightChanged;
				logicalDeviceHeadset.IsMultipleWiredHeadsetsConnectedChanged += OnIsMultipleWiredAudioConnectedChanged;
				logicalDeviceHeadset.DeviceHandleIdChanged += OnDeviceHandleIdChanged;
				logicalDeviceHeadset.IsAutoPowerOffSupportedChanged += OnIsAutoPowerOffSupportedChanged;
				logicalDeviceHeadset.IsGestureControlDirtyChanged += OnIsGestureControlDirtyChanged;
				logicalDeviceHeadset.IsGestureControlDirtyLeftChanged += OnIsGestureControlDirtyLeftChanged;
				logicalDeviceHeadset.IsGestureControlDirtyRightChanged += OnIsGestureControlDirtyRightChanged;
			}
		}

		/// <summary>
		/// The property handlers below do not take _lock. Each builds its args from the device's Id
		/// as a string plus the new value, or a value read back from the device.
		/// </summary>
		private void OnFirmwareVersionChanged(IDevice device, uint newFirmwareVersion)
		{
			// The payload comes from the device's FirmwareVersion property in X4 format, meaning
			// uppercase hex padded to at least four digits, e.g. 4660 gives "1234" and 26 gives
			// "001A".
			InvokeEvent(device, PeripheralEventNames.FirmwareVersionChanged, new FirmwareVersionChangedArgs(device.Id.ToString(), device.FirmwareVersion.ToString("X4")));
		}

		/// <summary>
		/// The host index is passed through unchanged with the new name, so receivers can tell
		/// which paired host slot changed.
		/// </summary>
		private void OnPairedHostNameChanged(ILogicalDevice3 device, int index, string newHostName)
		{
			InvokeEvent(device, PeripheralEventNames.PairedHostNameChanged, new PairedHostNameChangedArgs(device.Id.ToString(), index, newHostName));
		}

		private void OnBatteryStatusChanged(ILogicalDevice device, BatteryStatus newBatteryStatus)
		{
			InvokeEvent(device, PeripheralEventNames.BatteryStatusChanged, new BatteryStatusChangedArgs(device.Id.ToString(), newBatteryStatus));
		}

		private void OnBatteryLevelChanged(ILogicalDevice device, int newBatteryLevel)
		{
			InvokeEvent(device, PeripheralEventNames.BatteryLevelChanged, new BatteryLevelChangedArgs(device.Id.ToString(), newBatteryLevel));
		}

		/// <summary>
		/// The left, right and case variants reuse BatteryStatusChangedArgs; only the event name
		/// tells them apart.
		/// </summary>
		private void OnBatteryStatusLeftChanged(ILogicalDevice device, BatteryStatus newBatteryStatus)
		{
			InvokeEvent(device, PeripheralEventNames.BatteryStatusLeftChanged, new BatteryStatusChangedArgs(device.Id.ToString(), newBatteryStatus));
		}

		private void OnBatteryStatusRightChanged(ILogicalDevice device, BatteryStatus newBatteryStatus)
		{
			InvokeEvent(device, PeripheralEventNames.BatteryStatusRightChanged, new BatteryStatusChangedArgs(device.Id.ToString(), newBatteryStatus));
		}

		private void OnBatteryStatusCaseChanged(ILogicalDevice device, BatteryStatus newBatteryStatus)
		{
			InvokeEvent(device, PeripheralEventNames.BatteryStatusCaseChanged, new BatteryStatusChangedArgs(device.Id.ToString(), newBatteryStatus));
		}

		/// <summary>
		/// Per-side and case levels reuse BatteryLevelChangedArgs in the same way, told apart only
		/// by the event name.
		/// </summary>
		private void OnBatteryLevelLeftChanged(ILogicalDevice device, int newBatteryLevel)
		{
			InvokeEvent(device, PeripheralEventNames.BatteryLevelLeftChanged, new BatteryLevelChangedArgs(device.Id.ToString(), newBatteryLevel));
		}

		private void OnBatteryLevelRightChanged(ILogicalDevice device, int newBatteryLevel)
		{
			InvokeEvent(device, PeripheralEventNames.BatteryLevelRightChanged, new BatteryLevelChangedArgs(device.Id.ToString(), newBatteryLevel));
		}

		private void OnBatteryLevelCaseChanged(ILogicalDevice device, int newBatteryLevel)
		{
			InvokeEvent(device, PeripheralEventNames.BatteryLevelCaseChanged, new BatteryLevelChangedArgs(device.Id.ToString(), newBatteryLevel));
		}

		private void OnSerialNumberChanged(ILogicalDeviceHeadset device, string newSerialNumber)
		{
			InvokeEvent(device, PeripheralEventNames.SerialNumberChanged, new SerialNumberChangedArgs(device.Id.ToString(), newSerialNumber));
		}
		/// <summary>
		/// Uses the same args type as the main serial number; the event name marks the value as the
		/// case's.
		/// </summary>
		private void OnSerialNumberCaseChanged(ILogicalDeviceHeadset device, string newSerialNumber)
		{
			InvokeEvent(device, PeripheralEventNames.SerialNumberCaseChanged, new SerialNumberChangedArgs(device.Id.ToString(), newSerialNumber));
		}
		private void OnIsAutoPowerOffEnabledChanged(ILogicalDeviceHeadset device, bool newValue)
		{
			InvokeEvent(device, PeripheralEventNames.IsAutoPowerOffEnabledChanged, new IsAutoPowerOffEnabledChangedArgs(device.Id.ToString(), newValue));
		}
		private void OnAutoPowerOffIntervalChanged(ILogicalDeviceHeadset device, int newValue)
		{
			InvokeEvent(device, PeripheralEventNames.AutoPowerOffIntervalChanged, new AutoPowerOffIntervalChangedArgs(device.Id.ToString(), newValue));
		}

		/// <summary>
		/// The byte array is handed to the args as received.
		/// </summary>
		private void OnGestureControlAssignedActionChanged(ILogicalDeviceHeadset device, byte[] newValue)
		{
			InvokeEvent(device, PeripheralEventNames.GestureControlAssignedActionChanged, new GestureControlAssignedActionChangedArgs(device.Id.ToString(), newValue));
		}

		private void OnIsBoomMicSupportedChanged(ILogicalDeviceHeadset device, bool newBoomMicSupported)
		{
			InvokeEvent(device, PeripheralEventNames.IsBoomMicSupportedChanged, new IsBoomMicSupportedChangedArgs(device.Id.ToString(), newBoomMicSupported));
		}

		private void OnBoomMicChanged(ILogicalDeviceHeadset device, bool newBoomMic)
		{
			InvokeEvent(device, PeripheralEventNames.BoomMicChanged, new BoomMicChangedArgs(device.Id.ToString(), newBoomMic));
		}

		private void OnAncGainChanged(ILogicalDeviceHeadset device, int newAncGain)
		{
			InvokeEvent(device, PeripheralEventNames.AncGainChanged, new AncGainChangedArgs(device.Id.ToString(), newAncGain));
		}

		private void OnAncModeChanged(ILogicalDeviceHeadset device, int newAncMode)
		{
			InvokeEvent(device, PeripheralEventNames.AncModeChanged, new AncModeChangedArgs(device.Id.ToString(), newAncMode));
		}


		private void OnIsWearDetectionEnabledChanged(ILogicalDeviceHeadset device, bool newValue)
		{
			// Raised under the WearDetectionChanged name, unlike the other wear-detection flags,
			// whose event names keep the Is...Enabled form.
			InvokeEvent(device, PeripheralEventNames.WearDetectionChanged, new WearDetectionChangedArgs(device.Id.ToString(), newValue));
		}

		private void OnIsWearDetectionPauseMusicEnabledChanged(ILogicalDeviceHeadset device, bool newValue)
		{
			InvokeEvent(device, PeripheralEventNames.IsWearDetectionPauseMusicEnabledChanged, new IsWearDetectionPauseMusicEnabledChangedArgs(device.Id.ToString(), newValue));
		}

		private void OnIsWearDetectionMuteMicEnabledChanged(ILogicalDeviceHeadset device, bool newValue)
		{
			InvokeEvent(device, PeripheralEventNames.IsWearDetectionMuteMicEnabledChanged, new IsWearDetectionMuteMicEnabledChangedArgs(device.Id.ToString(), newValue));
		}

		private void OnWearDetectionSensitivityChanged(ILogicalDeviceHeadset device, WearDetectionSensitivity newValue)
		{
			// The enum is sent by name through ToString, so receivers get text rather than the
			// numeric value.
			InvokeEvent(device, PeripheralEventNames.WearDetectionSensitivityChanged, new WearDetectionSensitivityChangedArgs(device.Id.ToString(), newValue.ToString()));
		}

		private void OnWearDetectionQuickPauseChanged(ILogicalDeviceHeadset device, WearDetectionQuickPause newValue)
		{
			// Quick pause is sent by its enum name in the same way as sensitivity.
			InvokeEvent(device, PeripheralEventNames.WearDetectionQuickPauseChanged, new WearDetectionQuickPauseChangedArgs(device.Id.ToString(), newValue.ToString()));
		}

		private void OnIsWearDetectionAnswerCallsEnabledChanged(ILogicalDeviceHeadset device, bool newValue)
		{
			InvokeEvent(device, PeripheralEventNames.IsWearDetectionAnswerCallsEnabledChanged, new IsWearDetectionAnswerCallsEnabledChangedArgs(device.Id.ToString(), newValue));
		}

		private void OnBandsGainChanged(ILogicalDeviceHeadset device, int value)
		{
			// The passed value is not used. The five current gains are read back from the device,
			// so each event carries a full snapshot; for example, a change to band 3 sends bands 1
			// to 5 together.
			InvokeEvent(device, PeripheralEventNames.BandsGainChanged, new BandsGainChangedArgs(device.Id.ToString(), device.Band1Gain, device.Band2Gain, device.Band3Gain, device.Band4Gain, device.Band5Gain));
		}

		private void OnMuteStatusChanged(ILogicalDeviceHeadset device, bool newMuteStatus)
		{
			// Mute status is passed through as the bool received.
			InvokeEvent(device, PeripheralEventNames.MuteStatusChanged, new MuteStatusChangedArgs(device.Id.ToString(), newMuteStatus));
		}

		private void OnSidetoneLevelChanged(ILogicalDeviceHeadset device, int newSidetoneLevel)
		{
			// The sidetone level is forwarded as the int received, with the device Id as a string.
			InvokeEvent(device, PeripheralEventNames.SidetoneLevelChanged, new SidetoneLevelChangedArgs(device.Id.ToString(), newSidetoneLevel));
		}
	}
}
