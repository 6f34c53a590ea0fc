/*
 * Exposes the settable headset properties of IAirAudioCommodity as async setters tagged with
 * attributes. Each setter resolves the logical headset for an ItemId through DeviceAt, passes the
 * value to the device synchronously, and then returns a task that has already completed. DeviceAt
 * throws while _deviceFilterManager is null, so every setter fails until that field is assigned.
 * The event helpers work in the other direction: they turn a device back into an ItemId through
 * its filter index and pass the event on through _eventHandlers. A case-insensitive map from model
 * strings to cloud device types is also defined here.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Torritix.TechHub.Commodity.Peripheral;
using Torritix.TechHub.Common;
using Torritix.TechHub.Common.Attributes;
using Torritix.TechHub.Common.Peripheral;
using Torritix.TechHub.Common.PluginInterfaces.Commodity;
using Torritix.TechHub.Common.Utilities.BaseClasses;
using Torritix.TechHub.Sdk.Common;
using Torritix.TechHub.Sdk.Common.Identifiers;
using Torritix.TechHub.Peripheral.Common;
using JalraRix.DPeM.Broker;

namespace Torritix.TechHub.Plugins
{
    // ReSharper disable once UnusedType.Global
    public partial class AirAudioCommodity : BaseCommoditySupportPlugin
    {
        /// <summary>
        /// The keys are compared with OrdinalIgnoreCase, so "sb725" and "SB725" find the same
        /// entry. All four models map to CloudDeviceType.AirAudio. Adding two keys that differ only
        /// by case would make the collection initializer throw when the type is initialized.
        /// </summary>
        private static readonly Dictionary<string, CloudDeviceType> ModelToCloudTypeMap = new(StringComparer.OrdinalIgnoreCase)
        {
            { "SB725", CloudDeviceType.AirAudio },
            { "SL525", CloudDeviceType.AirAudio },
            { "SP325", CloudDeviceType.AirAudio },
            { "EB525", CloudDeviceType.AirAudio }
        };

        /// <summary>
        /// The attribute binds this method to the BusyLight property with AllowSet. The device call
        /// runs synchronously, and awaiting Task.CompletedTask only gives the method a body that
        /// fits its async signature. The token e is never read by this setter or by the other
        /// setters.
        /// </summary>
        [CommoditySupport(typeof(IAirAudioCommodity), CommodityOperation.AllowSet, nameof(IAirAudioCommodity.BusyLight))]
        public async Task SetBusyLightAsync(ItemId item, bool newValue, CancellationToken e)
        {
            DeviceAt(item).SetBusyLight(newValue);
            await Task.CompletedTask;
        }

        [CommoditySupport(typeof(IAirAudioCommodity), CommodityOperation.AllowSet, nameof(IAirAudioCommodity.VoiceGuidance))]
        public async Task SetVoiceGuidanceAsync(ItemId item, bool newValue, CancellationToken e)
        {
            DeviceAt(item).SetVoiceGuidance(newValue);
            await Task.CompletedTask;
        }

        [CommoditySupport(typeof(IAirAudioCommodity), CommodityOperation.AllowSet, nameof(IAirAudioCommodity.MicNCIncoming))]
        public async Task SetMicNCIncomingAsync(ItemId item, bool newValue, CancellationToken e)
        {
            DeviceAt(item).SetMicNCIncoming(newValue);
            await Task.CompletedTask;
        }

        /// <summary>
        /// Gain values are passed on unchanged for all five bands. No range check or clamping is
        /// done in this class.
        /// </summary>
        [CommoditySupport(typeof(IAirAudioCommodity), CommodityOperation.AllowSet, nameof(IAirAudioCommodity.Band1Gain))]
        public async Task SetBand1GainAsync(ItemId item, int newValue, CancellationToken e)
        {
            DeviceAt(item).SetBand1Gain(newValue);
            await Task.CompletedTask;
        }

        [CommoditySupport(typeof(IAirAudioCommodity), CommodityOperation.AllowSet, nameof(IAirAudioCommodity.Band2Gain))]
        public async Task SetBand2GainAsync(ItemId item, int newValue, CancellationToken e)
        {
            DeviceAt(item).SetBand2Gain(newValue);
            await Task.CompletedTask;
        }

        [CommoditySupport(typeof(IAirAudioCommodity), CommodityOperation.AllowSet, nameof(IAirAudioCommodity.Band3Gain))]
        public async Task SetBand3GainAsync(ItemId item, int newValue, CancellationToken e)
        {
            DeviceAt(item).SetBand3Gain(newValue);
            await Task.CompletedTask;
        }

        [CommoditySupport(typeof(IAirAudioCommodity), CommodityOperation.AllowSet, nameof(IAirAudioCommodity.Band4Gain))]
        public async Task SetBand4GainAsync(ItemId item, int newValue, CancellationToken e)
        {
            DeviceAt(item).SetBand4Gain(newValue);
            await Task.CompletedTask;
        }

        [CommoditySupport(typeof(IAirAudioCommodity), CommodityOperation.AllowSet, nameof(IAirAudioCommodity.Band5Gain))]
        public async Task SetBand5GainAsync(ItemId item, int newValue, CancellationToken e)
        {
            DeviceAt(item).SetBand5Gain(newValue);
            await Task.CompletedTask;
        }

        [CommoditySupport(typeof(IAirAudioCommodity), CommodityOperation.AllowSet, nameof(IAirAudioCommodity.MicNoiseCancellation))]
        public async Task SetMicNoiseCancellationAsync(ItemId item, bool newValue, CancellationToken e)
        {
            DeviceAt(item).SetMicNoiseCancellation(newValue);
            await Task.CompletedTask;
        }

        [CommoditySupport(typeof(IAirAudioCommodity), CommodityOperation.AllowSet, nameof(IAirAudioCommodity.BoomMic))]
        public async Task SetBoomMicAsync(ItemId item, bool newValue, CancellationToken e)
        {
            DeviceAt(item).SetBoomMic(newValue);
            await Task.CompletedTask;
        }

        /// <summary>
        /// This setter and the next two set AllowConcurrentCalls = true on their attribute. The
        /// setters above leave that property unset.
        /// </summary>
        [CommoditySupport(typeof(IAirAudioCommodity), CommodityOperation.AllowSet, nameof(IAirAudioCommodity.IsAutoPowerOffEnabled), AllowConcurrentCalls = true)]
        public async Task SetIsAutoPowerOffEnabledAsync(ItemId item, bool newValue, CancellationToken e)
        {
            DeviceAt(item).SetIsAutoPowerOffEnabled(newValue);
            await Task.CompletedTask;
        }

        [CommoditySupport(typeof(IAirAudioCommodity), CommodityOperation.AllowSet, nameof(IAirAudioCommodity.AutoPowerOffInterval), AllowConcurrentCalls = true)]
        public async Task SetAutoPowerOffIntervalAsync(ItemId item, int newValue, CancellationToken e)
        {
            DeviceAt(item).SetAutoPowerOffInterval(newValue);
            await Task.CompletedTask;
        }

        /// <summary>
        /// The byte array goes to the device exactly as received, with no length or null check at
        /// this level.
        /// </summary>
        [CommoditySupport(typeof(IAirAudioCommodity), CommodityOperation.AllowSet, nameof(IAirAudioCommodity.GestureControlAssignedAction), AllowConcurrentCalls = true)]
        public async Task SetGestureControlAssignedActionAsync(ItemId item, byte[] newValue, CancellationToken e)
        {
            DeviceAt(item).SetGestureControlAssignedAction(newValue);
            await Task.CompletedTask;
        }

        /// <summary>
        /// newValue is ignored, so a set of false also triggers unpairing. The unpair only happens
        /// when the headset's parent physical device is an IPhysicalAudioDeviceDongle, which takes
        /// the headset's Id as a string. For any other parent, the call does nothing and still
        /// completes successfully.
        /// </summary>
        [CommoditySupport(typeof(IAirAudioCommodity), CommodityOperation.AllowSet, nameof(IAirAudioCommodity.UnPair))]
        public async Task SetUnPairAsync(ItemId item, bool newValue, CancellationToken e)
        {
            var device = DeviceAt(item);
            if (device.ParentPhysicalDevice is IPhysicalAudioDeviceDongle physicalDevice)
            {
                physicalDevice.UnPair(device.Id.ToString());
            }
            await Task.CompletedTask;
        }

        /// <summary>
        /// This reset, and the left and right variants below, ignore newValue. Setting the property
        /// to either true or false triggers the reset.
        /// </summary>
        [CommoditySupport(typeof(IAirAudioCommodity), CommodityOperation.AllowSet, nameof(IAirAudioCommodity.ResetGestureControlActions))]
        public async Task SetResetGestureControlActionsAsync(ItemId item, bool newValue, CancellationToken e)
        {
            DeviceAt(item).ResetGestureControlActions();
            await Task.CompletedTask;
        }

        /// <summary>
        /// Resets only the left-side gesture actions, in the same way as the combined reset above.
        /// </summary>
        [CommoditySupport(typeof(IAirAudioCommodity), CommodityOperation.AllowSet, nameof(IAirAudioCommodity.ResetGestureControlActionsLeft))]
        public async Task SetResetGestureControlActionsLeftAsync(ItemId item, bool newValue, CancellationToken e)
        {
            DeviceAt(item).ResetGestureControlActionsLeft();
            await Task.CompletedTask;
        }

        /// <summary>
        /// Resets only the right-side gesture actions, in the same way as the combined reset above.
        /// </summary>
        [CommoditySupport(typeof(IAirAudioCommodity), CommodityOperation.AllowSet, nameof(IAirAudioCommodity.ResetGestureControlActionsRight))]
        public async Task SetResetGestureControlActionsRightAsync(ItemId item, bool newValue, CancellationToken e)
        {
            DeviceAt(item).ResetGestureControlActionsRight();
            await Task.CompletedTask;
        }

        /// <summary>
        /// Shared lookup used by every setter. It fails with NotSupportedException until the filter
        /// manager exists, and otherwise returns the device at the item's position typed as
        /// ILogicalDeviceHeadset.
        /// </summary>
        private ILogicalDeviceHeadset DeviceAt(ItemId item)
        {
            if (_deviceFilterManager == null)
            {
                throw new NotSupportedException("Client is not ready");
            }

            return _deviceFilterManager.DeviceAt<ILogicalDeviceHeadset>(item);
        }

        /// <summary>
        /// Forwards the event unchanged to _eventHandlers, keyed by the item and the event name.
        /// </summary>
        private void InvokeEvent<TEventArgs>(ItemId item, string eventName, TEventArgs eventArgs)
            where TEventArgs : EventArgs
        {
            _eventHandlers.InvokeEvent(item, eventName, eventArgs);
        }

        /// <summary>
        /// Overload for callers that hold a device rather than an ItemId. It rebuilds the ItemId
        /// from the device's index in the filter manager.
        /// </summary>
        private void InvokeEvent<TEventArgs>(IDevice device, string eventName, TEventArgs eventArgs)
            where TEventArgs : EventArgs
        {
            // Before the filter manager is assigned, events are dropped without logging or
            // throwing.
            if (_deviceFilterManager == null)
            {
                return;
            }

            try
            {
                // The index comes from the device Id. Combining it with PeripheralItem produces
                // the ItemId under which listeners receive the event.
                var index = _deviceFilterManager.DeviceIndex(device.Id);
                var peripheralItem = new PeripheralItemId(PeripheralItem, index);
                // Only NotSupportedException from the index lookup is caught below. Any other
                // exception, including one raised by the handlers, reaches the caller.
                InvokeEvent(peripheralItem.ToItemId(), eventName, eventArgs);
            }
            catch (NotSupportedException e)
            {
                // Log error if device index not found instead of crashing
                _log.Error($"Failed to invoke device event: {e.Message}");
            }
        }
    }
}
