/*
 * Keeps an encrypted two-way link to a service over a pair of pipes with the same name: a
 * PipeClient writes to the service and a PipeServer reads from it. When the client connects it
 * sends a SHA-256 hex of the install directory, process name and process id. When a peer connects
 * to the server, a fresh RSA public key goes out on the client pipe. The first inbound message is
 * then taken as the session key, and later traffic each way passes through SessionCipher, with
 * decrypted text going to ServiceMessageDispatcher. Disconnects, pipe errors and a 30-second
 * connect timeout queue commands that a background task handles by stopping the client, raising
 * ErrorRestart and usually starting again.
 */
using ClusterHost;
using Ipc;
using ShareMouseUtility;
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace App.Kvm
{
    internal class ServicePipeManager
    {
        /// <summary>
        /// Raised by the restart task with the dequeued command. Returning true stops the task from
        /// calling Start again. With no subscriber the null-conditional call yields null, which
        /// counts like false.
        /// </summary>
        public event RestartRequestHandler ErrorRestart;
        public delegate bool RestartRequestHandler(object sender, ShareMouseUtility.ServiceCommand errorCommand);

        private readonly ClusterController _core;
        private readonly string _pipeName = string.Empty;
        private RSACryptoServiceProvider _rsaKey = null;
        private SessionCipher _aesHandler = null;
        /// <summary>
        /// Guards _aesHandler between the server's message thread and the Send* callers, so a
        /// session key is never installed while a message is being encrypted and sent.
        /// </summary>
        private object _aesHandlerLock = new object();
        /// <summary>
        /// True from Start until Stop. Together with _clientConnected it gates ThrowIfNotConnected.
        /// </summary>
        private bool _started = false;
        /// <summary>
        /// Set after the identity hash has been sent on the client pipe, and cleared when the
        /// client reports a disconnect.
        /// </summary>
        private bool _clientConnected = false;

        private System.Timers.Timer _checkConnectedTimer = new System.Timers.Timer();
        private const int CONNECTED_CHECK_TIMEOUT_SEC = 30;

        private Task _restartTask = null;
        private CancellationTokenSource _restartCts;
        /// <summary>
        /// Unbounded queue of restart commands, filled by EnqueueRestart and drained by the task
        /// from StartRestartTask. A new queue and token are made whenever the old task can no
        /// longer be reused.
        /// </summary>
        private BlockingCollection<ShareMouseUtility.ServiceCommand> _restartQueue;

        private PipeClient _pipeClient = null;
        private PipeServer _internalServer;

        private readonly ServiceMessageDispatcher _inputHandler;

        /// <summary>
        /// The internal server is created and started here, once per instance. Stop never touches
        /// it, so it survives restarts, while the client pipe is only created by Start.
        /// </summary>
        public ServicePipeManager(ClusterController core, string pipeName, ServiceMessageDispatcher inputHandler)
        {
            _core = core;
            _inputHandler = inputHandler;

            _pipeName = pipeName;
            Initialize(pipeName);
            _started = false;

            _checkConnectedTimer.AutoReset = false;
            _checkConnectedTimer.Elapsed += OnConnectedCheckTimerElapsed;
        }

        private void Initialize(string pipeName)
        {
            SKvmLogger.Error("Initialize internal server " + pipeName);
            _internalServer = new PipeServer(pipeName, true, true);
            _internalServer.MessageHandler += OnInternalServerMessageReceived;
            _internalServer.Disconnected += OnException;
            _internalServer.Connected += OnInternalServerConnected;
            _internalServer.Error += OnError;

            _internalServer.Start();
        }

        /// <summary>
        /// The restart task is set up first, so failures raised during client start-up already have
        /// a queue. A second Start while running only re-checks that task.
        /// </summary>
        public void Start()
        {
            SetupRestartTask();

            if (!_started)
            {
                _pipeClient = new PipeClient(_pipeName, true, false);

                _pipeClient.Disconnected += OnException;
                _pipeClient.Connected += OnConnected;
                _pipeClient.Error += OnException;
                _pipeClient.Start();

                // Gives the service 30 seconds to connect back to the internal server.
                // OnInternalServerConnected cancels this timer, and otherwise it queues
                // StopProcess.
                StartCheckConnectedTimer();

                _started = true;
            }
        }

        private void OnConnected(object sender, EventArgs e)
        {
            var currentProcess = Process.GetCurrentProcess();
            var currentProcessId = currentProcess.Id;
            // The directory is lowercased but the process name is not. For example, directory
            // "c:\app", process "Kvm" and id 1234 are hashed as the text "c:\appKvm1234".
            var installPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location).ToLower();
            var processName = currentProcess.ProcessName;

            SKvmLogger.Debug($"Installed path: {installPath}, ProcessName: {processName}, ProcessId: {currentProcessId}");

            var installedPathHash = installPath.Trim() + processName.Trim() + currentProcessId.ToString();
            var hashValue = HashUtils.ComputeSha256Hex(installedPathHash);

            SKvmLogger.Debug("Hash value of Installed path: " + hashValue);

            _pipeClient.Send(hashValue);
            _clientConnected = true;
        }

        /// <summary>
        /// Throws when the client side is not up, because the public key must go out on
        /// _pipeClient.
        /// </summary>
        private void OnInternalServerConnected(object sender, EventArgs e)
        {
            ThrowIfNotConnected();
            // Dropping the old cipher makes the next inbound message be read as a new session key
            // for this connection.
            _aesHandler = null;

            _rsaKey = RsaKeyProvider.GenerateRsaKey();

            _pipeClient.Send(
                _rsaKey.ToXmlString(false)
                );

            CancelConnectedCheckTimer();
        }

        /// <summary>
        /// Messages have two roles by state: while _aesHandler is null the text is a base64 session
        /// key, and after that it is ciphertext.
        /// </summary>
        private void OnInternalServerMessageReceived(object sender, string message)
        {
            ThrowIfNotConnected();

            try
            {
                string decryptedMessage = null;
                lock (_aesHandlerLock)
                {
                    if (_aesHandler == null)
                    {
                        var handler = new SessionCipher();
                        // If SetKey returns false, _aesHandler stays null and the next message is
                        // again tried as a key. Nothing is dispatched for a key message.
                        if (handler.SetKey(Convert.FromBase64String(message), _rsaKey.ToXmlString(true)))
                        {
                            SKvmLogger.Debug("Received a session key");
                            _aesHandler = handler;
                        }
                    }
                    else
                    {
                        decryptedMessage = _aesHandler.Decrypt(message);
                    }
                }
                // Dispatch runs outside the lock, so handler work does not block senders. Empty or
                // null decryption results are dropped.
                if (!String.IsNullOrEmpty(decryptedMessage))
                    _inputHandler.Dispatch(decryptedMessage);
            }
            catch (Exception ex)
            {
                SKvmLogger.Error(ex.Message ?? "");
            }
        }

        private void ThrowIfNotConnected()
        {
            if (!_started || !_clientConnected)
            {
                SKvmLogger.Error("Client " + _pipeName + " not connected");
                throw new InvalidOperationException();
            }
        }

        /// <summary>
        /// Shared by client Disconnected and Error and by server Disconnected. Only a client event
        /// clears _clientConnected. Senders with an empty pipe name are ignored.
        /// </summary>
        private void OnException(object sender, EventArgs e)
        {
            var pipeName = string.Empty;
            if (sender is PipeClient)
            {
                pipeName = (sender as PipeClient).PipeName;

                if (string.IsNullOrEmpty(pipeName))
                    return;

                SKvmLogger.Debug("Pipe client " + pipeName + " disconnected");
                _clientConnected = false;
            }
            else if (sender is PipeServer)
            {
                pipeName = (sender as PipeServer).PipeName;

                if (string.IsNullOrEmpty(pipeName))
                    return;

                SKvmLogger.Debug("Pipe server " + pipeName + " disconnected");
            }

            // Which restart command is queued depends on which identifier the pipe name contains.
            // Names containing neither are only logged.
            if (pipeName.Contains("55ACDA11-3A32-4E26-8938-F6B17759C796"))
                EnqueueRestart(ShareMouseUtility.ServiceCommand.StartMouseAndKeyeventOnSystem);
            else if (pipeName.Contains("7934E686-FD07-4653-9544-FA7F3BC4605F"))
                EnqueueRestart(ShareMouseUtility.ServiceCommand.StartReceiveKMEventWinLogon);
        }

        /// <summary>
        /// Any error from either pipe with a non-empty name queues StopProcess, which the restart
        /// task treats as stop without automatic Start.
        /// </summary>
        private void OnError(object sender, EventArgs e)
        {
            var pipeName = string.Empty;
            if (sender is PipeClient)
            {
                pipeName = (sender as PipeClient).PipeName;
            }
            else if (sender is PipeServer)
            {
                pipeName = (sender as PipeServer).PipeName;
            }
            if (string.IsNullOrEmpty(pipeName))
                return;

            SKvmLogger.Debug("Pipe " + pipeName + " error");
            EnqueueRestart(ShareMouseUtility.ServiceCommand.StopProcess);
        }

        /// <summary>
        /// Builds four comma-separated integers. For example, (3, 10, -5, 7) gives "3,10,-5,7",
        /// which SendMessage then prefixes with the active term.
        /// </summary>
        public void SendRawCommand(int term, int dx, int dy, int specificId)
        {
            var msg = term.ToString() + "," +
                dx.ToString() + "," +
                dy.ToString() + "," +
                specificId.ToString();

            SendMessage(msg);
        }

        public void SendButtonCommand(int term, byte specificId)
        {
            var msg = term.ToString() + "," +
                0.ToString() + "," +
                0.ToString() + "," +
                specificId.ToString();

            SendMessage(msg);
        }

        public void SendActionCommand(int term)
        {
            var msg = term.ToString() + "," +
                0.ToString() + "," +
                0.ToString() + "," +
                0.ToString();

            SendMessage(msg);
        }

        /// <summary>
        /// The fourth field is the formatted time instead of an id. If DateTimeUtils.ToString
        /// returns null or empty, nothing is sent.
        /// </summary>
        public void SendTimedCommand(int term, DateTime time)
        {
            var timeStr = DateTimeUtils.ToString(time);
            if (string.IsNullOrEmpty(timeStr))
                return;

            var msg = term.ToString() + "," +
                0.ToString() + "," +
                0.ToString() + "," +
                timeStr;

            SendMessage(msg);
        }

        /// <summary>
        /// Failures, including the not-connected check, are logged and swallowed, so callers never
        /// see an exception.
        /// </summary>
        private void SendMessage(string msg)
        {
            try
            {
                ThrowIfNotConnected();

                string encryptedMessage = null;
                lock (_aesHandlerLock)
                {
                    // Before a session key arrives, messages are dropped silently instead of being
                    // queued.
                    if (_aesHandler == null)
                        return;

                    encryptedMessage = _aesHandler.Encrypt(
                        GetTermString() + msg
                        );

                    if (!string.IsNullOrEmpty(encryptedMessage))
                        _pipeClient.Send(encryptedMessage);
                }
            }
            catch (Exception ex)
            {
                SKvmLogger.Error(_pipeName + " send failed, " + ex.Message);
            }
        }

        /// <summary>
        /// Prefix of every outgoing plaintext. With ActiveTerm 42 and msg "3,0,0,0" the encrypted
        /// text is "42:3,0,0,0".
        /// </summary>
        private string GetTermString()
        {
            ulong term = _core.GetCluster().ActiveTerm;
            StringBuilder stringBuilder = new StringBuilder();
            stringBuilder.Append(term);
            stringBuilder.Append(':');
            return stringBuilder.ToString();
        }

        /// <summary>
        /// destroy=true is the restart task's own path: it leaves the restart task and timer
        /// running, because that task cannot wait on itself. destroy=false also cancels and joins
        /// the restart task.
        /// </summary>
        public void Stop(bool destroy = false)
        {
            if (!destroy)
            {
                StopRestartTask();
                CancelConnectedCheckTimer();
            }

            if (_started)
            {
                _started = false;
                _pipeClient.Error -= OnException;
                _pipeClient.Disconnected -= OnException;
                _pipeClient.Connected -= OnConnected;
                // Handlers are detached before Stop, so shutting the client down does not queue
                // another restart through OnException.
                _pipeClient.Stop();
                _pipeClient = null;
            }
        }

        /// <summary>
        /// AutoReset is false, so this fires at most once per StartCheckConnectedTimer call.
        /// </summary>
        private void OnConnectedCheckTimerElapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            EnqueueRestart(ShareMouseUtility.ServiceCommand.StopProcess);
        }

        private void StartCheckConnectedTimer()
        {
            // A running countdown is not restarted, so a repeated Start keeps the original
            // deadline. The interval works out to 30 * 1000 = 30000 ms.
            if (_checkConnectedTimer.Enabled)
                return;

            _checkConnectedTimer.Stop();
            _checkConnectedTimer.Interval = CONNECTED_CHECK_TIMEOUT_SEC * 1000;
            _checkConnectedTimer.AutoReset = false;
            _checkConnectedTimer.Start();
        }

        private void CancelConnectedCheckTimer()
        {
            _checkConnectedTimer.Stop();
        }

        private void SetupRestartTask()
        {
            // A live task is reused; a faulted, cancelled or exited one is replaced by a new queue
            // and token.
            if (_restartTask != null && !_restartTask.IsFaulted && !_restartTask.IsCanceled && !_restartQueue.IsAddingCompleted)
                return;

            _restartQueue = new BlockingCollection<ShareMouseUtility.ServiceCommand>();
            _restartCts = new CancellationTokenSource();

            _restartTask = StartRestartTask(_restartCts, _restartQueue);
        }

        /// <summary>
        /// Runs a long-lived consumer on a pool thread. Cancelling the token makes
        /// GetConsumingEnumerable or Task.Delay throw, which ends the loop through the catch.
        /// </summary>
        private Task StartRestartTask(CancellationTokenSource cts, BlockingCollection<ShareMouseUtility.ServiceCommand> queue)
        {
            return Task.Factory.StartNew(async () =>
            {
                SKvmLogger.Debug($"{_pipeName} restart task start");
                try
                {
                    foreach (var command in queue.GetConsumingEnumerable(cts.Token))
                    {
                        // After CompleteAdding, any items still buffered are drained without
                        // acting on them.
                        if (queue.IsAddingCompleted)
                        {
                            SKvmLogger.Debug($"Adding completed, skip command {command}");
                            continue;
                        }

                        SKvmLogger.Debug("Restart pipe " + _pipeName);
                        Stop(true);

                        // Waits 1.5 s after stopping before notifying, then another 1.5 s before
                        // Start. A full automatic restart therefore takes about 3 s.
                        await Task.Delay(1500, cts.Token);

                        if (ErrorRestart?.Invoke(this, command) != true && command != ServiceCommand.StopProcess)
                        {
                            await Task.Delay(1500, cts.Token);
                            Start();
                        }

                        SKvmLogger.Debug("Restart pipe " + _pipeName + " completed");
                    }
                }
                catch (Exception ex)
                {
                    SKvmLogger.Warning($"Get restart commands failed, {ex.Message}");
                }
                // Marks the queue finished on every exit path, so EnqueueRestart refuses new
                // commands and SetupRestartTask builds a fresh queue and task.
                queue.CompleteAdding();
                SKvmLogger.Debug($"{_pipeName} restart task exited");
            }, cts.Token);
        }

        private void EnqueueRestart(ShareMouseUtility.ServiceCommand command)
        {
            if (_restartQueue is null || _restartQueue.IsAddingCompleted)
                return;
            try
            {
                // Only back-to-back duplicates are collapsed. For example, queue [A, B] plus A
                // becomes [A, B, A], while [A] plus A stays [A].
                var lastCommand = _restartQueue.LastOrDefault();
                if (lastCommand == command)
                {
                    SKvmLogger.Debug($"Command {command} already enqueued");
                    return;
                }
                _restartQueue.TryAdd(command);
            }
            catch (Exception ex)
            {
                SKvmLogger.Error($"Enqueue restart command {command} failed, {ex.Message}");
            }
        }

        private void StopRestartTask()
        {
            SKvmLogger.Debug("Stop restart task " + _pipeName);
            if (_restartTask is null) return;
            try
            {
                _restartCts?.Cancel();
                _restartQueue?.CompleteAdding();
                // Blocks until the consumer ends. The cancellation raised inside it is caught
                // there, and any exception from Wait is logged here before the task reference is
                // cleared.
                _restartTask.Wait();
            }
            catch (Exception ex)
            {
                SKvmLogger.Error($"Stop restart task failed, current status {_restartTask.Status}, {ex.Message}");
            }
            finally
            {
                _restartTask = null;
            }
            SKvmLogger.Debug("Stop restart task " + _pipeName + " completed");
        }
    }
}
