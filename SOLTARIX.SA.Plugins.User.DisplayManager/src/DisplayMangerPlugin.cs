/*
 * Exposes the display service of a host plugin: most public methods forward monitor enumeration,
 * capability strings and VCP reads and writes to the IVcpCoreService held in _VcpCorePlugin. When
 * that service is null they return an empty result, false, or the caller's own input. Results for
 * a few VCP codes and function names pass through _displayDataManger, and capability strings pass
 * through _displayModelCache, so repeated reads can skip the device while successful writes update
 * or reset those caches. OnPluginStarting subscribes to PluginsStarted and creates the helpers, so
 * the caching paths only take effect after it runs; Dispose unsubscribes and releases the two
 * caches. _AllInfoMonitors is the shared monitor snapshot: it is replaced by GetMonitors and after
 * an input switch, and refilled in place by Re_GetMonitors. Reset0x52TimerTick keeps two launch
 * flags and can watch a process whose exit resets them.
 */
using Torritix.Client.Framework.Common;
using Torritix.Client.Framework.Common.Annotations;
using Torritix.Client.Framework.Common.PluginConditions;
using Torritix.Client.Framework.Interfaces;
using SOLTARIX.SA.Common;
using SOLTARIX.SA.Common.Interfaces;
using SOLTARIX.SA.Common.Method;
using SOLTARIX.SA.Common.MonitorAudio;
using MonitorAudio = SOLTARIX.SA.Common.MonitorAudio;
using SOLTARIX.SA.Common.Settings;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Net.Http;
using System.Runtime.InteropServices;
using System.Text.Json;
using System.Threading;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using VcpCore.Common;
using VcpCore.Interfaces;
using VcpCore.Plugins;

namespace SOLTARIX.SA.Plugins.User.DisplayManager
{
    /// <summary>
    /// Plugin for Display Manager
    /// </summary>
    [PluginAttribute(
        // class guid: PluginConstants.ClassId
        "{39A9CF54-2EC0-434E-A0BF-49FF43F8C824}",
        // friendly name of the plugin
        pluginName,
        // order group
        PluginOrderGroupType.OrderGroup0,
        // plugin version
        Version = pluginVersion)]
    [Descriptor(Description = pluginDescription)]
    [Publisher(
        Name = publisherCompany,
        Website = publisherWebsite,
        Support = publisherSupport)]
    [PublishedUnelevatedInterface(new Type[] { typeof(IDisplayService) })]
    [DependencyKnownTypes(new Type[] { typeof(IVcpCoreService) })]
    [PluginRequires(Id = "{A409E0AF-E2C3-4568-A194-B2D173DA26D4}", Version = "1.0.0", AllowDynamicResolving = true)]
    public partial class DisplayMangerPlugin : BaseAgentPlugin, IDisplayService
    {
        /// <summary>
        /// plugin name
        /// </summary>
        private const string pluginName = "DisplayManagerPlugin";

        /// <summary>
        /// plugin version
        /// </summary>
        private const string pluginVersion = "1.0.0";

        /// <summary>
        /// plugin description
        /// </summary>
        private const string pluginDescription = "This plugin implements Display Manager Plugin.";

        /// <summary>
        /// publisher company
        /// </summary>
        private const string publisherCompany = "Torritix Technologies";

        /// <summary>
        /// publisher website
        /// </summary>
        private const string publisherWebsite = "https://www.torritix.com";

        /// <summary>
        /// publisher support information
        /// </summary>
        private const string publisherSupport = "This plugin implements Display Manager Plugin.";

        /// <summary>
        /// Agent
        /// </summary>
        private IAgent _agent;

        /// <summary>
        /// PluginLogId
        /// </summary>
        private const string PluginLogId = "DisplayManager";

        /// <summary>
        ///  log
        /// </summary>
        private VcpCore.Common.Logs _logs;

        /// <summary>
        /// Interface of the plugin.
        /// </summary>
        private IVcpCoreService _VcpCorePlugin;

        // PluginCondition for service plugins
        private PluginCondition _VcpCorePluginCondition;

        // Evaluated once by the field initializer and again in the constructor, where the value is
        // also written to the debug log.
        private bool _IsAdministrator = ProcessSecurityHelperWrapper.IsCurrentProcessRunningElevated();
        private bool isLockOrientation = false;
        private bool isSWSetOrientation = false;

        /// <summary>
        /// CreateProcessExitEvent
        /// </summary>
        private Process uiProcess = null;

        // The three helpers stay null until OnPluginStarting creates them, so every use below
        // either checks for null or uses the null-conditional operator; Dispose releases the data
        // manager and the model cache.
        private DisplayVCPMethod _displayVCPMethod;
        private DisplayDataManger _displayDataManger;
        private DisplayModelCache _displayModelCache;

        // Shared monitor snapshot; GetMonitors and the "Input Select" write replace the list
        // object, while Re_GetMonitors clears and refills the existing object, so a reference
        // taken earlier may or may not see later refreshes depending on which path ran.
        private List<MonitorInfo> _AllInfoMonitors = new List<MonitorInfo>();
        private Dictionary<string, SOLTARIX.SA.Common.Display_Firmwares_item> _DisplayMetadatData;
        private ISettingsManagerDev _SettingsPlugin;
        private IDisplayProperties _DisplayPropertiesPlugin;
        private PluginCondition _DisplayPropertiesPluginCondition;
        private IPipPbpService _pipPbpService;
        private PluginCondition _pipPbpPluginCondition;
        private bool _isEaPluginConfigured;
        private SOLTARIX.SA.Common.Interfaces.IEasyArrangeService _eaService;
        private PluginCondition _eaPluginCondition;
        private bool GamingChangeEventByPass;
        private bool MonitoraAudioChangeEventByPass;
        private bool MonitoraAudioChangeEventVolumeByPass;
        [Obsolete]
        private readonly Debouncer<(MonitorInfo, int, VcpCore.Common.Logs)> _MonitorDebouncer;
        [Obsolete]
        private readonly Debouncer<(MonitorInfo, int, bool, VcpCore.Common.Logs)> _Debouncer;

        public event EventHandler<VcpCore.Common.VCPchangedEventArgs> VCPchanged;
        public event EventHandler<VcpCore.Common.DDCCIchangedEventArgs> DDCCIStatuschanged;
        public event EventHandler<VcpCore.Common.DisplaychangedEventArgs> Displaychanged;
        public event EventHandler<VcpCore.Common.MonitorinfoUpdateEventArgs> MonitorinfoUpdated;
        // Static, so every instance of the plugin reads and writes the same ALS configuration
        // list; GetMonitors clears it whenever the core service reports no monitors.
        public static List<SOLTARIX.SA.Common.ALSConfig> AllALSConfig
        {
            get => allALSConfig;
            set => allALSConfig = value;
        }
        public event EventHandler<bool> HDRChangeEvent;
        public event EventHandler<GamingDisplayPropertiesInfo> GamingChangeEvent;
        public event EventHandler<MonitorAudio.MonitorAudioInfo> MonitorAudioChangeEvent;
        public event EventHandler<MonitorAudio.MonitorAudioInfo> OSAudioChangeEvent;
        public event EventHandler<bool> SetSkipInOutEvent;
        public event EventHandler<SOLTARIX.SA.Common.DisplayPropertiesInfo> DisplayPropertiesChangeEvent;

        // Rebuilt as a new dictionary on each GetInputSourcelist call, so a dictionary returned
        // earlier keeps its old contents instead of being changed by later calls.
        Dictionary<string, InputInfo> inputSourcelist = new Dictionary<string, InputInfo>();
        List<string> usbUpstreamList = new List<string>();

        private string _getVCPCapabilities = string.Empty;
        private readonly object _PluginConditionLock = new object();
        // Held for the whole of GetMonitors, so concurrent callers query the core service one at a
        // time and never interleave their writes to _AllInfoMonitors.
        private readonly object _GetMonitorsLock = new object();
        private readonly object _ALSVCPChangeLock = new object();
        private Dictionary<string, PCsInfo> _PCsList = new Dictionary<string, PCsInfo>();
        // Lookup from four-character bit strings to upstream port labels; for example the key
        // "1010" gives "USB-C3" and "1101" gives "Thunderbolt2", and any key not listed has no
        // entry.
        private Dictionary<string, string> USBUplink = new Dictionary<string, string>
        {
            { "0000", "USB-B1" },
            { "0001", "USB-B2" },
            { "1000", "USB-C1" },
            { "1001", "USB-C2" },
            { "1010", "USB-C3" },
            { "1011", "USB-C4" },
            { "1100", "Thunderbolt1" },
            { "1101", "Thunderbolt2" }
        };

        // Two-character variant of the same lookup, covering four keys only: "00" gives "USB-B1"
        // and "11" gives "USB-C2".
        private Dictionary<string, string> USBUplink_E7 = new Dictionary<string, string>
        {
            { "00", "USB-B1" },
            { "01", "USB-B2" },
            { "10", "USB-C1" },
            { "11", "USB-C2" }
        };
        Dictionary<string, string> USBUpstream = new Dictionary<string, string>();
        // Indexed by orientation number, with index 0 left empty so that 1 to 4 map directly to
        // names; for example index 2 gives "Portrait" and index 3 gives "Landscape_flipped".
        private string[] OrientationString = new string[] { "", "Landscape", "Portrait", "Landscape_flipped", "Portrait_flipped" };
        private string _TestURL = string.Empty;

        /// <summary>
        ///  plugin
        /// </summary>
        /// <param name="agent"></param>
        public DisplayMangerPlugin(IAgent agent)
            : base(agent, PluginLogId)
        {
            // Kept so that OnPluginStarting can subscribe to PluginsStarted and Dispose can
            // unsubscribe from it through the same agent.
            this._agent = agent;
            _IsAdministrator = ProcessSecurityHelperWrapper.IsCurrentProcessRunningElevated();
            // Wraps the base plugin log; this wrapper is handed to DisplayDataManger and used for
            // every debug message in the class.
            _logs = new VcpCore.Common.Logs(this.Log);
            _logs.DebugMsg("[DisplayMangerPlugin] Does DisplayMangerPlugin have Administrator: " + this._IsAdministrator.ToString());
        }

        /// <summary>
        /// Gets a value indicating whether the object is disposed.
        /// </summary>
        public bool IsDisposed { get; private set; }

        /// <summary>
        /// Dispose managed and unmanaged resources.
        /// </summary>
        /// <param name="disposing">Indicates whether the object is being disposed.</param>
        protected override void Dispose(bool disposing)
        {
            // Guard that makes a second Dispose call skip the cleanup, while the base class is
            // still called each time.
            if (!this.IsDisposed)
            {
                if (disposing)
                {
                    // Unsubscribing has to come before _agent is set to null on the next line; in
                    // the reverse order the PluginManager access would hit a null reference.
                    _agent.PluginManager.PluginsStarted -= PluginManagerOnPluginsStarted;

                    this._agent = null;
                    // Null-conditional because the helpers exist only after OnPluginStarting has
                    // run, and Dispose may come earlier.
                    this._displayDataManger?.Dispose();
                    this._displayDataManger = null;

                    this._displayModelCache?.Dispose();
                    this._displayModelCache = null;
                }
                this.IsDisposed = true;
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// called when plugin starts.
        /// </summary>
        protected override void OnPluginStarting()
        {
            // Sets the start condition and subscribes before any helper is built, so the
            // subscription is in place by the time the initializers below run.
            this.PluginCondition = new PluginStartedCondition();
            _agent.PluginManager.PluginsStarted += PluginManagerOnPluginsStarted;

            // The core service is initialized first; the caches that follow wrap its results, and
            // the remaining plugin initializers run last, once the helpers exist.
            InitializeVcpCorePlugin();
            _displayVCPMethod = new DisplayVCPMethod(Log);
            _displayDataManger = new DisplayDataManger(this._logs);
            _displayModelCache = new DisplayModelCache(Log);

            InitializeDisplayPropertiesPlugin();
            InitializePipPbpManagerPlugin();
            InitializeEAPlugin();
        }
        /// <summary>
        /// VCP 16bits
        /// </summary>
        /// <returns></returns>
        public Task<Dictionary<(string deviceNumber, string vcpCode), Dictionary<object, object>>> GetVCPCacheTable()
        {
            _logs.DebugMsg("[DisplayMangerPlugin] DisplayMangerPlugin GetVCPCacheTable  ...");
            // Blocks on the core service's task and rewraps the finished table in a completed
            // task, so the caller never receives a pending task.
            return Task.FromResult(_VcpCorePlugin.GetVCPCacheTable().Result);
        }
        // Both flags start false and are changed only in Reset0x52TimerTick; the getters below
        // return them as completed tasks.
        private bool IsSOLTARIXLaunchEarly = false;
        private bool IsSOLTARIXLaunchNow = false;
        public Task<bool> GetIsSOLTARIXLaunchNow()
        {
            return Task.FromResult(IsSOLTARIXLaunchNow);
        }
        public Task<bool> GetIsSOLTARIXLaunchEarly()
        {
            return Task.FromResult(IsSOLTARIXLaunchEarly);
        }
        /// <summary>
        /// LauncSOLTARIX
        /// </summary>
        /// <returns></returns>
        public Task<bool> LauncSOLTARIX(string UserId, string soltarixExePath)
        {

            _logs.DebugMsg("LauncSOLTARIX CheckDeviceFirstTimesToConnect UserId : " + UserId + ", StartProcess ... ");
            bool result = false;

            // The path is validated first, and the process is started only when validation
            // succeeds, so the result is true only if both steps pass.
            result = SOLTARIXFileSecurity.ValidateFilePath(soltarixExePath, out var errorText, false, false);
            if (result)
            {
                // UseShellExecute lets the operating system shell start the file; a null logger is
                // passed, so failures appear only through the debug messages below.
                result = SOLTARIXFileSecurity.StartProcessSafely(
                    (ILog)null,
                    new ProcessStartInfo
                    {
                        FileName = soltarixExePath,
                        UseShellExecute = true
                    }
                    );
                if (!result)
                {
                    _logs.DebugMsg("LauncSOLTARIX CheckDeviceFirstTimesToConnect StartProcessSafely fail");
                }
            }
            else
            {
                _logs.DebugMsg("LauncSOLTARIX CheckDeviceFirstTimesToConnect ValidateFilePath fail");
            }

            return Task.FromResult(result);
        }

        /// <summary>
        /// Reset0x52TimerTick
        /// </summary>
        /// <param name="millisecond"></param>
        /// <returns></returns>
        public Task Reset0x52TimerTick(int millisecond, int processID = -255)
        {
            _logs.DebugMsg("[DisplayMangerPlugin] DisplayMangerPlugin received Reset0x52TimerTick: " + millisecond.ToString()
                +$" requested, process ID[{processID}]");
            // -255 is the default that means "no process given"; any other ID, including 0, is
            // passed to CreateProcessExitEvent, and its returned success flag is not examined
            // here.
            if(-255 != processID)
            {
                CreateProcessExitEvent(processID);
            }
            // Without a core service the interval is not forwarded, but the launch flags below are
            // still updated.
            if (_VcpCorePlugin != null)
            {
                _VcpCorePlugin.Reset0x52TimerTick(millisecond);
            }
            // The previous state is copied before IsSOLTARIXLaunchNow is overwritten, so
            // GetIsSOLTARIXLaunchEarly reports the state from before the latest timer reset.
            IsSOLTARIXLaunchEarly = IsSOLTARIXLaunchNow;// store value to other variable.
            // Only an interval of exactly 2000 sets the launch-now flag; any other value clears
            // it. For example, calling with 2000 and then with 8000 leaves Early true and Now
            // false, while the first call alone leaves Early false and Now true.
            if(millisecond == 2000)
            {
                IsSOLTARIXLaunchNow = true;
                _logs.DebugMsg("[DisplayMangerPlugin] Reset0x52TimerTick: millisecond = 2000 , UI Open");
            }
            else
            {
                IsSOLTARIXLaunchNow = false;
                // The message names 8000, but this branch is taken for every interval other than
                // 2000.
                _logs.DebugMsg("[DisplayMangerPlugin] Reset0x52TimerTick: millisecond = 8000 , UI Close");
            }
            return Task.CompletedTask;
        }

        /// <summary>
        /// SetIsUserActive
        /// </summary>
        /// <param name="IsUserActive"></param>
        /// <returns></returns>
        public Task SetIsUserActive(bool IsUserActive, bool IsStopReceiveDisplaychanged = false)
        {
            _logs.DebugMsg("[DisplayMangerPlugin] DisplayMangerPlugin received SetIsUserActive: " + IsUserActive.ToString() + " requested ...");
            if (_VcpCorePlugin != null)
            {
                _VcpCorePlugin.SetIsUserActive(IsUserActive, IsStopReceiveDisplaychanged);
            }
            return Task.CompletedTask;
        }
        /// <summary>
        /// CancelVcpTask
        /// </summary>
        /// <returns></returns>
        public Task CancelVcpTask(Guid user_guid)
        {
            _logs.DebugMsg("[DisplayMangerPlugin] DisplayMangerPlugin received CancelVcpTask: " + user_guid.ToString() + " requested ...");
            if (_VcpCorePlugin != null)
            {
                _VcpCorePlugin.CancelVcpTask(user_guid);
            }
            return Task.CompletedTask;
        }
        /// <summary>
        /// CreateProcessExitEvent
        /// </summary>
        /// <returns></returns>
        private Task<bool> CreateProcessExitEvent(int processID)
        {
            bool result = true;
            try
            {
                // GetProcessById throws ArgumentException when no process has that ID; that case
                // returns false and is logged. Each successful call replaces uiProcess with the
                // new process object.
                uiProcess = System.Diagnostics.Process.GetProcessById(processID);
                // Exited is raised only when EnableRaisingEvents is true, so it is set before the
                // handler is attached.
                uiProcess.EnableRaisingEvents = true;
                // the monitor event on whether the exe process is exit
                uiProcess.Exited += Process_Exited;
            }
            catch (ArgumentException ex)
            {
                result = false;
                WriteLog($"Process with ID {processID} is not running: {ex.Message}",
                    log_type.error);
            }
            return Task.FromResult(result);
        }

        // Event handler for the watched process; it runs on whatever thread raises Exited and uses
        // async void because event handlers cannot return a task.
        private async void Process_Exited(object sender, EventArgs e)
        {
            // Clears the reference, then calls the reset with the default process ID of -255, so
            // no new exit hook is created from inside the handler.
            uiProcess = null;
            // The interval 8000 falls into the non-2000 branch of Reset0x52TimerTick, which sets
            // IsSOLTARIXLaunchNow to false.
            await Reset0x52TimerTick(8000);
        }

        /// <summary>
        /// GetMonitors
        /// </summary>
        /// <returns></returns>
        public Task<List<VcpCore.Common.MonitorInfo>> GetMonitors()
        {
            // The lock spans the blocking call to the core service, so a slow device enumeration
            // delays every other GetMonitors caller.
            lock (_GetMonitorsLock)
            {
                _logs.DebugMsg("[DisplayMangerPlugin] DisplayMangerPlugin received GetMonitors requested ...");
                if (_VcpCorePlugin != null)
                {
                    // ToList copies the core result, and the next line copies it again, so the
                    // returned list and _AllInfoMonitors are separate objects that the caller can
                    // change without affecting the cache.
                    var list = _VcpCorePlugin.GetMonitors().Result.ToList();
                    _AllInfoMonitors = new List<MonitorInfo>(list);
                    _logs.DebugMsg("[DisplayMangerPlugin] GetMonitors() AllInfoMonitors.count is " + _AllInfoMonitors.Count.ToString());
                    // An empty monitor set also empties the shared static ALS configuration, so no
                    // ALS entries outlive their monitors.
                    if (_AllInfoMonitors == null || _AllInfoMonitors.Count == 0)
                    {
                        AllALSConfig.Clear();
                        _logs.DebugMsg("[DisplayMangerPlugin] GetMonitors() AllALSConfig Clear ");
                    }
                    return Task.FromResult(list);
                }
                else
                {
                    _logs.DebugMsg("[DisplayMangerPlugin] _VcpCorePlugin is null");
                    return Task.FromResult(new List<VcpCore.Common.MonitorInfo>());
                }
            }
        }
        // Unlike GetMonitors this path takes no lock. It awaits the core refresh with the caller's
        // token, and any exception, including the OperationCanceledException from cancellation, is
        // logged and turned into an empty list.
        public async Task<List<MonitorInfo>> Re_GetMonitors(CancellationToken Token)
        {
            try
            {
                _logs.DebugMsg("[DisplayMangerPlugin] DisplayMangerPlugin received Re_GetMonitors requested ...");
                if (_VcpCorePlugin != null)
                {
                    var list = (await _VcpCorePlugin.Re_GetMonitors(Token)).ToList();
                    // Refills the existing list object in place instead of replacing it, so
                    // holders of the current _AllInfoMonitors reference see the new monitors.
                    _AllInfoMonitors.Clear();
                    _AllInfoMonitors.AddRange(new List<MonitorInfo>(list));
                    _logs.DebugMsg("[DisplayMangerPlugin] Re_GetMonitors() AllInfoMonitors.count is " + _AllInfoMonitors.Count.ToString());

                    // Called only after the cached list holds the new monitors; if the core call
                    // fails neither of these two calls runs.
                    InitializeAllALSInfo();
                    NotifyEAPluginAllInfoMonitorsChanged();
                    _logs.DebugMsg("[DisplayMangerPlugin] Re_GetMonitors() exit");
                    return list;
                }
                else
                {
                    _logs.DebugMsg("[DisplayMangerPlugin] _VcpCorePlugin is null");
                    return new List<MonitorInfo>();
                }
            }
            catch (Exception ex)
            {
                WriteLog("Re_GetMonitors() AllInfoMonitors Exception is " + ex.Message,
                    log_type.error);
                return new List<MonitorInfo>();
            }

        }
        /// <summary>
        /// MultiCommandsRun
        /// </summary>
        /// <param name="_multiCommands"></param>
        /// <returns></returns>
        public Task<List<VcpCore.Common.MultiCommandArch>> MultiCommandsRun(List<VcpCore.Common.MultiCommandArch> _multiCommands)
        {
            _logs.DebugMsg("[DisplayMangerPlugin] DisplayMangerPlugin received MultiCommandsRun requested ...");
            _logs.DebugMsg($"[DisplayMangerPlugin] MultiCommands count is {_multiCommands.Count}");
            // Starts from a copy of the input, so with no core service the caller gets its own
            // commands back unchanged rather than an empty list.
            List<VcpCore.Common.MultiCommandArch> result_multiCommands = _multiCommands.ToList();
            if (_VcpCorePlugin != null)
            {

                result_multiCommands = _VcpCorePlugin.MultiCommandsRun(_multiCommands).Result.ToList();
            }
            else
            {
                _logs.DebugMsg("[DisplayMangerPlugin] _VcpCorePlugin is null");
            }

            return Task.FromResult(result_multiCommands);
        }
        /// <summary>
        /// GetCapabilitiesString
        /// </summary>
        /// <param name="monitorInfo"></param>
        /// <returns></returns>
        public Task<string> GetCapabilitiesString(VcpCore.Common.MonitorInfo monitorInfo, Guid guid = default(Guid), VcpCore.Common.Priority priority = VcpCore.Common.Priority.Normal)
        {
            _logs.DebugMsg("[DisplayMangerPlugin] DisplayMangerPlugin received GetCapabilitiesString requested ...");
            _logs.DebugMsg("[DisplayMangerPlugin] TargetMonitor DisplayName is " + monitorInfo.DisplayName);
            _logs.DebugMsg("[DisplayMangerPlugin] TargetMonitor AliasDeviceName is " + monitorInfo.AliasDeviceName);
            string result_getvcp = string.Empty;
            // A model's capabilities are read over DDC/CI once and then kept in the model cache.
            if (_displayModelCache?.ReadSpecificTypeFromCache(monitorInfo, ModelCacheType.Capabilities) is string cached && cached.Length > 0)
            {
                return Task.FromResult(cached);
            }
            if (_VcpCorePlugin != null)
            {
                result_getvcp = _VcpCorePlugin.GetCapabilitiesString(monitorInfo, guid, priority).Result;
                // Only non-empty strings are stored, so a failed or empty read is retried against
                // the device on the next call.
                if (!string.IsNullOrEmpty(result_getvcp))
                {
                    _displayModelCache?.WriteSpecificTypeToCache(monitorInfo, ModelCacheType.Capabilities, result_getvcp);
                }
            }
            else
            {
                _logs.DebugMsg("[DisplayMangerPlugin] _VcpCorePlugin is null");
            }

            return Task.FromResult(result_getvcp);
        }
        /// <summary>
        /// GetVCPCapabilities
        /// </summary>
        /// <param name="monitorInfo"></param>
        /// <returns></returns>
        public Task<string> GetVCPCapabilities(VcpCore.Common.MonitorInfo monitorInfo, Guid guid = default(Guid), VcpCore.Common.Priority priority = VcpCore.Common.Priority.Normal)
        {
            _logs.DebugMsg("[DisplayMangerPlugin] DisplayMangerPlugin received GetVCPCapabilities requested ...");
            _logs.DebugMsg("[DisplayMangerPlugin] TargetMonitor DisplayName is " + monitorInfo.DisplayName);
            _logs.DebugMsg("[DisplayMangerPlugin] TargetMonitor AliasDeviceName is " + monitorInfo.AliasDeviceName);
            // No caching on this path; every call goes to the core service, and the result stays
            // empty when that service is null.
            string result_getvcp = string.Empty;
            if (_VcpCorePlugin != null)
            {
                result_getvcp = _VcpCorePlugin.GetVCPCapabilities(monitorInfo, guid, priority).Result;
            }
            else
            {
                _logs.DebugMsg("[DisplayMangerPlugin] _VcpCorePlugin is null");
            }

            return Task.FromResult(result_getvcp);
        }
        /// <summary>
        /// GetVCPCapability
        /// </summary>
        /// <param name="monitorInfo"></param>
        /// <param name="code"></param>
        /// <param name="isVCP"></param>
        /// <returns></returns>
        public Task<ObjGetVCP> GetVCPCapability(VcpCore.Common.MonitorInfo monitorInfo, byte code, Guid guid = default(Guid), int opt = 0, VcpCore.Common.Priority priority = VcpCore.Common.Priority.Normal, bool isVCP = false)
        {
            _logs.DebugMsg("[DisplayMangerPlugin] DisplayMangerPlugin received GetVCPCapability requested ...");
            _logs.DebugMsg("[DisplayMangerPlugin] TargetMonitor DisplayName is " + monitorInfo.DisplayName);
            _logs.DebugMsg("[DisplayMangerPlugin] TargetMonitor AliasDeviceName is " + monitorInfo.AliasDeviceName);
            _logs.DebugMsg("[DisplayMangerPlugin] VcpCode is " + BitConverter.ToString(new byte[] { code }));
            _logs.DebugMsg("[DisplayMangerPlugin] opt is " + opt.ToString());
            // Defaults to a failed result with a null value, which is what the caller gets when
            // neither the cache nor the core service supplies one.
            ObjGetVCP result = new ObjGetVCP(); result.result = false; result.value = null;

            // Passing isVCP as true skips the cache and forces a device read. Only codes 0xE2 and
            // 0xE9 are served from the data manager; every other code falls through to the core
            // service.
            if (!isVCP && _displayDataManger != null)
            {
                uint cachedValue;
                switch (code)
                {
                    case 0xE2:
                        if (_displayDataManger.GetMonitorE2(monitorInfo, out cachedValue))
                        {
                            result.result = true;
                            result.value = cachedValue;
                            return Task.FromResult(result);
                        }
                        break;
                    case 0xE9:
                        if (_displayDataManger.GetMonitorE9(monitorInfo, out cachedValue))
                        {
                            result.result = true;
                            result.value = cachedValue;
                            return Task.FromResult(result);
                        }
                        break;
                    default:
                        break;
                }
            }

            if (_VcpCorePlugin != null)
            {
                result = _VcpCorePlugin.GetVCPCapability(monitorInfo, code, guid, opt, priority).Result;
                // A successful device read of 0xE2 or 0xE9 refreshes the cache, so a first call
                // for 0xE9 reads the device and a second call with isVCP false returns the stored
                // value. The value must be a boxed uint for these codes, or the unboxing cast
                // throws.
                if (result.result && _displayDataManger != null)
                {
                    switch (code)
                    {
                        case 0xE2:
                            _displayDataManger.SetMonitorE2(monitorInfo, (uint)result.value);
                            break;
                        case 0xE9:
                            _displayDataManger.SetMonitorE9(monitorInfo, (uint)result.value);
                            break;
                        default:
                            break;
                    }
                }
            }
            else
            {
                _logs.DebugMsg("[DisplayMangerPlugin] _VcpCorePlugin is null");
            }

            return Task.FromResult(result);
        }
        /// <summary>
        /// GetVCPCapability
        /// </summary>
        /// <param name="monitorInfo"></param>
        /// <param name="code"></param>
        /// <param name="isVCP"></param>
        /// <returns></returns>
        public Task<VcpCore.Common.ObjGetVCP> GetVCPCapability(VcpCore.Common.MonitorInfo monitorInfo, string FunctionName, Guid guid = default(Guid), int opt = 0, VcpCore.Common.Priority priority = VcpCore.Common.Priority.Normal, bool isVCP = false)
        {
            _logs.DebugMsg("[DisplayMangerPlugin] DisplayMangerPlugin received GetVCPCapability requested ...");
            _logs.DebugMsg("[DisplayMangerPlugin] TargetMonitor DisplayName is " + monitorInfo.DisplayName);
            _logs.DebugMsg("[DisplayMangerPlugin] TargetMonitor AliasDeviceName is " + monitorInfo.AliasDeviceName);
            _logs.DebugMsg("[DisplayMangerPlugin] VcpCode is " + FunctionName);
            _logs.DebugMsg("[DisplayMangerPlugin] opt is " + opt.ToString());

            // Same default failed result as the byte overload.
            VcpCore.Common.ObjGetVCP result = new VcpCore.Common.ObjGetVCP(); result.result = false; result.value = null;
            string old_val;
            // Any function name the data manager holds is answered from the cache unless isVCP is
            // true.
            if (!isVCP && _displayDataManger != null && _displayDataManger.GetDisplayData_string(monitorInfo, FunctionName, out old_val))
            {
                result.result = true;
                result.value = old_val;
                return Task.FromResult(result);
            }
            if (_VcpCorePlugin != null)
            {
                result = _VcpCorePlugin.GetVCPCapability(monitorInfo, FunctionName, guid, opt, priority).Result;
                // Only "colorpreset" and "DOLBYVISION" are written back, compared with
                // case-sensitive Equals, so other names are read from the device on every call.
                if (result.result && _displayDataManger != null && (FunctionName.Equals("colorpreset") || FunctionName.Equals("DOLBYVISION")))
                {
                    // Only string values are cached; a value of any other type is logged and left
                    // out of the cache, and the result is still returned.
                    string val = result.value as string; // use as keyword , to convert result.value 
                    if (val != null)
                    {
                        if (_displayDataManger.SetDisplayData_string(monitorInfo, FunctionName, val))
                        {
                            _logs.DebugMsg("FunctionName : " + FunctionName + ", result.value : " + val);
                        }
                    }
                    else
                    {
                        _logs.DebugMsg("result.value type is not string.");
                    }
                }

            }
            else
            {
                _logs.DebugMsg("[DisplayMangerPlugin] _VcpCorePlugin is null");
            }

            return Task.FromResult(result);
        }

        /// <summary>
        /// SetVCPCapability
        /// </summary>
        /// <param name="monitorInfo"></param>
        /// <param name="code"></param>
        /// <param name="val"></param>
        /// <returns></returns>
        public Task<bool> SetVCPCapability(VcpCore.Common.MonitorInfo monitorInfo, byte code, uint val, Guid guid = default(Guid), VcpCore.Common.Priority priority = VcpCore.Common.Priority.Normal)
        {
            _logs.DebugMsg("[DisplayMangerPlugin] DisplayMangerPlugin received SetVCPCapability requested ...");
            _logs.DebugMsg("[DisplayMangerPlugin] TargetMonitor DisplayName is " + monitorInfo.DisplayName);
            _logs.DebugMsg("[DisplayMangerPlugin] TargetMonitor AliasDeviceName is " + monitorInfo.AliasDeviceName);
            _logs.DebugMsg("[DisplayMangerPlugin] VcpCode is " + BitConverter.ToString(new byte[] { code }));
            _logs.DebugMsg("[DisplayMangerPlugin] val is " + val.ToString());
            // Stays false when the core service is null, and in that case no cache is touched.
            bool result = false;
            if (_VcpCorePlugin != null)
            {
                result = _VcpCorePlugin.SetVCPCapability(monitorInfo, code, val, guid, priority).Result;
                if (_displayDataManger != null)
                {
                    // Cache upkeep after a successful write only: 0x04 resets every cached entry
                    // for the monitor, 0x05 and 0x08 reset the "COLOR" group, and 0xE9 stores the
                    // written value, so a later cached 0xE9 read returns it without asking the
                    // device. A failed write leaves the cache as it was.
                    if (result && code == 0x04)
                    {
                        _displayDataManger.ResetDisplayData(monitorInfo, "ALL");
                    }
                    if (result && (code == 0x05 || code == 0x08))
                    {
                        _displayDataManger.ResetDisplayData(monitorInfo, "COLOR");
                    }
                    if (result && code == 0xE9)
                    {
                        if (_displayDataManger != null)
                        {
                            _displayDataManger.SetMonitorE9(monitorInfo, val);
                        }
                    }
                }

            }
            else
            {
                _logs.DebugMsg("[DisplayMangerPlugin] _VcpCorePlugin is null");
            }
            return Task.FromResult(result);
        }

        /// <summary>
        /// SetVCPCapability
        /// </summary>
        /// <param name="monitorInfoX"></param>
        /// <param name="FunctionName"></param>
        /// <param name="val"></param>
        /// <returns></returns>
        public Task<bool> SetVCPCapability(VcpCore.Common.MonitorInfo monitorInfoX, string FunctionName, string val, Guid guid = default(Guid), VcpCore.Common.Priority priority = VcpCore.Common.Priority.Normal)
        {
            _logs.DebugMsg("[DisplayMangerPlugin] DisplayMangerPlugin received SetVCPCapability requested ...");
            _logs.DebugMsg("[DisplayMangerPlugin] TargetMonitor DisplayName is " + monitorInfoX.DisplayName);
            _logs.DebugMsg("[DisplayMangerPlugin] TargetMonitor AliasDeviceName is " + monitorInfoX.AliasDeviceName);
            _logs.DebugMsg("[DisplayMangerPlugin] FunctionName is " + FunctionName);
            _logs.DebugMsg("[DisplayMangerPlugin] val is " + val);
            bool result = false;
            if (_VcpCorePlugin != null)
            {
                result = _VcpCorePlugin.SetVCPCapability(monitorInfoX, FunctionName, val, guid, priority).Result;
                // After a successful input switch the monitor list is fetched again through
                // GetMonitors, which also takes _GetMonitorsLock and assigns _AllInfoMonitors
                // itself.
                if (result && FunctionName.Equals("Input Select"))
                {
                    _AllInfoMonitors = GetMonitors().Result;
                }
                // Keeps the cached preset in line with the value just written, so the string
                // GetVCPCapability overload returns the new preset without a device read.
                if (result && FunctionName.Equals("colorpreset"))
                {
                    _displayDataManger.SetDisplayData_string(monitorInfoX, FunctionName, val);
                }
            }
            else
            {
                _logs.DebugMsg("[DisplayMangerPlugin] _VcpCorePlugin is null");
            }
            return Task.FromResult(result);
        }

        /// <summary>
        /// GetInputSourcelist
        /// </summary>
        /// <returns></returns>
        public Task<Dictionary<string, InputInfo>> GetInputSourcelist(VcpCore.Common.MonitorInfo monitorInfo)
        {
            // A fresh dictionary is stored in the field on every call, so a failed read yields an
            // empty dictionary instead of the previous list.
            inputSourcelist = new Dictionary<string, InputInfo>();
            int count = 0;
            ObjGetVCP result;
            ObjGetVCP result_let = new ObjGetVCP();
            result = 
                GetVCPCapability(monitorInfo, (byte)0xE7).Result;
            // Goes through the string overload with isVCP false, so a cached "inputsourcelist"
            // entry is used before the device is asked.
            result_let =
                GetVCPCapability(monitorInfo, "inputsourcelist").Result;
            if (result_let.result)
            {
                // The value must be a List of InputSourceObject; any other type, or null, is
                // logged and leaves the dictionary empty.
                var inputSources = result_let.value as System.Collections.Generic.List<VcpCore.Common.InputSourceObject>; // "as" is a keyword to convert type
                if (inputSources != null)
                {
                    foreach (VcpCore.Common.InputSourceObject lst_tmp in inputSources)
                    {
                        InputInfo info = new InputInfo();
                        info.InputName = lst_tmp.Name;
                        info.Code = lst_tmp.value;
                        // USB upstream is left empty for every entry this method builds.
                        info.USBUpstream = string.Empty;
                        // Entries are keyed by name, so duplicate names keep only the last one;
                        // for example, two sources both named "HDMI1" with codes 17 and then 18
                        // end up as a single entry with code 18.
                        if (inputSourcelist.ContainsKey(lst_tmp.Name))
                        {
                            inputSourcelist[lst_tmp.Name] = info;
                        }
                        else
                        {
                            inputSourcelist.Add(lst_tmp.Name, info);
                        }
                        count += 1;
                    }
                }
                else
                {
                    _logs.DebugMsg("[GetInputSourcelist] inputSources type is error.");
                }
            }
            return Task.FromResult(inputSourcelist);
        }

        /// <summary>
        /// WriteLog
        /// </summary>
        /// <param name="text"></param>
        /// <param name="log_type"></param>
        /// <param name="memberName"></param>
        /// <param name="sourceFilePath"></param>
        /// <param name="sourceLineNumber"></param>
        private void WriteLog(string text, log_type log_type = log_type.info, [CallerMemberName] string memberName = "", [CallerFilePath] string sourceFilePath = "", [CallerLineNumber] int sourceLineNumber = 0)
        {
            // A null or empty text is normalized to an empty string, so the prefix and caller
            // details are still written.
            if (string.IsNullOrEmpty(text))
            {
                text = "";
            }
            // The caller attributes fill in the member name and source line; for example, a call
            // from Re_GetMonitors with "x" produces "[DisplayMangerPlugin] x, Caller
            // Name:Re_GetMonitors, Source Line" followed by that line.
            text = $"[DisplayMangerPlugin] {text}, Caller Name:{memberName}, Source Line {sourceLineNumber}";
            // Nothing is written when the base Log is null, and any log_type other than info or
            // error is dropped by the default branch.
            if (this.Log != null)
            {
                switch (log_type)
                {
                    case log_type.info:
                        this.Log.Info(text);
                        break;
                    case log_type.error:
                        this.Log.Error(text);
                        break;

                    default:
                        break;
                }
            }
        }

        #region Function Name that meaningless for US20220120(set to true by default for the subsequent need for developers to decide) 
        // Readonly timestamp map keyed by string; the reference never changes, but its contents
        // can, and _SettingsPluginConditionLock is declared beside it.
        private readonly Dictionary<string, DateTime> LastProcessedTimestamps = new Dictionary<string, DateTime>();
        private readonly object _SettingsPluginConditionLock = new object();


        #endregion
    }
}
