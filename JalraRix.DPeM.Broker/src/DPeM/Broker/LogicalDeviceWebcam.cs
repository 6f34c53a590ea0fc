/*
 * Mirrors one webcam reached over COM as a managed object and keeps its property values in step
 * with the device. The constructor subscribes to the COM proxy's change events, then copies every
 * value from the proxy into local properties. After that each proxy event runs a handler that
 * updates the cached value and raises this object's own event only when the value really differs.
 * Supported resolutions and the selected resolution key come from the shared settings manager. The
 * device profile comes from the global app profile, either at construction or through a later
 * DeviceProfileAdded event. Dispose detaches from those shared sources.
 */
using JalraRix.DPeM.Broker.COM;
using System;
using System.Linq;
using System.Linq.Expressions;
using System.Runtime.InteropServices;
using LogModule = PelneVio.Common.Logger;

namespace JalraRix.DPeM.Broker
{
	/// <summary>
	/// With ClassInterfaceType.None and ComVisible, COM callers reach this object only through the
	/// interfaces it implements, not through a generated class interface.
	/// </summary>
	[ClassInterface(ClassInterfaceType.None)]
	[ComVisible(true)]
	internal class LogicalDeviceWebcam : LogicalDevice, ILogicalDeviceWebcam
	{
		/// <summary>
		/// Null until a profile for this plugin ID is found, either at construction or by the first
		/// matching DeviceProfileAdded event; once set, it is never replaced.
		/// </summary>
		public IDeviceProfileWebcam DeviceProfile { get; private set; }

		/// <summary>
		/// Raised only when the profile arrives later through the app profile, never for a profile
		/// found in the constructor.
		/// </summary>
		public event Action<IDeviceProfileWebcam> DeviceProfileAdded;

		/// <summary>
		/// Read once from the proxy; it is the key used to fetch supported resolutions and to
		/// filter SupportedResolutionsAdded events from the settings manager.
		/// </summary>
		public string DeviceSymbolicLink { get; private set; }

		public string ParentDevInstanceId { get; private set; }

		public string SerialNumber { get; private set; }

		public bool IsESISupported { get; private set; }

		public string[] FOVValues { get; private set; }

		/// <summary>
		/// Feature masks are copied once at construction; no proxy event updates them, so
		/// CurrentFeatures keeps its construction-time value for the life of this object.
		/// </summary>
		public int SupportedFeatures { get; private set; }

		public int CurrentFeatures { get; private set; }

		public bool IsMicEnumerationSupported { get; private set; }

		public bool IsMicEnumerationOn { get; private set; }

		public bool IsWindowsHelloSupported { get; private set; }

		public bool HasWindowsHelloPowerConstraint { get; private set; }

		/// <summary>
		/// Null until the settings manager has a resolution set for DeviceSymbolicLink. It is
		/// replaced wholesale with each non-empty set and only ever holds a SupportedResolutions
		/// instance.
		/// </summary>
		public ISupportedResolutions SupportedResolutions { get; private set; }

		/// <summary>
		/// Raised for non-empty sets arriving after construction; the set loaded in the constructor
		/// does not raise it.
		/// </summary>
		public event Action<ILogicalDeviceWebcam, ISupportedResolutions> SupportedResolutionsAdded;

		/// <summary>
		/// False by default; true once the settings manager reports that enumeration of resolutions
		/// is complete for this device.
		/// </summary>
		public bool IsAllSupportedResolutionsFound { get; private set; }

		/// <summary>
		/// Derived from HasWindowsHelloPowerConstraint and IsAllSupportedResolutionsFound. It stays
		/// false after construction if no resolution set was stored yet, even without a constraint,
		/// until a matching SupportedResolutionsAdded event recomputes it.
		/// </summary>
		public bool IsWindowsHelloCapabilityVerified { get; private set; }

		public bool IsPropertyFOVSupported { get; private set; }

		public bool IsPropertyAutoFramingSupported { get; private set; }

		public bool IsPropertyAutoFramingTransitionSupported { get; private set; }

		public bool IsPropertyAutoFramingSensitivitySupported { get; private set; }

		public bool IsPropertyAutoFramingSizeSupported { get; private set; }

		public bool IsPropertyZoomSupported { get; private set; }

		public bool IsPropertyFocusSupported { get; private set; }

		public bool IsPropertyPrioritySupported { get; private set; }

		public bool IsPropertyHDRSupported { get; private set; }

		public bool IsPropertyWhiteBalanceSupported { get; private set; }

		public bool IsPropertyBrightnessSupported { get; private set; }

		public bool IsPropertySharpnessSupported { get; private set; }

		public bool IsPropertyContrastSupported { get; private set; }

		public bool IsPropertySaturationSupported { get; private set; }

		public bool IsPropertyAntiFlickerSupported { get; private set; }

		public bool IsPropertyTiltSupported { get; private set; }

		public bool IsPropertyPanSupported { get; private set; }

		public bool IsPropertyBgBlurSupported { get; private set; }

		/// <summary>
		/// Range and step values are copied once at construction and have no change events, so they
		/// stay fixed while the live values below can move.
		/// </summary>
		public int ZoomMin { get; private set; }

		public int ZoomMax { get; private set; }

		public int ZoomSteppingDelta { get; private set; }

		public int FocusMin { get; private set; }

		public int FocusMax { get; private set; }

		public int FocusSteppingDelta { get; private set; }

		public int WhiteBalanceMin { get; private set; }

		public int WhiteBalanceMax { get; private set; }

		public int WhiteBalanceSteppingDelta { get; private set; }

		public int BrightnessMin { get; private set; }

		public int BrightnessMax { get; private set; }

		public int BrightnessSteppingDelta { get; private set; }

		public int SharpnessMin { get; private set; }

		public int SharpnessMax { get; private set; }

		public int SharpnessSteppingDelta { get; private set; }

		public int ContrastMin { get; private set; }

		public int ContrastMax { get; private set; }

		public int ContrastSteppingDelta { get; private set; }

		public int SaturationMin { get; private set; }

		public int SaturationMax { get; private set; }

		public int SaturationSteppingDelta { get; private set; }

		public int TiltMin { get; private set; }

		public int TiltMax { get; private set; }

		public int TiltSteppingDelta { get; private set; }

		public int PanMin { get; private set; }

		public int PanMax { get; private set; }

		public int PanSteppingDelta { get; private set; }

		/// <summary>
		/// Live values from here on are refreshed by the On...Changed handlers whenever the proxy
		/// reports a different value.
		/// </summary>
		public int Priority { get; private set; }

		public bool IsFocusOn { get; private set; }

		public int Focus { get; private set; }

		public int Pan { get; private set; }

		public int Tilt { get; private set; }

		public int Zoom { get; private set; }

		public int Brightness { get; private set; }

		public int Contrast { get; private set; }

		public int AntiFlicker { get; private set; }

		public int Saturation { get; private set; }

		public int Sharpness { get; private set; }

		public bool IsAutoWhiteBalanceOn { get; private set; }

		public int AutoWhiteBalance { get; private set; }

		public bool IsAutoFramingOn { get; private set; }

		public int AutoFramingSensitivity { get; private set; }

		public int AutoFramingFrameSize { get; private set; }

		public bool IsAutoFramingTransitionOn { get; private set; }

		public int FieldOfView { get; private set; }

		public bool IsHDROn { get; private set; }

		public int BgBlur { get; private set; }

		public bool IsBgBlurOn { get; private set; }

		/// <summary>
		/// Each change event fires after its property is updated, so a handler reading the property
		/// sees the new value; repeated identical values raise nothing.
		/// </summary>
		public event Action<ILogicalDeviceWebcam, bool> IsMicEnumerationOnChanged;

		public event Action<ILogicalDeviceWebcam, string> SerialNumberChanged;

		public event Action<ILogicalDeviceWebcam, int> PriorityChanged;

		public event Action<ILogicalDeviceWebcam, bool> IsFocusOnChanged;

		public event Action<ILogicalDeviceWebcam, int> FocusChanged;

		public event Action<ILogicalDeviceWebcam, int> PanChanged;

		public event Action<ILogicalDeviceWebcam, int> TiltChanged;

		public event Action<ILogicalDeviceWebcam, int> ZoomChanged;

		public event Action<ILogicalDeviceWebcam, int> BrightnessChanged;

		public event Action<ILogicalDeviceWebcam, int> ContrastChanged;

		public event Action<ILogicalDeviceWebcam, int> AntiFlickerChanged;

		public event Action<ILogicalDeviceWebcam, int> SaturationChanged;

		public event Action<ILogicalDeviceWebcam, int> SharpnessChanged;

		public event Action<ILogicalDeviceWebcam, bool> IsAutoWhiteBalanceOnChanged;

		public event Action<ILogicalDeviceWebcam, int> AutoWhiteBalanceChanged;

		public event Action<ILogicalDeviceWebcam, bool> IsAutoFramingOnChanged;

		public event Action<ILogicalDeviceWebcam, int> AutoFramingSensitivityChanged;

		public event Action<ILogicalDeviceWebcam, int> AutoFramingFrameSizeChanged;

		public event Action<ILogicalDeviceWebcam, bool> IsAutoFramingTransitionOnChanged;

		public event Action<ILogicalDeviceWebcam, int> FieldOfViewChanged;

		public event Action<ILogicalDeviceWebcam, bool> IsHDROnChanged;

		public event Action<ILogicalDeviceWebcam, int> BgBlurChanged;

		public event Action<ILogicalDeviceWebcam, bool> IsBgBlurOnChanged;

		/// <summary>
		/// Raised only from OnSupportedResolutionsAdded, when a new attribute set flips the
		/// completeness flag.
		/// </summary>
		public event Action<ILogicalDeviceWebcam, bool> IsAllSupportedResolutionsFoundChanged;

		public event Action<ILogicalDeviceWebcam, bool> IsWindowsHelloCapabilityVerifiedChanged;

		/// <summary>
		/// Global app profile, which may be null. The DeviceProfileAdded handler is attached to it
		/// only when it is non-null.
		/// </summary>
		AppProfile _appProfile;
		/// <summary>
		/// Proxy over the COM object from the base class. Every setter and property snapshot in
		/// this class goes through it.
		/// </summary>
		COM.ILogicalDeviceWebcam _comProxy;
		SettingsManager _settingsManager;
		/// <summary>
		/// Stored selection key in the form "resolutionId:fpsId", or "" when none usable was found.
		/// It changes only in the constructor and in OnDevicePluginSettingsChanged.
		/// </summary>
		string _resKey;

		public LogicalDeviceWebcam(DeviceManager deviceManager, PhysicalDevice physicalDevice, object comObject) : base(deviceManager, physicalDevice, comObject)
		{
			LogModule.LogDebug("LogicalDeviceWebcam enter");

			// Casts assume DeviceManager.Client is a Client and its SettingsManager is a
			// SettingsManager; a different implementation throws InvalidCastException here.
			var client = (Client)DeviceManager.Client;
			_appProfile = client.ProfileManager.GetAppProfile(AppProfile.GlobalProfileId);

			_comProxy = COMProxy<COM.ILogicalDeviceWebcam>.CreateProxy(new COM.LogicalDeviceWebcam(_comObject));
			_settingsManager = (SettingsManager)DeviceManager.Client.SettingsManager;

			// Handlers are attached before the values are read. A change arriving after a value is
			// read is then still delivered; subscribing afterwards could miss a change made
			// between the read and the subscription.
			_settingsManager.DevicePluginSettingsChanged += OnDevicePluginSettingsChanged;
			_comProxy.IsMicEnumerationOnChanged += OnMicEnumerationOnChanged;
			_comProxy.SerialNumberChanged += OnSerialNumberChanged;
			_comProxy.PriorityChanged += OnPriorityChanged;
			_comProxy.IsFocusOnChanged += OnIsFocusOnChanged;
			_comProxy.FocusChanged += OnFocusChanged;
			_comProxy.PanChanged += OnPanChanged;
			_comProxy.TiltChanged += OnTiltChanged;
			_comProxy.ZoomChanged += OnZoomChanged;
			_comProxy.BrightnessChanged += OnBrightnessChanged;
			_comProxy.ContrastChanged += OnContrastChanged;
			_comProxy.AntiFlickerChanged += OnAntiFlickerChanged;
			_comProxy.SaturationChanged += OnSaturationChanged;
			_comProxy.SharpnessChanged += OnSharpnessChanged;
			_comProxy.IsAutoWhiteBalanceOnChanged += OnIsAutoWhiteBalanceOnChanged;
			_comProxy.AutoWhiteBalanceChanged += OnAutoWhiteBalanceChanged;
			_comProxy.IsAutoFramingOnChanged += OnIsAutoFramingOnChanged;
			_comProxy.AutoFramingSensitivityChanged += OnAutoFramingSensitivityChanged;
			_comProxy.AutoFramingFrameSizeChanged += OnAutoFramingFrameSizeChanged;
			_comProxy.IsAutoFramingTransitionOnChanged += OnIsAutoFramingTransitionOnChanged;
			_comProxy.FieldOfViewChanged += OnFieldOfViewChanged;
			_comProxy.IsHDROnChanged += OnIsHDROnChanged;
			_comProxy.BgBlurChanged += OnBgBlurChanged;

			// Snapshot of every value the proxy exposes; event handlers compare later values
			// against these.
			DeviceSymbolicLink = _comProxy.DeviceSymbolicLink;
			ParentDevInstanceId = _comProxy.ParentDevInstanceId;
			IsESISupported = _comProxy.IsESISupported;
			FOVValues = _comProxy.FOVValues;
			SupportedFeatures = _comProxy.SupportedFeatures;
			CurrentFeatures = _comProxy.CurrentFeatures;
			IsMicEnumerationSupported = _comProxy.IsMicEnumerationSupported;
			IsMicEnumerationOn = _comProxy.IsMicEnumerationOn;
			IsWindowsHelloSupported = _comProxy.IsWindowsHelloSupported;
			HasWindowsHelloPowerConstraint = _comProxy.HasWindowsHelloPowerConstraint;
			SerialNumber = _comProxy.SerialNumber;
			IsPropertyFOVSupported = _comProxy.IsPropertyFOVSupported;
			IsPropertyAutoFramingSupported = _comProxy.IsPropertyAutoFramingSupported;
			IsPropertyAutoFramingTransitionSupported = _comProxy.IsPropertyAutoFramingTransitionSupported;
			IsPropertyAutoFramingSensitivitySupported = _comProxy.IsPropertyAutoFramingSensitivitySupported;
			IsPropertyAutoFramingSizeSupported = _comProxy.IsPropertyAutoFramingSizeSupported;
			IsPropertyZoomSupported = _comProxy.IsPropertyZoomSupported;
			IsPropertyFocusSupported = _comProxy.IsPropertyFocusSupported;
			IsPropertyPrioritySupported = _comProxy.IsPropertyPrioritySupported;
			IsPropertyHDRSupported = _comProxy.IsPropertyHDRSupported;
			IsPropertyWhiteBalanceSupported = _comProxy.IsPropertyWhiteBalanceSupported;
			IsPropertyBrightnessSupported = _comProxy.IsPropertyBrightnessSupported;
			IsPropertySharpnessSupported = _comProxy.IsPropertySharpnessSupported;
			IsPropertyContrastSupported = _comProxy.IsPropertyContrastSupported;
			IsPropertySaturationSupported = _comProxy.IsPropertySaturationSupported;
			IsPropertyAntiFlickerSupported = _comProxy.IsPropertyAntiFlickerSupported;
			IsPropertyTiltSupported = _comProxy.IsPropertyTiltSupported;
			IsPropertyPanSupported = _comProxy.IsPropertyPanSupported;
			IsPropertyBgBlurSupported = _comProxy.IsPropertyBgBlurSupported;
			ZoomMin = _comProxy.ZoomMin;
			ZoomMax = _comProxy.ZoomMax;
			ZoomSteppingDelta = _comProxy.ZoomSteppingDelta;
			FocusMin = _comProxy.FocusMin;
			FocusMax = _comProxy.FocusMax;
			FocusSteppingDelta = _comProxy.FocusSteppingDelta;
			WhiteBalanceMin = _comProxy.WhiteBalanceMin;
			WhiteBalanceMax = _comProxy.WhiteBalanceMax;
			WhiteBalanceSteppingDelta = _comProxy.WhiteBalanceSteppingDelta;
			BrightnessMin = _comProxy.BrightnessMin;
			BrightnessMax = _comProxy.BrightnessMax;
			BrightnessSteppingDelta = _comProxy.BrightnessSteppingDelta;
			SharpnessMin = _comProxy.SharpnessMin;
			SharpnessMax = _comProxy.SharpnessMax;
			SharpnessSteppingDelta = _comProxy.SharpnessSteppingDelta;
			ContrastMin = _comProxy.ContrastMin;
			ContrastMax = _comProxy.ContrastMax;
			ContrastSteppingDelta = _comProxy.ContrastSteppingDelta;
			SaturationMin = _comProxy.SaturationMin;
			SaturationMax = _comProxy.SaturationMax;
			SaturationSteppingDelta = _comProxy.SaturationSteppingDelta;
			TiltMin = _comProxy.TiltMin;
			TiltMax = _comProxy.TiltMax;
			TiltSteppingDelta = _comProxy.TiltSteppingDelta;
			PanMin = _comProxy.PanMin;
			PanMax = _comProxy.PanMax;
			PanSteppingDelta = _comProxy.PanSteppingDelta;
			Priority = _comProxy.Priority;
			IsFocusOn = _comProxy.IsFocusOn;
			Focus = _comProxy.Focus;
			Pan = _comProxy.Pan;
			Tilt = _comProxy.Tilt;
			Zoom = _comProxy.Zoom;
			Brightness = _comProxy.Brightness;
			Contrast = _comProxy.Contrast;
			AntiFlicker = _comProxy.AntiFlicker;
			Saturation = _comProxy.Saturation;
			Sharpness = _comProxy.Sharpness;
			IsAutoWhiteBalanceOn = _comProxy.IsAutoWhiteBalanceOn;
			AutoWhiteBalance = _comProxy.AutoWhiteBalance;
			IsAutoFramingOn = _comProxy.IsAutoFramingOn;
			AutoFramingSensitivity = _comProxy.AutoFramingSensitivity;
			AutoFramingFrameSize = _comProxy.AutoFramingFrameSize;
			IsAutoFramingTransitionOn = _comProxy.IsAutoFramingTransitionOn;
			FieldOfView = _comProxy.FieldOfView;
			IsHDROn = _comProxy.IsHDROn;
			BgBlur = _comProxy.BgBlur;
			IsBgBlurOn = _comProxy.IsBgBlurOn;

			// Subscribing before the lookup means a resolution set published right after
			// GetSupportedResolutions is still caught by OnSupportedResolutionsAdded.
			_settingsManager.SupportedResolutionsAdded += OnSupportedResolutionsAdded;
			var sr = _settingsManager.GetSupportedResolutions(DeviceSymbolicLink);
			if (sr != null)
			{
				LogModule.LogInformation($"Initializing supported resolutions : {sr.SupportedResolutions}");
				SupportedResolutions = new SupportedResolutions(sr.SupportedResolutions);
				IsAllSupportedResolutionsFound = sr.IsAllSupportedResolutionsFound;
				// With a power constraint, verification waits for the full resolution set. For
				// example, constraint true and IsAllSupportedResolutionsFound false gives false.
				IsWindowsHelloCapabilityVerified = HasWindowsHelloPowerConstraint
					? IsAllSupportedResolutionsFound
					: true; // True if there is no Windows Hello lp/mp power constraint
			}

			// The stored key is accepted only as a non-numeric string. For example, "r1:f2" is
			// kept, while "5", null or a non-string value all leave _resKey as "".
			var resKeyObj = _settingsManager.GetDevicePluginSettingBase(PluginId, "LastSelectedResolution");
			if (resKeyObj != null)
			{
				if (resKeyObj is string s)
				{
					if (Int32.TryParse(s, out var i))
					{
						LogModule.LogInformation("No resolution key has been set");
						_resKey = "";
					}
					else
					{
						LogModule.LogInformation($"Found resolution key : {s}");
						_resKey = s;
					}
				}
				else
				{
					LogModule.LogWarning($"Invaid resolution key");
					_resKey = "";
				}
			}
			else
			{
				LogModule.LogWarning($"Invaid resolution key");
				_resKey = "";
			}
			// Must follow the SupportedResolutions load above. If no set was stored, this does
			// nothing, and the key is applied later when OnSupportedResolutionsAdded runs.
			UpdateCurrentSelectedResolution(_resKey);

			if (_appProfile != null)
			{
				LogModule.LogDebug($"Starting device profile sync from App Profile {_appProfile.Id}");
				// The handler is attached before the lookup, so a profile added after
				// GetDeviceProfile returns is still picked up. A profile found here makes later
				// matching events no-ops, because DeviceProfile is then non-null.
				_appProfile.DeviceProfileAdded += OnDeviceProfileAdded;
				var deviceProfile = (DeviceProfileWebcam)_appProfile.GetDeviceProfile(PluginId, (appProfile, y) => new DeviceProfileWebcam(appProfile, y));
				if (deviceProfile != null)
				{
					LogModule.LogInformation("Device profile found for pluginId : " + PluginId);
					DeviceProfile = deviceProfile;
				}
			}

			LogModule.LogDebug("LogicalDeviceWebcam exit");
		}

		/// <summary>
		/// Finalizer path: detaches only the app profile handler, when an app profile exists.
		/// </summary>
		~LogicalDeviceWebcam()
		{
			LogModule.LogDebug("~LogicalDeviceWebcam enter");

			if (_appProfile != null)
			{
				_appProfile.DeviceProfileAdded -= OnDeviceProfileAdded;
			}

			LogModule.LogDebug("~LogicalDeviceWebcam exit");
		}

		/// <summary>
		/// Detaches the handlers attached to the settings manager and the app profile, which
		/// outlive a removed device, so they no longer reach this object.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				_settingsManager.DevicePluginSettingsChanged -= OnDevicePluginSettingsChanged;
				_settingsManager.SupportedResolutionsAdded -= OnSupportedResolutionsAdded;
				if (_appProfile != null)
				{
					_appProfile.DeviceProfileAdded -= OnDeviceProfileAdded;
				}
			}
			// The base class is reached on both the explicit and the finalizer path; only the
			// explicit path detaches the shared-source handlers above.
			base.Dispose(disposing);
		}

		/// <summary>
		/// Accepts only the first profile for this plugin ID; later profiles for the same ID are
		/// ignored while DeviceProfile is set. The object is cast to IDeviceProfileWebcam, which
		/// throws if the app profile supplies another type.
		/// </summary>
		void OnDeviceProfileAdded(string pluginId, object deviceProfile)
		{
			LogModule.LogDebug("OnDeviceProfileAdded enter");

			if (pluginId == PluginId)
			{
				if (DeviceProfile == null)
				{
					LogModule.LogInformation("Device profile synced for pluginId : " + pluginId);
					DeviceProfile = (IDeviceProfileWebcam)deviceProfile;
					DeviceProfileAdded?.Invoke(DeviceProfile);
				}
			}

			LogModule.LogDebug("OnDeviceProfileAdded exit");
		}

		/// <summary>
		/// The setters forward to the proxy only. The local property and its event change when the
		/// proxy reports the new value through the matching change handler.
		/// </summary>
		public void SetIsMicEnumerationOn(bool newValue)
		{
			_comProxy.SetIsMicEnumerationOn(newValue);
		}

		public void SetBgBlur(int value)
		{
			_comProxy.SetBgBlur(value);
		}

		public void SetIsBgBlurOn(bool newValue)
		{
			_comProxy.SetIsBgBlurOn(newValue);
		}

		/// <summary>
		/// Every handler below follows the same pattern: compare with the cached value, and only on
		/// a difference log, store, then raise the event. Duplicates from the proxy are therefore
		/// filtered out.
		/// </summary>
		void OnMicEnumerationOnChanged(bool newValue)
		{
			if (IsMicEnumerationOn != newValue)
			{
				LogModule.LogInformation($"Updating to newValue = {newValue}");
				IsMicEnumerationOn = newValue;
				IsMicEnumerationOnChanged?.Invoke(this, newValue);
			}
		}

		/// <summary>
		/// Uses string equality, so a null serial number counts as different from "" and raises the
		/// event.
		/// </summary>
		void OnSerialNumberChanged(string newValue)
		{
			if (SerialNumber != newValue)
			{
				LogModule.LogInformation("Updating to newValue = " + newValue);
				SerialNumber = newValue;
				SerialNumberChanged?.Invoke(this, newValue);
			}
		}

		void OnPriorityChanged(int newValue)
		{
			if (Priority != newValue)
			{
				LogModule.LogInformation($"Updating to newValue = {newValue}");
				Priority = newValue;
				PriorityChanged?.Invoke(this, newValue);
			}
		}

		void OnIsFocusOnChanged(bool newValue)
		{
			if (IsFocusOn != newValue)
			{
				LogModule.LogInformation($"Updating to newValue = {newValue}");
				IsFocusOn = newValue;
				IsFocusOnChanged?.Invoke(this, newValue);
			}
		}

		void OnFocusChanged(int newValue)
		{
			if (Focus != newValue)
			{
				LogModule.LogInformation($"Updating to newValue = {newValue}");
				Focus = newValue;
				FocusChanged?.Invoke(this, newValue);
			}
		}

		void OnPanChanged(int newValue)
		{
			if (Pan != newValue)
			{
				LogModule.LogInformation($"Updating to newValue = {newValue}");
				Pan = newValue;
				PanChanged?.Invoke(this, newValue);
			}
		}

		void OnTiltChanged(int newValue)
		{
			if (Tilt != newValue)
			{
				LogModule.LogInformation($"Updating to newValue = {newValue}");
				Tilt = newValue;
				TiltChanged?.Invoke(this, newValue);
			}
		}

		void OnZoomChanged(int newValue)
		{
			if (Zoom != newValue)
			{
				LogModule.LogInformation($"Updating to newValue = {newValue}");
				Zoom = newValue;
				ZoomChanged?.Invoke(this, newValue);
			}
		}

		void OnBrightnessChanged(int newValue)
		{
			if (Brightness != newValue)
			{
				LogModule.LogInformation($"Updating to newValue = {newValue}");
				Brightness = newValue;
				BrightnessChanged?.Invoke(this, newValue);
			}
		}

		void OnContrastChanged(int newValue)
		{
			if (Contrast != newValue)
			{
				LogModule.LogInformation($"Updating to newValue = {newValue}");
				Contrast = newValue;
				ContrastChanged?.Invoke(this, newValue);
			}
		}

		void OnAntiFlickerChanged(int newValue)
		{
			if (AntiFlicker != newValue)
			{
				LogModule.LogInformation($"Updating to newValue = {newValue}");
				AntiFlicker = newValue;
				AntiFlickerChanged?.Invoke(this, newValue);
			}
		}

		void OnSaturationChanged(int newValue)
		{
			if (Saturation != newValue)
			{
				LogModule.LogInformation($"Updating to newValue = {newValue}");
				Saturation = newValue;
				SaturationChanged?.Invoke(this, newValue);
			}
		}

		void OnSharpnessChanged(int newValue)
		{
			if (Sharpness != newValue)
			{
				LogModule.LogInformation($"Updating to newValue = {newValue}");
				Sharpness = newValue;
				SharpnessChanged?.Invoke(this, newValue);
			}
		}

		void OnIsAutoWhiteBalanceOnChanged(bool newValue)
		{
			if (IsAutoWhiteBalanceOn != newValue)
			{
				LogModule.LogInformation($"Updating to newValue = {newValue}");
				IsAutoWhiteBalanceOn = newValue;
				IsAutoWhiteBalanceOnChanged?.Invoke(this, newValue);
			}
		}

		void OnAutoWhiteBalanceChanged(int newValue)
		{
			if (AutoWhiteBalance != newValue)
			{
				LogModule.LogInformation($"Updating to newValue = {newValue}");
				AutoWhiteBalance = newValue;
				AutoWhiteBalanceChanged?.Invoke(this, newValue);
			}
		}

		void OnIsAutoFramingOnChanged(bool newValue)
		{
			if (IsAutoFramingOn != newValue)
			{
				LogModule.LogInformation($"Updating to newValue = {newValue}");
				IsAutoFramingOn = newValue;
				IsAutoFramingOnChanged?.Invoke(this, newValue);
			}
		}

		void OnAutoFramingSensitivityChanged(int newValue)
		{
			if (AutoFramingSensitivity != newValue)
			{
				LogModule.LogInformation($"Updating to newValue = {newValue}");
				AutoFramingSensitivity = newValue;
				AutoFramingSensitivityChanged?.Invoke(this, newValue);
			}
		}

		void OnAutoFramingFrameSizeChanged(int newValue)
		{
			if (AutoFramingFrameSize != newValue)
			{
				LogModule.LogInformation($"Updating to newValue = {newValue}");
				AutoFramingFrameSize = newValue;
				AutoFramingFrameSizeChanged?.Invoke(this, newValue);
			}
		}

		void OnIsAutoFramingTransitionOnChanged(bool newValue)
		{
			if (IsAutoFramingTransitionOn != newValue)
			{
				LogModule.LogInformation($"Updating to newValue = {newValue}");
				IsAutoFramingTransitionOn = newValue;
				IsAutoFramingTransitionOnChanged?.Invoke(this, newValue);
			}
		}

		void OnFieldOfViewChanged(int newValue)
		{
			if (FieldOfView != newValue)
			{
				LogModule.LogInformation($"Updating to newValue = {newValue}");
				FieldOfView = newValue;
				FieldOfViewChanged?.Invoke(this, newValue);
			}
		}

		void OnIsHDROnChanged(bool newValue)
		{
			if (IsHDROn != newValue)
			{
				LogModule.LogInformation($"Updating to newValue = {newValue}");
				IsHDROn = newValue;
				IsHDROnChanged?.Invoke(this, newValue);
			}
		}

		/// <summary>
		/// One proxy event carries both blur values, and each is compared separately. For example,
		/// (true, 5) against cached (false, 5) raises only IsBgBlurOnChanged. When both differ,
		/// BgBlurChanged fires first.
		/// </summary>
		void OnBgBlurChanged(bool isBgBlurOn, int bgBlur)
		{
			if (BgBlur != bgBlur)
			{
				LogModule.LogInformation($"Updating to BgBlur = {bgBlur}");
				BgBlur = bgBlur;
				BgBlurChanged?.Invoke(this, bgBlur);
			}

			if (IsBgBlurOn != isBgBlurOn)
			{
				LogModule.LogInformation($"Updating to IsBgBlurOn = {isBgBlurOn}");
				IsBgBlurOn = isBgBlurOn;
				IsBgBlurOnChanged?.Invoke(this, isBgBlurOn);
			}
		}

		/// <summary>
		/// Only the LastSelectedResolution setting for this plugin ID matters here; the new key
		/// arrives in resKey. While SupportedResolutions is null, the key is only stored, and
		/// UpdateCurrentSelectedResolution applies it once resolutions arrive.
		/// </summary>
		void OnDevicePluginSettingsChanged(bool isDevicePluginSetting, string pluginId, string settingName, string resKey)
		{
			if (PluginId == pluginId)
			{
				if (settingName == "LastSelectedResolution")
				{
					if (_resKey != resKey)
					{
						LogModule.LogInformation("Updating resKey : " + resKey);
						_resKey = resKey;
						((SupportedResolutions)SupportedResolutions)?.SetCurrentSelected(_resKey);
					}
				}
			}
		}

		/// <summary>
		/// Writes the key through the settings manager without touching _resKey. For example, ids
		/// "r1" and "f2" store "r1:f2", and the local field changes only when
		/// OnDevicePluginSettingsChanged sees that value.
		/// </summary>
		public void SetCurrentSelectedResolution(string resolutionId, string fpsId)
		{
			_settingsManager.SetDevicePluginSetting(PluginId, "LastSelectedResolution", resolutionId + ":" + fpsId);
		}

		/// <summary>
		/// Events for other devices are filtered out by symbolic link.
		/// </summary>
		void OnSupportedResolutionsAdded(string deviceSymbolicLink, SupportedResolutionsAttrib attrib)
		{
			if (DeviceSymbolicLink == deviceSymbolicLink)
			{
				var resolutions = attrib.SupportedResolutions;

				// An empty set never replaces a known one, but the completeness flag and the
				// Windows Hello state below are still refreshed from the same attribute.
				if (resolutions.Count > 0)
				{
					LogModule.LogInformation($"Initializing supported resolutions : {resolutions}");
					SupportedResolutions = new SupportedResolutions(resolutions);
					SupportedResolutionsAdded?.Invoke(this, SupportedResolutions);
					// Re-applies the stored key to the new set, because a replaced
					// SupportedResolutions starts without the earlier selection.
					UpdateCurrentSelectedResolution(_resKey);
				}

				var temp = attrib.IsAllSupportedResolutionsFound;
				if (IsAllSupportedResolutionsFound != temp)
				{
					IsAllSupportedResolutionsFound = temp;
					IsAllSupportedResolutionsFoundChanged?.Invoke(this, IsAllSupportedResolutionsFound);
				}

				// Same rule as in the constructor, recomputed on each event. For example, with a
				// constraint and the flag going from false to true, both
				// IsAllSupportedResolutionsFoundChanged and
				// IsWindowsHelloCapabilityVerifiedChanged fire.
				temp = HasWindowsHelloPowerConstraint
					? IsAllSupportedResolutionsFound
					: true; // True if there is no Windows Hello lp/mp power constraint
				if (IsWindowsHelloCapabilityVerified != temp)
				{
					IsWindowsHelloCapabilityVerified = temp;
					IsWindowsHelloCapabilityVerifiedChanged?.Invoke(this, IsWindowsHelloCapabilityVerified);
				}
			}
		}

		/// <summary>
		/// Works from the _resKey field and does nothing while no resolution set is known. A
		/// non-empty key is selected directly. An empty key falls back to the stored width, height
		/// and fps.
		/// </summary>
		void UpdateCurrentSelectedResolution(string resKey)
		{
			if (SupportedResolutions is SupportedResolutions supportedResolutions)
			{
				if (!String.IsNullOrEmpty(_resKey))
				{
					supportedResolutions.SetCurrentSelected(_resKey);
				}
				else
				{
					// _resKey NOT found on Device Plugin Settings, use last selected resolution
					var w = Convert.ToInt32(_settingsManager.GetDevicePluginSettingBase(PluginId, "LastSelectedResolutionWidth"));
					var h = Convert.ToInt32(_settingsManager.GetDevicePluginSettingBase(PluginId, "LastSelectedResolutionHeight"));
					var fps = Convert.ToInt32(_settingsManager.GetDevicePluginSettingBase(PluginId, "LastSelectedResolutionFPS"));
					// The stored width, height and fps are used only if all three are
					// positive; otherwise it falls back to 1920x1080 at 30 fps. A missing
					// setting converts to 0, so it also selects the fallback.
					// For example, (1280, 720, -1) becomes (1920, 1080, 30).
					var trio = w > 0 && h > 0 && fps > 0
						? new Tuple<Tuple<uint, uint>, uint>(new Tuple<uint, uint>((uint)w, (uint)h), (uint)fps)
						: new Tuple<Tuple<uint, uint>, uint>(new Tuple<uint, uint>(1920, 1080), 30);
					LogModule.LogInformation($"Initializing resolution/fps : ({trio.Item1.Item1}, {trio.Item1.Item2}, {trio.Item2})");
					// A match is not selected here. It is written back as the
					// LastSelectedResolution setting in "resolutionId:fpsId" form, and _resKey is
					// left unchanged. The uint casts above happen only after the greater-than-zero
					// check, so the values never wrap.
					var match = supportedResolutions.FindMatchingResolutionAndFpsId(trio);
					if (match != null)
					{
						_settingsManager.SetDevicePluginSetting(PluginId, "LastSelectedResolution", match.Item1 + ":" + match.Item2);
					}
					else
					{
						// With no match, nothing is selected or stored, and the device keeps
						// whatever selection SupportedResolutions holds.
						LogModule.LogWarning($"No supported resolution matches trio : ({trio.Item1.Item1}, {trio.Item1.Item2}, {trio.Item2})");
					}
				}
			}
		}
	}
}
