/*
 * Turns one process's command-line arguments into CLI commands and either runs them locally as a
 * pipe server or hands them to another running process over a named pipe. StartServer starts a
 * listener thread and two queue-file watchers, but only when the process is not in session 0. It
 * splits commands into admin and user lists, runs network KVM commands at once and appends the
 * rest to the admin or user queue file; watcher events read those queues and pass them to
 * CmdBackground. StartClient serializes user commands, console lines and special arguments as JSON
 * and writes them to the pipe of each process found by FindDDMProcess, then waits for a fixed
 * acknowledgement. The server checks the connecting process with CheckIsValidDDM before reading,
 * and two static ManualResetEvents order the client's admin-queue thread against the pipe
 * exchange.
 */
using DDMextension.Utility.Cli;
using DorreTia;
using DorreTia.Utility;
using Microsoft.Win32;
using Newtonsoft.Json;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Pipes;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using MainBackgroundStatus = DDMExtension.ClassMainBackground.MainBackgroundStatus;

namespace BRANOVIO._0_UX
{
    /// <summary>
    /// A single instance is shared through GetInstance; the private constructor blocks any other
    /// way of creating one.
    /// </summary>
    class NamedPipeClientServer
    {
        const string TAG = nameof(NamedPipeClientServer);
        /// <summary>
        /// Prefix of the pipe name. The server appends its own process id and the client appends
        /// each target's id, so process 4242 listens on "DDMCmdsPipe_4242".
        /// </summary>
        readonly string pipeName = "DDMCmdsPipe_";
        static NamedPipeClientServer instance = null;

        /// <summary>
        /// Starts unset and is shared by StartClient's admin-queue thread and its pipe loop. The
        /// thread may wait up to 15 s on it before storing the admin queue, and sets it afterwards;
        /// the pipe loop sets it once the server's reply has been read. As a ManualResetEvent it
        /// stays set after Set until something resets it.
        /// </summary>
        static ManualResetEvent mre = new(false);
        /// <summary>
        /// Set by StartClient's admin thread once the network KVM step is done or skipped, so the
        /// main thread can wait for npti.consoles to be filled before sending.
        /// </summary>
        static ManualResetEvent mreNKVMCMD = new(false);
        /// <summary>
        /// Handle of the listener thread, kept so StartListenThread starts a new one only when none
        /// is alive.
        /// </summary>
        Thread? tListenClientConnect = null;
        /// <summary>
        /// User and admin queue watchers are created once by StartFileSystemWatcher; their handlers
        /// are kept in the fields below.
        /// </summary>
        FileSystemWatcher watcherUser { get; set; } = null;
        FileSystemWatcher watcherAdmin { get; set; } = null;
        FileSystemEventHandler eventHandlerUser { get; set; } = null;
        FileSystemEventHandler eventHandlerAdmin { get; set; } = null;
        /// <summary>
        /// Last session switch reason seen by SessionSwitch; it reads SessionUnlock until the first
        /// event arrives.
        /// </summary>
        Microsoft.Win32.SessionSwitchReason m_ssr = Microsoft.Win32.SessionSwitchReason.SessionUnlock;

        private NamedPipeClientServer()
        {
        }

        public static NamedPipeClientServer GetInstance()
        {
            if (instance == null)
            {
                instance = new NamedPipeClientServer();
            }

            return instance;
        }

        /// <summary>
        /// Handles this process's own arguments. Outside session 0 it also becomes the pipe server
        /// and drains both queue files. The process ends through Environment.Exit in session 0, and
        /// in other sessions when some result was recorded; otherwise the method returns and the
        /// listener thread keeps serving.
        /// </summary>
        internal void StartServer(string[] args)
        {
            string totalArgs = "";

            if (args != null)
            {
                totalArgs = string.Join(" ", args);
            }

            Logger.LogLine(LogLevel.Verbose, $"{GetType().Name} {nameof(StartServer)}, args = {totalArgs}");

            string userName = System.Environment.UserName;
            string machineName = System.Environment.MachineName;
            string userDomainName = System.Environment.UserDomainName;
            int SessionId = Process.GetCurrentProcess().SessionId;
            bool IsSystemContext = MISCLibrary.IsSelfRunningWithSystemContext();
            bool IsRunningWithAdministratoPrivilege = MISCLibrary.IsRunningWithAdministratoPrivilege();

            Logger.LogLine(LogLevel.Verbose, $"{GetType().Name} {MethodBase.GetCurrentMethod().Name} IN, UserName={userName}, MachineName={machineName}, UserDomainName={userDomainName}, SessionId={SessionId}, IsSystemContext={IsSystemContext}, IsRunningWithAdministratoPrivilege={IsRunningWithAdministratoPrivilege}");

            // Writes an empty CLI log path to the registry before any command runs.
            CLI.WriteCLILogPathToRegistry("");

            // Session 0 gets no listener, no watchers and no prioritized handling; it only queues
            // and exits.
            if (SessionId != 0)
            {
                StartListenThread();
                // Drains commands already waiting in both queue files. The watchers do not exist
                // yet, so the null checks in these handlers skip the watcher toggling.
                OnFileQueueAdminChanged(null, null);
                OnFileQueueUserChanged(null, null);

                InitEventsAndWatchers();
            }

            // Special arguments such as AutoLaunch are taken out of the argument list and handled
            // locally instead of being parsed as CLI commands.
            NamedPipeTransferItem npti = new NamedPipeTransferItem();

            List<string> lsArgs = RemoveSpecialArgsAndMessage2Server(ref npti, args);
            HandleSpecialArgs(npti);

            List<CliCmd> cmds = CliQueueHandlerBase.ConvertArrayToList(lsArgs.ToArray());

            //如果需要優先處理的指令放這邊

            if (SessionId != 0)
            {
                // Log and Console run here at once and are left out of the lists that get queued.
                cmds = PrioritizeSpecialCliCmds(cmds);
            }

            SplitCmdsToAdminAndUser(cmds, out List<CliCmd> cmdsAdmin, out List<CliCmd> cmdsUser);

            DDMNetworkAppSettings.ProcessCLIResult lastResult = DDMNetworkAppSettings.ProcessCLIResult.none;

            if (cmdsAdmin?.Count > 0)
            {
                // With admin rights, network KVM commands run now with a null transfer item, so
                // their status goes straight to the console through CliCmdHandler. After that,
                // every admin command, KVM ones included, is appended to the admin queue file.
                if (IsRunningWithAdministratoPrivilege)
                {
                    NamedPipeTransferItem noTransferItem = null;
                    ExecuteNKVMCLIFunction(cmdsAdmin, ref noTransferItem, out lastResult);

                    CliQueueHandlerAdmin q = new CliQueueHandlerAdmin();
                    q.Restore();
                    q.Add(cmdsAdmin);
                    q.Store();
                }
                else
                {
                    // Without admin rights, every admin command becomes one console line,
                    // lastResult becomes administrator, and the lines are printed right away. User
                    // commands below are still queued.
                    foreach (CliCmd cmd in cmdsAdmin)
                    {
                        string console = $"Exit Code log 1:The application command ({cmd.Cmd}) must run in administrator mode.";
                        npti.consoles.Add(console);
                    }
                    lastResult = DDMNetworkAppSettings.ProcessCLIResult.administrator;
                    ConsoleWriteIfNeeded(npti);
                }
            }

            // User commands are appended to the user queue file; in a process with a user watcher,
            // that write raises OnFileQueueUserChanged.
            if (cmdsUser?.Count > 0)
            {
                CliQueueHandlerUser q = new CliQueueHandlerUser();
                q.Restore();
                q.Add(cmdsUser);
                q.Store();
                Logger.LogLine(LogLevel.Debug, $"{GetType().Name} {MethodBase.GetCurrentMethod().Name} qUser store finished.");
            }

            Logger.LogLine(LogLevel.Debug, $"{nameof(StartServer)} {string.Join(" ", args)} {nameof(lastResult)}={lastResult}");
            // this is ddm background process executing, do not always using exit code 0 to exit.
            if (SessionId == 0)
            {
                int iExitCode = 0;
                switch (lastResult)
                {
                    case DDMNetworkAppSettings.ProcessCLIResult.administrator: iExitCode = (int)DDMNetworkAppSettings.ProcessCLIResult.administrator; break;
                    case DDMNetworkAppSettings.ProcessCLIResult.failure: iExitCode = (int)DDMNetworkAppSettings.ProcessCLIResult.failure; break;
                    case DDMNetworkAppSettings.ProcessCLIResult.conflictSwitch: iExitCode = (int)DDMNetworkAppSettings.ProcessCLIResult.conflictSwitch; break;
                    case DDMNetworkAppSettings.ProcessCLIResult.success:
                    case DDMNetworkAppSettings.ProcessCLIResult.none:
                        iExitCode = 0; break;
                    default: iExitCode = (int)DDMNetworkAppSettings.ProcessCLIResult.unknown; break;
                }

                Environment.Exit(iExitCode);
                return;
            }
            // Other sessions exit with the same mapping, but only when a result was set. With
            // none, StartServer returns and the process stays up with its listener.
            if (lastResult != DDMNetworkAppSettings.ProcessCLIResult.none)
            {
                int exitCode = 0;
                switch (lastResult)
                {
                    case DDMNetworkAppSettings.ProcessCLIResult.administrator: exitCode = (int)DDMNetworkAppSettings.ProcessCLIResult.administrator; break;
                    case DDMNetworkAppSettings.ProcessCLIResult.failure: exitCode = (int)DDMNetworkAppSettings.ProcessCLIResult.failure; break;
                    case DDMNetworkAppSettings.ProcessCLIResult.conflictSwitch: exitCode = (int)DDMNetworkAppSettings.ProcessCLIResult.conflictSwitch; break;
                    case DDMNetworkAppSettings.ProcessCLIResult.success:
                    case DDMNetworkAppSettings.ProcessCLIResult.none:
                        exitCode = 0; break;
                    default: exitCode = (int)DDMNetworkAppSettings.ProcessCLIResult.unknown; break;
                }

                Environment.Exit((int)exitCode);
                return;
            }
        }

        /// <summary>
        /// Runs only the network KVM commands among cmdsAdmin, one at a time, and skips the others.
        /// Output goes to the console through CliCmdHandler when npti is null, or into
        /// npti.consoles with a default "&lt;name&gt;: OK." or "&lt;name&gt;: Failed." text.
        /// lastResult keeps the outcome of the last KVM command handled: success, the cliResult
        /// from ProcessCLICmds on failure, or administrator without rights. For example,
        /// [NetworkKVM failing, Brightness] leaves the failing cliResult, because Brightness is
        /// skipped.
        /// </summary>
        private void ExecuteNKVMCLIFunction(List<CliCmd> cmdsAdmin, ref NamedPipeTransferItem npti, out DDMNetworkAppSettings.ProcessCLIResult lastResult)
        {
            lastResult = DDMNetworkAppSettings.ProcessCLIResult.none;

            List<CliCmd> cmdNKVM = new List<CliCmd>();
            DDMNetworkAppSettings.ProcessCLIResult cliResult = default;
            // Whole-list check first, so a list with no KVM command never enters the loop.
            if (IsCmdsContainsNetworkKVMCliCmds(cmdsAdmin))
            {
                foreach (CliCmd cmd in cmdsAdmin)
                {
                    cmdNKVM.Add(cmd);
                    // cmdNKVM is used as a one-command list so the same name test can decide
                    // whether this command is a KVM command.
                    if (IsCmdsContainsNetworkKVMCliCmds(cmdNKVM))
                    {
                        if (!MISCLibrary.IsRunningWithAdministratoPrivilege())
                        {
                            Logger.LogLine(LogLevel.Debug, "ExecuteNKVMCLIFunction " + cmd.Cmd + " must be in AdministratoPrivilege");
                            lastResult = DDMNetworkAppSettings.ProcessCLIResult.administrator;
                            continue;
                        }
                        string consoleString = string.Empty;
                        // ProcessCLICmds may fill consoleString with its own message; an empty one
                        // is replaced by a status code or a default text below.
                        if (DDMNetworkAppSettings.ProcessCLICmds(cmd, ref consoleString, out cliResult))
                        {
                            if (npti == null)
                            {
                                if (string.IsNullOrEmpty(consoleString))
                                {
                                    CliCmdHandler.OutputStatus(cmd, CliStatusCode.success);
                                }
                                else
                                {
                                    CliCmdHandler.OutputStatus(cmd, consoleString);
                                }
                            }
                            else
                            {
                                if (string.IsNullOrEmpty(consoleString))
                                {
                                    consoleString = $"{cmd.Cmd}: OK.";
                                }

                                npti.consoles.Add(consoleString);
                            }

                            lastResult = DDMNetworkAppSettings.ProcessCLIResult.success;
                        }
                        else
                        {
                            if (npti == null)
                            {
                                if (string.IsNullOrEmpty(consoleString))
                                {
                                    CliCmdHandler.OutputStatus(cmd, CliStatusCode.fail);
                                }
                                else
                                {
                                    CliCmdHandler.OutputStatus(cmd, consoleString);
                                }
                            }
                            else
                            {
                                if (string.IsNullOrEmpty(consoleString))
                                {
                                    consoleString = $"{cmd.Cmd}: Failed.";
                                }
                                npti.consoles.Add(consoleString);
                            }
                            lastResult = cliResult;
                        }
                        // NetworkKVMAccessReset reports success whether ProcessCLICmds succeeded
                        // or not.
                        if (cmd.Cmd.IsEquals("NetworkKVMAccessReset"))
                        {
                            lastResult = DDMNetworkAppSettings.ProcessCLIResult.success;
                        }
                    }
                    // Empties the list so the next pass tests its own command.
                    cmdNKVM.Clear();
                }
            }
        }

        /// <summary>
        /// Runs Log and Console commands at once and returns every other command in its original
        /// order; a null list gives an empty list. For example, [Log, Console, Brightness] runs
        /// Log, shows the console and returns [Brightness]. An exception from Log is written to
        /// that command's LogPath instead of stopping the loop.
        /// </summary>
        private List<CliCmd> PrioritizeSpecialCliCmds(List<CliCmd> cmds)
        {
            List<CliCmd> lsCliCmdsPrioritize2 = new List<CliCmd>();
            if (cmds != null)
            {
                foreach (CliCmd cmd in cmds)
                {
                    string strCmd = cmd.Cmd;
                    if (strCmd.IsEquals("Log"))
                    {
                        try
                        {
                            CliStatusCode code = CliCmdHandler.Log(cmd);
                            CliCmdHandler.OutputStatus(cmd, code);
                        }
                        catch(Exception e)
                        {
                            CliCmdHandler.Output(cmd.LogPath, e.Message);
                        }
                    }
                    else if (strCmd.IsEquals("Console"))
                    {
                        CliCmdHandler.ConsoleShow(cmd);
                    }
                    else
                    {
                        lsCliCmdsPrioritize2.Add(cmd);
                    }
                }
            }

            return lsCliCmdsPrioritize2;
        }

        /// <summary>
        /// A new Thread is a foreground thread by default, so a running listener keeps the process
        /// alive until Environment.Exit or the end of the loop.
        /// </summary>
        private void StartListenThread()
        {
            try
            {
                if (tListenClientConnect == null || !tListenClientConnect.IsAlive)
                {
                    tListenClientConnect = new Thread(new ParameterizedThreadStart(ListenClientConnect));
                    tListenClientConnect?.Start();
                }
            }
            catch (Exception e)
            {
                Logger.LogLine(LogLevel.Verbose, $"{GetType().Name} {MethodBase.GetCurrentMethod().Name} new ListenClientCmdsConnect exception, e = {e.Message}");
            }
        }

        /// <summary>
        /// Called only outside session 0, after the startup queue drain.
        /// </summary>
        private void InitEventsAndWatchers()
        {
            StartFileSystemWatcher();
            SystemEvents.SessionSwitch += new SessionSwitchEventHandler(SessionSwitch);
        }

        /// <summary>
        /// Each watcher watches CLI_FOLDER for its own queue file name and reports only last-write
        /// changes. The two separate try blocks let the admin watcher start even if the user
        /// watcher throws.
        /// </summary>
        private void StartFileSystemWatcher()
        {
            try
            {
                if (watcherUser == null)
                {
                    watcherUser = new FileSystemWatcher(CliConfig.CLI_FOLDER, CliConfig.CLI_QUEUE_FILE_USER);
                    watcherUser.NotifyFilter = NotifyFilters.LastWrite;
                }

                Logger.LogLine(LogLevel.Verbose, $"{GetType().Name} {MethodBase.GetCurrentMethod().Name} watcherUser Path={watcherUser.Path} Filter={watcherUser.Filter}");
                eventHandlerUser = new FileSystemEventHandler(OnFileQueueUserChanged);
                watcherUser.Changed += eventHandlerUser;
                SetUserFileSystemWatcher(true);
            }
            catch (Exception e)
            {
                Logger.LogLine(LogLevel.Verbose, $"{GetType().Name} {MethodBase.GetCurrentMethod().Name} new watcherUser exception, e = {e.ToString()}");
            }

            try
            {
                if (watcherAdmin == null)
                {
                    watcherAdmin = new FileSystemWatcher(CliConfig.CLI_FOLDER, CliConfig.CLI_QUEUE_FILE_ADMIN);
                    watcherAdmin.NotifyFilter = NotifyFilters.LastWrite;
                }

                Logger.LogLine(LogLevel.Verbose, $"{GetType().Name} {MethodBase.GetCurrentMethod().Name} watcherAdmin Path={watcherAdmin.Path} Filter={watcherAdmin.Filter}");
                eventHandlerAdmin = new FileSystemEventHandler(OnFileQueueAdminChanged);
                watcherAdmin.Changed += eventHandlerAdmin;
                SetAdminFileSystemWatcher(true);
            }
            catch (Exception e)
            {
                Logger.LogLine(LogLevel.Verbose, $"{GetType().Name} {MethodBase.GetCurrentMethod().Name} new watcherAdmin exception, e = {e.ToString()}");
            }
        }
        /// <summary>
        /// On ConsoleConnect, both queues are drained first and then watching is turned on again.
        /// On ConsoleDisconnect, watching stops. Every other reason is only stored in m_ssr.
        /// </summary>
        void SessionSwitch(object sender, SessionSwitchEventArgs e)
        {
            m_ssr = e.Reason;
            Logger.LogLine(LogLevel.Verbose, $"{GetType().Name} {MethodBase.GetCurrentMethod().Name} IN, {nameof(m_ssr)}={m_ssr}");
            switch (m_ssr)
            {
                case SessionSwitchReason.ConsoleConnect:
                {
                        OnFileQueueAdminChanged(null, null);
                        OnFileQueueUserChanged(null, null);

                        SetAdminFileSystemWatcher(true);
                        SetUserFileSystemWatcher(true);
                        break;
                }
                case SessionSwitchReason.ConsoleDisconnect:
                {
                    SetAdminFileSystemWatcher(false);
                    SetUserFileSystemWatcher(false);
                    break;
                }
            }
        }

        /// <summary>
        /// Serves one client at a time for the life of the thread. Each pass creates a message-mode
        /// pipe allowing one instance, waits for a client, looks up the client's process id and
        /// reads the message only when that process exists and passes CheckIsValidDDM. An exception
        /// outside the inner try ends the loop and the thread; a later StartListenThread call can
        /// start it again.
        /// </summary>
        private void ListenClientConnect(object obj)
        {
            try
            {
                PipeSecurity ps = GetPipeSecurity();
                int pid = Environment.ProcessId;
                string pipeNameWithProcessID = pipeName + pid.ToString();
                Logger.LogLine(LogLevel.Debug, $"{GetType().Name} {MethodInfo.GetCurrentMethod().Name} IN, {nameof(pipeNameWithProcessID)} = {pipeNameWithProcessID}");

                while (true)
                {
                    // The pipe is created anew for each connection and disposed at the end of the
                    // block, and the client must use message read mode to match it.
                    using (NamedPipeServerStream pipeServer = NamedPipeServerStreamAcl.Create(pipeNameWithProcessID, PipeDirection.InOut, 1, PipeTransmissionMode.Message, PipeOptions.Asynchronous, 4096, 4096, ps))
                    {
                        Logger.LogLine(LogLevel.Verbose, $"{GetType().Name} {MethodBase.GetCurrentMethod()}, WaitForConnection...");

                        pipeServer.WaitForConnection();

                        // Check client PID validity
                        int recievedPid = GetNamedPipeClientProcessId(pipeServer);
                        // True means the acknowledgement is still owed. ReceiveMessage sends its
                        // own, so the flag is cleared before calling it; a client that is rejected
                        // or unknown (pid 0) still gets the acknowledgement without being read.
                        bool bLegalDDM = true;
                        if (recievedPid > 0)
                        {
                            Process p = null;
                            try
                            {
                                p = Process.GetProcessById(recievedPid);
                            }
                            catch { }

                            if (p != null)
                            {
                                if (CheckIsValidDDM(p))
                                {
                                    // The whole message is read before decoding, so a JSON text
                                    // longer than one 1024-byte read still arrives intact.
                                    byte[] buffer = NamedPipeServerReadMessage(pipeServer);
                                    string o = System.Text.Encoding.UTF8.GetString(buffer, 0, buffer.Length);
                                    bLegalDDM = false;
                                    ReceiveMessage(o.Trim(), pipeServer);
                                }
                            }
                        }
                        if (bLegalDDM)
                        {
                            SendResponseToClient(pipeServer);
                        }
                    }
                    Logger.LogLine(LogLevel.Verbose, $"{GetType().Name} {MethodBase.GetCurrentMethod()}, this connection process finish.");
                }
            }
            catch (Exception e)
            {
                Logger.LogLine(LogLevel.Verbose, $"{GetType().Name} {MethodBase.GetCurrentMethod().Name} exception, e = {e.Message}");
            }
        }

        /// <summary>
        /// Builds the pipe ACL: read/write for built-in Users and Administrators, full-control deny
        /// for the NETWORK account and read/write deny for Anonymous. Each AddAccessRule failure is
        /// swallowed, so the returned object holds only the rules that were added.
        /// </summary>
        private static PipeSecurity GetPipeSecurity()
        {
            PipeSecurity ps = new PipeSecurity();
            SecurityIdentifier usersSid = new SecurityIdentifier(WellKnownSidType.BuiltinUsersSid, null);
            PipeAccessRule allowUsersRule = new(usersSid, PipeAccessRights.ReadWrite, AccessControlType.Allow);

            try
            {
                ps.AddAccessRule(allowUsersRule);
            }
            catch
            {
            }

            PipeAccessRule denyNetworkUsersRule = new("NT AUTHORITY\\NETWORK", PipeAccessRights.FullControl, AccessControlType.Deny);

            try
            {
                ps.AddAccessRule(denyNetworkUsersRule);
            }
            catch
            {
            }

            usersSid = new SecurityIdentifier(WellKnownSidType.AnonymousSid, null);
            PipeAccessRule denyAnonymousRule = new PipeAccessRule(usersSid, PipeAccessRights.ReadWrite, AccessControlType.Deny);

            try
            {
                ps.AddAccessRule(denyAnonymousRule);
            }
            catch
            {
            }

            usersSid = new SecurityIdentifier(WellKnownSidType.BuiltinAdministratorsSid, null);
            PipeAccessRule adminRule = new PipeAccessRule(usersSid, PipeAccessRights.ReadWrite, AccessControlType.Allow);

            try
            {
                ps.AddAccessRule(adminRule);
            }
            catch
            {
            }

            return ps;
        }

        /// <summary>
        /// NamedPipeClientReadMessage compares the reply with this exact text, so the two strings
        /// must stay identical.
        /// </summary>
        private void SendResponseToClient(NamedPipeServerStream pipeServer)
        {
            byte[] response = System.Text.Encoding.UTF8.GetBytes("DDM named pipe server received.");
            if (pipeServer == null) return;
            pipeServer.Write(response, 0, response.Length);
        }

        /// <summary>
        /// Client side. The returned result is none, administrator when admin commands lack rights,
        /// or the KVM outcome written by the admin thread. User commands and console lines travel
        /// to the server in one NamedPipeTransferItem, while admin commands are queued locally in a
        /// worker thread.
        /// </summary>
        internal async Task<DDMNetworkAppSettings.ProcessCLIResult> StartClient(string[] args)
        {
            DDMNetworkAppSettings.ProcessCLIResult execCliResult = DDMNetworkAppSettings.ProcessCLIResult.none;

            string totalArgs = "";

            if (args != null)
            {
                totalArgs = string.Join(" ", args);
            }

            Logger.LogLine(LogLevel.Verbose, $"{GetType().Name} {nameof(StartClient)}, args = {totalArgs}");

            int SessionId = Process.GetCurrentProcess().SessionId;
            bool IsSystemContext = MISCLibrary.IsSelfRunningWithSystemContext();
            bool IsRunningWithAdministratoPrivilege = MISCLibrary.IsRunningWithAdministratoPrivilege();

            Logger.LogLine(LogLevel.Verbose, $"{GetType().Name} {nameof(StartClient)} IN, SessionId={SessionId}, IsSystemContext={IsSystemContext}, IsRunningWithAdministratoPrivilege={IsRunningWithAdministratoPrivilege}");

            NamedPipeTransferItem npti = new NamedPipeTransferItem();
            List<string> lsArgs = RemoveSpecialArgsAndMessage2Server(ref npti, args);

            List<CliCmd> cmds = CliQueueHandlerBase.ConvertArrayToList(lsArgs.ToArray());
            //如果需要優先處理的指令放這邊
            bool bIsCmdsContainsPrioritizeSpecialCliCmds = IsCmdsContainsPrioritizeSpecialCliCmds(cmds);
            Logger.LogLine(LogLevel.Verbose, $"{GetType().Name} {nameof(StartClient)}, {nameof(bIsCmdsContainsPrioritizeSpecialCliCmds)}={bIsCmdsContainsPrioritizeSpecialCliCmds}");

            SplitCmdsToAdminAndUser(cmds, out List<CliCmd> cmdsAdmin, out List<CliCmd> cmdsUser);
            Logger.LogLine(LogLevel.Verbose, $"{GetType().Name} {nameof(StartClient)}, {nameof(cmds)}.Count={cmds.Count}, {nameof(cmdsAdmin)}.Count={cmdsAdmin.Count}, {nameof(cmdsUser)}.Count={cmdsUser.Count}");

            if (cmdsAdmin.Count > 0)
            {
                if (IsRunningWithAdministratoPrivilege)
                {
                    // The lambda writes into the captured npti and execCliResult, so KVM console
                    // lines end up in the message sent later. When Log or Console is present,
                    // storing the admin queue waits until the pipe loop sets mre after the
                    // server's reply, or at most 15 s.
                    Thread t = new Thread(() => {
                        List<CliCmd> cmdkvm = new List<CliCmd>();
                        if (IsCmdsContainsNetworkKVMCliCmds(cmdsAdmin))
                        {
                            ExecuteNKVMCLIFunction(cmdsAdmin, ref npti, out execCliResult);

                            mreNKVMCMD.Set();
                        }
                        else
                        {
                            mreNKVMCMD.Set();
                        }

                        if (bIsCmdsContainsPrioritizeSpecialCliCmds)
                        {
                            try { mre.WaitOne(15000); } catch { }
                        }
                        CliQueueHandlerAdmin q = new CliQueueHandlerAdmin();
                        q.Restore();
                        q.Add(cmdsAdmin);
                        q.Store();
                        mre.Set();
                    });
                    t.Start();

                    // Waits until the network KVM step is done, so its results are in
                    // npti.consoles before npti is serialized below.
                    mreNKVMCMD.WaitOne();
                }
                else
                {
                    // Without rights, the admin commands are not queued; their console lines go to
                    // the server in npti and are printed there by ConsoleWriteIfNeeded.
                    foreach (CliCmd cmd in cmdsAdmin)
                    {
                        string console = $"Exit Code log 2:The application command ({cmd.Cmd}) must run in administrator mode.";
                        npti.consoles.Add(console);
                    }
                    execCliResult = DDMNetworkAppSettings.ProcessCLIResult.administrator;
                }
            }

            try
            {
                List<Process> lsDDMProcess = FindDDMProcess();
                if (lsDDMProcess == null)
                {
                    Logger.LogLine(LogLevel.Verbose, $"{GetType().Name} {nameof(StartClient)} FindDDMProcessID error, lsDDMServerPID == null");
                    return execCliResult;
                }
                else if (lsDDMProcess.Count != 1)
                {
                    // A count other than one is only logged; the loop below still sends to every
                    // process found, and to none when the list is empty.
                    Logger.LogLine(LogLevel.Verbose, $"{GetType().Name} {nameof(StartClient)} lsDDMServerPID.Count({lsDDMProcess.Count}) is illegal.");
                }

                foreach (Process p in lsDDMProcess)
                {
                    string pipeNameWithProcessID = pipeName + p.Id;
                    Logger.LogLine(LogLevel.Debug, $"{GetType().Name} {nameof(StartClient)} IN, {nameof(pipeNameWithProcessID)} = {pipeNameWithProcessID}");
                    using (NamedPipeClientStream pipeClient = new NamedPipeClientStream(".", pipeNameWithProcessID, PipeDirection.InOut, PipeOptions.Asynchronous))
                    {
                        // Up to three connect attempts of 5 s each, so one process can take up to
                        // 15 s before being skipped when i reaches 3.
                        int i = 0;
                        while (i < 3)
                        {
                            try
                            {
                                pipeClient.Connect(5000);
                                break;
                            }
                            catch (Exception e)
                            {
                                i++;
                                Logger.LogLine(LogLevel.Verbose, $"{GetType().Name} {nameof(StartClient)} {nameof(pipeClient.Connect)} exception, i={i}, e={e.Message}");
                            }
                        }

                        if (i == 3)
                        {
                            continue;
                        }

                        try
                        {
                            // Must match the server's message mode, or the server's
                            // IsMessageComplete loop cannot tell where the message ends.
                            pipeClient.ReadMode = PipeTransmissionMode.Message;
                        }
                        catch (Exception e)
                        {
                            Logger.LogLine(LogLevel.Verbose, $"{GetType().Name} {nameof(StartClient)} {nameof(pipeClient.ReadMode)} exception, e = {e.Message}");
                            continue;
                        }

                        // The writer itself is never written to; disposing it at the end of the
                        // block also disposes pipeClient, because a StreamWriter owns its stream
                        // by default.
                        using (StreamWriter sw = new StreamWriter(pipeClient))
                        {
                            npti.cmds.AddRange(cmdsUser);
                            // When there is nothing at all to send, one default CliCmd is added as
                            // a special argument, so the server still has an entry to pass to
                            // HandleSpecialArg.
                            if (cmdsAdmin.Count == 0 && cmdsUser.Count == 0 && npti.consoles.Count == 0 && npti.cmdsSpecialArgs.Count == 0)
                            {
                                npti.cmdsSpecialArgs.Add(new CliCmd());
                            }

                            // An extra wait of up to 3 s for the KVM step before npti is
                            // serialized.
                            if (cmdsAdmin.Count > 0 && IsRunningWithAdministratoPrivilege && IsCmdsContainsNetworkKVMCliCmds(cmdsAdmin))
                            {
                                try { mreNKVMCMD.WaitOne(3000); } catch { }
                            }
                            // The JSON is written as one UTF-8 message, which the server reads
                            // with NamedPipeServerReadMessage. The reply is read on a thread-pool
                            // task.
                            var sendMessage = JsonConvert.SerializeObject(npti);
                            byte[] b = System.Text.Encoding.UTF8.GetBytes(sendMessage);
                            pipeClient.Write(b, 0, b.Length);
                            var result = await Task.Run(() =>
                            {
                                return NamedPipeClientReadMessage(pipeClient);
                            });
                            // Releases the admin thread, which may be waiting on mre before it
                            // stores the admin queue.
                            try { mre.Set(); } catch { }
                            if (bIsCmdsContainsPrioritizeSpecialCliCmds)
                            {
                                try { mre.WaitOne(3000); } catch { }
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Logger.LogLine(LogLevel.Verbose, $"{GetType().Name} {nameof(StartClient)} exception, e = {e.Message}");
            }

            return execCliResult;
        }

        /// <summary>
        /// Reads one pipe message in 1024-byte chunks until IsMessageComplete, which needs message
        /// mode on both ends. A 2500-byte message arrives as reads of 1024, 1024 and 452 bytes. On
        /// an exception the bytes read so far are returned, possibly none.
        /// </summary>
        private static byte[] NamedPipeServerReadMessage(PipeStream pipe)
        {
            byte[] buffer = new byte[1024];

            using (var stream = new MemoryStream())
            {
                try
                {
                    do
                    {
                        int read = pipe.Read(buffer, 0, buffer.Length);
                        stream.Write(buffer, 0, read);
                    } while (!pipe.IsMessageComplete);
                }
                catch (Exception e)
                {
                    Logger.LogLine(LogLevel.Verbose, $"{TAG} {nameof(StartClient)} exception, e = {e.Message}");
                }
                return stream.ToArray();
            }
        }

        /// <summary>
        /// Waits for the acknowledgement text. It makes at most 31 reads as loop counts from 30
        /// down to 0, and sleeps 500 ms before every read but the first. It stops as soon as the
        /// accumulated bytes decode to the acknowledgement. If the server closed the pipe, each
        /// Read returns 0, so the loop spends 30 × 500 ms = 15 s before giving up. Exceptions are
        /// logged and the bytes collected so far are returned.
        /// </summary>
        private static byte[] NamedPipeClientReadMessage(PipeStream pipe)
        {
            byte[] buffer = new byte[1024];

            using (var stream = new MemoryStream())
            {
                try
                {
                    int loop = 30;
                    do
                    {
                        if (loop != 30) Thread.Sleep(500);
                        int read = pipe.Read(buffer, 0, buffer.Length);
                        stream.Write(buffer, 0, read);

                        byte[] byResponse = stream.ToArray();
                        string strResponse = System.Text.Encoding.UTF8.GetString(byResponse, 0, byResponse.Length);
                        if (strResponse.IsEquals("DDM named pipe server received."))
                        {
                            Logger.LogLine(LogLevel.Verbose, $"{TAG} {nameof(NamedPipeClientReadMessage)} client received response from server.");
                            break;
                        }
                        loop--;
                    } while (loop >= 0);
                }
                catch (Exception e)
                {
                    Logger.LogLine(LogLevel.Verbose, $"{TAG} {nameof(NamedPipeClientReadMessage)} exception, e = {e.Message}");
                }
                return stream.ToArray();
            }
        }

        /// <summary>
        /// Keeps the processes from ProcessUtil.GetDDMProcessesMatchCurrentSession that are not
        /// this process and pass CheckIsValidDDM. If that call throws, the list stays empty.
        /// </summary>
        private List<Process> FindDDMProcess()
        {
            List<Process> ls = new List<Process>();
            List<Process> processes = new List<Process>();
            try
            {
                processes = ProcessUtil.GetDDMProcessesMatchCurrentSession();
            }
            catch (Exception e)
            {
                Logger.LogLine(LogLevel.Verbose, $"{GetType().Name} {MethodBase.GetCurrentMethod().Name} GetDDMProcessesMatchCurrentSession exception, e = {e.Message}");
            }

            if (processes != null)
            {
                int pid = Environment.ProcessId;
                foreach (var p in processes)
                {
                    if (p.Id != pid)
                    {
                        if (CheckIsValidDDM(p))
                        {
                            ls.Add(p);
                        }
                        else
                        {
                            Logger.LogLine(LogLevel.Verbose, $"{GetType().Name} {MethodBase.GetCurrentMethod().Name} CheckIsValidDDM false, p.Id={p.Id}, file name={UwpUtility.GetProcessFilename(p)}");
                        }
                    }
                }
            }

            Logger.LogLine(LogLevel.Debug, $"{GetType().Name} {MethodBase.GetCurrentMethod().Name}, {nameof(processes)}.Count={processes.Count}, {nameof(ls)}.Count={ls.Count}");

            return ls;
        }

        /// <summary>
        /// Moves the four special arguments out of args and turns each one into a CliCmd in
        /// npti.cmdsSpecialArgs with slashes removed. For example, ["AutoLaunch", "Brightness",
        /// "50"] returns ["Brightness", "50"] and adds "AutoLaunch". "/DisplayModel" is recorded as
        /// "DisplayModel" but also stays in the returned list. Only the first occurrence of each
        /// special argument is found.
        /// </summary>
        private static List<string> RemoveSpecialArgsAndMessage2Server(ref NamedPipeTransferItem npti, string[] args)
        {
            List<string>lsArgs = new List<string>(args);
            List<string> lsSpecialArgs = new List<string>();
            FindSpecialStringAndMoveToAnotherList("AutoLaunch", ref lsArgs, ref lsSpecialArgs);
            FindSpecialStringAndMoveToAnotherList("/DisplayModel", ref lsArgs, ref lsSpecialArgs);
            FindSpecialStringAndMoveToAnotherList("RightClickOpen", ref lsArgs, ref lsSpecialArgs);
            FindSpecialStringAndMoveToAnotherList("/UninstallExitDDM", ref lsArgs, ref lsSpecialArgs);

            if (lsSpecialArgs.Count > 0)
            {
                foreach (string sp in lsSpecialArgs)
                {
                    CliCmd cmd = new CliCmd()
                    {
                        Cmd = sp.Replace("/", "")
                    };
                    npti.cmdsSpecialArgs.Add(cmd);
                }
            }

            return lsArgs;
        }

        private static void FindSpecialStringAndMoveToAnotherList(String specialString, ref List<String> lsArgs, ref List<String> lsSpecialArgs )
        {
            // Matching uses the IsEquals extension; only the first matching index is taken.
            int index = lsArgs.FindIndex(n => n.IsEquals(specialString));
            if (index >= 0)
            {
                if (!specialString.IsEquals("/DisplayModel"))
                {
                    lsArgs.RemoveAt(index);
                }
                lsSpecialArgs.Add(specialString.Replace("/", ""));
            }
        }

        /// <summary>
        /// Server handling of one client message. Bad JSON or a null result returns before any
        /// acknowledgement, and the listener has already cleared its flag, so that client gets no
        /// reply. Log and Console run before the acknowledgement is sent; console lines and special
        /// arguments are handled after it. User commands are then queued on a separate thread.
        /// </summary>
        private void ReceiveMessage(object o, NamedPipeServerStream pipeServer)
        {
            Logger.LogLine(LogLevel.Debug, $"{GetType().Name} {MethodInfo.GetCurrentMethod().Name}, {nameof(o)} = {(string)o}");

            NamedPipeTransferItem npti = new NamedPipeTransferItem();
            try
            {
                npti = JsonConvert.DeserializeObject<NamedPipeTransferItem>((string)o);
            }
            catch (Exception e)
            {
                Logger.LogLine(LogLevel.Verbose, $"{GetType().Name} {MethodInfo.GetCurrentMethod().Name} exception, e = {e.Message}");
                return;
            }
            if (npti == null) return;

            bool bIsCmdsContainsPrioritizeSpecialCliCmds = IsCmdsContainsPrioritizeSpecialCliCmds(npti.cmds);
            // Log and Console are taken from npti.cmds here and run before the client is answered.
            var cmds = PrioritizeSpecialCliCmds(npti.cmds);

#pragma warning disable CA1416 // 驗證平台相容性
            SendResponseToClient(pipeServer);
#pragma warning restore CA1416 // 驗證平台相容性
            ConsoleWriteIfNeeded(npti);
            HandleSpecialArgs(npti);

            SplitCmdsToAdminAndUser(cmds, out List<CliCmd> cmdsAdmin, out List<CliCmd> cmdsUser);

            if (cmdsUser != null && cmdsUser.Count > 0)
            {
                //加時間讓檢視結束NetworkKVM指令List(包裝過後送來的數據), 會開啟KVM執行, 當切換多鍵或多次鍵時, KVM會以為是之前執行過的狀況, 這時在delay個1秒再送出指令給CliQueueHandlerUser去抓需要的指令集
                Thread t = new Thread(() =>
                {
                    // The one-second delay applies only when Log or Console came in the same
                    // message.
                    if (bIsCmdsContainsPrioritizeSpecialCliCmds)
                        Thread.Sleep(1000);
                    CliQueueHandlerUser q = new CliQueueHandlerUser();
                    q.Restore();
                    q.Add(cmdsUser);
                    q.Store();
                });
                t.Start();
            }
        }

        /// <summary>
        /// Prints every line in npti.consoles; a null item or an empty or null list prints nothing.
        /// </summary>
        private static void ConsoleWriteIfNeeded(NamedPipeTransferItem npti)
        {
            if (npti == null) return;

            List<string> lsConsoleWrite = npti.consoles;
            if (lsConsoleWrite is null || lsConsoleWrite.Count == 0) return;

            CLI cli = new CLI();
            foreach (var strConsole in lsConsoleWrite)
            {
                cli.ConsoleWriteLine(strConsole, LogLevel.Verbose, true);
            }
        }

        private static void HandleSpecialArgs(NamedPipeTransferItem npti)
        {
            if (npti == null) return;

            List<CliCmd> lsSpecialArgs = npti.cmdsSpecialArgs;
            if (lsSpecialArgs is null || lsSpecialArgs.Count == 0) return;

            foreach (var strMessage in lsSpecialArgs)
            {
                HandleSpecialArg(strMessage);
            }
        }

        /// <summary>
        /// Only DisplayModel, RightClickOpen and an empty name show the UI, and UninstallExitDDM
        /// exits. Any other name, AutoLaunch included, is not acted on here.
        /// </summary>
        private static void HandleSpecialArg(CliCmd cmd)
        {
            string strCmd = cmd.Cmd;
            if (strCmd.IsEquals("") || strCmd.IsEquals("DisplayModel") || strCmd.IsEquals("RightClickOpen"))
            {
                ShowDDMUI(cmd);
                return;
            }
            if (strCmd.IsEquals("UninstallExitDDM"))
            {
                BRANOVIO._0_UX.DorreTia.Utility.MISC.ExitDDM();
            }
        }

        /// <summary>
        /// Reads the admin queue and hands its commands to CmdBackground. Events are turned off
        /// while the queue is read, so writes made meanwhile raise no nested Changed events. The
        /// finally turns them back on even when Restore or Get throws, and that exception then
        /// leaves the method before StartService runs.
        /// </summary>
        private void OnFileQueueAdminChanged(object source, System.IO.FileSystemEventArgs e)
        {
            Logger.LogLine(LogLevel.Verbose, $"{GetType().Name} {MethodBase.GetCurrentMethod().Name} IN");
            List<CliCmd> cmds = null;
            try
            {
                if (watcherAdmin != null) watcherAdmin.EnableRaisingEvents = false;
                CliQueueHandlerAdmin q = new CliQueueHandlerAdmin();
                q.Restore();
                cmds = q.Get();
            }
            finally
            {
                if (watcherAdmin != null) watcherAdmin.EnableRaisingEvents = true;
            }
            CmdBackground.GetInstance()?.StartService(cmds);
        }

        /// <summary>
        /// Same pattern as OnFileQueueAdminChanged, for the user queue and the user watcher.
        /// </summary>
        private void OnFileQueueUserChanged(object source, System.IO.FileSystemEventArgs e)
        {
            Logger.LogLine(LogLevel.Verbose, $"{GetType().Name} {MethodBase.GetCurrentMethod().Name} IN");
            List<CliCmd> cmds = null;
            try
            {
                if (watcherUser != null) watcherUser.EnableRaisingEvents = false;
                CliQueueHandlerUser q = new CliQueueHandlerUser();
                q.Restore();
                cmds = q.Get();
            }
            finally
            {
                if (watcherUser != null) watcherUser.EnableRaisingEvents = true;
            }
            CmdBackground.GetInstance()?.StartService(cmds);
        }
        /// <summary>
        /// Puts each command into exactly one list by IsCmdExecuteWithAdministratorPrivilege,
        /// keeping the input order. Both out lists are always created, even for null input. The
        /// return value is the number of commands sorted, which equals cmds.Count.
        /// </summary>
        private static int SplitCmdsToAdminAndUser(List<CliCmd> cmds, out List<CliCmd> cmdsAdmin, out List<CliCmd> cmdsUser)
        {
            int iRet = 0;
            cmdsAdmin = new List<CliCmd>();
            cmdsUser = new List<CliCmd>();

            if (cmds == null) return 0;
            if (cmds.Count == 0) return 0;

            foreach (var cmd in cmds)
            {
                if (cmd.IsCmdExecuteWithAdministratorPrivilege())
                {
                    cmdsAdmin.Add(cmd);
                    iRet++;
                }
                else
                {
                    cmdsUser.Add(cmd);
                    iRet++;
                }
            }
            return iRet;
        }

        /// <summary>
        /// Returns when there is no FormHandler. While the status is not Processing, the full UI
        /// form is brought to the top, but only once DDMHandler has monitor information.
        /// </summary>
        public static void ShowDDMUI(CliCmd cmd = null)
        {
            string strCmd = cmd == null ? "" : cmd.Cmd;
            FormHandler fh = FormHandler.GetInstance();
            if (fh == null) return;
            if (NotifyIconHandler.status == MainBackgroundStatus.Processing)
            {
                if (!fh.APPVisable)
                {
                    if (strCmd.IsEquals("DisplayModel"))
                    {

                    }
                    else if (string.IsNullOrEmpty(strCmd) || strCmd.IsEquals("RightClickOpen"))
                    {
                    }
                }
            }
            else
            {
                DDMExtension.DDMHandler.DDMHandler ddmhandler = DDMExtension.DDMHandler.DDMHandler.GetInstance();
                if (ddmhandler.monitorInfos != null)
                {
                    fh.FullUIForm.DDMTopScreen();
                }
            }
        }

        /// <summary>
        /// Turns user queue events on or off; it does nothing until StartFileSystemWatcher has
        /// created the watcher.
        /// </summary>
        public void SetUserFileSystemWatcher(bool bEnable)
        {
            string strUser = System.Environment.UserName;
            int SessionId = Process.GetCurrentProcess().SessionId;
            Logger.LogLine(LogLevel.Verbose, $"{GetType().Name} {MethodBase.GetCurrentMethod().Name} IN, bEnable={bEnable}, UserName={strUser}, SessionId={SessionId}");

            if (watcherUser != null)
            {
                watcherUser.EnableRaisingEvents = bEnable;
            }
        }

        /// <summary>
        /// Same as SetUserFileSystemWatcher, for the admin watcher.
        /// </summary>
        public void SetAdminFileSystemWatcher(bool bEnable)
        {
            string strUser = System.Environment.UserName;
            int SessionId = Process.GetCurrentProcess().SessionId;
            Logger.LogLine(LogLevel.Verbose, $"{GetType().Name} {MethodBase.GetCurrentMethod().Name} IN, bEnable={bEnable}, UserName={strUser}, SessionId={SessionId}");

            if (watcherAdmin != null)
            {
                watcherAdmin.EnableRaisingEvents = bEnable;
            }
        }
        
        /// <summary>
        /// True when any command is Log or Console, the same names PrioritizeSpecialCliCmds runs
        /// early. A null list gives false.
        /// </summary>
        private bool IsCmdsContainsPrioritizeSpecialCliCmds(List<CliCmd> cmds)
        {
            bool b = false;
            //如果需要優先處理的指令放這邊
            if (cmds != null)
            {
                foreach (CliCmd cmd in cmds)
                {
                    string strCmd = cmd.Cmd;
                    if (strCmd.IsEquals("Log") || strCmd.IsEquals("Console"))
                    {
                        return true;
                    }
                }
            }
            return b;
        }

        /// <summary>
        /// True when any command has one of the eight network KVM names below. These are the
        /// commands ExecuteNKVMCLIFunction runs, so a name missing here is never executed there.
        /// </summary>
        private bool IsCmdsContainsNetworkKVMCliCmds(List<CliCmd> cmds)
        {
            bool b = false;
            if (cmds != null)
            {
                foreach (CliCmd cmd in cmds)
                {
                    string strCmd = cmd.Cmd;
                    if (strCmd.IsEquals("NetworkKVMFeature") ||
                        strCmd.IsEquals("NetworkKVM") ||
                        strCmd.IsEquals("NetworkKVMAutoConnect") ||
                        strCmd.IsEquals("NetworkKVMContentTransfer") ||
                        strCmd.IsEquals("NetworkKVMIncomingPort") ||
                        strCmd.IsEquals("NetworkKVMOutgoingPort") ||
                        strCmd.IsEquals("NetworkKVMContentTransferPort") ||
                        strCmd.IsEquals("NetworkKVMAccessReset"))
                    {
                        return true;
                    }
                }
            }
            return b;
        }

        /// <summary>
        /// Returns the process id of the client connected to pipeServer, or 0 when the handle is
        /// invalid, the native call returns false or an exception is thrown. ListenClientConnect
        /// treats 0 as unknown and skips reading that client's message.
        /// </summary>
        private int GetNamedPipeClientProcessId(NamedPipeServerStream pipeServer)
        {
            int clientProcessId = 0;
            try
            {
                // Get the handle of the server named pipe
                // https://learn.microsoft.com/en-us/dotnet/api/system.io.pipes.namedpipeserverstream.safepipehandle?view=net-5.0#system-io-pipes-namedpipeserverstream-safepipehandle

                Microsoft.Win32.SafeHandles.SafePipeHandle clientSafePipeHandle = pipeServer.SafePipeHandle;

                if (clientSafePipeHandle != null && !clientSafePipeHandle.IsInvalid)
                {
                    // Get the address of the safe pipe handle.
                    nint ptrClientPipeHandle = clientSafePipeHandle.DangerousGetHandle();
                    // https://learn.microsoft.com/en-us/windows/win32/api/namedpipeapi/nf-namedpipeapi-getnamedpipeclientprocessid
                    int processId = 0;
                    if (NativeMethods.GetNamedPipeClientProcessId(ptrClientPipeHandle, ref processId))
                    {
                        clientProcessId = processId;
                    }
                    else
                    {
                        int lastError = Marshal.GetLastWin32Error();
                        Logger.LogLine(LogLevel.Verbose, $"{GetType().Name} {MethodBase.GetCurrentMethod().Name} GetNamedPipeClientProcessId failed, last error = {lastError}");
                    }
                }
                else
                {
                    Logger.LogLine(LogLevel.Verbose, $"{GetType().Name} {MethodBase.GetCurrentMethod().Name} SafePipeHandle invalid.");
                }
            }
            catch (Exception e)
            {
                Logger.LogLine(LogLevel.Verbose, $"{GetType().Name} {MethodBase.GetCurrentMethod().Name} exception, e = {e.Message}");
            }
            return clientProcessId;
        }

        /// <summary>
        /// Only in an official installer version does this check anything. The executable path must
        /// be non-empty and pass TrustedCaValidator.CheckIsValidDDM. In any other version every
        /// process passes.
        /// </summary>
        private static bool CheckIsValidDDM(Process p)
        {
            bool b = true;

            if (Logger.IsInstallerVersionOfficial)
            {
                string filePath = UwpUtility.GetProcessFilename(p);
                Logger.LogLine(LogLevel.Debug, $"{TAG} {MethodBase.GetCurrentMethod().Name} filePath={filePath}");
                b = !string.IsNullOrEmpty(filePath);
                if (b)
                {
                    b = TrustedCaValidator.CheckIsValidDDM(filePath);
                    if (!b)
                    {
                        Logger.LogLine(LogLevel.Verbose, $"{TAG} {MethodBase.GetCurrentMethod().Name} CheckIsValidDDM false");
                    }
                }
            }
            else
            {
                Logger.LogLine(LogLevel.Debug, "-------------------");
                Logger.LogLine(LogLevel.Debug, "Do NOT verify signature, because the running DDM is not official release.");
            }
            return b;
        }
    }
}
