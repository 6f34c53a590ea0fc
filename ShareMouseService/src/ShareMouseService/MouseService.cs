/*
 * Windows service that keeps the processes driven by KeySimulatorProcess in step with the
 * machine's session state. OnStart launches the logon-side process on a background thread when no
 * user shell is found. Stop, shutdown and a system-shutdown session-ending event stop the
 * processes. Custom commands from the control manager start or stop them on demand. Session change
 * notifications restart the logon process on console connect, and call StartSoltarixNkvmAndNotice
 * once per session on logon or unlock, tracked in _sessionNotified.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Management;
using System.ServiceProcess;
using System.Threading;
using Ipc;
using Microsoft.Win32;
using ShareMouseUtility;
using Serilog;

namespace ShareMouseService
{
    public class MouseService : ServiceBase
    {
        /// <summary>
        /// One instance, built with SessionHelper.DesktopFolder, is shared by every handler below;
        /// all starts and stops go through it.
        /// </summary>
        private readonly KeySimulatorProcess _keySimulatorProcess = new KeySimulatorProcess(SessionHelper.DesktopFolder);
        /// <summary>
        /// Holds the session ids already passed to StartSoltarixNkvmAndNotice. An id is removed only on
        /// logoff, so an unlock or a repeated logon of the same session does not start it a second
        /// time.
        /// </summary>
        private List<int> _sessionNotified;

        public MouseService()
        {
            InitializeComponent();
            // Without this flag the control manager does not deliver OnSessionChange, so the
            // logon, unlock and logoff handling would never run.
            CanHandleSessionChangeEvent = true;
            _sessionNotified = new List<int>();
        }

        protected override void OnStart(string[] args)
        {
            Log.Debug("MouseService.MouseService: OnStart");
            // Subscribed here and removed in OnStop, so the handler is active only while the
            // service is running.
            SystemEvents.SessionEnding += OnSessionEnding;

            try
            {
                // With no user shell found, the machine is treated as being at the logon screen.
                // StartLogon runs on its own thread so OnStart does not block on it.
                if(!IsInteractiveUserSessionLogin())
                {
                    Thread thread = new Thread(_keySimulatorProcess.StartLogon);
                    thread.Start();
                }
            }
            catch(Exception ex)
            {
                // Failures here, including errors from the WMI query, are only logged, so OnStart
                // still completes.
                Log.Debug("MouseService.OnStart:" + ex.ToString());
            }

            base.OnStart(args);
        }

        /// <summary>
        /// Returns true at the first explorer.exe process (a user shell) that WMI reports with a
        /// non-empty ExecutablePath. Returns false only when no such process is listed.
        /// </summary>
        private bool IsInteractiveUserSessionLogin()
        {
            ObjectQuery objectQuery = new ObjectQuery("select * from win32_process where Name = 'explorer.exe'");
            using (var searcher = new ManagementObjectSearcher(new ManagementScope("ROOT\\CIMV2"), objectQuery))
            {
                foreach(ManagementObject managementObject in searcher.Get())
                {
                    // The "as string" cast turns a missing or non-string ExecutablePath into null,
                    // and such entries are skipped like empty ones.
                    if(!string.IsNullOrEmpty(managementObject["ExecutablePath"] as string))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Stops desktop, then logon, then calls StopDDMSYSTEM(false). An exception from any step
        /// ends the sequence at that point and is logged, not rethrown.
        /// </summary>
        private void StopProcess()
        {
            try
            {
                _keySimulatorProcess.StopDesktop();
                _keySimulatorProcess.StopLogon();
                _keySimulatorProcess.StopDDMSYSTEM(false);
            }
            catch(Exception ex)
            {
                Log.Debug("MouseService.StopProcess: " + ex.ToString());
            }
        }

        private void OnSessionEnding(object sender, SessionEndingEventArgs e)
        {
            // Only a system shutdown stops the processes; a session ending for logoff leaves them
            // running.
            if(e.Reason == SessionEndReasons.SystemShutdown) StopProcess();
        }

        protected override void OnShutdown()
        {
            // Uses the same stop path as OnSessionEnding, so during one shutdown both may call
            // StopProcess.
            StopProcess();

            base.OnShutdown();
        }

        protected override void OnStop()
        {
            try
            {
                Log.Debug("MouseService.OnStop");
                // Unlike StopProcess, this path stops logon before desktop and does not call
                // StopDDMSYSTEM.
                _keySimulatorProcess.StopLogon();
                _keySimulatorProcess.StopDesktop();
                SystemEvents.SessionEnding -= OnSessionEnding;
                Log.Debug("MouseService.OnStop Completed");
            }
            catch (Exception ex)
            {
                Log.Debug("MouseService.OnStop: " + ex.ToString());
            }
            
            base.OnStop();
        }

        protected override void OnCustomCommand(int command)
        {
            // The raw int from the control manager is cast to ServiceCommand; a value with no
            // matching case falls to default and is ignored.
            switch ((ServiceCommand)command)
            {
                case ServiceCommand.StartProcess:
                    Log.Debug("MouseService.OnCustomCommand: Start process");
                    _keySimulatorProcess.StartLogon();
                    _keySimulatorProcess.StartDesktop();
                    break;
                case ServiceCommand.StopProcess:
                    Log.Debug("MouseService.OnCustomCommand: Stop process");
                    _keySimulatorProcess.StopLogon();
                    _keySimulatorProcess.StopDesktop();
                    break;
                case ServiceCommand.StartMouseAndKeyeventOnSystem:
                    Log.Debug("MouseService.OnCustomCommand: Start mouse and key event on system");
                    _keySimulatorProcess.StartDesktop();
                    break;
                // This command restarts only the logon process; the desktop process is left as it
                // is.
                case ServiceCommand.StartReceiveKMEventWinLogon:
                    Log.Debug("MouseService.OnCustomCommand: Start mouse and key event on System login");
                    _keySimulatorProcess.RestartLogon();
                    break;
                default:
                    break;
            }
        }

        protected override void OnSessionChange(SessionChangeDescription changeDescription)
        {
            Log.Debug($"MouseService.OnSessionChange. Reason={changeDescription.Reason}, SessionId={changeDescription.SessionId}");

            switch (changeDescription.Reason)
            {
                // Both processes are stopped first, so StartLogon always begins from a stopped
                // state.
                case SessionChangeReason.ConsoleConnect:
                    // The logon process is not restarted while an interactive user session is present
                    if(IsInteractiveUserSessionLogin())
                    {
                        break;
                    }

                    _keySimulatorProcess.StopDesktop();
                    _keySimulatorProcess.StopLogon();
                    _keySimulatorProcess.StartLogon();
                    break;
                case SessionChangeReason.SessionUnlock:
                    // Example: a logon of session 2 adds 2 to the list, and a later unlock of
                    // session 2 finds it and skips the call. Only a logoff of session 2 lets a
                    // later logon or unlock call it again.
                    if (_sessionNotified.Contains(changeDescription.SessionId))
                    {
                        break;
                    }

                    _keySimulatorProcess.StartSoltarixNkvmAndNotice(changeDescription.SessionId);
                    _sessionNotified.Add(changeDescription.SessionId);

                    break;
                case SessionChangeReason.SessionLogon:
                    // StopLogon runs on every logon, even for a session already in the list; only
                    // the notice call is deduplicated.
                    _keySimulatorProcess.StopLogon();
                    if (_sessionNotified.Contains(changeDescription.SessionId))
                    {
                        break;
                    }

                    _keySimulatorProcess.StartSoltarixNkvmAndNotice(changeDescription.SessionId);
                    _sessionNotified.Add(changeDescription.SessionId);
                    break;
                case SessionChangeReason.SessionLogoff:
                    // Remove does nothing when the id was never added, for example a logoff of a
                    // session that was never unlocked or logged on while the service ran.
                    _sessionNotified.Remove(changeDescription.SessionId);
                    break;
                // These reasons are received but need no action.
                case SessionChangeReason.ConsoleDisconnect:
                case SessionChangeReason.RemoteConnect:
                case SessionChangeReason.RemoteDisconnect:
                case SessionChangeReason.SessionLock:
                default:
                    break;
            }
        }

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            // components is assigned nowhere in this class, so in this class only base.Dispose
            // does any work here.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }


        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private IContainer components;


        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            ServiceName = "ShareMousesService";
        }

        #endregion
    }
}
