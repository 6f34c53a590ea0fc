/*
 * Windows-level checks that tell each pipe endpoint whether the process at the other end is the
 * expected one. On the server side, GetClientProcessID reads the client's process id from the pipe
 * handle. VerifyPipeClient then checks that process's executable path and signature,
 * VerifyClientBinary compares a SHA-256 of folder, process name and id with a hash the client
 * sent, and IsSessionUser compares the pipe's impersonated user with the active console user. On
 * the client side, VerifyProcessByName finds the single process with a given name in the active
 * console session and runs the same file checks. GetClientFolder builds the lower-case folder that
 * both the path check and the hash use.
 */
using System;
using System.Diagnostics;
using System.Text;
using System.IO.Pipes;
using ShareMouseUtility;
using Serilog;
using Microsoft.Win32.SafeHandles;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using Strings;

namespace Ipc
{
    internal class SessionHelper
    {

        /// <summary>
        /// The values are passed to the native query as their position numbers, so the order must
        /// match the native enumeration. Only WTSUserName is used in this class.
        /// </summary>
        public enum WtsInfoClass
        {
            WTSInitialProgram,
            WTSApplicationName,
            WTSWorkingDirectory,
            WTSOEMId,
            WTSSessionId,
            WTSUserName,
            WTSWinStationName,
            WTSDomainName,
            WTSConnectState,
            WTSClientBuildNumber,
            WTSClientName,
            WTSClientDirectory,
            WTSClientProductId,
            WTSClientHardwareId,
            WTSClientAddress,
            WTSClientDisplay,
            WTSClientProtocolType
        }

        /// <summary>
        /// Chooses the file check. DDM checks only the signature; the other two also require the
        /// executable to sit under the install path joined with DesktopDir or WinLogonDir.
        /// </summary>
        public enum VerificationKind
        {
            DDM = 1,
            MouseAndKeyeventOnSystem = 2,
            ReceiveKMEventWinLogon = 3
        }

        /// <summary>
        /// The session id used for every process lookup and user-name query in this class.
        /// </summary>
        [DllImport("kernel32.dll", EntryPoint = "WTSGetActiveConsoleSessionId", SetLastError = true), DefaultDllImportSearchPaths(DllImportSearchPath.System32)]
        public static extern int GetActiveConsoleSessionId();

        /// <summary>
        /// GetUserName calls this with a zero server handle and reads the text from the out
        /// builder.
        /// </summary>
        [DllImport("Wtsapi32.dll", EntryPoint = "WTSQuerySessionInformation"), DefaultDllImportSearchPaths(DllImportSearchPath.System32)]
        public static extern bool QuerySessionInformation(nint hServer, int sessionId, WtsInfoClass wtsInfoClass, out System.Text.StringBuilder ppBuffer, out int pBytesReturned);

        [DllImport("wtsapi32.dll", EntryPoint = "WTSFreeMemory"), DefaultDllImportSearchPaths(DllImportSearchPath.System32)]
        public static extern void FreeMemory(nint pMemory);

        /// <summary>
        /// Gives the id of the process at the client end of a server-side pipe handle. SetLastError
        /// lets a failure be read through Marshal.GetLastWin32Error.
        /// </summary>
        [DllImport("kernel32.dll", EntryPoint = "GetNamedPipeClientProcessId", SetLastError = true), DefaultDllImportSearchPaths(DllImportSearchPath.System32)]
        public static extern bool GetNamedPipeClientProcessId(nint hNamedPipe, out int clientProcessId);

        /// <summary>Various directories in which targeted processes may reside.</summary>
        public static readonly string DesktopDir = StringTable.GetString119();
        /// <summary>
        /// This is an absolute path, so Path.Combine in GetClientFolder drops the install path and
        /// the folder becomes this path in lower case.
        /// </summary>
        public static readonly string WinLogonDir = $@"C:\{Constant.BinaryPackageFolder}\";

        /// <summary>
        /// Checks whether the process owning the specified pipe is trusted,
        /// depending on the specified target.
        /// </summary>
        public static bool VerifyPipeClient(NamedPipeServerStream stream, VerificationKind target)
        {
            // The id is 0 on any failure, so every failure falls through to false.
            int clientProcessId = GetClientProcessID(stream);

            if (clientProcessId > 0)
            {
                // GetProcessById throws when the process has already exited; the empty catch turns
                // that into a failed check.
                Process clientProcess = null;
                // try to get the process from the id
                // but don't let this throw an error!
                try { clientProcess = Process.GetProcessById(clientProcessId); }
                catch { }

                if (clientProcess != null)
                {
                    if (target == VerificationKind.DDM)
                        return IsProcessTrusted(clientProcess);
                    else if (target == VerificationKind.MouseAndKeyeventOnSystem)
                    {
                        // The desktop kind requires the executable to sit under the install folder
                        // joined with DesktopDir.
                        return IsProcessTrusted(clientProcess, DesktopDir);
                    }
                    else if (target == VerificationKind.ReceiveKMEventWinLogon)
                    {
                        return IsProcessTrusted(clientProcess, WinLogonDir);
                    }
                }
            }

            // Also reached for a kind value outside the three defined ones.
            return false;
        }

        /// <summary>
        /// Never throws: a missing or invalid handle, a failed native call or any exception gives
        /// 0, and the cause is logged.
        /// </summary>
        private static int GetClientProcessID(NamedPipeServerStream stream)
        {
            int clientPID = 0;

            try
            {
                SafePipeHandle ptrHandle = stream.SafePipeHandle;
                if (ptrHandle != null && !ptrHandle.IsInvalid)
                {
                    int clientProcessId;
                    // DangerousGetHandle is used only for the duration of this call, while the
                    // stream holds the handle.
                    if (GetNamedPipeClientProcessId(ptrHandle.DangerousGetHandle(), out clientProcessId))
                    {
                        clientPID = clientProcessId;
                    }
                    else
                    {
                        // This value is reliable only because the import sets SetLastError.
                        var lasterror = Marshal.GetLastWin32Error();
                        Log.Debug(string.Format("Error getting client process, Win32 {0}", lasterror));
                    }
                }
                else
                {
                    Log.Debug("Error getting pipe handle");
                }
            }
            catch (Exception ex)
            {
                Log.Error("Error getting client process, " + ex.Message);
            }

            return clientPID;
        }

        /// <summary>
        /// Checks whether the specified process is trusted for com client command.
        /// </summary>
        private static bool IsProcessTrusted(Process process)
        {
            // Starts from true, but every path below sets the result before returning it.
            bool trusted = true;

            var installPath = BinaryCheckHelper.GetRegDisplayVersion();

            // Only check error in DDM gen2 version (4 version.str)
            if (!string.IsNullOrEmpty(installPath) && installPath.Split('.').Length != 4)
            {
                Log.Warning("the target DDM is too old =" + installPath);
                return true;
            }

            var filename = UwpUtility.GetProcessFilename(process);

            Log.Debug(string.Format("Client exe file path {0}", filename));

            // An empty path, for example when the filename cannot be read, fails the check without
            // checking the signature.
            trusted = !string.IsNullOrEmpty(filename);
            if (trusted)
            {
                // check controller
                trusted = BinaryVerifier.SignatureValid(filename);
                if (!trusted)
                {
                    Log.Debug(string.Format("IsCOMClientTrusted = false"));
                }
            }

            return trusted;
        }

        /// <summary>
        /// Same version rule as the overload above, plus a path rule. The executable's path must
        /// start with GetClientFolder(install path, target), compared without regard to case. The
        /// &amp;&amp; chain stops at the first failing part, so the signature is checked only when
        /// the path passes.
        /// </summary>
        private static bool IsProcessTrusted(Process process, string target)
        {
            bool trusted = true;
            var installPath = BinaryCheckHelper.GetRegDisplayVersion();

            // Only check error in DDM gen2 version (4 version.str)
            if (!string.IsNullOrEmpty(installPath)
                && installPath.Split('.').Length != 4)
            {
                Log.Warning("the target DDM is too old =" + installPath);
                return true;
            }

            var filename = UwpUtility.GetProcessFilename(process);

            Log.Debug(string.Format("Client exe file path {0}", filename));

            // With WinLogonDir the prefix is that absolute folder whatever the install path is.
            // With an empty install path, GetClientFolder still combines the target folder.
            trusted = !string.IsNullOrEmpty(filename)
                && !string.IsNullOrEmpty(target)
                && filename.StartsWith(GetClientFolder(ShareMouseUtility.BinaryCheckHelper.GetRegInstallPath(), target), StringComparison.OrdinalIgnoreCase)
                && BinaryVerifier.SignatureValid(filename);

            return trusted;
        }

        /// <summary>
        /// Checks whether the single process with the specified name in the
        /// active console session is trusted.
        /// </summary>
        public static bool VerifyProcessByName(string process_name, VerificationKind target)
        {
            // Requires exactly one matching process. No match or a second copy with the same name
            // returns false, and so does an error in the lookup.
            Process[] processInSession = null;

            try
            {
                processInSession = ProcessLocator.GetAllProcessesByName(process_name, GetActiveConsoleSessionId());
                if (null == processInSession || processInSession.Length == 0)
                {
                    throw new Exception("Client_Desktop_Service COMClient no process in the same session.");
                }

                if (processInSession.Length != 1)
                {
                    throw new Exception("Client_Desktop_Service COMClient have more process names.");
                }
            }
            catch (Exception ex)
            {
                Log.Error("Client_Desktop_Service, get-" + process_name + " failed! " + ex.Message);
                return false;
            }

            // The process checked is the one found by name, not necessarily the one serving the
            // pipe.
            if (target == VerificationKind.DDM)
                return IsProcessTrusted(processInSession[0]);
            else if (target == VerificationKind.MouseAndKeyeventOnSystem)
            {
                return IsProcessTrusted(processInSession[0], DesktopDir);
            }
            else if (target == VerificationKind.ReceiveKMEventWinLogon)
            {
                return IsProcessTrusted(processInSession[0], WinLogonDir);
            }

            // Reached only for a kind value outside the three defined ones.
            return false;
        }

        /// <summary>
        /// Checks whether the specified pipe's impersonation user matches the
        /// interactive user.
        /// </summary>
        public static bool IsSessionUser(NamedPipeServerStream stream)
        {
            // Get the impersonation user name from the pipe
            string user = stream.GetImpersonationUserName();

            // Check whether the impersonation user's name matches the interactive user
            string interactive = GetUserName();

            // Either name being empty fails the check, so a failed session query always rejects
            // the client.
            if (string.IsNullOrEmpty(user) || string.IsNullOrEmpty(interactive))
            {
                Log.Error("Error retrieving user name: " + user);
                return false;
            }
            else
            {
                Log.Debug("Client user: " + user + ", Current user: " + interactive);
                // The names must match exactly apart from letter case; any difference in format
                // between the two names makes them unequal.
                return user.Equals(interactive, StringComparison.OrdinalIgnoreCase);
            }
        }

        /// <summary>
        /// Returns an empty string on any failure, including a query that reports one byte or less.
        /// </summary>
        private static string GetUserName()
        {
            // Initialize the username
            string userName = string.Empty;

            try
            {
                // Variable to hold number of bytes returned.
                int BufferSize = 0;

                // Create a string builder to hold the output from the API.
                System.Text.StringBuilder userUMa = new System.Text.StringBuilder();

                // Declare a variable to hold the session ID
                int sessionID = GetActiveConsoleSessionId();

                // Query for the user name.
                if (QuerySessionInformation(IntPtr.Zero, sessionID, WtsInfoClass.WTSUserName, out userUMa, out BufferSize))
                {
                    // There should be a single byte at the end of the user name.
                    if (BufferSize > 1)
                    {
                        // Trim removes surrounding whitespace so it does not break the comparison
                        // in IsSessionUser.
                        userName = userUMa.ToString().Trim();
                    }
                }
            }
            catch (Exception)
            { }

            return userName;
        }

        /// <summary>
        /// Recomputes the hash that a genuine client in the given folder would send and compares it
        /// with the hash received. A missing install path, a process id of 0, a process that has
        /// exited or a mismatch all end in the catch and return false. PipeServer calls this up to
        /// five times, reading a new message from the client for each try.
        /// </summary>
        public static bool VerifyClientBinary(NamedPipeServerStream stream, string clientHashFolder, string servicehash)
        {
            try
            {
                // The install folder is read from the registry; an empty value fails the check.
                string installPath = ShareMouseUtility.BinaryCheckHelper.GetRegInstallPath();
                if (string.IsNullOrEmpty(installPath))
                {
                    throw new ArgumentNullException("find installPath failed");
                }

                // Set client hash folder path
                string diskPath = GetClientFolder(installPath, clientHashFolder);

                int processID = GetClientProcessID(stream);
                if (processID == 0)
                {
                    throw new ArgumentException("invalid pid");
                }

                // The process name from Process has no file extension. For example, folder
                // "c:\app\sub", process "helper" and id 42 are hashed as "c:\app\subhelper42".
                var input = ComputeClientHash(diskPath, Process.GetProcessById(processID));

                Log.Debug(string.Format("servicehash: {0} {1} {2}", diskPath, Process.GetProcessById(processID).ProcessName, processID));

                // An ordinal comparison that is case-sensitive, so the client must format its hex
                // digits the same way ComputeSha256Hex does.
                if (!input.Equals(servicehash))
                {
                    throw new InvalidOperationException("pipe name (PID) does not match process. " + servicehash);
                }

                // Connection successful and we will leave.       
                Log.Debug("servicehash match.");

                return true;
            }
            catch (Exception ex)
            {
                // Something error. Client can not establish opration
                Log.Debug("CheckImpersonateUserNameAndPath error:" + ex.ToString());
                return false;
            }
        }

        /// <summary>
        /// The folder that a link's helper is checked against: the install folder, with the link's
        /// folder (DesktopDir, WinLogonDir) joined to it, in lower case.
        /// </summary>
        public static string GetClientFolder(string installPath, string clientHashFolder)
        {
            // The whole path is lower-cased, so a client hashing its folder must use this method
            // too; DesktopFolder does. For example, "C:\App" with "Sub" gives "c:\app\sub".
            string diskPath = installPath.ToLower();
            if (!string.IsNullOrEmpty(clientHashFolder))
            {
                // If clientHashFolder is absolute, Combine returns it alone, so the install path
                // plays no part.
                diskPath = System.IO.Path.Combine(diskPath, clientHashFolder).ToLower();
            }
            return diskPath;
        }

        /// <summary>The desktop helper's folder: the service starts it there, and it names itself by it.</summary>
        public static string DesktopFolder => GetClientFolder(ShareMouseUtility.BinaryCheckHelper.GetRegInstallPath(), DesktopDir);

        /// <summary>The hash that a helper process in the given folder sends first on its link.</summary>
        public static string ComputeClientHash(string folder, Process process) =>
            ComputeSha256Hex(folder.Trim() + process.ProcessName + process.Id);

        /// <summary>
        /// Hashes the UTF-8 bytes of the text and appends each of the 32 hash bytes using a format
        /// string taken from StringTable.
        /// </summary>
        public static string ComputeSha256Hex(string text)
        {
            StringBuilder hex = new StringBuilder();
            using (SHA256 sha256 = SHA256.Create())
            {
                Encoding encoding = Encoding.UTF8;
                // The bytes are appended in hash order, so the output is deterministic for a given
                // input and format.
                foreach (byte value in sha256.ComputeHash(encoding.GetBytes(text)))
                {
                    hex.Append(value.ToString(StringTable.GetString118()));
                }
            }
            return hex.ToString();
        }
    }
}
