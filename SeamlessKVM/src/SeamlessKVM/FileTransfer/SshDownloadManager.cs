/*
 * Downloads files from other machines over SFTP, fed by a shared request queue. Request checks the
 * source client, turns its paths into a queued request and announces each pair through
 * Downloading. StartManager then runs two worker tasks; each takes a request, opens one
 * SkvmSftpClient for it and downloads its pairs one by one. The workers share three lists, each
 * under its own lock: destination paths being written, request ids whose overwrite prompt was
 * answered with All, and the live clients that cancel calls reach. Start, Stop, Lock and Unlock
 * only forward to the current State under a single lock, apart from StartManager and StopManager.
 */
using App.Kvm;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using SeamlessKVM.Common;
using SeamlessKVM.FileTransfer.DownloadManagerState;
using Renci.SshNet;
using Renci.SshNet.Common;
using Path = System.IO.Path;

namespace SeamlessKVM.FileTransfer;

public class SshDownloadManager: IDownloadManager, IContext
{
    /// <summary>
    /// The defaults accept every client id and map it to the loopback address, so unless these
    /// delegates are replaced, every request's host is 127.0.0.1.
    /// </summary>
    public class SkvmCallback
    {
        public Func<string, bool> IsValidClient;
        public Func<string, string> GetClientIp;
        public SkvmSftpClient.SkvmCallback SkvmSftpClientCallback;

        public SkvmCallback()
        {
            IsValidClient = s => true;
            GetClientIp = s => "127.0.0.1";
            SkvmSftpClientCallback = new SkvmSftpClient.SkvmCallback();
        }
    }

    public event EventHandler<SKvmFileDownloadForUi>? Downloading;
    public event EventHandler<SKvmFileOverwritePromptArg>? OverwritePrompt;
    public BaseState State { get; set; }

    private int _port ;
    private readonly object _managerLock;
    public SkvmCallback Callback;
    private DownloadRequestManager _requestsManager;
    private readonly object _inDownloadingLock;
    /// <summary>
    /// Destination paths a worker has claimed; a second request for the same path is reported as
    /// ConcurrentWrite instead of being written.
    /// </summary>
    private List<string> _inDownloading;
    private readonly object _overwriteAllRequestIdsLock;
    /// <summary>
    /// Request ids whose overwrite prompt returned All, so their later existing files are written
    /// without asking; an id is dropped when its download ends.
    /// </summary>
    private List<uint> _overwriteAllRequestIds;
    private readonly object _skvmSftpClientsLock;
    /// <summary>
    /// Clients of running requests, so cancel calls can reach them; each worker adds its client
    /// before connecting and removes it when done.
    /// </summary>
    private List<SkvmSftpClient> _skvmSftpClients;

    private CancellationTokenSource _ctsHandleRequest;
    private Task[] _handleRequestTasks;
    private readonly object _stateLock;

    private readonly string _username = "SeamlessKvm";

    public int ConnectionCount => _skvmSftpClients.Count;
    public bool ManagerStarted { get; private set; }

    public SshDownloadManager()
    {
        _managerLock = new object();
        _requestsManager = new DownloadRequestManager();
        _inDownloadingLock = new object();
        _inDownloading = new List<string>();
        _overwriteAllRequestIdsLock = new object();
        _overwriteAllRequestIds = new List<uint>();
        _skvmSftpClientsLock = new object();
        _skvmSftpClients = new List<SkvmSftpClient>();

        State = new Init(this);
        Callback = new SkvmCallback();
        _stateLock = new object();
    }

    public void Start(int port)
    {
        lock (_stateLock)
        {
            // Moving to another port stops the current state first, then starts it on the new
            // port.
            if (State.Port != port)
                State.Stop();
            State.Start(port);
        }
    }

    public void Stop()
    {
        lock (_stateLock)
        {
            State.Stop();
        }
    }

    public void Lock()
    {
        lock (_stateLock)
        {
            State.Lock();
        }
    }

    public void Unlock()
    {
        lock (_stateLock)
        {
            State.Unlock();
        }

    }

    public void CancelAllRequests()
    {
        if (false == ManagerStarted)
        {
            SKvmLogger.Warning($"CancelAllRequests: SshDownloadManager is not started");
            return;
        }

        CancelNonStartedRequest();
        CancelAndClearClients();
    }

    /// <summary>
    /// Cancels each running client on its own, so one failing client does not stop the others
    /// from being cancelled, then clears the list; a later removal by the worker that owns a
    /// client finds nothing to remove.
    /// </summary>
    private void CancelAndClearClients()
    {
        lock (_skvmSftpClientsLock)
        {
            foreach (var sftp in _skvmSftpClients)
            {
                try
                {
                    sftp.CancelAll();
                }
                catch (Exception e)
                {
                    SKvmLogger.Error(e, $"Exception in _skvmSftpClients CancelAndDisconnect {e.Message}");
                }
            }
            _skvmSftpClients.Clear();
        }
    }

    public void CancelRequest(uint requestId, string host, string srcPath, string destPath)
    {
        if (false == ManagerStarted)
        {
            SKvmLogger.Warning($"CancelRequest: SshDownloadManager is not started");
            return;
        }

        // A request that is already running is cancelled only in its client, and the method
        // returns without touching the queue; the first client with a matching id is used.
        lock (_skvmSftpClientsLock)
        {
            foreach (var sftp in _skvmSftpClients)
            {
                if (sftp.RequestId == requestId)
                {
                    try
                    {
                        sftp.Cancel(srcPath, destPath);
                    }
                    catch (Exception e)
                    {
                        SKvmLogger.Error(e, $"Exception in _skvmSftpClients Cancel {e.Message}");
                    }
                    return;
                }
            }
        }

        // Otherwise the pair is taken out of the queued request, and Canceled is reported only
        // when that request still exists and belongs to this host.
        if (_requestsManager.RemoveInside(requestId, host, srcPath, destPath))
            Notify_DownloadStatus(requestId, host, srcPath, destPath, SKvmFileDownloadForUi.DownloadStatus.Canceled);
    }

    /// <summary>
    /// Returns the new request id, or 0 when nothing was queued; issued ids are never 0, so the two
    /// cannot be confused.
    /// </summary>
    public uint Request(string sourceClientId, List<string> sourcePaths, string dstFolder)
    {
        // return the id of this copy request
        if (State.Status != Status.Online)
        {
            SKvmLogger.Warning($"Requests: not online state");
            return 0;
        }
        else if (!ManagerStarted)
        {
            SKvmLogger.Warning($"Requests: SshDownloadManager is not started");
            return 0;
        }
        else if (!Callback.IsValidClient(sourceClientId))
        {
            SKvmLogger.Warning($"Requests: {SKvmLogger.BuildPrivacyText(new PrivacyValue[] { new PrivacyValue(PrivacyType.ClientID, sourceClientId) })} is not valid");
            return 0;
        }

        // An empty address means the client could not be resolved.
        string hostIp = Callback.GetClientIp(sourceClientId);
        if (string.IsNullOrEmpty(hostIp))
        {
            SKvmLogger.Warning($"Requests: sourceClientId={SKvmLogger.BuildPrivacyText(new PrivacyValue[] { new PrivacyValue(PrivacyType.ClientID, sourceClientId) })} ip not found");
            return 0;
        }

        var req = _requestsManager.NewDownloadRequest(hostIp, sourcePaths, dstFolder);
        _requestsManager.Add(req);
        // Each pair is announced with status Running as soon as it is queued, before any worker
        // connects.
        foreach (var pair in req.CopyPaths)
        {
            Notify_AddCopyPath(req.Id, req.Host, pair.Item1, pair.Item2);
        }
        return req.Id;
    }

    public void StartManager(int port)
    {
        // Start requests handling.
        lock (_managerLock)
        {
            if (ManagerStarted)
            {
                SKvmLogger.Warning($"StartManager: SshDownloadManager is started");
                return;
            }

            SKvmLogger.Warning($"Start SshDownloadManager");

            _port = port;
            // Every start empties all shared lists, so entries left by a previous run cannot block
            // or skip files.
            _inDownloading.Clear();
            _overwriteAllRequestIds.Clear();
            _skvmSftpClients.Clear();
            _requestsManager.Clear();

            _ctsHandleRequest = new CancellationTokenSource();
            // Two workers, so at most two requests download at once, each over its own connection.
            _handleRequestTasks = new Task[2];
            for (int i = 0; i < _handleRequestTasks.Length; ++i)
            {
                // All workers share one token; StopManager cancels it to end them.
                _handleRequestTasks[i] = new Task(HandleRequest, _ctsHandleRequest.Token);
                _handleRequestTasks[i].Start();
            }
            ManagerStarted = true;
        }
    }

    public void StopManager()
    {
        // Stop requests handling.
        lock (_managerLock)
        {
            if (!ManagerStarted)
            {
                SKvmLogger.Warning($"SshDownloadManager is disabled");
                return;
            }

            SKvmLogger.Debug($"Stop SshDownloadManager");
            // Queued requests are dropped here without a Canceled notification, unlike in
            // CancelAllRequests.
            _requestsManager.Clear();
            CancelAndClearClients();
            _inDownloading.Clear();
            // Cancelling wakes workers blocked in Take, which then returns null; each worker sees
            // the cancelled token and leaves its loop.
            _ctsHandleRequest.Cancel();
            
            ManagerStarted = false;
        }
    }

    public void CancelNonStartedRequest()
    {
        // Snapshot first, then clear, so Canceled can still be reported for requests that are no
        // longer in the queue.
        var requests = _requestsManager.ToList();
        _requestsManager.Clear();
        foreach (var req in requests)
        {
            foreach (var pair in req.CopyPaths)
            {
                Notify_DownloadStatus(req.Id, req.Host, pair.Item1, pair.Item2, SKvmFileDownloadForUi.DownloadStatus.Canceled);
            }
        }
    }

    private void Notify_DownloadStatus(object? sender, SKvmFileDownloadForUi o)
    {
        // Forwards events from a client with this manager as the sender.
        Downloading?.Invoke(this, o);
    }

    private void DownloadRequest(DownloadRequest req)
    {
        var sftp = new SkvmSftpClient(Callback.SkvmSftpClientCallback, req.Host, _port, _username, req.Id, req.CopyPaths);
        // Registered before connecting, so CancelRequest and CancelAllRequests can reach the
        // client while it connects or downloads.
        lock (_skvmSftpClientsLock) {_skvmSftpClients.Add(sftp);}
        sftp.Downloading += Notify_DownloadStatus;
        // If the connection fails, every pair of the request is reported as Disconnect and nothing
        // is downloaded.
        if (!sftp.Connect())
        {
            foreach (var pair in req.CopyPaths)
            {
                Notify_DownloadStatus(req.Id, req.Host, pair.Item1, pair.Item2, SKvmFileDownloadForUi.DownloadStatus.Disconnect);
            }
            lock (_skvmSftpClientsLock) { _skvmSftpClients.Remove(sftp); }
            return;
        }
        foreach (var pair in req.CopyPaths)
        {
            // A pair that fails the name, concurrency or overwrite check is skipped; the check has
            // already reported why.
            if (false == UpdateInDownloading(req.Id, req.Host, pair.Item1, pair.Item2)) continue;
            sftp.Download(pair.Item1, pair.Item2);
            // Releases the destination claim after the download returns, so a later request may
            // write the same path.
            DeleteInDownloading(req.Id, req.Host, pair.Item1, pair.Item2);
        }
        sftp.Disconnect();
        lock (_skvmSftpClientsLock) { _skvmSftpClients.Remove(sftp); }
        // The All answer holds only within this request; a new request that meets existing files
        // is prompted again.
        lock (_overwriteAllRequestIdsLock){_overwriteAllRequestIds.Remove(req.Id);}
    }

    private bool UpdateInDownloading(uint id, string host, string srcPath, string dstPath)
    {
        // Only the destination file name is checked, not its folder.
        if (IsInvalidFileName(Path.GetFileName(dstPath)))
        {
            SKvmLogger.Debug($"{SKvmLogger.BuildPrivacyText(new PrivacyValue[] { new PrivacyValue(PrivacyType.FilePath, dstPath) })} is invalid file name");
            Notify_DownloadStatus(id, host, srcPath, dstPath, SKvmFileDownloadForUi.DownloadStatus.InvalidFileName);
            return false;
        }
        lock (_inDownloadingLock)
        {
            // The check and the claim happen under one lock, so only one worker can claim a
            // target.
            if (_inDownloading.Contains(dstPath))
            {
                SKvmLogger.Debug($"{SKvmLogger.BuildPrivacyText(new PrivacyValue[] { new PrivacyValue(PrivacyType.FilePath, dstPath) })} is been written constantly");
                Notify_DownloadStatus(id, host, srcPath, dstPath, SKvmFileDownloadForUi.DownloadStatus.ConcurrentWrite);
                return false;
            }
            _inDownloading.Add(dstPath);
        }
        // The prompt runs while this lock is held, so the other worker's overwrite check waits
        // until the handler answers.
        lock (_overwriteAllRequestIdsLock)
        {
            if (!_overwriteAllRequestIds.Contains(id))
                if (Directory.Exists(dstPath) || File.Exists(dstPath))
                {
                    SKvmLogger.Debug($"{SKvmLogger.BuildPrivacyText(new PrivacyValue[] { new PrivacyValue(PrivacyType.FilePath, dstPath) })} is existed");
                    var arg = new SKvmFileOverwritePromptArg();
                    arg.DestPath = dstPath;
                    // No is the default, so when no handler is subscribed, or the handler leaves
                    // the result as it is, an existing file is not overwritten.
                    arg.Result = SKvmFileOverwritePromptArg.OverwriteResult.No;
                    OverwritePrompt?.Invoke(this, arg);
                    SKvmLogger.Debug($"Overwrite {SKvmLogger.BuildPrivacyText(new PrivacyValue[] { new PrivacyValue(PrivacyType.FilePath, dstPath) })}? {arg.Result}");

                    // All records the id so the rest of this request skips the prompt, then falls
                    // through so this file is written too.
                    if (arg.Result == SKvmFileOverwritePromptArg.OverwriteResult.All) _overwriteAllRequestIds.Add(id);
                    if (arg.Result == SKvmFileOverwritePromptArg.OverwriteResult.No)
                    {
                        // A refusal releases the claim taken above, so the path is not left
                        // blocked.
                        DeleteInDownloading(id, host, srcPath, dstPath);
                        Notify_DownloadStatus(id, host, srcPath, dstPath, SKvmFileDownloadForUi.DownloadStatus.Canceled);
                        return false;
                    }
                }
                
        }
        return true;
    }

    private void DeleteInDownloading(uint id, string host, string srcPath, string destLocalPath)
    {
        lock (_inDownloadingLock)
        {
            // Matching is by exact string equality, so the same file spelled differently counts as
            // a different path.
            _inDownloading.RemoveAll(dstPath => dstPath == destLocalPath);
        }
    }

    private bool IsInvalidFileName(string filename)
    {
        char[] chars = Path.GetInvalidFileNameChars();
        // A name is invalid if it contains any character from the platform's invalid file-name
        // set.
        if (filename.IndexOfAny(chars) < 0) return false;
        SKvmLogger.Debug($"Invalid file name: {SKvmLogger.BuildPrivacyText(new PrivacyValue[] { new PrivacyValue(PrivacyType.FilePath, filename) })}");
        return true;
    }

    private void Notify_DownloadStatus(uint id, string host, string srcPath, string dstPath, SKvmFileDownloadForUi.DownloadStatus status)
    {
        var obj = new SKvmFileDownloadForUi(id, host, string.Empty,  
            true, srcPath, dstPath, 0, 0, status);
        Downloading?.Invoke(this, obj);
    }

    private void Notify_AddCopyPath(uint id, string host, string srcPath, string dstPath)
    {
        var obj = new SKvmFileDownloadForUi(id, host, string.Empty,
            true, srcPath, dstPath, 1, 0, SKvmFileDownloadForUi.DownloadStatus.Running);
        Downloading?.Invoke(this, obj);
    }

    /// <summary>
    /// Counts the subscribers of each public event by reading the delegate field stored under the
    /// event's name; an event with no subscribers counts 0.
    /// </summary>
    public Dictionary<string, int> GetEventHandlersSubscribeCount()
    {
        var result = new Dictionary<string, int>();

        // Get all events of the class
        var events = this.GetType().GetEvents();

        foreach (var eventInfo in events)
        {
            try
            {
                if (eventInfo == null)
                {
                    continue;
                }

                // Events whose field cannot be found on this type, such as ones declared in a base
                // type, are left out of the result.
                var fieldInfo = GetFieldInfo(eventInfo);
                if (fieldInfo == null)
                {
                    continue;
                }

                var multicastDelegate = (MulticastDelegate?)fieldInfo.GetValue(this);
                result.Add(eventInfo.Name, multicastDelegate?.GetInvocationList().Length ?? 0);
            }
            catch (Exception e)
            {
                SKvmLogger.Error(e, "list EventHandler failed");
            }
        }

        return result;
    }

    public void ErrorRequest(string sourceClientId, List<string> sourcePaths, string dstFolder, SKvmFileDownloadForUi.DownloadStatus status)
    {
        // Builds a request only to expand the paths and give them an id; it is never queued, so
        // each pair is just reported with the given status and an empty host.
        var req = _requestsManager.NewDownloadRequest(String.Empty, sourcePaths, dstFolder);
        foreach (var pair in req.CopyPaths)
        {
            Notify_DownloadStatus(req.Id, req.Host, pair.Item1, pair.Item2, status);
        }
    }

    private void HandleRequest()
    {
        // The token source is read once, so a worker keeps its own run's token even after a later
        // StartManager creates a new one.
        var token = _ctsHandleRequest;
        while (!token.IsCancellationRequested)
        {
            try
            {
                DownloadRequest? req = _requestsManager.Take(token.Token);
                // Null comes from a cancelled wait or from an id with no stored request; the loop
                // condition decides whether to keep waiting.
                if (req is null)
                {
                    continue;
                }

                SKvmLogger.Debug($"_handleRequestTask#{Task.CurrentId} start {SKvmLogger.BuildPrivacyText(new PrivacyValue[] { new PrivacyValue(PrivacyType.IP, req.Host) })}:{SKvmLogger.BuildPrivacyText(new PrivacyValue[] { new PrivacyValue(PrivacyType.FilePath, req.CopyPaths.Count > 0 ? req.CopyPaths[0].Item1 : string.Empty) })} -> {SKvmLogger.BuildPrivacyText(new PrivacyValue[] { new PrivacyValue(PrivacyType.FilePath, req.CopyPaths.Count > 0 ? req.CopyPaths[0].Item2 : string.Empty) })} ...");
                DownloadRequest(req);
            }
            catch (Exception e)
            {
                // A failure in one request is logged, and the worker goes on to the next one.
                SKvmLogger.Error(e, $"_handleRequestTask#{Task.CurrentId} {e.Message}");
            }
        }

        SKvmLogger.Debug($"_handleRequestTask#{Task.CurrentId} exit");
    }
    
    /// <summary>
    /// NonPublic together with Instance finds the private delegate field that a field-like event
    /// uses for storage.
    /// </summary>
    private System.Reflection.FieldInfo? GetFieldInfo(System.Reflection.EventInfo eventInfo)
    {
        // Check the current type
        return this.GetType().GetField(eventInfo.Name, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.GetField | System.Reflection.BindingFlags.Instance);
    }
}
