using System;
using System.Linq;
using System.Security.Cryptography;
using System.Reflection;
using System.Threading.Tasks;
using System.Collections.Generic;
using System.Security.Cryptography.X509Certificates;
using Torritix.Client.Framework.Interfaces;
using Torritix.Client.Framework.Common;
using Torritix.Client.Framework.Common.Annotations;
using Torritix.Client.Framework.Common.PluginConditions;
using Torritix.Client.Framework.Plugin.DeviceManager.Common;
using Torritix.Client.Framework.Plugin.DeviceManager.Common.Helpers;
using ICommunicationProvider = Torritix.Client.Framework.Plugin.Communication.Interfaces.ICommunicationProvider;
using Torritix.Client.Framework.Plugin.DeviceManager.Common.Discovery;
using Torritix.Client.Framework.Plugin.DeviceManager.Common.Discovery.Interfaces;
using Torritix.Client.Framework.Plugin.DeviceManager.Interfaces;
using Torritix.Client.Framework.Plugin.DeviceManager.Helpers;
using Torritix.Client.Framework.Plugin.SecureStorage.Interfaces;
using Torritix.Client.Framework.Security;
using Torritix.Client.Framework.Security.Interfaces;
using System.Collections.Immutable;
using System.Net;
using Torritix.Client.Framework.Plugin.Communication.Interfaces;
using ITenantInfo = Torritix.Client.Framework.Plugin.Communication.Interfaces.ITenantInfo;

namespace Torritix.Client.Framework.Plugin.DeviceManager
{
    /// <summary>
    /// The Version argument must be a compile-time constant, which is why the API version lives in
    /// the const _apiVersion rather than a readonly field.
    /// </summary>
    [Plugin("2e6dc8a0-2976-4fb1-8ec2-53fcf5c56916", "DeviceManagerPlugin", Category = Category.Security, Version = _apiVersion)]
    [Descriptor(Description = "Device manager plugin for TPM device registration")]
    [Publisher(Name = "Torritix, Inc", Support = "PluginSupport", Website = "https:/www.publisher.example")]
    [PublishedInterface(typeof(IEnhancedDeviceManagerSimple), typeof(IEnhancedDeviceManagerCustom))]
    public sealed class DeviceManagerPlugin : Common.DeviceManagerBase, IEnhancedDeviceManagerSimple, IEnhancedDeviceManagerCustom
    {
        /// <summary>
        /// This is the plugin API version reported in PluginApiVersion. The file version reported
        /// as PluginVersion is read separately from the assembly and can differ from it.
        /// </summary>
        const string _apiVersion = "1.0";

        private readonly IDeviceProperties _deviceProperties;
        /// <summary>
        /// This is created lazily by ConnectToTpm and shared by every context. It is disposed and
        /// cleared only in Dispose.
        /// </summary>
        private Tpm2Lib.Tpm2Device _tpm2Device;
        private readonly object _tpmSyncObject = new object();
        private readonly IDeviceRegistrationBuilderFactory _deviceRegistrationBuilderFactory;

        /// <summary>
        /// Tenant Id of the customers endpoint. We use this internally for the MCSG code
        /// </summary>
        private const string _mcsgTenant = "TORRITIX";

        /// <summary>
        /// Tenant Id of the customers endpoint. We use this internally for the MCSG code
        /// </summary>
        private static DeviceManagerTenantInfo _mcsgTenantInfo => new DeviceManagerTenantInfo(_mcsgTenant);

        /// <summary>
        /// Tests can inject a factory. Otherwise TpmDeviceFactory is used.
        /// </summary>
        private readonly ITpmDeviceFactory _tpmDeviceFactory;

        /// <summary>
        /// This is not readonly because Dispose sets it to null after disposing it.
        /// </summary>
        private ICertificateStore _certificateStore;

        /// <summary>
        /// This is set once by either the local lookup in OnStartPlugin or the remote lookup in
        /// TryRetrieveRemoteSecureDataStorage. It stays null until one of them succeeds.
        /// </summary>
        private ISecureDataStorageAsync _secureStorage;

        #region Events

        /// <summary>
        /// Raised when the device registration process completes
        /// </summary>
        public event EventHandler<ResponseEventArgs> RegistrationResponse;

        #endregion

        #region Constructor(s)

        /// <summary>
        /// Creates the device manager plugin
        /// </summary>
        /// <param name="agent"></param>
        public DeviceManagerPlugin(IAgent agent)
            : this(agent, new DefaultDeviceProperties(null), new SmBiosReader(), null, null, null, null)
        {
        }

        /// <summary>
        /// Creates an instance of <see cref="DeviceManagerPlugin"/>.
        /// </summary>
        /// <param name="agent"></param>
        /// <param name="devProperties"></param>
        /// <param name="smBiosReader"></param>
        /// <param name="certificateStore"></param>
        /// <param name="tpmDeviceFactory"></param>
        /// <param name="deviceRegistrationBuilderFactory"></param>
        /// <param name="mcsgCommunicationProvider"></param>
        /// <remarks>This is for testing bypass only. this is to allow the unit tests to inject an invalid device properties</remarks>
        internal DeviceManagerPlugin(IAgent agent, IDeviceProperties devProperties, ISmBiosReader smBiosReader, ICertificateStore certificateStore = null, ITpmDeviceFactory tpmDeviceFactory = null, IDeviceRegistrationBuilderFactory deviceRegistrationBuilderFactory = null, ICommunicationProvider mcsgCommunicationProvider = null)
            : base(agent, "DevMgr", smBiosReader)
        {
            // This is kept as given, and GatherDeviceProperties dereferences it without a null
            // check. The public constructor always supplies DefaultDeviceProperties.
            _deviceProperties = devProperties;
            // When no store is injected, the default opens the system store read-write under the
            // name "DeviceManager". The plugin owns it and disposes it in Dispose.
            _certificateStore = certificateStore ?? CertificateStoreFactory.Create(new CertificateStoreSettings("DeviceManager", Torritix.Client.Framework.Security.Interfaces.StoreType.System, OpenFlags.ReadWrite));

            _tpmDeviceFactory = tpmDeviceFactory ?? new TpmDeviceFactory();

            _deviceRegistrationBuilderFactory = deviceRegistrationBuilderFactory ?? new DeviceRegistrationBuilderFactory();
        }

        #endregion

        #region Plugin Framework Methods
        /// <summary>
        /// Get information about the plugin. This provides basic information on the plugin
        /// </summary>
        /// <returns></returns>
        public AgentPluginInfo GetAgentPluginInfo()
        {
            // A missing attribute does not return null to the caller. It falls through to the
            // InvalidOperationException below.
            PluginAttribute pluginAttr = Attribute.GetCustomAttribute(typeof(DeviceManagerPlugin), typeof(PluginAttribute), true) as PluginAttribute;
            if (pluginAttr != null)
            {
                // Get the version from the file (it can be different from the api version from the plugin attribute)
                string assemblyVersion = System.Diagnostics.FileVersionInfo.GetVersionInfo(Assembly.GetExecutingAssembly().Location).FileVersion;

                return new AgentPluginInfo()
                {
                    PluginName = pluginAttr?.Name,
                    PluginGuid = new Guid(pluginAttr?.Id),
                    PluginVersion = assemblyVersion,
                    PluginApiVersion = pluginAttr.Version,
                    PluginDescription = pluginAttr?.Description,
                    PluginState = PluginCondition.Message,
                    PluginEnabled = true,
                };
            }

            throw new System.InvalidOperationException("Invalid operation - PluginAttribute information could not be found!");
        }

        /// <summary>
        /// This is called by Agent (<see cref="IAgent"/>) to start the plugin.  The <paramref name="agent">agent</paramref> is provided in the constructor.
        /// </summary>
        /// <remarks>
        /// This called after all plugins have been created (i.e. their constructors have run).
        /// 
        /// This also resets the <see cref="PluginCondition"/> back to <seealso cref="PluginStartedCondition"/>.
        /// </remarks>
        /// <seealso cref="IFrameworkPlugin"/>
        public void OnStartPlugin()
        {
            try
            {
                // Only a freshly created plugin is initialised, so calling OnStartPlugin again
                // after start or stop does nothing.
                if (PluginCondition is CreatedPluginCondition)
                {
                    // Reset plugin state to the default state
                    PluginCondition = new PluginStartedCondition();

                    // A local secure storage plugin makes the plugin usable at once. A remote one
                    // has to report its own condition first.
                    _secureStorage = _Agent.PluginManager.FindPluginByType<ISecureDataStorageAsync>(PluginResolution.Local);
                    if (_secureStorage == null)
                    {
                        // This subscribes before the remote lookup, so a storage plugin that
                        // starts in between is still picked up later. The lookup below returns
                        // early once _secureStorage is set.
                        _Agent.PluginManager.PluginsStarted += PluginManagerOnPluginsStarted;
                        TryRetrieveRemoteSecureDataStorage();
                    }
                    else
                    {
                        _Log.Info("Local SecureDataStoragePlugin found");
                        PluginCondition = new PluginRunningCondition();
                    }
                }
            }
            catch (Exception e)
            {
                // The plugin is marked stopped before rethrowing, so later calls to
                // CheckPluginCondition fail quietly and raise no events.
                PluginCondition = new PluginStoppedCondition();
                _Log.Error(e, "Exception while starting DeviceManagerPlugin! Plugin is non-functional.");
                throw;
            }
        }

        /// <summary>
        /// This is called by the <see cref="IAgent">agent</see> to stop this plugin.  
        /// </summary>
        /// <remarks>
        /// The specified <paramref name="agent"/> stops the plugin by the way of this method (<see cref="OnStopPlugin"/>).  Also, the <see cref="PluginCondition"/> is set to <see cref="PluginStoppedCondition"/>.
        /// </remarks>
        /// <seealso cref="IFrameworkPlugin"/>
        public void OnStopPlugin()
        {
            PluginCondition = new PluginStoppedCondition();
        }

        /// <summary>
        /// This runs whenever plugins change after start. It retries the remote secure storage
        /// lookup only when a changed plugin exposes IPublicSecureDataStorageAsync.
        /// </summary>
        private void PluginManagerOnPluginsStarted(object sender, PluginsStartedEventArgs e)
        {
            // Unlikely event so don't worry about checking for the right plugin change, just do a quick check for any plugin change.
            if (e?.ChangedPlugins == null || !e.ChangedPlugins.Any())
            {
                // A null or empty change list cannot contain the storage plugin, so there is
                // nothing to retry.
                return;
            }

            // if secure plugin is found then start monitoring its state
            bool found = e.ChangedPlugins.OfType<IPublicSecureDataStorageAsync>().Any();

            if (found)
            {
                TryRetrieveRemoteSecureDataStorage();
            }
        }

        private void OnSecureDataStorePluginConditionChange(object sender, System.EventArgs e)
        {
            // The condition query is asynchronous, so it is run off the notifying thread rather
            // than blocking the storage plugin's event.
            Task.Run(async () =>
            {
                await GetCurrentSecureStorageCondition().ConfigureAwait(false);
            });
        }

        /// <summary>
        /// This can be reached from both OnStartPlugin and the PluginsStarted event. The lock
        /// together with the null check keeps the first storage instance found and wires its
        /// handler once.
        /// </summary>
        private void TryRetrieveRemoteSecureDataStorage()
        {
            lock (_PluginSyncObject)
            {
                // It is possible a "SecureDataStore" plugin was found between the start event and now...
                if (_secureStorage != null)
                {
                    return;
                }

                _Log.Info("Looking for remote SecureDataStoragePlugin");
                _secureStorage = _Agent.PluginManager.FindPluginByType<IPublicSecureDataStorageAsync>(PluginResolution.Remote);
                // Only a storage plugin that exposes condition notifications moves this plugin out
                // of PluginStartedCondition. Without one, the plugin stays in the started
                // condition and CheckPluginCondition keeps reporting PluginInitialization.
                if (_secureStorage is IFrameworkPluginConditionNotification pluginConditionNotification)
                {
                    // Wire for Plugin Condition Changes
                    pluginConditionNotification.PluginConditionChangeHandler += OnSecureDataStorePluginConditionChange;
                    // The remote plugin may already be running before the handler was wired, so
                    // its current condition is fetched once straight away.
                    Task.Run(async () =>
                    {
                        await GetCurrentSecureStorageCondition().ConfigureAwait(false);
                    });
                }
            }
        }

        private async Task GetCurrentSecureStorageCondition()
        {
            // The await happens before taking _PluginSyncObject, so the lock is never held across
            // an asynchronous call.
            var secureStorageCondition = await ((_secureStorage as IFrameworkPluginConditionNotification)?.CurrentConditionAsync()).ConfigureAwait(true);

            // This here to prevent deadlocks
            lock (_PluginSyncObject)
            {
                // A stopped plugin stays stopped. Late condition reports from storage never bring
                // it back to running or error.
                if (PluginCondition is PluginStoppedCondition)
                {
                    return;
                }

                // A storage plugin that is only started counts as not ready, the same as error or
                // stopped.
                if (secureStorageCondition is PluginErrorCondition || secureStorageCondition is PluginStoppedCondition || secureStorageCondition is PluginStartedCondition)
                {
                    _Log.Info("SecureDataStoragePlugin is not in a running condition, setting DeviceManagerPlugin to error condition");
                    PluginCondition = new PluginErrorCondition();
                }
                else if (secureStorageCondition is PluginRunningCondition)
                {
                    // The null server makes any gathering failure log a warning without raising a
                    // registration event, because no server request is in progress here.
                    GatherDeviceProperties(null);
                    _Log.Info("SecureDataStoragePlugin is in a running condition, setting DeviceManagerPlugin to running condition");
                    PluginCondition = new PluginRunningCondition();
                }
            }
        }

        #endregion

        #region Local Helper Functions

        /// <summary>
        /// Gathers the device properties and populates the model.  Non-issue unless we're running in the agent
        /// </summary>
        /// <returns>The device properties, may be null if gathering failed or was never done</returns>
        internal IDeviceProperties GatherDeviceProperties(string server)
        {
            // This always works on the shared _deviceProperties instance. The local is set to null
            // only to signal a gathering failure to the caller.
            IDeviceProperties deviceProperties = _deviceProperties;

            bool hasServer = !string.IsNullOrWhiteSpace(server);

            try
            {
                // Properties are gathered once. After the service tag is filled in, later calls
                // reuse the cached values.
                if (string.IsNullOrWhiteSpace(deviceProperties.ServiceTag))
                {
                    deviceProperties.Gather();
                }
            }
            catch (Exception ex)
            {
                // A null here is passed to RetrieveServiceTag and returned to the caller, which
                // must handle a null result.
                deviceProperties = null;

                string exceptionMsg = "Failure gathering device properties: " + ex.Message;
                // Failures are reported as registration events only when a server request is in
                // progress. Background gathering only logs a warning.
                if (hasServer)
                {
                    _Log.Error(ex, exceptionMsg);
                    RaiseRegistrationEvent(new ExceptionRegistrationResponse(server, new AggregateException(exceptionMsg, ex)));
                }
                else
                {
                    _Log.Warning(ex, exceptionMsg);
                }
            }

            // This is the important part we need to validate that we have since it
            // is used in the claims when signing as well
            if (!RetrieveServiceTag(deviceProperties))
            {
                string exceptionMsg = "Failed to retrieve the service tag";
                if (hasServer)
                {
                    _Log.Error(exceptionMsg);
                    RaiseRegistrationEvent(new FailureRegistrationResponse(server, DeviceManagerError.TorritixDeviceProcessing, exceptionMsg));
                }
                else
                {
                    _Log.Warning(exceptionMsg);
                }
            }

            return deviceProperties;
        }

        /// <summary>
        /// Connects to the TPM
        /// </summary>
        private bool ConnectToTpm(string server)
        {
            // A separate lock from _PluginSyncObject guards only the TPM handle, so connecting
            // does not block condition changes.
            lock (_tpmSyncObject)
            {
                // Once a connection succeeds, it is reused by every server and context for the
                // life of the plugin.
                if (_tpm2Device != null)
                {
                    return true;
                }

                _tpm2Device = _tpmDeviceFactory.GetTpm2Device();

                // A failed connection leaves _tpm2Device null, so the next call tries the factory
                // again.
                if (_tpm2Device == null)
                {
                    var exceptionMsg = "Failed to connect to the TPM";
                    _Log.Error(exceptionMsg);
                    RaiseRegistrationEvent(new FailureRegistrationResponse(server, DeviceManagerError.NoPhysicalTPM, exceptionMsg));
                    return false;
                }

                return true;
            }
        }

        /// <summary>
        /// Common code to perform checks before getting the token
        /// </summary>
        /// <param name="communicationProvider"></param>
        /// <param name="tenantInfo"></param>
        /// <param name="builder"></param>
        /// <returns>Context to use on success, otherwise NULL on error</returns>
        internal IDeviceManagerContext StartContext(ICommunicationProvider communicationProvider, ITenantInfo tenantInfo, IDeviceRegistrationBuilder builder)
        {
            IDeviceManagerContext context;
            IDeviceProperties devProperties;
            IDeviceRegistration deviceRegistration;

            // Validation, property gathering, registering the new context and building its
            // registration all happen under one lock. This means two callers for the same server
            // and tenant cannot both add an entry to DeviceManagers, and neither gets the context
            // before its registration is set.
            lock (_PluginSyncObject)
            {
                // Validate context and upfront stuff
                (context, bool isSet) = StartContextValidation(communicationProvider, tenantInfo);

                // When isSet is true, context is either the existing equal context, which is
                // returned for reuse, or null because the condition check failed.
                if (isSet) // should return false/null after setting
                    return context;

                devProperties = GatherDeviceProperties(communicationProvider.ServerInfo.ServerUrl);

                // This is the important part we need to validate that we have
                if (string.IsNullOrWhiteSpace(ServiceTag))
                    return null;

                DeviceContextManager contextManager = new DeviceContextManager();
                // The context is added before its registration is built below. A concurrent caller
                // for the same server and tenant finds it only after this lock is left.
                DeviceManagers.Add(context, contextManager);

                SetDeviceProperties(context, devProperties);
                deviceRegistration = builder.Build(ServiceTag, IsTorritixManufactured, _secureStorage, _certificateStore, GetDeviceProperties(context), communicationProvider, _Agent, _Log);

                // Events from each registration are forwarded through this plugin's
                // RegistrationResponse, so subscribers only need to listen here.
                deviceRegistration.RegistrationResponse += (sender, args) => RegistrationResponse?.Invoke(sender, args);
                SetDeviceRegistration(context, deviceRegistration);
            }
            // A registration kept from an earlier run is read back when its context is first used.
            (deviceRegistration as IEnhancedDeviceRegistration)?.TryRestore(tenantInfo);

            return context;
        }

        /// <summary>
        /// Common code to perform checks before getting the token
        /// </summary>
        /// <param name="communicationProvider"></param>
        /// <param name="tenantInfo"></param>
        /// <returns>Context to use on success, otherwise NULL on error</returns>
        private (IDeviceManagerContext, bool) StartContextValidation(ICommunicationProvider communicationProvider, ITenantInfo tenantInfo)
        {
            if (communicationProvider == null)
                throw new ArgumentNullException(nameof(communicationProvider));

            if (tenantInfo == null)
                throw new ArgumentNullException(nameof(tenantInfo));

            // The context id comes from the server URI and the tenant's registry component. The
            // same server and tenant therefore always map to the same context, and so to one
            // registration. An invalid URL throws here rather than returning null.
            DeviceManagerContext context = new DeviceManagerContext(Guid.Parse(CommonFunctionality.UniqueRecordName(new Uri(communicationProvider.ServerInfo.ServerUrl), tenantInfo.GetRegistryKeyUUIDComponent())));

            // Look for a pre-existing device manger, (could be a different thread currently running which is fine!)
            foreach (DeviceManagerContext dev in DeviceManagers.Keys)
            {
                // An existing context wins, and it is returned before the plugin condition is
                // checked again.
                if (context.Equals(dev))
                {
                    _Log.Debug("A DeviceManager with this context already exists");
                    return (context, true);
                }
            }

            // Can we run?
            if (!CheckPluginCondition(communicationProvider.ServerInfo.ServerUrl))
            { return (null, true); }

            return (context, false);
        }

        /// <summary>
        /// Checks to make sure the plugin is running with basic dependency checks
        /// </summary>
        /// <param name="server"></param>
        /// <returns></returns>
        private bool CheckPluginCondition(string server)
        {
            lock (_PluginSyncObject)
            {
                // if we're stopped, don't work
                if (PluginCondition is PluginStoppedCondition)
                {
                    return false;
                }

                // can't work if we're in error
                if (PluginCondition is PluginErrorCondition)
                {
                    var exceptionMsg = $"{nameof(StartContextValidation)} failed bacause plugin is in error condition!";
                    _Log.Warning(exceptionMsg);
                    RaiseRegistrationEvent(new FailureRegistrationResponse(server, DeviceManagerError.PluginDependencyError, exceptionMsg, true));
                    return false;
                }

                // still waiting for initialization
                if (PluginCondition is PluginStartedCondition)
                {
                    var exceptionMsg = $"{nameof(StartContextValidation)} failed bacause plugin doea not have a Secure Data Storage interface yet";
                    _Log.Warning(exceptionMsg);
                    RaiseRegistrationEvent(new FailureRegistrationResponse(server, DeviceManagerError.PluginInitialization, exceptionMsg, true));
                    return false;
                }

                // should never happen as we will only work if running
                if ((_secureStorage == null) && (PluginCondition is PluginRunningCondition))
                {
                    var exceptionMsg = $"No secure storage while in PluginRunningCondition! This should never happen!";
                    _Log.Error(exceptionMsg);
                    RaiseRegistrationEvent(new FailureRegistrationResponse(server, DeviceManagerError.PluginInitialization, exceptionMsg, true));
                    return false;
                }
            }
            // Any condition not matched above, including running with storage present, is allowed
            // to proceed.
            return true;
        }

        /// <summary>
        /// Gets a JWT from the server after going through challenge/response
        /// </summary>
        /// <param name="context">The context to use</param>
        /// <param name="server">The server</param>
        /// <param name="webProxy">The proxy - can be null</param>
        /// <param name="utcOffset">The UTC offset - can be null</param>
        /// <param name="extraClaims">Extra claims to add to the claims - can be null</param>
        /// <returns>Empty for not registered or failure, otherwise a JWT</returns>
        private string GetJwt(IDeviceManagerContext context, string server, IWebProxy webProxy = null, TimeSpan? utcOffset = null, IDictionary<string, string> extraClaims = null)
        {
            // find the device manger context
            IDeviceContextManager contextManager = FindDeviceMangerContext(context);
            if (!CheckPluginCondition(server))
            {
                // An empty string, rather than null, tells the caller that the device is not
                // registered or the request failed.
                return string.Empty;
            }

            return contextManager.GetDeviceClaimJwt(webProxy, utcOffset, extraClaims);
        }

        /// <summary>
        /// Gets the source information - probably for debugging
        /// </summary>
        /// <returns></returns>
        private byte[] GetJwtSourceInfo(IDeviceManagerContext context, string server)
        {
            // find the device manger context
            IDeviceContextManager contextManager = FindDeviceMangerContext(context);
            if (!CheckPluginCondition(server))
            {
                return Array.Empty<byte>();
            }

            return contextManager.GetDeviceClaimJwtSourceInfo();
        }

        /// <summary>
        /// Re-registers the endpoint.
        /// </summary>
        /// <param name="context"></param>
        /// <param name="server"></param>
        /// <returns></returns>
        private ReregisterStatus Reregister(IDeviceManagerContext context, string server, ITenantInfo tenant, IWebProxy webProxy = null)
        {
            // Can we run?
            if (!CheckPluginCondition(server))
            { return ReregisterStatus.GenericFailure; }

            // The true argument asks RegisterEndpoint to register again even when a registration
            // already exists.
            return (FindDeviceMangerContext(context).DeviceRegistration as IEnhancedDeviceRegistration).RegisterEndpoint(tenant, true, webProxy);
        }

        /// <summary>
        /// Sign the data using TPM
        /// </summary>
        /// <param name="data"></param>
        /// <param name="context"></param>
        /// <returns></returns>
        private (byte[], byte[]) Sign(byte[] data, IDeviceManagerContext context, string server, IWebProxy webProxy = null)
        {
            if (!CheckPluginCondition(server))
            { return (null, null); }

            (FindDeviceMangerContext(context).DeviceRegistration as IEnhancedDeviceRegistration).Sign(data, out var certBytes, out var sigBytes, webProxy);

            return (certBytes, sigBytes);
        }

        /// <summary>
        /// Decrypt the data using TPM
        /// </summary>
        /// <param name="ciphertext"></param>
        /// <param name="context"></param>
        /// <returns></returns>
        private byte[] Decrypt(byte[] ciphertext, IDeviceManagerContext context, string server, IWebProxy webProxy = null)
        {
            if (!CheckPluginCondition(server))
            { return null; }

            (FindDeviceMangerContext(context).DeviceRegistration as IEnhancedDeviceRegistration).Decrypt(ciphertext, out var dataBytes, webProxy);

            return dataBytes;
        }

        #endregion

        #region MCSG Helper Functions

        internal IDeviceManagerContext GetMcsgDeviceManagerContext(string server)
        {
            // If any one of the args is null then throw
            if (string.IsNullOrWhiteSpace(server))
                throw new ArgumentNullException(nameof(server));

            // This path always uses the built-in pinned roots. Only the custom path accepts a
            // caller's pin list.
            var sslCertVerifier = new SslCertVerifier { TrustedRootCerts = DefaultTrustedTlsRootCertificates };

            var serverInfo = new Communication.ServerInfo
            {
                ServerUrl = server
            };

            // Every request from this provider is forced to use TLS 1.2.
            var communicationProvider = new DeviceManagerCommunicationProvider(serverInfo, sslCertVerifier)
            {
                UseTLS12 = true
            };

            // These paths are relative to server.
            var resourcePaths = new EnhancedRegistrationResourcePaths
            {
                Register = "devicesvc/api/v2/register", // uri = https://MCSGEndpoint/devicesvc/api/v2/register
                Challenge = "devicesvc/api/v1/challenge"
            };

            // this will return null if we connect is false...
            if (!ConnectToTpm(server))
            {
                return null;
            }

            // A builder is created on every call, but StartContext uses it only when it registers
            // a new context. A reused context keeps its original builder's registration.
            return StartContext(communicationProvider, _mcsgTenantInfo, _deviceRegistrationBuilderFactory.Create(server, resourcePaths, _tpm2Device));
        }

        /// <summary>
        /// Common code to perform checks before getting the token
        /// </summary>
        /// <returns>Context to use on success, otherwise NULL on error</returns>
        private IDeviceManagerContext GetCustomDeviceManagerContext(string server, EnhancedRegistrationResourcePaths resourcePaths, List<string> certPinList)
        {
            // If any one of the args is null then throw
            if (string.IsNullOrWhiteSpace(server))
                throw new ArgumentNullException(nameof(server));

            // An invalid server URL throws UriFormatException here, before any TLS or TPM setup.
            var uri = new Uri(server);

            SslCertVerifier sslCertVerifier;

            // Set up ssl / tls
            // if a custom pin list is provided, trust the pinned certificates
            // and add constraints on the pinned certificates and on the leaf certificate's host name.
            if (certPinList != null && certPinList.Count > 0)
            {
                var certPinHashes = new SubjectPublicKeyInfoHashes
                {
                    certPinList
                };

                List<IConstraints> constraints = new List<IConstraints>
                {
                    new RootCertConstraints(certPinHashes)
                    {
                        RequireAllCerts = false
                    },

                    new LeafSANCertConstraint(uri.Host, _Log)
                };

                sslCertVerifier = new SslCertVerifier
                {
                    TrustedRootCerts = certPinHashes,

                    Constraints = new AllCertConstraint(constraints)
                };
            }
            else
            {
                sslCertVerifier = new SslCertVerifier { TrustedRootCerts = DefaultTrustedTlsRootCertificates };
            }

            var communicationProvider = new DeviceManagerCommunicationProvider(new Communication.ServerInfo() { ServerUrl = server }, sslCertVerifier) { UseTLS12 = true };
            // Custom endpoints use the same tenant id as the built-in endpoint, so the context for
            // a server is shared between the simple and custom overloads.
            var tenant = new DeviceManagerTenantInfo(_mcsgTenant);

            // this will return null if we connect is false...
            if (!ConnectToTpm(server))
            {
                return null;
            }

            return StartContext(communicationProvider, tenant, _deviceRegistrationBuilderFactory.Create(server, resourcePaths, _tpm2Device));
        }

        #endregion

        #region Event Helper Functions

        /// <summary>
        /// Raise response event
        /// </summary>
        /// <param name="registrationResponse"></param>
        private void RaiseRegistrationEvent(IRegistrationResponse registrationResponse)
        {
            try
            {
                // The delegate is copied to a local so that an unsubscribe between the null check
                // and the call cannot make the call fail.
                var handler = RegistrationResponse;
                // With no subscriber, the failure is only visible in the log.
                if (handler == null)
                {
                    _Log.Warning("RaiseRegistrationEvent - No one listening on other end of event");
                    return;
                }

                // Create and raise event, if needed
                var args = new ResponseEventArgs
                {
                    Response = registrationResponse
                };

                // Exceptions thrown by subscribers are logged and swallowed, so a faulty listener
                // cannot break registration.
                handler(this, args);
            }
            catch (Exception ex)
            {
                _Log.Error(ex, "RaiseRegistrationEvent - Exception raising event");
            }
        }

        #endregion

        #region IDeviceManagerSimple

        public Task<string> GetJwt(string server, IDictionary<string, string> extraClaims = null)
        {
            return GetJwt(server, (IWebProxy)null, null, extraClaims);
        }

        public Task<string> GetJwt(string server, IWebProxy webProxy, IDictionary<string, string> extraClaims = null)
        {
            return GetJwt(server, webProxy, null, extraClaims);
        }

        /// <summary>
        /// All of the simple overloads target the built-in endpoint and tenant. The work runs
        /// synchronously and is wrapped in a completed task.
        /// </summary>
        public Task<string> GetJwt(string server, IWebProxy webProxy, TimeSpan? utcOffset, IDictionary<string, string> extraClaims = null)
        {
            // Get the context
            IDeviceManagerContext context = GetMcsgDeviceManagerContext(server);

            // No context?  We tried and failed already
            if (context == null)
            {
                return Task.FromResult(string.Empty);
            }

            return Task.FromResult(GetJwt(context, server, webProxy, utcOffset, extraClaims));
        }

        public Task<byte[]> GetJwtSourceInfo(string server)
        {
            // Get the context
            IDeviceManagerContext context = GetMcsgDeviceManagerContext(server);

            // No context?  We tried and failed already
            if (context == null)
            {
                return Task.FromResult(Array.Empty<byte>());
            }

            return Task.FromResult(GetJwtSourceInfo(context, server));
        }

        public Task<ReregisterStatus> Reregister(string server)
        {
            return Reregister(server, null);
        }

        public Task<ReregisterStatus> Reregister(string server, IWebProxy webProxy)
        {
            // Get the context
            IDeviceManagerContext context = GetMcsgDeviceManagerContext(server);

            // No context?  We tried and failed already
            if (context == null)
            {
                return Task.FromResult(ReregisterStatus.GenericFailure);
            }

            // This re-registers with the built-in tenant.
            return Task.FromResult(Reregister(context, server, _mcsgTenantInfo, webProxy));
        }

        public Task<(byte[], byte[])> Sign(byte[] data, string server)
        {
            return Sign(data, server, null);
        }

        public Task<(byte[], byte[])> Sign(byte[] data, string server, IWebProxy webProxy)
        {
            // Get the context
            IDeviceManagerContext context = GetMcsgDeviceManagerContext(server);

            // No context?  We tried and failed already
            if (context == null)
            {
                return Task.FromResult((null as byte[], null as byte[]));
            }

            return Task.FromResult(Sign(data, context, server, webProxy));
        }

        /// <summary>
        /// This will return a null array in the event a device management context fails to initialize
        /// </summary>
        /// <param name="ciphertext"></param>
        /// <param name="server"></param>
        /// <returns></returns>
        public Task<byte[]> Decrypt(byte[] ciphertext, string server)
        {
            return Decrypt(ciphertext, server, null);
        }

        public Task<byte[]> Decrypt(byte[] ciphertext, string server, IWebProxy webProxy)
        {
            // Get the context
            IDeviceManagerContext context = GetMcsgDeviceManagerContext(server);

            // No context?  We tried and failed already
            if (context == null)
            {
                return Task.FromResult<byte[]>(null);
            }

            return Task.FromResult(Decrypt(ciphertext, context, server, webProxy));
        }

        /// <inheritdoc />
        public Task<string> GetTenantId(string server)
        {
            // Get the context
            IDeviceManagerContext context = GetMcsgDeviceManagerContext(server);

            // No context?  We tried and failed already
            if (context == null)
            {
                return Task.FromResult(string.Empty);
            }

            return Task.FromResult(FindDeviceMangerContext(context).DeviceRegistration.TenantID);
        }

        #endregion

        #region IEnhancedDeviceManagerCustom

        /// <inheritdoc />
        public Task<string> GetJwt(string server, EnhancedRegistrationResourcePaths resourcePaths, List<string> certPinList, IDictionary<string, string> extraClaims = null)
        {
            return GetJwt(server, resourcePaths, certPinList, null, null, extraClaims);
        }

        public Task<string> GetJwt(string server, EnhancedRegistrationResourcePaths resourcePaths, List<string> certPinList, IWebProxy webProxy, IDictionary<string, string> extraClaims = null)
        {
            return GetJwt(server, resourcePaths, certPinList, webProxy, null, extraClaims);
        }

        public Task<string> GetJwt(string server, EnhancedRegistrationResourcePaths resourcePaths, List<string> certPinList, IWebProxy webProxy, TimeSpan? utcOffset, IDictionary<string, string> extraClaims = null)
        {
            // Get the context
            IDeviceManagerContext context = GetCustomDeviceManagerContext(server, resourcePaths, certPinList);

            // No context?  We tried and failed already
            if (context == null)
            {
                return Task.FromResult(string.Empty);
            }

            return Task.FromResult(GetJwt(context, server, webProxy, utcOffset, extraClaims));
        }

        /// <inheritdoc />
        public Task<ReregisterStatus> Reregister(string server, EnhancedRegistrationResourcePaths resourcePaths, List<string> certPinList)
        {
            return Reregister(server, resourcePaths, certPinList, null);
        }

        /// <inheritdoc />
        public Task<ReregisterStatus> Reregister(string server, EnhancedRegistrationResourcePaths resourcePaths, List<string> certPinList, IWebProxy webProxy)
        {
            // Get the context
            IDeviceManagerContext context = GetCustomDeviceManagerContext(server, resourcePaths, certPinList);

            // No context?  We tried and failed already
            if (context == null)
            {
                return Task.FromResult(ReregisterStatus.GenericFailure);
            }

            // Custom endpoints also re-register with the built-in tenant.
            return Task.FromResult(Reregister(context, server, _mcsgTenantInfo, webProxy));
        }

        /// <inheritdoc />
        public Task<(byte[], byte[])> Sign(byte[] data, string server, EnhancedRegistrationResourcePaths resourcePaths, List<string> certPinList)
        {
            return Sign(data, server, resourcePaths, certPinList, null);
        }

        /// <inheritdoc />
        public Task<(byte[], byte[])> Sign(byte[] data, string server, EnhancedRegistrationResourcePaths resourcePaths, List<string> certPinList, IWebProxy webProxy)
        {
            // Get the context
            IDeviceManagerContext context = GetCustomDeviceManagerContext(server, resourcePaths, certPinList);

            // No context?  We tried and failed already
            if (context == null)
            {
                return Task.FromResult((null as byte[], null as byte[]));
            }

            return Task.FromResult(Sign(data, context, server, webProxy));
        }

        /// <inheritdoc />
        public Task<byte[]> Decrypt(byte[] ciphertext, string server, EnhancedRegistrationResourcePaths resourcePaths, List<string> certPinList)
        {
            return Decrypt(ciphertext, server, resourcePaths, certPinList, null);
        }

        /// <inheritdoc />
        public Task<byte[]> Decrypt(byte[] ciphertext, string server, EnhancedRegistrationResourcePaths resourcePaths, List<string> certPinList, IWebProxy webProxy)
        {
            // Get the context
            IDeviceManagerContext context = GetCustomDeviceManagerContext(server, resourcePaths, certPinList);

            // No context?  We tried and failed already
            if (context == null)
            {
                return Task.FromResult<byte[]>(null);
            }

            return Task.FromResult(Decrypt(ciphertext, context, server, webProxy));
        }

        /// <inheritdoc />
        public Task<string> GetAgentId(string server, EnhancedRegistrationResourcePaths resourcePaths, List<string> certPinList)
        {
            // Get the context
            IDeviceManagerContext context = GetCustomDeviceManagerContext(server, resourcePaths, certPinList);

            // No context?  We tried and failed already
            if (context == null)
            {
                return Task.FromResult(string.Empty);
            }

            return Task.FromResult(FindDeviceMangerContext(context).DeviceRegistration.AgentID.ToString());
        }

        /// <inheritdoc />
        public Task<string> GetTenantId(string server, EnhancedRegistrationResourcePaths resourcePaths, List<string> certPinList)
        {
            // Get the context
            IDeviceManagerContext context = GetCustomDeviceManagerContext(server, resourcePaths, certPinList);

            // No context?  We tried and failed already
            if (context == null)
            {
                return Task.FromResult(string.Empty);
            }

            return Task.FromResult(FindDeviceMangerContext(context).DeviceRegistration.TenantID);
        }

        /// <inheritdoc />
        public Task<IEnumerable<string>> GetTenantCertChain(string server, EnhancedRegistrationResourcePaths resourcePaths, List<string> certPinList)
        {
            // Get the context
            IDeviceManagerContext context = GetCustomDeviceManagerContext(server, resourcePaths, certPinList);

            // No context?  We tried and failed already
            if (context == null)
            {
                return Task.FromResult(Enumerable.Empty<string>());
            }

            return Task.FromResult(FindDeviceMangerContext(context).DeviceRegistration.GetTenantCertificate());
        }

        /// <inheritdoc />
        public Task<DeviceValidations> GetDeviceValidationFlags(string server, EnhancedRegistrationResourcePaths resourcePaths, List<string> certPinList)
        {
            // Get the context
            IDeviceManagerContext context = GetCustomDeviceManagerContext(server, resourcePaths, certPinList);

            // No context?  We tried and failed already
            if (context == null)
            {
                return Task.FromResult(DeviceValidations.None);
            }

            return Task.FromResult(FindDeviceMangerContext(context).DeviceRegistration.DeviceValidations);
        }

        /// <summary>
        /// This always uses the fixed built-in endpoint, whatever server other calls have used.
        /// </summary>
        public Task<X509Certificate2> GetEkRsaCert()
        {
            // Get the context
            IDeviceManagerContext context = GetMcsgDeviceManagerContext("https://devicesvcs-preprod.mcsgdevops.example");

            // No context?  We tried and failed already
            if (context == null)
            {
                return Task.FromResult<X509Certificate2>(null);
            }

            return Task.FromResult((FindDeviceMangerContext(context).DeviceRegistration as IEnhancedDeviceRegistration).GetEkRsaCert());
        }

        #endregion

        #region IDisposable Support

        private bool disposedValue = false;
        /// <summary>
        /// These root key hashes are trusted for the built-in endpoint, and for custom endpoints
        /// when no pin list is supplied.
        /// </summary>
        private readonly SubjectPublicKeyInfoHashes DefaultTrustedTlsRootCertificates = new SubjectPublicKeyInfoHashes
        {
            ImmutableList.Create(
                "8BB593A93BE1D0E8A822BB887C547890C3E706AAD2DAB76254F97FB36B82FC26", // Microsoft TLS RSA Root CA G2
                "B94C198300CEC5C057AD0727B70BBE91816992256439A7B32F4598119DDA9C97", // DigiCert Global Root G2
                "76EE8590374C715437BBCA6BBA6028EADDE2DC6DBBB8C3F610E851F11D1AB7F5") // DigiCert Global Root CA
        };

        #endregion

        void Dispose(bool disposing)
        {
            // disposedValue is set first, so repeated Dispose calls do nothing.
            if (!disposedValue && disposing)
            {
                disposedValue = true;

                // Stopping first makes CheckPluginCondition reject new work while resources are
                // released.
                if (!(PluginCondition is PluginStoppedCondition))
                {
                    OnStopPlugin();
                }

                // Later calls to ConnectToTpm would open a new device, because the handle is reset
                // to null.
                _tpm2Device?.Dispose();
                _tpm2Device = null;

                _certificateStore?.Dispose();
                _certificateStore = null;

                // The lock keeps DeviceManagers from changing while it is enumerated.
                lock (_PluginSyncObject)
                {
                    foreach (KeyValuePair<IDeviceManagerContext, IDeviceContextManager> keyPair in DeviceManagers)
                    {
                        if (keyPair.Value?.DeviceRegistration != null)
                        {
                            // Only registrations of the EnhancedDeviceRegistration type are
                            // disposed here.
                            if (keyPair.Value.DeviceRegistration is EnhancedDeviceRegistration deviceRegistration)
                            {
                                deviceRegistration.Dispose();
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// This code added to correctly implement the disposable pattern.
        /// </summary>
        public void Dispose()
        {
            // Do not change this code. Put clean-up code in Dispose(bool disposing) above.
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
