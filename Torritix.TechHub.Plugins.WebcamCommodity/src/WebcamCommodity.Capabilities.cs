namespace Torritix.TechHub.Plugins
{
    using System.Collections.Generic;
    using System.Linq;
    using System.Text.Json;
    using System.Threading;
    using System.Threading.Tasks;

    using Torritix.TechHub.Commodity.Peripheral;
    using Torritix.TechHub.Common.PluginInterfaces.Commodity;
    using Torritix.TechHub.Common.Attributes;
    using Torritix.TechHub.Common.Utilities;
    using Torritix.TechHub.Common.Utilities.BaseClasses;
    using Torritix.TechHub.Sdk.Common.Identifiers;

    /// <summary>
    /// Webcam Peripheral Commodity Plugin
    /// </summary>
    public partial class WebcamCommodity : BaseCommoditySupportPlugin
    {
        /// <summary>
        /// Gets the copy of the <see cref="WebcamPeripheral.FOVValues"/>
        /// </summary>
        /// <param name="item">Commodity ID</param>
        /// <param name="e">Event Token</param>
        /// <returns>FOV values</returns>
        [CommoditySupport(typeof(IWebcamCommodity), CommodityOperation.Get, "FOVValues", AllowConcurrentCalls = true)]
        public Task<string[]> GetFOVValuesAsync(ItemId item, CancellationToken e)
        {
            // The array is handed back exactly as DeviceAt(item).FOVValues yields it; no copy is
            // made in this method. A caller that writes into the returned array therefore writes
            // into whatever that property exposes. The value is read synchronously and wrapped
            // with Task.FromResult, so the task is already complete when it is returned, and the
            // cancellation token is never checked.
            return Task.FromResult(DeviceAt(item).FOVValues);
        }

        /// <summary>
        /// Gets the copy of the <see cref="WebcamPeripheral.SupportedResolutions"/>
        /// </summary>
        /// <param name="item">Commodity ID</param>
        /// <param name="e">Event Token</param>
        /// <returns>JsonSerializedList</returns>
        [CommoditySupport(typeof(IWebcamCommodity), CommodityOperation.Get, "SupportedResolutions", AllowConcurrentCalls = true)]
        public Task<byte[]> GetSupportedResolutionsAsync(ItemId item, CancellationToken e)
        {
            // A missing SupportedResolutions or a missing Resolutions list both fall through to
            // the empty list, so the caller always gets a valid JSON array and never a JSON null.
            // With no resolutions the payload is the two bytes of "[]". Each entry is wrapped in a
            // WebcamResolutionDTO first, so the JSON shape follows that DTO's public properties,
            // not the peripheral's own resolution type. ToList runs the projection before
            // serialization begins. Default serializer options apply: property names keep their C#
            // casing and the output is not indented. The bytes are UTF-8, so the reader must
            // decode them as UTF-8 before parsing.
            return Task.FromResult(JsonSerializer.SerializeToUtf8Bytes(
                DeviceAt(item).SupportedResolutions?.Resolutions?.Select(o => new WebcamResolutionDTO(o))?.ToList() ?? new List<WebcamResolutionDTO>()));
        }

        /// <summary>
        /// Gets value of <see cref="WebcamPeripheral.IsAllSupportedResolutionsFound"/>
        /// </summary>
        /// <param name="item">Commodity ID</param>
        /// <param name="e">Event Token</param>
        /// <returns>Property value</returns>
        [CommoditySupport(typeof(IWebcamCommodity), CommodityOperation.Get, "IsAllSupportedResolutionsFound", AllowConcurrentCalls = true)]
        public Task<bool> GetIsAllSupportedResolutionsFoundAsync(ItemId item, CancellationToken e)
        {
            // Like every getter in this class, this one reads the property once at call time and
            // returns that snapshot in a completed task. A later change on the device is not
            // reflected in a task that was already returned. Because the attribute sets
            // AllowConcurrentCalls, several of these reads may run at once against the same
            // device. This method adds no locking of its own.
            return Task.FromResult(DeviceAt(item).IsAllSupportedResolutionsFound);
        }

        /// <summary>
        /// Gets value of <see cref="WebcamPeripheral.IsWindowsHelloCapabilityVerified"/>
        /// </summary>
        /// <param name="item">Commodity ID</param>
        /// <param name="e">Event Token</param>
        /// <returns>Property value</returns>
        [CommoditySupport(typeof(IWebcamCommodity), CommodityOperation.Get, "IsWindowsHelloCapabilityVerified", AllowConcurrentCalls = true)]
        public Task<bool> GetIsWindowsHelloCapabilityVerifiedAsync(ItemId item, CancellationToken e)
        {
            // This flag and IsWindowsHelloSupported are read from two separate properties. They
            // are exposed under separate operation names, so a client that needs both must make
            // two calls.
            return Task.FromResult(DeviceAt(item).IsWindowsHelloCapabilityVerified);
        }

        /// <summary>
        /// Gets value of <see cref="WebcamPeripheral.SupportedFeatures"/>
        /// </summary>
        /// <param name="item">Commodity ID</param>
        /// <param name="e">Event Token</param>
        /// <returns>Property value</returns>
        [CommoditySupport(typeof(IWebcamCommodity), CommodityOperation.Get, "SupportedFeatures", AllowConcurrentCalls = true)]
        public Task<int> GetSupportedFeaturesAsync(ItemId item, CancellationToken e)
        {
            // SupportedFeatures is passed through as a raw int with no translation here. Any
            // meaning given to its bits or values comes from WebcamPeripheral, not from this
            // plugin.
            return Task.FromResult(DeviceAt(item).SupportedFeatures);
        }

        /// <summary>
        /// Gets value of <see cref="WebcamPeripheral.CurrentFeatures"/>
        /// </summary>
        /// <param name="item">Commodity ID</param>
        /// <param name="e">Event Token</param>
        /// <returns>Property value</returns>
        [CommoditySupport(typeof(IWebcamCommodity), CommodityOperation.Get, "CurrentFeatures", AllowConcurrentCalls = true)]
        public Task<int> GetCurrentFeaturesAsync(ItemId item, CancellationToken e)
        {
            // CurrentFeatures is also returned as a raw int and is read separately from
            // SupportedFeatures. The two values may therefore come from different moments if the
            // device changes between the calls.
            return Task.FromResult(DeviceAt(item).CurrentFeatures);
        }
        
        /// <summary>
        /// Gets value of <see cref="WebcamPeripheral.IsMicEnumerationSupported"/>
        /// </summary>
        /// <param name="item">Commodity ID</param>
        /// <param name="e">Event Token</param>
        /// <returns>Property value</returns>
        [CommoditySupport(typeof(IWebcamCommodity), CommodityOperation.Get, "IsMicEnumerationSupported", AllowConcurrentCalls = true)]
        public Task<bool> GetIsMicEnumerationSupportedAsync(ItemId item, CancellationToken e)
        {
            // The value is returned unchanged from the peripheral, and the token e is ignored.
            return Task.FromResult(DeviceAt(item).IsMicEnumerationSupported);
        }

        /// <summary>
        /// Gets value of <see cref="WebcamPeripheral.IsWindowsHelloSupported"/>
        /// </summary>
        /// <param name="item">Commodity ID</param>
        /// <param name="e">Event Token</param>
        /// <returns>Property value</returns>
        [CommoditySupport(typeof(IWebcamCommodity), CommodityOperation.Get, "IsWindowsHelloSupported", AllowConcurrentCalls = true)]
        public Task<bool> GetIsWindowsHelloSupportedAsync(ItemId item, CancellationToken e)
        {
            return Task.FromResult(DeviceAt(item).IsWindowsHelloSupported);
        }

        /// <summary>
        /// Gets value of <see cref="WebcamPeripheral.IsPropertyFOVSupported"/>
        /// </summary>
        /// <param name="item">Commodity ID</param>
        /// <param name="e">Event Token</param>
        /// <returns>Property value</returns>
        [CommoditySupport(typeof(IWebcamCommodity), CommodityOperation.Get, "IsPropertyFOVSupported", AllowConcurrentCalls = true)]
        public Task<bool> GetIsPropertyFOVSupportedAsync(ItemId item, CancellationToken e)
        {
            // The operation name string in the attribute must match the name the client asks for.
            // Renaming the method does not change how it is reached, but renaming the string does.
            return Task.FromResult(DeviceAt(item).IsPropertyFOVSupported);
        }

        /// <summary>
        /// Gets copy of <see cref="WebcamPeripheral.IsPropertyAutoFramingSupported"/>
        /// </summary>
        /// <param name="item">Commodity ID</param>
        /// <param name="e">Event Token</param>
        /// <returns>Property value</returns>
        [CommoditySupport(typeof(IWebcamCommodity), CommodityOperation.Get, "IsPropertyAutoFramingSupported", AllowConcurrentCalls = true)]
        public Task<bool> GetIsPropertyAutoFramingSupportedAsync(ItemId item, CancellationToken e)
        {
            // The three auto-framing flags (framing, transition, sensitivity and size) are
            // separate reads. A true here says nothing about the other two flags.
            return Task.FromResult(DeviceAt(item).IsPropertyAutoFramingSupported);
        }

        /// <summary>
        /// Gets copy of <see cref="WebcamPeripheral.IsPropertyAutoFramingTransitionSupported"/>
        /// </summary>
        /// <param name="item">Commodity ID</param>
        /// <param name="e">Event Token</param>
        /// <returns>Property value</returns>
        [CommoditySupport(typeof(IWebcamCommodity), CommodityOperation.Get, "IsPropertyAutoFramingTransitionSupported", AllowConcurrentCalls = true)]
        public Task<bool> GetIsPropertyAutoFramingTransitionSupportedAsync(ItemId item, CancellationToken e)
        {
            return Task.FromResult(DeviceAt(item).IsPropertyAutoFramingTransitionSupported);
        }

        /// <summary>
        /// Gets copy of <see cref="WebcamPeripheral.IsPropertyAutoFramingSensitivitySupported"/>
        /// </summary>
        /// <param name="item">Commodity ID</param>
        /// <param name="e">Event Token</param>
        /// <returns>Property value</returns>
        [CommoditySupport(typeof(IWebcamCommodity), CommodityOperation.Get, "IsPropertyAutoFramingSensitivitySupported", AllowConcurrentCalls = true)]
        public Task<bool> GetIsPropertyAutoFramingSensitivitySupportedAsync(ItemId item, CancellationToken e)
        {
            return Task.FromResult(DeviceAt(item).IsPropertyAutoFramingSensitivitySupported);
        }

        /// <summary>
        /// Gets copy of <see cref="WebcamPeripheral.IsPropertyAutoFramingSizeSupported"/>
        /// </summary>
        /// <param name="item">Commodity ID</param>
        /// <param name="e">Event Token</param>
        /// <returns>Property value</returns>
        [CommoditySupport(typeof(IWebcamCommodity), CommodityOperation.Get, "IsPropertyAutoFramingSizeSupported", AllowConcurrentCalls = true)]
        public Task<bool> GetIsPropertyAutoFramingSizeSupportedAsync(ItemId item, CancellationToken e)
        {
            return Task.FromResult(DeviceAt(item).IsPropertyAutoFramingSizeSupported);
        }

        /// <summary>
        /// Gets copy of <see cref="WebcamPeripheral.IsPropertyZoomSupported"/>
        /// </summary>
        /// <param name="item">Commodity ID</param>
        /// <param name="e">Event Token</param>
        /// <returns>Property value</returns>
        [CommoditySupport(typeof(IWebcamCommodity), CommodityOperation.Get, "IsPropertyZoomSupported", AllowConcurrentCalls = true)]
        public Task<bool> GetIsPropertyZoomSupportedAsync(ItemId item, CancellationToken e)
        {
            // The zoom range getters below only return numbers. Nothing here checks this flag
            // first, so a client should look at it before trusting ZoomMin, ZoomMax and
            // ZoomSteppingDelta.
            return Task.FromResult(DeviceAt(item).IsPropertyZoomSupported);
        }

        /// <summary>
        /// Gets copy of <see cref="WebcamPeripheral.IsPropertyFocusSupported"/>
        /// </summary>
        /// <param name="item">Commodity ID</param>
        /// <param name="e">Event Token</param>
        /// <returns>Property value</returns>
        [CommoditySupport(typeof(IWebcamCommodity), CommodityOperation.Get, "IsPropertyFocusSupported", AllowConcurrentCalls = true)]
        public Task<bool> GetIsPropertyFocusSupportedAsync(ItemId item, CancellationToken e)
        {
            // The same applies to the focus range getters: they do not consult this flag.
            return Task.FromResult(DeviceAt(item).IsPropertyFocusSupported);
        }

        /// <summary>
        /// Gets copy of <see cref="WebcamPeripheral.IsPropertyPrioritySupported"/>
        /// </summary>
        /// <param name="item">Commodity ID</param>
        /// <param name="e">Event Token</param>
        /// <returns>Property value</returns>
        [CommoditySupport(typeof(IWebcamCommodity), CommodityOperation.Get, "IsPropertyPrioritySupported", AllowConcurrentCalls = true)]
        public Task<bool> GetIsPropertyPrioritySupportedAsync(ItemId item, CancellationToken e)
        {
            return Task.FromResult(DeviceAt(item).IsPropertyPrioritySupported);
        }

        /// <summary>
        /// Gets copy of <see cref="WebcamPeripheral.IsPropertyHDRSupported"/>
        /// </summary>
        /// <param name="item">Commodity ID</param>
        /// <param name="e">Event Token</param>
        /// <returns>Property value</returns>
        [CommoditySupport(typeof(IWebcamCommodity), CommodityOperation.Get, "IsPropertyHDRSupported", AllowConcurrentCalls = true)]
        public Task<bool> GetIsPropertyHDRSupportedAsync(ItemId item, CancellationToken e)
        {
            return Task.FromResult(DeviceAt(item).IsPropertyHDRSupported);
        }

        /// <summary>
        /// Gets copy of <see cref="WebcamPeripheral.IsPropertyWhiteBalanceSupported"/>
        /// </summary>
        /// <param name="item">Commodity ID</param>
        /// <param name="e">Event Token</param>
        /// <returns>Property value</returns>
        [CommoditySupport(typeof(IWebcamCommodity), CommodityOperation.Get, "IsPropertyWhiteBalanceSupported", AllowConcurrentCalls = true)]
        public Task<bool> GetIsPropertyWhiteBalanceSupportedAsync(ItemId item, CancellationToken e)
        {
            // The white balance range getters are likewise returned whether or not this flag is
            // true.
            return Task.FromResult(DeviceAt(item).IsPropertyWhiteBalanceSupported);
        }

        /// <summary>
        /// Gets copy of <see cref="WebcamPeripheral.IsPropertyBrightnessSupported"/>
        /// </summary>
        /// <param name="item">Commodity ID</param>
        /// <param name="e">Event Token</param>
        /// <returns>Property value</returns>
        [CommoditySupport(typeof(IWebcamCommodity), CommodityOperation.Get, "IsPropertyBrightnessSupported", AllowConcurrentCalls = true)]
        public Task<bool> GetIsPropertyBrightnessSupportedAsync(ItemId item, CancellationToken e)
        {
            return Task.FromResult(DeviceAt(item).IsPropertyBrightnessSupported);
        }

        /// <summary>
        /// Gets copy of <see cref="WebcamPeripheral.IsPropertySharpnessSupported"/>
        /// </summary>
        /// <param name="item">Commodity ID</param>
        /// <param name="e">Event Token</param>
        /// <returns>Property value</returns>
        [CommoditySupport(typeof(IWebcamCommodity), CommodityOperation.Get, "IsPropertySharpnessSupported", AllowConcurrentCalls = true)]
        public Task<bool> GetIsPropertySharpnessSupportedAsync(ItemId item, CancellationToken e)
        {
            return Task.FromResult(DeviceAt(item).IsPropertySharpnessSupported);
        }

        /// <summary>
        /// Gets copy of <see cref="WebcamPeripheral.IsPropertyContrastSupported"/>
        /// </summary>
        /// <param name="item">Commodity ID</param>
        /// <param name="e">Event Token</param>
        /// <returns>Property value</returns>
        [CommoditySupport(typeof(IWebcamCommodity), CommodityOperation.Get, "IsPropertyContrastSupported", AllowConcurrentCalls = true)]
        public Task<bool> GetIsPropertyContrastSupportedAsync(ItemId item, CancellationToken e)
        {
            return Task.FromResult(DeviceAt(item).IsPropertyContrastSupported);
        }

        /// <summary>
        /// Gets copy of <see cref="WebcamPeripheral.IsPropertySaturationSupported"/>
        /// </summary>
        /// <param name="item">Commodity ID</param>
        /// <param name="e">Event Token</param>
        /// <returns>Property value</returns>
        [CommoditySupport(typeof(IWebcamCommodity), CommodityOperation.Get, "IsPropertySaturationSupported", AllowConcurrentCalls = true)]
        public Task<bool> GetIsPropertySaturationSupportedAsync(ItemId item, CancellationToken e)
        {
            return Task.FromResult(DeviceAt(item).IsPropertySaturationSupported);
        }

        /// <summary>
        /// Gets copy of <see cref="WebcamPeripheral.IsPropertyAntiFlickerSupported"/>
        /// </summary>
        /// <param name="item">Commodity ID</param>
        /// <param name="e">Event Token</param>
        /// <returns>Property value</returns>
        [CommoditySupport(typeof(IWebcamCommodity), CommodityOperation.Get, "IsPropertyAntiFlickerSupported", AllowConcurrentCalls = true)]
        public Task<bool> GetIsPropertyAntiFlickerSupportedAsync(ItemId item, CancellationToken e)
        {
            return Task.FromResult(DeviceAt(item).IsPropertyAntiFlickerSupported);
        }

        /// <summary>
        /// Gets copy of <see cref="WebcamPeripheral.IsPropertyTiltSupported"/>
        /// </summary>
        /// <param name="item">Commodity ID</param>
        /// <param name="e">Event Token</param>
        /// <returns>Property value</returns>
        [CommoditySupport(typeof(IWebcamCommodity), CommodityOperation.Get, "IsPropertyTiltSupported", AllowConcurrentCalls = true)]
        public Task<bool> GetIsPropertyTiltSupportedAsync(ItemId item, CancellationToken e)
        {
            return Task.FromResult(DeviceAt(item).IsPropertyTiltSupported);
        }

        /// <summary>
        /// Gets copy of <see cref="WebcamPeripheral.IsPropertyPanSupported"/>
        /// </summary>
        /// <param name="item">Commodity ID</param>
        /// <param name="e">Event Token</param>
        /// <returns>Property value</returns>
        [CommoditySupport(typeof(IWebcamCommodity), CommodityOperation.Get, "IsPropertyPanSupported", AllowConcurrentCalls = true)]
        public Task<bool> GetIsPropertyPanSupportedAsync(ItemId item, CancellationToken e)
        {
            return Task.FromResult(DeviceAt(item).IsPropertyPanSupported);
        }

        /// <summary>
        /// Gets copy of <see cref="WebcamPeripheral.IsPropertyBgBlurSupported"/>
        /// </summary>
        /// <param name="item">Commodity ID</param>
        /// <param name="e">Event Token</param>
        /// <returns>Property value</returns>
        [CommoditySupport(typeof(IWebcamCommodity), CommodityOperation.Get, "IsPropertyBgBlurSupported", AllowConcurrentCalls = true)]
        public Task<bool> GetIsPropertyBgBlurSupportedAsync(ItemId item, CancellationToken e)
        {
            return Task.FromResult(DeviceAt(item).IsPropertyBgBlurSupported);
        }

        /// <summary>
        /// Gets copy of <see cref="WebcamPeripheral.ZoomMin"/>
        /// </summary>
        /// <param name="item">Commodity ID</param>
        /// <param name="e">Event Token</param>
        /// <returns>Property value</returns>
        [CommoditySupport(typeof(IWebcamCommodity), CommodityOperation.Get, "ZoomMin", AllowConcurrentCalls = true)]
        public Task<int> GetZoomMinAsync(ItemId item, CancellationToken e)
        {
            // Min, Max and SteppingDelta are three independent reads, not one atomic snapshot.
            // Nothing in this class checks that Min is no greater than Max or that the delta is
            // positive. Those values come straight from the peripheral.
            return Task.FromResult(DeviceAt(item).ZoomMin);
        }

        /// <summary>
        /// Gets copy of <see cref="WebcamPeripheral.ZoomMax"/>
        /// </summary>
        /// <param name="item">Commodity ID</param>
        /// <param name="e">Event Token</param>
        /// <returns>Property value</returns>
        [CommoditySupport(typeof(IWebcamCommodity), CommodityOperation.Get, "ZoomMax", AllowConcurrentCalls = true)]
        public Task<int> GetZoomMaxAsync(ItemId item, CancellationToken e)
        {
            // This value is not checked against ZoomMin here.
            return Task.FromResult(DeviceAt(item).ZoomMax);
        }

        /// <summary>
        /// Gets copy of <see cref="WebcamPeripheral.ZoomSteppingDelta"/>
        /// </summary>
        /// <param name="item">Commodity ID</param>
        /// <param name="e">Event Token</param>
        /// <returns>Property value</returns>
        [CommoditySupport(typeof(IWebcamCommodity), CommodityOperation.Get, "ZoomSteppingDelta", AllowConcurrentCalls = true)]
        public Task<int> GetZoomSteppingDeltaAsync(ItemId item, CancellationToken e)
        {
            // This value is returned as an int exactly as stored. A zero or negative value is not
            // caught by this plugin.
            return Task.FromResult(DeviceAt(item).ZoomSteppingDelta);
        }

        /// <summary>
        /// Gets copy of <see cref="WebcamPeripheral.FocusMin"/>
        /// </summary>
        /// <param name="item">Commodity ID</param>
        /// <param name="e">Event Token</param>
        /// <returns>Property value</returns>
        [CommoditySupport(typeof(IWebcamCommodity), CommodityOperation.Get, "FocusMin", AllowConcurrentCalls = true)]
        public Task<int> GetFocusMinAsync(ItemId item, CancellationToken e)
        {
            // The focus range follows the same rules as zoom: separate reads with no
            // cross-checking between them.
            return Task.FromResult(DeviceAt(item).FocusMin);
        }

        /// <summary>
        /// Gets copy of <see cref="WebcamPeripheral.FocusMax"/>
        /// </summary>
        /// <param name="item">Commodity ID</param>
        /// <param name="e">Event Token</param>
        /// <returns>Property value</returns>
        [CommoditySupport(typeof(IWebcamCommodity), CommodityOperation.Get, "FocusMax", AllowConcurrentCalls = true)]
        public Task<int> GetFocusMaxAsync(ItemId item, CancellationToken e)
        {
            return Task.FromResult(DeviceAt(item).FocusMax);
        }

        /// <summary>
        /// Gets copy of <see cref="WebcamPeripheral.FocusSteppingDelta"/>
        /// </summary>
        /// <param name="item">Commodity ID</param>
        /// <param name="e">Event Token</param>
        /// <returns>Property value</returns>
        [CommoditySupport(typeof(IWebcamCommodity), CommodityOperation.Get, "FocusSteppingDelta", AllowConcurrentCalls = true)]
        public Task<int> GetFocusSteppingDeltaAsync(ItemId item, CancellationToken e)
        {
            return Task.FromResult(DeviceAt(item).FocusSteppingDelta);
        }

        /// <summary>
        /// Gets copy of <see cref="WebcamPeripheral.WhiteBalanceMin"/>
        /// </summary>
        /// <param name="item">Commodity ID</param>
        /// <param name="e">Event Token</param>
        /// <returns>Property value</returns>
        [CommoditySupport(typeof(IWebcamCommodity), CommodityOperation.Get, "WhiteBalanceMin", AllowConcurrentCalls = true)]
        public Task<int> GetWhiteBalanceMinAsync(ItemId item, CancellationToken e)
        {
            // The white balance bounds are passed through unchanged, and this method does not
            // convert them to any unit.
            return Task.FromResult(DeviceAt(item).WhiteBalanceMin);
        }

        /// <summary>
        /// Gets copy of <see cref="WebcamPeripheral.WhiteBalanceMax"/>
        /// </summary>
        /// <param name="item">Commodity ID</param>
        /// <param name="e">Event Token</param>
        /// <returns>Property value</returns>
        [CommoditySupport(typeof(IWebcamCommodity), CommodityOperation.Get, "WhiteBalanceMax", AllowConcurrentCalls = true)]
        public Task<int> GetWhiteBalanceMaxAsync(ItemId item, CancellationToken e)
        {
            return Task.FromResult(DeviceAt(item).WhiteBalanceMax);
        }

        /// <summary>
        /// Gets copy of <see cref="WebcamPeripheral.WhiteBalanceSteppingDelta"/>
        /// </summary>
        /// <param name="item">Commodity ID</param>
        /// <param name="e">Event Token</param>
        /// <returns>Property value</returns>
        [CommoditySupport(typeof(IWebcamCommodity), CommodityOperation.Get, "WhiteBalanceSteppingDelta", AllowConcurrentCalls = true)]
        public Task<int> GetWhiteBalanceSteppingDeltaAsync(ItemId item, CancellationToken e)
        {
            return Task.FromResult(DeviceAt(item).WhiteBalanceSteppingDelta);
        }


        /// <summary>
        /// Gets copy of <see cref="WebcamPeripheral.BrightnessMin"/>
        /// </summary>
        /// <param name="item">Commodity ID</param>
        /// <param name="e">Event Token</param>
        /// <returns>Property value</returns>
        [CommoditySupport(typeof(IWebcamCommodity), CommodityOperation.Get, "BrightnessMin", AllowConcurrentCalls = true)]
        public Task<int> GetBrightnessMinAsync(ItemId item, CancellationToken e)
        {
            // Brightness Min, Max and SteppingDelta are read independently, in the same way as the
            // other ranges.
            return Task.FromResult(DeviceAt(item).BrightnessMin);
        }

        /// <summary>
        /// Gets copy of <see cref="WebcamPeripheral.BrightnessMax"/>
        /// </summary>
        /// <param name="item">Commodity ID</param>
        /// <param name="e">Event Token</param>
        /// <returns>Property value</returns>
        [CommoditySupport(typeof(IWebcamCommodity), CommodityOperation.Get, "BrightnessMax", AllowConcurrentCalls = true)]
        public Task<int> GetBrightnessMaxAsync(ItemId item, CancellationToken e)
        {
            return Task.FromResult(DeviceAt(item).BrightnessMax);
        }

        /// <summary>
        /// Gets copy of <see cref="WebcamPeripheral.BrightnessSteppingDelta"/>
        /// </summary>
        /// <param name="item">Commodity ID</param>
        /// <param name="e">Event Token</param>
        /// <returns>Property value</returns>
        [CommoditySupport(typeof(IWebcamCommodity), CommodityOperation.Get, "BrightnessSteppingDelta", AllowConcurrentCalls = true)]
        public Task<int> GetBrightnessSteppingDeltaAsync(ItemId item, CancellationToken e)
        {
            return Task.FromResult(DeviceAt(item).BrightnessSteppingDelta);
        }

        /// <summary>
        /// Gets copy of <see cref="WebcamPeripheral.SharpnessMin"/>
        /// </summary>
        /// <param name="item">Commodity ID</param>
        /// <param name="e">Event Token</param>
        /// <returns>Property value</returns>
        [CommoditySupport(typeof(IWebcamCommodity), CommodityOperation.Get, "SharpnessMin", AllowConcurrentCalls = true)]
        public Task<int> GetSharpnessMinAsync(ItemId item, CancellationToken e)
        {
            // The sharpness bounds are returned raw from the peripheral, and the cancellation
            // token is not observed.
            return Task.FromResult(DeviceAt(item).SharpnessMin);
        }

        /// <summary>
        /// Gets copy of <see cref="WebcamPeripheral.SharpnessMax"/>
        /// </summary>
        /// <param name="item">Commodity ID</param>
        /// <param name="e">Event Token</param>
        /// <returns>Property value</returns>
        [CommoditySupport(typeof(IWebcamCommodity), CommodityOperation.Get, "SharpnessMax", AllowConcurrentCalls = true)]
        public Task<int> GetSharpnessMaxAsync(ItemId item, CancellationToken e)
        {
            return Task.FromResult(DeviceAt(item).SharpnessMax);
        }

        /// <summary>
        /// Gets copy of <see cref="WebcamPeripheral.SharpnessSteppingDelta"/>
        /// </summary>
        /// <param name="item">Commodity ID</param>
        /// <param name="e">Event Token</param>
        /// <returns>Property value</returns>
        [CommoditySupport(typeof(IWebcamCommodity), CommodityOperation.Get, "SharpnessSteppingDelta", AllowConcurrentCalls = true)]
        public Task<int> GetSharpnessSteppingDeltaAsync(ItemId item, CancellationToken e)
        {
            return Task.FromResult(DeviceAt(item).SharpnessSteppingDelta);
        }

        /// <summary>
        /// Gets copy of <see cref="WebcamPeripheral.ContrastMin"/>
        /// </summary>
        /// <param name="item">Commodity ID</param>
        /// <param name="e">Event Token</param>
        /// <returns>Property value</returns>
        [CommoditySupport(typeof(IWebcamCommodity), CommodityOperation.Get, "ContrastMin", AllowConcurrentCalls = true)]
        public Task<int> GetContrastMinAsync(ItemId item, CancellationToken e)
        {
            // The contrast bounds are returned raw, with no check of their order.
            return Task.FromResult(DeviceAt(item).ContrastMin);
        }

        /// <summary>
        /// Gets copy of <see cref="WebcamPeripheral.ContrastMax"/>
        /// </summary>
        /// <param name="item">Commodity ID</param>
        /// <param name="e">Event Token</param>
        /// <returns>Property value</returns>
        [CommoditySupport(typeof(IWebcamCommodity), CommodityOperation.Get, "ContrastMax", AllowConcurrentCalls = true)]
        public Task<int> GetContrastMaxAsync(ItemId item, CancellationToken e)
        {
            return Task.FromResult(DeviceAt(item).ContrastMax);
        }

        /// <summary>
        /// Gets copy of <see cref="WebcamPeripheral.ContrastSteppingDelta"/>
        /// </summary>
        /// <param name="item">Commodity ID</param>
        /// <param name="e">Event Token</param>
        /// <returns>Property value</returns>
        [CommoditySupport(typeof(IWebcamCommodity), CommodityOperation.Get, "ContrastSteppingDelta", AllowConcurrentCalls = true)]
        public Task<int> GetContrastSteppingDeltaAsync(ItemId item, CancellationToken e)
        {
            return Task.FromResult(DeviceAt(item).ContrastSteppingDelta);
        }

        /// <summary>
        /// Gets copy of <see cref="WebcamPeripheral.SaturationMin"/>
        /// </summary>
        /// <param name="item">Commodity ID</param>
        /// <param name="e">Event Token</param>
        /// <returns>Property value</returns>
        [CommoditySupport(typeof(IWebcamCommodity), CommodityOperation.Get, "SaturationMin", AllowConcurrentCalls = true)]
        public Task<int> GetSaturationMinAsync(ItemId item, CancellationToken e)
        {
            // Saturation is handled in the same way, as a plain int read from DeviceAt(item) at
            // call time.
            return Task.FromResult(DeviceAt(item).SaturationMin);
        }
    }
}
