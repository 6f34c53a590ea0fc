/*
 * Turns parsed CLI commands into actions on monitors, on the console and on application settings,
 * and reports each outcome as a CliStatusCode. Most monitor handlers first check the MonitorInfo
 * and the parameter count. They then turn the monitor into an index through
 * MISCEX.GetMonitorIndex, call the shared cli instance or the static CLI helpers, and map the
 * boolean result to Success or ExecuteFailure, using InvalidParameter for bad input. Output and
 * the two OutputStatus overloads write "command = result" lines to the console and to one log
 * file, chosen by whether a CLI log session is active. A console can be allocated, shown and
 * hidden at runtime, tracked by a static flag, and some handlers also send jobs to other
 * components through app-to-app messages or the DDM handler.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.Eventing.Reader;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Windows.Interop;
using DDMextension.SeamlessKVM;
using DDMextension.Utility;
using DorreTia;
using DorreTia.Communication;
using DorreTia.Monitor;
using DorreTia.UISetting;
using DorreTia.Utility;
using DorreTia.Utility.Securiry;
using DDMExtension.DDMHandler;
using DDMExtension.Utility;
using Microsoft.Win32;
using DalroVan;
using static System.Net.Mime.MediaTypeNames;

namespace DDMextension.Utility.Cli
{
    /// <summary>
    /// Every member is static, so the console flag and the single cli instance declared below are
    /// shared by all commands handled in the process.
    /// </summary>
    public class CliCmdHandler
    {
        /// <summary>
        /// Prefix for every log line this class writes. It is placed before the method name in each
        /// message.
        /// </summary>
        private const string TAG = "CliCmdHandler";

        /// <summary>
        /// Output command result
        /// </summary>
        /// <param name="cmd">CliCmd</param>
        /// <param name="sc">CliStatusCode</param>
        public static void OutputStatus(CliCmd cmd, CliStatusCode sc)
        {
            // The left side of every status line is the command text with its parameters, as
            // GetConsoleOutputComposeAll composes it.
            string cmdWithParam = cmd.GetConsoleOutputComposeAll();
            // Each status code maps to a fixed word. ExecuteFailure and any code not listed, such
            // as None, both print "Error". For example, InvalidParameter for a command shown as
            // "cmd 5" gives the line "cmd 5 = Invalid parameter".
            string saRet = sc == CliStatusCode.Success ? "OK"
                        : sc == CliStatusCode.Failed ? "Failed"
                        : sc == CliStatusCode.InvalidCommand ? "Invalid command"
                        : sc == CliStatusCode.InvalidParameter ? "Invalid parameter"
                        : sc == CliStatusCode.ExecuteFailure ? "Error"
                        : "Error";

            string res = "";
            // If formatting throws, the failure is only logged and nothing is printed, so the
            // caller gets no sign that the status line was lost.
            try
            {
                res = string.Format("{0} = {1}", cmdWithParam, saRet);
            }
            catch (Exception ex)
            {
                Logger.LogLine(LogLevel.ERROR, string.Format("{0} {1} exception, e = {2}", TAG, MethodBase.GetCurrentMethod().Name, ex.Message));
                return;
            }

            // The finished line goes through Output, which writes it to the console and picks
            // between the CLI session log and the command's own log path.
            Output(cmd.LogPath, res);

        }

        /// <summary>
        /// Output command result
        /// </summary>
        /// <param name="cmd">CliCmd</param>
        /// <param name="output">The result output</param>
        public static void OutputStatus(CliCmd cmd, string output)
        {
            // The left side is the same as in the status overload above. Here the right side is
            // free text from the caller, such as a value that was read or a lock message.
            string cmdWithParam = cmd.GetConsoleOutputComposeAll();

            try
            {
                // For example, a command shown as "cmd" with the text "75" prints "cmd = 75".
                output = string.Format("{0} = {1}", cmdWithParam, output);
            }
            catch (Exception ex)
            {
                Logger.LogLine(LogLevel.ERROR, string.Format("{0} {1} exception, e = {2}", TAG, MethodBase.GetCurrentMethod().Name, ex.Message));
                return;
            }

            Output(cmd.LogPath, output);

        }

        /// <summary>
        /// Output information
        /// </summary>
        /// <param name="filePath">log file path</param>
        /// <param name="s">output information</param>
        public static void Output(string filePath, string s)
        {
            // Every output line is also written to the application log, at ERROR level, even when
            // s is empty.
            Logger.LogLine(LogLevel.ERROR, string.Format("{0} {1} s={2}, filePath={3}", TAG, MethodBase.GetCurrentMethod().Name, s, filePath));
            // A null or empty line stops here, so it reaches neither the console nor any file. The
            // application-log entry above has already been written.
            if (string.IsNullOrEmpty(s))
                return;

            try
            {
                Console.WriteLine(s);
                // This short pause is kept after each console line.
                Thread.Sleep(100);
            }
            catch { }


            // An active CLI log session takes priority over the per-command log path, so a line
            // goes to only one file.
            if (CLI.log_start && !string.IsNullOrEmpty(CLI.log_path))
            {
                // The session path is read from the static CLI state. While a session runs, lines
                // from every command go to this one file instead of each command's own file.
                string logPath = CLI.log_path;
                LogWriteLine(logPath, s);
            }
            else if (!string.IsNullOrEmpty(filePath))
            {
                // Without an active session the line goes to the command's LogPath. When neither
                // is set, the line appears only on the console.
                LogWriteLine(filePath, s);
            }
        }

        /// <summary>
        /// Returns true only when at least minMonitorConnected monitors exist and the command names
        /// neither a service tag nor a positive pre-index. The caller then prints the result once
        /// rather than once per monitor.
        /// </summary>
        public static bool IsOutputOnly1LineWhenPreindexNotSpecific(List<MonitorInfo> infos, CliCmd cmd, int minMonitorConnected = 2)
        {
            // Starts as false, so a null list, a null command or too few monitors all return
            // false.
            bool bContinueLoop = false;
            if (infos != null && infos.Count >= minMonitorConnected && cmd != null)
            {
                // Example: with three monitors, no service tag and PreIndex 0, the result is true.
                // With PreIndex 2 or a service tag given, it is false, because one monitor was
                // named.
                if (string.IsNullOrEmpty(cmd.ServiceTag) && cmd.PreIndex <= 0)
                {
                    bContinueLoop = true;
                }
            }
            return bContinueLoop;
        }

        /// <summary>
        /// Write information to log file
        /// </summary>
        /// <param name="filePath">file path</param>
        /// <param name="s">the information to write</param>
        public static void LogWriteLine(string filePath, string s)
        {
            // This entry is written before the checks below, so skipped writes still appear in the
            // application log.
            Logger.LogLine(LogLevel.ERROR, string.Format("{0} {1} s={2}, filePath={3}", TAG, MethodBase.GetCurrentMethod().Name, s, filePath));
            // With no target file or nothing to write, the method returns without touching the
            // disk.
            if (string.IsNullOrEmpty(filePath)||string.IsNullOrEmpty(s))
                return;

            // The path is passed through PathFilter before File.AppendText, which creates the file
            // when it does not exist and otherwise appends to it.
            try
            {
                // The writer is opened and closed for every line, so the file is never held
                // between commands. Any I/O error is swallowed, so logging failures never fail a
                // command.
                StreamWriter swLog = System.IO.File.AppendText(FortifyUtils.BrokenAccess.Validator.PathFilter(filePath));
                swLog?.WriteLine(s);
                swLog?.Close();
            }
            catch { }
        }

        /// <summary>
        /// Only ConsoleCreate sets this, and only to true. After the first Start attempt, every
        /// later Start goes through ColsoneShow instead of creating a console.
        /// </summary>
        static bool isConsoleExist = false;
        /// <summary>
        /// One CLI instance serves every handler that needs instance methods. Static CLI members,
        /// such as SetVCP and the log session fields, are used without it.
        /// </summary>
        static CLI cli = new CLI();

        /// <summary>
        /// Show the console
        /// </summary>
        /// <param name="cmd">CliCmd</param>
        /// <returns>CliStatusCode</returns>
        public static CliStatusCode ConsoleShow(CliCmd cmd)
        {
            // None is only a starting value. Every branch below replaces it.
            CliStatusCode sc = CliStatusCode.None;
            string param1 = cmd.GetNthParam(0);

            // "Start" shows the console when one already exists, or creates one on the first call.
            if (param1.IsEquals("Start"))
            {
                if (isConsoleExist)
                {
                    sc = ColsoneShow(true);
                }
                else
                {
                    sc = ConsoleCreate();
                }
                // These lines are printed after the console is shown or created, so they reach the
                // new console.
                Output(cmd.LogPath, string.Format("Title : " + Console.Title));
                // The line is built from the command name and its first parameter. A command named
                // X with "Start" prints "X Start = OK".
                Output(cmd.LogPath, string.Format("{0} {1} = OK", cmd.Cmd, cmd.GetNthParam(0)));
            }
            else if (param1.IsEquals("Stop"))
            {
                // "Stop" only hides the console window. The console stays attached and
                // isConsoleExist stays true, so the next Start shows the same console again.
                sc = ColsoneShow(false);
            }
            else
            {
                // Any word other than Start or Stop lands here.
                sc = CliStatusCode.InvalidParameter;
            }

            // Any result other than Success, including an invalid parameter, is reported as
            // InvalidCommand.
            return sc != CliStatusCode.Success ? CliStatusCode.InvalidCommand : sc;
        }

        /// <summary>
        /// Create a new console
        /// </summary>
        /// <returns>CliStatusCode</returns>
        private static CliStatusCode ConsoleCreate()
        {
            // Stays false when a console was already created, so a second call returns
            // ExecuteFailure without calling AllocConsole again.
            bool result = false;
            if (isConsoleExist == false)
            {
                // The flag is set before AllocConsole is called. After a failed allocation, later
                // Start commands therefore take the show path instead of retrying creation.
                isConsoleExist = true;
                Logger.LogLine(LogLevel.ERROR, string.Format("{0} {1} IN", TAG, MethodBase.GetCurrentMethod().Name));

                // AllocConsole gives the process a new console. It fails when the process already
                // has one.
                result = NativeMethods.AllocConsole();
                if (!result)
                {
                    // The error code is fetched right after the call, so the logged value belongs
                    // to AllocConsole and not to a later call.
                    int le = Marshal.GetLastWin32Error();
                    Thread.Sleep(500);
                    Logger.LogLine(LogLevel.ERROR, $"NativeMethods.AllocConsole() Failed, last error=0x{le.ToString("X")}");
                }
                else
                {
                    // A failure in any setup step below is ignored and result stays true. The
                    // method still reports Success once the console exists.
                    try
                    {
                        // Once a console is attached, Console output is rebound to the new
                        // standard output with AutoFlush on. Without this, writes could stay
                        // buffered or go to the handle from before the console existed.
                        StreamWriter standardOutput = new StreamWriter(Console.OpenStandardOutput())
                        {
                            AutoFlush = true
                        };

                        // From here on, Console.WriteLine calls, including those in Output, write
                        // to the new console.
                        Console.SetOut(standardOutput);
                        // The title set here is what ConsoleShow prints right after creation.
                        SetConsoleTitle();
                        // QuickEdit is turned off because a mouse selection in the console pauses
                        // output until it is cleared.
                        DisableConsoleEdit();
                        Thread.Sleep(100);
                    }
                    catch { }
                }
            }
            // The status depends only on AllocConsole. The setup steps above do not change it.
            return result ? CliStatusCode.Success : CliStatusCode.ExecuteFailure;
        }

        private static CliStatusCode ColsoneShow(bool bIsShow)
        {
            // GetConsoleWindow returns the window of the console attached to this process.
            // ShowWindow is then asked to show or hide that window.
            IntPtr hWND = NativeMethods.GetConsoleWindow();
            bool result = NativeMethods.ShowWindow(hWND, bIsShow ? (int)NativeMethods.ShowWindowCommand.SW_SHOW : (int)NativeMethods.ShowWindowCommand.SW_HIDE);

            if (bIsShow)
            {
                // When showing, the screen is cleared between two short pauses, so output from
                // earlier commands is gone before new lines are printed.
                Thread.Sleep(100);

                try
                {
                    // Clearing can throw when no console is attached, so the error is ignored.
                    Console.Clear();
                }
                catch { }

                Thread.Sleep(100);
            }
            return result ? CliStatusCode.Success : CliStatusCode.ExecuteFailure;
        }

        private static void SetConsoleTitle()
        {
            AssemblyName assemblyName = Assembly.GetExecutingAssembly()?.GetName();
            if (assemblyName != null)
            {
                string productName = "SOLTARIX-NKVM";
                string productVersion = assemblyName.Version.ToString();
                try
                {
                    // Setting Console.Title can throw when no console is attached. That error is
                    // ignored, so console setup continues.
                    Console.Title = productName + " " + productVersion;
                }
                catch { }
            }
        }

        /// <summary>
        /// Disable quick edit.
        /// </summary>
        /// <returns>true : successful; false : failed</returns>
        private static bool DisableConsoleEdit()
        {
            // QuickEdit is a mode of the console input buffer, so the mode is read from and
            // written to the standard input handle, not the output handle.
            var handle = NativeMethods.GetStdHandle(NativeMethods.STD_INPUT_HANDLE);
            // When the mode cannot be read, nothing is changed and false is returned.
            // ConsoleCreate does not check this result.
            if (!NativeMethods.GetConsoleMode(handle, out uint mode))
            {
                return false;
            }
            // Only the QuickEdit bit is cleared; every other mode bit is kept as read.
            mode &= ~((uint)(NativeMethods.ConsoleMode.QuickEditMode));

            // The changed mode is written back in one call. If that fails, QuickEdit stays as it
            // was.
            if (!NativeMethods.SetConsoleMode(handle, mode))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Add the specified log tag
        /// </summary>
        /// <param name="cmd">CliCmd</param>
        /// <returns>CliStatusCode</returns>
        public static CliStatusCode Log(CliCmd cmd)
        {
            // Starts as ExecuteFailure, which is what remains when the tag contains invalid path
            // characters.
            CliStatusCode retCode = CliStatusCode.ExecuteFailure;
            // All parameters are joined with single spaces, so ["daily", "run"] becomes the tag
            // "daily run" without any quoting.
            string addTag = string.Join(" ", cmd.Params);

            if (!string.IsNullOrEmpty(addTag))
            {
                // A tag containing invalid path characters leaves the result as ExecuteFailure,
                // not InvalidParameter.
                if (FileUtils.IsFilePathContainsInvalidChar(addTag) == false)
                {
                    // The return value of cli.Log is not checked, so Success means only that the
                    // tag passed validation.
                    cli.Log(addTag);
                    retCode =  CliStatusCode.Success;
                }
            }
            else
            {
                // No parameters, or only empty ones, give an empty join and InvalidParameter.
                retCode = CliStatusCode.InvalidParameter;
            }

            return retCode;
        }

        public static CliStatusCode ShowNKVM(CliCmd cmd)
        {
            // This starting value is always replaced by one of the branches below.
            CliStatusCode retCode = CliStatusCode.ExecuteFailure;
            string addTag = string.Join(" ", cmd.Params);

            // Exactly three parameters are required, and each must parse as an integer. Nothing
            // else is done with them here.
            if ( cmd.Params.Count == 3 )
            {
                // Example: "1 2 3" returns Success, "1 2 x" returns InvalidParameter when it
                // reaches "x", and "1 2" fails the count check before any parsing.
                foreach (var param in cmd.Params)
                {
                    int val;
                    if (!int.TryParse(param, out val))
                    {
                        return CliStatusCode.InvalidParameter;
                    }
                }
                retCode = CliStatusCode.Success;
            }
            else
            {
                retCode = CliStatusCode.InvalidParameter;
            }

            return retCode;
        }

        /// <summary>
        /// Save asset information
        /// </summary>
        /// <param name="cmd">CliCmd</param>
        /// <returns>CliStatusCode</returns>
        public static CliStatusCode Inventory(CliCmd cmd)
        {
            // The validation is the same as in Log: a non-empty joined path without invalid
            // characters is passed on, and an empty one is InvalidParameter.
            CliStatusCode retCode = CliStatusCode.ExecuteFailure;
            string addTag = string.Join(" ", cmd.Params);

            if (!string.IsNullOrEmpty(addTag))
            {
                if (FileUtils.IsFilePathContainsInvalidChar(addTag) == false)
                {
                    // The result of cli.Inventory is not checked, so Success means only that the
                    // path passed validation.
                    cli.Inventory(addTag);
                    retCode = CliStatusCode.Success;
                }
            }
            else
            {
                retCode = CliStatusCode.InvalidParameter;
            }

            return retCode;
        }

        /// <summary>
        /// Only save monitor EDID and Asset information as xml.
        /// </summary>
        /// <returns>CliStatusCode</returns>
        public static CliStatusCode SurveyOnly(CliCmd cmd)
        {
            // Uses the same parameters, validation and cli.Inventory call as the Inventory
            // command, so the two commands give the same results.
            return Inventory(cmd);
        }

        /// <summary>
        /// Save GW service package, log etc
        /// </summary>
        /// <param name="cmd">CliCmd</param>
        /// <returns>CliStatusCode</returns>
        public static CliStatusCode SaveDiagnosticReport(CliCmd cmd)
        {
            // As in Inventory, parameters are joined into one path and checked for invalid path
            // characters before anything runs.
            CliStatusCode retCode = CliStatusCode.ExecuteFailure;
            string addTag = string.Join(" ", cmd.Params);

            if ( !string.IsNullOrEmpty(addTag))
            {
                if (FileUtils.IsFilePathContainsInvalidChar(addTag) == false)
                {
                    // The result of cli.SaveDiagnosticReport is not checked. Success means only
                    // that the path was accepted.
                    cli.SaveDiagnosticReport(addTag);
                    retCode = CliStatusCode.Success;
                }
            }
            else
            {
                retCode = CliStatusCode.InvalidParameter;
            }

            return retCode;
        }

        /// <summary>
        /// Read AssetAttributes
        /// </summary>
        /// <param name="indTemp">monitor index</param>
        /// <returns>AssetAttributes</returns>
        public static string ReadAssetAttributes(int indTemp)
        {
            // A negative or too-large index throws from the list indexer. The null-conditional
            // only guards against a missing controller or a missing list.
            var monitor = ClassMonitorControllerBase.GetInstance()?.MonitorInfos?[indTemp];

            // A null monitor gives an empty string, which the MonitorInfo overload reports as
            // ExecuteFailure.
            if (monitor == null)
                return "";
            // idTemp and dwValue are filled by reference on each GetVCP call, and each call
            // overwrites the values left by the one before it.
            int idTemp = 0;
            int dwValue = 0;
            int dwMax = 0;
            CLI.GetVCP(monitor,VcpTypes.AssetManageryear,ref idTemp, ref dwValue);
            // The AssetManageryear reply is combined into one number as (dwValue << 16) + idTemp
            // and then divided by 1000. This result and the week below are never used in the
            // returned string.
            double fYear = (dwValue << 16) + idTemp;
            fYear =  fYear / 1000;

            // The same VCP is read again, so dwValue holds a fresh reading before the week is
            // worked out from it.
            CLI.GetVCP(monitor,VcpTypes.AssetManageryear,ref idTemp, ref dwValue);
            double fWeek = dwValue;
            fWeek = fWeek / 100;

            // Only this UsageTime read survives into the output: dwValue becomes the last field of
            // the returned string.
            CLI.GetVCP(monitor, VcpTypes.UsageTime,ref idTemp, ref dwValue);
            //Manufactured Date
            string rawEdid = monitor.edid;
            string yearHexStr = rawEdid.Substring(32, 4);
      
            // EDID bytes 16 and 17 hold the week and the year offset, so this reads hex characters
            // 32 to 35 of the EDID string. For example, "1A1E" gives week 0x1A = 26 and year 0x1E
            // + 1990 = 2020. The EDID string must hold at least 36 characters, or Substring
            // throws.
            int weekNum = int.Parse(yearHexStr.Substring(0, 2), System.Globalization.NumberStyles.HexNumber);
            int yearNum = int.Parse(yearHexStr.Substring(2, 2), System.Globalization.NumberStyles.HexNumber) + 1990;

            string modelCategory = "Torritix";
            // The category defaults to "Torritix" and changes only when the series, trimmed and
            // upper-cased, is exactly "AW".
            string modelSeries = MonitorCategoryTable.GetModelSeires(monitor.name).Trim().ToUpper();
            switch (modelSeries)
            {
                case "AW":
                    // Only a series that is exactly "AW" after trimming and upper-casing reaches
                    // this case. A series such as "AW2" keeps the default category.
                    modelCategory = "Cyberel";
                    break;
            }

            // The fields are joined with commas in this order: MVID, category and name, the second
            // dot-separated part of DeviceID, manufacture date, and usage value. DeviceID needs at
            // least one '.', or the [1] index throws.
            return string.Format("{0},{1} {2},{3},{4},{5}", monitor.MVID, modelCategory, monitor.name, monitor.DeviceID.Split(".")[1], yearNum.ToString() + " ISO week " + weekNum.ToString(),dwValue);
        }

        public static CliStatusCode ReadCurrentResolutionRefreshRate(MonitorInfo info, CliCmd cmd)
        {
            // ExecuteFailure also covers a null monitor or a null command, and in those cases
            // nothing is printed.
            CliStatusCode retCode = CliStatusCode.ExecuteFailure;
            try
            {
                if (info != null && cmd != null)
                {
                    // The monitor's current mode is returned as a DEVMODE, and width, height,
                    // frequency and display flags are read from it.
                    DEVMODE currentResolution = MISCLibrary.GetCurrentDsiplayResolution(info);

                    string width = currentResolution.dmPelsWidth.ToString();
                    string height = currentResolution.dmPelsHeight.ToString();
                    string refreshRate = currentResolution.dmDisplayFrequency.ToString();
                    bool isInterlaced = (currentResolution.dmDisplayFlags & DmDisplayFlags.DM_INTERLACED) != 0;
                    // Example: a 2560x1440 mode at 144 Hz prints "2560x1440@144", and an
                    // interlaced 1920x1080 mode at 60 Hz prints "1920x1080@60 Interlaced".
                    string output = $"{width}x{height}@{refreshRate}{( isInterlaced ? " Interlaced" : "")}";
                    // The line is printed here rather than returned, so the caller receives only
                    // the status.
                    CliCmdHandler.Output(cmd.LogPath, output);
                    retCode = CliStatusCode.Success;
                } 
            }
            catch (Exception ex)
            {
                // Any exception, for example from reading the display mode, is logged and
                // ExecuteFailure is returned.
                Logger.LogLine(LogLevel.ERROR, string.Format("{0} {1} exception, e = {2}", TAG, MethodBase.GetCurrentMethod().Name, ex.Message));
            }

            return retCode;
        }
        
        public static CliStatusCode ReadAllResolutionRefreshRate(MonitorInfo info, CliCmd cmd)
        {
            CliStatusCode retCode = CliStatusCode.ExecuteFailure;
            try
            {
                if (info != null && cmd != null)
                {
                    // The current mode is read once, before the loop, and compared with every
                    // supported mode.
                    DEVMODE currentResolution = MISCLibrary.GetCurrentDsiplayResolution(info);
                    var supportedMode = MISCLibrary.GetResolutionAndRefreshRates(info);
               
                    // One line is printed for each supported mode, in the order
                    // GetResolutionAndRefreshRates returns them.
                    foreach (var mode in supportedMode)
                    {
                        string width = mode.dm.dmPelsWidth.ToString();
                        string height = mode.dm.dmPelsHeight.ToString();
                        string refreshRate = mode.dm.dmDisplayFrequency.ToString();
                        bool isInterlaced = (mode.dm.dmDisplayFlags & DmDisplayFlags.DM_INTERLACED) != 0;
                        // Only width, height and frequency are compared. The interlace flag takes
                        // no part in deciding which mode is current.
                        bool isCurrent = currentResolution.dmPelsWidth == mode.dm.dmPelsWidth &&
                                         currentResolution.dmPelsHeight == mode.dm.dmPelsHeight &&
                                         currentResolution.dmDisplayFrequency == mode.dm.dmDisplayFrequency;

                        // Example: with 1920x1080 at 60 Hz active, that entry prints "1920x1080@60
                        // (current)", and other modes print without the suffix.
                        string output = $"{width}x{height}@{refreshRate}{(isInterlaced ? " Interlaced" : "")}{(isCurrent ? " (current)" : "")}";
                        CliCmdHandler.Output(cmd.LogPath, output);
                    }              
                    // Success is returned after the loop, even when the supported list is empty
                    // and nothing was printed.
                    retCode = CliStatusCode.Success;
                }
            }
            catch (Exception ex)
            {
                Logger.LogLine(LogLevel.ERROR, string.Format("{0} {1} exception, e = {2}", TAG, MethodBase.GetCurrentMethod().Name, ex.Message));
            }

            return retCode;
        }

        /// <summary>
        /// Read AssetAttributes from MonitorInfo
        /// </summary>
        /// <param name="info">MonitorInfo</param>
        /// <param name="output">the result request</param>
        /// <returns>CliStatusCode</returns>
        public static CliStatusCode ReadAssetAttributes(MonitorInfo info, out string output)
        {
            output = "";
            if (info != null)
            {
                // GetMonitorIndex gives the monitor's position in the controller's list, or a
                // negative value when it is not found. In that case output stays empty.
                int monitoridnumTemp = MISCEX.GetMonitorIndex(info);
                if (monitoridnumTemp >= 0)
                {
                    // The index is passed on to the int overload, which looks the monitor up again
                    // in the controller's MonitorInfos at that position.
                    output = CliCmdHandler.ReadAssetAttributes(monitoridnumTemp);               
                }
            }
            // Only an empty result counts as failure. Any non-empty string is Success.
            return string.IsNullOrEmpty(output) ? CliStatusCode.ExecuteFailure : CliStatusCode.Success;
        }

        public static CliStatusCode WriteResolutionRefreshRate(MonitorInfo info, CliCmd cmd)
        {
            // A null monitor skips everything and returns ExecuteFailure, not InvalidParameter.
            CliStatusCode retCode = CliStatusCode.ExecuteFailure;
            if (info != null)
            {
                if (cmd != null && 
                    cmd.Params != null && 
                    cmd.Params.Count > 0)
                {
                    // Collects the numeric pieces from every token in order, whichever separators
                    // the user typed.
                    List<string> param = new List<string>();
                    foreach (var p in cmd.Params)
                    {
                        string input = p.ToLower();
                        // Each token is split on 'x', then '*', then '@', in that order. This lets
                        // "1920x1080@60", "1920*1080@60" and "1920 1080 60" all reduce to the list
                        // ["1920","1080","60"]. Input is lower-cased first, so 'X' works too.
                        if (!input.Contains("x",StringComparison.OrdinalIgnoreCase) &&
                            !input.Contains("*", StringComparison.OrdinalIgnoreCase) &&
                            !input.Contains("@", StringComparison.OrdinalIgnoreCase))
                        {
                            // A token without any separator, such as "1920" in "1920 1080 60", is
                            // kept as it is.
                            param.Add(input);
                        }
                        else
                        {
                            // Trace for "1920x1080@60": splitting on x gives "1920" and "1080@60".
                            // "1920" is kept, while "1080@60" passes the * split unchanged and is
                            // split on @ into "1080" and "60". RemoveEmptyEntries drops empty
                            // pieces, so "1920xx1080" still gives two values.
                            string[] r1 = input.Split("x", StringSplitOptions.RemoveEmptyEntries);
                            foreach (string a1 in r1)
                            {
                                if (!a1.Contains("x",StringComparison.OrdinalIgnoreCase) &&
                                    !a1.Contains("*", StringComparison.OrdinalIgnoreCase) &&
                                    !a1.Contains("@", StringComparison.OrdinalIgnoreCase))
                                {
                                    param.Add(a1);
                                }
                                else
                                {
                                    // Example: the token "1920*1080@60" has no x, so the x split
                                    // leaves it whole. Splitting on * then gives "1920" and
                                    // "1080@60", and the @ split below handles the rest.
                                    string[] r2 = a1.Split("*", StringSplitOptions.RemoveEmptyEntries);
                                    foreach (string a2 in r2)
                                    {
                                        if (!a2.Contains("x", StringComparison.OrdinalIgnoreCase) && 
                                            !a2.Contains("*", StringComparison.OrdinalIgnoreCase) &&
                                            !a2.Contains("@", StringComparison.OrdinalIgnoreCase))
                                        {
                                            param.Add(a2);
                                        }
                                        else
                                        {
                                            // The @ split is the last step. Its pieces can no
                                            // longer hold x or *, because those were removed by
                                            // the splits before it.
                                            string[] r3 = a2.Split("@", StringSplitOptions.RemoveEmptyEntries);
       
                                            foreach (string a3 in r3)
                                            {
                                                // A piece is kept only when no separator is left in
                                                // it. After the three splits this always holds, so
                                                // every piece survives.
                                                if (!a3.Contains("x", StringComparison.OrdinalIgnoreCase) && 
                                                    !a3.Contains("*", StringComparison.OrdinalIgnoreCase) &&
                                                    !a3.Contains("@", StringComparison.OrdinalIgnoreCase))
                                                {
                                                    param.Add(a3);
                                                }
                                            }
                                        }
                                    }
                                }                        
                            }
                        }
                    }

                    // The first two values are width and height and the third is the refresh rate.
                    // Any values after the third are ignored.
                    if (param.Count < 3)
                    {
                        // Example: "1920x1080" alone gives only two values, so it is rejected here
                        // before anything is written.
                        retCode = CliStatusCode.InvalidParameter; 
                    }
                    else
                    {
                        bool isSuccess;
                        // Only the first two values, width then height, are passed, as text.
                        // Turning them into numbers is left to WriteResolution.
                        isSuccess = MISCLibrary.WriteResolution(info, param.GetRange(0,2));
                        if (isSuccess)
                        {
                            // The refresh rate is written only after the resolution write
                            // succeeds. The pause gives the mode change time to settle before the
                            // second change is made.
                            System.Threading.Thread.Sleep(1000);
                            // The third value alone is passed as the refresh rate.
                            isSuccess = MISCLibrary.WriteRefreshRate(info, param.GetRange(2,1));
                        }
                        // If either write fails, the result is ExecuteFailure. When the resolution
                        // write fails, the refresh-rate write is skipped.
                        retCode = isSuccess ? CliStatusCode.Success : CliStatusCode.ExecuteFailure;
                    }
                }
                else
                {
                    // A null command, null parameters or an empty parameter list give
                    // InvalidParameter.
                    retCode = CliStatusCode.InvalidParameter;
                }
    
            }
            return retCode;
        }

        /// <summary>
        /// Read DecodedEDID from MonitorInfo
        /// </summary>
        /// <param name="info">MonitorInfo</param>
        /// <param name="output">the result request</param>
        /// <returns>CliStatusCode</returns>
        public static CliStatusCode ReadDecodedEDID(MonitorInfo info, out string output)
        {
            output = "";
            if (info != null)
            {
                int monitoridnumTemp = MISCEX.GetMonitorIndex(info);
                if (monitoridnumTemp >= 0)
                {
                    // The decoded EDID comes back as the return value. An empty result, like a
                    // monitor that was not found, becomes ExecuteFailure.
                    output = cli.ReadDecodedEDID(monitoridnumTemp);
                }
            }
            return string.IsNullOrEmpty(output) ? CliStatusCode.ExecuteFailure : CliStatusCode.Success;
        }

        /// <summary>
        /// Read MonitorActiveHours from MonitorInfo
        /// </summary>
        /// <param name="info">MonitorInfo</param>
        /// <param name="output">the result request</param>
        /// <returns>CliStatusCode</returns>
        public static CliStatusCode ReadMonitorActiveHours(MonitorInfo info, out int output)
        {
            // output stays 0 when the monitor index is not found, and the check below reports that
            // as failure.
            output = 0;
            if (info != null)
            {
                int monitoridnumTemp = MISCEX.GetMonitorIndex(info);
                if (monitoridnumTemp >= 0)
                {
                    // The hour count is returned through the ref argument rather than a return
                    // value, so a failed read shows only as 0.
                    cli.ReadMonitorActiveHours(monitoridnumTemp, ref output);
                }
            }
            // An hour count of 0 is treated as a failed read, so a monitor that truly reports 0
            // hours also returns ExecuteFailure.
            return output==0 ? CliStatusCode.ExecuteFailure : CliStatusCode.Success;
        }

        /// <summary>
        /// Read ManufacturedDate from MonitorInfo
        /// </summary>
        /// <param name="info">MonitorInfo</param>
        /// <param name="output">the result request</param>
        /// <returns>CliStatusCode</returns>
        public static CliStatusCode ReadManufacturedDate(MonitorInfo info, out string output)
        {
            output = "";
            if (info != null)
            {
                int monitoridnumTemp = MISCEX.GetMonitorIndex(info);
                if (monitoridnumTemp >= 0)
                {
                    string year = "";
                    string week = "";
                    // Year and week are read in two separate calls, and each fills its own string
                    // by reference.
                    cli.ReadManufacturedYear(monitoridnumTemp, ref year);
                    cli.ReadManufacturedWeek(monitoridnumTemp, ref week);
                    // The output is never empty here, because of the " ISO week " text. This call
                    // reports Success whenever the monitor index resolves, even if both reads
                    // return nothing.
                    output = year + " ISO week " + week;
                }
            }
            return string.IsNullOrEmpty(output) ? CliStatusCode.ExecuteFailure : CliStatusCode.Success;
        }

        /// <summary>
        /// Read TechnologyType from MonitorInfo
        /// </summary>
        /// <param name="info">MonitorInfo</param>
        /// <param name="output">the result request</param>
        /// <returns>CliStatusCode</returns>
        public static CliStatusCode ReadTechnologyType(MonitorInfo info, out string output)
        {
            output = "";
            if (info != null)
            {
                int monitoridnumTemp = MISCEX.GetMonitorIndex(info);
                if (monitoridnumTemp >= 0)
                {
                    // Filled by reference. When the monitor is not found or nothing is read,
                    // output stays empty and ExecuteFailure is returned.
                    cli.GetTechnologyType(monitoridnumTemp, ref output);
                }
            }
            return string.IsNullOrEmpty(output) ? CliStatusCode.ExecuteFailure : CliStatusCode.Success;
        }

        /// <summary>
        /// Save asset information
        /// </summary>
        /// <param name="cmd">CliCmd</param>
        /// <returns>CliStatusCode</returns>
        public static CliStatusCode AssetReport(CliCmd cmd)
        {
            CliStatusCode retCode;
            // Parameters are joined with spaces into one path. For example, ["my", "report.csv"]
            // becomes "my report.csv".
            string fiePath = string.Join(" ", cmd.Params);

            // An empty path is not rejected here; it is passed on to cli.AssetReport as it is.
            if ( FileUtils.IsFilePathContainsInvalidChar(fiePath) == false)
            {
                // The outcome of cli.AssetReport is not checked, so Success means only that the
                // path had no invalid characters.
                cli.AssetReport(fiePath);
                retCode = CliStatusCode.Success;
            }
            else
            {
                retCode = CliStatusCode.InvalidParameter;
            }

            return retCode;
        }

        /// <summary>
        /// Read SerialNumber from MonitorInfo
        /// </summary>
        /// <param name="info">MonitorInfo</param>
        /// <param name="output">the result request</param>
        /// <returns>CliStatusCode</returns>
        public static CliStatusCode ReadSerialNumber(MonitorInfo info, out string output)
        {
            output = "";
            if (info != null)
            {
                // The serial number is parsed from the EDID string stored on the MonitorInfo, so
                // no monitor index lookup is made.
                EDIDParser EDIDParser = new EDIDParser();
                output = EDIDParser.GetSerialNumber(info.edid);
            }
            return string.IsNullOrEmpty(output) ? CliStatusCode.ExecuteFailure : CliStatusCode.Success;
        }

        /// <summary>
        /// Read ServiceTag from MonitorInfo
        /// </summary>
        /// <param name="info">MonitorInfo</param>
        /// <param name="output">the result  ServiceTag</param>
        /// <returns>CliStatusCode</returns>
        public static CliStatusCode ReadServiceTag(MonitorInfo info, out string output)
        {
            output = "";
            if (info != null)
            {
                // The service tag already stored on the MonitorInfo is returned unchanged. A null
                // or empty tag gives ExecuteFailure.
                output = info.ServiceTag;
            }
            return string.IsNullOrEmpty(output) ? CliStatusCode.ExecuteFailure : CliStatusCode.Success;
        }


        /// <summary>
        /// Read Capabilities from MonitorInfo
        /// </summary>
        /// <param name="info">MonitorInfo</param>
        /// <param name="output">the result request</param>
        /// <returns>CliStatusCode</returns>
        public static CliStatusCode ReadCapabilities(MonitorInfo info, out string output)
        {
            output = "";
            if (info != null)
            {
                int monitoridnumTemp = MISCEX.GetMonitorIndex(info);
                if (monitoridnumTemp >= 0)
                {
                    // The capability text is filled by reference. A monitor that was not found or
                    // an empty reply both give ExecuteFailure.
                    cli.ReadCapabilities(monitoridnumTemp, ref output);
                }
            }
            return string.IsNullOrEmpty(output) ? CliStatusCode.ExecuteFailure : CliStatusCode.Success;
        }

        /// <summary>
        /// Read SupportedControls from MonitorInfo
        /// </summary>
        /// <param name="info">MonitorInfo</param>
        /// <param name="output">the result request</param>
        /// <returns>CliStatusCode</returns>
        public static CliStatusCode ReadSupportedControls(MonitorInfo info, out string output)
        {
            output = "";
            if (info != null)
            {
                int monitoridnumTemp = MISCEX.GetMonitorIndex(info);
                if (monitoridnumTemp >= 0)
                {
                    // Filled by reference like the capabilities read. An empty list of supported
                    // controls is reported as ExecuteFailure.
                    cli.ReadSupportedControls(monitoridnumTemp, ref output);
                }
            }
            return string.IsNullOrEmpty(output) ? CliStatusCode.ExecuteFailure : CliStatusCode.Success;
        }

        /// <summary>
        /// RestoreFactoryDefaults from MonitorInfo
        /// </summary>
        /// <param name="info">MonitorInfo</param>
        /// <returns>CliStatusCode</returns>
        public static CliStatusCode RestoreFactoryDefaults(MonitorInfo info)
        {
            bool isSuccess = false;
            if (info != null)
            {
                int monitoridnumTemp = MISCEX.GetMonitorIndex(info);
                if (monitoridnumTemp >= 0)
                {
                    // The boolean from cli.RestoreFactoryDefaults decides the status. A monitor
                    // that is not found gives ExecuteFailure without any call.
                    isSuccess = cli.RestoreFactoryDefaults(monitoridnumTemp);
                }
            }
            return isSuccess ? CliStatusCode.Success : CliStatusCode.ExecuteFailure;
        }

        /// <summary>
        /// Auto Setup
        /// </summary>
        /// <param name="info">MonitorInfo</param>
        /// <returns>CliStatusCode</returns>
        public static CliStatusCode AutoSetup(MonitorInfo info)
        {
            bool isSuccess = false;
            if (info != null)
            {
                int monitoridnumTemp = MISCEX.GetMonitorIndex(info);
                if (monitoridnumTemp >= 0)
                {
                    // The boolean from cli.AutoSetup is the only result. No parameters are read
                    // for this command.
                    isSuccess = cli.AutoSetup(monitoridnumTemp);
                }
            }
            return isSuccess ? CliStatusCode.Success : CliStatusCode.ExecuteFailure;
        }

        /// <summary>
        /// Restore DDM default
        /// </summary>
        /// <param name="info">MonitorInfo</param>
        /// <returns>CliStatusCode</returns>
        public static CliStatusCode RestoreLevelDefaults(MonitorInfo info)
        {
            bool isSuccess = false;
            if (info != null)
            {
                int monitoridnumTemp = MISCEX.GetMonitorIndex(info);
                if (monitoridnumTemp >= 0)
                {
                    // The boolean from cli.RestoreLevelDefaults decides the status, in the same
                    // way as the other restore commands.
                    isSuccess = cli.RestoreLevelDefaults(monitoridnumTemp);
                }
            }
            return isSuccess ? CliStatusCode.Success : CliStatusCode.ExecuteFailure;
        }

        /// <summary>
        /// Restore color default
        /// </summary>
        /// <param name="info">MonitorInfo</param>
        /// <returns>CliStatusCode</returns>
        public static CliStatusCode RestoreColorDefaults(MonitorInfo info)
        {
            bool isSuccess = false;
            if (info != null)
            {
                int monitoridnumTemp = MISCEX.GetMonitorIndex(info);
                if (monitoridnumTemp >= 0)
                {
                    // The color restore follows the same index lookup and boolean mapping as the
                    // other restore commands.
                    isSuccess = cli.RestoreColorDefaults(monitoridnumTemp);
                }
            }
            return isSuccess ? CliStatusCode.Success : CliStatusCode.ExecuteFailure;
        }


        /// <summary>
        /// Unlike the index-based handlers, this writes the VCP straight to the MonitorInfo, so no
        /// index lookup is made.
        /// </summary>
        public static CliStatusCode SaveCurrentSettings(MonitorInfo info)
        {
            bool isSuccess = false;
            if (info != null)
            {
                // Writing 0x01 to the SaveCurrentSettings VCP asks the monitor to store its
                // current settings.
                isSuccess = CLI.SetVCP(info, VcpTypes.SaveCurrentSettings, 0x01);
            }
            return isSuccess ? CliStatusCode.Success : CliStatusCode.ExecuteFailure;
        }

        /// <summary>
        /// Read Possible from MonitorInfo
        /// </summary>
        /// <param name="info">MonitorInfo</param>
        /// <param name="cmd">CliCmd</param>
        /// <param name="output">the result request</param>
        /// <returns>CliStatusCode</returns>
        public static CliStatusCode ReadPossible(MonitorInfo info, CliCmd cmd, out string output)
        {
            CliStatusCode retCode = CliStatusCode.ExecuteFailure;
            output = "";
            if (info != null)
            {
                // A missing parameter list gives ExecuteFailure here, not InvalidParameter. Only
                // cmd.Params is checked, so cmd itself must not be null.
                if (cmd.Params != null &&
                    cmd.Params.Count > 0)
                {
                    int monitoridnumTemp = MISCEX.GetMonitorIndex(info);
                    if (monitoridnumTemp >= 0)
                    {
                        // The first parameter is passed as text. cli.ReadPossible interprets it
                        // and fills output by reference.
                        retCode = cli.ReadPossible(monitoridnumTemp, cmd.GetNthParam(0), ref output) ? CliStatusCode.Success : CliStatusCode.ExecuteFailure;
                    }
                }
            }
            return retCode;

        }

        /// <summary>
        /// Read Max from MonitorInfo
        /// </summary>
        /// <param name="info">MonitorInfo</param>
        /// <param name="cmd">CliCmd</param>
        /// <param name="output">the result request</param>
        /// <returns>CliStatusCode</returns>
        public static CliStatusCode ReadMax(MonitorInfo info, CliCmd cmd, out string output)
        {
            CliStatusCode retCode = CliStatusCode.ExecuteFailure;
            output = "";
            if (info != null)
            {
                if (cmd.Params != null &&
                    cmd.Params.Count > 0)
                {
                    int monitoridnumTemp = MISCEX.GetMonitorIndex(info);
                    if (monitoridnumTemp >= 0)
                    {
                        int val = 0;
                        // The raw value comes back by reference. When the read fails, output stays
                        // empty and ExecuteFailure is returned.
                        if (cli.ReadMax(monitoridnumTemp, cmd.GetNthParam(0), ref val))
                        {
                            try
                            {
                                // BitConverter gives little-endian bytes on Windows, so swapping
                                // the first two bytes turns them into a 4-digit hex word with the
                                // high byte first. For example, val = 0x0164 gives "64-01-00-00",
                                // and the output is "0164". The upper two bytes are dropped.
                                string[] list = BitConverter.ToString(BitConverter.GetBytes(val)).Split("-");
                                output = list[1] + list[0];
                                retCode = CliStatusCode.Success;
                            }
                            catch (System.Exception ex)
                            {
                                Logger.LogLine(LogLevel.ERROR, string.Format("{0} {1} exception, e = {2}", TAG, MethodBase.GetCurrentMethod().Name, ex.Message));
                            }
                        }
                    }
                }
            }
            return retCode;

        }

        /// <summary>
        /// Read Control from MonitorInfo
        /// </summary>
        /// <param name="info">MonitorInfo</param>
        /// <param name="cmd">CliCmd</param>
        /// <param name="output">the result request</param>
        /// <returns>CliStatusCode</returns>
        public static CliStatusCode ReadControl(MonitorInfo info, CliCmd cmd, out string output)
        {
            CliStatusCode retCode = CliStatusCode.ExecuteFailure;
            output = "";
            if (info != null)
            {
                if (cmd.Params != null &&
                    cmd.Params.Count > 0)
                {
                    int monitoridnumTemp = MISCEX.GetMonitorIndex(info);
                    if (monitoridnumTemp >= 0)
                    {
                        int ctlCode = 0;
                        try
                        {
                            // HexNumber parsing accepts hex digits only, so "10" gives 16 and "1F"
                            // gives 31, while "0x10" throws and is reported as InvalidParameter.
                            ctlCode = int.Parse(cmd.GetNthParam(0), System.Globalization.NumberStyles.HexNumber);
                        }
                        catch (System.Exception ex)
                        {
                            Logger.LogLine(LogLevel.ERROR, string.Format("{0} {1} int.Parse exception, e = {2}", TAG, MethodBase.GetCurrentMethod().Name, ex.Message));
                            return CliStatusCode.InvalidParameter;
                        }
                        int val = 0;
                        // The control code is passed as a number here, while ReadMax and
                        // ReadPossible pass their parameter as text.
                        if (cli.ReadControl(monitoridnumTemp, ctlCode, ref val))
                        {
                            try
                            {
                                // This uses the same byte swap as ReadMax: only the low 16 bits
                                // are output, high byte first. For example, 0x0032 is output as
                                // "0032".
                                string[] list = BitConverter.ToString(BitConverter.GetBytes(val)).Split("-");
                                output = list[1] + list[0];
                                retCode = CliStatusCode.Success;
                            }
                            catch (System.Exception ex)
                            {
                                Logger.LogLine(LogLevel.ERROR, string.Format("{0} {1} exception, e = {2}", TAG, MethodBase.GetCurrentMethod().Name, ex.Message));
                                // Unlike ReadMax, a formatting error returns ExecuteFailure
                                // straight away.
                                return CliStatusCode.ExecuteFailure;
                            }
                        }
                    }
                }
                else
                {
                    // With no parameters this command reports InvalidParameter, where ReadMax and
                    // ReadPossible report ExecuteFailure.
                    return CliStatusCode.InvalidParameter;
                }
            }
            return retCode;
        }

        /// <summary>
        /// Write Control from MonitorInfo
        /// </summary>
        /// <param name="info">MonitorInfo</param>
        /// <param name="cmd">CliCmd</param>
        /// <returns>CliStatusCode</returns>
        public static CliStatusCode WriteControl(MonitorInfo info, CliCmd cmd)
        {
            CliStatusCode retCode = CliStatusCode.ExecuteFailure;
            if (info != null)
            {
                // At least two parameters are needed, the control first and the value second. Any
                // after the second are ignored.
                if (cmd.Params != null &&
                    cmd.Params.Count >= 2)
                {
                    int monitoridnumTemp = MISCEX.GetMonitorIndex(info);
                    if (monitoridnumTemp >= 0)
                    {
                        // Both parameters are passed as text. Parsing and range checks happen
                        // inside cli.WriteControl.
                        retCode = cli.WriteControl(monitoridnumTemp, cmd.GetNthParam(0), cmd.GetNthParam(1)) ? CliStatusCode.Success : CliStatusCode.ExecuteFailure;
                    }
                }
                else
                {
                    return CliStatusCode.InvalidParameter;
                }
            }
            return retCode;
        }

        /// <summary>
        /// Increase Control from MonitorInfo
        /// </summary>
        /// <param name="info">MonitorInfo</param>
        /// <param name="cmd">CliCmd</param>
        /// <returns>CliStatusCode</returns>
        public static CliStatusCode Increasecontrol(MonitorInfo info, CliCmd cmd)
        {
            CliStatusCode retCode = CliStatusCode.ExecuteFailure;
            if (info != null)
            {
                if (cmd.Params != null &&
                    cmd.Params.Count >= 2)
                {
                    int monitoridnumTemp = MISCEX.GetMonitorIndex(info);
                    if (monitoridnumTemp >= 0)
                    {
                        // The first two parameters go to cli.IncreaseControl as text, in the same
                        // order as for WriteControl.
                        retCode = cli.IncreaseControl(monitoridnumTemp, cmd.GetNthParam(0), cmd.GetNthParam(1)) ? CliStatusCode.Success : CliStatusCode.ExecuteFailure;
                    }
                }
                else
                {
                    return CliStatusCode.InvalidParameter;
                }
            }
            return retCode;
        }

        /// <summary>
        /// Decrease Control from MonitorInfo
        /// </summary>
        /// <param name="info">MonitorInfo</param>
        /// <param name="cmd">CliCmd</param>
        /// <returns>CliStatusCode</returns>
        public static CliStatusCode Decreasecontrol(MonitorInfo info, CliCmd cmd)
        {
            CliStatusCode retCode = CliStatusCode.ExecuteFailure;
            if (info != null)
            {
                if (cmd.Params != null &&
                    cmd.Params.Count >= 2)
                {
                    int monitoridnumTemp = MISCEX.GetMonitorIndex(info);
                    if (monitoridnumTemp >= 0)
                    {
                        // The first two parameters go to cli.Decreasecontrol as text, in the same
                        // order as for IncreaseControl.
                        retCode = cli.Decreasecontrol(monitoridnumTemp, cmd.GetNthParam(0), cmd.GetNthParam(1)) ? CliStatusCode.Success : CliStatusCode.ExecuteFailure;
                    }
                }
                else
                {
                    return CliStatusCode.InvalidParameter;
                }
            }
            return retCode;
        }

        /// <summary>
        /// Write BrightnessLevel from MonitorInfo
        /// </summary>
        /// <param name="info">MonitorInfo</param>
        /// <param name="cmd">CliCmd</param>
        /// <returns>CliStatusCode</returns>
        public static CliStatusCode WriteBrightnessLevel(MonitorInfo info, CliCmd cmd)
        {
            CliStatusCode retCode = CliStatusCode.ExecuteFailure;
            if (info != null)
            {
                if (cmd.Params != null &&
                    cmd.Params.Count > 0)
                {
                    int monitoridnumTemp = MISCEX.GetMonitorIndex(info);
                    if (monitoridnumTemp >= 0)
                    {
                        int inputValue;
                        // The level must parse as a decimal integer, such as "75". A hex form such
                        // as "4B" is rejected. No range is checked here, so values like -5 or 500
                        // are passed on.
                        if (int.TryParse(cmd.GetNthParam(0), out inputValue))
                        {
                            // The boolean from cli.writebrightnesslevel alone decides between
                            // Success and ExecuteFailure.
                            retCode = cli.writebrightnesslevel(monitoridnumTemp, inputValue) ? CliStatusCode.Success : CliStatusCode.ExecuteFailure;
                        }
                        else
                        {
                            return CliStatusCode.InvalidParameter;
                        }
                    }
                }
                else
                {
                    return CliStatusCode.InvalidParameter;
                }
            }
            return retCode;
        }

        /// <summary>
        /// Read BrightnessLevel from MonitorInfo
        /// </summary>
        /// <param name="info">MonitorInfo</param>
        /// <param name="output">the result request</param>
        /// <returns>CliStatusCode</returns>
        public static CliStatusCode ReadBrightnessLevel(MonitorInfo info, out string output)
        {
            CliStatusCode retCode = CliStatusCode.ExecuteFailure;
            output = "";
            if (info != null)
            {
                int monitoridnumTemp = MISCEX.GetMonitorIndex(info);
                if (monitoridnumTemp >= 0)
                {
                    int val = 0;
                    // The level comes back by reference, and the status reflects whether the read
                    // succeeded.
                    retCode = cli.ReadBrightnessLevel(monitoridnumTemp, ref val) ? CliStatusCode.Success : CliStatusCode.ExecuteFailure;
                    // The output is set even when the read fails, and in that case it holds "0".
                    output = val.ToString();
                }
            }
            return retCode;
        }

        /// <summary>
        /// Write ContrastLevel from MonitorInfo
        /// </summary>
        /// <param name="info">MonitorInfo</param>
        /// <param name="cmd">CliCmd</param>
        /// <returns>CliStatusCode</returns>
        public static CliStatusCode WriteContrastLevel(MonitorInfo info, CliCmd cmd)
        {
            CliStatusCode retCode = CliStatusCode.ExecuteFailure;
            if (info != null)
            {
                if (cmd.Params != null &&
                    cmd.Params.Count > 0)
                {
                    int monitoridnumTemp = MISCEX.GetMonitorIndex(info);
                    if (monitoridnumTemp >= 0)
                    {
                        int inputValue;
                        // Uses the same rules as the brightness write: a decimal integer with no
                        // range check in this method.
                        if (int.TryParse(cmd.GetNthParam(0), out inputValue))
                        {
                            retCode = cli.WriteContrastLevel(monitoridnumTemp, inputValue) ? CliStatusCode.Success : CliStatusCode.ExecuteFailure;
                        }
                        else
                        {
                            return CliStatusCode.InvalidParameter;
                        }
                    }
                }
                else
                {
                    return CliStatusCode.InvalidParameter;
                }
            }
            return retCode;
        }

        /// <summary>
        /// Read ContrastLevel from MonitorInfo
        /// </summary>
        /// <param name="info">MonitorInfo</param>
        /// <param name="output">the result request</param>
        /// <returns>CliStatusCode</returns>
        public static CliStatusCode ReadContrastLevel(MonitorInfo info, out string output)
        {
            CliStatusCode retCode = CliStatusCode.ExecuteFailure;
            output = "";
            if (info != null)
            {
                int monitoridnumTemp = MISCEX.GetMonitorIndex(info);
                if (monitoridnumTemp >= 0)
                {
                    int val = 0;
                    retCode = cli.ReadContrastLevel(monitoridnumTemp, ref val) ? CliStatusCode.Success : CliStatusCode.ExecuteFailure;
                    // Like the brightness read, output is set even when the read fails, and then
                    // it holds "0".
                    output = val.ToString();
                }
            }
            return retCode;
        }

        /// <summary>
        /// Read ColorPreset from MonitorInfo
        /// </summary>
        /// <param name="info">MonitorInfo</param>
        /// <param name="output">the result request</param>
        /// <returns>CliStatusCode</returns>
        public static CliStatusCode ReadColorPreset(MonitorInfo info, out string output)
        {
            CliStatusCode retCode = CliStatusCode.ExecuteFailure;
            output = "";
            if (info != null)
            {
                int monitoridnumTemp = MISCEX.GetMonitorIndex(info);
                if (monitoridnumTemp >= 0)
                {
                    // The preset name is filled by reference. A monitor that is not found still
                    // gives ExecuteFailure.
                    cli.ReadColorPreset(monitoridnumTemp, ref output);
                    // Success is reported whatever the read returns, even an empty preset.
                    retCode = CliStatusCode.Success;
                }
            }
            return retCode;
        }

        /// <summary>
        /// Write ColorPreset from MonitorInfo
        /// </summary>
        /// <param name="info">MonitorInfo</param>
        /// <param name="cmd">CliCmd</param>
        /// <returns>CliStatusCode</returns>
        public static CliStatusCode WriteColorPreset(MonitorInfo info, CliCmd cmd)
        {
            CliStatusCode retCode = CliStatusCode.ExecuteFailure;
            if (info != null)
            {
                if (cmd.Params != null &&
                    cmd.Params.Count > 0)
                {
                    // All parameters are joined with spaces, so a preset name that contains spaces
                    // can be passed unquoted.
                    string param = string.Join(" ",cmd.Params);
                    // Example: the parameters ["Movie", "Mode"] are sent as the single preset
                    // "Movie Mode".
                    int monitoridnumTemp = MISCEX.GetMonitorIndex(info);
                    if (monitoridnumTemp >= 0)
                    {
                        retCode = cli.WriteColorPreset(monitoridnumTemp, param)  ? CliStatusCode.Success : CliStatusCode.ExecuteFailure;
                    }
                }
                else
                {
                    return CliStatusCode.InvalidParameter;
                }
            }
            return retCode;
        }

        /// <summary>
        /// Check the param of importsettings or exportsettings from CliCmd.
        /// </summary>
        /// <param name="cmd">CliCmd</param>
        /// <returns>CliStatusCode</returns>
        public static CliStatusCode CheckImportExportSettingsParam(CliCmd cmd)
        {
            // Only the path is validated here. No import or export runs in this method.
            if (cmd.Params != null &&
                cmd.Params.Count > 0)
            {
                // The parameters are joined with spaces into one path, and only its characters are
                // checked; whether the file exists is not checked.
                string filePath = string.Join(" ", cmd.Params);
                if (FileUtils.IsFilePathContainsInvalidChar(filePath) == false)
                {
                    return CliStatusCode.Success;
                }
                else
                {
                    return CliStatusCode.InvalidParameter;
                }
            }
            // Having no parameters is also reported as InvalidParameter.
            return CliStatusCode.InvalidParameter;
        }

        /// <summary>
        /// Read FirmwareVersion from MonitorInfo
        /// </summary>
        /// <param name="info">MonitorInfo</param>
        /// <param name="output">the result request</param>
        /// <returns>CliStatusCode</returns>
        public static CliStatusCode ReadFirmwareVersion(MonitorInfo info, out string output)
        {
            CliStatusCode retCode = CliStatusCode.ExecuteFailure;
            output = "";
            if (info != null)
            {
                int monitoridnumTemp = MISCEX.GetMonitorIndex(info);
                if (monitoridnumTemp >= 0)
                {
                    // The version comes back as the return value, and an empty string means
                    // failure.
                    output = cli.ReadFirmwareVersion(monitoridnumTemp);
                    retCode = string.IsNullOrEmpty(output)? CliStatusCode.ExecuteFailure : CliStatusCode.Success;
                }
            }
            return retCode;
        }

        /// <summary>
        /// Set Primary Monitor for sync by a clis command.
        /// </summary>
        /// <param name="info">MonitorInfo</param>
        /// <param name="cmd">CliCmd</param>
        /// <returns>CliStatusCode</returns>
        public static CliStatusCode PrimaryMonitorforSync(MonitorInfo info, CliCmd cmd)
        {
            CliStatusCode retCode = CliStatusCode.ExecuteFailure;
            if (info != null)
            {
                if (cmd.Params != null &&
                    cmd.Params.Count > 0)
                {
                    string state = cmd.GetNthParam(0);
                    bool isOn;
                    // Only "On" and "Off" are accepted. Any other word returns InvalidParameter
                    // before anything is changed.
                    if(state.IsEquals("On"))
                    {
                        isOn = true;
                    }
                    else if(state.IsEquals("Off"))
                    {                       
                        isOn = false;
                    }
                    else
                    {
                        return CliStatusCode.InvalidParameter;
                    }
                    // The static CLI helper works on the MonitorInfo directly, so no index lookup
                    // is made for this command.
                    retCode = CLI.SetPrimaryMonitorForSync(info, isOn) ? CliStatusCode.Success : CliStatusCode.ExecuteFailure;
                    // After the change, the current ambient light sensor value is sent to the WPF
                    // UI with code 102 so that it refreshes. This happens whether or not the write
                    // succeeded.
                    int Now = info.GetVCPValue(VcpTypes.AmbientLightSensor).Now;
                    ClassMessage.sendMessage2WPF(TargetJob.EventJob, 102, Now, info);
                }
                else
                {
                    return CliStatusCode.InvalidParameter;
                }
            }
            return retCode;
        }

        /// <summary>
        /// Auto Brightness Range Adjustment.
        /// </summary>
        /// <param name="info">MonitorInfo</param>
        /// <param name="cmd">CliCmd</param>
        /// <returns>CliStatusCode</returns>
        public static CliStatusCode AutoBrightnessRangeLevel(MonitorInfo info, CliCmd cmd)
        {
            CliStatusCode retCode = CliStatusCode.ExecuteFailure;
            if (info != null)
            {
                if (cmd.Params != null &&
                    cmd.Params.Count > 0)
                {
                    string level = cmd.GetNthParam(0);
                    ALSStructure.AutoBrightnessRange state;
                    if (level.IsEquals("Low"))
                    {
                        state = ALSStructure.AutoBrightnessRange.Low;
                    }
                    else if(level.IsEquals("Mid"))
                    {                       
                        // The command word "Mid" maps to the Med enum value.
                        state = ALSStructure.AutoBrightnessRange.Med;
                    }
                    else if (level.IsEquals("High"))
                    {
                        state = ALSStructure.AutoBrightnessRange.High;
                    }
                    else
                    {
                        return CliStatusCode.InvalidParameter;
                    }
                    // The range is applied through the static CLI helper, with false as its third
                    // argument.
                    retCode = CLI.SetAutoBrightnessRange(info, state, false) ? CliStatusCode.Success : CliStatusCode.ExecuteFailure;
                    // As in PrimaryMonitorforSync, the ambient light sensor value is then sent to
                    // the WPF UI with code 102, whether or not the change succeeded.
                    int Now = info.GetVCPValue(VcpTypes.AmbientLightSensor).Now;
                    ClassMessage.sendMessage2WPF(TargetJob.EventJob, 102, Now, info);
                }
                else
                {
                    return CliStatusCode.InvalidParameter;
                }
            }
            return retCode;
        }

        /// <summary>
        /// Read UsbCPrioritization.
        /// </summary>
        /// <param name="info">MonitorInfo</param>
        /// <param name="cmd">CliCmd</param>
        /// <param name="output">the result request</param>
        /// <returns>CliStatusCode</returns>
        public static CliStatusCode ReadUsbCPrioritization(MonitorInfo info, CliCmd cmd, out string output)
        {
            CliStatusCode retCode = CliStatusCode.ExecuteFailure;
            output = "";
            if (info != null)
            {
                // The helper fills output itself. The command's parameters are not read here.
                retCode = CLI.ReadUsbCPrioritization(info, out output) ? CliStatusCode.Success : CliStatusCode.ExecuteFailure;
            }
            return retCode;
        }

        /// <summary>
        /// Write UsbCPrioritization.
        /// </summary>
        /// <param name="info">MonitorInfo</param>
        /// <param name="cmd">CliCmd</param>
        /// <returns>CliStatusCode</returns>
        public static CliStatusCode WriteUsbCPrioritization(MonitorInfo info, CliCmd cmd)
        {
            CliStatusCode retCode = CliStatusCode.ExecuteFailure;
            if (info != null)
            {
                if (cmd.Params != null &&
                    cmd.Params.Count > 0)
                {
                    // Only the first parameter is passed, as text. Its allowed values are checked
                    // by the helper.
                    retCode = CLI.WriteUsbCPrioritization(info, cmd.GetNthParam(0)) ? CliStatusCode.Success : CliStatusCode.ExecuteFailure;
                }
                else
                {
                    return CliStatusCode.InvalidParameter;
                }
            }
            return retCode;
        }

        /// <summary>
        /// Writeing Speaker Mode.
        /// </summary>
        /// <param name="info">MonitorInfo</param>
        /// <param name="cmd">CliCmd</param>
        /// <returns>CliStatusCode</returns>
        public static CliStatusCode Speaker(MonitorInfo info, CliCmd cmd)
        {
            CliStatusCode retCode = CliStatusCode.ExecuteFailure;
            if (info != null)
            {
                if (cmd.Params != null &&
                    cmd.Params.Count > 0)
                {
                    // The whole parameter list is passed. Microphone, by contrast, passes only the
                    // first parameter.
                    retCode = CLI.SetSpeaker(info, cmd.Params) ? CliStatusCode.Success : CliStatusCode.ExecuteFailure;
                }
                else
                {
                    return CliStatusCode.InvalidParameter;
                }
            }
            return retCode;
        }

        /// <summary>
        /// Writeing Microphone Mode.
        /// </summary>
        /// <param name="info">MonitorInfo</param>
        /// <param name="cmd">CliCmd</param>
        /// <returns>CliStatusCode</returns>
        public static CliStatusCode Microphone(MonitorInfo info, CliCmd cmd)
        {
            CliStatusCode retCode = CliStatusCode.ExecuteFailure;
            if (info != null)
            {
                if (cmd.Params != null &&
                    cmd.Params.Count > 0)
                {
                    // Only the first parameter reaches CLI.SetMicrophone. Any others are ignored.
                    retCode = CLI.SetMicrophone(info, cmd.GetNthParam(0)) ? CliStatusCode.Success : CliStatusCode.ExecuteFailure;
                }
                else
                {
                    return CliStatusCode.InvalidParameter;
                }
            }
            return retCode;
        }

        /// <summary>
        /// Read AudioProfile.
        /// </summary>
        /// <param name="info">MonitorInfo</param>
        /// <param name="output">the result request</param>
        /// <returns>CliStatusCode</returns>
        public static CliStatusCode ReadAudioProfile(MonitorInfo info, out string output)
        {
            CliStatusCode retCode = CliStatusCode.ExecuteFailure;
            output = "";
            if (info != null)
            {
                // The profile text is filled by the static helper. A null monitor leaves it empty
                // and returns ExecuteFailure.
                retCode = CLI.ReadAudioProfiles(info, out output) ? CliStatusCode.Success : CliStatusCode.ExecuteFailure;
            }
            return retCode;
        }

        /// <summary>
        /// Write AudioProfile.
        /// </summary>
        /// <param name="info">MonitorInfo</param>
        /// <param name="cmd">CliCmd</param>
        /// <returns>CliStatusCode</returns>
        public static CliStatusCode WriteAudioProfile(MonitorInfo info, CliCmd cmd)
        {
            CliStatusCode retCode = CliStatusCode.ExecuteFailure;
            if (info != null)
            {
                if (cmd.Params != null &&
                    cmd.Params.Count > 0)
                {
                    // Only the first parameter is passed on as the profile.
                    retCode = CLI.WriteAudioProfiles(info, cmd.GetNthParam(0)) ? CliStatusCode.Success : CliStatusCode.ExecuteFailure;
                }
                else
                {
                    return CliStatusCode.InvalidParameter;
                }
            }
            return retCode;
        }

        public static CliStatusCode ReadDisplayMode(MonitorInfo info, out string output)
        {
            CliStatusCode retCode = CliStatusCode.ExecuteFailure;
            output = "";
            if (info != null)
            {
                int monitoridnumTemp = MISCEX.GetMonitorIndex(info);
                if (monitoridnumTemp >= 0)
                {
                    // A new DISPLAY_MODE starts with default values, and cli.ReadDisplayMode fills
                    // it by reference.
                    DISPLAY_MODE displayMode = new DISPLAY_MODE();
                    cli.ReadDisplayMode(monitoridnumTemp, ref displayMode);
                    // The fields are joined in the order width, height, bit, freq and orientation,
                    // for example "1920,1080,32,60,0".
                    output = displayMode.width.ToString() + "," + displayMode.height.ToString() + "," +
                         displayMode.bit.ToString() + "," + displayMode.freq.ToString() + "," + displayMode.orientation.ToString();
                    // Success is returned whenever the index resolves. The result of the read is
                    // not checked.
                    retCode = CliStatusCode.Success;
                }
            }
            return retCode;
        }

        public static CliStatusCode WriteOptimalResolution(MonitorInfo info)
        {
            CliStatusCode retCode = CliStatusCode.ExecuteFailure;
            if (info != null)
            {
                int monitoridnumTemp = MISCEX.GetMonitorIndex(info);
                if (monitoridnumTemp >= 0)
                {
                    // Success is returned after the call whenever the monitor index resolves.
                    cli.WriteOptimalResolution(monitoridnumTemp);
                    retCode = CliStatusCode.Success;
                }
            }
            return retCode;
        }

        public static CliStatusCode ReadOrientation(MonitorInfo info, out string output)
        {
            CliStatusCode retCode = CliStatusCode.ExecuteFailure;
            output = "";
            if (info != null)
            {
                int monitoridnumTemp = MISCEX.GetMonitorIndex(info);
                if (monitoridnumTemp >= 0)
                {
                    int val = 0;
                    // The orientation value comes back by reference and is printed as a decimal
                    // number. Success does not depend on the read.
                    cli.readorientation(monitoridnumTemp, ref val);
                    output = val.ToString();
                    retCode = CliStatusCode.Success;
                }
            }
            return retCode;
        }
        
        public static CliStatusCode Rotate(MonitorInfo info, CliCmd cmd)
        {
            CliStatusCode retCode = CliStatusCode.ExecuteFailure;
            if (info != null)
            {
                if (cmd.Params != null &&
                    cmd.Params.Count > 0)
                {
                    int monitoridnumTemp = MISCEX.GetMonitorIndex(info);
                    if (monitoridnumTemp >= 0)
                    {
                        int turnstate = 0;
                        // Only 0, 90, 180 and 270 degrees are accepted. A non-numeric angle leaves
                        // the result as ExecuteFailure, not InvalidParameter.
                        if (int.TryParse(cmd.GetNthParam(0), out turnstate))
                        {
                            int Orientation = 0;
                            // Example: "90" maps to DMDO_90, while "45" or "-90" reach the default
                            // case and return InvalidParameter.
                            switch (turnstate)
                            {
                                case 0:
                                    Orientation = (int)WIN32API.WIN32RES.DISPLAY_DEVICE_ORIENTATION.DMDO_DEFAULT;                          
                                    break;
                                case 90:
                                    Orientation = (int)WIN32API.WIN32RES.DISPLAY_DEVICE_ORIENTATION.DMDO_90;
                                    break;
                                case 180:
                                    Orientation = (int)WIN32API.WIN32RES.DISPLAY_DEVICE_ORIENTATION.DMDO_180;
                                    break;
                                case 270:
                                    Orientation = (int)WIN32API.WIN32RES.DISPLAY_DEVICE_ORIENTATION.DMDO_270;
                                    break;
                                default:
                                    return CliStatusCode.InvalidParameter;
                            }
                            // The list comes from the controller singleton and is null when the
                            // controller is missing.
                            var monitors = ClassMonitorControllerBase.GetInstance()?.MonitorInfos;
                            // The full monitor list is passed along with the index, because
                            // rotation is applied in the context of every monitor.
                            retCode = CliCmdHandler.cli.Rotate(monitors,monitoridnumTemp,Orientation) ? CliStatusCode.Success : CliStatusCode.ExecuteFailure;
                        }
                    }
                }
                else
                {
                    retCode = CliStatusCode.InvalidParameter;
                }
            }
            return retCode;
        }

        public static CliStatusCode WriteEALayout(MonitorInfo info, CliCmd cmd)
        {
            CliStatusCode retCode = CliStatusCode.ExecuteFailure;
            if (info != null)
            {
                if (cmd.Params != null &&
                    cmd.Params.Count > 0)
                {
                    int monitoridnumTemp = MISCEX.GetMonitorIndex(info);
                    if (monitoridnumTemp >= 0)
                    {
                        int inputValue;
                        // The layout must be a decimal integer. A non-numeric value gives
                        // InvalidParameter.
                        if (int.TryParse(cmd.GetNthParam(0), out inputValue))
                        {
                            if (cli.WriteEALayout(monitoridnumTemp, inputValue))
                            {
                                // After a successful layout write, a KeyShortCut job that carries
                                // the pattern and the index is sent to the handler. A job 37
                                // message then goes over app-to-app communication.
                                CommunityDataStruct SendData = new CommunityDataStruct();                         
                                // The pattern, a command-mode flag and the monitor index go into
                                // the job data under fixed keys.
                                SendData.AddVal("ClickPattern", inputValue);
                                SendData.AddVal("CmdMode", true);
                                SendData.AddVal("MonitorIndex", monitoridnumTemp);
 
                                // DataPackage stores the KeyShortCut target under "Job" in the
                                // struct's Value dictionary.
                                DataPackage("Job", DorreTia.Communication.TargetJob.KeyShortCut, ref SendData);
    
                                // The reply from Send is not used. A failed request is only logged
                                // inside Send.
                                Send(SendData);

                                CommunityDataStruct SendMessage = new CommunityDataStruct();
                                SendMessage.AddVal("Job", (byte)37);
                                DorreTia.Communication.ClassApp2AppCommunication.GetInstance().Send(SendMessage);
                                retCode = CliStatusCode.Success;
                            }
                            else
                            {
                                retCode = CliStatusCode.ExecuteFailure;
                            }
                        }
                        else
                        {
                            retCode = CliStatusCode.InvalidParameter;
                        }
                    }
                }
                else
                {
                    retCode = CliStatusCode.InvalidParameter;
                }
            }
            return retCode;
        }

        /// <summary>
        /// The job is added to a Dictionary inside Value. Adding a key that already exists throws.
        /// </summary>
        static private void DataPackage(string key, object val, ref CommunityDataStruct SendData)
        {
            // A struct whose Value is still null gets a new dictionary first, so the Add below has
            // a dictionary to use.
            if (SendData.Value == null)
            {
                SendData.Value = new Dictionary<string, object>();
            }

            SendData.Value.Add(key, val);
        }

        /// <summary>
        /// Exceptions are logged and an empty struct is returned, so callers never see a send
        /// failure.
        /// </summary>
        static private CommunityDataStruct Send(CommunityDataStruct SendData)
        {
            // DataGet starts as an empty struct, and that is what the caller gets back when the
            // request throws.
            CommunityDataStruct DataGet = new CommunityDataStruct();

            try
            {
                // The request is handed to the DDMHandler singleton, and its reply is returned as
                // it is.
                DataGet = DDMHandler.GetInstance().SendRequest2DLL(SendData);
                return DataGet;
            }
            catch (Exception e)
            {
                Logger.LogLine(LogLevel.ERROR, string.Format("{0} {1} Send Exception:{2}"
                                , TAG
                                , MethodBase.GetCurrentMethod().Name
                                , e.Message));
                return DataGet;
            }
        }

        public static CliStatusCode DebugWrite(MonitorInfo info, CliCmd cmd)
        {
            CliStatusCode retCode = CliStatusCode.ExecuteFailure;
            if (info != null)
            {
                // At least two parameters are needed, the address and then the value. Any after
                // the second are ignored.
                if (cmd.Params != null &&
                    cmd.Params.Count >= 2)
                {
                    int monitoridnumTemp = MISCEX.GetMonitorIndex(info);
                    if (monitoridnumTemp >= 0)
                    {
  
                        int address = 0;    //Control
                        int value = 0;      //Value

                        try
                        {
                            // Both values are parsed as hex; a "0x" prefix is accepted by
                            // Convert.ToInt32 with base 16. Any parse failure is reported as an
                            // invalid parameter, and nothing is written.
                            address = Convert.ToInt32(cmd.GetNthParam(0), 16);
                            value = Convert.ToInt32(cmd.GetNthParam(1), 16);
                        }
                        catch (Exception ex)
                        {
                            Logger.LogLine(LogLevel.ERROR, string.Format("{0} {1} Convert.ToInt32 exception, e = {2}"
                                            , TAG
                                            , MethodBase.GetCurrentMethod().Name
                                            , ex.Message));
                            return CliStatusCode.InvalidParameter;
                        }
          
                        // cli.DebugWrite's outcome is not checked, so Success means both values
                        // parsed and the monitor was found.
                        cli.DebugWrite(monitoridnumTemp, address, value);                     
                        retCode = CliStatusCode.Success;
 
                    }
                }
                else
                {
                    retCode = CliStatusCode.InvalidParameter;
                }
            }
            return retCode;
        }

        public static CliStatusCode DebugRead(MonitorInfo info, CliCmd cmd, out string output)
        {
            CliStatusCode retCode = CliStatusCode.ExecuteFailure;
            output = "";
            if (info != null)
            {
                if (cmd.Params != null &&
                    cmd.Params.Count > 0)
                {
                    // The number of parameters decides which form of the read is used.
                    int para = cmd.Params.Count;
                    int monitoridnumTemp = MISCEX.GetMonitorIndex(info);
                    if (monitoridnumTemp >= 0)
                    {
                        switch (para)
                        {
                            case 1 :
                                // One parameter is a hex register address, and the value is
                                // returned only as output.
                                retCode = DebugRead1Param(monitoridnumTemp, cmd.GetNthParam(0), out output);
               
                                break;

                            case 2 :
                                // An F3 first parameter means a two-part address read through the
                                // capability string. Any other first parameter is a plain register
                                // read, with the second parameter used as the output file.
                                if (cmd.GetNthParam(0).IsEquals("F3"))
                                {
                                    retCode = DebugRead2Param(info, cmd.GetNthParam(0), cmd.GetNthParam(1), out output);
                                }
                                else
                                {
                                    retCode = DebugRead1Param(monitoridnumTemp, cmd.GetNthParam(0), out output);
                                    // The value is written to the file named by the second
                                    // parameter. The status comes only from the read, not from the
                                    // file write.
                                    cli.CreateFileAndWrite(cmd.GetNthParam(1),output);
                                }
                                break;

                            // Three parameters are accepted only in the F3 form. The third is then
                            // the output file.
                            case 3 :
                                if (cmd.GetNthParam(0).IsEquals("F3"))
                                {
                                    retCode = DebugRead2Param(info, cmd.GetNthParam(0), cmd.GetNthParam(1), out output);
                                    cli.CreateFileAndWrite(cmd.GetNthParam(2),output);
                                }
                                else
                                {
                                    retCode = CliStatusCode.InvalidParameter;
                                }
                                break;

                            default :
                                // Four or more parameters are rejected.
                                retCode = CliStatusCode.InvalidParameter;

                                break;
                        }

                    }
                }
                else
                {
                    return CliStatusCode.InvalidParameter;
                }
            }
            return retCode;
        }

        private static CliStatusCode DebugRead1Param(int monitorIndex, string sAddr, out string output)
        {
            CliStatusCode retCode = CliStatusCode.ExecuteFailure;
            output = "";

            int addr;
            try
            {
                // Example: "FF" gives 255 and "0x1F" gives 31, while "G1" throws and is reported
                // as InvalidParameter.
                addr = Convert.ToInt32(sAddr, 16);
            }
            catch (Exception ex)
            {
                Logger.LogLine(LogLevel.ERROR, string.Format("{0} {1} Convert.ToInt32 exception, e = {2}"
                                , TAG
                                , MethodBase.GetCurrentMethod().Name
                                , ex.Message));
                return CliStatusCode.InvalidParameter;
            }
            int value = 0;
            // The read's own result is not checked. value stays 0 unless cli.DebugRead sets it.
            cli.DebugRead(monitorIndex, addr, ref value);
            // The value is printed as eight uppercase hex digits, zero-padded. For example, 255
            // becomes "000000FF".
            output = value.ToString("X8");
            retCode = CliStatusCode.Success;      
            return retCode;
        }

        private static CliStatusCode DebugRead2Param(MonitorInfo info, string sAddr1,string sAddr2, out string output)
        {
            CliStatusCode retCode = CliStatusCode.ExecuteFailure;
            output = "";

            // The two hex parameters are joined as text before parsing. For example, "F3" and "10"
            // become 0xF310.
            string addr = sAddr1 + sAddr2;
            int inputAddr;
            try
            {
                // "F3" joined with "10" parses to 62224. If the second part is not hex, such as
                // "ZZ", parsing throws and the result is InvalidParameter.
                inputAddr = Convert.ToInt32(addr, 16);
            }
            catch (Exception ex)
            {
                Logger.LogLine(LogLevel.ERROR, string.Format("{0} {1} Convert.ToInt32 exception, e = {2}"
                                , TAG
                                , MethodBase.GetCurrentMethod().Name
                                , ex.Message));
                return CliStatusCode.InvalidParameter;
            }

            // The address is written through the debug VCP. The value is then read back from the
            // capability string the monitor reports after the write, so the 500 ms pause must come
            // between the two steps.
            CLI.SetVCP(info, VcpTypes.LCDIfDebug, inputAddr);

            System.Threading.Thread.Sleep(500);
            string capabilityStr = "";
            try
            {
                // The capability string is read after the pause. Any exception here gives
                // ExecuteFailure with empty output.
                capabilityStr = MISCLibrary.GetCapabilityString(info);
            }
            catch (Exception ex)
            {
                Logger.LogLine(LogLevel.ERROR, string.Format("{0} {1} getCapabilityString exception, e = {2}"
                                , TAG
                                , MethodBase.GetCurrentMethod().Name
                                , ex.Message));
                return CliStatusCode.ExecuteFailure;
            }

            // The address text and the whole capability string are logged at ERROR level.
            Logger.LogLine(LogLevel.ERROR, string.Format("{0} {1}, addr={2}, cap={3}"
                            , TAG
                            , MethodBase.GetCurrentMethod().Name
                            , addr
                            , capabilityStr));

            // A null or empty capability string means there is nothing to search, so
            // ExecuteFailure is returned.
            if (capabilityStr == null || capabilityStr.Length == 0)
            {
                return CliStatusCode.ExecuteFailure;
            }
            // Spaces before '(' are removed after "DEBUG" and "FW", so "DEBUG (" matches the
            // search for "DEBUG(".
            capabilityStr = capabilityStr.ToUpper().Replace("G (", "G(").Replace("W (", "W(");

            // DEBUG( is tried first and FW( is the fallback. headLength is the length of the tag,
            // including the '(', that precedes the value.
            int headLength = 6; //DEBUG()
            // The search is ordinal on the upper-cased string, so "debug(" in the reply matches
            // too.
            int index = capabilityStr.IndexOf("DEBUG(", StringComparison.Ordinal);
            if (index == -1)
            {
                headLength = 3; //FW()
                // When no DEBUG( tag is present, the value is taken from an FW( tag, whose head is
                // three characters.
                index = capabilityStr.IndexOf("FW(", StringComparison.Ordinal);
            }
            if (index >= 0)
            {
                // closeBracket is measured from the tag start. Subtracting headLength gives the
                // length of the text inside the brackets: for "FW(1A2B)", index+3 with length
                // 7-3=4 gives "1A2B".
                int closeBracket = capabilityStr.Substring(index).IndexOf(")", StringComparison.Ordinal);
                // Example: in "DEBUG(0042)", headLength is 6 and the ')' is 10 characters after
                // the 'D', so the length is 10 - 6 = 4 and "0042" is returned.
                string regValue = capabilityStr.Substring(index + headLength, closeBracket - headLength);
                output = regValue;
                retCode = CliStatusCode.Success;
            }
            else
            {
                retCode = CliStatusCode.ExecuteFailure;
            }

            return retCode;
        }

        public static CliStatusCode TestMode(CliCmd cmd)
        {
            CliStatusCode retCode = CliStatusCode.ExecuteFailure;
            bool testmodeOn = false;
            if (cmd.Params != null &&
                    cmd.Params.Count > 0)
            {
                // The state word is checked before anything changes. An unknown word returns
                // InvalidParameter with the mode unchanged.
                string state = cmd.GetNthParam(0);
                if (state.IsEquals("On"))
                {
                    testmodeOn = true;
                }
                else if (state.IsEquals("Off"))
                {
                    testmodeOn = false;
                }
                else
                {
                    return CliStatusCode.InvalidParameter;
                }
                // The mode is stored straight into the shared controller configuration, so Success
                // is reported once the word is valid.
                SetTestMode(testmodeOn);
                retCode = CliStatusCode.Success;
            }
            else
            {
                retCode = CliStatusCode.InvalidParameter;
            }
            return retCode;
        }

        static void SetTestMode(bool bOn)
        {
            // The flag lives on the controller singleton's ddmConfig, so every reader of that
            // config sees the new value. GetInstance is not null-checked here.
            ClassMonitorControllerBase.GetInstance().ddmConfig.bTestMode = bOn;
        }

        public static CliStatusCode USBPassthrough(CliCmd cmd)
        {
            CliStatusCode retCode = CliStatusCode.ExecuteFailure;
            if (cmd.Params != null &&
                cmd.Params.Count > 0)
            {
                bool usbpassthrough;
                string state = cmd.GetNthParam(0);
                if (state.IsEquals("On"))
                {
                    usbpassthrough = true;
                }
                else if (state.IsEquals("Off"))
                {
                    usbpassthrough = false;
                }
                else
                {
                    return CliStatusCode.InvalidParameter;
                }
                // This is a static flag on ClassVcpEngine, so the change applies to later VCP work
                // in the whole process.
                ClassVcpEngine.isUSBPassthroughFirst = usbpassthrough;
                retCode = CliStatusCode.Success;
            }
            else
            {
                retCode = CliStatusCode.InvalidParameter;
            }
            return retCode;
        }

        public static CliStatusCode Writeloglevel(CliCmd cmd)
        {
            CliStatusCode retCode = CliStatusCode.ExecuteFailure;
            if (cmd.Params != null &&
                cmd.Params.Count > 0)
            {
                string loglevel = cmd.GetNthParam(0);              
                // Debug maps to DEBUG, Release to INFO and Official to ERROR. The same level is
                // applied to both the main logger and the telemetry logger.
                if (loglevel.IsEquals("Debug"))
                {
                    DorreTia.Logger.SetLogLevel(DorreTia.LogLevel.DEBUG);
                    DorreTia.TelemetryLogger.SetLogLevel(DorreTia.LogLevel.DEBUG);
                }
                else if (loglevel.IsEquals("Release"))
                {
                    DorreTia.Logger.SetLogLevel(DorreTia.LogLevel.INFO);
                    DorreTia.TelemetryLogger.SetLogLevel(DorreTia.LogLevel.INFO);
                }
                else if (loglevel.IsEquals("Official"))
                {
                    DorreTia.Logger.SetLogLevel(DorreTia.LogLevel.ERROR);
                    DorreTia.TelemetryLogger.SetLogLevel(DorreTia.LogLevel.ERROR);
                }
                else
                {
                    return CliStatusCode.InvalidParameter;
                }                
                retCode = CliStatusCode.Success;
            }
            else
            {
                retCode = CliStatusCode.InvalidParameter;
            }
            return retCode;
        }
        public static CliStatusCode NoUpdate(CliCmd cmd)
        {
            CliStatusCode retCode;
            if (cmd.Params != null &&
                cmd.Params.Count > 0)
            {
                bool val;

                // The personalize setting is read each time the command runs, so a policy change
                // applies to the next call.
                var personalizeSetting = ClassPersonalizeSetting.GetInstance().GetPersonalizeSetting();
                // When the policy blocks user updates, the request is rejected before any state is
                // touched, and the lock message is printed instead of a status.
                if (personalizeSetting.isBlockUserUpdate())
                {
                    retCode = CliStatusCode.ExecuteFailure;
                    // This prints "<command> = Invalid.Feature is locked" and returns
                    // ExecuteFailure without touching any state.
                    CliCmdHandler.OutputStatus(cmd, $"Invalid.Feature is locked");
                }
                else // Feature is unlocked
                {
                    string state = cmd.GetNthParam(0);
                    if (state.IsEquals("On"))
                    {
                        val = true;
                    }
                    else if (state.IsEquals("Off"))
                    {
                        val = false;
                    }
                    else
                    {
                        // An unknown state word returns InvalidParameter without printing a
                        // status, unlike the other failure paths in this method.
                        return CliStatusCode.InvalidParameter;
                    }
                    // Turning NoUpdate off (updates allowed) first enables network access so that
                    // updates can run.
                    if (val == false)
                        NetworkAccessHandler.SetNetworkEnable();

                    CommunityDataStruct SendData = new CommunityDataStruct();
                    // The DLL-side request carries the job as a byte, "Enable" as the inverse of
                    // the NoUpdate state, and "Now" as false.
                    SendData.AddVal("Job", (byte)(DorreTia.Communication.TargetJob.GWUpdateManually));
                    // Enable is the inverse of NoUpdate: NoUpdate On means updates are disabled.
                    SendData.AddVal("Enable", !val);
                    SendData.AddVal("Now", false);
                    // Send catches its own errors, so a failed request does not stop the steps
                    // below.
                    Send(SendData);

                    CommunityDataStruct DataTemp = new CommunityDataStruct();
                    // The app-to-app message carries the job enum value itself, not cast to byte,
                    // and only the Enable flag.
                    DataTemp.AddVal("Job", DorreTia.Communication.TargetJob.GWUpdateManually);
                    DataTemp.AddVal("Enable", !val);
                    DorreTia.Communication.ClassApp2AppCommunication.GetInstance().Send(DataTemp);

                    // CLI.Noupdate's result picks between Success and Failed. Both messages above
                    // have already been sent by then.
                    retCode = CLI.Noupdate(val) ? CliStatusCode.Success : CliStatusCode.Failed;
                    // This handler prints its own status. Callers must not print it again.
                    OutputStatus(cmd, retCode);
                }
                
            }
            else
            {
                retCode = CliStatusCode.InvalidParameter;
                // With no parameters the status is printed here too, so every path except an
                // unknown state word prints a line.
                OutputStatus(cmd, retCode);
            }
            return retCode;
        }

        public static CliStatusCode Telemetry(CliCmd cmdIn)
        {
            CliStatusCode retCode;
            CliCmd cmd;
            // An alias command name is mapped back to its normal name, so the printed status shows
            // the canonical command.
            if (!cmdIn.RevertAnotherCmdName2NormalName(out cmd)) return CliStatusCode.InvalidCommand;
            if (cmd.Params != null &&
                cmd.Params.Count > 0)
            {
                TelemetryHandler tele_handler;
                // The handler singleton may be null, and so may its TelemetryHandler. Both are
                // checked before use.
                DDMHandler ddmHanlder = DDMHandler.GetInstance();
                tele_handler = ddmHanlder?.TelemetryHandler;

                // When either is missing, Failed is printed and returned before any state word is
                // read.
                if (ddmHanlder == null || tele_handler == null)
                {
                    retCode = CliStatusCode.Failed;
                    OutputStatus(cmd, retCode);
                    return retCode;
                }

                // Four words are accepted: Off, On, Disable and Enable. Only Off and On check the
                // lock.
                string state = cmd.GetNthParam(0);
                if (state.IsEquals("Off"))
                {
                    // On and Off are refused while telemetry is locked. Disable and Enable below
                    // set that lock and work regardless of it.
                    if (tele_handler.GetIsTelemetryDisable())
                    {
                        retCode = CliStatusCode.ExecuteFailure;
                        OutputStatus(cmd, $"Invalid.Feature is locked");
                    }    
                    else // Feature is unlocked
                    {                   
                        // TelemetryOff runs with true, and Success is printed right away.
                        tele_handler.TelemetryOff(true);
                        retCode = CliStatusCode.Success;
                        OutputStatus(cmd, retCode);
                    }           
                }
                else if (state.IsEquals("On"))
                {                
                    // Network access is enabled before the lock check, so it stays on even when
                    // the request is then refused.
                    NetworkAccessHandler.SetNetworkEnable();
                    if (tele_handler.GetIsTelemetryDisable())
                    {
                        retCode = CliStatusCode.ExecuteFailure;
                        OutputStatus(cmd, $"Invalid.Feature is locked");
                    }
                    else // Feature is unlocked
                    {
                        // TelemetryOn runs with true once the lock check passes.
                        tele_handler.TelemetryOn(true);
                        retCode = CliStatusCode.Success;
                        OutputStatus(cmd, retCode);
                    }        
                }
                else if (state.IsEquals("Disable"))
                {
                    // Disable sets the lock through TelemetryDisable. After that, On and Off are
                    // refused until Enable is run.
                    tele_handler.TelemetryDisable();
                    retCode = CliStatusCode.Success;
                    OutputStatus(cmd, retCode);
                }
                else if (state.IsEquals("Enable"))
                {
                    // Enable clears the lock through TelemetryEnable. It is reported as Success
                    // without any further check.
                    tele_handler.TelemetryEnable();
                    retCode = CliStatusCode.Success;
                    OutputStatus(cmd, retCode);
                }
                else
                {
                    // An unknown word prints InvalidParameter before returning.
                    retCode = CliStatusCode.InvalidParameter;
                    OutputStatus(cmd, retCode);
                    return retCode;
                }        
            }
            else
            {
                // With no parameters, InvalidParameter is printed and returned.
                retCode = CliStatusCode.InvalidParameter;
                OutputStatus(cmd, retCode);
            }
            return retCode;
        }        

        public static CliStatusCode ScreenNotification(CliCmd cmd)
        {
            // With no parameters, this command returns ExecuteFailure rather than
            // InvalidParameter.
            CliStatusCode retCode = CliStatusCode.ExecuteFailure;
            if (cmd.Params != null &&
                cmd.Params.Count > 0)
            {
                bool val;
                string state = cmd.GetNthParam(0);
                if (state.IsEquals("On"))
                {
                    val = true;
                }
                else if (state.IsEquals("Off"))
                {
                    val = false;
                }
                else
                {
                    return CliStatusCode.InvalidParameter;
                }
                CommunityDataStruct SendData = new CommunityDataStruct();
                // A CredentialInterrupt job names the command and carries the requested state as
                // "Result".
                SendData.AddVal("Job", DorreTia.Communication.TargetJob.CredentialInterrupt);
                SendData.AddVal("Command", "ScreenNotification");
                SendData.AddVal("Result", val);
                DorreTia.Communication.ClassApp2AppCommunication.GetInstance().Send(SendData);
                // The message has already been sent before CLI.ScreenNotification runs, so it goes
                // out even when the change fails.
                retCode = CLI.ScreenNotification(val) ? CliStatusCode.Success : CliStatusCode.ExecuteFailure;
            }
            return retCode;
        }
        public static CliStatusCode LockRotate(CliCmd cmd)
        {
            CliStatusCode retCode = CliStatusCode.ExecuteFailure;
            if (cmd.Params != null &&
                cmd.Params.Count > 0)
            {
                bool val;
                string state = cmd.GetNthParam(0);
                if (state.IsEquals("On"))
                {
                    val = true;
                }
                else if (state.IsEquals("Off"))
                {
                    val = false;
                }
                else
                {
                    return CliStatusCode.InvalidParameter;
                }
                // CLI.LockRotate's boolean decides the status. With no parameters the result stays
                // ExecuteFailure.
                retCode = CLI.LockRotate(val) ? CliStatusCode.Success : CliStatusCode.ExecuteFailure;
            }
            return retCode;
        }

        public static CliStatusCode AutoStartup(CliCmd cmd)
        {
            CliStatusCode retCode = CliStatusCode.ExecuteFailure;
            if (cmd.Params != null &&
                cmd.Params.Count > 0)
            {
                bool val;
                string state = cmd.GetNthParam(0);
                if (state.IsEquals("On"))
                {
                    val = true;
                }
                else if (state.IsEquals("Off"))
                {
                    val = false;
                }
                else
                {
                    return CliStatusCode.InvalidParameter;
                }
                CommunityDataStruct SendData = new CommunityDataStruct();
                SendData.AddVal("Job", DorreTia.Communication.TargetJob.CredentialInterrupt);
                SendData.AddVal("Command", "AutoStartup");
                SendData.AddVal("Result", val);
                // The message has the same shape as in ScreenNotification, with "AutoStartup" as
                // the command name.
                DorreTia.Communication.ClassApp2AppCommunication.GetInstance().Send(SendData);
                retCode = CLI.AutoStartup(val) ? CliStatusCode.Success : CliStatusCode.ExecuteFailure;
            }
            return retCode;
        }

        public static CliStatusCode PowerNap(MonitorInfo info, CliCmd cmd)
        {
            CliStatusCode retCode = CliStatusCode.ExecuteFailure;
            if (info != null)
            {
                if (cmd.Params != null &&
                    cmd.Params.Count > 0)
                {
                    int monitoridnumTemp = MISCEX.GetMonitorIndex(info);
                    if (monitoridnumTemp >= 0)
                    {
                        string state = cmd.GetNthParam(0);
                        // Exactly three states are accepted. Any other word returns
                        // InvalidParameter before CLI.PowerNap is called.
                        if (state.IsEquals("Off")||state.IsEquals("ReduceBrightness")||state.IsEquals("Sleep"))
                        {
                            // The state is passed with the spelling the user typed, together with
                            // the resolved monitor index.
                            retCode = CLI.PowerNap(monitoridnumTemp,state) ? CliStatusCode.Success : CliStatusCode.ExecuteFailure;
                        }
                        else
                        {
                            return CliStatusCode.InvalidParameter;
                        }
                    }
                }
                else
                {
                    return CliStatusCode.InvalidParameter;
                }
            }
            return retCode;
        }

        public static CliStatusCode WriteAppLanguage(CliCmd cmd)
        {
            CliStatusCode retCode = CliStatusCode.Failed;

            return retCode;
        }

        /// <summary>
        /// Query and set update locked / unlock state
        /// </summary>
        /// <param name="bIsOn">true = Lock, false = Unlock</param>
        /// <returns>CliStatusCode</returns>
        public static CliStatusCode Lockupdate(bool bIsOn)
        {
            CliStatusCode retCode;
            // true asks CLI.Lockupdate to lock and false to unlock. A false return becomes Failed,
            // not ExecuteFailure.
            retCode = CLI.Lockupdate(bIsOn) ? CliStatusCode.Success : CliStatusCode.Failed;
            // The WPF UI is told with a LockUpdate message with zero values after the change,
            // whatever its result.
            ClassMessage.sendMessage2WPF(DorreTia.Communication.TargetJob.LockUpdate, 0, 0, null);
            return retCode;
        }

        public static CliStatusCode WriteImportPermission(CliCmd cmd)
        {
            CliStatusCode retCode;
            if (cmd.Params != null &&
                cmd.Params.Count > 0)
            {
                bool val;
                string state = cmd.GetNthParam(0);
                if (state.IsEquals("On"))
                {
                    val = true;
                }
                else if (state.IsEquals("Off"))
                {
                    val = false;
                }
                else
                {
                    return CliStatusCode.InvalidParameter;
                }
                // The result of DDMUserSettings.setImportPermission decides between Success and
                // ExecuteFailure.
                retCode = DDMUserSettings.setImportPermission(val) ? CliStatusCode.Success : CliStatusCode.ExecuteFailure;
            }
            else
            {
                retCode = CliStatusCode.InvalidParameter;
            }
            return retCode;
        }

        public static CliStatusCode NetworkKVM(CliCmd cmd)
        {
            CliStatusCode retCode;
            if (cmd.Params != null &&
                cmd.Params.Count > 0)
            {
                string state = cmd.GetNthParam(0);
                // "On" and "Enable" are the same request. "Off" and "Disable" change nothing and
                // report Success.
                if (state.IsEquals("On") || state.IsEquals("Enable"))
                {
                    // Both accepted words call SetNetworkKVMOn with true.
                    retCode = SKvmCliCmdHelper.SetNetworkKVMOn(true) ? CliStatusCode.Success : CliStatusCode.ExecuteFailure;
                }
                else if (state.IsEquals("Off") || state.IsEquals("Disable"))
                {
                    retCode = CliStatusCode.Success;
                }
                else
                {
                    return CliStatusCode.InvalidParameter;
                }
            }
            else
            {
                retCode = CliStatusCode.InvalidParameter;
            }
            return retCode;
        }

        public static CliStatusCode NetworkKVMAutoConnect(CliCmd cmd)
        {
            CliStatusCode retCode;
            if (cmd.Params != null &&
                cmd.Params.Count > 0)
            {
                string state = cmd.GetNthParam(0);
                // Only On, Off and Disabled pass validation. The setting is then passed on
                // lower-cased.
                if (state.IsEquals("On") || state.IsEquals("Off") || state.IsEquals("Disabled"))
                {
                   
                }
                else
                {
                    return CliStatusCode.InvalidParameter;
                }
                // Example: "Off" is passed as "off" and "Disabled" as "disabled".
                retCode = SKvmCliCmdHelper.SetNetworkKVMAutoConnect(state.ToLower()) ? CliStatusCode.Success : CliStatusCode.ExecuteFailure;
            }
            else
            {
                retCode = CliStatusCode.InvalidParameter;
            }
            return retCode;
        }

        public static CliStatusCode NetworkKVMContentTransfer(CliCmd cmd)
        {
            CliStatusCode retCode;
            if (cmd.Params != null &&
                cmd.Params.Count > 0)
            {
                string state = cmd.GetNthParam(0);
                if (state.IsEquals("On") || state.IsEquals("Off") || state.IsEquals("Disabled"))
                {

                }
                else
                {
                    return CliStatusCode.InvalidParameter;
                }
                // Validation and lower-casing are the same as for the auto-connect setting, for
                // example "On" becomes "on".
                retCode = SKvmCliCmdHelper.SetNetworkKVMContentTransfer(state.ToLower()) ? CliStatusCode.Success : CliStatusCode.ExecuteFailure;
            }
            else
            {
                retCode = CliStatusCode.InvalidParameter;
            }
            return retCode;
        }

        public static CliStatusCode NetworkKVMIncomingPort(CliCmd cmd)
        {
            CliStatusCode retCode;
            if (cmd.Params != null &&
                cmd.Params.Count > 0)
            {
                string param = cmd.GetNthParam(0);
                int val;
                // A port must be an integer from 1024 to 49151, the registered-port range, which
                // excludes well-known and dynamic ports.
                if (int.TryParse(param, out val) && val >= 1024 && val <= 49151)
                {
                    // The new value and the three current ports are logged before the change. The
                    // matching line after the call shows them again afterwards.
                    Logger.LogLine(LogLevel.ERROR, "[CLI NetworkKVMIncomingPort] " + val.ToString() + ": " + DDMNetworkAppSettings.AppNetworkKVMPort + ": " + DDMNetworkAppSettings.AppNetworkKVMOutgoingPort + ": " + DDMNetworkAppSettings.AppContentTransferPort);
                    // The original text is passed, not the parsed number. "08080" passes TryParse
                    // as 8080 and is handed on as "08080".
                    retCode = SKvmCliCmdHelper.setAppNetworkKVMPort(param) ? CliStatusCode.Success : CliStatusCode.ExecuteFailure;
                    Logger.LogLine(LogLevel.ERROR, "[-CLI NetworkKVMIncomingPort] " + val.ToString() + ": " + DDMNetworkAppSettings.AppNetworkKVMPort + ": " + DDMNetworkAppSettings.AppNetworkKVMOutgoingPort + ": " + DDMNetworkAppSettings.AppContentTransferPort);
                }
                else
                {
                    retCode = CliStatusCode.InvalidParameter;
                }
            }
            else
            {
                retCode = CliStatusCode.InvalidParameter;
            }
            return retCode;
        }

        public static CliStatusCode NetworkKVMOutgoingPort(CliCmd cmd)
        {
            CliStatusCode retCode;
            if (cmd.Params != null &&
                cmd.Params.Count > 0)
            {
                string param = cmd.GetNthParam(0);
                int val;
                // The range check is the same as for the incoming port. Only the state before the
                // change is logged.
                if (int.TryParse(param, out val) && val >= 1024 && val <= 49151)
                {
                    Logger.LogLine(LogLevel.ERROR, "[CLI NetworkKVMOutgoingPort] " + val.ToString() + ": " + DDMNetworkAppSettings.AppNetworkKVMPort + ": " + DDMNetworkAppSettings.AppNetworkKVMOutgoingPort + ": " + DDMNetworkAppSettings.AppContentTransferPort);
                    retCode = SKvmCliCmdHelper.setAppNetworkKVMOutgoingPort(param) ? CliStatusCode.Success : CliStatusCode.ExecuteFailure;
                }
                else
                {
                    retCode = CliStatusCode.InvalidParameter;
                }
            }
            else
            {
                retCode = CliStatusCode.InvalidParameter;
            }
            return retCode;
        }

        public static CliStatusCode NetworkKVMContentTransferPort(CliCmd cmd)
        {
            CliStatusCode retCode;
            if (cmd.Params != null &&
                cmd.Params.Count > 0)
            {
                string param = cmd.GetNthParam(0);
                int val;
                // The range check is the same as for the other two ports.
                if (int.TryParse(param, out val) && val >= 1024 && val <= 49151)
                {
                    Logger.LogLine(LogLevel.ERROR, "[CLI NetworkKVMContentTransferPort] " + val.ToString() + ": " + DDMNetworkAppSettings.AppNetworkKVMPort + ": " + DDMNetworkAppSettings.AppNetworkKVMOutgoingPort + ": " + DDMNetworkAppSettings.AppContentTransferPort);
                    retCode = SKvmCliCmdHelper.setAppContentTransferPort(param) ? CliStatusCode.Success : CliStatusCode.ExecuteFailure;
                }
                else
                {
                    retCode = CliStatusCode.InvalidParameter;
                }
            }
            else
            {
                retCode = CliStatusCode.InvalidParameter;
            }
            return retCode;
        }

        public static CliStatusCode NetworkKVMAccessReset()
        {
            CliStatusCode retCode = CliStatusCode.ExecuteFailure;
            // The feature setting is read from the network user settings each time the command
            // runs.
            string networkKVMEnabled = DDMNetworkUserSettings.NetworkKVMFeature;
            // A reset is allowed only when the network KVM feature setting is exactly "1";
            // otherwise the command is reported as invalid.
            if (!string.IsNullOrEmpty(networkKVMEnabled) && networkKVMEnabled.Equals("1"))
            {
                // Reset admin access if administrator privilege.
                if (MISCLibrary.IsRunningWithAdministratoPrivilege())
                {
                    // The admin-level reset runs only with elevated rights, and if it fails the
                    // user-level reset is skipped.
                    retCode = SKvmCliCmdHelper.ResetAdminNetworkAccess() ? CliStatusCode.Success : CliStatusCode.ExecuteFailure;
                    if (retCode != CliStatusCode.Success)
                        return retCode;
                }
                // When the feature value is "1", the user-level reset runs for every caller, after
                // the admin reset if that one ran and succeeded.
                retCode = SKvmCliCmdHelper.ResetUserNetworkAccess() ? CliStatusCode.Success : CliStatusCode.ExecuteFailure;
            }
            else
            {
                retCode = CliStatusCode.InvalidCommand;
            }
            return retCode;
        }

        public static void ForceRestart()
        {
            // The id of the current process is used to look up its own Process object and
            // executable.
            int id = System.Environment.ProcessId;
            try
            {
                Process selfProcess = Process.GetProcessById(id);
                // The executable path returned here is what the new instance is started from.
                string selfProcessName = UwpUtility.GetProcessFilename(selfProcess);
                // A new instance of this executable is started before this process exits. Only
                // ArgumentException is caught, so other errors pass up to the caller.
                using (Process process = new Process())
                {
                    process.StartInfo.FileName = selfProcessName;
                    // The using block disposes the Process object once the call returns. Disposing
                    // it does not end the process that was started.
                    process.RunProcess(false, false);
                }
                // Exit(0) ends this process, so a caller regains control only if an
                // ArgumentException was caught.
                System.Environment.Exit(0);
            }
            catch (ArgumentException e)
            {
                Logger.LogLine(LogLevel.ERROR, string.Format("{0} {1} exception, e = {2}", TAG, MethodBase.GetCurrentMethod().Name, e.Message));
            }
        }

        public static CliStatusCode ConnectSOLTARIX(CliCmd cmd)
        {
            // At most one parameter is allowed, the profile name. With no parameter, an empty name
            // is passed.
            if (cmd.Params.Count > 1)
                return CliStatusCode.InvalidParameter;

            // Without a parameter the profile name stays empty, and that empty name is passed on.
            string profileName = "";
            if (cmd.Params.Count>0)
                profileName = cmd.Params[0];

            // The profile name goes to the system manager singleton. Its outcome is not checked,
            // so Success only means the parameters were valid.
            DDMSKvmSystemManager.GetInstance().ConnectTorlatoSOLTARIX(profileName);
            return CliStatusCode.Success;
        }

        public static CliStatusCode DisconnectSOLTARIX(CliCmd cmd)
        {
            // This command takes no parameters.
            if (cmd.Params.Count > 0)
                return CliStatusCode.InvalidParameter;

            // The disconnect call's outcome is not checked, so Success means only that no
            // parameters were given.
            DDMSKvmSystemManager.GetInstance().DisconnectSOLTARIX();
            return CliStatusCode.Success;
        }
    }
}
