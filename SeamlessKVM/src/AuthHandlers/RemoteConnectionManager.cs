/*
 * Manages outgoing cluster connections and the live links to remote clients. Connect requests are
 * queued as unstarted tasks and run one after another by a single background worker, each bounded
 * by a shared timeout and its own cancellation source. A request opens two SSH streams and
 * exchanges a hello. From the reply and the local state it then picks an invite, a resume invite
 * or a resume join. Handshakes share one lock, so only one runs at a time, and established links
 * sit in a concurrent map keyed by client id for sending, broadcast, reconnect retries and
 * removal.
 */
using App.Kvm;
using ClusterHost;
using SeamlessKVM;
using SeamlessKVM.Common;
using SeamlessKVM.Common.Proto;
using SeamlessKVM.Net;
using SeamlessKVM.Net.Connect;
using SeamlessKVM.Net.Ssh;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using static App.Kvm.SKvmLogger;
using static SeamlessKVM.Common.Proto.BaseClusterCommand.Types;
using static SeamlessKVM.Common.SKvmException;

namespace AuthHandlers;

/// <summary>
/// Call StopProcessing to end the worker that the constructor starts; the listener is started and
/// stopped on its own with StartListen and StopListen.
/// </summary>
internal class RemoteConnectionManager : IRemoteConnectionManager {

    private IAppController _core;

    private ConnectionBuilder _connectionBuilder;
    private JoinHandler _joinHandler;
    private ICommandUtils _commandUtils;
    private RemoteListener? _listener;
    /// <summary>
    /// Holds the loop of ProcessQueueAsync; StopProcessing waits on it.
    /// </summary>
    private Task? _taskProcessor;

    // 通信中のノード
    // Registered from the listener and worker threads while others send, retry or remove, so the map is concurrent.
    private ConcurrentDictionary<string, RemoteConnection> _connections = new ();

    private Dictionary<string, UnknowConnection> _newconnections = new ();

    // lock object
    private readonly object _connectionLock = new object();
    /// <summary>
    /// StartListen takes only this lock, so it does not wait for a handshake that holds
    /// _connectionLock.
    /// </summary>
    private readonly object _startListenLock = new object();

    //user retry forcefully
    private static CancellationTokenSource CancellationTokenSourceinside = new CancellationTokenSource();

    // Taskキュー
    private ConcurrentQueue<QueuedConnectTask> _taskQueue = new ();

    // キャンセル処理用
    private CancellationTokenSource _cancellationTokenSource = new CancellationTokenSource();

    // タスク通知用
    private SemaphoreSlim _taskAvailable = new SemaphoreSlim(0);

    /// <summary>
    /// Raised by SetConnection with the client id after the new link has started.
    /// </summary>
    public event EventHandler<string>? RemoteConnectionStarted;
    public event EventHandler<string>? AskUserFeedback;
    /// <summary>
    /// Raised only through OnTaskExceptionOccurred.
    /// </summary>
    public event EventHandler<TaskExceptionEventArgs>? TaskExceptionOccurred;

    /// <summary>
    /// Starts the queue worker at once, so tasks can be enqueued as soon as the instance exists.
    /// </summary>
    public RemoteConnectionManager(IAppController core, ConnectionBuilder connectionBuilder, JoinHandler joinHandler) {
        _core = core;
        _connectionBuilder = connectionBuilder;

        StartWorker();
        this._joinHandler = joinHandler;
    }

    private void StartWorker() {
        // タスクプロセッサの開始
        _taskProcessor = Task.Run(ProcessQueueAsync, _cancellationTokenSource.Token);
    }
    
    /// <summary>
    /// Wraps NewConnect in an unstarted task and queues it for the worker to start. Awaiting the
    /// returned task yields null on success, or the failure as an Exception value rather than a
    /// throw. When cts is null a new source is made, and that source is the one the worker cancels
    /// on timeout or when the current cluster differs.
    /// </summary>
    public Task<Exception?> EnqueueNewConnectTask( IPEndPoint ep, SetupType setup, string ClusterId, long clustertimestamp ,bool IsUserActive = false, bool InviteClientFlag = false
            , CancellationTokenSource? cts = null, bool IsResume = false, bool IsKnowhost = false,string ClientId = "") {
        Task<Exception?>? task = null;
        try
        {
            if (cts == null)
            {
                cts = new CancellationTokenSource();
            }
            task = new Task<Exception?>(()=>NewConnect(ep, setup, ClusterId, cts!.Token, IsUserActive, InviteClientFlag, IsResume, IsKnowhost,ClientId));
            _taskQueue.Enqueue(new QueuedConnectTask(task,ClusterId,cts));
            
            
            // キューにタスクを追加                  
            }
        catch (Exception ex) {
            return null ;
        }
        // 新しいタスクが到着したことを通知
        _taskAvailable.Release();
        return task;
        
        
    }
    
    /// <summary>
    /// The task must not be started yet: the worker calls Start on it, an already started task
    /// makes Start throw, and the worker only logs that. The given cts is what the worker cancels
    /// on timeout.
    /// </summary>
    public Task<Exception?> EnqueueTask(Task<Exception?> task ,string ClusterId, CancellationTokenSource cts)
    {
        try
        {
            
            var _task = new QueuedConnectTask(task,ClusterId,cts);
            _taskQueue.Enqueue(_task);
            
            
            // キューにタスクを追加                  
            }
        catch (Exception ex) {
            return null ;
        }
        // 新しいタスクが到着したことを通知
        _taskAvailable.Release();
        return task;
        
        
    }

    protected virtual void OnTaskExceptionOccurred(TaskExceptionEventArgs e) {
        TaskExceptionOccurred?.Invoke(this, e);
    }

    /// <summary>
    /// Cancels the worker and blocks until its loop exits; an item already running is still awaited
    /// until it ends or its own timeout fires, since that wait does not watch this token.
    /// </summary>
    public void StopProcessing() {
        _cancellationTokenSource.Cancel();
        _taskProcessor?.Wait();
    }

    /// <summary>
    /// Idempotent: a listener is stored only when Start succeeds, so a failed start can be retried
    /// by a later call.
    /// </summary>
    public bool StartListen(int port) {
        // The lock keeps two concurrent callers from each creating a listener on the same port.
        lock (_startListenLock) {
            if (_listener != null) {
                Debug("Listener already started");
                return true;
            }
            try {
                var listener = new RemoteListener(_core, port, _joinHandler, this);
                var started = listener.Start();
                if (started) _listener = listener;
                return started;
            }
            catch (Exception) {
                _listener = null;
                return false;
            }
        }
    }

    /// <summary>
    /// Not under _startListenLock; once this runs, the next StartListen creates a new listener.
    /// </summary>
    public void StopListen() {
        _listener?.Stop();
        _listener = null;
    }
    
    /// <summary>
    /// 接続確立を待機するタスクを実行します。
    /// </summary>
    /// <param name="ep">リモート端末のIPアドレス。</param>
    /// <param name="setup">セットアップ情報。</param>
    /// <param name="ct">タスクのキャンセルを通知するためのキャンセルトークン。</param>
    /// <returns>接続に成功すればnull。失敗した場合はExceptionを返します。</returns>
    public Exception? NewConnect(IPEndPoint ep, SetupType setup, string ClusterId, CancellationToken ct , bool IsUserActive = false, bool InviteClientFlag = false, bool IsResume = false, bool IsKnowhost = false, string ClientId = "") {
        if(IsResume)
        {   
            if (ClusterId == "")
            {
                Debug($"Connection:parameter clusterId missing");
                return new WrongClusterException();
            }
            if (ClientId == "")
            {
                Debug($"Connection:parameter clientid missing");
                return new WrongClientException();
            }
            
        }
        
        try {

            if (ct.IsCancellationRequested) return new OperationCanceledException();

            var opt = new RemoteConnectorOptions();
            opt.EndPoint = ep;
            opt.Setup = setup;
            if (IsKnowhost) {
                opt.KnownHostOnly = true;
            }


            var connection = new RemoteConnectTask(_core);


            // CreateStreamPair returns (client, server), and the pair is passed on in (server,
            // client) order to the hello and to every handshake below.
            var (streamClientRead, streamServerRead) = _connectionBuilder.CreateStreamPair(opt, _core);

            BaseClusterCommand response = null;
            if (IsResume)
            {
                // A resume hello carries the local cluster's id and timestamp, not the ClusterId
                // argument; a non-resume hello sends "" and 0.
                response = RunConnectTask(streamServerRead, streamClientRead, connection,_core.GetCluster().ClusterId,_core.GetCluster().ClusterTimestamp);
            }
            else
            {
                response = RunConnectTask(streamServerRead, streamClientRead, connection,"",0);          
            }


            if (IsResume)
            {
                // For a resume the peer must report the expected client id, as judged by the
                // cluster's compare; a mismatch ends the request before any handshake.
                if (response.Type == BaseClusterCommand.Types.Type.HelloResponse)
                {
                    var resp = response.HelloResponse;
                    if (!(_core.GetCluster().compare(ClientId, resp.ClientId)))
                    {
                        return new WrongClientException();
                        
                    }
                }
            }
            
            // The order of checks decides the handshake. An active user with the invite flag
            // always invites. Failing that, a running core always sends a resume invite, and only
            // after both does the hello reply choose. The & on two bools gives the same result as
            // &&, with both sides evaluated.
            if (IsUserActive & InviteClientFlag)
            {
                if (ct.IsCancellationRequested) return new OperationCanceledException();
                Invite(ep, setup, streamServerRead, streamClientRead);
                return null;
            }
            
            if (_core.IsRunning())
            {
                if (ct.IsCancellationRequested) return new OperationCanceledException();
                // KnownHostOnly is true exactly when the request was not started by the user.
                InviteAsResume(ep, setup, ClusterId, _core.GetClusterTimestamp(ClusterId), streamServerRead, streamClientRead, !IsUserActive);
                return null;
            }
            
            if (response.Type == BaseClusterCommand.Types.Type.HelloResponse) {
                var resp = response.HelloResponse;
                if (resp.IsOnline) {
                    // Example: the reply is online in cluster "A", so an empty ClusterId or "A"
                    // joins it, while "B" returns WrongClusterException.
                    if ((ClusterId == "") || (resp.ClusterId == ClusterId)) {
                        if (ct.IsCancellationRequested) return new OperationCanceledException();
                        JoinAsResume(ep, setup, ClusterId, _core.GetClusterTimestamp(ClusterId), streamServerRead, streamClientRead);
                    }
                    else {
                        return new WrongClusterException();
                    }

                }
                else {
                    // An offline peer gets a fresh invite when the user started the request, and
                    // otherwise a resume invite for ClusterId.
                    if (IsUserActive) {
                        if (ct.IsCancellationRequested) return new OperationCanceledException();
                        Invite(ep, setup, streamServerRead, streamClientRead);
                    }
                    else {
                        if (ct.IsCancellationRequested) return new OperationCanceledException();
                        InviteAsResume(ep, setup, ClusterId, _core.GetClusterTimestamp(ClusterId), streamServerRead, streamClientRead, !IsUserActive);
                    }
                    
                }



            }
            else if (response.Type == BaseClusterCommand.Types.Type.Error) {
                // Error replies become exceptions through ErrorMapper; any other reply type is
                // treated as a protocol error.
                return ErrorMapper.ToException(response.Error);
            }
            else {
                return new BadProtocolException();
            }

        }
        catch (ConnectAuthFailedException ex) {
            return ex;
        }
        catch (Exception ex) {
            return ex;
        }
        return null;
    }
    
    public void Connect(IPEndPoint ep, SetupType setup,  string ClusterId, long ClusterTimestamp, bool isResume = false, bool IsKnowHost = true) {
    }

    public void reconnect(IPEndPoint ep, SetupType setup, string resumeClusterId, long resumeTimestamp, bool inviteflag = false,bool IsCurrentClusterOnline = false) {
    }
    
    /// <summary>
    /// Builds resume options for joining the peer's cluster and runs the join handler over the two
    /// wrapped streams. It holds _connectionLock, so it waits for and blocks every other handshake
    /// and hello in this class.
    /// </summary>
    public void JoinAsResume(IPEndPoint ep, SetupType setup, string resumeClusterId, long resumeTimestamp, Stream streamClientRead, Stream streamServerRead, bool KnownHostOnly = true) {
        lock (_connectionLock)
        {
        
            
                var options = new RemoteConnectorOptions();
                options.EndPoint = ep;
                options.Setup = setup;
                options.KnownHostOnly = KnownHostOnly;
                options.ResumeClusterId = resumeClusterId;
                options.IsResume = true;
                options.ResumeClusterTimestamp = resumeTimestamp;

                var connect = new RemoteJoinHandler(_core,_joinHandler);
                connect.Run(options, new SshNetStreamWrapper(streamClientRead), new SshNetStreamWrapper(streamServerRead));
        }
    }
    
    /// <summary>
    /// Runs a caller-supplied connector with only the endpoint and setup set, under the handshake
    /// lock.
    /// </summary>
    public void StartWithConnector(IPEndPoint e, SetupType f,IRemoteConnector g)
    {
        lock (_connectionLock)
        {
            var options = new RemoteConnectorOptions();
            options.EndPoint = e;
            options.Setup = f;

            g.StartWithOptions(options);
        }
    }
    
    
    /// <summary>
    /// A fresh invite: the options carry no resume data and leave KnownHostOnly at its default.
    /// </summary>
    public void Invite(IPEndPoint ep, SetupType setup, Stream streamClientRead, Stream streamServerRead) {
        lock (_connectionLock)
        {


            var options = new RemoteConnectorOptions();
            options.EndPoint = ep;
            options.Setup = setup;

            var connect = new RemoteInviteHandler(_core,_joinHandler);
            connect.Run(options, new SshNetStreamWrapper(streamClientRead), new SshNetStreamWrapper(streamServerRead));

        }
    }
    
    
    /// <summary>
    /// Uses the same handler as Invite but marks the options as a resume of resumeClusterId at
    /// resumeTimestamp.
    /// </summary>
    public void InviteAsResume(IPEndPoint ep, SetupType setup, string resumeClusterId, long resumeTimestamp, Stream streamClientRead, Stream streamServerRead, bool KnownHostOnly = true) {
        lock (_connectionLock) {


           var options = new RemoteConnectorOptions();
           options.EndPoint = ep;
           options.Setup = setup;
           options.KnownHostOnly = KnownHostOnly;
           options.IsResume = true;
           options.ResumeClusterId = resumeClusterId;
           options.ResumeClusterTimestamp = resumeTimestamp;

            var connect = new RemoteInviteHandler(_core,_joinHandler);
            connect.Run(options, new SshNetStreamWrapper(streamClientRead), new SshNetStreamWrapper(streamServerRead));
        }
    }

    /// <summary>
    /// Opens its own stream pair limited to known hosts and runs only the hello exchange, returning
    /// the handler's Response, which may be null.
    /// </summary>
    public BaseClusterCommand? GetHelloResponse(IPEndPoint ep, SetupType setup) {
        lock (_connectionLock)
        {
        
            var connect = new RemoteHelloHandler(_core);
            var options = new RemoteConnectorOptions();
            options.EndPoint = ep;
            options.Setup = setup;
            options.KnownHostOnly = true;

            var (streamClientRead, streamServerRead) = _connectionBuilder.CreateStreamPair(options, _core);
            connect.Run(options, new SshNetStreamWrapper(streamServerRead), new SshNetStreamWrapper(streamClientRead));
            return connect.Response;

        }
    }
    
    /// <summary>
    /// Like GetHelloResponse, but the caller's connector opens the link itself.
    /// </summary>
    public BaseClusterCommand? ConnectForHelloResponse(IPEndPoint e, SetupType f,IRemoteConnector g)
    {
        lock (_connectionLock)
        {


            var options = new RemoteConnectorOptions();
            options.EndPoint = e;
            options.Setup = f;
            options.KnownHostOnly = true;
            g.StartWithOptions(options);
            return g.Response;
        }
    }
    
    /// <summary>
    /// Runs the hello task on existing streams, passing the cluster id and timestamp through. The
    /// lock is released on return, so the handshake NewConnect runs next is a separate locked step.
    /// </summary>
    public BaseClusterCommand? RunConnectTask(Stream e, Stream f, IRemoteConnectTask g,string h="",long i=0)
    {
        lock (_connectionLock)
        {
            g.StartWithStream(e, f,h,i);
            return g.Response;
        }
    }

    /// <summary>
    /// Starts a direct link to the client under the handshake lock.
    /// </summary>
    public void StartDirect(IPEndPoint ep, string remoteClientId) {
        lock (_connectionLock)
        {
        

            var connection = new DirectRemoteConnector(ep, remoteClientId, _core);
            connection.Connect();
        }
    }

    // connection管理
    public void SetConnection(string clientId, IRemoteConnection newConnection) {
        // Only RemoteConnection instances are accepted; any other implementation, or null, makes
        // this throw NullReferenceException.
        var conn = newConnection as RemoteConnection;
        if (conn == null) throw new NullReferenceException();

        // 古い接続を除去
        if (_connections.TryRemove(clientId, out var remove)) remove.Close();

        // The old link for this client has already been closed and removed, and the ids are set
        // before the new link is listed or started, so the map holds one entry per client id.
        conn.ClientId = clientId;
        conn.LocalClientId = _core.GetLocalClient().ClientId;

        _core.StopNetwork();

        // リストアップ
        _connections[clientId] = conn;

        // 接続スレッド開始
        conn.Start();
        // Raised only after Start, with the client id.
        RemoteConnectionStarted?.Invoke(this, clientId);
    }

    /// <summary>
    /// Cancels whatever retry loop RetryToReconnect last started; the source is static, so every
    /// instance shares it.
    /// </summary>
    public void cancelretry() {
        try {
            CancellationTokenSourceinside.Cancel();
        }
        catch (Exception ex) {
            
        }
    }

    /// <summary>
    /// Cancels any earlier retry loop and starts a new one. Each round stops the loop when it has
    /// been cancelled, when the cluster's AutoConnect is not true, or when a live link for the
    /// client already exists. Otherwise it calls the core's CreateError and checks again. An error
    /// in a round is logged and the next round follows.
    /// </summary>
    public void RetryToReconnect(string clientId) {
        try {
            CancellationTokenSourceinside.Cancel();
        }
        catch (Exception ex) {
            
        }
        // A fresh source is made per call because a cancelled one cannot be reset.
        CancellationTokenSourceinside = new CancellationTokenSource();
        Task.Run(() => {
            var tk = CancellationTokenSourceinside.Token;
            // 12 rounds × 15000 ms = 180000 ms, the same as ConnectionConstants.RECONNECT_TIMEOUT.
            for (int i = 0; i < 12; i++) {
                System.Threading.Thread.Sleep(15000);

                if (tk.IsCancellationRequested) return;

                try {
                    if (_core.GetCluster()?.AutoConnect != true) return;
                    if (_connections.ContainsKey(clientId)) {
                        if (_connections[clientId].IsClose() == false) return;
                    }

                    Debug(BuildPrivacyText(new[] { new PrivacyValue(PrivacyType.ClientID, clientId) }) + " try to reconnect");
                    _core.CreateError(clientId, false, false);
                    if (_connections.ContainsKey(clientId)) {
                        if (_connections[clientId].IsClose() == false) return;
                    }
                }
                catch (Exception ex) {
                    Debug("Reconnect failed , cause by:" + ex.ToString());

                }
            }
        }, CancellationTokenSourceinside.Token);
    }

    /// <summary>
    /// Does nothing when no link is listed for the client.
    /// </summary>
    public void Send(string clientId, BaseClusterCommand cmd) {
        if (_connections.TryGetValue(clientId, out var connection)) {
            connection.Send(cmd);
        }
    }

    /// <summary>
    /// Returns null when the client has no listed link.
    /// </summary>
    public BaseClusterCommand SendAndWaitResponse(string clientId, BaseClusterCommand cmd) {
        if (_connections.TryGetValue(clientId, out var connection)) {
            return connection.SendAndWaitResponse(cmd);
        }
        return null;
    }

    // すべての接続に送信（同期式）
    public bool SendAll(BaseClusterCommand cmd) {
        // An empty map returns true; links marked IsDisconnect are skipped and do not count as
        // failures.
        var flag = true;
        foreach (var connection in _connections.Values) {
            if (connection.IsDisconnect) {
                Debug("skipcmd:" + cmd.ToString());
                continue;
            }
            // Send sits on the left of && so it runs for every link even after an earlier failure;
            // results true, false, true give false with all three sent.
            flag = connection.Send(cmd) && flag;
        }

        return flag;
    }



    /// <summary>
    /// Sends the disconnect command and closes only if the link was not already marked. The flag is
    /// set first so SendAll skips the link while this waits, and the entry is removed either way.
    /// </summary>
    public void Remove(string clientId) {

        if (_connections.TryGetValue(clientId, out var connection)) {
            if (!connection.IsDisconnect) {
                connection.IsDisconnect = true;
                Debug("Remove connection clientid=" + BuildPrivacyText(new[] { new PrivacyValue(PrivacyType.ClientID, clientId) }));
                var disconnectCmd = _core.BuildClusterCommand(connection.LocalClientId);
                connection.SendAndWaitResponse(disconnectCmd);
                connection.Close();
            }

            _connections.TryRemove(clientId, out _);
            Debug("Remove connection clientid=" + BuildPrivacyText(new[] { new PrivacyValue(PrivacyType.ClientID, clientId) }) + " DONE");
        }
    }

    /// <summary>
    /// Drops the entry without sending, closing or marking the link.
    /// </summary>
    public void RemoveWithoutClose(string clientId) {
        if (_connections.TryGetValue(clientId, out var connection)) {
            Debug("Remove connection without close clientid=" + BuildPrivacyText(new[] { new PrivacyValue(PrivacyType.ClientID, clientId) }));
            _connections.TryRemove(clientId, out _);
        }
    }
    
    
    /// <summary>
    /// Removes the first entry whose value Equals the given link; errors are logged, not thrown.
    /// </summary>
    public void RemoveConnection(IRemoteConnection connection)
    {
            try
            {
                // The concurrent map allows removing inside foreach; break stops at the first match.
                foreach (var conn in _connections)
                {
                    if (conn.Value.Equals(connection))
                    {
                        _connections.TryRemove(conn.Key, out _);
                        break;
                    }
                }
            }
            catch (Exception e)
            {
                Error(e, "An error occurred while removing connection.");
            }
    }
    
    //When disconnect, sending command for disconnect to all clients and wait response of all clients
    public void SendAllandWaitResponseforDissconnect(BaseClusterCommand cmd)
    {
        // 各コネクションに対してタスクを作成
        var tasks = new List<Task>();

        // One task per link runs in parallel, so the total wait is about the slowest reply rather
        // than the sum. A failed send is logged and leaves its link unmarked, and with no links
        // the wait ends at once.
        foreach (var connection in _connections.Values)
        {
            
            var task = Task.Run(() => 
            {
                try 
                {
                    // コネクションにコマンドを送信し、レスポンスを待機する
                    var response = connection.SendAndWaitResponse(cmd);

                    // Marked only after a reply; RemoveAll below marks and closes every link
                    // anyway.
                    connection.IsDisconnect = true;
                }
                catch (Exception ex) 
                {
                    Error(ex, "An error occurred while sending disconnect and waiting for response.");
                }
            });
            tasks.Add(task);
            
        }

        // すべてのタスクが完了するまで待つ
        var allTasks = Task.WhenAll(tasks);
        // Blocks the calling thread; RemoveAll then closes every link and empties the map.
        allTasks.Wait(); // 同期的に完了を待つ。
        // 切断終了なのでremoveall
        RemoveAll();
        

    }

    /// <summary>
    /// Marks each link before closing it so SendAll skips it, then clears the map.
    /// </summary>
    public void RemoveAll() {
        foreach (var connection in _connections.Values) {
            connection.IsDisconnect = true;
            connection.Close();
        }
        _connections.Clear();
    }

    public bool Exist(string clientId) {
        return _connections.ContainsKey(clientId);
    }

    /// <summary>
    /// Returns null when the client is unknown.
    /// </summary>
    public string getRemotehostip(string clientId) {

        if (_connections.ContainsKey(clientId)) {
            return _connections[clientId].RemoteEp.Address.ToString();
        }
        return null;
    }

    /// <summary>
    /// Does not remove the entry from the map.
    /// </summary>
    public void DoDisconnect(string clientId) {
        if (_connections.TryGetValue(clientId, out var connection)) {

            Debug("connection(" + BuildPrivacyText(new[] { new PrivacyValue(PrivacyType.ClientID, clientId) }) + ") do disconnect");
            connection.DoDisconnect();
        }
    }
    
    // 非同期タスク処理のメインロジック
    private async Task ProcessQueueAsync()
    {
        // Runs until StopProcessing cancels. Each semaphore wait is followed by draining the whole
        // queue, so later releases for items already run just give an empty pass.
        while (!_cancellationTokenSource.Token.IsCancellationRequested)
        {
            // 新しいタスク通知まで待機
            try
            {
                await _taskAvailable.WaitAsync(_cancellationTokenSource.Token);
            }
            catch (OperationCanceledException)
            {
                // StopProcessing cancelled the wait: the loop ends normally, so its Wait does not throw.
                break;
            }

            // タスクをキューから取り出し
            while (_taskQueue.TryDequeue(out var Task))
            {
                try
                {
                    //レジューム接続時に以前の接続実行中IPアウトならひとまず接続中断
                    if(Task.ClusterId != "")
                    {
                        // An item tied to a cluster other than the current one has its source
                        // cancelled but is still started; a NewConnect item then returns
                        // OperationCanceledException at its first check.
                        if (_core.GetCluster().ClusterId != Task.ClusterId )
                        {
                            Task.CancellationSource.Cancel();
                        }
                    }
                    // タスクの実行
                    Debug("Connection Task:" + Task.ClusterId + Task.Type.ToString() + " start");
                    // Items run strictly one at a time: the next one starts only after this one
                    // ends or times out.
                    Task.Task.Start();

                    // タスクのタイムアウトを設定
                    var timeoutTask = System.Threading.Tasks.Task.Delay(ConnectionConstants.CONNECT_ALL_TASK_TIMEOUT, Task.CancellationSource.Token);
                    var completedTask = await System.Threading.Tasks.Task.WhenAny(Task.Task, timeoutTask);

                    // タスクがタイムアウトした場合
                    if (completedTask == timeoutTask)
                    {
                        // Cancelling does not stop the task: it keeps running in the background
                        // while the worker moves on, and a NewConnect item stops at its next token
                        // check.
                        Task.CancellationSource.Cancel();
                        Debug("Connection Task Time Out");
                    }


                    Debug("Connection Task:" + Task.ClusterId + Task.Type.ToString() + " finish");

                }
                catch (Exception ex)
                {
                    // タスクの失敗処理
                    Debug("Task execution error: " + ex.Message);
                }
            }
        }
        Debug("Connection Queue:close");
    }

    /// <summary>
    /// A queue entry; Type stays NewConnect because no code here sets it, and it is used only in
    /// log text.
    /// </summary>
    private class QueuedConnectTask
    {
        public Task Task { get; set; }

        public string ClusterId { get; set; }

        public CancellationTokenSource CancellationSource { get; set; }

        public ConnectTaskType Type { get; set; } = ConnectTaskType.NewConnect;

        public QueuedConnectTask(Task task, string clusterId, CancellationTokenSource cancellationSource)
        {
            Task = task;
            ClusterId = clusterId;
            CancellationSource = cancellationSource;
        }

        public enum ConnectTaskType
        {
            Invite,
            InviteAsResume,
            JoinAsResume,
            NewConnect,
        }
    }

    /// <summary>
    /// The payload for TaskExceptionOccurred.
    /// </summary>
    public class TaskExceptionEventArgs : EventArgs
    {
        public Exception Exception { get; }

        public TaskExceptionEventArgs(Exception exception)
        {
            Exception = exception;
        }
    }
    
    /// <summary>
    /// Builds the stream pair by opening two SSH clients to the same address, first on
    /// core.NetworkWritePort and then on core.NetworkPort. Each uses a 5000 ms timeout and the
    /// options' KnownHostOnly, and a failed connect throws.
    /// </summary>
    public class SshStreamConnector : ConnectionBuilder
    {
        public (System.IO.Stream streamClientRead, System.IO.Stream streamServerRead) CreateStreamPair(RemoteConnectorOptions options, IAppController core)
        {
            var ep = options.EndPoint;
            // IPEndPoint is a class, so ep2 is the same object as options.EndPoint; the port
            // changes below act on the caller's endpoint, which is left on NetworkPort.
            var ep2 = ep;
            ep2.Port = core.NetworkWritePort;
            var sshClient = new SshNetClient(ep2, core.GetSessionState());
            if (!sshClient.Connect(TimeSpan.FromMilliseconds(5000), options.KnownHostOnly)) throw new Exception($"RemoteHello connect failed {sshClient}");
            Debug($"RemoteHello secure connected {sshClient}");
            var localEp = sshClient.GetLocalIPEndpoint();
            var stream1 = new SshNetStream(sshClient);

            ep2.Port = core.NetworkPort;
            sshClient = new SshNetClient(ep2, core.GetSessionState());
            if (!sshClient.Connect(TimeSpan.FromMilliseconds(5000), options.KnownHostOnly)) throw new Exception($"RemoteHello connect failed {sshClient}");

            // Reports the first client's local endpoint to the core only after both clients have
            // connected.
            core.ConnectToEndpoint(localEp);
            var stream2 = new SshNetStream(sshClient);
            // The order is (write-port stream, network-port stream).
            return (stream1, stream2);

        }
        
    }
}
