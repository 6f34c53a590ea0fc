/*
 * Carries webcam property writes, preset queries and preset edits from the commodity layer to a
 * logical webcam device or to the client's settings manager. Most image and framing setters build
 * a properties object with a single field set, and SetWebcamPresetProperties writes it into the
 * device profile's currently selected preset. Background blur goes straight to the device. Snooze,
 * proximity and walk-away settings go to the client's settings manager and ignore the item. Every
 * item-based path first resolves the device through DeviceAt, which throws while the device filter
 * manager is unset. The InvokeEvent overloads fan events out to one item, to every enumerated
 * item, or to the item that a device index maps to.
 */
namespace Torritix.TechHub.Plugins
{
    using System;
    using System.Linq;
    using System.Text.Json;
    using System.Threading;
    using System.Threading.Tasks;
    using Torritix.TechHub.Common;
    using Torritix.TechHub.Common.Attributes;
    using Torritix.TechHub.Common.Peripheral;
    using Torritix.TechHub.Common.PluginInterfaces.Commodity;
    using Torritix.TechHub.Common.Utilities.BaseClasses;
    using Torritix.TechHub.Sdk.Common;
    using Torritix.TechHub.Sdk.Common.Identifiers;
    using JalraRix.DPeM.Broker;
    using Newtonsoft.Json.Linq;
    using Peripheral = Torritix.TechHub.Commodity.Peripheral;

    /// <summary>
    /// Split out holistic webcam properties for each device.
    /// </summary>
    public partial class WebcamCommodity : BaseCommoditySupportPlugin
    {
        #region Peripheral Commodity r/w property request.
#pragma warning disable IDE0060
        [CommoditySupport(typeof(Peripheral.IWebcamCommodity), CommodityOperation.SetValue, nameof(Peripheral.IWebcamCommodity.IsFocusOn))]
        public async Task SetIsFocusOnAsync(ItemId item, bool newValue, CancellationToken e)
        {
            // The change is stored in the currently selected preset, not in a separate device
            // field. If the device has no profile, the call does nothing, and no error is raised.
            SetWebcamPresetProperties(item, new WebcamPresetPropertiesArgs { IsFocusOn = newValue });
            // The work above is synchronous, and awaiting an already completed task only satisfies
            // the async signature. Any exception, such as the NotSupportedException from DeviceAt,
            // surfaces through the returned task.
            await Task.CompletedTask;
        }

        [CommoditySupport(typeof(Peripheral.IWebcamCommodity), CommodityOperation.SetValue, nameof(Peripheral.IWebcamCommodity.Focus))]
        public async Task SetFocusAsync(ItemId item, int newValue, CancellationToken e)
        {
            // Like every preset-backed setter here, only the one field is assigned in the args
            // object. How the other fields are treated is left to the profile's
            // SetCustomPresetProperties.
            SetWebcamPresetProperties(item, new WebcamPresetPropertiesArgs { Focus = newValue });
            await Task.CompletedTask;
        }

        [CommoditySupport(typeof(Peripheral.IWebcamCommodity), CommodityOperation.SetValue, nameof(Peripheral.IWebcamCommodity.Pan))]
        public async Task SetPanAsync(ItemId item, int newValue, CancellationToken e)
        {
            // Pan, Tilt and Zoom are separate requests, so moving all three issues three preset
            // writes against whatever preset is selected at the time of each call.
            SetWebcamPresetProperties(item, new WebcamPresetPropertiesArgs { Pan = newValue });
            await Task.CompletedTask;
        }

        [CommoditySupport(typeof(Peripheral.IWebcamCommodity), CommodityOperation.SetValue, nameof(Peripheral.IWebcamCommodity.Tilt))]
        public async Task SetTiltAsync(ItemId item, int newValue, CancellationToken e)
        {
            SetWebcamPresetProperties(item, new WebcamPresetPropertiesArgs { Tilt = newValue });
            await Task.CompletedTask;
        }

        [CommoditySupport(typeof(Peripheral.IWebcamCommodity), CommodityOperation.SetValue, nameof(Peripheral.IWebcamCommodity.Zoom))]
        public async Task SetZoomAsync(ItemId item, int newValue, CancellationToken e)
        {
            SetWebcamPresetProperties(item, new WebcamPresetPropertiesArgs { Zoom = newValue });
            await Task.CompletedTask;
        }

        [CommoditySupport(typeof(Peripheral.IWebcamCommodity), CommodityOperation.SetValue, nameof(Peripheral.IWebcamCommodity.Brightness))]
        public async Task SetBrightnessAsync(ItemId item, int newValue, CancellationToken e)
        {
            SetWebcamPresetProperties(item, new WebcamPresetPropertiesArgs { Brightness = newValue });
            await Task.CompletedTask;
        }

        [CommoditySupport(typeof(Peripheral.IWebcamCommodity), CommodityOperation.SetValue, nameof(Peripheral.IWebcamCommodity.Contrast))]
        public async Task SetContrastAsync(ItemId item, int newValue, CancellationToken e)
        {
            SetWebcamPresetProperties(item, new WebcamPresetPropertiesArgs { Contrast = newValue });
            await Task.CompletedTask;
        }

        [CommoditySupport(typeof(Peripheral.IWebcamCommodity), CommodityOperation.SetValue, nameof(Peripheral.IWebcamCommodity.AntiFlicker))]
        public async Task SetAntiFlickerAsync(ItemId item, int newValue, CancellationToken e)
        {
            SetWebcamPresetProperties(item, new WebcamPresetPropertiesArgs { AntiFlicker = newValue });
            await Task.CompletedTask;
        }

        [CommoditySupport(typeof(Peripheral.IWebcamCommodity), CommodityOperation.SetValue, nameof(Peripheral.IWebcamCommodity.Saturation))]
        public async Task SetSaturationAsync(ItemId item, int newValue, CancellationToken e)
        {
            // The int passes through unchanged, and no range is checked in this method.
            SetWebcamPresetProperties(item, new WebcamPresetPropertiesArgs { Saturation = newValue });
            await Task.CompletedTask;
        }

        [CommoditySupport(typeof(Peripheral.IWebcamCommodity), CommodityOperation.SetValue, nameof(Peripheral.IWebcamCommodity.Sharpness))]
        public async Task SetSharpnessAsync(ItemId item, int newValue, CancellationToken e)
        {
            SetWebcamPresetProperties(item, new WebcamPresetPropertiesArgs { Sharpness = newValue });
            await Task.CompletedTask;
        }

        [CommoditySupport(typeof(Peripheral.IWebcamCommodity), CommodityOperation.SetValue, nameof(Peripheral.IWebcamCommodity.IsAutoWhiteBalanceOn))]
        public async Task SetIsAutoWhiteBalanceOnAsync(ItemId item, bool newValue, CancellationToken e)
        {
            // The on/off flag and the AutoWhiteBalance value below are written by separate
            // requests and are not coupled here.
            SetWebcamPresetProperties(item, new WebcamPresetPropertiesArgs { IsAutoWhiteBalanceOn = newValue });
            await Task.CompletedTask;
        }

        [CommoditySupport(typeof(Peripheral.IWebcamCommodity), CommodityOperation.SetValue, nameof(Peripheral.IWebcamCommodity.AutoWhiteBalance))]
        public async Task SetAutoWhiteBalanceAsync(ItemId item, int newValue, CancellationToken e)
        {
            SetWebcamPresetProperties(item, new WebcamPresetPropertiesArgs { AutoWhiteBalance = newValue });
            await Task.CompletedTask;
        }

        [CommoditySupport(typeof(Peripheral.IWebcamCommodity), CommodityOperation.SetValue, nameof(Peripheral.IWebcamCommodity.IsAutoFramingOn))]
        public async Task SetIsAutoFramingOnAsync(ItemId item, bool newValue, CancellationToken e)
        {
            // The framing flag, sensitivity, frame size and transition settings each follow the
            // same single-field preset write.
            SetWebcamPresetProperties(item, new WebcamPresetPropertiesArgs { IsAutoFramingOn = newValue });
            await Task.CompletedTask;
        }

        [CommoditySupport(typeof(Peripheral.IWebcamCommodity), CommodityOperation.SetValue, nameof(Peripheral.IWebcamCommodity.AutoFramingSensitivity))]
        public async Task SetAutoFramingSensitivityAsync(ItemId item, int newValue, CancellationToken e)
        {
            SetWebcamPresetProperties(item, new WebcamPresetPropertiesArgs { AutoFramingSensitivity = newValue });
            await Task.CompletedTask;
        }

        [CommoditySupport(typeof(Peripheral.IWebcamCommodity), CommodityOperation.SetValue, nameof(Peripheral.IWebcamCommodity.AutoFramingFrameSize))]
        public async Task SetAutoFramingFrameSizeAsync(ItemId item, int newValue, CancellationToken e)
        {
            SetWebcamPresetProperties(item, new WebcamPresetPropertiesArgs { AutoFramingFrameSize = newValue });
            await Task.CompletedTask;
        }

        [CommoditySupport(typeof(Peripheral.IWebcamCommodity), CommodityOperation.SetValue, nameof(Peripheral.IWebcamCommodity.IsAutoFramingTransitionOn))]
        public async Task SetIsAutoFramingTransitionOnAsync(ItemId item, bool newValue, CancellationToken e)
        {
            SetWebcamPresetProperties(item, new WebcamPresetPropertiesArgs { IsAutoFramingTransitionOn = newValue });
            await Task.CompletedTask;
        }

        [CommoditySupport(typeof(Peripheral.IWebcamCommodity), CommodityOperation.SetValue, nameof(Peripheral.IWebcamCommodity.FieldOfView))]
        public async Task SetFieldOfViewAsync(ItemId item, int newValue, CancellationToken e)
        {
            SetWebcamPresetProperties(item, new WebcamPresetPropertiesArgs { FieldOfView = newValue });
            await Task.CompletedTask;
        }

        [CommoditySupport(typeof(Peripheral.IWebcamCommodity), CommodityOperation.SetValue, nameof(Peripheral.IWebcamCommodity.IsHDROn))]
        public async Task SetIsHDROnAsync(ItemId item, bool newValue, CancellationToken e)
        {
            // HDR is the last of the preset-backed properties, matching the last field copied in
            // SetCustomPresetProperties below.
            SetWebcamPresetProperties(item, new WebcamPresetPropertiesArgs { IsHDROn = newValue });

            await Task.CompletedTask;
        }

        [CommoditySupport(typeof(Peripheral.IWebcamCommodity), CommodityOperation.SetValue, nameof(Peripheral.IWebcamCommodity.BgBlur))]
        public async Task SetBgBlurAsync(ItemId item, int newValue, CancellationToken e)
        {
            // Blur bypasses the preset path and goes directly to the logical device, so changing
            // the selected preset does not carry this value.
            DeviceAt(item).SetBgBlur(newValue);
            await Task.CompletedTask;
        }

        [CommoditySupport(typeof(Peripheral.IWebcamCommodity), CommodityOperation.SetValue, nameof(Peripheral.IWebcamCommodity.IsBgBlurOn))]
        public async Task SetIsBgBlurEnableAsync(ItemId item, bool newValue, CancellationToken e)
        {
            // Like the blur amount, the enable flag is set on the device itself and not stored in
            // a preset.
            DeviceAt(item).SetIsBgBlurOn(newValue);
            await Task.CompletedTask;
        }

        [CommoditySupport(typeof(Peripheral.IWebcamCommodity), CommodityOperation.SetValue, nameof(Peripheral.IWebcamCommodity.Snooze))]
        public async Task SetSnoozeAsync(ItemId item, int newValue, CancellationToken e)
        {
            // The item argument is not used, and if _client is null the request is dropped without
            // an error.
            _client?.SettingsManager.SetSnooze(newValue); // Camera device setting - current running device.
            await Task.CompletedTask;
        }

        [CommoditySupport(typeof(Peripheral.IWebcamCommodity), CommodityOperation.SetValue, nameof(Peripheral.IWebcamCommodity.IsProximitySensorEnable))]
        public async Task SetIsProximitySensorEnableAsync(ItemId item, bool newValue, CancellationToken e)
        {
            // Item-independent like Snooze, so a request for any item changes the same setting.
            _client?.SettingsManager.SetIsProximitySensorEnable(newValue); // Camera device setting - current running device.
            await Task.CompletedTask;
        }

        [CommoditySupport(typeof(Peripheral.IWebcamCommodity), CommodityOperation.SetValue, nameof(Peripheral.IWebcamCommodity.IsWakeonApproachEnable))]
        public async Task SetIsWakeonApproachEnableAsync(ItemId item, bool newValue, CancellationToken e)
        {
            _client?.SettingsManager.SetIsWakeonApproachEnable(newValue); // Camera device setting - current running device.
            await Task.CompletedTask;
        }

        [CommoditySupport(typeof(Peripheral.IWebcamCommodity), CommodityOperation.SetValue, nameof(Peripheral.IWebcamCommodity.IsWalkAwayLockEnable))]
        public async Task SetIsWalkAwayLockEnableAsync(ItemId item, bool newValue, CancellationToken e)
        {
            _client?.SettingsManager.SetIsWalkAwayLockEnable(newValue); // Camera device setting - current running device.
            await Task.CompletedTask;
        }

        [CommoditySupport(typeof(Peripheral.IWebcamCommodity), CommodityOperation.SetValue, nameof(Peripheral.IWebcamCommodity.WALTime))]
        public async Task SetWALTimeAsync(ItemId item, int newValue, CancellationToken e)
        {
            // The value is forwarded as received, and any unit or range is interpreted by the
            // settings manager.
            _client?.SettingsManager.SetWALTime(newValue); // Camera device setting - current running device.
            await Task.CompletedTask;
        }

        [CommoditySupport(typeof(Peripheral.IWebcamCommodity), CommodityOperation.SetValue, nameof(Peripheral.IWebcamCommodity.IsPrioritizeExternalWebcam))]
        public async Task SetIsPrioritizeExternalWebcamAsync(ItemId item, bool newValue, CancellationToken e)
        {
            // A null _client makes this a silent no-op, the same as the other settings-manager
            // setters.
            _client?.SettingsManager.SetIsPrioritizeExternalWebcam(newValue); // Camera device setting - current running device.
            await Task.CompletedTask;
        }

        [CommoditySupport(typeof(Peripheral.IWebcamCommodity), CommodityOperation.SetValue, nameof(Peripheral.IWebcamCommodity.SelectedResolution))]
        public async Task SetSelectedResolutionAsync(ItemId item, byte[] newValue, CancellationToken e)
        {
            // The byte[] promised to contain a JSON object with values:
            // {
            //   "resolution": string formatted as %dx%d, i.e. "1920x1080",
            //   "fps": array of strings of size 1, i.e. ["60"]
            // }
            Tuple<Tuple<int,int>, int> value = ParseResolutionJson(newValue);

            // Parsing happens before the device lookup, so malformed input throws
            // ArgumentException even when no device is available.
            var webcam = DeviceAt(item);
            // If the device reports no supported resolutions, the request completes without
            // changing anything.
            if (webcam.SupportedResolutions is ISupportedResolutions supportedResolutions)
            {
                foreach (SupportedResolution res in supportedResolutions.Resolutions)
                {
                    // For example, "1920x1080" with fps ["60"] matches only an entry with Width
                    // 1920 and Height 1080. Among its frame-rate models, only one with
                    // MaxFrameRate 60 is selected.
                    if (res.Width == value.Item1.Item1 && res.Height == value.Item1.Item2)
                    {
                        foreach(SupportedFps fpsModel in res.FpsModels)
                        {
                            // The comparison is exact, and no nearest rate is chosen. Every
                            // matching pair triggers a call, so if more than one entry matches,
                            // the last call made is the final selection.
                            if (fpsModel.MaxFrameRate == value.Item2)
                            {
                                // The selection is passed by the resolution's Id and the
                                // frame-rate model's Guid, not by the numeric values.
                                webcam.SetCurrentSelectedResolution(res.Id, fpsModel.Guid);
                            }
                        }
                    }
                }
            }

            // A request that matches no resolution and frame rate still completes normally, with
            // no error.
            await Task.CompletedTask;
        }

        /// <summary>
        /// Returns ((width, height), fps). For the documented input, that is ((1920, 1080), 60).
        /// </summary>
        private Tuple<Tuple<int,int>, int> ParseResolutionJson(byte[] newValue)
        {
            // System.Text.Json throws JsonException on malformed bytes. A null result only arises
            // when the payload is the JSON literal null.
            var jsonValue = JsonSerializer.Deserialize<WebcamResolutionDTO>(newValue);
            if (jsonValue == null)
            {
                throw new ArgumentException("invalid json");
            }

            // Both fields must be present. Missing keys leave them null and end here.
            if (jsonValue.Resolution == null || jsonValue.FPS == null)
            {
                throw new ArgumentException("json is missing elements");
            }

            return new Tuple<Tuple<int, int>, int>(
                ParseResolution(jsonValue.Resolution), ParseFPS(jsonValue.FPS));
        }

        /// <summary>
        /// Splits on lowercase 'x' only, so "1920X1080" yields one part and fails the count check.
        /// "1920x1080x2" yields three parts and fails too.
        /// </summary>
        private Tuple<int,int> ParseResolution(string s)
        {
            string[] stringValues = s.Split('x');
            if (stringValues.Length != 2)
            {
                throw new ArgumentException("incorrect resolution format");
            }
            // Width and height are only required to parse as int. Zero or negative values pass
            // this method.
            if (!int.TryParse(stringValues[0], out var width) ||
                !int.TryParse(stringValues[1], out var height))
            {
                throw new ArgumentException("resolution width/height are not integers");
            }
            return new Tuple<int, int>(
                width, height);
        }

        /// <summary>
        /// Requires a list of exactly one element. For ["60"], this returns 60, while [] or
        /// ["30","60"] throw.
        /// </summary>
        private int ParseFPS(System.Collections.Generic.IList<string> list)
        {
            // This uses LINQ Count() over the list, which gives the same number as its Count
            // property.
            if (list.Count() != 1)
            {
                throw new ArgumentException("incorrect fps count");
            }
            if (!int.TryParse(list[0], out var fps))
            {
                throw new ArgumentException("fps is not an integer");
            }
            return fps;
        }
        #endregion

        #region Preset Commodity apis
        /// <summary>
        /// AllowConcurrentCalls lets these getters run alongside other calls. The result is a JSON
        /// array serialized from the profile's preset list.
        /// </summary>
        [CommoditySupport(typeof(Peripheral.IWebcamCommodity), CommodityOperation.Get, nameof(Peripheral.IWebcamCommodity.PredefinedPresets), AllowConcurrentCalls = true)]
        public Task<JArray> GetPredefinedPresetsAsync(ItemId item, CancellationToken e)
        {
            // When the device has no profile or no predefined list, an empty array is returned
            // instead of null.
            return Task.FromResult(JArray.FromObject(DeviceAt(item).DeviceProfile?.PredefinedPresets ?? new System.Collections.Generic.List<IWebcamPreset>()));
        }

        [CommoditySupport(typeof(Peripheral.IWebcamCommodity), CommodityOperation.Get, nameof(Peripheral.IWebcamCommodity.CustomPresets), AllowConcurrentCalls = true)]
        public Task<JArray> GetCustomPresetsAsync(ItemId item, CancellationToken e)
        {
            // Same fallback as the predefined presets: a missing profile or list yields an empty
            // array.
            return Task.FromResult(JArray.FromObject(DeviceAt(item).DeviceProfile?.CustomPresets ?? new System.Collections.Generic.List<IWebcamPreset>()));
        }

        [CommoditySupport(typeof(Peripheral.IWebcamCommodity), CommodityOperation.Get, nameof(Peripheral.IWebcamCommodity.CurrentSelectedPresetId), AllowConcurrentCalls = true)]
        public Task<string> GetCurrentSelectedPresetIdAsync(ItemId item, CancellationToken e)
        {
            // An empty string stands for "no profile" here. Callers cannot tell that apart from a
            // preset whose id is empty.
            return Task.FromResult(DeviceAt(item).DeviceProfile?.CurrentSelectedPresetId ?? "");
        }

        [CommoditySupport(typeof(Peripheral.IWebcamCommodity), CommodityOperation.Get, nameof(Peripheral.IWebcamCommodity.CreateCustomPreset), AllowConcurrentCalls = true)]
        public Task<string> GetCreateCustomPresetAsync(ItemId item, CancellationToken e)
        {
            // Despite being registered as a Get, each read calls CreateCustomPreset on the profile
            // and returns its string result, or "" when there is no profile.
            return Task.FromResult(DeviceAt(item).DeviceProfile?.CreateCustomPreset() ?? "");
        }

        [CommoditySupport(typeof(Peripheral.IWebcamCommodity), CommodityOperation.SetValue, nameof(Peripheral.IWebcamCommodity.CurrentSelectedPresetId))]
        public async Task SetCurrentSelectedPresetId(ItemId item, string newValue, CancellationToken e)
        {
            // Changing the selection redirects every later preset-backed setter in this file,
            // because SetWebcamPresetProperties targets the current selection.
            DeviceAt(item).DeviceProfile?.SetCurrentSelectedPresetId(newValue);
            await Task.CompletedTask;
        }

        [CommoditySupport(typeof(Peripheral.IWebcamCommodity), CommodityOperation.SetValue, nameof(Peripheral.IWebcamCommodity.DeleteCustomPreset))]
        public async Task SetDeleteCustomPreset(ItemId item, string newValue, CancellationToken e)
        {
            // The string is handed to the profile as received. With no profile, nothing happens.
            DeviceAt(item).DeviceProfile?.DeleteCustomPreset(newValue);
            await Task.CompletedTask;
        }

        [CommoditySupport(typeof(Peripheral.IWebcamCommodity), CommodityOperation.SetValue, nameof(Peripheral.IWebcamCommodity.CustomPresetProperties))]
        public async Task SetCustomPresetProperties(ItemId item, string jsonData, CancellationToken e)
        {
            // The incoming string must deserialize into a PresetPayload with an Id and a
            // Properties object. A JSON null payload skips the update entirely.
            var preset = JsonSerializer.Deserialize<PresetPayload>(jsonData);
            if (preset != null)
            {
                // Name and Description travel in the preset args. All other values, including
                // Priority, go into the nested properties object field by field.
                var p = new WebcamPresetArgs()
                {
                    Name = preset.Properties.Name,
                    Description = preset.Properties.Description,
                    Properties = new WebcamPresetPropertiesArgs()
                    {
                        Priority = preset.Properties.Priority,
                        IsFocusOn = preset.Properties.IsFocusOn,
                        Focus = preset.Properties.Focus,
                        Pan = preset.Properties.Pan,
                        Tilt = preset.Properties.Tilt,
                        Zoom = preset.Properties.Zoom,
                        Brightness = preset.Properties.Brightness,
                        Contrast = preset.Properties.Contrast,
                        AntiFlicker = preset.Properties.AntiFlicker,
                        Saturation = preset.Properties.Saturation,
                        Sharpness = preset.Properties.Sharpness,
                        IsAutoWhiteBalanceOn = preset.Properties.IsAutoWhiteBalanceOn,
                        AutoWhiteBalance = preset.Properties.AutoWhiteBalance,
                        IsAutoFramingOn = preset.Properties.IsAutoFramingOn,
                        AutoFramingSensitivity = preset.Properties.AutoFramingSensitivity,
                        AutoFramingFrameSize = preset.Properties.AutoFramingFrameSize,
                        IsAutoFramingTransitionOn = preset.Properties.IsAutoFramingTransitionOn,
                        FieldOfView = preset.Properties.FieldOfView,
                        IsHDROn = preset.Properties.IsHDROn,
                    },
                };

                // The update targets the preset named by the payload's Id, which need not be the
                // currently selected one.
                DeviceAt(item).DeviceProfile?.SetCustomPresetProperties(preset.Id, p);
            }
            await Task.CompletedTask;
        }
        #endregion
#pragma warning restore IDE0060

        /// <summary>
        /// Every item-based handler resolves its device through this helper. Before the device
        /// filter manager exists, it throws NotSupportedException rather than returning null.
        /// </summary>
        private ILogicalDeviceWebcam DeviceAt(Sdk.Common.Identifiers.ItemId item)
        {
            if (_deviceFilterManager == null)
            {
                throw new NotSupportedException("Client is not ready");
            }
            // The item is mapped to a device by the filter manager, and any failure to find one is
            // reported by that call.
            return _deviceFilterManager.DeviceAt<ILogicalDeviceWebcam>(item);
        }

        /// <summary>
        /// Broadcasts one event instance to every item yielded by ItemEnumerator. The same
        /// eventArgs object is shared by all items.
        /// </summary>
        private void InvokeEvent<TEventArgs>(string eventName, TEventArgs eventArgs)
            where TEventArgs : EventArgs
        {
            foreach (ItemId item in ItemEnumerator())
            {
                InvokeEvent(item, eventName, eventArgs);
            }
        }

        private void InvokeEvent<TEventArgs>(ItemId item, string eventName, TEventArgs eventArgs)
            where TEventArgs : EventArgs
        {
            // All routing to subscribers happens in _eventHandlers, keyed by item and event name.
            _eventHandlers.InvokeEvent(item, eventName, eventArgs);
        }

        /// <summary>
        /// Turns a device into an item before raising the event, so device-level callbacks reach
        /// the commodity's per-item subscribers.
        /// </summary>
        private void InvokeEvent<TEventArgs>(IDevice device, string eventName, TEventArgs eventArgs)
            where TEventArgs : EventArgs
        {
            // While the filter manager is unset, the event is dropped silently.
            if (_deviceFilterManager != null)
            {
                try
                {
                    // The item id combines PeripheralItem with the device's index in the filter
                    // manager. Handlers therefore see the same numbering that DeviceAt resolves.
                    ItemId item = new PeripheralItemId(PeripheralItem, _deviceFilterManager.DeviceIndex(device.Id)).ToItemId();
                    InvokeEvent(item, eventName, eventArgs);
                }
                catch (NotSupportedException e)
                {
                    _log.Error($"Failed to invoke device event: {e.Message}");
                }
            }
        }

        /// <summary>
        /// Shared by every preset-backed setter. It wraps a partial properties object in preset
        /// args that carry no Name or Description.
        /// </summary>
        private void SetWebcamPresetProperties(Sdk.Common.Identifiers.ItemId item, WebcamPresetPropertiesArgs properties)
        {
            IDeviceProfileWebcam? profile = DeviceAt(item).DeviceProfile;
            if (profile != null)
            {
                // The write goes to whichever preset id is current at the time of the call.
                // Selecting a different preset first changes which preset receives the value.
                profile.SetCustomPresetProperties(
                    profile.CurrentSelectedPresetId,
                    new WebcamPresetArgs
                    {
                        Properties = properties
                    }
                );
            }
        }
    }
}
