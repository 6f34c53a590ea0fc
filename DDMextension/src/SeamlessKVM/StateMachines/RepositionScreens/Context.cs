/*
 * Holds the current state of the screen-repositioning state machine and does the repositioning
 * work. SetState swaps states under _lock, calling Exit on the old state and Entry on the new one.
 * DoRepositionScreens only restarts a one-shot debounce timer. The real work,
 * _DoRepositionScreens, runs on the timer's thread once the interval passes with no further
 * request. That work checks the monitor's PBP settings, selects the matching monitor and asks the
 * display manager to lay screens out for the PBP layout, window and rotation.
 */
using DDMextension.SeamlessKVM.StateMachines.RepositionScreens.States;
using DdmCommon;
using DorreTia;
using DorreTia.Utility;
using SeamlessKVM;
using SeamlessKVM.Common.Proto;
using SeamlessKVM.Monitor;
using SeamlessKVM.Service;
using System;
using System.Management;
using System.Security.Cryptography;
using System.Security.Policy;
using System.ServiceProcess;
using System.Threading;
using System.Xml.Linq;

namespace DDMextension.SeamlessKVM.StateMachines.RepositionScreens
{
    internal class Context : IContext
    {
        /// <summary>
        /// _lock serializes state transitions. _repositionLock is shared by the request path and
        /// the work path, so a request never restarts the timer while a reposition is running.
        /// </summary>
        private object _lock;
        private object _repositionLock;

        private global::SeamlessKVM.SKvmControl _skvmControl;
        private DDMSKvmSystemManager _systemManager;
        private DDMSKvmDisplayManager _displayManager;

        private int _pbpMode;
        private int _pbpLocation;

        private System.Timers.Timer _debounceTimer;
        /// <summary>
        /// Debounce delay in milliseconds for the System.Timers.Timer.
        /// </summary>
        private int _interval = DebounceInterval.RepositionDebounce;

        public States.IState State { get; private set; }
        /// <summary>
        /// Both properties query the control on each read, so states see live values rather than a
        /// cached snapshot.
        /// </summary>
        public bool IsSkvmRunning { get { return _skvmControl.IsRunning(); } }

        public global::SeamlessKVM.Common.Proto.SetupType SkvmSetupType { get { return _skvmControl.GetSetupType(); } }

        public Context(global::SeamlessKVM.SKvmControl skvmControl, DDMSKvmSystemManager systemManager, DDMSKvmDisplayManager displayManager) 
        {
            _lock = new object(); 
            _repositionLock = new object();

            _skvmControl = skvmControl;
            _systemManager = systemManager;
            _displayManager = displayManager;

            InitDebounce();
        }

        /// <summary>
        /// A null next state is logged and ignored, which lets state handlers pass null to mean "no
        /// transition". The lock is reentrant on the same thread, so a state's Entry may call
        /// SetState again from inside this block, and that nested transition finishes first.
        /// </summary>
        public void SetState(States.IState nextState, IStateMachInput input)
        {
            lock (_lock)
            {
                if (nextState == null || nextState.GetType() == typeof(States.State))
                {
                    Logger.LogLine(LogLevel.DEBUG, "[SKVM]RS " + State.Name + " invalid next state " + nextState?.Name);
                    return;
                }

                Logger.LogLine(LogLevel.DEBUG, $"[SKVM]RS {State?.Name ?? ""} -> {nextState?.Name ?? ""} input={input}");
                // State is null on the first transition made by Start, hence the null check. Exit
                // runs before the swap and Entry after it, so Entry already sees the new current
                // state.
                State?.Exit(input);
                State = nextState;
                State.Entry(input);
            }
        }

        public void DoRepositionScreens()
        {
            // TryEnter returns at once if the reposition work holds the lock, so a request made
            // during a running reposition is dropped rather than queued.
            if (System.Threading.Monitor.TryEnter(_repositionLock))
            {
                try
                {
                    // Stop then Start restarts the countdown, so requests a short time apart
                    // produce a single run, one interval after the last request.
                    _debounceTimer?.Stop();
                    _debounceTimer?.Start();
                }
                finally
                {
                    System.Threading.Monitor.Exit(_repositionLock);
                }
            }
        }

        /// <summary>
        /// Runs on the timer's thread and holds _repositionLock for the whole pass.
        /// </summary>
        private void _DoRepositionScreens()
        {
            lock (_repositionLock)
            {
                Logger.LogLine(LogLevel.DEBUG, "[SKVM] DoRepositionScreens start");
                try
                {
                    // Three guards end the pass early with a log: hybrid PBP, a PC input source
                    // that is not a defined InputSelectName, and a PBP layout that is undefined or
                    // PxPOFF. The finally block still logs "done".
                    if (_systemManager.IsHybridPBP())
                    {
                        Logger.LogLine(LogLevel.DEBUG, "[SKVM] hybrid PBP mode detected. Not DoRepositionScreens");
                        return;
                    }
                    else if (!Enum.IsDefined(typeof(DdmCommon.VCP.Enums.InputSelectName), _systemManager.PcInputSource))
                    {
                        Logger.LogLine(LogLevel.DEBUG, $"[SKVM] invalid source(0x{_systemManager.PcInputSource:X})");
                        return;
                    }
                    else if (!Enum.IsDefined(typeof(InputSelectStructure.PxPModeNames), _systemManager.PbpLayout) || _systemManager.PbpLayout == (int)InputSelectStructure.PxPModeNames.PxPOFF)
                    {
                        Logger.LogLine(LogLevel.DEBUG, $"[SKVM] pbp mode off or invalid pbp mode(0x{_systemManager.PbpLayout:X})");
                        return;
                    }

                    _pbpMode = _systemManager.PbpLayout;
                    _pbpLocation = _systemManager.PbpWindow;

                    _displayManager.BuildDpiInfos();
                    var monitorInfoList = _displayManager.GetAllLogicalScreen();
                    // With fewer than two logical screens there is nothing to arrange side by
                    // side.
                    if (!(monitorInfoList.Count > 1))
                    {
                        Logger.LogLine(LogLevel.DEBUG, $"[SKVM] monitor count({monitorInfoList.Count}) <= 1. Not DoRepositionScreens");
                        return;
                    }

                    // Prefers a monitor whose name equals the model name and falls back to the
                    // device name. If neither matches, no selection is set and the reposition
                    // still runs.
                    var selected = false;
                    foreach (var monitor in _displayManager.GetAllLogicalScreen())
                    {
                        if (monitor.name == _systemManager.ModelName)
                        {
                            _displayManager.SetSelectedMonitor(monitor.id);
                            selected = true;
                            break;
                        }
                    }

                    if (!selected)
                    {
                        foreach (var monitor in _displayManager.GetAllLogicalScreen())
                        {
                            if (monitor.deviceName == _systemManager.DeviceName)
                            {
                                _displayManager.SetSelectedMonitor(monitor.id);
                                break;
                            }
                        }
                    }

                    var pbpLayout = (InputSelectStructure.PxPModeNames)_systemManager.PbpLayout;
                    var pbpWindow = _systemManager.PbpWindow;
                    Logger.LogLine(LogLevel.DEBUG, $"[SKVM] DoRepositionScreens pbpMode={pbpLayout} pbpPos={pbpWindow}");
                    _displayManager.RepositionScreensForPbpMode(pbpLayout, pbpWindow, GetMonitorRotation());
                }
                catch (Exception e)
                {
                    // Exceptions are logged and swallowed, so a failed pass never propagates out
                    // of the timer callback.
                    Logger.LogLine(LogLevel.DEBUG, $"[SKVM] DoRepositionScreens failed. {e}");
                }
                finally
                {
                    Logger.LogLine(LogLevel.DEBUG, "[SKVM] DoRepositionScreens done");
                }
            }
        }

        private MonitorRotation GetMonitorRotation()
        {
            return _skvmControl.GetMonitorRotation();
        }

        /// <summary>
        /// AutoReset false makes each Start fire Elapsed only once. The timer stays stopped until
        /// the first request.
        /// </summary>
        private void InitDebounce()
        {
            _debounceTimer = new System.Timers.Timer(_interval);
            _debounceTimer.AutoReset = false;
            _debounceTimer.Elapsed += (o, e) =>
            {
                _DoRepositionScreens();
            };
            _debounceTimer.Stop();
        }

    }
}
