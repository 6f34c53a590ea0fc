/*
 * Maps the getters and setters of the IAirAudioCommodity contract onto a per-item device object.
 * Each method carries a CommoditySupportAttribute that names the contract interface, the operation
 * (GET or SET) and the property name string. Each method finds its target through DeviceAt(item),
 * a member of this partial class, and then reads a property or calls a setter on the result.
 * Getters return tasks that are already complete, built with Task.FromResult, and are marked
 * AllowConcurrentCalls; setters are async methods that call the device synchronously and then
 * await a completed task. No state is kept here, because every value lives on the object DeviceAt
 * returns.
 */
using System.Threading;
using System.Threading.Tasks;

using Torritix.TechHub.Common.Attributes;
using Torritix.TechHub.Common.PluginInterfaces;
using Torritix.TechHub.Common.Utilities.BaseClasses;
using Torritix.TechHub.Sdk.Common.Identifiers;
using Torritix.TechHub.Common.PluginInterfaces.Commodity;
using JalraRix.DPeM.Broker;

namespace Torritix.TechHub.Plugins
{
    public partial class AirAudioCommodity : BaseCommoditySupportPlugin
    {
        // VoiceGuidance property
        [CommoditySupportAttribute(typeof(Torritix.TechHub.Commodity.Peripheral.IAirAudioCommodity), CommodityOperation.GET, "VoiceGuidance", AllowConcurrentCalls = true)]
        public Task<bool> GetVoiceGuidanceAsync(ItemId item,
                                                  CancellationToken e)
        {
            // Task.FromResult wraps the value in a finished task, so the read happens
            // synchronously during the call. Because the method is not async, an exception from
            // DeviceAt or from the property reaches the caller directly rather than through the
            // task. The ! operator only silences nullable warnings and adds no runtime check, so a
            // null from DeviceAt would surface here as a NullReferenceException.
            return Task.FromResult<bool>(DeviceAt(item)!.VoiceGuidance);
        }

        // SelectedPreset property
        [CommoditySupportAttribute(typeof(Torritix.TechHub.Commodity.Peripheral.IAirAudioCommodity), CommodityOperation.GET, "SelectedPreset", AllowConcurrentCalls = true)]
        public Task<int> GetSelectedPresetAsync(ItemId item,
                                                  CancellationToken e)
        {
            // Returns the preset number held by the device object. SetSelectedPresetAsync below
            // writes this same contract name and passes its int through unchanged, so a later read
            // returns whatever the device object then holds.
            return Task.FromResult<int>(DeviceAt(item)!.SelectedPreset);
        }

        // SidetoneLevel property
        [CommoditySupportAttribute(typeof(Torritix.TechHub.Commodity.Peripheral.IAirAudioCommodity), CommodityOperation.GET, "SidetoneLevel", AllowConcurrentCalls = true)]
        public Task<int> GetSidetoneLevelAsync(ItemId item,
                                                  CancellationToken e)
        {
            // Reads the int level, which the SidetoneLevel SET writes through SetSidetoneLevel.
            // The separate bool SET named Sidetone calls SetSidetone and has no GET binding here.
            return Task.FromResult<int>(DeviceAt(item)!.SidetoneLevel);
        }

        // MuteStatus property
        [CommoditySupportAttribute(typeof(Torritix.TechHub.Commodity.Peripheral.IAirAudioCommodity), CommodityOperation.GET, "MuteStatus", AllowConcurrentCalls = true)]
        public Task<bool> GetMuteStatusAsync(ItemId item,
                                                  CancellationToken e)
        {
            // MuteStatus can only be read through this contract, because no SET binding is
            // declared for it here.
            return Task.FromResult<bool>(DeviceAt(item)!.MuteStatus);
        }

        // Band1Gain property
        [CommoditySupportAttribute(typeof(Torritix.TechHub.Commodity.Peripheral.IAirAudioCommodity), CommodityOperation.GET, "Band1Gain", AllowConcurrentCalls = true)]
        public Task<int> GetBand1GainAsync(ItemId item,
                                                  CancellationToken e)
        {
            // Band1Gain through Band5Gain are five parallel getters, each reading the property
            // with the same number. None of them has a SET binding here, so the gains can only be
            // read through these names.
            return Task.FromResult<int>(DeviceAt(item)!.Band1Gain);
        }

        // Band2Gain property
        [CommoditySupportAttribute(typeof(Torritix.TechHub.Commodity.Peripheral.IAirAudioCommodity), CommodityOperation.GET, "Band2Gain", AllowConcurrentCalls = true)]
        public Task<int> GetBand2GainAsync(ItemId item,
                                                  CancellationToken e)
        {
            // Same pattern as Band1Gain, reading the second band.
            return Task.FromResult<int>(DeviceAt(item)!.Band2Gain);
        }

        // Band3Gain property
        [CommoditySupportAttribute(typeof(Torritix.TechHub.Commodity.Peripheral.IAirAudioCommodity), CommodityOperation.GET, "Band3Gain", AllowConcurrentCalls = true)]
        public Task<int> GetBand3GainAsync(ItemId item,
                                                  CancellationToken e)
        {
            // Same pattern, reading the third band.
            return Task.FromResult<int>(DeviceAt(item)!.Band3Gain);
        }

        // Band4Gain property
        [CommoditySupportAttribute(typeof(Torritix.TechHub.Commodity.Peripheral.IAirAudioCommodity), CommodityOperation.GET, "Band4Gain", AllowConcurrentCalls = true)]
        public Task<int> GetBand4GainAsync(ItemId item,
                                                  CancellationToken e)
        {
            // Same pattern, reading the fourth band.
            return Task.FromResult<int>(DeviceAt(item)!.Band4Gain);
        }

        // Band5Gain property
        [CommoditySupportAttribute(typeof(Torritix.TechHub.Commodity.Peripheral.IAirAudioCommodity), CommodityOperation.GET, "Band5Gain", AllowConcurrentCalls = true)]
        public Task<int> GetBand5GainAsync(ItemId item,
                                                  CancellationToken e)
        {
            // Same pattern, reading the fifth and last band exposed here.
            return Task.FromResult<int>(DeviceAt(item)!.Band5Gain);
        }

        /// <summary>
        /// Binds the GET of AncMode. SetAncModeAsync below pairs with it and forwards an int to
        /// SetAncMode, so the attribute string must stay identical on both methods.
        /// </summary>
        [CommoditySupportAttribute(typeof(Torritix.TechHub.Commodity.Peripheral.IAirAudioCommodity), CommodityOperation.GET, "AncMode", AllowConcurrentCalls = true)]
        public Task<int> GetAncModeAsync(ItemId item,
                                                  CancellationToken e)
        {
            // The mode crosses this layer as a plain int, with no cast or named type applied in
            // either direction.
            return Task.FromResult<int>(DeviceAt(item)!.AncMode);
        }

        // AncGain property
        [CommoditySupportAttribute(typeof(Torritix.TechHub.Commodity.Peripheral.IAirAudioCommodity), CommodityOperation.GET, "AncGain", AllowConcurrentCalls = true)]
        public Task<int> GetAncGainAsync(ItemId item,
                                                  CancellationToken e)
        {
            // AncGain is also an int and is written back through SetAncGainAsync, which calls
            // SetAncGain.
            return Task.FromResult<int>(DeviceAt(item)!.AncGain);
        }

        // IsWearDetectionSupported property
        [CommoditySupportAttribute(typeof(Torritix.TechHub.Commodity.Peripheral.IAirAudioCommodity), CommodityOperation.GET, "IsWearDetectionSupported", AllowConcurrentCalls = true)]
        public Task<bool> GetIsWearDetectionSupportedAsync(ItemId item,
                                                  CancellationToken e)
        {
            // The Is...Supported getters report capability flags from the device object and have
            // no SET binding. They are separate from the Is...Enabled flags and settings that the
            // setters below change.
            return Task.FromResult<bool>(DeviceAt(item)!.IsWearDetectionSupported);
        }

        // IsWearDetectionSensitivitySupported property
        [CommoditySupportAttribute(typeof(Torritix.TechHub.Commodity.Peripheral.IAirAudioCommodity), CommodityOperation.GET, "IsWearDetectionSensitivitySupported", AllowConcurrentCalls = true)]
        public Task<bool> GetIsWearDetectionSensitivitySupportedAsync(ItemId item,
                                                  CancellationToken e)
        {
            // Capability flag for the sensitivity option; the value itself is read and written
            // under the name WearDetectionSensitivity.
            return Task.FromResult<bool>(DeviceAt(item)!.IsWearDetectionSensitivitySupported);
        }

        // IsWearDetectionPauseMusicSupported property
        [CommoditySupportAttribute(typeof(Torritix.TechHub.Commodity.Peripheral.IAirAudioCommodity), CommodityOperation.GET, "IsWearDetectionPauseMusicSupported", AllowConcurrentCalls = true)]
        public Task<bool> GetIsWearDetectionPauseMusicSupportedAsync(ItemId item,
                                                  CancellationToken e)
        {
            // Capability flag only; the on/off state is exposed as
            // IsWearDetectionPauseMusicEnabled.
            return Task.FromResult<bool>(DeviceAt(item)!.IsWearDetectionPauseMusicSupported);
        }

        // IsWearDetectionMuteMicSupported property
        [CommoditySupportAttribute(typeof(Torritix.TechHub.Commodity.Peripheral.IAirAudioCommodity), CommodityOperation.GET, "IsWearDetectionMuteMicSupported", AllowConcurrentCalls = true)]
        public Task<bool> GetIsWearDetectionMuteMicSupportedAsync(ItemId item,
                                                  CancellationToken e)
        {
            // Capability flag only; the on/off state is exposed as IsWearDetectionMuteMicEnabled.
            return Task.FromResult<bool>(DeviceAt(item)!.IsWearDetectionMuteMicSupported);
        }

        // IsWearDetectionQuickPauseSupported property
        [CommoditySupportAttribute(typeof(Torritix.TechHub.Commodity.Peripheral.IAirAudioCommodity), CommodityOperation.GET, "IsWearDetectionQuickPauseSupported", AllowConcurrentCalls = true)]
        public Task<bool> GetIsWearDetectionQuickPauseSupportedAsync(ItemId item,
                                                  CancellationToken e)
        {
            // Capability flag only; the setting itself is WearDetectionQuickPause, which crosses
            // the contract as an int.
            return Task.FromResult<bool>(DeviceAt(item)!.IsWearDetectionQuickPauseSupported);
        }

        // IsWearDetectionAnswerCallsSupported property
        [CommoditySupportAttribute(typeof(Torritix.TechHub.Commodity.Peripheral.IAirAudioCommodity), CommodityOperation.GET, "IsWearDetectionAnswerCallsSupported", AllowConcurrentCalls = true)]
        public Task<bool> GetIsWearDetectionAnswerCallsSupportedAsync(ItemId item,
                                                  CancellationToken e)
        {
            // Capability flag only; the on/off state is exposed as
            // IsWearDetectionAnswerCallsEnabled.
            return Task.FromResult<bool>(DeviceAt(item)!.IsWearDetectionAnswerCallsSupported);
        }

        // WearDetection property
        [CommoditySupportAttribute(typeof(Torritix.TechHub.Commodity.Peripheral.IAirAudioCommodity), CommodityOperation.GET, "WearDetection", AllowConcurrentCalls = true)]
        public Task<bool> GetWearDetectionAsync(ItemId item,
                                                  CancellationToken e)
        {
            // The contract name WearDetection maps to the device member IsWearDetectionEnabled,
            // and SetWearDetectionAsync writes it through SetIsWearDetectionEnabled. Renaming the
            // device member must therefore keep the attribute string WearDetection on both
            // methods.
            return Task.FromResult<bool>(DeviceAt(item)!.IsWearDetectionEnabled);
        }

        // IsWearDetectionPauseMusicEnabled property
        [CommoditySupportAttribute(typeof(Torritix.TechHub.Commodity.Peripheral.IAirAudioCommodity), CommodityOperation.GET, "IsWearDetectionPauseMusicEnabled", AllowConcurrentCalls = true)]
        public Task<bool> GetIsWearDetectionPauseMusicEnabledAsync(ItemId item,
                                                  CancellationToken e)
        {
            // Reads the enabled state that SetIsWearDetectionPauseMusicEnabledAsync writes.
            return Task.FromResult<bool>(DeviceAt(item)!.IsWearDetectionPauseMusicEnabled);
        }

        // IsWearDetectionMuteMicEnabled property
        [CommoditySupportAttribute(typeof(Torritix.TechHub.Commodity.Peripheral.IAirAudioCommodity), CommodityOperation.GET, "IsWearDetectionMuteMicEnabled", AllowConcurrentCalls = true)]
        public Task<bool> GetIsWearDetectionMuteMicEnabledAsync(ItemId item,
                                                  CancellationToken e)
        {
            // Reads the enabled state that SetIsWearDetectionMuteMicEnabledAsync writes.
            return Task.FromResult<bool>(DeviceAt(item)!.IsWearDetectionMuteMicEnabled);
        }

        // WearDetectionSensitivity property
        [CommoditySupportAttribute(typeof(Torritix.TechHub.Commodity.Peripheral.IAirAudioCommodity), CommodityOperation.GET, "WearDetectionSensitivity", AllowConcurrentCalls = true)]
        public Task<int> GetWearDetectionSensitivityAsync(ItemId item,
                                                  CancellationToken e)
        {
            // The explicit (int) cast turns the device value into the contract's int. The SET for
            // this name casts the int back into JalraRix.DPeM.Broker.WearDetectionSensitivity, so
            // both directions use the same number for each setting.
            return Task.FromResult<int>((int)DeviceAt(item)!.WearDetectionSensitivity);
        }

        // WearDetectionQuickPause property
        [CommoditySupportAttribute(typeof(Torritix.TechHub.Commodity.Peripheral.IAirAudioCommodity), CommodityOperation.GET, "WearDetectionQuickPause", AllowConcurrentCalls = true)]
        public Task<int> GetWearDetectionQuickPauseAsync(ItemId item,
                                                  CancellationToken e)
        {
            // Same int conversion as the sensitivity getter, mirrored by the cast to
            // JalraRix.DPeM.Broker.WearDetectionQuickPause in SetWearDetectionQuickPauseAsync.
            return Task.FromResult<int>((int)DeviceAt(item)!.WearDetectionQuickPause);
        }

        // IsWearDetectionAnswerCallsEnabled property
        [CommoditySupportAttribute(typeof(Torritix.TechHub.Commodity.Peripheral.IAirAudioCommodity), CommodityOperation.GET, "IsWearDetectionAnswerCallsEnabled", AllowConcurrentCalls = true)]
        public Task<bool> GetIsWearDetectionAnswerCallsEnabledAsync(ItemId item,
                                                  CancellationToken e)
        {
            // Reads the enabled state that SetIsWearDetectionAnswerCallsEnabledAsync writes.
            return Task.FromResult<bool>(DeviceAt(item)!.IsWearDetectionAnswerCallsEnabled);
        }

        // IsMicNCIncomingSupported property
        [CommoditySupportAttribute(typeof(Torritix.TechHub.Commodity.Peripheral.IAirAudioCommodity), CommodityOperation.GET, "IsMicNCIncomingSupported", AllowConcurrentCalls = true)]
        public Task<bool> GetIsMicNCIncomingSupportedAsync(ItemId item,
                                                  CancellationToken e)
        {
            // Read-only capability flag; no SET binding is declared for it.
            return Task.FromResult<bool>(DeviceAt(item)!.IsMicNCIncomingSupported);
        }

        // IsBoomMicSupported property
        [CommoditySupportAttribute(typeof(Torritix.TechHub.Commodity.Peripheral.IAirAudioCommodity), CommodityOperation.GET, "IsBoomMicSupported", AllowConcurrentCalls = true)]
        public Task<bool> GetIsBoomMicSupportedAsync(ItemId item,
                                                  CancellationToken e)
        {
            // Capability flag; the current boom mic state is the separate BoomMic getter below.
            return Task.FromResult<bool>(DeviceAt(item)!.IsBoomMicSupported);
        }

        // BoomMic property
        [CommoditySupportAttribute(typeof(Torritix.TechHub.Commodity.Peripheral.IAirAudioCommodity), CommodityOperation.GET, "BoomMic", AllowConcurrentCalls = true)]
        public Task<bool> GetBoomMicAsync(ItemId item,
                                                  CancellationToken e)
        {
            // Returns the bool BoomMic state held on the device object; it has no SET binding
            // here.
            return Task.FromResult<bool>(DeviceAt(item)!.BoomMic);
        }

        // IsConnected property
        [CommoditySupportAttribute(typeof(Torritix.TechHub.Commodity.Peripheral.IAirAudioCommodity), CommodityOperation.GET, "IsConnected", AllowConcurrentCalls = true)]
        public Task<bool> GetIsConnectedAsync(ItemId item,
                                                  CancellationToken e)
        {
            // IsConnected, IsConnectedLeft and IsConnectedRight are three separate device
            // properties, and this getter does not combine the left and right values.
            return Task.FromResult<bool>(DeviceAt(item)!.IsConnected);
        }

        // IsConnectedLeft property
        [CommoditySupportAttribute(typeof(Torritix.TechHub.Commodity.Peripheral.IAirAudioCommodity), CommodityOperation.GET, "IsConnectedLeft", AllowConcurrentCalls = true)]
        public Task<bool> GetIsConnectedLeftAsync(ItemId item,
                                                  CancellationToken e)
        {
            // Left-side connection flag, read on its own.
            return Task.FromResult<bool>(DeviceAt(item)!.IsConnectedLeft);
        }

        // IsConnectedRight property
        [CommoditySupportAttribute(typeof(Torritix.TechHub.Commodity.Peripheral.IAirAudioCommodity), CommodityOperation.GET, "IsConnectedRight", AllowConcurrentCalls = true)]
        public Task<bool> GetIsConnectedRightAsync(ItemId item,
                                                  CancellationToken e)
        {
            // Right-side connection flag, read on its own.
            return Task.FromResult<bool>(DeviceAt(item)!.IsConnectedRight);
        }

        // IsMultipleWiredHeadsetsConnected property
        [CommoditySupportAttribute(typeof(Torritix.TechHub.Commodity.Peripheral.IAirAudioCommodity), CommodityOperation.GET, "IsMultipleWiredAudioConnected", AllowConcurrentCalls = true)]
        public Task<bool> GetIsMultipleWiredAudioConnectedAsync(ItemId item,
                                                  CancellationToken e)
        {
            // The contract name IsMultipleWiredAudioConnected differs from the device member
            // IsMultipleWiredHeadsetsConnected, so callers must use the attribute string and not
            // the member name.
            return Task.FromResult<bool>(DeviceAt(item)!.IsMultipleWiredHeadsetsConnected);
        }

        // DeviceHandleId property
        [CommoditySupportAttribute(typeof(Torritix.TechHub.Commodity.Peripheral.IAirAudioCommodity), CommodityOperation.GET, "DeviceHandleId", AllowConcurrentCalls = true)]
        public Task<int> GetDeviceHandleIdAsync(ItemId item,
                                                  CancellationToken e)
        {
            // Returns the int handle id held on the device object, unchanged.
            return Task.FromResult<int>(DeviceAt(item)!.DeviceHandleId);
        }

        // IsAutoPowerOffSupported property
        [CommoditySupportAttribute(typeof(Torritix.TechHub.Commodity.Peripheral.IAirAudioCommodity), CommodityOperation.GET, "IsAutoPowerOffSupported", AllowConcurrentCalls = true)]
        public Task<bool> GetIsAutoPowerOffSupportedAsync(ItemId item,
                                                  CancellationToken e)
        {
            // Capability flag; no auto power off setting is bound here.
            return Task.FromResult<bool>(DeviceAt(item)!.IsAutoPowerOffSupported);
        }

        // IsGestureControlDirty property
        [CommoditySupportAttribute(typeof(Torritix.TechHub.Commodity.Peripheral.IAirAudioCommodity), CommodityOperation.GET, "IsGestureControlDirty", AllowConcurrentCalls = true)]
        public Task<bool> GetIsGestureControlDirtyAsync(ItemId item,
                                                  CancellationToken e)
        {
            // The overall dirty flag is read separately from its Left and Right variants below,
            // and no combining happens here.
            return Task.FromResult<bool>(DeviceAt(item)!.IsGestureControlDirty);
        }

        // IsGestureControlDirtyLeft property
        [CommoditySupportAttribute(typeof(Torritix.TechHub.Commodity.Peripheral.IAirAudioCommodity), CommodityOperation.GET, "IsGestureControlDirtyLeft", AllowConcurrentCalls = true)]
        public Task<bool> GetIsGestureControlDirtyLeftAsync(ItemId item,
                                                  CancellationToken e)
        {
            // Left-side dirty flag, read on its own.
            return Task.FromResult<bool>(DeviceAt(item)!.IsGestureControlDirtyLeft);
        }

        // IsGestureControlDirtyRight property
        [CommoditySupportAttribute(typeof(Torritix.TechHub.Commodity.Peripheral.IAirAudioCommodity), CommodityOperation.GET, "IsGestureControlDirtyRight", AllowConcurrentCalls = true)]
        public Task<bool> GetIsGestureControlDirtyRightAsync(ItemId item,
                                                  CancellationToken e)
        {
            // Right-side dirty flag, read on its own.
            return Task.FromResult<bool>(DeviceAt(item)!.IsGestureControlDirtyRight);
        }

        /// <summary>
        /// FactoryReset has no GET binding, so it can only be triggered as a SET. The setters omit
        /// AllowConcurrentCalls, which leaves that option at the attribute's default.
        /// </summary>
        [CommoditySupportAttribute(typeof(Torritix.TechHub.Commodity.Peripheral.IAirAudioCommodity), CommodityOperation.SET, "FactoryReset")]
        public async Task SetFactoryResetAsync(ItemId item, bool newValue, CancellationToken e)
        {
            // The reset call runs synchronously on the caller's thread before the returned task
            // completes.
            DeviceAt(item)!.FactoryReset();
            // Awaiting an already completed task continues synchronously, so the method finishes
            // in one pass. Because the method is async, an exception from DeviceAt or FactoryReset
            // is stored in the returned task and surfaces only when the caller awaits it.
            await Task.CompletedTask;
        }

        /// <summary>
        /// SET binding for AncMode; it must use the same string as the GET above.
        /// </summary>
        [CommoditySupportAttribute(typeof(Torritix.TechHub.Commodity.Peripheral.IAirAudioCommodity), CommodityOperation.SET, "AncMode")]
        public async Task SetAncModeAsync(ItemId item, int newValue, CancellationToken e)
        {
            // newValue goes to SetAncMode unchanged, and this layer adds no conversion.
            DeviceAt(item)!.SetAncMode(newValue);
            // Same completion pattern as the reset setter: the setter has already run when the
            // task is returned.
            await Task.CompletedTask;
        }

        /// <summary>
        /// SET binding for AncGain, paired with GetAncGainAsync.
        /// </summary>
        [CommoditySupportAttribute(typeof(Torritix.TechHub.Commodity.Peripheral.IAirAudioCommodity), CommodityOperation.SET, "AncGain")]
        public async Task SetAncGainAsync(ItemId item, int newValue, CancellationToken e)
        {
            // Forwards the int gain unchanged to SetAncGain.
            DeviceAt(item)!.SetAncGain(newValue);
            await Task.CompletedTask;
        }

        /// <summary>
        /// SET binding for SelectedPreset, paired with GetSelectedPresetAsync.
        /// </summary>
        [CommoditySupportAttribute(typeof(Torritix.TechHub.Commodity.Peripheral.IAirAudioCommodity), CommodityOperation.SET, "SelectedPreset")]
        public async Task SetSelectedPresetAsync(ItemId item, int newValue, CancellationToken e)
        {
            // The preset number is passed through as the caller gave it.
            DeviceAt(item)!.SetSelectedPreset(newValue);
            await Task.CompletedTask;
        }

        /// <summary>
        /// The Sidetone SET takes a bool, unlike SidetoneLevel, which takes an int.
        /// </summary>
        [CommoditySupportAttribute(typeof(Torritix.TechHub.Commodity.Peripheral.IAirAudioCommodity), CommodityOperation.SET, "Sidetone")]
        public async Task SetSidetoneAsync(ItemId item, bool newValue, CancellationToken e)
        {
            // Calls SetSidetone with the bool, which is a different device call from
            // SetSidetoneLevel.
            DeviceAt(item)!.SetSidetone(newValue);
            await Task.CompletedTask;
        }

        /// <summary>
        /// The contract name WearDetection is written through SetIsWearDetectionEnabled, matching
        /// the member that the getter reads.
        /// </summary>
        [CommoditySupportAttribute(typeof(Torritix.TechHub.Commodity.Peripheral.IAirAudioCommodity), CommodityOperation.SET, "WearDetection")]
        public async Task SetWearDetectionAsync(ItemId item, bool newValue, CancellationToken e)
        {
            // Forwards the bool unchanged to the device object.
            DeviceAt(item)!.SetIsWearDetectionEnabled(newValue);
            await Task.CompletedTask;
        }

        /// <summary>
        /// SET binding paired with GetIsWearDetectionMuteMicEnabledAsync.
        /// </summary>
        [CommoditySupportAttribute(typeof(Torritix.TechHub.Commodity.Peripheral.IAirAudioCommodity), CommodityOperation.SET, "IsWearDetectionMuteMicEnabled")]
        public async Task SetIsWearDetectionMuteMicEnabledAsync(ItemId item, bool newValue, CancellationToken e)
        {
            // Forwards the bool unchanged to the device object.
            DeviceAt(item)!.SetIsWearDetectionMuteMicEnabled(newValue);
            await Task.CompletedTask;
        }

        /// <summary>
        /// SET binding paired with GetIsWearDetectionPauseMusicEnabledAsync.
        /// </summary>
        [CommoditySupportAttribute(typeof(Torritix.TechHub.Commodity.Peripheral.IAirAudioCommodity), CommodityOperation.SET, "IsWearDetectionPauseMusicEnabled")]
        public async Task SetIsWearDetectionPauseMusicEnabledAsync(ItemId item, bool newValue, CancellationToken e)
        {
            // Forwards the bool unchanged to the device object.
            DeviceAt(item)!.SetIsWearDetectionPauseMusicEnabled(newValue);
            await Task.CompletedTask;
        }

        /// <summary>
        /// SET binding for WearDetectionQuickPause; the contract carries it as an int.
        /// </summary>
        [CommoditySupportAttribute(typeof(Torritix.TechHub.Commodity.Peripheral.IAirAudioCommodity), CommodityOperation.SET, "WearDetectionQuickPause")]
        public async Task SetWearDetectionQuickPauseAsync(ItemId item, int newValue, CancellationToken e)
        {
            // Casting an int to an enum type in C# does not validate it, so a number that matches
            // no named member of WearDetectionQuickPause reaches the device unchanged. For
            // example, if 2 is passed, the device receives (WearDetectionQuickPause)2, whatever
            // that member is. The getter's (int) cast reverses this mapping.
            DeviceAt(item)!.SetWearDetectionQuickPause((JalraRix.DPeM.Broker.WearDetectionQuickPause)newValue);
            await Task.CompletedTask;
        }

        /// <summary>
        /// SET binding for WearDetectionSensitivity; the contract carries it as an int.
        /// </summary>
        [CommoditySupportAttribute(typeof(Torritix.TechHub.Commodity.Peripheral.IAirAudioCommodity), CommodityOperation.SET, "WearDetectionSensitivity")]
        public async Task SetWearDetectionSensitivityAsync(ItemId item, int newValue, CancellationToken e)
        {
            // Same unchecked int-to-enum cast as the quick pause setter, this time into
            // JalraRix.DPeM.Broker.WearDetectionSensitivity.
            DeviceAt(item)!.SetWearDetectionSensitivity((JalraRix.DPeM.Broker.WearDetectionSensitivity)newValue);
            await Task.CompletedTask;
        }

        /// <summary>
        /// SET binding paired with GetIsWearDetectionAnswerCallsEnabledAsync.
        /// </summary>
        [CommoditySupportAttribute(typeof(Torritix.TechHub.Commodity.Peripheral.IAirAudioCommodity), CommodityOperation.SET, "IsWearDetectionAnswerCallsEnabled")]
        public async Task SetIsWearDetectionAnswerCallsEnabledAsync(ItemId item, bool newValue, CancellationToken e)
        {
            // Forwards the bool unchanged to the device object.
            DeviceAt(item)!.SetIsWearDetectionAnswerCallsEnabled(newValue);
            await Task.CompletedTask;
        }

        /// <summary>
        /// SET binding for SidetoneLevel; it is distinct from the bool Sidetone SET above.
        /// </summary>
        [CommoditySupportAttribute(typeof(Torritix.TechHub.Commodity.Peripheral.IAirAudioCommodity), CommodityOperation.SET, "SidetoneLevel")]
        public async Task SetSidetoneLevelAsync(ItemId item, int newValue, CancellationToken e)
        {
            // Forwards the int level unchanged to SetSidetoneLevel, which is the value
            // GetSidetoneLevelAsync reads.
            DeviceAt(item)!.SetSidetoneLevel(newValue);
            // As with every setter here, the returned task is already complete, or faulted if the
            // device call threw.
            await Task.CompletedTask;
        }
    }
}
