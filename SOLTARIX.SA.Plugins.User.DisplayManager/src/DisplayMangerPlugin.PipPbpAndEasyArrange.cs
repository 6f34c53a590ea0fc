/*
 * Exposes monitor details and picture-in-picture, picture-by-picture and window-arrangement
 * operations by forwarding to three helper plugins, which are looked up once through the agent's
 * plugin manager. Each Initialize method finds its plugin and subscribes to its condition changes
 * if it reports them. It then reads the current condition on a background task and stores it under
 * the shared _PluginConditionLock. Once the display-properties plugin reaches a started or running
 * condition, HDR change events are subscribed. The arrangement plugin's edit and settings events
 * are subscribed only once and re-raised to this plugin's own subscribers on the thread pool. Most
 * public methods forward to the matching plugin and return false, null or an empty value when it
 * is absent.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Threading.Tasks;
using SOLTARIX.SA.Common;
using SOLTARIX.SA.Common.Display;
using Torritix.Client.Framework.Common;
using Torritix.Client.Framework.Common.Annotations;
using Torritix.Client.Framework.Common.PluginConditions;
using Torritix.Client.Framework.Interfaces;
using VcpCore.Common;
using VcpCore.Interfaces;
using SOLTARIX.SA.Common.Interfaces;
using SOLTARIX.SA.Common.Method;
using Newtonsoft.Json.Linq;
using System.Collections.Immutable;
using System.Xml.Linq;
using static SOLTARIX.SA.Common.PCsInfo;

namespace SOLTARIX.SA.Plugins.User.DisplayManager
{
    public partial class DisplayMangerPlugin : BaseAgentPlugin, IDisplayService
    {
        /// <summary>
        /// Reads the supported orientations from a capability string: it takes the text after the
        /// first "AA(" up to the next ")", splits it on single spaces, skips "00" tokens and any
        /// token that does not parse as a decimal int, and casts each value minus one to
        /// DisplayOrientation. For example, "....AA(01 03 00)" gives tokens 01, 03 and 00, so it
        /// yields the enum values 0 and 2. Null, empty or short input, or input with no "AA(",
        /// yields an empty array, and any exception is logged and also ends with the partial list.
        /// </summary>
        private DisplayOrientation[] IsSupportOSDOrientation(string s)
        {
            _logs.DebugMsg("[DisplayMangerPlugin] IsSupportWriteOSDOrientation start");
            _logs.DebugMsg($"[DisplayMangerPlugin] IsSupportWriteOSDOrientation s : {s}");
            List<DisplayOrientation> _result = new List<DisplayOrientation>();
            try
            {
                if (!string.IsNullOrEmpty(s))
                {
                    // Strings of 10 characters or fewer are treated as carrying no capability
                    // list.
                    if (s.Length > 10)
                    {
                        if (s.Contains("AA"))
                        {
                            // Contains checks for "AA", but the split needs "AA(", so text with
                            // "AA" and no following parenthesis leaves sp1 with one element and
                            // nothing is added.
                            string[] sp1 = s.Split("AA(");
                            if (sp1.Length >= 2)
                            {
                                _logs.DebugMsg($"[DisplayMangerPlugin] IsSupportWriteOSDOrientation s.Split(AA) : {sp1[1]}");
                                string[] sp2 = sp1[1].Split(")");
                                if (sp2.Length >= 1)
                                {
                                    _logs.DebugMsg($"[DisplayMangerPlugin] IsSupportWriteOSDOrientation ss.Split() step 2 : {sp2[0]}");
                                    string[] ss = sp2[0].Split(" ");
                                    if (ss != null)
                                    {
                                        _logs.DebugMsg($"[DisplayMangerPlugin] IsSupportWriteOSDOrientation ss.Split( ) step 3 : {ss}");
                                        for (var i = 0; i < ss.Length; i++)
                                        {
                                            if (ss[i] != "00")
                                            {
                                                int j;
                                                // Parsing is decimal, so a token such as "0A" fails
                                                // and is skipped, as are empty tokens left by
                                                // repeated spaces.
                                                if (int.TryParse(ss[i], out j))
                                                {
                                                    _result.Add((SOLTARIX.SA.Common.DisplayOrientation)(j - 1));
                                                }
                                            }

                                        }

                                    }
                                }

                            }
                        }
                    }
                }

            }
            catch (Exception e1)
            {
                _logs.DebugMsg($"[DisplayMangerPlugin] IsSupportWriteOSDOrientation error : {e1.Message}");
            }
            _logs.DebugMsg($"[DisplayMangerPlugin] IsSupportWriteOSDOrientation ret.Count : {_result.Count}");
            _logs.DebugMsg("[DisplayMangerPlugin] IsSupportWriteOSDOrientation done");
            return _result.ToArray();
        }


        /// <summary>
        /// Queries VCP code 0xF1 up to three times, stopping early on the first successful read,
        /// and hands the parsed value to DisplayVCPMethod.GetSupportAutoRotation. Returns false if
        /// the plugin is disposed between attempts, if every attempt fails, or if the value does
        /// not parse as an int.
        /// </summary>
        private bool IsSupportAutoRotation(MonitorInfo monitor)
        {
            _logs.DebugMsg($"[DisplayMangerPlugin] {System.Reflection.MethodBase.GetCurrentMethod()?.Name} start");
            int count = 0;
            bool _AutorotationStatus = false;
            ObjGetVCP _x = null;

            do
            {
                // Checked on every attempt so that a plugin being torn down does not go on issuing
                // blocking VCP reads.
                if (IsDisposed)
                {
                    _logs?.DebugMsg(nameof(IsSupportAutoRotation) + " IsDisposed");
                    return false;
                }
                // Blocks on the task's Result, so the calling thread waits for each read in turn.
                _x = GetVCPCapability(monitor, 0xF1, Guid.Empty, 0, Priority.MID_FIRST, false).Result;
                count++;
            } while ((!_x.result) && count < 3);

            if (_x != null)
            {
                if (_x.result)
                {
                    _logs.DebugMsg($"[DisplayMangerPlugin] {System.Reflection.MethodBase.GetCurrentMethod()?.Name} ObjGetVCP is can use");
                    int capa1153value;
                    // The value is converted to text and parsed again, so any value whose ToString
                    // is not a plain integer makes the result false.
                    if (int.TryParse((_x.value).ToString(), out capa1153value))
                    {
                        _logs.DebugMsg($"[DisplayMangerPlugin] {System.Reflection.MethodBase.GetCurrentMethod()?.Name} TryParse is pass");
                        _AutorotationStatus = new DisplayVCPMethod(Log).GetSupportAutoRotation(capa1153value);
                    }
                }
            }
            _logs.DebugMsg($"[DisplayMangerPlugin] {System.Reflection.MethodBase.GetCurrentMethod()?.Name} done ret : {_AutorotationStatus}");
            return _AutorotationStatus;
        }

        /// <summary>
        /// Finds the mode flagged isCurrent and formats it as width, " X ", height; for example,
        /// 2560 by 1440 gives "2560 X 1440". Cached data from _displayDataManger is tried first. If
        /// there is no cache entry or no current mode in it, the display-properties plugin is
        /// queried synchronously. Returns an empty string when that plugin is absent or no mode is
        /// flagged.
        /// </summary>
        public Task<string> GetMonitorCurrentResolution(MonitorInfo monitor)
        {
            string currentResolution = string.Empty;

            // The cache is consulted only inside this check, so without the display-properties
            // plugin even cached data is ignored.
            if (_DisplayPropertiesPlugin != null)
            {
                if (_displayDataManger != null)
                {
                    if (_displayDataManger.GetMonitorDisplayPropertiesInfo(monitor, out var displayPropertiesInfo))
                    {
                        foreach (var properties in displayPropertiesInfo!.SupportedProperties.Properties)
                        {
                            if (properties.isCurrent)
                            {
                                currentResolution = properties.Resolutions_Width.ToString() + " X " + properties.Resolutions_High.ToString();
                                return Task.FromResult(currentResolution);
                            }
                        }
                    }
                }
                // Fallback query, blocking on Result; it runs when the cache had no entry or no
                // current mode.
                var _DisplaySupportedProperties = _DisplayPropertiesPlugin.GetDisplaySupportedProperties(monitor).Result;
                if (_DisplaySupportedProperties != null)
                {
                    foreach (var properties in _DisplaySupportedProperties.SupportedProperties.Properties)
                    {
                        if (properties.isCurrent)
                        {
                            currentResolution = properties.Resolutions_Width.ToString() + " X " + properties.Resolutions_High.ToString();
                            break;
                        }
                    }
                }
            }
            return Task.FromResult(currentResolution);
        }

        /// <summary>
        /// Uses the same cache-then-plugin order as GetMonitorCurrentResolution, but selects the
        /// first mode flagged isRecommended instead of isCurrent. The result has the same "W X H"
        /// format, or an empty string if no mode is flagged.
        /// </summary>
        public Task<string> GetMonitorMaxResolution(MonitorInfo monitor)
        {
            string maxResolution = string.Empty;

            if (_DisplayPropertiesPlugin != null)
            {
                if (_displayDataManger != null)
                {
                    if (_displayDataManger.GetMonitorDisplayPropertiesInfo(monitor, out var displayPropertiesInfo))
                    {
                        foreach (var properties in displayPropertiesInfo!.SupportedProperties.Properties)
                        {
                            if (properties.isRecommended)
                            {
                                maxResolution = properties.Resolutions_Width.ToString() + " X " + properties.Resolutions_High.ToString();
                                return Task.FromResult(maxResolution);
                            }
                        }
                    }

                }
                var _DisplaySupportedProperties = _DisplayPropertiesPlugin.GetDisplaySupportedProperties(monitor).Result;

                if (_DisplaySupportedProperties != null)
                {
                    foreach (var properties in _DisplaySupportedProperties.SupportedProperties.Properties)
                    {
                        if (properties.isRecommended)
                        {
                            maxResolution = properties.Resolutions_Width.ToString() + " X " + properties.Resolutions_High.ToString();
                            break;
                        }
                    }
                }
            }
            return Task.FromResult(maxResolution);
        }

        /// <summary>
        /// Returns the Frequency of the current mode as text, for example "144". It tries the cache
        /// first, then the display-properties plugin, and returns an empty string if neither gives
        /// a current mode.
        /// </summary>
        public Task<string> GetMonitorRefreshRate(MonitorInfo monitor)
        {
            string maxResolution = string.Empty;

            if (_DisplayPropertiesPlugin != null)
            {
                if (_displayDataManger != null)
                {
                    if (_displayDataManger.GetMonitorDisplayPropertiesInfo(monitor, out var displayPropertiesInfo))
                    {
                        foreach (var properties in displayPropertiesInfo!.SupportedProperties.Properties)
                        {
                            if (properties.isCurrent)
                            {
                                maxResolution = properties.Frequency.ToString();
                               
                                return Task.FromResult(maxResolution);
                            }
                        }
                    }

                }
                var _DisplaySupportedProperties = _DisplayPropertiesPlugin.GetDisplaySupportedProperties(monitor).Result;

                if (_DisplaySupportedProperties != null)
                {
                    foreach (var properties in _DisplaySupportedProperties.SupportedProperties.Properties)
                    {
                        if (properties.isCurrent)
                        {
                            maxResolution = properties.Frequency.ToString();
                            break;
                        }
                    }
                }
            }
            return Task.FromResult(maxResolution);
        }
        /// <summary>
        /// Blocks on the plugin's result and rewraps it in a completed task;
        /// DisplayOrientation.Unknown stands for a missing plugin.
        /// </summary>
        public Task<DisplayOrientation> GetCurrentDisplayOrientation(string DisplayName)
        {
            if (_DisplayPropertiesPlugin != null)
            {
                return Task.FromResult(_DisplayPropertiesPlugin.GetCurrentDisplayOrientation(DisplayName).Result);
            }
            return Task.FromResult(DisplayOrientation.Unknown);
        }

        /// <summary>
        /// Idempotent: once a plugin has been found, later calls do nothing, so the condition
        /// handler is added only once. If the plugin does not implement
        /// IFrameworkPluginConditionNotification, no condition is ever stored and HDR events are
        /// never subscribed.
        /// </summary>
        private void InitializeDisplayPropertiesPlugin()
        {
            if (_DisplayPropertiesPlugin != null)
            {
                return;
            }

            //get display properties plugin
            _DisplayPropertiesPlugin = _agent.PluginManager.FindPluginByType<IDisplayProperties>(PluginResolution.PreferDebug);

            //register for display properties plugin condition notification
            IFrameworkPluginConditionNotification? framework_plugin_condition = _DisplayPropertiesPlugin as IFrameworkPluginConditionNotification;
            if (framework_plugin_condition != null)
            {
                framework_plugin_condition.PluginConditionChangeHandler += OnDisplayPropertiesPluginConditionChangeHandler;

                GetCurrentDisplayPropertiesCondition();
            }
        }

        /// <summary>
        /// Runs on the thread pool, so the caller returns before the condition is known. The stored
        /// condition is replaced only for error, started or running conditions; any other result,
        /// including null, leaves the previous value in place.
        /// </summary>
        private void GetCurrentDisplayPropertiesCondition()
        {
            Task.Run(async () =>
            {
                PluginCondition? condition = await (_DisplayPropertiesPlugin as IFrameworkPluginConditionNotification)?.CurrentConditionAsync();

                // The lock is shared with the PipPbp and EA condition updates, so only one of the
                // three stored conditions changes at a time.
                lock (_PluginConditionLock)
                {
                    if (condition is PluginErrorCondition)
                    {
                        _logs.DebugMsg($"[DisplayMangerPlugin] GetCurrentDisplayPropertiesCondition - Display Properties Plugin is in an error condition");
                        _DisplayPropertiesPluginCondition = condition;
                    }
                    else if (condition is PluginStartedCondition)
                    {
                        _logs.DebugMsg($"[DisplayMangerPlugin] GetCurrentDisplayPropertiesCondition - Display Properties Plugin is in a started condition");
                        _DisplayPropertiesPluginCondition = condition;
                        // The handler is removed before it is added, so repeated Started or Running
                        // notifications keep a single HDRChangeEvent subscription.
                        _DisplayPropertiesPlugin.HDRChangeEvent -= OnHDRStatusChangeHandler;
                        _DisplayPropertiesPlugin.HDRChangeEvent += OnHDRStatusChangeHandler;
                    }
                    else if (condition is PluginRunningCondition)
                    {
                        _logs.DebugMsg($"[DisplayMangerPlugin] GetCurrentDisplayPropertiesCondition - Display Properties Plugin is in a running condition");
                        _DisplayPropertiesPluginCondition = condition;
                        _DisplayPropertiesPlugin.HDRChangeEvent -= OnHDRStatusChangeHandler;
                        _DisplayPropertiesPlugin.HDRChangeEvent += OnHDRStatusChangeHandler;
                    }
                }
            });
        }

        /// <summary>
        /// The event arguments are ignored; every notification triggers a fresh query of the
        /// current condition.
        /// </summary>
        private void OnDisplayPropertiesPluginConditionChangeHandler(object sender, EventArgs e)
        {
            GetCurrentDisplayPropertiesCondition();
        }


        /// <summary>
        /// Follows the same find-once and subscribe pattern as InitializeDisplayPropertiesPlugin,
        /// but the PipPbp condition only records state and subscribes to no plugin events.
        /// </summary>
        private void InitializePipPbpManagerPlugin()
        {
            if (_pipPbpService != null)
            {
                return;
            }

            _pipPbpService = _agent.PluginManager.FindPluginByType<IPipPbpService>(PluginResolution.PreferDebug);
            IFrameworkPluginConditionNotification? framework_plugin_condition = _pipPbpService as IFrameworkPluginConditionNotification;
            if (framework_plugin_condition != null)
            {
                framework_plugin_condition.PluginConditionChangeHandler += PipPbpCondition_PluginConditionChangeHandler;

                GetCurrentPipPbpCondition();
            }
        }
        /// <summary>
        /// Stores the settings manager reference supplied by the caller and completes at once;
        /// nothing here checks for null.
        /// </summary>
        public Task GetSettingsPlugin(ISettingsManagerDev SettingsPlugin)
        {
            _SettingsPlugin = SettingsPlugin;
            return Task.CompletedTask;
        }

        /// <summary>
        /// Background query of the PipPbp plugin condition; only error, started and running
        /// conditions overwrite _pipPbpPluginCondition.
        /// </summary>
        private void GetCurrentPipPbpCondition()
        {
            Task.Run(async () =>
            {
                PluginCondition? condition = await (_pipPbpService as IFrameworkPluginConditionNotification)?.CurrentConditionAsync();

                lock (_PluginConditionLock)
                {
                    if (condition is PluginErrorCondition)
                    {
                        _logs.DebugMsg($"[DisplayMangerPlugin] GetCurrentPipPbpCondition - PipPbp Plugin is in an error condition");
                        _pipPbpPluginCondition = condition;
                    }
                    else if (condition is PluginStartedCondition)
                    {
                        _logs.DebugMsg($"[DisplayMangerPlugin] GetCurrentPipPbpCondition -PipPbp Plugin is in a started condition");
                        _pipPbpPluginCondition = condition;
                    }
                    else if (condition is PluginRunningCondition)
                    {
                        _logs.DebugMsg($"[DisplayMangerPlugin] GetCurrentPipPbpCondition -PipPbp Plugin is in a running condition");
                        _pipPbpPluginCondition = condition;
                    }
                }
            });
        }
        private void PipPbpCondition_PluginConditionChangeHandler(object sender, EventArgs e)
        {
            GetCurrentPipPbpCondition();
        }

        /// <summary>
        /// Forwards to the PipPbp plugin; a null array result means the plugin is absent.
        /// </summary>
        public Task<ushort[]> GetPipPbpCapabilitiesWords(MonitorInfo monitorInfo)
        {
            if (_pipPbpService != null)
            {
                return _pipPbpService.GetCapabilitiesWords(monitorInfo);
            }
            // The null-forgiving operator hides that callers can receive null here.
            return Task.FromResult<ushort[]>(null!);
        }

        public Task<bool> SetPipModeOff(MonitorInfo monitorInfo)
        {
            if (_pipPbpService != null)
            {
                return _pipPbpService.SetPipModeOff(monitorInfo);
            }
            return Task.FromResult<bool>(false);
        }

        public Task<bool> SetPipModeSmall(MonitorInfo monitorInfo)
        {
            if (_pipPbpService != null)
            {
                return _pipPbpService.SetPipModeSmall(monitorInfo);
            }
            return Task.FromResult<bool>(false);
        }

        public Task<bool> SetPipModeLarge(MonitorInfo monitorInfo)
        {
            if (_pipPbpService != null)
            {
                return _pipPbpService.SetPipModeLarge(monitorInfo);
            }
            return Task.FromResult<bool>(false);
        }

        public Task<bool> TogglePipSize(MonitorInfo monitorInfo)
        {
            if (_pipPbpService != null)
            {
                return _pipPbpService.TogglePipSize(monitorInfo);
            }
            return Task.FromResult<bool>(false);
        }

        public Task<bool> TogglePipPosition(MonitorInfo monitorInfo)
        {
            if (_pipPbpService != null)
            {
                return _pipPbpService.TogglePipPosition(monitorInfo);
            }
            return Task.FromResult<bool>(false);
        }

        /// <summary>
        /// modeCode is passed through unchanged; its meaning is decided by the PipPbp plugin.
        /// </summary>
        public Task<bool> SetPbpMode(MonitorInfo monitorInfo, ushort modeCode)
        {
            if (_pipPbpService != null)
            {
                return _pipPbpService.SetPbpMode(monitorInfo, modeCode);
            }
            return Task.FromResult<bool>(false);
        }

        public Task<bool> VideoSwap(MonitorInfo monitorInfo, ushort x, ushort y)
        {
            if (_pipPbpService != null)
            {
                return _pipPbpService.VideoSwap(monitorInfo, x, y);
            }
            return Task.FromResult<bool>(false);
        }

        /// <summary>
        /// Without the plugin it returns a failed read whose value is 0xFF, so callers should check
        /// result before using value.
        /// </summary>
        public Task<ObjGetVCP> GetPxpMode(MonitorInfo monitorInfo)
        {
            if (_pipPbpService != null)
            {
                return _pipPbpService.GetPxpMode(monitorInfo);
            }
            return Task.FromResult<ObjGetVCP>(new ObjGetVCP() { result = false, value = 0xFF });
        }

        /// <summary>
        /// Monitors whose CapabilityDic has an "E8" key get the plugin's list. For others a list of
        /// at most one entry is built: the code of the first input, in dictionary enumeration
        /// order, whose key differs from the monitor's current inputSource. For example, inputs
        /// {"HDMI1","DP1"} with current input "HDMI1" give [code of DP1]. Returns null when the
        /// PipPbp plugin is absent, whatever the capability.
        /// </summary>
        public Task<List<ushort>> GetSubInputList(MonitorInfo monitorInfo)
        {
            if (_pipPbpService != null)
            {
                if (monitorInfo.CapabilityDic.ContainsKey("E8"))
                {
                    return _pipPbpService.GetSubInputList(monitorInfo);
                }
                else
                {
                    List<ushort> subInputList = new List<ushort>();
                    // Blocks on the input source query; a null dictionary leaves the list empty.
                    Dictionary<string, InputInfo?>? inputList = GetInputSourcelist(monitorInfo).Result;
                    if (inputList != null)
                    {
                        foreach (var kvp in inputList)
                        {
                            if (kvp.Key != monitorInfo.inputSource)
                            {
                                // The entry's value is assumed non-null; a null InputInfo here
                                // would throw.
                                subInputList.Add((ushort)kvp.Value!.Code);
                                break;
                            }
                        }
                    }
                    return Task.FromResult<List<ushort>>(subInputList);
                }
            }
            return Task.FromResult<List<ushort>>(null!);
        }

        public Task<List<InputSourceObj>> GetSubInputs(MonitorInfo monitorInfo)
        {
            if (_pipPbpService != null)
            {
                return _pipPbpService.GetSubInputs(monitorInfo);
            }
            return Task.FromResult<List<InputSourceObj>>(null!);
        }

        public Task<bool> SetSubInputs(MonitorInfo monitorInfo, InputSourceObj sub1, InputSourceObj sub2, InputSourceObj sub3)
        {
            if (_pipPbpService != null)
            {
                return _pipPbpService.SetSubInputs(monitorInfo, sub1, sub2, sub3);
            }
            return Task.FromResult<bool>(false);
        }

        /// <summary>
        /// target defaults to 0 when omitted and is passed to the plugin unchanged.
        /// </summary>
        public Task<bool> UsbSwitch(MonitorInfo monitorInfo, ushort target = default(ushort))
        {
            if (_pipPbpService != null)
            {
                return _pipPbpService.UsbSwitch(monitorInfo, target);
            }
            return Task.FromResult<bool>(false);
        }

        /// <summary>
        /// Builds a map from "PC1", "PC2" and so on to input details. PC1 is the monitor's current
        /// input. Then each sub input found in inputList is added as "PC" plus its one-based
        /// position + 1. The _PCsList field is replaced on every call, so earlier results are not
        /// kept.
        /// </summary>
        public Task<Dictionary<string, PCsInfo>> GetUSBKVMPCsList(MonitorInfo monitorInfo, Dictionary<string, InputInfo?> inputList, List<InputSourceObj> subInputList)
        {
            _PCsList = new Dictionary<string, PCsInfo>();

            // The current input is read, blocking, before the early returns, so an empty inputList
            // or null subInputList still costs one monitor query.
            var currentInput = GetCurrentInput(monitorInfo, Guid.Empty, Priority.MID_FIRST).Result;

            if (inputList.Count <= 0)
            {
                return Task.FromResult<Dictionary<string, PCsInfo>>(_PCsList);
            }

            if (subInputList == null)
            {
                return Task.FromResult<Dictionary<string, PCsInfo>>(_PCsList);
            }
            PCsInfo _info = new PCsInfo();
            _info.InputType = currentInput;
            // If the current input is not a key of inputList, nothing is added and the empty map
            // is returned after the log line below.
            if (inputList.TryGetValue(currentInput, out InputInfo? input))
            {
                _info.InputName = input!.InputName;

                _info.USBUpstream = GetUSBUpstream(monitorInfo, currentInput).Result;

                _info.Code = input!.Code;

                _PCsList.Add("PC1", _info);

                // i counts every sub input, found or not, so names can skip; with sub inputs [A,
                // B] and only B in inputList, the keys are PC1 and PC3.
                int i = 1;
                int AddedCount = subInputList.Count + 1;

                foreach (InputSourceObj io in subInputList)
                {
                    if (i >= AddedCount)
                    {
                        break;
                    }

                    _info = new PCsInfo();
                    _info.InputType = io.Name;
                    if (inputList.TryGetValue(io.Name, out InputInfo? input1))
                    {
                        _info.InputName = input1!.InputName;
                        // Each USB upstream lookup blocks, one per listed input.
                        _info.USBUpstream = GetUSBUpstream(monitorInfo, io.Name).Result;
                        _info.Code = input1!.Code;
                        _PCsList.Add("PC" + (i + 1).ToString(), _info);
                    }
                    i++;
                }
                return Task.FromResult<Dictionary<string, PCsInfo>>(_PCsList);
            }
            _logs.DebugMsg("[GetUSBKVMPCsList] inputList does not find " + currentInput);
            return Task.FromResult<Dictionary<string, PCsInfo>>(_PCsList);
        }

        /// <summary>
        /// Returns a local message when the arrangement plugin was never found or has not yet
        /// reached a started or running condition; only after both does it relay the plugin's own
        /// last error.
        /// </summary>
        public string EALastError
        {
            get
            {
                if (_eaService == null)
                {
                    return "EAPlugin is not constructed.";
                }

                if (!_isEaPluginConfigured)
                {
                    return "EAPlugin Condition is NOT configured.";
                }

                return _eaService.EALastError;
            }
        }

        /// <summary>
        /// The three events re-raise the arrangement plugin's events with this plugin as sender;
        /// handlers run on thread-pool threads.
        /// </summary>
        public event EventHandler<String>? EAEditStarted;
        public event EventHandler<EAArgs>? EAEditReturn;
        public event EventHandler<EAArgs>? EASettingsChanged;
        /// <summary>
        /// Follows the same find-once pattern as the other Initialize methods; event subscription
        /// to the arrangement plugin is deferred to GetCurrentEaCondition.
        /// </summary>
        private void InitializeEAPlugin()
        {
            if (_eaService != null)
            {
                return;
            }

            _eaService = _agent.PluginManager.FindPluginByType<IEasyArrangeService>(PluginResolution.PreferDebug);
            IFrameworkPluginConditionNotification? framework_plugin_condition = _eaService as IFrameworkPluginConditionNotification;
            if (framework_plugin_condition != null)
            {
                framework_plugin_condition.PluginConditionChangeHandler += EaCondition_PluginConditionChangeHandler;

                GetCurrentEaCondition();
            }
        }

        /// <summary>
        /// Background query of the arrangement plugin's condition. Error, started and running
        /// conditions are stored; started and running also subscribe the three forwarding handlers.
        /// </summary>
        private void GetCurrentEaCondition()
        {
            Task.Run(async () =>
            {
                PluginCondition? condition = await (_eaService as IFrameworkPluginConditionNotification)?.CurrentConditionAsync();

                lock (_PluginConditionLock)
                {
                    if (condition is PluginErrorCondition)
                    {
                        _logs.DebugMsg($"[DisplayMangerPlugin] GetCurrentEaCondition - EA Plugin is in an error condition");
                        _eaPluginCondition = condition;
                    }
                    else if (condition is PluginStartedCondition)
                    {
                        _logs.DebugMsg($"[DisplayMangerPlugin] GetCurrentEaCondition - EA Plugin is in a started condition");
                        _eaPluginCondition = condition;

                        // _isEaPluginConfigured is set inside the lock and is not cleared anywhere
                        // here, so the three handlers are added at most once even if started and
                        // running notifications both arrive.
                        if (!_isEaPluginConfigured)
                        {
                            _isEaPluginConfigured = true;
                            _eaService.EditStarted += _eaService_EditStarted;
                            _eaService.EditReturn += _eaService_EditReturn;
                            _eaService.EASettingsChanged += _eaService_EASettingsChanged;
                        }
                    }
                    else if (condition is PluginRunningCondition)
                    {
                        _logs.DebugMsg("[DisplayMangerPlugin] GetCurrentEaCondition - EA Plugin is in a running condition");
                        _eaPluginCondition = condition;
                        if (!_isEaPluginConfigured)
                        {
                            _isEaPluginConfigured = true;
                            _eaService.EditStarted += _eaService_EditStarted;
                            _eaService.EditReturn += _eaService_EditReturn;
                            _eaService.EASettingsChanged += _eaService_EASettingsChanged;
                        }
                    }
                }
            });
        }
        /// <summary>
        /// The event is raised from a thread-pool task, so the arrangement plugin's thread never
        /// waits on this plugin's subscribers.
        /// </summary>
        private void _eaService_EASettingsChanged(object? sender, EAArgs e)
        {
            if (EASettingsChanged != null)
            {
                Task.Run(() => { EASettingsChanged(this, e); });
            }
        }
        /// <summary>
        /// Forwards the edit-started string unchanged, with this plugin as sender.
        /// </summary>
        private void _eaService_EditStarted(object? sender, String e)
        {
            if (EAEditStarted != null)
            {
                Task.Run(() => { EAEditStarted(this, e); });
            }
        }
        /// <summary>
        /// Any condition change notification from the arrangement plugin triggers a fresh condition
        /// query.
        /// </summary>
        private void EaCondition_PluginConditionChangeHandler(object? sender, EventArgs e)
        {
            GetCurrentEaCondition();
        }

        /// <summary>
        /// cellCount, splitKey and settings go to the arrangement plugin unchanged; false also
        /// covers a missing plugin.
        /// </summary>
        public Task<bool> SetEAWrokSplit(MonitorInfo monitorInfo, int cellCount, char splitKey, List<Double> settings)
        {
            if (_eaService != null)
            {
                return _eaService.SetEAWrokSplit(monitorInfo, cellCount, splitKey, settings);
            }
            return Task.FromResult<bool>(false);
        }

        /// <summary>
        /// A null spJson is accepted and passed through; what it means is left to the arrangement
        /// plugin.
        /// </summary>
        public Task<bool> NotifyEASelectedLayoutChanged(MonitorInfo monitorInfo, SplitJson? spJson)
        {
            if (_eaService != null)
            {
                return _eaService.NotifyEASelectedLayoutChanged(monitorInfo, spJson);
            }
            return Task.FromResult<bool>(false);
        }

        public Task<bool> EAEditCommand(MonitorInfo monitorInfo, EAArgs args)
        {
            if (_eaService != null)
            {
                return _eaService!.EditCommand(monitorInfo, args);
            }
            return Task.FromResult<bool>(false);
        }
        /// <summary>
        /// Unlike the other two forwarders, this one checks _eaService and tests for subscribers
        /// inside the task, just before the event is raised.
        /// </summary>
        private void _eaService_EditReturn(object? sender, EAArgs e)
        {
            if (_eaService != null)
            {
                Task.Run(() =>
                {
                    if (EAEditReturn != null)
                    {
                        EAEditReturn(this, e);
                    }
                });
            }
        }

        /// <summary>
        /// The arrangement plugin reloads its settings; a missing plugin is logged and reported as
        /// false.
        /// </summary>
        public Task<bool> ReloadEzSettings()
        {
            if (_eaService != null)
            {
                return _eaService!.ReloadEzSettings();
            }

            _logs.DebugMsg("[DisplayMangerPlugin] @ DisplayManager.ReloadEzSettings(): _eaService is in null");
            return Task.FromResult<bool>(false);
        }

        /// <summary>
        /// Selects a layout by its SplitJson description; the overload below selects one by numeric
        /// id.
        /// </summary>
        public Task<bool> SetEASelectedLayout(MonitorInfo monitorInfo, SplitJson spJson)
        {
            if (_eaService != null)
            {
                return _eaService!.SetEASelectedLayout(monitorInfo, spJson);
            }
            _logs.DebugMsg("[DisplayMangerPlugin] @ DisplayManager.SetEASelectedLayout(): _eaService is in null");
            return Task.FromResult<bool>(false);
        }

        public Task<bool> SetEASelectedLayout(MonitorInfo monitorInfo, int eaId)
        {
            if (_eaService != null)
            {
                return _eaService!.SetEASelectedLayout(monitorInfo, eaId);
            }
            _logs.DebugMsg("[DisplayMangerPlugin] @ DisplayManager.SetEASelectedLayout(): _eaService is in null");
            return Task.FromResult<bool>(false);
        }

        /// <summary>
        /// False covers both a span that is not enabled and a missing arrangement plugin, so
        /// callers cannot tell the two apart.
        /// </summary>
        public Task<bool> GetIsSpanEnabled()
        {
            if (_eaService != null)
            {
                return _eaService.GetIsSpanEnabled();
            }
            _logs.DebugMsg("[DisplayMangerPlugin] @ DisplayManager.GetIsSpanEnabled(): _eaService is in null");
            return Task.FromResult<bool>(false);
        }

        public Task<bool> NotifyEAMessage(EAArgs eaArgs)
        {
            if (_eaService != null)
            {
                return _eaService.NotifyEAMessage(eaArgs);
            }

            _logs.DebugMsg("[DisplayMangerPlugin] @ DisplayManager.NotifyEAMessage(): _eaService is in null");
            return Task.FromResult<bool>(false);
        }

        /// <summary>
        /// sortApps, moInfo and eAid are passed to the arrangement plugin unchanged; both outcomes
        /// are logged so the path taken can be traced.
        /// </summary>
        public Task<bool> LaunchAndArrangeAppsWithEzArrange(Dictionary<string, Bind_AddFullPage_AppCollectionData> sortApps, MonitorInfo moInfo, int eAid)
        {

            if (_eaService != null)
            {
                _logs.DebugMsg("[DisplayMangerPlugin] @ LaunchAndArrangeAppsWithEzArrange(): _eaService not null");
                return _eaService!.LaunchAndArrangeAppsWithEzArrange(sortApps, moInfo, eAid);
            }

            _logs.DebugMsg("[DisplayMangerPlugin] @ LaunchAndArrangeAppsWithEzArrange(): _eaService is in null");
            return Task.FromResult<bool>(false);
        }

        /// <summary>
        /// Raises an agent-wide event identified by the GUID string, with empty EventManagerArgs
        /// and false as the last argument; nothing is raised when _agent is null.
        /// </summary>
        private void NotifyEAPluginAllInfoMonitorsChanged()
        {
            if (_agent != null)
            {
                EventManagerArgs args = new EventManagerArgs(null);
                _agent.RaiseEvent("{37CCE819-8030-4704-9068-43D5B8CDD521}", this, args, false);
            }
        }
    }
}
