/*
 * Bridges a display-management host, reached through IDdmAccess, and the network KVM engine,
 * reached through the SKvmControl singleton. Host notifications and JSON commands are not handled
 * on the thread that raises them. They are queued into two BlockingCollections, and a background
 * loop drains each one. Those loops dispatch into three state machines through AllStateMachHandle
 * and send any reply through IDdmAccess.SendResponse. The monitor properties read the current
 * monitor's VCP and capability data. Each setter writes to the monitor first, and only on success
 * mirrors the change into SKvmControl, raises DisplayChanged and feeds a state-machine input.
 * Callers must run Initialization, then GetInstance, then PostInitialization, and end with
 * DestroyInstance.
 */
#nullable enable

using DdmCommon;
using DorreTia;
using DorreTia.Communication;
using DDMExtension.DDMHandler;
using DorreTia.Monitor;
using DorreTia.Utility;
using DorreTia.UISetting;
using static DorreTia.Utility.Hotkey;
using SoltarixJsonCommon;
using Newtonsoft.Json;
using SeamlessKVM;
using SeamlessKVM.Common;
using SeamlessKVM.Common.Proto;
using SeamlessKVM.Keyboard;
using SeamlessKVM.Monitor;
using SeamlessKVM.Net;
using SeamlessKVM.Timestamp;
using SeamlessKVM.Utils;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Management;
using System.Net.NetworkInformation;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using DDMextension.SeamlessKVM.StateMachines;
using DDMextension.SeamlessKVM.StateMachines.ResumeNKVM;
using System.Text.Json;
using System.Windows;
using DalroVan;
using DalroVan.StateMachine;
using DdmCommon.VCP;
using InputSelectName = DdmCommon.VCP.Enums.InputSelectName;
using PxPModeNames = DdmCommon.VCP.Enums.PxPModeNames;
using VcpCode = DdmCommon.VCP.Enums.VcpCode;
using static SeamlessKVM.SKvmControl;
using DdmCommon.Utilities;


namespace DDMextension.SeamlessKVM
{
    public class DDMSKvmSystemManager : SKvmSystemManager, IDisposable
    {
        /// <summary>
        /// Answers INkvmAccess calls for the host. Status queries are read live from SKvmControl.
        /// On and Off return true and do not start or stop the engine here.
        /// </summary>
        private class NkvmAccess : DdmCommon.INkvmAccess
        {
            private DDMSKvmSystemManager _systemManager;

            public NkvmAccess(DDMSKvmSystemManager systemManager)
            {
                _systemManager = systemManager;
            }

            /// <summary>
            /// Reports false when SKvmControl.GetInstance returns null, so asking for status never
            /// throws before the engine exists.
            /// </summary>
            public bool IsOn => SKvmControl.GetInstance()?.IsRunning() ?? false;

            /// <summary>
            /// Does nothing and returns true. The ON_NKVM branch of ProcessCommandQueue turns
            /// network KVM on before it calls this.
            /// </summary>
            public bool On()
            {
                return true;
            }

            /// <summary>
            /// Does not stop anything at once. It arms the ten-second offline timer, and an ON_NKVM
            /// that arrives before the timer elapses cancels it.
            /// </summary>
            public bool Off()
            {
                _systemManager.OfflineTimerStart();
                return true;
            }

            /// <summary>
            /// Maps each GET_NKVM_* query to its typed response filled from SKvmControl. A command
            /// type with no case gets the "unsupport command" INVALID_RESPONSE. An exception gets
            /// an "exception" INVALID_RESPONSE.
            /// </summary>
            public IDDM_RESPONSE ProcessCommand(IDDM_COMMAND command)
            {
                // A null command gets its own reply, which carries no cid because there is no
                // request to read one from. The reply's checksum is updated before it returns
                // here.
                if (command == null)
                {
                    Logger.LogLine(LogLevel.WARN, $"[SKVM] ProcessCommand command is null");
                    var nullResponse = new DdmCommon.JSON.INVALID_RESPONSE() { Reason = "null command" };
                    nullResponse.UpdateChecksum();
                    return nullResponse;
                }

                // The cid is copied first so that every reply, including the fallback and the
                // exception reply, echoes the request id.
                int cid = command.cid;
                // This default survives the switch for any command type that no case matches.
                IDDM_RESPONSE response = new DdmCommon.JSON.INVALID_RESPONSE() { cid = cid, Reason = "unsupport command" };

                try
                {
                    SKvmControl skvmControl = SKvmControl.GetInstance();
                    // The switch is chosen by the command's runtime type. Each matched case
                    // replaces the default response with a successful one.
                    switch (command)
                    {
                        case GET_NKVM_STATUS getNkvmStatus:
                            string status = skvmControl.IsRunning() ? GET_NKVM_STATUS_RESPONSE.StatusOn : GET_NKVM_STATUS_RESPONSE.StatusOff;
                            response = new GET_NKVM_STATUS_RESPONSE()
                            {
                                cid = cid,
                                Success = true,
                                Status = status
                            };
                            break;

                        case GET_NKVM_AUTO_CONNECT getNkvmAutoConnect:
                            bool isAutoConnectFeatureOn = skvmControl.GetCurrentAutoConnectFeature();
                            response = new GET_NKVM_AUTO_CONNECT_RESPONSE()
                            {
                                cid = cid,
                                Success = true,
                                Enable = isAutoConnectFeatureOn
                            };
                            break;

                        case GET_NKVM_CONTENT_TRANSFER getNkvmContentTransfer:
                            bool isContentTransferOn = skvmControl.GetCurrentContentTransferFeature();
                            response = new GET_NKVM_CONTENT_TRANSFER_RESPONSE()
                            {
                                cid = cid,
                                Success = true,
                                Enable = isContentTransferOn
                            };
                            break;

                        case GET_NKVM_INCOMMING_PORT getNkvmIncomingPort:
                            int port = skvmControl.getNetworkPort();
                            response = new GET_NKVM_INCOMMING_PORT_RESPONSE()
                            {
                                cid = cid,
                                Success = true,
                                Port = port
                            };
                            break;
                        case GET_NKVM_OUTGOING_PORT getNkvmOutgoingPort:
                            int wPort = skvmControl.getNetworkWritePort();
                            response = new GET_NKVM_OUTGOING_PORT_RESPONSE()
                            {
                                cid = cid,
                                Success = true,
                                Port = wPort
                            };
                            break;
                        case GET_NKVM_CONTENT_TRANSFER_PORT getNkvmContentTransferPort:
                            int cTransferPort = skvmControl.getContentTransferPort();
                            response = new GET_NKVM_CONTENT_TRANSFER_PORT_RESPONSE()
                            {
                                cid = cid,
                                Success = true,
                                Port = cTransferPort
                            };
                            break;

                        default:
                            break;
                    }
                }
                catch (Exception ex)
                {
                    Logger.LogLine(LogLevel.WARN, "[SKVM][NkvmAccess]ProcessCommand error " + ex.Message);
                    response = new DdmCommon.JSON.INVALID_RESPONSE() { cid = cid, Reason = "exception" };
                }

                // The checksum is updated only after the response object is final, so it covers
                // whichever response the switch or the catch chose.
                response.UpdateChecksum();
                return response;
            }
        }

        /// <summary>
        /// Context for the ResumeNKVM state machine. Its flag properties are read from the manager,
        /// and its actions call back into the manager. It starts in the Initial state.
        /// </summary>
        public class ResumeStateMach : DDMextension.SeamlessKVM.StateMachines.ResumeNKVM.Context
        {
            private DDMSKvmSystemManager _skvmSystemManager;
            public override bool IsDDMLaunched { get; protected set; }
            public override bool IsSkvmServiceRunning { get; protected set; }
            public override bool IsSkvmRunning { get; protected set; }
            public override bool IsSOLTARIXMonitorInfoGot { get; protected set; }

            /// <summary>
            /// Read live from the manager's fields, which Initialization sets only after the
            /// constructor returns. A lazy read therefore sees the real values. Both flags read as
            /// false if the manager is null.
            /// </summary>
            public override bool IsSystemService => _skvmSystemManager?._isSystemService ?? false;
            public override bool IsServiceLaunched => _skvmSystemManager?._isServiceLaunched ?? false;

            public ResumeStateMach(DDMSKvmSystemManager skvmSystemManager)
            {
                _skvmSystemManager = skvmSystemManager;
                State = new StateMachines.ResumeNKVM.States.Initial(this);
            }

            public override void InvokeDDMOnline()
            {
                Logger.LogLine(LogLevel.WARN, "[SKVM][RNKVM]InvokeDDMOnline");
                // Raises DDMOnline on the WPF dispatcher thread. Dispatcher.Invoke blocks the
                // calling state-machine thread until the handlers finish.
                Application.Current.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
                {
                    _skvmSystemManager?.DDMOnline?.Invoke(this, null);
                }));
            }

            public override void StartupResumeNKVM()
            {
                Logger.LogLine(LogLevel.WARN, "[SKVM][RNKVM]StartupResumeNKVM");
                // The resume goes to the thread pool so that the state machine's handling is not
                // held up by network work.
                Task.Run(() =>
                {
                    _skvmSystemManager?.StartupResumeNetworkKVM();
                });
            }

            public override void StopSKvm()
            {
                Logger.LogLine(LogLevel.WARN, "[SKVM][RNKVM]StopSKvm");
                Task.Run(() =>
                {
                    // GetStopSKvmTask returns a task that has not started, so it must be started
                    // here for SKvmControl.Stop to run.
                    _skvmSystemManager?.GetStopSKvmTask()?.Start();
                });
            }
        }

        /// <summary>
        /// Context for the SKVM state machine, starting in its Initial state. Each action logs the
        /// call and then forwards it to SKvmControl, SKvmSuspendHelper or the network helper.
        /// </summary>
        public class SkvmStateMach : StateMachines.SKVM.Context
        {
            private DDMSKvmSystemManager _skvmSystemManager;

            /// <summary>
            /// This is the number of monitors the host reports, not a count of distinct monitors.
            /// It is 0 when the manager is null.
            /// </summary>
            public override int NetworkKvmSupportedMonitorCount => _skvmSystemManager?.NetworkKvmSupportedMonitorCount ?? 0;

            public override bool IsSingleDisplay => SKvmControl.GetInstance().GetSetup() == SKvmSetup.SingleDisplay;

            public SkvmStateMach(DDMSKvmSystemManager skvmSystemManager)
            {
                _skvmSystemManager = skvmSystemManager;
                State = new StateMachines.SKVM.States.Initial(this);
            }

            public override void UpdateServiceUI()
            {
                Logger.LogLine(LogLevel.WARN, $"[SKVM]_skvmState UpdateServiceUI");
                SKvmControl.GetInstance().UpdateServiceUI();
            }

            public override void SetNetworkKVMOn()
            {
                Logger.LogLine(LogLevel.WARN, $"[SKVM]_skvmState SetNetworkKVMOn");
                // The stored user setting becomes the AND of three network KVM settings. For
                // example, enabled = true, disabled = false and on = false store false.
                DDMNetworkUserSettings.setNetworkKVMOn(DDMNetworkKVMSettings.isNetworkKVMEnable() && !DDMNetworkKVMSettings.isNetworkKVMDisable() && DDMNetworkKVMSettings.isNetowrkKVMOn());
            }

            public override void DisconnectAll()
            {
                Logger.LogLine(LogLevel.WARN, $"[SKVM]_skvmState DisconnectAll");
                // Passes true, while the Suspend and availability handlers call DisconnectAll with
                // no argument. Both forms are in use.
                SKvmSuspendHelper.DisconnectAll(true);
            }

            public override void ReconnectAll()
            {
                Logger.LogLine(LogLevel.WARN, $"[SKVM]_skvmState ReconnectAll");
                SKvmSuspendHelper.ReconnectAll(true);
            }

            public override void RegisterNetworkHelper()
            {
                Logger.LogLine(LogLevel.WARN, $"[SKVM]_skvmState RegisterNetworkHelper");
                // Null-conditional, so this does nothing if the manager or its helper is missing.
                _skvmSystemManager?._skvmNetworkHelper?.Register();
            }

            public override void UnregisterNetworkHelper()
            {
                Logger.LogLine(LogLevel.WARN, $"[SKVM]_skvmState UnregisterNetworkHelper");
                _skvmSystemManager?._skvmNetworkHelper?.Unregister();
            }

            public override void DisconnectSelf()
            {
                Logger.LogLine(LogLevel.WARN, $"[SKVM]_skvmState DisconnectSelf");
                SKvmControl.GetInstance().DisconnectSelf();
            }
        }

        #region DDMSKvmSystemManager
        private SkvmStateMach _skvmStateMach;
        private static readonly object _padlock = new object();
        /// <summary>
        /// Singleton instance. It is only created or cleared under _padlock, and it is volatile so
        /// reads see the latest write.
        /// </summary>
        private static volatile DDMSKvmSystemManager? _instance;
        /// <summary>
        /// Created lazily by OfflineTimerStart. It is only touched under _ddmOfflineTimerLock,
        /// which the ON_NKVM branch also takes to stop it.
        /// </summary>
        private System.Timers.Timer? _ddmOfflineTimer;
        /// <summary>
        /// Nothing in this class assigns it again, so DisableNkvmOrCloseApp takes the CloseApp
        /// path.
        /// </summary>
        private bool _Nto0_CloseApp = true;
        private object _ddmOfflineTimerLock = new object();
        /// <summary>
        /// Written each second by the screensaver polling timer and read by StopScreenSaver.
        /// </summary>
        private bool _isScreensaverRunning = false;
        private System.Timers.Timer _screensaverTimer;
        private bool _disposed = false;
        private DDMSKvmDisplayManager _displayManager;
        private bool _isSystemService;
        private bool _isServiceLaunched;
        private DdmCommon.INkvmAccess _nkvmAccess;
        private IDdmAccess _ddmAccess;
        private ISystemEventNotification _systemEventNotification;
        private StateMachines.RepositionScreens.IStateMachine? _reposition;
        private CancellationTokenSource _cancellationTokenSource;
        /// <summary>
        /// Filled by OnCommandReceived and drained by ProcessCommandQueue.
        /// </summary>
        private BlockingCollection<IDDM_COMMAND> _commandQueue;
        /// <summary>
        /// Filled by OnDdmChanged, OnMonitorPlugDetected and OnDisplaySettingsChanged, and drained
        /// by ProcessNotificationQueue.
        /// </summary>
        private BlockingCollection<IDdmNotification> _notificationQueue;
        private Task _processNotificationTask;
        private ISKvmNetworkHelper? _skvmNetworkHelper = null;
        /// <summary>
        /// Starts as UNKNOWN so that the first RUNNING or STOPPED status always differs from it and
        /// is forwarded.
        /// </summary>
        private SKvmServiceStatusForUi.ServiceStatus _skvmServiceStatus = SKvmServiceStatusForUi.ServiceStatus.UNKNOWN;

        public override event EventHandler? DDMOnline;
        public override event EventHandler? DDMOffline;
        public override event EventHandler? Disconnect;
        public override event EventHandler<global::SeamlessKVM.Utils.NetworkItem>? NetworkChanged;
        public override event EventHandler<DisplayChangedItem>? DisplayChanged;
        public override event EventHandler<bool>? SOLTARIXConnectChanged;
        public override event EventHandler? SOLTARIXMonitorInfoGot;
        public override event EventHandler? SOLTARIXReady;
        public override event EventHandler? UpdateAll;

        /// <summary>
        /// This is -1 when there is no host access, which then matches no monitor in
        /// CurrentMonitorInfo.
        /// </summary>
        private int _currentMonitorIndex => _ddmAccess?.CurrentMonitorIndex ?? -1;
        private int NetworkKvmSupportedMonitorCount => _ddmAccess?.MonitorInfos?.Count ?? 0;
        /// <summary>
        /// Each read repeats the lookup against the host's live monitor list.
        /// </summary>
        public IMonitorInfo? CurrentMonitorInfo
        {
            get
            {
                var monitors = _ddmAccess?.MonitorInfos;
                if (monitors == null || monitors.Count <= 0)
                    return null;

                IMonitorInfo? info = null;
                // With exactly one monitor it is returned whatever the current index is. With
                // more, the Index must match. For example, monitors with indexes 0 and 2 and a
                // current index of 1 give null and a warning.
                if (monitors.Count == 1)
                {
                    info = monitors[0];
                }
                else
                {
                    info = monitors.FirstOrDefault(m => m.Index == _currentMonitorIndex);
                }

                if (info == null)
                {
                    Logger.LogLine(LogLevel.WARN, "[SKVM] null CurrentMonitorInfo");
                    return null;
                }

                return info;
            }
        }
        public override SKVMLanguages changeLanguage(SKVMLanguages language, bool save = true)
        {
            return LanguageLibrary.changeLanguage(language, save);
        }

        public override string FindResourceString(string key) => LanguageLibrary.FindResourceString(key);
        public override string GetLocalizationString(string key, SKVMLanguages language) => LanguageLibrary.GetLocalizationString(key, language);

        /// <summary>
        /// This getter and the SerialNumber, ServiceTag and DeviceName getters below return an
        /// empty string when there is no current monitor. RefreshBoundarys matches DPI entries
        /// against the ModelName and DeviceName values.
        /// </summary>
        public override string ModelName
        {
            get
            {
                if (CurrentMonitorInfo == null)
                {
                    Logger.LogLine(LogLevel.WARN, "[SKVM] ModelName, null CurrentMonitorInfo");
                    return string.Empty;
                }
                return CurrentMonitorInfo?.ModelName ?? "";
            }
        }
        public override string SerialNumber
        {
            get
            {
                if (CurrentMonitorInfo == null)
                {
                    Logger.LogLine(LogLevel.WARN, "[SKVM] SerialNumber, null CurrentMonitorInfo");
                    return string.Empty;
                }
                return CurrentMonitorInfo?.SerialNumber ?? "";
            }
        }
        public override string ServiceTag
        {
            get
            {
                if (CurrentMonitorInfo == null)
                {
                    Logger.LogLine(LogLevel.WARN, "[SKVM] ServiceTag, null CurrentMonitorInfo");
                    return string.Empty;
                }
                return CurrentMonitorInfo?.ServiceTag ?? "";
            }
        }
        public override string DeviceName
        {
            get
            {
                if (CurrentMonitorInfo == null)
                {
                    Logger.LogLine(LogLevel.WARN, "[SKVM] DeviceName, null CurrentMonitorInfo");
                    return string.Empty;
                }
                return CurrentMonitorInfo?.DeviceName ?? "";
            }
        }
        /// <summary>
        /// This is 0 when there is no monitor, no VCP access or no PIP/PBP capability. Otherwise it
        /// is the monitor's current PxP mode as an int.
        /// </summary>
        public override int PbpLayout
        {
            get
            {
                if (CurrentMonitorInfo == null || CurrentMonitorInfo.VCP == null)
                {
                    Logger.LogLine(LogLevel.WARN, "[SKVM] PbpLayout, null CurrentMonitorInfo or null CurrentMonitorInfo.VCP");
                    return 0;
                }

                if (!GetPIPPBPSupported())
                {
                    return 0;
                }

                return (int)(CurrentMonitorInfo?.VCP?.GetPipPbpMode() ?? 0);
            }
        }
        /// <summary>
        /// Derived from PbpLayout, so every fallback case above gives the window count of mode 0.
        /// </summary>
        public override int PbpLayoutCount
        {
            get
            {
                return VcpHelperMethods.PbpWindowCount((PxPModeNames)PbpLayout);
            }
        }
        /// <summary>
        /// Returns every slot from 0 to 3 whose source equals Source. For example, sources [5, 7,
        /// 5, 0] with Source 5 give [0, 2], and an absent source gives an empty array.
        /// </summary>
        public override int[] GetPBPPosition(int Source)
        {
            int[] sources = GetInputSources();
            List<int> positions = new List<int>();

            try
            {
                // The loop reads four slots. If the array is shorter, the exception is logged and
                // the positions found so far are returned.
                for (int i = 0; i < 4; i++)
                {
                    if (sources[i] == Source)
                        positions.Add(i);
                }
            }
            catch (Exception ex)
            {
                Logger.LogLine(LogLevel.WARN, "[GetPBPPosition]" + ex.ToString());
            }

            return positions.ToArray();
        }
        /// <summary>
        /// Always returns four entries, in the order main source, then the three sub-window
        /// sources. They are all zero when there is no monitor or VCP access.
        /// </summary>
        public override int[] GetInputSources()
        {
            if (CurrentMonitorInfo == null || CurrentMonitorInfo.VCP == null)
            {
                Logger.LogLine(LogLevel.WARN, "[SKVM] GetInputSources, null CurrentMonitorInfo or null CurrentMonitorInfo.VCP");
                return new int[4];
            }

            (var id, var id1, var id2, var id3) = CurrentMonitorInfo?.VCP?.GetSources() ?? default;
            return new int[4] { (int)id, (int)id1, (int)id2, (int)id3 };
        }
        /// <summary>
        /// Checks whether capability code 233 is listed. The result is false when there is no
        /// monitor or capability data.
        /// </summary>
        public override bool GetPIPPBPSupported()
        {
            if (CurrentMonitorInfo == null || CurrentMonitorInfo.Capability == null)
            {
                Logger.LogLine(LogLevel.WARN, "[SKVM] GetPIPPBPSupported, null CurrentMonitorInfo or null CurrentMonitorInfo.Capability");
                return false;
            }
            return CurrentMonitorInfo?.Capability?.IsSupportedCode(233) ?? false;
        }
        /// <summary>
        /// Lists the values the capability string allows for the PIPPBPMode VCP code. It is empty
        /// when the code is missing or has no values.
        /// </summary>
        public override int[] GetPipPbpSupportMode()
        {
            if (CurrentMonitorInfo == null || CurrentMonitorInfo.Capability == null)
            {
                Logger.LogLine(LogLevel.WARN, "[SKVM] GetPipPbpSupportMode, null CurrentMonitorInfo or null CurrentMonitorInfo.Capability");
                return Array.Empty<int>();
            }

            List<int>? result = CurrentMonitorInfo.Capability.GetSupportedValues((int)VcpCode.PIPPBPMode);
            if (result == null
                || result.Count <= 0)
                return Array.Empty<int>();

            return result.ToArray();
        }

        /// <summary>
        /// Needs two gates: capability code 239 must be listed, and the VCP layer must report
        /// hybrid PBP support.
        /// </summary>
        public override bool GetHybridPBPSupported()
        {
            if (CurrentMonitorInfo == null || CurrentMonitorInfo.Capability == null)
            {
                Logger.LogLine(LogLevel.WARN, "[SKVM] GetHybridPBPSupported, null CurrentMonitorInfo or null CurrentMonitorInfo.Capability");
                return false;
            }

            if (!CurrentMonitorInfo.Capability.IsSupportedCode(239))
            {
                Logger.LogLine(LogLevel.WARN, "[SKVM] GetHybridPBPSupported, CurrentMonitorInfo.Capability not support MultiMonitorSync");
                return false;
            }

            return CurrentMonitorInfo?.VCP?.GetHybridPbpSupported() ?? false;
        }

        /// <summary>
        /// The change goes to the monitor first. Only after the write succeeds is it copied into
        /// SKvmControl, raised as a SingleDisplayPipPbpMode change and fed to the state machines as
        /// PipPbpModeChanged. A failed write changes nothing else.
        /// </summary>
        public override void SetPipPbpMode(int pipPbpMode)
        {
            if (CurrentMonitorInfo == null || CurrentMonitorInfo.VCP == null)
            {
                Logger.LogLine(LogLevel.WARN, "[SKVM] SetPipPbpMode, null CurrentMonitorInfo or null CurrentMonitorInfo.VCP");
                return;
            }

            bool result = CurrentMonitorInfo?.VCP?.SetPipPbpMode((PxPModeNames)pipPbpMode) ?? false;
            if (!result)
            {
                Logger.LogLine(LogLevel.WARN, $"[SKVM][SetPipPbpMode] failed to set {pipPbpMode}");
            }
            else
            {
                // Copy to local memory
                SKvmControl.GetInstance().UpdatePbpMode(pipPbpMode);
                DisplayChanged?.Invoke(this, (DisplayChangedItem)DisplayChangedFlags.SingleDisplayPipPbpMode);
                AllStateMachHandle(new PipPbpModeChanged());
            }
        }
        /// <summary>
        /// Expects at least four entries, indexed as main source then three sub-sources. The
        /// equality check runs before the monitor check, so with no monitor an all-zero request
        /// returns silently because GetInputSources also gives zeros.
        /// </summary>
        public override void SetPipPbpSources(int[] pipPbpSources)
        {
            var currSources = GetInputSources();
            if (currSources.SequenceEqual(pipPbpSources))
                return;

            if (CurrentMonitorInfo == null || CurrentMonitorInfo.VCP == null)
            {
                Logger.LogLine(LogLevel.WARN, "[SKVM] SetPipPbpSources, null CurrentMonitorInfo or null CurrentMonitorInfo.VCP");
                return;
            }

            bool result = CurrentMonitorInfo?.VCP?.SetSources((InputSelectName)pipPbpSources[0], (InputSelectName)pipPbpSources[1], (InputSelectName)pipPbpSources[2], (InputSelectName)pipPbpSources[3]) ?? false;
            if (!result)
            {
                Logger.LogLine(LogLevel.WARN, "[SKVM][SetPipPbpSources] failed");
            }
            else
            {
                // Copy to local memory
                SKvmControl.GetInstance().SetPipPbpSources(pipPbpSources);
                DisplayChanged?.Invoke(this, (DisplayChangedItem)DisplayChangedFlags.SingleDisplayPipAndPbp);
                AllStateMachHandle(new SourcesChanged());
            }
        }

        /// <summary>
        /// Both positions must lie between 0 and 3 and differ. For example, X = 1 and Y = 4 return
        /// at once. A successful monitor swap is copied into SKvmControl as the same swap.
        /// </summary>
        public override void SwapSingleDisplayPositions(int X, int Y)
        {
            Logger.LogLine(LogLevel.WARN, $"[SKVM][SwapSingleDisplayPositions] {X} <-> {Y}");
            if (X == Y)
                return;

            if (!(0 <= X && X <= 3) || (0 > Y || Y > 3))
                return;

            if (CurrentMonitorInfo == null || CurrentMonitorInfo.VCP == null)
            {
                Logger.LogLine(LogLevel.WARN, "[SKVM] SwapSingleDisplayPositions, null CurrentMonitorInfo or null CurrentMonitorInfo.VCP");
                return;
            }

            bool result = CurrentMonitorInfo?.VCP?.SwapPosition(X, Y) ?? false;
            if (!result)
            {
                Logger.LogLine(LogLevel.WARN, $"[SKVM][SwapSingleDisplayPositions] failed {X} <-> {Y}");
            }
            else
            {
                // Copy to local memory
                SKvmControl.GetInstance().SwapSingleDisplayPositions(X, Y);
                DisplayChanged?.Invoke(this, (DisplayChangedItem)DisplayChangedFlags.SingleDisplayPipAndPbp);
                AllStateMachHandle(new SourcesChanged());
            }
        }

        /// <summary>
        /// Records where the source sat before the write so the same change can be copied into the
        /// client. If the source was already on screen at pos[0], a swap of position and pos[0] is
        /// copied. Otherwise the four sources are read back from the monitor after the write.
        /// </summary>
        public override void SetSingleDisplayPosition(int position, int source)
        {
            InputSelectName name = (InputSelectName)source;
            Logger.LogLine(LogLevel.WARN, $"[SKVM][SetPBPosition] set {name} to {position}");
            // Example: with sources [A, B, C, D], putting C at 0 gives pos = [2]. SetPBPosition
            // swaps slots 0 and 2, and the client gets the same swap.
            int[] pos = GetPBPPosition(source);
            if (!SetPBPosition(position, source))
            {
                return;
            }

            // Copy to client's local memory
            if (pos.Length > 0)
                SKvmControl.GetInstance().SwapSingleDisplayPositions(position, pos[0]);
            else
                SKvmControl.GetInstance().SetPipPbpSources(GetInputSources());
            DisplayChanged?.Invoke(this, (DisplayChangedItem)DisplayChangedFlags.SingleDisplayPipAndPbp);
            AllStateMachHandle(new SourcesChanged());
        }

        /// <summary>
        /// Returns true with no write when the slot already holds the source. A source not on
        /// screen overwrites that one slot and all four sources are written. A source shown
        /// elsewhere is moved with a swap. Invalid arguments and exceptions return false.
        /// </summary>
        private bool SetPBPosition(int position, int source)
        {
            if (!VcpHelperMethods.ValidPbpPosition(position) || !VcpHelperMethods.ValidInputSource(source))
            {
                Logger.LogLine(LogLevel.WARN, $"[SKVM][SetPBPosition] invalid arguments. position:{position} source:{source}");
                return false;
            }

            InputSelectName name = (InputSelectName)source;
            Logger.LogLine(LogLevel.WARN, $"[SKVM][SetPBPosition] set {name} to {position}");
            bool result = true;

            try
            {
                var current = GetInputSources();
                if (source == current[position])
                {
                    Logger.LogLine(LogLevel.WARN, $"[SKVM][SetPBPosition] inputPxP[{position}] has been {name}");
                    return true;
                }

                if (CurrentMonitorInfo == null || CurrentMonitorInfo.VCP == null)
                {
                    Logger.LogLine(LogLevel.WARN, "[SKVM] SetPBPosition, null CurrentMonitorInfo or null CurrentMonitorInfo.VCP");
                    return false;
                }

                // IndexOf finds the first match, so when a source fills several slots the swap
                // uses the lowest of them.
                int sourceIndex = Array.IndexOf(current, source);
                if (sourceIndex == -1)
                {
                    Logger.LogLine(LogLevel.WARN, "[SKVM][SetPBPositionAsync] set main source, pip/pbp input");
                    current[position] = source;
                    result = CurrentMonitorInfo?.VCP?.SetSources((InputSelectName)current[0], (InputSelectName)current[1], (InputSelectName)current[2], (InputSelectName)current[3]) ?? false;
                }
                else
                {
                    Logger.LogLine(LogLevel.WARN, "[SKVM][SetPBPositionAsync] use swap to change source");
                    result = CurrentMonitorInfo?.VCP?.SwapPosition(position, sourceIndex) ?? false;
                }
            }
            catch (Exception ex)
            {
                Logger.LogLine(LogLevel.ERROR, "[SKVM][SetPBPosition]" + ex.ToString());
                return false;
            }

            return result;
        }

        /// <summary>
        /// The early return compares against PrimarySource, which is read live from the monitor. A
        /// successful write is copied into SKvmControl and raised as a SingleDisplayMainSource
        /// change.
        /// </summary>
        public override void SetMainSource(int mainSource)
        {
            if (mainSource == PrimarySource)
                return;

            if (CurrentMonitorInfo == null || CurrentMonitorInfo.VCP == null)
            {
                Logger.LogLine(LogLevel.WARN, "[SKVM] SetMainSource, null CurrentMonitorInfo or null CurrentMonitorInfo.VCP");
                return;
            }

            bool result = CurrentMonitorInfo?.VCP?.SetMainSource((InputSelectName)mainSource) ?? false;
            if (!result)
            {
                Logger.LogLine(LogLevel.WARN, $"[SKVM][SetMainSource] failed, {mainSource}");
            }
            else
            {
                // Copy to local memory
                SKvmControl.GetInstance().SetMainSource(mainSource);

                DisplayChangedItem flag = (DisplayChangedItem)DisplayChangedFlags.SingleDisplayMainSource;
                DisplayChanged?.Invoke(this, flag);
                AllStateMachHandle(new SourcesChanged());
            }
        }

        public override void SetHybridPBP(bool on)
        {
            // Only Capability is checked here. A null VCP falls through to false through ?? and is
            // logged as a failed set.
            if (CurrentMonitorInfo == null || CurrentMonitorInfo.Capability == null)
            {
                Logger.LogLine(LogLevel.WARN, "[SKVM] SetHybridPBP, null CurrentMonitorInfo or null CurrentMonitorInfo.Capability");
                return;
            }

            // A successful write only asks SKvmControl to refresh its hybrid PBP state. No
            // DisplayChanged event or state-machine input is raised.
            bool result = CurrentMonitorInfo?.VCP?.SetHybridPbp(on) ?? false;
            if (!result)
            {
                Logger.LogLine(LogLevel.WARN, $"[SKVM][SetHybridPBP] failed, {on}");
            }
            else
            {
                // Copy to local memory
                SKvmControl.GetInstance().UpdateHybridPbp();
            }
        }

        /// <summary>
        /// Reports new sources to the adapter as two VCP writes. The first is InputSelect,
        /// combining the main source with the PC input source. The second is PIP_PBP_Input with the
        /// three sub-window sources. The pipPbpSources array needs at least four entries.
        /// DisplayChanged and SourcesChanged are raised even when the access is not the Torlato
        /// adapter.
        /// </summary>
        public override void PipPbpSourcesIsChanged(int[] pipPbpSources)
        {
            if (_ddmAccess is TorlatoDdmAccess wda)
            {
                // The index is -1 when there is no current monitor. Both writes carry the same
                // index.
                var monitorIndex = CurrentMonitorInfo?.Index ?? -1;
                var notify = new SetVcpNotify()
                {
                    MonitorIndex = monitorIndex,
                    VcpCode = (byte)VcpCode.InputSelect,
                    Value = VcpHelperMethods.CombineInputSelect(pipPbpSources[0], PcInputSource),
                };
                wda.Handle(notify);
                // One SetVcpNotify object carries both writes, and its fields are overwritten
                // after the first Handle call returns.
                notify.MonitorIndex = monitorIndex;
                notify.VcpCode = (byte)VcpCode.PIPPBPInput;
                notify.Value = VcpHelperMethods.CombinePipPbpInput(pipPbpSources[1], pipPbpSources[2], pipPbpSources[3]);
                wda.Handle(notify);
            }
            DisplayChanged?.Invoke(this, (DisplayChangedItem)DisplayChangedFlags.SingleDisplayPipAndPbp);
            AllStateMachHandle(new SourcesChanged());
        }

        /// <summary>
        /// Sends the new mode to the adapter as a single PIPPBPMode VCP write. The UI event and the
        /// state-machine input are raised even when the access is not TorlatoDdmAccess.
        /// </summary>
        public override void PipPbpModeIsChanged(int pipPbpMode)
        {
            if (_ddmAccess is TorlatoDdmAccess wda)
            {
                wda.Handle(new SetVcpNotify()
                {
                    MonitorIndex = CurrentMonitorInfo?.Index ?? -1,
                    VcpCode = (byte)VcpCode.PIPPBPMode,
                    Value = pipPbpMode,
                });
            }
            DisplayChanged?.Invoke(this, (DisplayChangedItem)DisplayChangedFlags.SingleDisplayPipPbpMode);
            AllStateMachHandle(new PipPbpModeChanged());
        }

        /// <summary>
        /// Reports which PBP window holds the PC's input source. It is -1 when the PC source is not
        /// on screen, except in hybrid mode.
        /// </summary>
        public override int PbpWindow
        {
            get
            {
                var pos = GetPBPPosition(PcInputSource);

                // Hybrid PBP position is 0 or 1
                if (IsHybridPBP())
                {
                    int posi = pos.Length != 0 ? pos[0] : -1;
                    Logger.LogLine(LogLevel.WARN, $"[SKVM] Hybrid PBP mode detected, position is {posi}");
                    if (posi == 0) // PC is on main
                        return 0; // switcher is on right
                    else if (posi >= 1 ) // PC on right
                        return 1; // switcher is on left
                    else
                        return 1; // default right
                }
                else
                {
                    // Outside hybrid mode this is the first slot holding the PC source. With no
                    // monitor, PcInputSource and every slot are 0, so this returns 0.
                    return pos.Length != 0 ? pos[0] : -1;
                }
            }
        }
        /// <summary>
        /// This is 0 when there is no monitor or VCP access. Otherwise it is the input source that
        /// the monitor's command channel reports.
        /// </summary>
        public override int PcInputSource
        {
            get
            {
                if (CurrentMonitorInfo == null || CurrentMonitorInfo.VCP == null)
                {
                    Logger.LogLine(LogLevel.WARN, "[SKVM] PcInputSource, null CurrentMonitorInfo or null CurrentMonitorInfo.VCP");
                    return 0;
                }

                return (int)(CurrentMonitorInfo?.VCP?.GetCommandInputSource() ?? 0);
            }
        }
        public override int PrimarySource
        {
            get
            {
                if (CurrentMonitorInfo == null || CurrentMonitorInfo.VCP == null)
                {
                    Logger.LogLine(LogLevel.WARN, "[SKVM] PrimarySource, null CurrentMonitorInfo or null CurrentMonitorInfo.VCP");
                    return 0;
                }

                return (int)(CurrentMonitorInfo?.VCP?.GetMainSource() ?? 0);
            }
        }

        public override int MonitorCt => 0;
        /// <summary>
        /// Adds up the physical monitors behind each logical monitor handle, and never returns less
        /// than 1. For example, handles with 2 and 1 physical monitors give 3. No utilities, a
        /// total of 0 or an exception all give 1.
        /// </summary>
        public override uint MonitorCountAll
        {
            get
            {
                try
                {
                    if (_monitorUtilities == null)
                        return 1;

                    uint result = 0;
                    var handles = _monitorUtilities.GetLogicalMonitorHandles();
                    foreach (var handle in handles)
                    {
                        result += _monitorUtilities.GetPhysicalMonitorCount(handle);
                    }
                    return result > 0 ? result : 1;
                }
                catch (Exception e)
                {
                    Logger.LogLine(LogLevel.WARN, $"[SKVM] MonitorCountAll ex={e}");
                    return 1;
                }
            }
        }
        /// <summary>
        /// Counts monitors that differ by their model, serial number and service tag together, so
        /// one panel reported twice counts once. It is 0 when the list is missing or counting
        /// throws.
        /// </summary>
        public override uint SupportMoniterCount
        {
            get
            {
                if (_ddmAccess == null || _ddmAccess.MonitorInfos == null)
                {
                    Logger.LogLine(LogLevel.WARN, "[SKVM] SupportMoniterCount, null _ddmAccess or _ddmAccess.MonitorInfos");
                    return 0;
                }

                try
                {
                    var count = _ddmAccess.MonitorInfos
                        .DistinctBy(m => new { m.ModelName, m.SerialNumber, m.ServiceTag })
                        .Count();
                    return (uint)count;
                }
                catch (Exception e)
                {
                    Logger.LogLine(LogLevel.WARN, $"[SKVM] SupportMoniterCount ex={e}");
                    return 0;
                }
            }
        }
        /// <summary>
        /// True when the list is null or empty, or when every monitor is LimitedSW. False as soon
        /// as one monitor is not.
        /// </summary>
        public override bool LimitedSW
        {
            get
            {
                bool result = true;
                var monitors = _ddmAccess.MonitorInfos;
                if (monitors == null || monitors.Count <= 0)
                {
                    Logger.LogLine(LogLevel.WARN, "[SKVM] no monitors");
                    return true;
                }

                if (monitors.All(m => m.LimitedSW)) result = true;
                else result = false;

                if (result)
                    Logger.LogLine(LogLevel.WARN, $"[SKVM] no monitor is not full access and network supported");
                else
                    Logger.LogLine(LogLevel.WARN, $"[SKVM] at least one monitor is full access and network supported");
                return result;
            }
        }
        /// <summary>
        /// Only TorlatoDdmAccess carries SOLTARIX link state. With any other access type, this
        /// property and the two below report false.
        /// </summary>
        public override bool IsSOLTARIXConnected
        {
            get
            {
                if (_ddmAccess is TorlatoDdmAccess wda)
                {
                    return wda.IsConnected;
                }
                return false;
            }
        }

        public override bool IsSOLTARIXMonitorInfoGot
        {
            get
            {
                if (_ddmAccess is TorlatoDdmAccess wda)
                {
                    return wda.IsSOLTARIXMonitorInfoGot;
                }
                return false;
            }
        }

        public override bool IsSOLTARIXReady
        {
            get
            {
                if (_ddmAccess is TorlatoDdmAccess wda)
                {
                    return wda.IsSOLTARIXReady;
                }
                return false;
            }
        }

        /// <summary>
        /// Rebuilds the DPI table and selects the first entry whose name equals ModelName. If none
        /// matches, it falls back to the first entry whose device name equals DeviceName. If
        /// neither matches, the selection is left as it was.
        /// </summary>
        public override void RefreshBoundarys()
        {
            var instance = PositionManager.GetInstance();
            instance.BuildDpiInfos();
            bool exist = false;
            // search by model name
            foreach (var dpi in instance.GetDpiInfos())
            {
                if (dpi.name == ModelName)
                {
                    instance.SetSelectedMonitor(dpi.id);
                    exist = true;
                    break;
                }
            }
            if (!exist)
            {
                // search by device name
                foreach (var dpi in instance.GetDpiInfos())
                {
                    if (dpi.deviceName == DeviceName)
                    {
                        instance.SetSelectedMonitor(dpi.id);
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Cached engine state. PostInitialization seeds it from SKvmControl, and the Started and
        /// Stopped handlers update it. OnNetworkChanged reads it.
        /// </summary>
        public bool SkvmIsRunning
        {
            get;
            private set;
        }

        /// <summary>
        /// This is Invalid until PostInitialization reads the engine's setup type. After that, the
        /// SetupTypeChanged handler keeps it current.
        /// </summary>
        public SetupType SkvmSetupType
        {
            get;
            private set;
        }

        /// <summary>
        /// Only the first call creates the manager. Later calls are ignored, including calls with
        /// different flags. The flags are set after construction, so the constructor itself always
        /// sees them as false.
        /// </summary>
        public static void Initialization(IDdmAccess ddmAccess, bool isSystemService, bool isServiceLaunched = false)
        {
            lock (_padlock)
            {
                if (_instance == null)
                {
                    _instance = new DDMSKvmSystemManager(ddmAccess, new SystemEventNotification(), new SKvmNetworkHelper());
                    _instance._isSystemService = isSystemService;
                    _instance._isServiceLaunched = isServiceLaunched;
                }
            }
        }

        /// <summary>
        /// Throws before Initialization has run or after DestroyInstance, so callers must follow
        /// that order.
        /// </summary>
        public static DDMSKvmSystemManager GetInstance()
        {
            lock (_padlock)
            {
                if (_instance == null)
                    throw new NullReferenceException();

                return _instance;
            }
        }

        /// <summary>
        /// Disposes the current manager and clears the slot, which lets a later Initialization
        /// build a new one.
        /// </summary>
        public static void DestroyInstance()
        {
            lock (_padlock)
            {
                if (_instance != null)
                {
                    _instance.Dispose();
                    _instance = null;
                }
            }
        }

        /// <summary>
        /// Wires the host, system events and the network helper to the queues, and starts the two
        /// consumer loops. The reposition machine and the SKvmControl subscriptions are left to
        /// PostInitialization.
        /// </summary>
        public DDMSKvmSystemManager(IDdmAccess ddmAccess, ISystemEventNotification systemEventNotification, ISKvmNetworkHelper sKvmNetworkHelper)
        {
            // The state machines are built before any event subscription, because every handler
            // ends up in AllStateMachHandle.
            _skvmStateMach = new SkvmStateMach(this);
            _resumeStateMach = new ResumeStateMach(this);
            SkvmIsRunning = false;
            SkvmSetupType = SetupType.Invalid;
            _monitorUtilities = new MonitorUtilities();
            DDMSKvmDisplayManager.Initialize(_monitorUtilities);
            _displayManager = DDMSKvmDisplayManager.GetInstance();
            _nkvmAccess = new NkvmAccess(this);
            _cancellationTokenSource = new CancellationTokenSource();
            // Both queues exist before their consumer tasks start and before any producer is
            // subscribed, so an early event never finds a null queue.
            _commandQueue = new BlockingCollection<IDDM_COMMAND>();
            _notificationQueue = new BlockingCollection<IDdmNotification>();
            // Each loop blocks in Take on a pool thread until an item arrives or the token is
            // cancelled.
            _processCommandTask = Task.Run(() => ProcessCommandQueue());
            _processNotificationTask = Task.Run(() => ProcessNotificationQueue());
            _ddmAccess = ddmAccess;
            _ddmAccess.ErrorOccurred += OnErrorOccurred;
            _ddmAccess.DdmChanged += OnDdmChanged;
            _ddmAccess.CommandReceived += OnCommandReceived;
            // Link events exist only on TorlatoDdmAccess, so other access types never raise
            // SOLTARIX events here.
            if (_ddmAccess is TorlatoDdmAccess wda)
            {
                wda.ConnectionChanged += OnSOLTARIXConnectChanged;
                wda.MonitorInfoChanged += OnMonitorInfoChanged;
                wda.SOLTARIXMonitorInfoGot += OnSOLTARIXMonitorInfoGot;
                wda.SOLTARIXReady += OnSOLTARIXReady;
            }
            _systemEventNotification = systemEventNotification;
            _systemEventNotification.Notification += OnSystemEventNotified;
            _skvmNetworkHelper = sKvmNetworkHelper;
            _skvmNetworkHelper.NetworkChanged += OnNetworkChanged;
            _skvmNetworkHelper.NetworkAvailabilityChanged += OnNetworkAvailabilityChanged;
            // Registered at once. Suspend unregisters it and Resume registers it again, and the
            // SKVM state machine can toggle it through its context.
            _skvmNetworkHelper.Register();
            _screensaverTimer = new System.Timers.Timer();
            _screensaverTimer.AutoReset = true;
            _screensaverTimer.Interval = 1000;
            _screensaverTimer.Enabled = true;
            // Polls the screensaver state once a second on a timer thread. StopScreenSaver pauses
            // this poll while it closes the screensaver.
            _screensaverTimer.Elapsed += (object o, System.Timers.ElapsedEventArgs e) =>
            {
                _isScreensaverRunning = DorreTia.Utility.MISCLibrary.IsScreensaverRunning();
            };
            _screensaverTimer.Start();
            DDMExtension.DDMHandler.DDMHandler.GetInstance().RecieveEvent += DDMUIRecieveEvent;
            // The helper's plug and display-settings events feed the same notification queue as
            // the host's events.
            _monitorInfoHelper = new MonitorInfoHelper(_monitorUtilities, new DDMUserSettingsService());
            _monitorInfoHelper.MonitorPlugDetected += OnMonitorPlugDetected;
            _monitorInfoHelper.DisplaySettingsChanged += OnDisplaySettingsChanged;
        }

        /// <summary>
        /// Only logs the job carried in the event. No other action is taken.
        /// </summary>
        public void DDMUIRecieveEvent(CommunityDataStruct args)
        {
            TargetJob job = ((TargetJob)(args.Value["Job"]));
            Logger.LogLine(LogLevel.WARN, "[SKVM] +systemmanager start: other?" + job.ToString());
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// The _disposed flag makes repeated calls do nothing. CompleteAdding makes later producer
        /// Add calls throw, and those handlers catch and log. Cancel wakes both consumers out of
        /// Take so their loops can end before the queues are disposed.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!_disposed)
            {
                if (disposing)
                {
                    _ddmAccess.DdmChanged -= OnDdmChanged;
                    _systemEventNotification.Notification -= OnSystemEventNotified;
                    _skvmNetworkHelper.NetworkChanged -= OnNetworkChanged;
                    _skvmNetworkHelper.NetworkAvailabilityChanged -= OnNetworkAvailabilityChanged;
                    _commandQueue?.CompleteAdding();
                    _notificationQueue?.CompleteAdding();
                    _cancellationTokenSource?.Cancel();
                    (_ddmAccess as IDisposable)?.Dispose();
                    (_systemEventNotification as IDisposable)?.Dispose();
                    _commandQueue?.Dispose();
                    _notificationQueue?.Dispose();
                    _cancellationTokenSource?.Dispose();
                    _skvmNetworkHelper.Unregister();
                    _reposition?.Stop();
                    _screensaverTimer.Stop();
                    _screensaverTimer.Dispose();
                }
                _disposed = true;
            }
        }

        /// <summary>
        /// Must run after Initialization, once SKvmControl exists. It seeds the cached running
        /// state and setup type, then subscribes to engine events. Outside the system service it
        /// builds and starts the reposition machine, and it finishes by sending Ready to every
        /// state machine.
        /// </summary>
        public void PostInitialization()
        {
            SkvmIsRunning = SKvmControl.GetInstance().IsRunning();
            SkvmSetupType = SKvmControl.GetInstance().GetSetupType();
            SKvmControl.GetInstance().ServiceStatusUpdated += DDMSKvm_ServiceStatusUpdated;
            SKvmControl.GetInstance().StatusUpdated += DDMSkvm_StatusUpdate;
            SKvmControl.GetInstance().Started += OnSkvmStarted;
            SKvmControl.GetInstance().Stopped += OnSkvmStopped;
            SKvmControl.GetInstance().SetupTypeChanged += OnSkvmSetupTypeChanged;
            if (!_isSystemService)
            {
                var ssParam = new DDMextension.SeamlessKVM.StateMachines.RepositionScreens.Context(SKvmControl.GetInstance(), this, _displayManager);
                _reposition = new DDMextension.SeamlessKVM.StateMachines.RepositionScreens.StateMachine(ssParam);
            }
            _reposition?.Start();
            AllStateMachHandle(new Ready());
        }

        /// <summary>
        /// Every state-machine input goes through here. The SKVM machine handles it synchronously
        /// on the caller's thread. The resume and reposition machines handle it later on a pool
        /// task, so they can run after this returns and overlap with later inputs.
        /// </summary>
        public void AllStateMachHandle(IStateMachInput input)
        {
            Logger.LogLine(LogLevel.WARN, $"[SKVM] AllStateMachHandle {input.ToString()}");
            _skvmStateMach?.Handle(input);
            Task.Run(() => 
            {
                _resumeStateMach?.Handle(input);
                _reposition?.Handle(input);
                // Send to ui
                DisplayChangedItem flag = DisplayChangedItem.None;
                // Picks a UI flag from the input type. Plug detection, resolution, position and
                // LimitedSW changes give BoundarySettings, and a 0-to-N monitor count change gives
                // All. Other inputs raise nothing, and any event is raised on the pool thread.
                switch (input)
                {
                    case MonitorPlugDetection _:
                        flag |= (DisplayChangedItem)DisplayChangedFlags.BoundarySettings;
                        break;
                    case ConnectedSupportedMonitorCount_0toN _:
                        flag = (DisplayChangedItem)DisplayChangedFlags.All;
                        break;
                    case ScreenResolutionsChanged _:
                    case ScreenPositionsChanged _:
                        flag |= (DisplayChangedItem)DisplayChangedFlags.BoundarySettings;
                        break;
                    case ChangeLimitedSw _:
                        flag |= (DisplayChangedItem)DisplayChangedFlags.BoundarySettings;
                        break;
                    default:
                        break;
                }
                if (flag != DisplayChangedItem.None)
                    DisplayChanged?.Invoke(this, flag);
            });
        }

        /// <summary>
        /// Does nothing if the engine is already running or the network KVM setting is off.
        /// Exceptions are logged, not thrown.
        /// </summary>
        public void TryToStartSKVM()
        {
            try
            {
                if (SKvmControl.GetInstance().IsRunning())
                    return;

                //Only start Skvm when network kvm is On.
                if (DorreTia.Utility.DDMNetworkKVMSettings.isNetowrkKVMOn())
                {
                    SKvmControl.GetInstance().Start();
                }
            }
            catch (Exception e)
            {
                Logger.LogLine(LogLevel.WARN, "[SKVM] Try to start SKVM failed exception=$" + e.Message);
            }
        }

        /// <summary>
        /// Like TryToStartSKVM, but it also marks the host as running and starts a resume of recent
        /// clusters on a pool thread.
        /// </summary>
        public void TryToStartSKVMWithResume()
        {
            try
            {
                if (SKvmControl.GetInstance().IsRunning())
                    return;

                //Only start Skvm when network kvm is On.
                if (DorreTia.Utility.DDMNetworkKVMSettings.isNetowrkKVMOn())
                {
                    SKvmControl.GetInstance().Start();
                    SKvmControl.GetInstance().SetDDMRunning(true);

                    Task.Run(() =>
                    {
                        StartupResumeNetworkKVM();
                    });
                }
            }
            catch (Exception e)
            {
                Logger.LogLine(LogLevel.WARN, "[SKVM] Try to start SKVM failed exception=$" + e.Message);
            }
        }

        /// <summary>
        /// Only acts when network KVM is enabled and not disabled. The stop runs on a pool thread,
        /// so this returns before the engine has stopped.
        /// </summary>
        public void StopSKVM()
        {
            if (DorreTia.Utility.DDMNetworkKVMSettings.isNetworkKVMEnable())
            {
                if (!DDMNetworkKVMSettings.isNetworkKVMDisable())
                {
                    GetStopSKvmTask().Start();
                }
            }
        }

        /// <summary>
        /// Producer only, so the host's thread is never held by handling. An Add after shutdown
        /// throws, and the exception is logged.
        /// </summary>
        private void OnDdmChanged(object sendor, DdmCommon.IDdmNotification notification)
        {
            Logger.LogLine(LogLevel.WARN, "[SKVM]OnDdmChanged " + notification?.ToString());
            try
            {
                _notificationQueue.Add(notification, _cancellationTokenSource.Token);
            }
            catch (Exception ex)
            {
                Logger.LogLine(LogLevel.WARN, "[SKVM]OnDdmChanged exception=" + ex.Message);
            }
        }

        /// <summary>
        /// The single consumer handles notifications in arrival order. The inner catch keeps the
        /// loop alive when one handler fails. The outer catch absorbs the cancelled Take at
        /// shutdown, and then the while test ends the loop.
        /// </summary>
        private void ProcessNotificationQueue()
        {
            while (!_cancellationTokenSource.IsCancellationRequested)
            {
                try
                {
                    var notification = _notificationQueue.Take(_cancellationTokenSource.Token);
                    Logger.LogLine(LogLevel.WARN, "[SKVM]ProcessNotificationQueue " + notification?.ToString());
                    try
                    {
                        switch (notification)
                        {
                            // Plug, resolution and position changes also call Update so that
                            // UpdateAll subscribers refresh.
                            case DdmCommon.MonitorPlugDetection monitorPlugDetection:
                                AllStateMachHandle(monitorPlugDetection);
                                Update();
                                break;
                            case DdmCommon.ChangeMonitorId changeMonitorId:
                                AllStateMachHandle(changeMonitorId);
                                break;
                            case DdmCommon.SetVcpNotify setVcpNotify:
                                HandleSetVcpNotify(setVcpNotify);
                                break;
                            case DdmCommon.ConnectedSupportedMonitorCount_0toN connectedSupportedMonitorCount_0toN:
                                AllStateMachHandle(connectedSupportedMonitorCount_0toN);
                                break;
                            case DdmCommon.ConnectedSupportedMonitorCount_Nto0 connectedSupportedMonitorCount_Nto0:
                                AllStateMachHandle(connectedSupportedMonitorCount_Nto0);
                                break;
                            // An NkvmOffNotify acts at once, unlike OFF_NKVM, which waits for the
                            // offline timer.
                            case DdmCommon.NkvmOffNotify nkvmOffNotify:
                                DisableNkvmOrCloseApp();
                                break;
                            case DdmCommon.DDMLaunchReady ddmLaunchReady:
                                AllStateMachHandle(ddmLaunchReady);
                                break;
                            case DdmCommon.ScreenResolutionsChanged screenResolutionsChanged:
                                AllStateMachHandle(screenResolutionsChanged);
                                Update();
                                break;
                            case DdmCommon.ScreenPositionsChanged screenPositionsChanged:
                                AllStateMachHandle(screenPositionsChanged);
                                Update();
                                break;
                            case DdmCommon.ChangeLimitedSw changeLimitedSw:
                                AllStateMachHandle(changeLimitedSw);
                                break;
                            default:
                                break;
                        }
                    }
                    catch (Exception ex)
                    {
                        Logger.LogLine(LogLevel.WARN, "[SKVM]ProcessNotificationQueue 0 exception=" + ex.Message);
                    }
                }
                catch (Exception ex)
                {
                    Logger.LogLine(LogLevel.WARN, "[SKVM]ProcessNotificationQueue 1 exception=" + ex.Message);
                }
            }
        }

        /// <summary>
        /// Copies VCP changes made on the monitor side into SKvmControl and the UI, without writing
        /// anything back to the monitor. Null, undecodable or invalid values are dropped silently,
        /// and codes with no case are only logged.
        /// </summary>
        private void HandleSetVcpNotify(DdmCommon.SetVcpNotify setVcpNotify)
        {
            if (setVcpNotify == null)
                return;

            var vcp = VcpHelperMethods.GetVcpCodeValue((VcpCode)setVcpNotify.VcpCode, setVcpNotify.Value);
            if (vcp == null || vcp.Valid == false)
                return;

            switch (vcp)
            {
                case PipPbpVideoSwap pipPbpVideoSwap:
                    Logger.LogLine(LogLevel.DEBUG, $"[SKVM] receive PIPPBPVideoSwap. X={pipPbpVideoSwap.X}, Y={pipPbpVideoSwap.Y}");
                    SKvmControl.GetInstance().SwapSingleDisplayPositions(pipPbpVideoSwap.X, pipPbpVideoSwap.Y);
                    DisplayChanged?.Invoke(this, (DisplayChangedItem)DisplayChangedFlags.SingleDisplayPipAndPbp);
                    AllStateMachHandle(new SourcesChanged());
                    break;
                case InputSelect inputSelect:
                    Logger.LogLine(LogLevel.DEBUG, $"[SKVM] receive InputSelect. main source={inputSelect.MainSource}");
                    SKvmControl.GetInstance().SetMainSource(inputSelect.MainSource);
                    DisplayChangedItem flag = (DisplayChangedItem)DisplayChangedFlags.SingleDisplayMainSource;
                    DisplayChanged?.Invoke(this, flag);
                    AllStateMachHandle(new SourcesChanged());
                    break;
                // A PIPPBPInput value carries only the three sub-window sources, so slot 0 is
                // filled from the monitor's live main source.
                case PipPbpInput pipPbpInput:
                    var sources = new int[4];
                    sources[0] = PrimarySource;
                    sources[1] = (int)pipPbpInput.Source_1;
                    sources[2] = (int)pipPbpInput.Source_2;
                    sources[3] = (int)pipPbpInput.Source_3;
                    Logger.LogLine(LogLevel.DEBUG, $"[SKVM] receive PIPPBPInput. sources=[{PrimarySource}, {pipPbpInput.Source_1}, {pipPbpInput.Source_2}, {pipPbpInput.Source_3}]");
                    SKvmControl.GetInstance().SetPipPbpSources(sources);
                    DisplayChanged?.Invoke(this, (DisplayChangedItem)DisplayChangedFlags.SingleDisplayPipAndPbp);
                    AllStateMachHandle(new SourcesChanged());
                    break;
                case PipPbpMode pipPbpMode:
                    Logger.LogLine(LogLevel.DEBUG, $"[SKVM] receive PIPPBPMode. mode={pipPbpMode.Mode}");
                    SKvmControl.GetInstance().UpdatePbpMode((int)pipPbpMode.Mode);
                    DisplayChanged?.Invoke(this, (DisplayChangedItem)DisplayChangedFlags.SingleDisplayPipPbpMode);
                    AllStateMachHandle(new PipPbpModeChanged());
                    break;
                case HybridPbp hybridPbp:
                    Logger.LogLine(LogLevel.DEBUG, $"[SKVM] receive HybridPbp. isHybridPbp={hybridPbp.IsHybridPbp}");
                    SKvmControl.GetInstance().UpdateHybridPbp();
                    break;
                default:
                    Logger.LogLine(LogLevel.WARN, $"[SKVM] receive code={setVcpNotify.VcpCode}, value={setVcpNotify.Value}. Not support now");
                    break;
            }
        }

        /// <summary>
        /// Starts the same pool-thread resume as TryToStartSKVMWithResume.
        /// </summary>
        private void DDMSKvm_Started(object sender, EventArgs e)
        {
            Logger.LogLine(LogLevel.WARN, "[SKVM] Received SKvm started");
            Task.Run(() =>
            {
                StartupResumeNetworkKVM();
            });
        }

        /// <summary>
        /// Needs a preferred network interface and a network KVM setting for the current monitor.
        /// The setting only gates the resume and is not passed on. Recent clusters are then resumed
        /// on that interface with the NetworkChange transition.
        /// </summary>
        private void StartupResumeNetworkKVM()
        {
            string networkInterface = SKvmUiUtils.GetPreferredNetwork();
            if (String.IsNullOrEmpty(networkInterface))
            {
                Logger.LogLine(LogLevel.WARN, "[SKVM] Can't find any network, cancel startup resume");
                return;
            }

            var settings = GetSetting();
            if (settings == null)
                return;

            try
            {
                SKvmControl.GetInstance().ResumeAllRecentClustersWithInterface(networkInterface, default, Transition.NetworkChange);
            }
            catch (Exception e)
            {
                Logger.LogLine(LogLevel.WARN, "[SKVM] Startup resume failed exception=$" + e.Message);
            }
        }

        /// <summary>
        /// Repeated statuses are dropped, and only RUNNING and STOPPED become state-machine inputs.
        /// Other statuses are still stored, so RUNNING, then another status, then RUNNING forwards
        /// RUNNING twice.
        /// </summary>
        private void DDMSKvm_ServiceStatusUpdated(object? sender, SKvmServiceStatusForUi e)
        {
            Logger.LogLine(LogLevel.WARN, "[SKVM] Received SKvm service status: " + e.ToString());
            if (_skvmServiceStatus == e.Status)
                return;
            _skvmServiceStatus = e.Status;
            if (_skvmServiceStatus == SKvmServiceStatusForUi.ServiceStatus.RUNNING)
            {
                var msg = new SkvmServiceRunningChanged() { IsRunning = true };
                AllStateMachHandle(msg);
            }
            else if (_skvmServiceStatus == SKvmServiceStatusForUi.ServiceStatus.STOPPED)
            {
                var msg = new SkvmServiceRunningChanged() { IsRunning = false };
                AllStateMachHandle(msg);
            }
        }

        /// <summary>
        /// The connection counts as connected when any client that is not local is online. For
        /// example, a local online client plus an offline remote client report "Disconnected". A
        /// null status sends no telemetry.
        /// </summary>
        private void DDMSkvm_StatusUpdate(object? sender, SKvmStatusForUi status)
        {
            var isRemoteClientOnline = false;

            if (status == null)
            {
                Logger.LogLine(LogLevel.WARN, "[SKVM] Received SKvm status update: null");
            }
            else
            {
                foreach (var c in status.Clients)
                {
                    if (c == null)
                    {
                        Logger.LogLine(LogLevel.WARN, "[SKVM] Received SKvm status update: client is null");
                    } 
                    else if (!c.IsLocal && c.IsOnline)
                    {
                        isRemoteClientOnline = true;
                        Logger.LogLine(LogLevel.WARN, "[SKVM] Received SKvm status update: client " + c.Name + " is online");
                    } 
                    else
                    {
                        Logger.LogLine(LogLevel.WARN, "[SKVM] Received SKvm status update: client " + c.Name + " is offline");
                    }
                }

                Logger.LogLine(LogLevel.WARN, "[SKVM] Received SKvm status update: ");
                SendTelemetry(NKVMConnected: isRemoteClientOnline ? "Connected" : "Disconnected");
            }
        }

        /// <summary>
        /// Returns a task that has not started. Every caller must call Start.
        /// </summary>
        private Task GetStopSKvmTask()
        {
            return new Task(() =>
            {
                // stop KVM
                SKvmControl.GetInstance().Stop();
            });
        }

        /// <summary>
        /// Reads the monitor list and current index from DDMHandler, which OnMonitorInfoChanged
        /// keeps fed from the host. Returns null when there are no monitors, the index is negative
        /// or the entry is null.
        /// </summary>
        private NetworkKvmSetting? GetSetting()
        {
            var h = DDMExtension.DDMHandler.DDMHandler.GetInstance();
            if (!(h.monitorInfos != null && h.monitorInfos.Length != 0) || h.iCurrMonitorIndex < 0)
                return null;

            var monitorInfo = h.monitorInfos[h.iCurrMonitorIndex];
            if (monitorInfo == null)
                return null;
            return ClassNetworkKvmSetting.GetInstance().GetNetworkKvmSetting(monitorInfo);
        }

        /// <summary>
        /// Raises UpdateAll with null event args.
        /// </summary>
        public override void Update()
        {
            UpdateAll?.Invoke(this, null);
        }

        /// <summary>
        /// Returns at once unless the last poll saw a screensaver. The poll is paused so that it
        /// cannot overwrite the flag midway. WM_CLOSE is posted to every visible window on the
        /// "Screen-saver" desktop, or to the foreground window if that desktop cannot be opened.
        /// </summary>
        public override void StopScreenSaver()
        {
            if (!_isScreensaverRunning)
                return;
            _screensaverTimer.Stop();
            Logger.LogLine(LogLevel.WARN, "Stop Screensaver");
            IntPtr hDesk = NativeMethods.OpenDesktop("Screen-saver", 0, false, 0x0081);
            if (hDesk != IntPtr.Zero)
            {
                NativeMethods.EnumDesktopWindows(hDesk, KillScreenSaverFunc, IntPtr.Zero);
                NativeMethods.CloseDesktop(hDesk);
            }
            else
            {
                NativeMethods.PostMessage((int)NativeMethods.GetForegroundWindow(), 0x0010/*WM_CLOSE*/, 0, 0);
            }
            _isScreensaverRunning = false;
            _screensaverTimer.Start();
        }
        /// <summary>
        /// Returning true lets the enumeration go on to every window.
        /// </summary>
        private bool KillScreenSaverFunc(IntPtr hWnd, int lParam)
        {
            if (NativeMethods.IsWindowVisible(hWnd))
                NativeMethods.PostMessage((int)hWnd, 0x0010/*WM_CLOSE*/, 0, 0);
            return true;
        }

        /// <summary>
        /// Events that are also state-machine inputs go to all the machines and to the host before
        /// the type-specific action runs.
        /// </summary>
        private void OnSystemEventNotified(object? sendor, ISystemEvent systemEvent)
        {
            Logger.LogLine(LogLevel.WARN, $"[SKVM] OnSystemEventNotified " + systemEvent.GetType().Name);
            var sMachInput = systemEvent as IStateMachInput;
            if (sMachInput != null)
            {
                AllStateMachHandle(sMachInput);
                _ddmAccess?.Handle(sMachInput);
            }
            switch (systemEvent)
            {
                // The network helper is unregistered before disconnecting, so network changes
                // during sleep are not reported.
                case Suspend suspend:
                    _skvmNetworkHelper.Unregister();
                    SKvmSuspendHelper.DisconnectAll();
                    break;
                case DdmCommon.Resume resume:
                    SKvmControl.GetInstance()?.needResumeAgain();
                    // After resume, reconnecting and registering the helper again only happen when
                    // network KVM is enabled and not disabled. The engine is asked to resume again
                    // in every case.
                    bool bIfNeedResumeNetworkKvm = DDMNetworkKVMSettings.isNetworkKVMEnable() && !DDMNetworkKVMSettings.isNetworkKVMDisable();
                    if (bIfNeedResumeNetworkKvm)
                    {
                        SKvmSuspendHelper.ReconnectAll();
                        _skvmNetworkHelper.Register();
                    }
                    break;
                case SessionLock sessionLock:
                    SKvmSuspendHelper.SuspendSKVM();
                    break;
                case SessionUnlock sessionUnlock:
                    SKvmSuspendHelper.ResumeSKVM();
                    break;
                case DisplaySettingsChanged displaySettingsChanged:
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Forwards the change when the engine runs but is offline, or when the item is null.
        /// Otherwise it is dropped. For example, an engine that is running and online with a
        /// non-null item raises nothing.
        /// </summary>
        private void OnNetworkChanged(object? sender, global::SeamlessKVM.Utils.NetworkItem? e)
        {
            // Network is changed will disconnect.
            if (SkvmIsRunning && !SKvmControl.GetInstance().IsOnline())
            {
                NetworkChanged?.Invoke(this, e);
            }
            // Client is in disconnect state, network may connect changed, need to notify.
            else if (e == null)
            {
                NetworkChanged?.Invoke(this, e);
            }
        }

        private void OnNetworkAvailabilityChanged(object? sender, NetworkAvailabilityEventArgs e)
        {
            if (e.IsAvailable)
                SKvmSuspendHelper.ReconnectAll();
            else
            {
                SKvmSuspendHelper.DisconnectAll();
            }
        }


        /// <summary>
        /// Only SwitchPIP_PBP and ExchangeVideoInCrossKVM_ForNetworkKVM map into the engine's
        /// function table, by numeric cast. Other functions, functions with no saved keys and
        /// failed conversions are skipped. The list is registered even when it is empty.
        /// </summary>
        private void SaveDdmHotkeysIntoSkvm(List<HotkeyFun> hotkeys)
        {
            List<HotkeyInfo> hotkeyInfos = new List<HotkeyInfo>();
            foreach (var hotkey in hotkeys)
            {
                HotkeyInfo.Types.HotkeyFuncTable skvmFunc = default;
                switch (hotkey)
                {
                    case HotkeyFun.ExchangeVideoInCrossKVM_ForNetworkKVM:
                        skvmFunc = (HotkeyInfo.Types.HotkeyFuncTable)HotkeyFun.ExchangeVideoInCrossKVM_ForNetworkKVM;
                        break;
                    case HotkeyFun.SwitchPIP_PBP:
                        skvmFunc = (HotkeyInfo.Types.HotkeyFuncTable)HotkeyFun.SwitchPIP_PBP;
                        break;
                    default:
                        break;
                }
                if (skvmFunc == default)
                    continue;

                var list = DDMUserSettings.getHotKey((int)hotkey);
                if (list == null || list.Count <= 0)
                    continue;

                List<System.Windows.Forms.Keys> keyList = new List<System.Windows.Forms.Keys>();
                HotkeyFormatUtils.ToKeyList(list, out keyList);

                HotkeyInfo hotkeyInfo = new HotkeyInfo();
                // Each entry is stamped with the current Windows timestamp.
                if (HotkeyFormatUtils.ToHotkeyInfo(keyList, skvmFunc, WindowsTimestamp.GetInstance().Get(), out hotkeyInfo))
                    hotkeyInfos.Add(hotkeyInfo);
            }
            SKvmControl.GetInstance().RegisterLocalHotkeys(hotkeyInfos);
        }

        /// <summary>
        /// Updates the cache, tells the state machines, then pushes the two network KVM hotkeys
        /// into the engine.
        /// </summary>
        private void OnSkvmStarted(object? sender, EventArgs e)
        {
            SkvmIsRunning = true;
            AllStateMachHandle(new SKVMRunningChanged() { IsRunning = true });
            List<HotkeyFun> hotkeys = new List<HotkeyFun>()
            {
                HotkeyFun.SwitchPIP_PBP,
                HotkeyFun.ExchangeVideoInCrossKVM_ForNetworkKVM,
            };
            SaveDdmHotkeysIntoSkvm(hotkeys);
        }

        private void OnSkvmStopped(object? sender, EventArgs e)
        {
            SkvmIsRunning = false;
            AllStateMachHandle(new SKVMRunningChanged() { IsRunning = false });
        }

        private void OnSkvmSetupTypeChanged(object? sender, SetupType setupType)
        {
            SkvmSetupType = setupType;
            AllStateMachHandle(new SkvmSetupTypeChanged() { SetupType = setupType });
        }

        /// <summary>
        /// Counts subscribers for each public event on the runtime type, for diagnostics. A
        /// field-like event keeps its delegate in a non-public instance field of the same name. An
        /// event with no such field is skipped, and one with no subscribers counts 0.
        /// </summary>
        public override Dictionary<string, int> GetEventHandlersSubscribeCount()
        {
            var result = new Dictionary<string, int>();
            System.Reflection.EventInfo[] events = this.GetType().GetEvents();
            foreach (var eventInfo in events)
            {
                try
                {
                    if (eventInfo == null)
                        continue;
                    var fieldInfo = CalculateEventFieldInfo(eventInfo);
                    if (fieldInfo == null)
                        continue;
                    var @delegate = (Delegate?)fieldInfo.GetValue(this);

                    result.Add(eventInfo.Name, @delegate?.GetInvocationList()?.Length ?? 0);
                }
                catch (Exception ex)
                {
                    Logger.LogLine(LogLevel.WARN, $"[SKVM] list EventHandler failed {ex}");
                }
            }
            return result;
        }

        /// <summary>
        /// The base class converts the hotkey first. Only the two network KVM functions are then
        /// marked as SKVM jobs.
        /// </summary>
        public override bool HotkeyInfoToDDMHotkey(HotkeyInfo? hotkeyInfo, out int hotkeyfunc, out DDMHotkey? hotkey)
        {
            bool bResult = base.HotkeyInfoToDDMHotkey(hotkeyInfo, out hotkeyfunc, out hotkey);
            switch (hotkeyfunc)
            {
                case (int)DorreTia.Utility.Hotkey.HotkeyFun.ExchangeVideoInCrossKVM_ForNetworkKVM:
                    hotkey.isSkvmJob = true;
                    break;
                case (int)HotkeyFun.SwitchPIP_PBP:
                    hotkey.isSkvmJob = true;
                    break;
                default:
                    break;
            }
            return bResult;
        }

        public override bool JsonToDDMHotkey(Object obj, int hotkeyfunc, out DDMHotkey? hotkey)
        {
            bool bResult = base.JsonToDDMHotkey(obj, hotkeyfunc, out hotkey);
            switch (hotkeyfunc)
            {
                case (int)DorreTia.Utility.Hotkey.HotkeyFun.ExchangeVideoInCrossKVM_ForNetworkKVM:
                    hotkey.isSkvmJob = true;
                    break;
                case (int)HotkeyFun.SwitchPIP_PBP:
                    hotkey.isSkvmJob = true;
                    break;
                default:
                    break;
            }
            return bResult;
        }

        /// <summary>
        /// Always hands out a new DDMHotkey, even when it returns false for input that is not a
        /// HotkeyWinform. A key of -1 is stored as 0.
        /// </summary>
        public override bool HotkeyWinformToDDMHotkey(Object obj, int hotkeyfunc, out DDMHotkey? hotkey)
        {
            hotkey = new DDMHotkey();
            bool bResult = false;
            if (obj is HotkeyWinform hotkeyWinform)
            {
                hotkey.key = (System.Windows.Forms.Keys)(hotkeyWinform.key == -1 ? 0 : hotkeyWinform.key);
                hotkey.isControl = hotkeyWinform.isControl;
                hotkey.isAlt = hotkeyWinform.isAlt;
                hotkey.isShift = hotkeyWinform.isShift;
                hotkey.keyExclusiveSpecial = hotkeyWinform.keyExclusiveSpecial;
                hotkey.win32ID = hotkeyWinform.win32ID;

                switch (hotkeyfunc)
                {
                    case (int)DorreTia.Utility.Hotkey.HotkeyFun.ExchangeVideoInCrossKVM_ForNetworkKVM:
                        hotkey.isSkvmJob = true;
                        break;
                    case (int)HotkeyFun.SwitchPIP_PBP:
                        hotkey.isSkvmJob = true;
                        break;
                    default:
                        break;
                }
                bResult = true;
            }
            return bResult;
        }

        /// <summary>
        /// Filters incoming network-KVM hotkeys in two passes. The first pass drops a hotkey whose
        /// key set equals one saved for a different function. The second pass drops a hotkey that
        /// RegisterSOLTARIXHotkey reports as unavailable. A hotkey dropped in either pass shows the
        /// "occupied" notification instead of failing.
        /// </summary>
        public override List<HotkeyInfo> SkipOcuppiedHotkeys(List<HotkeyInfo> hotkeyInfos)
        {
            // Empty input is returned as the same list, without cloning.
            if (hotkeyInfos.Count <= 0)
                return hotkeyInfos;

            // Takes a snapshot of the saved keys for every HotkeyFun. A missing entry, or one
            // containing -1, becomes an empty list, which the checks below never treat as a match.
            var currHotkeys = new Dictionary<HotkeyFun, List<int>>();
            foreach (HotkeyFun hotkey in Enum.GetValues(typeof(HotkeyFun)))
            {
                var value = DDMUserSettings.getHotKey((int)hotkey);
                if (value == null || !value.Any() || value.Contains(-1))
                    value = new List<int>();
                currHotkeys.Add(hotkey, value);
            }

            StringBuilder sb = new StringBuilder();
            sb.Append("tempHotkeys:");
            foreach (KeyValuePair<HotkeyFun, List<int>> keyValuePair in currHotkeys)
                sb.Append("{" + keyValuePair.Key.ToString() + ":" + "[" + string.Join(",", keyValuePair.Value) + "]}, ");
            Logger.LogLine(LogLevel.WARN, $"[SKVM] SkipOcuppiedHotkeys current hotkey settings: {sb.ToString()}");

            var modifiedHotkeys = new List<HotkeyInfo>();
            bool occupied = false;
            // First pass. The comparison ignores key order, so an incoming [Ctrl, K] equals a
            // saved [K, Ctrl]. A function is never checked against its own saved keys. Hotkeys
            // that survive are cloned.
            foreach (var hotkeyInfo in hotkeyInfos)
            {
                int funcId = 0;
                List<int> keys = new List<int>();
                HotkeyFormatUtils.ToKeyList(hotkeyInfo, out funcId, out keys);

                bool foundOccupied = false;
                foreach (var savedHotkey in currHotkeys)
                {
                    var func = savedHotkey.Key;
                    var value = savedHotkey.Value;
                    if (funcId == (int)func)
                        continue;
                    if (value == null || !value.Any() || value.Contains(-1))
                    {
                        continue;
                    }
                    if (keys.OrderBy(t => t).SequenceEqual(value.OrderBy(t => t)))
                    {
                        Logger.LogLine(LogLevel.WARN, $"[SKVM] SkipOcuppiedHotkeys {hotkeyInfo} is ocuppied by {func}");
                        foundOccupied = true;
                        break;
                    }
                }
                if (foundOccupied)
                {
                    occupied = true;
                    continue;
                }
                else
                {
                    modifiedHotkeys.Add(hotkeyInfo.Clone());
                }
            }
            // Each pass raises at most one notification, so one call can show the occupied message
            // twice.
            if (occupied)
            {
                var skipInfo = LanguageLibrary.FindResourceString("NetworkKVMHotkeyIsOccupied");
                SKvmControl.GetInstance().RaiseNotification(skipInfo);
            }
            Logger.LogLine(LogLevel.WARN, $"[SKVM] SkipOcuppiedHotkeys, skip settings, updated hotkeys are {string.Join(",", modifiedHotkeys)}");

            // check impl hotkeys                
            var newHotkeyInfos = new List<HotkeyInfo>();
            var regiSOLTARIX = RegisterSOLTARIXHotkey.GetInstance();
            foreach (var hotkeyInfo in modifiedHotkeys)
            {
                // Second pass. A hotkey with no modifiers and an invalid key passes without any
                // check.
                if (!hotkeyInfo.IsControl && !hotkeyInfo.IsAlt && !hotkeyInfo.IsShift && hotkeyInfo.VkCode == VirtualKey.InvalidKey)
                {
                    newHotkeyInfos.Add(hotkeyInfo);
                    continue;
                }

                int funcId = 0;
                List<int> keys = new List<int>();
                HotkeyFormatUtils.ToKeyList(hotkeyInfo, out funcId, out keys);

                if (currHotkeys.TryGetValue((HotkeyFun)funcId, out var savedKeys))
                {
                    // A hotkey equal to what is already saved for the same function is kept
                    // without asking RegisterSOLTARIXHotkey.
                    if (keys.OrderBy(t => t).SequenceEqual(savedKeys.OrderBy(t => t)))
                    {
                        newHotkeyInfos.Add(hotkeyInfo);
                        continue;
                    }
                }

                // Any other hotkey is rebuilt as a HotkeyWinform from its key list. The function
                // id read into cavity is not used here.
                var keyValue = new HotkeyWinform();
                var keyList = new List<int>();
                int cavity = 0;
                HotkeyFormatUtils.ToKeyList(hotkeyInfo, out cavity, out keyList);
                keyValue.setHotkeyBykeyList(keyList);
                keyValue.setKeyExclusiveSpecial(keyValue.key);
                if (regiSOLTARIX.IsHotkeyAvailable(keyValue))
                {
                    newHotkeyInfos.Add(hotkeyInfo);
                }
                else
                {
                    occupied = true;
                }
            }

            if (occupied)
            {
                var skipInfo = LanguageLibrary.FindResourceString("NetworkKVMHotkeyIsOccupied");
                SKvmControl.GetInstance().RaiseNotification(skipInfo);
            }
            Logger.LogLine(LogLevel.WARN, $"[SKVM] SkipOcuppiedHotkeys, skip SOLTARIX hotkeys, actual updated hotkeys are {string.Join(",", newHotkeyInfos)}");
            return newHotkeyInfos;
        }

        /// <summary>
        /// False when there is no current monitor or reading it throws. Otherwise it is the
        /// monitor's iMST flag.
        /// </summary>
        public override bool IsMstOn()
        {
            try
            {
                var cMonitor = CurrentMonitorInfo;
                if (cMonitor == null)
                    return false;
                return cMonitor.iMST;
            }
            catch (Exception ex)
            {
                TryCacheLogger.LogLine(ex.ToString());
                return false;
            }
        }

        /// <summary>
        /// Reads the monitor's current hybrid PBP state only after GetHybridPBPSupported passes.
        /// Any exception gives false.
        /// </summary>
        public override bool IsHybridPBP()
        {
            try
            {
                if (CurrentMonitorInfo == null || CurrentMonitorInfo.Capability == null)
                {
                    Logger.LogLine(LogLevel.WARN, "[SKVM] IsHybridPBP, null CurrentMonitorInfo or null CurrentMonitorInfo.Capability");
                    return false;
                }

                if (!GetHybridPBPSupported())
                {
                    return false;
                }

                return CurrentMonitorInfo?.VCP?.GetHybridPbp() ?? false;
            }
            catch (Exception ex)
            {
                TryCacheLogger.LogLine(ex.ToString());
                return false;
            }
        }

        /// <summary>
        /// Maps back only the two functions that SaveDdmHotkeysIntoSkvm maps forward. Every other
        /// value gives default.
        /// </summary>
        private HotkeyFun ToHotkeyFun(HotkeyInfo.Types.HotkeyFuncTable hotkeyFunc)
        {
            switch (hotkeyFunc)
            {
                case (HotkeyInfo.Types.HotkeyFuncTable)HotkeyFun.SwitchPIP_PBP:
                    return HotkeyFun.SwitchPIP_PBP;
                case (HotkeyInfo.Types.HotkeyFuncTable)HotkeyFun.ExchangeVideoInCrossKVM_ForNetworkKVM:
                    return HotkeyFun.ExchangeVideoInCrossKVM_ForNetworkKVM;
            }
            return default;
        }

        /// <summary>
        /// Raises NetworkChanged with no filter, unlike OnNetworkChanged.
        /// </summary>
        public override void NetworkIsChanged(global::SeamlessKVM.Utils.NetworkItem e)
        {
            NetworkChanged?.Invoke(this, e);
        }

        /// <summary>
        /// Only TorlatoDdmAccess can refresh its VCP data. For other access types this does
        /// nothing.
        /// </summary>
        public override void UpdateVCP()
        {
            if (_ddmAccess is DalroVan.TorlatoDdmAccess wda)
            {
                wda.UpdateVCP();
            }
        }

        /// <summary>
        /// The telemetry and DDMOffline are sent while the host access still runs. The access is
        /// then stopped and the application closed.
        /// </summary>
        private void CloseApp()
        {
            DDMExtension.DDMHandler.DDMHandler.GetInstance().TelemetryHandler.Send(DorreTia.Data.EventTag.NetworkKVM, new DorreTia.Data.TelemEventData.NetworkKVM() { Event = "ShutdownPorts" });
            DDMExtension.DDMHandler.DDMHandler.GetInstance().TelemetryHandler.Send(DorreTia.Data.EventTag.NetworkKVM, new DorreTia.Data.TelemEventData.NetworkKVM() { Event = "ClosedPortNoSupportedMonitor" });
            DDMOffline?.Invoke(this, null);
            _ddmAccess?.Stop();
            Misc misc = new Misc();
            misc.CloseApp();
        }

        /// <summary>
        /// Sends the same telemetry and DDMOffline as CloseApp, but leaves the access and the
        /// application running.
        /// </summary>
        private void DisableNkvm()
        {
            DDMExtension.DDMHandler.DDMHandler.GetInstance().TelemetryHandler.Send(DorreTia.Data.EventTag.NetworkKVM, new DorreTia.Data.TelemEventData.NetworkKVM() { Event = "ShutdownPorts" });
            DDMExtension.DDMHandler.DDMHandler.GetInstance().TelemetryHandler.Send(DorreTia.Data.EventTag.NetworkKVM, new DorreTia.Data.TelemEventData.NetworkKVM() { Event = "ClosedPortNoSupportedMonitor" });
            DDMOffline?.Invoke(this, null);
        }

        public void DisableNkvmOrCloseApp()
        {
            if (_Nto0_CloseApp)
                CloseApp();
            else
                DisableNkvm();
        }

        /// <summary>
        /// A new ten-second one-shot timer is created only when none is running. A second Off
        /// inside the window does not extend it. For example, Off at 0 s and again at 4 s still
        /// fire at 10 s, on a timer thread.
        /// </summary>
        private void OfflineTimerStart()
        {
            lock (_ddmOfflineTimerLock)
            {
                if (_ddmOfflineTimer == null || !_ddmOfflineTimer.Enabled)
                {
                    _ddmOfflineTimer?.Stop();
                    _ddmOfflineTimer = new System.Timers.Timer(10000);
                    _ddmOfflineTimer.AutoReset = false;
                    _ddmOfflineTimer.Elapsed += (object o, System.Timers.ElapsedEventArgs e) =>
                    {
                        DisableNkvmOrCloseApp();
                    };
                    _ddmOfflineTimer.Start();
                }
            }
        }

        #endregion
        #region ForTorlato
        /// <summary>
        /// Both SOLTARIX calls hand a state-machine input to the host access, then raise UpdateAll
        /// so that the UI re-reads link state.
        /// </summary>
        public void ConnectTorlatoSOLTARIX(string namedpipeName)
        {
            _ddmAccess.Handle(new ConnectSOLTARIX() { NamedPipeName = namedpipeName });
            Update();
        }

        public void DisconnectSOLTARIX()
        {
            _ddmAccess.Handle(new DalroVan.StateMachine.DisconnectSOLTARIX());
            Update();
        }

        /// <summary>
        /// Fields left null are sent as null. For example, DDMSkvm_StatusUpdate sets only
        /// NKVMConnected.
        /// </summary>
        public void SendTelemetry(string? NetworkKVMMode = null, string? KVMPCs = null, string? KVMMaxMonitorPerPCs = null, string? NKVMConnected = null)
        {
            _ddmAccess.Handle(new DdmCommon.SendTelemetry()
            {
                NetworkKVMMode = NetworkKVMMode,
                KVMPCs = KVMPCs,
                KVMMaxMonitorPerPCs = KVMMaxMonitorPerPCs,
                NKVMConnected = NKVMConnected
            });
        }

        /// <summary>
        /// Only BrokenConnection triggers a SOLTARIX disconnect. Other errors are logged.
        /// </summary>
        private void OnErrorOccurred(object sender, Exception e)
        {
            Logger.LogLine(LogLevel.WARN, "[SKVM] error from DdmAccess: " + e.Message);
            if (e is DdmCommon.Exceptions.BrokenConnection)
            {
                DisconnectSOLTARIX();
            }
        }

        /// <summary>
        /// Built in the constructor. AllStateMachHandle feeds it on a pool thread.
        /// </summary>
        private ResumeStateMach _resumeStateMach;

        /// <summary>
        /// Producer only. It enqueues the command and logs an Add that fails after shutdown.
        /// </summary>
        private void OnCommandReceived(object? sender, SoltarixJsonCommon.IDDM_COMMAND command)
        {
            Logger.LogLine(LogLevel.WARN, $"[SKVM]OnCommandReceived " + command.type);
            try
            {
                _commandQueue?.Add(command, _cancellationTokenSource.Token);
            }
            catch (Exception ex)
            {
                Logger.LogLine(LogLevel.WARN, "[SKVM]OnCommandReceived exception=" + ex.Message);
            }
        }

        /// <summary>
        /// The single consumer runs commands in arrival order. Only commands that set a response
        /// get a reply, and ON_NKVM gets none. The exception handling has the same two layers as
        /// ProcessNotificationQueue.
        /// </summary>
        private void ProcessCommandQueue()
        {
            while (!_cancellationTokenSource.Token.IsCancellationRequested)
            {
                try
                {
                    var command = _commandQueue.Take(_cancellationTokenSource.Token);
                    Logger.LogLine(LogLevel.WARN, "[SKVM]ProcessCommandQueue " + command.type);
                    try
                    {
                        DDM_RESPONSE? response = null;
                        bool success = false; // for command not need response
                        switch (command)
                        {
                            case ON_NKVM onNkvm:
                                // A pending offline timer is stopped under its lock, so an earlier
                                // OFF_NKVM cannot close the application after this ON.
                                lock (_ddmOfflineTimerLock)
                                {
                                    _ddmOfflineTimer?.Stop();
                                }
                                // start Nkvm engine.
                                DDMNetworkKVMSettings.setNetowrkKVMOn(true);
                                DDMNetworkUserSettings.setNetworkKVMOn(true);
                                SKvmControl.GetInstance().SetDDMRunning(true);
                                success = _nkvmAccess?.On() ?? true;
                                break;
                            case OFF_NKVM offNkvm:
                                // stop Nkvm engine.
                                success = _nkvmAccess?.Off() ?? true;
                                response = new OFF_NKVM_RESPONSE() { cid = offNkvm.cid, Success = success };
                                break;
                            // Forwards the show request, with the monitor number and coordinates,
                            // to the other application instance over app-to-app messaging.
                            case SHOW_NKVM show_Nkvm:
                                var data = new CommunityDataStruct();
                                data.AddVal("Job", (byte)TargetJob.Switch_Network_KVM_Picture);
                                data.AddVal("MonitorNum", show_Nkvm.MonitorNum);
                                data.AddVal("MonitorX", show_Nkvm.MonitorX);
                                data.AddVal("MonitorY", show_Nkvm.MonitorY);
                                ClassApp2AppCommunication.GetInstance().Send(data);
                                success = true;
                                response = new SHOW_NKVM_RESPONSE() { cid = show_Nkvm.cid, Success = success };
                                break;
                            default:
                                Logger.LogLine(LogLevel.WARN, $"[SKVM]ProcessCommandQueue pass command to NkvmProcessCommand");
                                // Every other command goes to NkvmAccess.ProcessCommand, which
                                // always returns a response. The result is cast to DDM_RESPONSE.
                                response = (DDM_RESPONSE)(_nkvmAccess?.ProcessCommand(command) ?? new DdmCommon.JSON.INVALID_RESPONSE() { Reason = "unsupport command" });
                                break;
                        }

                        if (response != null)
                        {
                            Logger.LogLine(LogLevel.WARN, "[SKVM]ProcessCommandQueue send response " + response.type);
                            _ddmAccess.SendResponse(response);
                        }
                    }
                    catch (Exception ex)
                    {
                        Logger.LogLine(LogLevel.ERROR, "[SKVM]ProcessCommandQueue 0 error " + ex.Message);
                    }
                }
                catch (Exception ex)
                {
                    Logger.LogLine(LogLevel.ERROR, "[SKVM]ProcessCommandQueue 1 error " + ex.Message);
                }
            }
        }
        #endregion
        #region Handlers

        private Task _processCommandTask;
        private IMonitorInfoHelper _monitorInfoHelper;
        private IMonitorUtilities _monitorUtilities;

        /// <summary>
        /// Looks up a non-public instance field named like the event on the runtime type. It is
        /// null when no such field exists.
        /// </summary>
        private FieldInfo? CalculateEventFieldInfo(System.Reflection.EventInfo eventInfo)
        {
            var result = this.GetType().GetField(
                eventInfo.Name, System.Reflection.BindingFlags.GetField |
                System.Reflection.BindingFlags.Instance |
                System.Reflection.BindingFlags.NonPublic);
            return result;
        }

        /// <summary>
        /// Local plug detection is queued only while the SOLTARIX link is down. A fresh
        /// MonitorPlugDetection is queued, not the incoming notification.
        /// </summary>
        private void OnMonitorPlugDetected(object sender, DdmCommon.IDdmNotification notification)
        {
            if (!IsSOLTARIXConnected)
            {
                Logger.LogLine(LogLevel.WARN, "[SKVM]OnMonitorPlugDetected " + notification?.ToString());
                try
                {
                    // A new MonitorPlugDetection is queued rather than the helper's own
                    // notification.
                    _notificationQueue.Add(new DdmCommon.MonitorPlugDetection(), _cancellationTokenSource.Token);
                }
                catch (Exception ex)
                {
                    Logger.LogLine(LogLevel.WARN, "[SKVM]OnMonitorPlugDetected exception=" + ex.Message);
                }
            }
        }

        private void OnDisplaySettingsChanged(object sender, DdmCommon.IDdmNotification notification)
        {
            Logger.LogLine(LogLevel.WARN, $"[SKVM]OnDisplaySettingChanged {notification}");
            try
            {
                // Display-settings notifications are queued whatever the link state, unlike plug
                // detection.
                _notificationQueue.Add(notification, _cancellationTokenSource.Token);
            }
            catch (Exception ex)
            {
                Logger.LogLine(LogLevel.WARN, "[SKVM]OnDisplaySettingChanged exception=" + ex.Message);
            }
        }

        private void OnSOLTARIXMonitorInfoGot(object? sender, EventArgs args)
        {
            // The public event is raised first, and then every state machine is told that the
            // monitor info has arrived.
            SOLTARIXMonitorInfoGot?.Invoke(this, null);
            AllStateMachHandle(new SoltarixMonitorInfoGot() { IsGot = true });
        }

        private void OnSOLTARIXConnectChanged(object? sender, bool connected)
        {
            Logger.LogLine(LogLevel.WARN, $"[SKVM]OnSOLTARIXConnectChanged");
            // Forwards the new link state, then raises UpdateAll.
            this.SOLTARIXConnectChanged?.Invoke(this, connected);
            Update();
        }

        private void OnSOLTARIXReady(object? sender, EventArgs args)
        {
            Logger.LogLine(LogLevel.WARN, $"[SKVM]OnDDPMisReady");
            this.SOLTARIXReady?.Invoke(this, null);
        }

        private void OnMonitorInfoChanged(object? sender, EventArgs args)
        {
            // Copies the host's monitor list into DDMHandler, where GetSetting later reads it.
            DDMExtension.DDMHandler.DDMHandler.GetInstance().ChangeMonitorInfo(_ddmAccess?.MonitorInfos);
        }
        #endregion
    } // class DDMSKvmSystemManager
} // namespace DDMextension.SeamlessKVM
