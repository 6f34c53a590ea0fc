using Torritix.TechHub.Common;
using Torritix.TechHub.Sdk.Common;
using Torritix.TechHub.Sdk.Common.Identifiers;
using System.Collections.Generic;
using System.IO;
using Torritix.TechHub.Sdk.Common.Utilities.Helpers;
using System;
using Torritix.TechHub.Sdk.Common.Utilities.Extensions;
using System.Linq;
using Newtonsoft.Json;
using System.Reflection;
using System.Runtime.CompilerServices;
using Torritix.TechHub.Sdk.Common.Utilities.Logging;

namespace Torritix.TechHub.Transmission
{
    /// <summary>
    /// Provides access to settings to configure the behavior of a transmitter
    /// </summary>
    internal class TransmissionSettings : DebugExProperty, IDisposable
    {
        /// <summary>
        /// Marks the registry values needing update for TransmissionSettings Hotfix 1 as complete
        /// </summary>
        private const string Hotfix1AppliedFlag = "92850edf-1cc9-4160-bdb7-e98c5c5ffefb";

        private readonly string _transmissionConfigurationKey;
        private readonly IDtpLog _log;
        private readonly IPersistentStore _persistentStore;
        private readonly IConfigurationManager _configurationManager;
        private bool _initialized;

        /// <summary>
        /// Delegate for a callback cleaning up 'intruding' changes at runtime to TransmissionSettings related in the registry
        /// </summary>
        /// <param name="name">The name of the configuration property</param>
        /// <returns>true if a configuration item was corrected, false otherwise</returns>
        public delegate bool RuntimeConfigurationChangedCallback(string name);

        /// <summary>
        /// Occurs when a transmission related configuration in the registry has unexpectedly changed
        /// </summary>
        public virtual event RuntimeConfigurationChangedCallback? RuntimeConfigurationChanged;

        /// <summary>
        /// Stores the configuration opinion on transmitter configuration, e.g. which transmitter is responsible for a client app
        /// </summary>
        private readonly Dictionary<ClientAppId, Common.Transmitter> _transmitterConfiguration = new Dictionary<ClientAppId, Common.Transmitter>
        {
            { ApplicationContracts.ApplicationGuid("DDVLite"), new Common.Astra() }
        };

        // TR Registry key watch handles. We keep a reference on these so we can clean them up when we are disposed.
        private Dictionary<string, IDisposable> _registryWatchHandles = new();

        // Default values used when type mismatch occurs
        private Dictionary<string, object> _defaultValues = new();

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="persistentStore">A store for peristent data</param>
        /// <param name="log">Trace target</param>
        public TransmissionSettings(
            IConfigurationManager configurationManager,
            IPersistentStore persistentStore,
            IDtpLog log)
            : base(log)
        {
            _log = log;
            _persistentStore = persistentStore;
            _configurationManager = configurationManager;

            // Path.Join only adds the separator, so the key resolves to the Configuration subkey
            // under DTP.Transmission in the machine hive.
            _transmissionConfigurationKey = Path.Join("HKEY_LOCAL_MACHINE\\SOFTWARE\\Torritix\\DTP.Transmission", "Configuration");
        }

        /// <inheritdoc />
        public virtual void Initialize()
        {
            // Locking on the shared configuration manager lets concurrent Initialize calls
            // register each watch only once.
            lock (_configurationManager)
            {
                // Initialize runs once per instance; _initialized is set only at the end, so a
                // throw part-way lets a later call try again.
                if (_initialized)
                {
                    return;
                }

                try
                {
                    // The hotfix has to run before the key is created, because it deletes the
                    // whole Configuration key and would remove a fresh key made in this same call.
                    ApplyHotfix1();

                    // Ensure the transmission configuration key exists
                    if (!_configurationManager.ExistsKey(_transmissionConfigurationKey))
                    {
                        _configurationManager.CreateKey(_transmissionConfigurationKey);
                    }

                    // Watch configuration properties as configured by the attribute
                    var configurationValues = GetType()
                        .GetProperties()
                        .Select(p => (
                            PropertyInfo: p,
                            Attribute: (ConfigurationPropertyAttribute?)p.GetCustomAttributes(false).FirstOrDefault(x => x is ConfigurationPropertyAttribute))
                        )
                        .Where(x => x.Attribute != null);

                    // Only properties that carry ConfigurationPropertyAttribute get here, so this
                    // null check never fires with the filter as written.
                    foreach (var (PropertyInfo, Attribute) in configurationValues)
                    {
                        if (Attribute == null)
                        {
                            throw new InvalidOperationException($"Configuration property {PropertyInfo.Name} has no {nameof(ConfigurationPropertyAttribute)}");
                        }

                        // A property without a default gets no entry in _defaultValues and no
                        // watch; TransmitterRoutingConfiguration is one, and its getter copes with
                        // a missing default.
                        if (Attribute.DefaultValue == null)
                        {
                            if (Attribute.Watch)
                            {
                                throw new InvalidOperationException($"Cannot watch property {PropertyInfo.Name} without a default value");
                            }

                            continue;
                        }

                        // Store default value so we can fall back to it in case of unexpected values in the registry
                        _defaultValues[PropertyInfo.Name] = Attribute.DefaultValue;

                        // Only values already present in the registry are watched; a watched value
                        // that is absent now gets no watch, even if it is written later.
                        var currentValue = _configurationManager.GetValue(_transmissionConfigurationKey, PropertyInfo.Name);

                        if (currentValue != null && Attribute?.Watch == true)
                        {
                            try
                            {
                                var kvp = GetWatch(PropertyInfo.Name, Attribute.DefaultValue);
                                // Dictionary.Add throws on a duplicate name, but that exception is
                                // caught below and logged as a failed watch.
                                _registryWatchHandles.Add(kvp.Key, kvp.Value);
                            }
                            catch (Exception e)
                            {
                                _log.Error(e, $"Failed to watch property {PropertyInfo.Name}");
                            }
                        }
                    }

                    // This is reached only when every property was processed; a failure in a
                    // single watch is logged and does not stop initialization.
                    _initialized = true;
                }
                catch (Exception )
                {
                    // default behavior is to allow the main client to just log and continue (lots of things can fail with websockets etc)
                    // but we will override this to throw for now because it makes debugging client issues less frustrating. 
                    throw;
                }
            }
        }

        /// <summary>
        /// Service started generating duplex namepipenames, some of which it never closed.
        /// This hotfix delets the old DTM registry tree on the assumption that any lingering TDUs can wait until tommorrow for upload,
        /// and that after this point all transmitters using the old configuration will not exist.
        /// </summary>
        private void ApplyHotfix1()
        {
            // The flag lives in the persistent store, so the deletion runs only once per store and
            // not on every start.
            if (_persistentStore.ContainsKey(Hotfix1AppliedFlag))
            {
                return;
            }

            _log.Info($"Applying {nameof(TransmissionSettings)} Hotfix 1");

            try
            {
                if (_configurationManager.ExistsKey(_transmissionConfigurationKey))
                {
                    // This deletes the whole transmission Configuration key with all of its
                    // values, not just outdated entries.
                    _configurationManager.DeleteKey(_transmissionConfigurationKey);
                }
                // The flag is written only after the delete succeeds; on failure the catch logs
                // the error and the hotfix runs again on the next Initialize.
                _persistentStore.SetValue(Hotfix1AppliedFlag, true);

                _log.Info($"{nameof(TransmissionSettings)} Hotfix 1 applied");
            }
            catch (Exception e)
            {
                _log.Error(e, "Failed to delete old transmission configuration from the registry.");
            }
        }

        /// <summary>
        /// The amount of time to wait between successive starts of the reading queue
        /// </summary>
        /// <remarks>
        /// By making it a Timespan we can build a little safety into the app. Just hex it to [Hour]:[Minutes]:[Seconds] to make this work
        /// </remarks>
        [ConfigurationProperty(Watch = true, DefaultValue = "00:05:00")]
        public virtual TimeSpan QueueInterval => TimeSpan.Parse(GetValueByName<string>());

        /// <summary>
        /// If transmission fails, amount of time to wait for the first retry. Decays exponentially by two on each successive retry.
        /// </summary>
        /// <remarks>
        /// By making it a Timespan we can build a little safety into the app. Just hex it to [Hour]:[Minutes]:[Seconds] to make this work
        /// </remarks>
        [ConfigurationProperty(DefaultValue = "00:00:10")]
        public virtual TimeSpan ImmediateRetryInterval => TimeSpan.Parse(GetValueByName<string>());

        /// <summary>
        /// If transmission hasn't failed, but fails to send count of tdus, try resending. This value lets you modify the maximum retry count for this.
        /// </summary>
        [ConfigurationProperty(DefaultValue = 25)]
        public virtual int ImmediateMaxRetryCount => GetValueByName<int>();

        /// <summary>
        /// Size of time span for bucket sizes. This is the number to use to determine how to split up tdus into light and heavy.
        /// </summary>
        /// <remarks>
        /// By making it a Timespan we can build a little safety into the app. Just hex it to [Hour]:[Minutes]:[Seconds] to make this work
        /// </remarks>
        [ConfigurationProperty(DefaultValue = "00:05:00")]
        public virtual TimeSpan TimeSpanBucketSize => TimeSpan.Parse(GetValueByName<string>());

        /// <summary>
        /// Max amount of tdus to put into a bucket to send. To save heavier and lighter weighted tdus for sending every heavy/light queue interval
        /// </summary>
        [ConfigurationProperty(DefaultValue = 50)]
        public virtual int BucketMaxTduCount => GetValueByName<int>();

        /// <summary>
        /// For all failing tdus, to try to send up to this amount of times to disk before just deleting it.
        /// </summary>
        [ConfigurationProperty(DefaultValue = 25)]
        public virtual int MaxRetryCount => GetValueByName<int>();

        /// <summary>
        /// Describes how ClientRequestHandler transmission requests will be processed.
        /// The current implementation only sends astra messages via DDVLite directly, and
        /// passes all other messages through to the TDM path.
        /// </summary>
        [ConfigurationProperty]
        public virtual Dictionary<ClientAppId, Common.Transmitter> TransmitterRoutingConfiguration
        {
            get
            {
                // The routing property has no default, so a missing registry value becomes an
                // empty string and the built-in routing is used.
                var configValue = GetNullableValueByName<string>() ?? "";

                if (string.IsNullOrWhiteSpace(configValue))
                {
                    return _transmitterConfiguration;
                }

                // A value that is not valid JSON makes JsonConvert throw; a value of the JSON
                // literal null throws the InvalidOperationException below.
                return JsonConvert.DeserializeObject<Dictionary<ClientAppId, Common.Transmitter>>(configValue)
                    ?? throw new InvalidOperationException("Failed to interpret the registry dictionary");
            }
        }

        /// <summary>
        /// Defines the hours of the day where uploads are allowed. The string contains 24 characters,
        /// one for each hour of the day from midnight till 11 PM, where a 1 allows uploading during the
        /// specified hour, and a zero disables it.
        /// </summary>
        [ConfigurationProperty(DefaultValue = "111111111111111111111111")]
        public virtual int[] AllowedUploadHours
        {
            get
            {
                var hours = GetValueByName<string>();
                // A string with no 1 would block every hour, so it is swapped for the all-hours
                // default; a missing value already gets that default from GetValueByName.
                if (!hours.Contains("1"))
                {
                    hours = (string)_defaultValues[nameof(AllowedUploadHours)];
                }

                // Any character other than '0' enables its hour, and the string length is not
                // checked. For example "001100" gives [2, 3].
                return hours
                    .Select((digit, index) => (Enabled: digit != '0' ? 1 : 0, Hour: index))
                    .Where(x => x.Enabled == 1)
                    .Select(x => x.Hour)
                    .ToArray();
            }
        }

        [ConfigurationProperty(DefaultValue = nameof(INetworkHelper.AvailabilityCheckStrategy.DotnetApi))]
        public virtual INetworkHelper.AvailabilityCheckStrategy NetworkCheckStrategy
        {
            get
            {
                // An unknown or misspelled name falls back to DotnetApi and does not throw;
                // matching ignores case.
                if (!Enum.TryParse<INetworkHelper.AvailabilityCheckStrategy>(
                    GetValueByName<string>(),
                    ignoreCase: true,
                    out var value))
                {
                    return INetworkHelper.AvailabilityCheckStrategy.DotnetApi;
                }

                return value;
            }
        }

        [ConfigurationProperty(DefaultValue = 100)]
        public virtual int HighWatermark => GetValueByName<int>();

        [ConfigurationProperty(DefaultValue = 25)]
        public virtual int LowWatermark => GetValueByName<int>();

        /// <inheritdoc />
        public virtual void Dispose()
        {
            // Handles are disposed but stay in the dictionary, and Dispose does not stop later
            // reads of the properties.
            _registryWatchHandles.ForEach(kvp =>
            {
                kvp.Value?.Dispose();
            });
        }

        /// <summary>
        /// Helper function to read a property value out of the registry, returning the defined DefaultValue property in the attribute if there was no value
        /// </summary>
        /// <typeparam name="T">The return value required from the caller</typeparam>
        /// <param name="propertyName">The configuration property to fetch</param>
        /// <returns>Value from registry or the default configured in the attribute</returns>
        /// <exception cref="InvalidOperationException">The property has no default value and there's no value in the registry</exception>
        private T GetValueByName<T>([CallerMemberName] string propertyName = "")
        {
            // The property name comes from CallerMemberName, so each getter must keep the same
            // name as its registry value.
            var value = _configurationManager.GetValue(_transmissionConfigurationKey, propertyName);
            if (value == null)
            {
                if (!_defaultValues.TryGetValue(propertyName, out var defaultValue))
                {
                    throw new InvalidOperationException($"No default exists for {propertyName}");
                }
                // The direct casts assume the registry type matches the attribute default: strings
                // for TimeSpan and hour values, ints for counts. A mismatch throws
                // InvalidCastException.
                return (T)defaultValue;
            }

            return (T)value;
        }

        /// <summary>
        /// Helper function to read a property value out of the registry, returning the defined DefaultValue property as a cast of type T or NULL
        /// </summary>
        /// <typeparam name="T">The return value required from the caller</typeparam>
        /// <param name="propertyName">The configuration property to fetch</param>
        /// <returns>Nullable value from registry or the default configured in the attribute</returns>
        private T? GetNullableValueByName<T>([CallerMemberName] string propertyName = "") where T : class
        {
            var value = _configurationManager.GetValue(_transmissionConfigurationKey, propertyName);
            if (value == null)
            {
                // With no default, null is returned and not an exception, which leaves the
                // empty-case decision to the caller.
                _ = _defaultValues.TryGetValue(propertyName, out var defaultValue);

                return defaultValue as T;
            }

            // A value of another type, such as a DWORD, gives null here through the as cast and
            // does not throw.
            return value as T;
        }

        /// <summary>
        /// Helper function to watch registry value and respond if it gets changed at runtime
        /// </summary>
        private KeyValuePair<string, IDisposable> GetWatch(string valueName, object defaultValue)
        {
            return new KeyValuePair<string, IDisposable>(valueName, _configurationManager.Watch(
                _transmissionConfigurationKey,
                valueName,
                (string _, string _, object? _) =>
                {
                    // SafeInvoke is called with valueName as the argument. When a handler returns
                    // true, the handle is only removed from the dictionary and not disposed, so
                    // Dispose will not reach it later.
                    if ((RuntimeConfigurationChanged?.SafeInvoke<bool>(valueName)) == true)
                    {
                        _registryWatchHandles.Remove(valueName);
                    }
                }
           ));
        }

        /// <summary>
        /// Marks a property as a transmission configuration value stored in the registry
        /// </summary>
        [AttributeUsage(AttributeTargets.Property, AllowMultiple = false, Inherited = false)]
        internal class ConfigurationPropertyAttribute : Attribute
        {
            /// <summary>
            /// Whether runtime changes of the registry value are watched
            /// </summary>
            public bool Watch { get; init; }

            /// <summary>
            /// The value used when the registry holds none
            /// </summary>
            public object? DefaultValue { get; init; }
        }
    }
}
