using System;
using System.Diagnostics;
using System.IO.Pipes;
using System.Security.Principal;
using System.Text;
using System.Threading.Tasks;
using Strings;
using Serilog;
using ShareMouseUtility.Pipe;

namespace Ipc
{
    /// <summary>
    /// Represents a server that can send messages to clients.
    /// </summary>
    internal class PipeServer
    {
        /// <summary>
        /// Triggered when a message is received from the client.
        /// </summary>
        public event EventHandler<string> MessageHandler;

        /// <summary>
        /// Triggered when the server's client connects.
        /// </summary>
        public event EventHandler Connected;

        /// <summary>
        /// Triggered when the server's client disconnects.
        /// </summary>
        public event EventHandler Disconnected;

        /// <summary>
        /// Triggered when an error occurs.
        /// </summary>
        public event EventHandler Error;


        /// <summary>
        /// The name of the pipe to host.
        /// </summary>
        public readonly string PipeName;

        // 成員變數
        private NamedPipeServerStream _server;                      // 真正的 Pipe
        private Task _serverTask;
        private bool _running = false;
        private bool _isInternal = false;
        private readonly string _obscurePipeName;                   // PID path
        private readonly bool _autoRestart;
        private readonly int _autoRestartAttempts = 10;
        private readonly int _stopServerRetries = 3;

        /// <summary>
        /// 與指定的 Named Pipe 物件建立通信
        /// </summary>
        /// <param name="pipeName">指定的 Named Pipe 名稱</param>
        /// <param name="isInternal">Windows 服務內部元件通信用</param>
        /// <param name="autoRestart">自動重新尋找 Client 進行連線</param>
        /// <exception cref="ArgumentException"></exception>
        public PipeServer(string pipeName, bool isInternal, bool autoRestart = true)
        {
            // check argument
            if (string.IsNullOrWhiteSpace(pipeName))
                throw new ArgumentException("Invalid Server Pipe name!");


            PipeName = pipeName;
            _obscurePipeName = pipeName + @"\" + Process.GetCurrentProcess().Id;
            _isInternal = isInternal;
            _autoRestart = autoRestart;
        }

        /// <summary>
        /// 啟動線程並建立 Pipe 等待 Client 端連線
        /// </summary>
        public void Start()
        {
            if (_running)
                return;

            _running = true;

            // start the server stream
            _serverTask = Task.Run(() => ServerThread());
        }

        /// <summary>
        /// 強制停止 Pipe 運作：
        /// 首先透過非同步方法停止 Task 若 Task 無法正常停止 則直接關閉 Pipe 屬性的連線再結束 Task
        /// </summary>
        public void Stop()
        {
            _running = false;
            WaitServerTaskComplete();
        }

        private void WaitServerTaskComplete()
        {
            try
            {
                Log.Debug("wait pipe " + _obscurePipeName + " status：");
                int retryCount = _stopServerRetries;
                while (_serverTask != null && retryCount > 0)
                {
                    Log.Debug($"wait for server task({_serverTask.Status}), retry  {retryCount}/{_stopServerRetries}...");
                    if (_server != null)
                    {
                        if (_server.IsConnected)
                        {
                            _server.Disconnect();
                        }
                        else
                        {
                            // Dummy connect server to client
                            var ClientStream = new PipeClient(PipeName, true ,false);
                            ClientStream.Start();
                            Task.Delay(1000).Wait();
                            ClientStream.Stop();
                        }


                        // wait for task completed
                        if (_serverTask.Wait(3000))
                        {
                            break;
                        }
                        else
                        {
                            retryCount--;
                        }

                    }
                    else
                    {
                        Log.Warning("_server is null.");
                        _serverTask.Dispose();
                        _serverTask = null;
                    }
                }

                Log.Debug("Pipe " + _obscurePipeName + " status：");
            }
            catch (Exception ex)
            {
                Log.Error("Help! Pipe " + _obscurePipeName + " error! " + ex.Message);
            }
        }

        /// <summary>
        /// 保留的介面，不會傳送任何訊息給 Client 端
        /// </summary>
        /// <param name="message"></param>
        public void Send(string message)
        {
        }

        private void ServerThread()
        {
            // 依參數決定是否自動接收 Client 連線
            int retryCount = _autoRestart ? _autoRestartAttempts : 0;

            while (_running)
            {
                bool retry = false;
                Log.Debug($"Server {_obscurePipeName} create resource");
                try
                {
                    // create the server stream
                    PipeOptions options = PipeOptions.WriteThrough;
                    PipeDirection direction = PipeDirection.In;

                    _server = NamedPipeServerStreamConstructors.New(_obscurePipeName, direction, 1, PipeTransmissionMode.Byte, options, 4096, 4096, GetPipeSecurity());

                    // wait for a client connection
                    _server.WaitForConnection();  //監聽，直到 Client 端建立連線才傳遞值

                    // 非使用 Stream.Close 方法也會結束 Client 的 Read/ReadLine
                    if (_running && IsClientTrusted(_server) && IsClientProgram(_server))
                    {
                        // reset retry count
                        retryCount = _autoRestart ? _autoRestartAttempts : 0;

                        // send connected notification
                        Connected?.Invoke(this, null);

                        // keep waiting for data
                        HandleMessages(_server);

                        // send disconnected notification
                        Disconnected?.Invoke(this, null);
                    }
                    else if(_running)
                    {
                        retry = true;
                    }
                }
                catch (Exception ex)
                {
                    // send error notification
                    Log.Error(ex, $"Server {_obscurePipeName} error");
                    retry = true;
                }
                finally
                {
                    _server?.Dispose();

                    // set pipe to null, in use need to 2 second to initialize this handle
                    _server = null;

                    // adjust retry counter, only count the failed case
                    if (retry)
                    {
                        retryCount--;
                    }
                }
                Log.Debug($"Server {_obscurePipeName} closed connection.");

                // 忽略 Client 中斷訊號
                if (retryCount <= 0)
                {
                    if (retry)
                        Error?.Invoke(this, null);

                    Log.Debug($"Server {_obscurePipeName} closed.");
                    break;
                }
            }
        }

        // 建立 Pipe 安全等級 - RC1 Security Access Control
        private PipeSecurity GetPipeSecurity()
        {
            var security = new PipeSecurity();

            // Gain access to localsystem
            if (_isInternal)
            { 
                PipeAccessRule localSystem = new PipeAccessRule(
                    new SecurityIdentifier(WellKnownSidType.LocalSystemSid, null),
                    PipeAccessRights.ReadWrite,
                    System.Security.AccessControl.AccessControlType.Allow);
                security.AddAccessRule(localSystem);
            }
            else // Allow authenticated users to read and write the pipe
            {
                PipeAccessRule authUserSid = new PipeAccessRule(
                    new SecurityIdentifier(WellKnownSidType.AuthenticatedUserSid, null),
                    PipeAccessRights.ReadWrite,
                    System.Security.AccessControl.AccessControlType.Allow);
                security.AddAccessRule(authUserSid);
            }

            var deny1 = new PipeAccessRule(
                StringTable.GetString88(),
                PipeAccessRights.ReadWrite,
                System.Security.AccessControl.AccessControlType.Deny);
            security.AddAccessRule(deny1);

            var deny2 = new PipeAccessRule(
                StringTable.GetString89(),
                PipeAccessRights.ReadWrite,
                System.Security.AccessControl.AccessControlType.Deny);
            security.AddAccessRule(deny2);

            return security;
        }

        // Client 端認證，目前僅伺服端檢查
        private bool IsClientTrusted(NamedPipeServerStream server)
        {
            try
            {
                string clientFilename = string.Empty;
                bool procTrusted = false;

                Log.Debug("IsClientTrusted: " + _obscurePipeName);
                // 檢查參數決定是否檢查發出管理號的程式是否為預先設定的
                if (_isInternal)
                {
                    // Mapping process name
                    if (_obscurePipeName.Contains(PipeNames.DESKTOP)) // Desktop Pipe
                    {
                        clientFilename = SessionHelper.DesktopDir;

                        procTrusted = SessionHelper.VerifyPipeClient(server, SessionHelper.VerificationKind.MouseAndKeyeventOnSystem);
                    }
                    else if (_obscurePipeName.Contains(PipeNames.LOGON)) // WinLogon Pipe
                    {
                        clientFilename = SessionHelper.WinLogonDir;
                        procTrusted = SessionHelper.VerifyPipeClient(server, SessionHelper.VerificationKind.ReceiveKMEventWinLogon);
                    }
                    else
                    {
                        throw new ArgumentException("Sorry, cannot find suitable pipe name for service. Pipename=" + _obscurePipeName);
                    }
                }
                else // All User Processname
                {
                    procTrusted = SessionHelper.VerifyPipeClient(server, SessionHelper.VerificationKind.DDM);
                }

                // 必須為原生系統 API 呼叫的行程，不得為模擬權杖而來
                if (!procTrusted)
                    throw new InvalidOperationException("No process found with ID: pid");

                // Retry setting servicehash
                int retry = 5;
                bool result = false;
                while (retry-- > 0 && result != true)
                {
                    string servicehash = GeneratePipeHash();
                    result = SessionHelper.VerifyClientBinary(server, clientFilename, servicehash);
                }

                return result;                
            }
            catch (Exception ex)
            {
                Log.Debug("CheckImpersonateUserName error:" + ex.ToString());
                return false;
            }
        }

        // Client 啟動認證 RC2 Security Access Control
        private bool IsClientProgram(NamedPipeServerStream server)
        {
            // 內部元件無需認證
            if (_isInternal)
                return true;

            // 外部元件時，檢查 Client 的模擬使用者是否為目前互動使用者
            return SessionHelper.IsSessionUser(server);
        }

        private string GeneratePipeHash()
        {
            string recvString = string.Empty;

            //From Server
            byte[] readLen = new byte[4];
            var bytesRead = _server.Read(readLen, 0, readLen.Length);
            if (bytesRead != readLen.Length)
                throw new Exception($"Read data length fail. Expected {readLen.Length} byte(s), actual {bytesRead}.");

            var len = BitConverter.ToInt32(readLen, 0);
            if (len > 0)
            {
                // create recv buffer
                byte[] receiveBuffer = new byte[len];

                // read message body
                // Reads on past a partial read, and stops early only at the end of the stream.
                int totalRead = _server.ReadAtLeast(receiveBuffer, len, throwOnEndOfStream: false);
                if (totalRead != len)
                    throw new Exception($"Read data message fail. Expected {len} byte(s), actual {totalRead}.");
                recvString = Encoding.Default.GetString(receiveBuffer);
            }

            return recvString;
        }

        private void HandleMessages(PipeStream server)
        {
            Log.Verbose("Start handle pipe message...");
            try
            {
                while (_running && _server.IsConnected)
                {
                    string message = GeneratePipeHash();
                    if (!string.IsNullOrEmpty(message))
                         MessageHandler?.Invoke(this, message);
                }
            }
            catch (Exception ex)
            {
                Log.Error("Recv and send error: " + ex.Message);
            }
            Log.Verbose("Stop handle pipe message!!!");
        }
    }
}
