/*
 * Sends strings one way to a named-pipe server whose name is the given base name plus the server's
 * process id. Start creates a fresh queue and a background task, and Send only adds to that queue.
 * The task finds the target process in the active console session, connects, checks that process
 * with SessionHelper, and then writes each queued string as a 4-byte length followed by the
 * encoded text. With autoRestart it repeats this cycle until Stop clears _running, completes the
 * queue and waits for the task. Connected, Disconnected and Error are raised on the background
 * task, not on the caller's thread.
 */
using System;
using System.Collections.Concurrent;
using System.IO.Pipes;
using System.Security.Principal;
using System.Text;
using System.Threading.Tasks;
using Serilog;
using ShareMouseUtility;
using ShareMouseUtility.Pipe;

namespace Ipc
{

    /// <summary>
    /// Represents a client that can connect to a message transmission.
    /// </summary>
    internal class PipeClient
    {
        /// <summary>
        /// Triggered when a message is received from the server.
        /// </summary>
        public event EventHandler<string> MessageHandler;

        /// <summary>
        /// Triggered when the client connects to the server.
        /// </summary>
        public event EventHandler Connected;

        /// <summary>
        /// Triggered when the client disconnects from the server.
        /// </summary>
        public event EventHandler Disconnected;

        /// <summary>
        /// Triggered when an error occurs.
        /// </summary>
        public event EventHandler Error;


        /// <summary>
        /// The name of the pipe to connect to.
        /// </summary>
        public readonly string PipeName;
        /// <summary>
        /// The full pipe name in "PipeName\pid" form, rebuilt for each connection attempt. An empty
        /// value means the lookup gave up, and that ends the loop in HandleData.
        /// </summary>
        private string _obscurePipeName = string.Empty;

        // 成員變數
        private NamedPipeClientStream _client;                      // 與 Server 連接
        /// <summary>
        /// Send adds to this queue and the background task takes from it. Start creates a new one
        /// and Stop sets it to null, so a Send made while the client is stopped is logged and
        /// dropped.
        /// </summary>
        private BlockingCollection<string> _outQueue;               // 狀態通知用佇列
        private Task _clientTask;
        /// <summary>
        /// The background loops in HandleData, ObscurePipeName, ConnectToServer and HandleMessages
        /// check this flag to know when to exit. Stop clears it.
        /// </summary>
        private bool _running = false;
        /// <summary>
        /// Chooses the process name that is looked up and the kind of check run against the server
        /// process.
        /// </summary>
        private bool _isInternal = false;
        /// <summary>
        /// When false, HandleData makes only one find-connect-send cycle and then the task ends.
        /// </summary>
        private readonly bool _autoRestart;

        /// <summary>
        /// 與指定的 Named Pipe 物件建立通信
        /// </summary>
        /// <param name="pipeName">指定的 Named Pipe 名稱</param>
        /// <param name="isInternal">Windows 服務內部元件通信用</param>
        /// <param name="autoRestart">自動重新尋找 Client 進行連線</param>
        /// <exception cref="ArgumentException"></exception>
        public PipeClient(string pipeName, bool isInternal, bool autoRestart = true)
        {
            // check argument
            if (string.IsNullOrWhiteSpace(pipeName))
                throw new ArgumentException("Invalid Client Pipe name!");

            // Only the base name is kept here; the target's process id is added to it later, once
            // the target process is found.
            PipeName = pipeName;
            _isInternal = isInternal;
            _autoRestart = autoRestart;
        }

        /// <summary>
        /// Starts the <see cref="PipeClient"/>.
        /// </summary>
        public void Start()
        {
            // A second Start while the client is running does nothing, so at most one background
            // task exists at a time.
            if (_running)
                return;

            // The flag is set before the task starts, because the loops in the task stop at once
            // if they see it false.
            _running = true;

            // A new queue on each Start means strings queued before an earlier Stop are not sent
            // again.
            _outQueue = new BlockingCollection<string>();
            _clientTask = Task.Run(() => ClientThread());
        }

        /// <summary>
        /// Stops the <see cref="PipeClient"/>.
        /// </summary>
        public void Stop()
        {
            // Clearing the flag first lets the lookup and connect loops exit. CompleteAdding then
            // lets GetConsumingEnumerable hand out the items left in the queue and end, which lets
            // HandleMessages return.
            _running = false;

            // The null check covers a Stop call made before any Start, when there is no queue yet.
            _outQueue?.CompleteAdding();
            WaitClientTaskComplete();

            // 清空已通知內容
            _outQueue = null;
        }

        private void WaitClientTaskComplete()
        {
            try
            {
                Log.Debug($"wait pipe {PipeName} status：{_clientTask.Status}");
                // Waits in 3-second slices and logs each slice, so a task that won't finish shows
                // up in the log instead of blocking without a trace.
                while (_clientTask != null && !_clientTask.IsCompleted)
                {
                    Log.Debug($"wait server task：{_clientTask.Status}");
                    _clientTask.Wait(3000);
                }
                Log.Debug($"Pipe {PipeName} status：{_clientTask.Status}");
            }
            catch (Exception ex)
            {
                Log.Error("Help! Pipe " + PipeName + " error! " + ex.Message);
            }
        }

        /// <summary>
        /// 通知伺服器端訊息
        /// </summary>
        /// <param name="message">指定訊息</param>
        public void Send(string message)
        {
            // The queue is null before Start and after Stop. The message is logged and discarded,
            // and no exception is thrown.
            if (_outQueue == null)
            {
                Log.Error($"Pipe: {PipeName} not start. {message}");
                return;
            }

            // The call returns at once; the background task writes the string when it is
            // connected.
            _outQueue.Add(message);
        }

        private void ClientThread()
        {
            // Hands the queue to the loop that runs for the whole life of the task, across every
            // reconnection.
            HandleData(_outQueue);
        }

        private void HandleData(BlockingCollection<string> stateQueue)
        {
            // Blocks, polling once a second, until the target process appears or Stop is called.
            _obscurePipeName = ObscurePipeName(PipeName);

            // An empty name means the lookup failed or was stopped, and the loop ends without
            // connecting.
            while (_running && !String.IsNullOrEmpty(_obscurePipeName))
            {
                Log.Debug($"Client {_obscurePipeName} create connection...");
                // Each pass opens a new write-only client stream at the Identification
                // impersonation level. The queue is drained only if the connection succeeds and
                // the server process passes its check. If either returns false, no event is raised
                // and the loop moves on.
                try
                {
                    // create the client and connect to the server
                    _client = new NamedPipeClientStream(".", _obscurePipeName, PipeDirection.Out, PipeOptions.WriteThrough, TokenImpersonationLevel.Identification);
                    
                    // connecto to server
                    if (ConnectToServer(_client) && IsServerTrusted(_obscurePipeName))
                    {
                        // send connected notification
                        Connected?.Invoke(this, null);

                        // keep looking for messages from the server
                        HandleMessages(stateQueue);

                        // 等待 pipe 排乾再關閉
                        _client.WaitForPipeDrain();

                        // send disconnected notification
                        Disconnected?.Invoke(this, null);
                    }
                }
                catch (Exception ex)
                {
                    // send notification
                    Log.Error(ex, $"Client {_obscurePipeName} error {ex.StackTrace}");
                    // Reached when ConnectToServer gives up after its timeouts, or when another
                    // error is thrown during connecting or waiting for the drain. The event
                    // carries no arguments.
                    Error?.Invoke(this, null);
                }
                finally
                {
                    // The stream is disposed on every pass, so each retry starts with a new
                    // stream.
                    _client?.Dispose();
                }
                // Once Stop has completed the queue, a later pass whose check succeeds leaves
                // HandleMessages right after the remaining items, so the loop then depends on
                // _running to end.
                Log.Debug($"Client {_obscurePipeName} closed connection.");

                // 依參數決定搜尋，只搜尋一次就離開
                if (!_autoRestart)
                    break;

                // 重新取得目標程序 id，程序重啟後 pipe 名稱會改變
                _obscurePipeName = ObscurePipeName(PipeName);
            }
        }

        /// <summary>
        /// Polls each second until a process with the mapped name exists in the active console
        /// session, then returns the input, a backslash and that process's id. For example, input
        /// "abc" and process id 1234 give "abc\1234", which matches the server's own format of name
        /// plus its process id.
        /// </summary>
        private string ObscurePipeName(string inputString)
        {
            try
            {
                // When Stop clears the flag, polling ends and the method falls through and returns
                // an empty string.
                while (_running)
                {
                    string processName = string.Empty;

                    // Internal names are mapped by the marker they contain. DESKTOP is tested
                    // first, so a name that holds both markers maps to the desktop process. A name
                    // with neither marker throws, and the catch below turns that into an empty
                    // result.
                    if (_isInternal) // internal Pipe name
                    {
                        // Mapping process name
                        if (inputString.Contains(PipeNames.DESKTOP))
                        {
                            processName = "ShareMouse";
                        }
                        else if (inputString.Contains(PipeNames.LOGON))
                        {
                            processName = "5B00B2D3-3273-4627-ACA2-315CD52896B3_SysWinLogon";
                        }
                        else
                        {
                            throw new ArgumentException("Sorry, not find suitable pipe name for service.");
                        }
                    }
                    else  // All User Processname
                    {
                        // Non-internal clients always look for this one name, whatever markers the
                        // pipe name holds.
                        processName = "DDM";
                    }

                    // Find the process id
                    int processId = 0;
                    // The search covers only the active console session, so a process with the
                    // same name in another session is not found.
                    bool ret = ProcessLocator.GetProcessId(processName, SessionHelper.GetActiveConsoleSessionId(), out processId);
                    if (ret)
                    {
                        return $"{inputString}\\{processId}";
                    }

                    // sleep 1s when process not found
                    Task.Delay(1000).Wait();
                }

                // Reached only when _running is cleared while the target process is still missing.
                Log.Debug("Stop find process id.");       
            }
            catch (Exception ex)
            {
                // send notification
                Log.Debug("Get target process id error: " + ex.Message);
            }

            // return empty
            return string.Empty;
        }

        /// <summary>
        /// Each Connect call waits up to 1 second, and ten timeouts (about 10 seconds) are allowed
        /// before the timeout is thrown on to HandleData, which raises Error. Any other exception
        /// is thrown on at once. If _running is false before the first attempt, the method returns
        /// false without connecting.
        /// </summary>
        private bool ConnectToServer(NamedPipeClientStream stream)
        {
            int retryCount = 10;
            while (_running)
            {
                try
                {
                    stream.Connect(1000);
                    // Returns the flag rather than true, so a connection that succeeds just after
                    // Stop is reported as failed and no messages are sent.
                    return _running;
                }
                catch (TimeoutException ex)
                {
                    retryCount--;
                    if (retryCount <= 0)
                        throw ex;
                }
                catch (Exception ex)
                {
                    throw ex;
                }
            }
            // Reached when Stop clears the flag between timed-out attempts.
            return false;
        }

        /// <summary>
        /// Checks the server by process name and not by the process at the other end of the pipe.
        /// VerifyProcessByName requires exactly one process with that name in the active console
        /// session. An internal name with neither marker returns false.
        /// </summary>
        private bool IsServerTrusted(string pipename)
        {
            try
            {
                Log.Debug("IsServerTrusted: " + pipename);
                if (_isInternal)
                {
                    if (pipename.Contains(PipeNames.DESKTOP))
                    {
                        // Mapping process name
                        return SessionHelper.VerifyProcessByName("ShareMouse", SessionHelper.VerificationKind.MouseAndKeyeventOnSystem);
                    }
                    else if (pipename.Contains(PipeNames.LOGON)) // WinLogon Pipe
                    {
                        // Mapping process name
                        return SessionHelper.VerifyProcessByName("5B00B2D3-3273-4627-ACA2-315CD52896B3_SysWinLogon", SessionHelper.VerificationKind.ReceiveKMEventWinLogon);
                    }
                }
                else // All User Processname
                {
                    // Non-internal clients still need the name to hold one of the markers,
                    // otherwise the check fails.
                    if (pipename.Contains(PipeNames.DESKTOP) || pipename.Contains(PipeNames.LOGON))
                        return SessionHelper.VerifyProcessByName("DDM", SessionHelper.VerificationKind.DDM);
                }

                return false;
            }
            catch (Exception ex)
            {
                Log.Debug("CheckServe error:" + ex.ToString());
                return false;
            }
        }

        /// <summary>
        /// Blocks waiting for queued items until the queue is completed. A message taken while the
        /// client is stopped or disconnected is discarded and not put back. Any error, such as a
        /// broken pipe during a write, ends the loop quietly, and the caller then waits for the
        /// drain.
        /// </summary>
        private void HandleMessages(BlockingCollection<string> stateQueue)
        {
            try
            {
                // The enumeration returns only after CompleteAdding and once the queue is empty,
                // so this loop is what keeps the connection open.
                foreach (var message in stateQueue.GetConsumingEnumerable())
                {
                    if (_running && _client.IsConnected)
                        WriteMessageToPipe(message);
                }
            }
            catch
            {
                // 使用者不再需要操作Pipe，此處處理例外為使用者正常行為
            }
        }

        /// <summary>
        /// Frames each message for the server's reader in PipeServer: a 4-byte length from
        /// BitConverter, then the bytes. For example, "hi" becomes 02 00 00 00 68 69 on a
        /// little-endian machine. Both sides use Encoding.Default and BitConverter, so they must
        /// agree on encoding and byte order.
        /// </summary>
        private void WriteMessageToPipe(String line)
        {
            byte[] buffer = Encoding.Default.GetBytes(line);
            // The length counts encoded bytes, not characters, so multi-byte characters are framed
            // correctly.
            byte[] lengthData = BitConverter.GetBytes(buffer.Length);
            _client.Write(lengthData, 0, lengthData.Length);           // 訊息長度
            _client.Write(buffer, 0, buffer.Length);                   // 訊息本體
            // Flushing after each message, together with WriteThrough, lets the server's length
            // read see the whole prefix.
            _client.Flush();
        }
    }
}
