using System.ComponentModel;
using System.Diagnostics;
using System.Runtime.InteropServices;
using Serilog;

namespace ShareMouseUtility
{
    /// <summary>
    /// Starts and stops the service's helper processes in the interactive sessions: the logon helper
    /// on the secure (winlogon) desktop and the input helper on the user's desktop, both with the
    /// service's own SYSTEM token moved into the active console session.
    /// </summary>
    public class KeySimulatorProcess
    {
        /// <summary>The logon helper (ReceiveKMEventWinLogon), by the name the display manager's pipe client looks it up by.</summary>
        public const string LogonHelper = "5B00B2D3-3273-4627-ACA2-315CD52896B3_SysWinLogon";
        public const string DesktopHelper = "ShareMouse";
        public const string DisplayManager = "DDM";

        private const string LogonDesktop = @"winsta0\winlogon";
        private const string UserDesktop = @"winsta0\default";

        private readonly object _lock = new object();
        private readonly string _desktopFolder;
        private Process _logon;
        private Process _desktop;

        /// <summary>The input helper is started from desktopFolder, the folder that Ipc's pipe server checks it against.</summary>
        public KeySimulatorProcess(string desktopFolder)
        {
            _desktopFolder = desktopFolder;
        }

        public void StartLogon() => StartLogonAt(WTSGetActiveConsoleSessionId());

        /// <summary>Starts the logon helper again even when one runs, replacing it.</summary>
        public void RestartLogon()
        {
            StopLogon();
            StartLogon();
        }

        public void StopLogon()
        {
            lock (_lock) { Stop(ref _logon); }
        }

        public void StartDesktop() => StartDesktopAt(WTSGetActiveConsoleSessionId());

        public void StopDesktop()
        {
            lock (_lock) { Stop(ref _desktop); }
        }

        /// <summary>
        /// Stops the display manager processes that run as SYSTEM in the console session; with
        /// waitForExit the call returns only after they exited.
        /// </summary>
        public void StopDDMSYSTEM(bool waitForExit)
        {
            foreach (var process in ProcessLocator.GetAllProcessesByName(DisplayManager, WTSGetActiveConsoleSessionId()))
            {
                try
                {
                    if (!IsSystemProcess(process)) continue;
                    process.Kill();
                    if (waitForExit) process.WaitForExit(5000);
                }
                catch (Exception ex)
                {
                    Log.Debug("KeySimulatorProcess.StopDDMSYSTEM: " + ex.Message);
                }
            }
        }

        /// <summary>
        /// Starts the input helper in a session whose user just logged on or unlocked, and the logon
        /// helper on that user's desktop with "TRUE", which shows the boot notice (when network KVM
        /// is on) and ends by itself.
        /// </summary>
        public void StartSoltarixNkvmAndNotice(int sessionId)
        {
            Log.Debug($"KeySimulatorProcess: network KVM helper and notice for session {sessionId}");
            StartDesktopAt(sessionId);
            Launch(LogonHelperPath, sessionId, UserDesktop, "TRUE");
        }

        private void StartLogonAt(int sessionId)
        {
            lock (_lock)
            {
                if (IsRunning(_logon)) return;
                _logon = Launch(LogonHelperPath, sessionId, LogonDesktop);
            }
        }

        private void StartDesktopAt(int sessionId)
        {
            lock (_lock)
            {
                if (IsRunning(_desktop)) return;
                _desktop = Launch(Path.Combine(_desktopFolder, DesktopHelper + ".exe"), sessionId, UserDesktop);
            }
        }

        private static string LogonHelperPath => Path.Combine($@"C:\{Constant.BinaryPackageFolder}", LogonHelper + ".exe");

        private static bool IsRunning(Process process)
        {
            try { return process != null && !process.HasExited; }
            catch (InvalidOperationException) { return false; }
        }

        private static void Stop(ref Process process)
        {
            if (IsRunning(process))
            {
                try { process.Kill(); process.WaitForExit(5000); }
                catch (Exception ex) { Log.Debug("KeySimulatorProcess.Stop: " + ex.Message); }
            }
            process = null;
        }

        private static bool IsSystemProcess(Process process)
        {
            if (!OpenProcessToken(process.Handle, TOKEN_QUERY, out var token)) return false;
            try
            {
                using var identity = new System.Security.Principal.WindowsIdentity(token);
                return identity.IsSystem;
            }
            finally
            {
                CloseHandle(token);
            }
        }

        /// <summary>Runs an executable, with the given arguments, with a copy of this process's token in the given session and desktop.</summary>
        private static Process Launch(string exePath, int sessionId, string desktop, string arguments = null)
        {
            if (!File.Exists(exePath))
            {
                Log.Error("KeySimulatorProcess: helper missing " + exePath);
                return null;
            }

            nint token = 0, primary = 0;
            try
            {
                if (!OpenProcessToken(Process.GetCurrentProcess().Handle, TOKEN_ALL_ACCESS, out token))
                    throw new Win32Exception(Marshal.GetLastWin32Error());
                if (!DuplicateTokenEx(token, TOKEN_ALL_ACCESS, 0, SecurityImpersonation, TokenPrimary, out primary))
                    throw new Win32Exception(Marshal.GetLastWin32Error());
                if (!SetTokenInformation(primary, TokenSessionId, ref sessionId, sizeof(int)))
                    throw new Win32Exception(Marshal.GetLastWin32Error());

                var startup = new STARTUPINFO { cb = Marshal.SizeOf<STARTUPINFO>(), lpDesktop = desktop };
                var commandLine = arguments == null ? null : $"\"{exePath}\" {arguments}";
                if (!CreateProcessAsUser(primary, exePath, commandLine, 0, 0, false, CREATE_NO_WINDOW, 0,
                        Path.GetDirectoryName(exePath), ref startup, out var info))
                    throw new Win32Exception(Marshal.GetLastWin32Error());
                CloseHandle(info.hThread);
                CloseHandle(info.hProcess);
                Log.Debug($"KeySimulatorProcess: started {exePath} pid={info.dwProcessId} session={sessionId} desktop={desktop}");
                return Process.GetProcessById(info.dwProcessId);
            }
            catch (Exception ex)
            {
                Log.Error(ex, "KeySimulatorProcess: start " + exePath + " failed");
                return null;
            }
            finally
            {
                if (primary != 0) CloseHandle(primary);
                if (token != 0) CloseHandle(token);
            }
        }

        private const uint TOKEN_ALL_ACCESS = 0xF01FF;
        private const uint TOKEN_QUERY = 0x0008;
        private const int SecurityImpersonation = 2;
        private const int TokenPrimary = 1;
        private const int TokenSessionId = 12;
        private const uint CREATE_NO_WINDOW = 0x08000000;

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        private struct STARTUPINFO
        {
            public int cb;
            public string lpReserved, lpDesktop, lpTitle;
            public int dwX, dwY, dwXSize, dwYSize, dwXCountChars, dwYCountChars, dwFillAttribute, dwFlags;
            public short wShowWindow, cbReserved2;
            public nint lpReserved2, hStdInput, hStdOutput, hStdError;
        }

        [StructLayout(LayoutKind.Sequential)]
        private struct PROCESS_INFORMATION
        {
            public nint hProcess, hThread;
            public int dwProcessId, dwThreadId;
        }

        [DllImport("kernel32.dll")]
        private static extern int WTSGetActiveConsoleSessionId();

        [DllImport("advapi32.dll", SetLastError = true)]
        private static extern bool OpenProcessToken(nint process, uint access, out nint token);

        [DllImport("advapi32.dll", SetLastError = true)]
        private static extern bool DuplicateTokenEx(nint token, uint access, nint attributes, int level, int type, out nint newToken);

        [DllImport("advapi32.dll", SetLastError = true)]
        private static extern bool SetTokenInformation(nint token, int infoClass, ref int info, int length);

        [DllImport("advapi32.dll", SetLastError = true, CharSet = CharSet.Unicode)]
        private static extern bool CreateProcessAsUser(nint token, string application, string commandLine, nint processAttributes,
            nint threadAttributes, bool inheritHandles, uint creationFlags, nint environment, string currentDirectory,
            ref STARTUPINFO startupInfo, out PROCESS_INFORMATION processInformation);

        [DllImport("kernel32.dll")]
        private static extern bool CloseHandle(nint handle);
    }
}
