using Torritix.Client.Framework.Common;
using Torritix.Client.Framework.Common.PluginConditions;
using Torritix.Client.Framework.Interfaces;
using Torritix.Client.Framework.Plugin.DeviceManager.Common.Discovery;
using Torritix.Client.Framework.Plugin.DeviceManager.Common.Discovery.Interfaces;
using Torritix.Client.Framework.Plugin.DeviceManager.Interfaces;

namespace Torritix.Client.Framework.Plugin.DeviceManager.Common
{
    /// <summary>
    /// Base of the device manager plugins: the agent and log, the plugin condition that other plugins
    /// follow, the device's service tag, and one context manager per server and tenant.
    /// </summary>
    public abstract class DeviceManagerBase : IFrameworkPluginConditionNotification
    {
        protected readonly IAgent _Agent;
        protected readonly ILog _Log;
        protected readonly object _PluginSyncObject = new object();
        private readonly ISmBiosReader _smBiosReader;
        private PluginCondition _pluginCondition = new CreatedPluginCondition();

        protected DeviceManagerBase(IAgent agent, string logId, ISmBiosReader smBiosReader)
        {
            _Agent = agent;
            _Log = new Torritix.Client.Framework.Common.Logging.FrameworkLog(logId);
            _smBiosReader = smBiosReader ?? throw new ArgumentNullException(nameof(smBiosReader));
        }

        public event EventHandler PluginConditionChangeHandler;

        /// <summary>
        /// Setting a new condition notifies the plugins that follow this one.
        /// </summary>
        public PluginCondition PluginCondition
        {
            get => _pluginCondition;
            protected set
            {
                _pluginCondition = value;
                PluginConditionChangeHandler?.Invoke(this, EventArgs.Empty);
            }
        }

        public Task<PluginCondition> CurrentConditionAsync() => Task.FromResult(PluginCondition);

        /// <summary>
        /// The service tag of this device; empty until found.
        /// </summary>
        protected string ServiceTag { get; private set; } = string.Empty;

        protected bool? IsTorritixManufactured { get; private set; }

        protected Dictionary<IDeviceManagerContext, IDeviceContextManager> DeviceManagers { get; } = new Dictionary<IDeviceManagerContext, IDeviceContextManager>();

        /// <summary>
        /// Takes the service tag from the gathered properties, else from the SMBIOS tables.
        /// Returns whether a service tag is known.
        /// </summary>
        protected bool RetrieveServiceTag(IDeviceProperties deviceProperties)
        {
            if (!string.IsNullOrWhiteSpace(deviceProperties?.ServiceTag))
            {
                ServiceTag = deviceProperties.ServiceTag;
                IsTorritixManufactured = deviceProperties.IsTorritixManufactured;
                return true;
            }

            var smBiosServiceTag = new SmBiosServiceTag(_smBiosReader);
            ServiceTag = smBiosServiceTag.GetServiceTag(_Log);
            IsTorritixManufactured = smBiosServiceTag.IsTorritixManufactured;
            if (deviceProperties != null)
            {
                deviceProperties.ServiceTag = ServiceTag;
                deviceProperties.IsTorritixManufactured = IsTorritixManufactured;
            }

            return !string.IsNullOrWhiteSpace(ServiceTag);
        }

        /// <summary>
        /// The context manager of the context; throws when the context was never started.
        /// </summary>
        protected IDeviceContextManager FindDeviceMangerContext(IDeviceManagerContext context)
        {
            lock (_PluginSyncObject)
            {
                if (context == null || !DeviceManagers.TryGetValue(context, out IDeviceContextManager contextManager))
                {
                    throw new InvalidOperationException("No device manager context has been started for this server");
                }

                return contextManager;
            }
        }

        protected void SetDeviceProperties(IDeviceManagerContext context, IDeviceProperties deviceProperties)
        {
            FindDeviceMangerContext(context).DeviceProperties = deviceProperties;
        }

        protected IDeviceProperties GetDeviceProperties(IDeviceManagerContext context)
        {
            return FindDeviceMangerContext(context).DeviceProperties;
        }

        protected void SetDeviceRegistration(IDeviceManagerContext context, IDeviceRegistration deviceRegistration)
        {
            FindDeviceMangerContext(context).DeviceRegistration = deviceRegistration;
        }
    }
}
