/*
 * Hosts a console page for dongle peripherals and keeps it in sync with the device manager plugin
 * (IDeviceManagerSA). The constructor only subscribes to PluginsStarted, whose handler finds the
 * device manager, hooks its condition notifications and queues a condition check that runs under a
 * one-slot semaphore. OnActivated and OnShown subscribe to DeviceChanged at most once, guarded by
 * IsEventRegistered, and OnDeactivated removes that subscription. OnShown also builds the service
 * container once, fetches the device list and selects the requested device. DeviceChanged events
 * are filtered by the "Dongle" logical type and then either refresh and forward to the view model
 * or send the page back.
 */
using System;
using System.Resources;
using System.Threading.Tasks;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using CommunityToolkit.Mvvm.DependencyInjection;
using Torritix.Client.Framework.Common;
using Torritix.Client.Framework.Common.Annotations;
using Torritix.Client.Framework.Common.PluginConditions;
using Torritix.Client.Framework.UX.WPF;
using SOLTARIX.UI.Interfaces;
using SOLTARIX.UI.Plugin.ViewModels;
using Microsoft.Extensions.DependencyInjection;
using SOLTARIX.SA.Common;
using System.Threading;
using System.ComponentModel;
using System.Security.Cryptography;

namespace SOLTARIX.UI.Plugin.DonglePlugin
{
    /// <summary>
    /// These attributes register the plugin under PluginId and PluginName in the Peripherals
    /// category, using the constants declared below.
    /// </summary>
    [PluginAttribute(PluginId, PluginName, Version = PluginVersion, Category = Category.Peripherals)]
    [Descriptor(Description = Description)]
    [Publisher(Name = "SOLTARIX DonglePlugin", Support = "Torlato SOLTARIX Team")]
    [ExcludeFromCodeCoverage]
    public class DonglePlugin : IConsolePagePlugin
    {
        //------------------------------------------------//
        // Parameter
        //------------------------------------------------//
        #region MEMBER METHOD

        private const string PluginId = "{D92E590B-A87A-4B0C-911F-7D04483D41EB}";
        private const string PluginName = "DonglePlugin";
        private const string PluginVersion = "1.0";
        private const string Description = "Display Dongle page";

        private readonly ILog _log;
        private readonly IConsole _console;
        private readonly IPluginManager _pluginManager;
        private readonly IShowPluginManager _showPluginManager;
        /// <summary>
        /// Static, so every DonglePlugin instance shares this one container; it holds the provider
        /// built in ConfigureServices.
        /// </summary>
        internal static readonly Ioc PluginIoc = new Ioc();
        private DongleViewModel _viewModel;
        /// <summary>
        /// Set only after the container is built and the view model resolved, so if
        /// ConfigureServices throws it stays false and the next OnShown tries again.
        /// </summary>
        private bool _isConfigured = false;
        private IDeviceManagerSA _deviceManagerPlugin = default;    
        /// <summary>
        /// Replaced by the result of GetDevices on each refresh; its deviceInfo is what the view
        /// model receives.
        /// </summary>
        DeviceHelper _deviceHelper = new DeviceHelper();
        /// <summary>
        /// Non-null only after PluginsStarted has hooked the device manager's condition events; it
        /// also gates GetPeripheralsAsync.
        /// </summary>
        private IFrameworkPluginConditionNotification _deviceManagerPluginCondition = null;
        /// <summary>
        /// Taken from StartupCancellationTokenSource, so cancelling that source stops queued
        /// condition checks from starting and aborts waits on _lock.
        /// </summary>
        private CancellationToken CancellationToken { get; }
        private CancellationTokenSource StartupCancellationTokenSource { get; } = new();
        /// <summary>
        /// One slot, so overlapping condition checks run one after another instead of querying the
        /// device manager concurrently.
        /// </summary>
        private readonly SemaphoreSlim _lock = new(1, 1);
        /// <summary>
        /// Shared by OnActivated, OnShown and OnDeactivated so DeviceChanged is subscribed at most
        /// once; a double subscription would run DeviceManager_DeviceChanged twice per event.
        /// </summary>
        private bool IsEventRegistered = false;
        /// <summary>
        /// The device manager is not looked up here; that happens in PluginsStarted and in the page
        /// callbacks.
        /// </summary>
        public DonglePlugin(IPluginManager pluginManager, IConsole console, IShowPluginManager showPluginManager)
        {

            _pluginManager = pluginManager;
            _console = console;
            _showPluginManager = showPluginManager;
            _log = console.CreateLog("Dongle");
            _log?.Info("DonglePlugin - Constructed");
            CancellationToken = StartupCancellationTokenSource.Token;
            _pluginManager.PluginsStarted += PluginManager_PluginsStarted;
        }

        private void PluginManager_PluginsStarted(object sender, PluginsStartedEventArgs pluginsStartedEventArgs)
        {
            _log?.Info($"[{nameof(DonglePlugin)}] PluginManager_PluginsStarted started");
            try
            {
                // Returns when the condition handler is already attached, so a repeated
                // PluginsStarted does not add a second subscription.
                if (_deviceManagerPluginCondition != null)
                {
                    return;
                }
                // ??= keeps an instance already found by OnActivated or OnShown and searches only
                // when none is held.
                _deviceManagerPlugin ??= _pluginManager.FindPluginByType<IDeviceManagerSA>();

                if (_deviceManagerPlugin == null)
                {
                    _log?.Error($"[{nameof(DonglePlugin)}] PluginManager_PluginsStarted DeviceManager Plugin is null");
                    return;
                }

                // If the device manager does not implement the notification interface, this stays
                // null and the method returns without logging, so a later PluginsStarted repeats
                // the attempt.
                _deviceManagerPluginCondition = _deviceManagerPlugin as IFrameworkPluginConditionNotification;

                if (_deviceManagerPluginCondition is null)
                {
                    return;
                }

                // A condition check is queued right after subscribing, so the current state is
                // read without waiting for the first change.
                _deviceManagerPluginCondition.PluginConditionChangeHandler += _peripheralsPluginCondition_PluginConditionChangeHandler;

                // check current framework plugin running condition
                Task.Run(GetCurrentPeripheralsPluginCondition, CancellationToken);

                _log?.Info($"[{nameof(DonglePlugin)}] {nameof(PluginManager_PluginsStarted)} end");
            }
            catch (Exception e)
            {
                _log?.Error(e, $"[{nameof(DonglePlugin)}] {nameof(PluginManager_PluginsStarted)} ... failed: {e.Message}");
            }
        }

        /// <summary>
        /// Events are handled only while a view model exists, which means only after
        /// ConfigureServices has succeeded in OnShown.
        /// </summary>
        private void DeviceManager_DeviceChanged(object sender, SOLTARIX.SA.Common.DeviceChangedEventArgs e)
        {
            _log?.Info($"[{nameof(DonglePlugin)}] DeviceManager_DeviceChanged in ...");
            try
            {
                if (_viewModel != null)
                {
                    // Case-insensitive substring match, so a type such as "usbdongle" also counts;
                    // a null device or any other type falls to the else branch.
                    if (e.device_peripherals != null && e.device_peripherals.LogicalDeviceType.Contains("Dongle", StringComparison.OrdinalIgnoreCase))
                    {

                        // Only PropertyValues events trigger a device-list refresh; other dongle
                        // event types are passed straight to HandleNotification.
                        if (e.type == DeviceChangedType.PropertyValues)
                        {
                            // Example: the shown device has CurrentInstanceID 2 and an event for
                            // the same ID carries InstanceId "3", so the page goes back and the
                            // notification is skipped. A missing or non-numeric InstanceId parses
                            // as 0.
                            if (e.device_peripherals.ID == _viewModel.CurrentDeviceID)
                            {
                                if (_viewModel.CurrentInstanceID != (int.TryParse(e.device_peripherals.Properties?.GetValueOrDefault("InstanceId"), out int instanceId) ? instanceId : 0))
                                {
                                    _viewModel.OnGoBackClicked();
                                    return;
                                }
                            }
                            // Call GetPeripheralsAsync to update device list when device changed
                            //the HandleNotification still order to update the dongle page
                            GetPeripheralsAsync();
                        }

                        // Runs for every dongle event that did not go back, after any refresh, so
                        // the view model sees the updated list first.
                        _viewModel?.HandleNotification(e.type, e.device_peripherals, e.changedProperty);
                        _log?.Info($"[{nameof(DonglePlugin)}] DeviceManager_DeviceChanged end ...");
                    }
                    else if (e.type == DeviceChangedType.PropertyValues || e.type == DeviceChangedType.InstancePropertiesRemoved)
                    {
                        // A PropertyValues or InstancePropertiesRemoved event for a non-dongle or
                        // null device also sends the page back; other event types are ignored.
                        _viewModel.OnGoBackClicked();
                    }
                }
                else
                {
                    _log?.Info($"[{nameof(DonglePlugin)}] DeviceManager_DeviceChanged _viewModel is null.");
                }

            }
            catch (Exception e1)
            {
                _log?.Error(e1, $"[{nameof(DonglePlugin)}] {nameof(DeviceManager_DeviceChanged)} ... failed: {e1.Message}");
            }

        }

        /// <summary>
        /// Queued on the thread pool so whoever raises the condition event is not blocked by the
        /// async query or the lock.
        /// </summary>
        private void _peripheralsPluginCondition_PluginConditionChangeHandler(object sender, EventArgs e)
        {
            // Trigger condition changed
            Task.Run(GetCurrentPeripheralsPluginCondition, CancellationToken);
            _log?.Info($"[{nameof(DonglePlugin)}] {nameof(_peripheralsPluginCondition_PluginConditionChangeHandler)} trigger ...");
        }

        /// <summary>
        /// Only logs the condition it reads and changes no state.
        /// </summary>
        private async Task GetCurrentPeripheralsPluginCondition()
        {
            // The wait sits outside the try, so a cancelled wait ends the task without reaching
            // the finally and never releases a slot it did not take.
            await _lock.WaitAsync(CancellationToken);
            _log?.Info($"[{nameof(DonglePlugin)}] {nameof(GetCurrentPeripheralsPluginCondition)} lock");
            try
            {
                if (_deviceManagerPluginCondition is null)
                {
                    return;
                }

                var pluginCondition = await _deviceManagerPluginCondition.CurrentConditionAsync();

                // Conditions other than error or running produce no log entry.
                if (pluginCondition is PluginErrorCondition)
                {
                    _log?.Info($"[{nameof(DonglePlugin)}] {nameof(GetCurrentPeripheralsPluginCondition)} plugin is in {nameof(PluginErrorCondition)}");
                }
                else if (pluginCondition is PluginRunningCondition)
                {
                    _log?.Info($"[{nameof(DonglePlugin)}] {nameof(GetCurrentPeripheralsPluginCondition)} plugin is in {nameof(PluginRunningCondition)}");
                }

            }
            catch (Exception e)
            {
                _log?.Error(e, $"[{nameof(DonglePlugin)}] {nameof(GetCurrentPeripheralsPluginCondition)} ... failed: {e.Message}");
            }
            finally
            {
                _lock.Release();
                _log?.Info($"[{nameof(DonglePlugin)}] {nameof(GetCurrentPeripheralsPluginCondition)} unlock");
            }
        }
        /// <summary>
        /// Runs synchronously despite its name: task.Result blocks the caller until GetDevices
        /// finishes, and any failure surfaces there, wrapped in an AggregateException, which the
        /// catch logs.
        /// </summary>
        private void GetPeripheralsAsync()
        {
            _log?.Info($"[{nameof(DonglePlugin)}] {nameof(GetPeripheralsAsync)} ... in");
            try
            {
                // Returns at once while the condition handle has not been set in
                // PluginManager_PluginsStarted. That handle stays null when the device
                // manager does not implement IFrameworkPluginConditionNotification, so in that
                // case this returns without refreshing.
                if (_deviceManagerPluginCondition == null)
                {
                    // Writes to the process console rather than to _log.
                    Console.WriteLine("Could not establish communication with SOLTARIX!!");
                    return;
                }
                // No null check is needed here: the condition handle is only ever set by casting
                // this same plugin, and the plugin field is only reassigned while it is null.
                var task = _deviceManagerPlugin.GetDevices();
                _deviceHelper = task.Result;
                // Before ConfigureServices has run the view model is null, so the list is fetched
                // and stored but not shown.
                _viewModel?.PrepareDeviceInfo(_deviceHelper.deviceInfo);

                _log?.Info($"[{nameof(DonglePlugin)}] {nameof(GetPeripheralsAsync)} ... out");
            }
            catch (Exception ex)
            {
                _log?.Error(ex, $"[{nameof(DonglePlugin)}] {nameof(GetPeripheralsAsync)} ... failed: {ex.Message}");
            }
            return;
        }

        /// <summary>
        /// Builds the plugin's container once. Each dependency is registered only if it is
        /// non-null, and DongleViewModel is registered as a singleton, so it is created once and
        /// receives these instances. A device manager still null on the first successful call is
        /// never added later.
        /// </summary>
        private void ConfigureServices()
        {
            _log?.Info($"[{nameof(DonglePlugin)}] ConfigureServices ... in");

            try
            {
                if (_isConfigured)
                {
                    return;
                }

                var serviceCollection = new ServiceCollection();
                if (_console != null)
                {
                    serviceCollection.AddSingleton<IConsole>(_console);
                }
                if (_log != null)
                {
                    serviceCollection.AddSingleton<ILog>(_log);
                }

                if (_deviceManagerPlugin != null)
                {
                    serviceCollection.AddSingleton<IDeviceManagerSA>(_deviceManagerPlugin);
                }

                if (_showPluginManager != null)
                {
                    serviceCollection.AddSingleton<IShowPluginManager>(_showPluginManager);
                }

                serviceCollection.AddSingleton<IPeripheralViewModel, DongleViewModel>();

                PluginIoc.ConfigureServices(serviceCollection.BuildServiceProvider());

                // The cast relies on the registration just above mapping IPeripheralViewModel to
                // DongleViewModel.
                _viewModel = (DongleViewModel)PluginIoc.GetService<IPeripheralViewModel>();
                _isConfigured = true;
                _log?.Info($"[{nameof(DonglePlugin)}] ConfigureServices ... out");

            }
            catch (Exception e)
            {
                _log?.Error(e, $"[{nameof(DonglePlugin)}] ConfigureServices ... failed: {e.Message}");
            }
        }
        #endregion MEMBER METHOD

        #region IConsolePagePlugin

        public string HeaderText
        {
            get
            {
                return "Torritix Dongle";
            }
        }

        /// <summary>
        /// The page host shows LaunchView for this plugin.
        /// </summary>
        public Type PageType
        {
            get
            {
                return typeof(LaunchView);
            }
        }

        /// <summary>
        /// Only subscribes to DeviceChanged; the container, the device list and the current device
        /// are set up in OnShown.
        /// </summary>
        public void OnActivated()
        {
            _log?.Info($"[{nameof(DonglePlugin)}] {nameof(OnActivated)} ... in");
            try
            {
                if (IsEventRegistered == false)
                {
                    if (_deviceManagerPlugin == null)
                    {
                        _deviceManagerPlugin = _pluginManager.FindPluginByType<IDeviceManagerSA>();
                        _log?.Info($"[{nameof(DonglePlugin)}] {nameof(OnActivated)} ... _deviceManagerPlugin null,  FindPlugin again ... ");
                    }

                    if (_deviceManagerPlugin != null)
                    {
                        _deviceManagerPlugin.DeviceChanged += DeviceManager_DeviceChanged;
                        IsEventRegistered = true;
                        _log?.Info($"[{nameof(DonglePlugin)}] {nameof(OnActivated)} ... _deviceManagerPlugin normal ... ");
                    }
                    else
                    {
                        _log?.Info($"[{nameof(DonglePlugin)}] {nameof(OnActivated)} ... _deviceManagerPlugin null,  FindPlugin still failed ... ");
                    }
                }
                _log?.Info($"[{nameof(DonglePlugin)}] {nameof(OnActivated)} ... out");
            }
            catch (Exception e)
            {
                _log?.Error(e, $"[{nameof(DonglePlugin)}] {nameof(OnActivated)} ... failed: {e.Message}");
            }
        }

        /// <summary>
        /// If the device manager still cannot be found, IsEventRegistered stays true, so a later
        /// OnDeactivated retries the unsubscription.
        /// </summary>
        public void OnDeactivated()
        {
            _log?.Info($"[{nameof(DonglePlugin)}] {nameof(OnDeactivated)} ... in");
            try
            {
                if (IsEventRegistered == true)
                {
                    if (_deviceManagerPlugin == null)
                    {
                        _deviceManagerPlugin = _pluginManager.FindPluginByType<IDeviceManagerSA>();
                        _log?.Info($"[{nameof(DonglePlugin)}] {nameof(OnDeactivated)} ... _deviceManagerPlugin null,  FindPlugin again ... ");
                    }

                    if (_deviceManagerPlugin != null)
                    {
                        _deviceManagerPlugin.DeviceChanged -= DeviceManager_DeviceChanged;
                        if (_viewModel != null)
                        {
                            // Called only when the handler was actually removed, together with
                            // clearing the flag.
                            _viewModel.UloadDongle_DTPNotify();
                        }
                        IsEventRegistered = false;
                        _log?.Info($"[{nameof(DonglePlugin)}] {nameof(OnDeactivated)} ... _deviceManagerPlugin normal ... ");
                    }
                    else
                    {
                        _log?.Info($"[{nameof(DonglePlugin)}] {nameof(OnDeactivated)} ... _deviceManagerPlugin null,  FindPlugin still failed ... ");
                    }
                }
                _log?.Info($"[{nameof(DonglePlugin)}] {nameof(OnDeactivated)} ... out");
            }
            catch (Exception e)
            {
                _log?.Error(e, $"[{nameof(DonglePlugin)}] {nameof(OnDeactivated)} ... failed: {e.Message}");
            }
        }

        /// <summary>
        /// The order matters: ConfigureServices must create the view model before
        /// GetPeripheralsAsync can pass it device info, and the device is selected only after that
        /// info is prepared. pluginParameter may be null and is passed through unchanged.
        /// </summary>
        public void OnShown(string? pluginParameter)
        {
            _log?.Info($"[{nameof(DonglePlugin)}] {nameof(OnShown)} ... in");
            try
            {
                if (IsEventRegistered == false)
                {
                    if (_deviceManagerPlugin == null)
                    {
                        _deviceManagerPlugin = _pluginManager.FindPluginByType<IDeviceManagerSA>();
                        _log?.Info($"[{nameof(DonglePlugin)}] {nameof(OnShown)} ... _deviceManagerPlugin null,  FindPlugin again ... ");
                    }

                    if (_deviceManagerPlugin != null)
                    {
                        _deviceManagerPlugin.DeviceChanged += DeviceManager_DeviceChanged;
                        IsEventRegistered = true;
                        _log?.Info($"[{nameof(DonglePlugin)}] {nameof(OnShown)} ... _deviceManagerPlugin normal ... ");
                    }
                    else
                    {
                        _log?.Info($"[{nameof(DonglePlugin)}] {nameof(OnShown)} ... _deviceManagerPlugin null,  FindPlugin still failed ... ");
                    }
                }

                // This call returns at once after the first successful configuration, so later
                // shows only refresh the list and set the device.
                ConfigureServices();
                GetPeripheralsAsync();
                if (_viewModel!= null)
                    _viewModel.SetCurrentDevice(pluginParameter);
                _log?.Info($"[{nameof(DonglePlugin)}] {nameof(OnShown)} ... out");
            }
            catch (Exception e)
            {
                _log?.Error(e, $"[{nameof(DonglePlugin)}] {nameof(OnShown)} ... failed: {e.Message}");
            }

        }

        #endregion IConsolePagePlugin

        #region Destructor or Finalize
        /// <summary>
        /// Removes the handler without checking IsEventRegistered; removing a handler that is not
        /// subscribed has no effect.
        /// </summary>
        ~DonglePlugin()
        {
            _log?.Info($"[{nameof(DonglePlugin)}] ~{nameof(DonglePlugin)} ... in");
            if (_deviceManagerPlugin != null)
            {
                _deviceManagerPlugin.DeviceChanged -= DeviceManager_DeviceChanged;
            }
            _log?.Info($"[{nameof(DonglePlugin)}] ~{nameof(DonglePlugin)} ... out");
        }
        #endregion Destructor or Finalize

    }


}
