/*
 * Downloads one remote file or directory tree over SFTP into a local path for a single request,
 * and reports progress and outcome through the Downloading event. The constructor configures the
 * client and copies the allowed source/destination pairs. Connect must succeed before Download
 * does anything. Download resolves the remote type: a regular file goes straight to DownloadFile,
 * while a directory is first sized by CaculateDir and then copied recursively by DownloadDir.
 * Status, _overallStatus and _ctsListDir are shared with Cancel and CancelAll, which can run on
 * other threads. Every per-file step and every progress chunk checks those statuses, so a change
 * stops the transfer at the next check.
 */
using SeamlessKVM.Net.Ssh;
using ShareMouseUtility;
using System;
using System.IO;
using Renci.SshNet;
using Renci.SshNet.Sftp;
using Microsoft.DevTunnels.Ssh;
using Renci.SshNet.Common;
using SeamlessKVM.Common;
using App.Kvm;
using ClusterHost;
using System.Runtime.ExceptionServices;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using DownloadStatus = SeamlessKVM.Common.SKvmFileDownloadForUi.DownloadStatus;

namespace SeamlessKVM.FileTransfer
{
    /// <summary>
    /// Holds one SFTP connection to one host and serves the queued pairs of one request. It reports
    /// each item as primary, meaning the requested root, or as part of a directory walk.
    /// </summary>
    public class SkvmSftpClient
    {
        /// <summary>
        /// Built once in the constructor and used by every call, until Disconnect disconnects and
        /// disposes it.
        /// </summary>
        private SftpClient _client = null;
        /// <summary>
        /// Included in every progress event and log line, and passed to Callback.IsValidAddress on
        /// each progress chunk.
        /// </summary>
        public readonly string _host = string.Empty;
        /// <summary>
        /// Guards _copyPaths and the connect and disconnect state changes; Download reads and
        /// removes pairs only under it.
        /// </summary>
        private readonly object _lock;
        /// <summary>
        /// A fresh GUID string for each instance, stamped into every event. Events from two
        /// instances therefore differ here even when RequestId is equal.
        /// </summary>
        private string _keyId = string.Empty;

        /// <summary>
        /// Run-wide state: CancelAll sets it to Canceled and Download resets it to Running. File
        /// steps, directory steps and progress chunks stop when it is anything else.
        /// </summary>
        private DownloadStatus _overallStatus = DownloadStatus.Invalid;
        /// <summary>
        /// Sum of regular-file sizes under a directory root, filled by CaculateDir before any byte
        /// is copied.
        /// </summary>
        private long _overallTotalSize = 0;
        /// <summary>
        /// Grows only when a whole non-empty file has been copied. DownloadDir compares it with
        /// _overallTotalSize to decide whether to report completion.
        /// </summary>
        private long _overallDownloadedSize = 0;
        /// <summary>
        /// Set only by Connect and Disconnect; the download methods and the progress callback check
        /// it at entry.
        /// </summary>
        private bool _isConnected;

        public SkvmCallback Callback;
        public uint RequestId { get; private set; }

        /// <summary>
        /// The pair being downloaded, with a leading slash forced on the source. Cancel compares
        /// against it, and OnDownloading reports directory items under it.
        /// </summary>
        public string SourceRemotePath { get; private set; }
        public string DestLocalPath { get; private set; }
        /// <summary>
        /// A handler can stop a primary file mid-transfer by setting the payload's Status to
        /// something other than Running during a progress event.
        /// </summary>
        public event EventHandler<SKvmFileDownloadForUi> Downloading;
        /// <summary>
        /// Per-request status: Cancel sets it to Canceled, and the progress callback copies in any
        /// non-Running status a handler chose.
        /// </summary>
        public DownloadStatus Status { get; private set; }

        /// <summary>
        /// Pairs still allowed to run. Download refuses any pair missing here, and the pair is
        /// removed when it finishes or is canceled.
        /// </summary>
        private List<(string, string)> _copyPaths;
        /// <summary>
        /// Created by each Download run and passed to every directory listing. Cancel, CancelAll
        /// and Download's finally cancel it, dispose it and set it to null.
        /// </summary>
        private CancellationTokenSource _ctsListDir;

        /// <summary>
        /// Defaults treat every address as valid and no host key as known, so a caller must replace
        /// IsKnownHost before Connect can succeed.
        /// </summary>
        public class SkvmCallback
        {
            /// <summary>
            /// Polled on every progress chunk; false aborts the current file with status
            /// Disconnect.
            /// </summary>
            public Func<string, bool> IsValidAddress;
            /// <summary>
            /// Receives the host, the key type name and the raw key bytes, and its result decides
            /// whether the connection may proceed.
            /// </summary>
            public Func<string, string, byte[], bool> IsKnownHost;

            public SkvmCallback()
            {
                IsValidAddress = (host) =>
                {
                    return true;
                };
                // No host key is trusted until the caller says which are known.
                IsKnownHost = (host, keyType, key) => false;
            }
        }
        /// <summary>
        /// With _doRetry false, Reconnect only resets _retryCount. Otherwise it retries while the
        /// count is at most _maxRetryCount, so counts 0 to 3 allow four reconnect attempts.
        /// </summary>
        private bool _doRetry = false;
        private int _retryCount = 0;
        private const int _maxRetryCount = 3;
        /// <summary>
        /// Only configures the client; nothing connects until Connect. copyPaths is copied, so
        /// later changes to the caller's list have no effect here.
        /// </summary>
        public SkvmSftpClient(SkvmCallback callback, string host, int port, string username, uint requestId, List<(string, string)> copyPaths)
        {
            Callback = callback;
            _host = host;
            RequestId = requestId;

            // Authentication uses only the private key from GetPrivateKey.
            _client = new SftpClient(host, port, username, new IPrivateKeySource[] { GetPrivateKey() });
            _client.ConnectionInfo.AcceptRsaHostKeysNamedBySignature();
            // The server must present a host key known for this host; any other fails Connect.
            _client.HostKeyReceived += (sender, e) => e.CanTrust = Callback.IsKnownHost(host, e.HostKeyName, e.HostKey);
            _keyId = Guid.NewGuid().ToString();
            _copyPaths = new List<(string, string)>(copyPaths);
            _isConnected = false;
            _lock = new object();
        }

        /// <summary>
        /// Returns true only when the client reports a live session. Any failure, including a
        /// rejected host key, is logged and turned into false instead of an exception.
        /// </summary>
        public bool Connect()
        {
            lock (_lock)
            {
                try
                {
                    _client.Connect();
                    _isConnected = _client.IsConnected;
                }
                catch (Exception e)
                {
                    SKvmLogger.Error(e, $"SkvmSftpClient{RequestId} Connect to {SKvmLogger.BuildPrivacyText(new PrivacyValue(PrivacyType.IP, _host))} failed");
                    _isConnected = false;
                }

                return _isConnected;
            }
        }

        /// <summary>
        /// Does nothing beyond a log line when not connected. Otherwise it disconnects and disposes
        /// the client, which this instance keeps no replacement for.
        /// </summary>
        public void Disconnect()
        {
            lock (_lock)
            {
                if (!_isConnected)
                {
                    SKvmLogger.Debug($"Disconnected {SKvmLogger.BuildPrivacyText(new PrivacyValue(PrivacyType.IP, _host))}:{RequestId}");
                    return;
                }
                SKvmLogger.Debug($"Disconnecting {SKvmLogger.BuildPrivacyText(new PrivacyValue(PrivacyType.IP, _host))}:{RequestId}");

                _client.Disconnect();
                _client.Dispose();
                _isConnected = false;
            }
        }

        /// <summary>
        /// Two cases. If the pair is the running one, Status becomes Canceled and listings are
        /// cancelled, and the next check in the transfer stops it. Example: with queue
        /// [(a,x),(b,y)] and (a,x) running, the first block fires a Canceled event and removes
        /// (a,x). The second Remove then returns false, so one event is sent. Cancelling (b,y)
        /// fires only the second block.
        /// </summary>
        public void Cancel(string sourceRemotePath, string destLocalPath)
        {
            SKvmLogger.Debug($"Cancel {SKvmLogger.BuildPrivacyText(new PrivacyValue(PrivacyType.IP, _host))}:{RequestId} {SKvmLogger.BuildPrivacyText(new PrivacyValue(PrivacyType.FilePath, sourceRemotePath))} -> {SKvmLogger.BuildPrivacyText(new PrivacyValue(PrivacyType.FilePath, destLocalPath))}");

            try
            {
                lock (_lock)
                {
                    // if this one is already in circulation, cancel it here
                    if (SourceRemotePath == sourceRemotePath && DestLocalPath == destLocalPath)
                    {
                        SKvmLogger.Debug("Cancel current download");
                        Status = DownloadStatus.Canceled;
                        Downloading?.Invoke(this, new SKvmFileDownloadForUi(RequestId, _host, _keyId, true, sourceRemotePath, destLocalPath, 0, 0, DownloadStatus.Canceled));
                        _copyPaths.Remove((sourceRemotePath, destLocalPath));
                        _ctsListDir?.Cancel();
                        _ctsListDir?.Dispose();
                        _ctsListDir = null;
                    }

                    if (_copyPaths.Remove((sourceRemotePath, destLocalPath)))
                    {
                        SKvmLogger.Debug("Cancel not in download");
                        Downloading?.Invoke(this, new SKvmFileDownloadForUi(RequestId, _host, _keyId, true, sourceRemotePath, destLocalPath, 0, 0, DownloadStatus.Canceled));
                    }
                }
            }
            catch (Exception e)
            {
                SKvmLogger.Error(e, $"Cancel failed {SKvmLogger.BuildPrivacyText(new PrivacyValue(PrivacyType.IP, _host))}:{RequestId} {SKvmLogger.BuildPrivacyText(new PrivacyValue(PrivacyType.FilePath, sourceRemotePath))} -> {SKvmLogger.BuildPrivacyText(new PrivacyValue(PrivacyType.FilePath, destLocalPath))}");
            }
        }

        /// <summary>
        /// The running pair is still in _copyPaths until Download's finally, so it also receives a
        /// Canceled event here. Setting _overallStatus stops the walk at its next check.
        /// </summary>
        public void CancelAll()
        {
            lock (_lock)
            {
                _overallStatus = DownloadStatus.Canceled;
                foreach ((string, string) it in _copyPaths)
                {
                    Downloading?.Invoke(this, new SKvmFileDownloadForUi(RequestId, _host, _keyId, true, it.Item1, it.Item2, 0, 0, DownloadStatus.Canceled));
                }

                _copyPaths.Clear();
                _ctsListDir?.Cancel();
                _ctsListDir?.Dispose();
                _ctsListDir = null;
            }
        }

        /// <summary>
        /// Returns silently when not connected or when the pair is not queued. The membership check
        /// uses the slash-normalized source, so a pair queued as "a/b" is not found under "/a/b".
        /// </summary>
        public void Download(string sourceRemotePath, string destLocalPath)
        {
            if (!_isConnected)
            {
                SKvmLogger.Debug($"sftp download. Disconnected. {SKvmLogger.BuildPrivacyText(new PrivacyValue(PrivacyType.IP, _host))}:{SKvmLogger.BuildPrivacyText(new PrivacyValue(PrivacyType.FilePath, sourceRemotePath))} -> {SKvmLogger.BuildPrivacyText(new PrivacyValue(PrivacyType.FilePath, destLocalPath))}");
                return;
            }

            try
            {
                // The properties are set before the queue check, so Cancel can match this pair as
                // soon as the check passes.
                SourceRemotePath = sourceRemotePath;
                if (!SourceRemotePath.StartsWith('/'))
                    SourceRemotePath = "/" + SourceRemotePath;
                DestLocalPath = destLocalPath;
                lock (_lock)
                {
                    if (!_copyPaths.Contains((SourceRemotePath, DestLocalPath)))
                    {
                        SKvmLogger.Debug($"Download: {SKvmLogger.BuildPrivacyText(new PrivacyValue(PrivacyType.IP, _host))}:{SKvmLogger.BuildPrivacyText(new PrivacyValue(PrivacyType.FilePath, SourceRemotePath))} -> {SKvmLogger.BuildPrivacyText(new PrivacyValue(PrivacyType.FilePath, DestLocalPath))} not in _copyPaths");
                        return;
                    }
                }

                // Both statuses and the totals are reset, so the sizes and statuses of a previous
                // run do not carry over.
                Status = DownloadStatus.Running;
                _overallStatus = DownloadStatus.Running;
                _ctsListDir = new CancellationTokenSource();
                _overallTotalSize = 0;
                _overallDownloadedSize = 0;

                // A missing or unreadable path throws here and is mapped to a status by the catch
                // blocks below.
                SftpFileAttributes attributes = _client.GetAttributes(SourceRemotePath);
                if (attributes.IsRegularFile)
                {
                    SKvmLogger.Debug(SKvmLogger.BuildPrivacyText(new PrivacyValue(PrivacyType.FilePath, SourceRemotePath)) + " is file. downloading");
                    DownloadFile(SourceRemotePath, DestLocalPath, attributes.Size, true);
                }
                else if (attributes.IsDirectory)
                {
                    SKvmLogger.Debug(SKvmLogger.BuildPrivacyText(new PrivacyValue(PrivacyType.FilePath, SourceRemotePath)) + " is dir");
                    // A placeholder total of 1 with 0 downloaded tells listeners the directory has
                    // started before sizing finishes.
                    Downloading?.Invoke(this, new SKvmFileDownloadForUi(RequestId, _host, _keyId, true, SourceRemotePath, DestLocalPath, 1, 0, DownloadStatus.Running));
                    // Sizing must finish first so that _overallTotalSize is complete when
                    // DownloadDir compares it. Wait blocks this thread and wraps task failures in
                    // AggregateException.
                    CaculateDir(SourceRemotePath).Wait();
                    DownloadDir(SourceRemotePath, DestLocalPath, true).Wait();
                    // Final event for a directory root, carrying the overall sizes and whatever
                    // _overallStatus ended as.
                    Downloading?.Invoke(this, new SKvmFileDownloadForUi(RequestId, _host, _keyId, true, SourceRemotePath, DestLocalPath, _overallTotalSize, _overallDownloadedSize, _overallStatus));
                }
                else
                {
                    SKvmLogger.Debug("Unsupport file type");
                    // Entries that are neither regular files nor directories end here, and the
                    // general catch turns the message into a status.
                    throw new Exception("SSH_FX_PERMISSION_DENIED");
                }
            }
            catch (AggregateException ae)
            {
                SKvmLogger.Error($"SFTP download failed, AggregateException, {SKvmLogger.BuildPrivacyText(new PrivacyValue(PrivacyType.IP, _host))}:{SKvmLogger.BuildPrivacyText(new PrivacyValue(PrivacyType.FilePath, SourceRemotePath))} -> {SKvmLogger.BuildPrivacyText(new PrivacyValue(PrivacyType.FilePath, DestLocalPath))}");
                bool handled = false;
                foreach (Exception e in ae.Flatten().InnerExceptions)
                {
                    SKvmLogger.Error($"AggregateException: {e}");
                    if (e is TaskCanceledException)
                    {
                        Downloading?.Invoke(this, new SKvmFileDownloadForUi(RequestId, _host, _keyId, true, SourceRemotePath, DestLocalPath, 0, 0, DownloadStatus.Canceled));
                        handled = true;
                        break;
                    }
                    else if (e is Renci.SshNet.Common.SftpPermissionDeniedException)
                    {
                        Downloading?.Invoke(this, new SKvmFileDownloadForUi(RequestId, _host, _keyId, true, SourceRemotePath, DestLocalPath, 0, 0, DownloadStatus.PermissionDenied));
                        handled = true;
                        break;
                    }
                    else
                    {
                        Downloading?.Invoke(this, new SKvmFileDownloadForUi(RequestId, _host, _keyId, true, SourceRemotePath, DestLocalPath, 0, 0, SKvmFileDownloadForUi.SftpStatusToDownloadStatus(e.Message)));
                        handled = true;
                        break;
                    }
                }
                if (!handled) //unhandled
                {
                    Downloading?.Invoke(this, new SKvmFileDownloadForUi(RequestId, _host, _keyId, true, SourceRemotePath, DestLocalPath, 0, 0, DownloadStatus.Error));
                }
            }
            catch (Exception e)
            {
                SKvmLogger.Error(e, $"SFTP download failed, {SKvmLogger.BuildPrivacyText(new PrivacyValue(PrivacyType.IP, _host))}:{SKvmLogger.BuildPrivacyText(new PrivacyValue(PrivacyType.FilePath, SourceRemotePath))} -> {SKvmLogger.BuildPrivacyText(new PrivacyValue(PrivacyType.FilePath, DestLocalPath))}");
                // Uses the raw arguments rather than the normalized properties, so the event shows
                // the paths exactly as the caller passed them.
                Downloading?.Invoke(this, new SKvmFileDownloadForUi(RequestId, _host, _keyId, true, sourceRemotePath, destLocalPath, 0, 0, SKvmFileDownloadForUi.SftpStatusToDownloadStatus(e.Message)));
            }
            finally
            {
                _ctsListDir?.Cancel();
                _ctsListDir?.Dispose();
                _ctsListDir = null;
                lock (_lock)
                {
                    _copyPaths.Remove((SourceRemotePath, DestLocalPath));
                }
            }
        }

        /// <summary>
        /// Loads one RSA identity whose type, length and id come from KeyDefaults.
        /// </summary>
        private IPrivateKeySource GetPrivateKey()
        {
            return KeyExporter.GetPrivateKeyFile(new KeyDescriptor(KeyDefaults.RSA_KEY_TYPE, KeyDefaults.RSA_KEY_LENGTH, KeyDefaults.IdentityGuid));
        }

        /// <summary>
        /// Each retry disconnects if still connected, increments the counter and connects again.
        /// Once the counter passes _maxRetryCount, the method does nothing.
        /// </summary>
        private void Reconnect()
        {
            if (_doRetry == false)
            {
                _retryCount = 0;
            }
            else if (_retryCount <= _maxRetryCount)
            {
                SKvmLogger.Debug($"sftp connect retry. retryCount={_retryCount}");
                if (_client.IsConnected)
                    _client.Disconnect();
                _retryCount++;
                _client.Connect();
            }
        }

        /// <summary>
        /// Checks run in order: connection, overall status, request status, then local name. A
        /// failure reports through ReportStatus and returns before the local file is opened.
        /// </summary>
        private void DownloadFile(string sourceRemotePath, string destLocalPath, long fileLength, bool isPrimary)
        {
            if (!_isConnected)
            {
                SKvmLogger.Debug($"sftp download file. Disconnected. {SKvmLogger.BuildPrivacyText(new PrivacyValue(PrivacyType.IP, _host))}:{SKvmLogger.BuildPrivacyText(new PrivacyValue(PrivacyType.FilePath, sourceRemotePath))} -> {SKvmLogger.BuildPrivacyText(new PrivacyValue(PrivacyType.FilePath, destLocalPath))}");
                return;
            }

            if (_overallStatus != DownloadStatus.Running)
            {
                SKvmLogger.Debug($"sftp download file, _overallStatus={_overallStatus}. {SKvmLogger.BuildPrivacyText(new PrivacyValue(PrivacyType.IP, _host))}:{SKvmLogger.BuildPrivacyText(new PrivacyValue(PrivacyType.FilePath, sourceRemotePath))} -> {SKvmLogger.BuildPrivacyText(new PrivacyValue(PrivacyType.FilePath, destLocalPath))}");
                ReportStatus(isPrimary, sourceRemotePath, destLocalPath, _overallStatus);
                return;
            }

            if (Status != DownloadStatus.Running)
            {
                SKvmLogger.Debug($"sftp download file, Status={Status}. {SKvmLogger.BuildPrivacyText(new PrivacyValue(PrivacyType.IP, _host))}:{SKvmLogger.BuildPrivacyText(new PrivacyValue(PrivacyType.FilePath, sourceRemotePath))} -> {SKvmLogger.BuildPrivacyText(new PrivacyValue(PrivacyType.FilePath, destLocalPath))}");
                ReportStatus(isPrimary, sourceRemotePath, destLocalPath, Status);
                return;
            }

            // Only the last path component is checked; directory parts of destLocalPath are not.
            if (IsInvalidFileName(Path.GetFileName(destLocalPath)))
            {
                SKvmLogger.Debug($"sftp download file, invalid filename. {SKvmLogger.BuildPrivacyText(new PrivacyValue(PrivacyType.IP, _host))} : {SKvmLogger.BuildPrivacyText(new PrivacyValue(PrivacyType.FilePath, sourceRemotePath))}  ->  {SKvmLogger.BuildPrivacyText(new PrivacyValue(PrivacyType.FilePath, destLocalPath))}");
                ReportStatus(isPrimary, sourceRemotePath, destLocalPath, DownloadStatus.InvalidFileName);
                return;
            }

            if (!sourceRemotePath.StartsWith('/'))
                sourceRemotePath = "/" + sourceRemotePath;

            try
            {
                using (FileStream fs = FileHelper.OpenForWrite(destLocalPath))
                {
                    // The start event goes out before any byte arrives. A zero length is shown as
                    // a total of 1 by DownloadStarted.
                    DownloadStarted(isPrimary, sourceRemotePath, destLocalPath, fileLength);
                    // An empty remote file needs no transfer. Attributes and the finish event
                    // still follow, and _overallDownloadedSize is unchanged, matching the 0 that
                    // CaculateDir added.
                    if (fileLength == 0)
                    {
                        // fs is empty
                    }
                    else
                    {
                        // synchronous
                        IAsyncResult asyncr = null;
                        // The callback runs once per received chunk with c, the bytes written so
                        // far. Setting IsDownloadCanceled makes the library stop the transfer.
                        asyncr = _client.BeginDownloadFile(sourceRemotePath, fs,
                            null,
                            null,
                            (c) =>
                            {
                                // asyncr stays null until BeginDownloadFile returns, so each use
                                // below is null-checked.
                                SftpDownloadAsyncResult sftpDowloadAsyncResult = (SftpDownloadAsyncResult)asyncr;

                                if (!_isConnected)
                                {
                                    // The logged percent is integer math. For example, c = 512 and
                                    // fileLength = 2048 give 51200 / 2048 = 25.
                                    SKvmLogger.Debug($"BeginDownloadFile, disconnected. {SKvmLogger.BuildPrivacyText(new PrivacyValue(PrivacyType.IP, _host))}:{SKvmLogger.BuildPrivacyText(new PrivacyValue(PrivacyType.FilePath, sourceRemotePath))} -> {SKvmLogger.BuildPrivacyText(new PrivacyValue(PrivacyType.FilePath, destLocalPath))} {(long)(c * 100) / fileLength}%");
                                    if (sftpDowloadAsyncResult != null)
                                        sftpDowloadAsyncResult.IsDownloadCanceled = true;
                                    return;
                                }

                                if (_overallStatus != DownloadStatus.Running)
                                {
                                    SKvmLogger.Debug($"sftp _overallStatus={_overallStatus}. cancel {SKvmLogger.BuildPrivacyText(new PrivacyValue(PrivacyType.IP, _host))}:{SKvmLogger.BuildPrivacyText(new PrivacyValue(PrivacyType.FilePath, sourceRemotePath))} -> {SKvmLogger.BuildPrivacyText(new PrivacyValue(PrivacyType.FilePath, destLocalPath))} {(long)(c * 100) / fileLength}%");
                                    if (sftpDowloadAsyncResult != null)
                                        sftpDowloadAsyncResult.IsDownloadCanceled = true;
                                    ReportStatus(isPrimary, sourceRemotePath, destLocalPath, _overallStatus);
                                    return;
                                }

                                if (Status != DownloadStatus.Running)
                                {
                                    SKvmLogger.Debug($"sftp Status={Status}. cancel {SKvmLogger.BuildPrivacyText(new PrivacyValue(PrivacyType.IP, _host))}:{SKvmLogger.BuildPrivacyText(new PrivacyValue(PrivacyType.FilePath, sourceRemotePath))} -> {SKvmLogger.BuildPrivacyText(new PrivacyValue(PrivacyType.FilePath, destLocalPath))} {(long)(c * 100) / fileLength}%");
                                    if (sftpDowloadAsyncResult != null)
                                        sftpDowloadAsyncResult.IsDownloadCanceled = true;
                                    ReportStatus(isPrimary, sourceRemotePath, destLocalPath, Status);
                                    return;
                                }

                                // The payload is built before the checks so the address check and
                                // the handler can change its Status.
                                SKvmFileDownloadForUi skvmDownloadForUi = new SKvmFileDownloadForUi(RequestId, _host, _keyId, isPrimary, sourceRemotePath, destLocalPath, fileLength, (long)c, DownloadStatus.Running);
                                // After an earlier chunk cancelled the transfer, later chunks send
                                // no more events.
                                if ((sftpDowloadAsyncResult != null && sftpDowloadAsyncResult.IsDownloadCanceled))
                                {
                                    return;
                                }

                                // cancel current downloading
                                if (!Callback.IsValidAddress(_host))
                                {
                                    SKvmLogger.Debug($"{SKvmLogger.BuildPrivacyText(new PrivacyValue(PrivacyType.IP, _host))} is not in cluster or online, abort {SKvmLogger.BuildPrivacyText(new PrivacyValue(PrivacyType.FilePath, skvmDownloadForUi.SrcPath))} -> {SKvmLogger.BuildPrivacyText(new PrivacyValue(PrivacyType.FilePath, skvmDownloadForUi.DestPath))} {(long)(c * 100) / fileLength}%");
                                    if (sftpDowloadAsyncResult != null)
                                        sftpDowloadAsyncResult.IsDownloadCanceled = true;
                                    skvmDownloadForUi.Status = DownloadStatus.Disconnect;
                                }

                                // For a non-primary file, listeners see the overall totals instead
                                // of this file's bytes. Example: with a total of 3000 and one
                                // 1000-byte file done, events show 1000 of 3000 until the second
                                // file completes.
                                OnDownloading(skvmDownloadForUi);

                                // Copying the status into Status also stops the remaining files
                                // and directories, and makes the code after EndDownloadFile delete
                                // this partial file.
                                if (skvmDownloadForUi.Status != DownloadStatus.Running) // canceled by ui
                                {
                                    SKvmLogger.Debug($"sftp status from ui: {SKvmLogger.BuildPrivacyText(new PrivacyValue(PrivacyType.FilePath, skvmDownloadForUi.SrcPath))} -> {SKvmLogger.BuildPrivacyText(new PrivacyValue(PrivacyType.FilePath, skvmDownloadForUi.DestPath))} {(long)(c * 100) / fileLength}% {skvmDownloadForUi.Status}");
                                    if (sftpDowloadAsyncResult != null)
                                        sftpDowloadAsyncResult.IsDownloadCanceled = true;
                                    Status = skvmDownloadForUi.Status;
                                }

                                if (fileLength == (long)c)
                                    SKvmLogger.Debug($"sftp download({SKvmLogger.BuildPrivacyText(new PrivacyValue(PrivacyType.FilePath, sourceRemotePath))}) completed, {fileLength} bytes");
                            });
                        // Blocks until the transfer ends or is cancelled, and rethrows transfer
                        // errors into the catch below.
                        _client.EndDownloadFile(asyncr);
                        // A stopped transfer leaves its partial file deleted, adds nothing to the
                        // downloaded total and sends no finish event.
                        if (_overallStatus != DownloadStatus.Running || Status != DownloadStatus.Running)
                        {
                            SKvmLogger.Debug($"sftp Status={Status}, _overallStatus={_overallStatus}, not set file attribue");
                            FileHelper.DeleteFile(destLocalPath);
                            return;
                        }
                        // Only completed files count, which keeps the equality check in
                        // DownloadDir exact.
                        _overallDownloadedSize += fileLength;
                    }

                    SKvmLogger.Debug("set file attritubes: " + SKvmLogger.BuildPrivacyText(new PrivacyValue(PrivacyType.FilePath, destLocalPath)));
                    // set file attributes
                    SftpFileAttributes attributes = _client.GetAttributes(sourceRemotePath);
                    File.SetLastWriteTime(destLocalPath, attributes.LastWriteTime);
                    File.SetLastAccessTime(destLocalPath, attributes.LastAccessTime);
                    if (!attributes.OwnerCanWrite && !attributes.GroupCanWrite && !attributes.OthersCanWrite)
                        File.SetAttributes(destLocalPath, File.GetAttributes(destLocalPath) | FileAttributes.ReadOnly);

                    // A finish event reports downloaded equal to total for this file.
                    DownloadFinished(isPrimary, sourceRemotePath, destLocalPath, fileLength);
                }
            }
            catch (Exception e)
            {
                SKvmLogger.Error(e, $"sftp download file error. {SKvmLogger.BuildPrivacyText(new PrivacyValue(PrivacyType.IP, _host))}:{SKvmLogger.BuildPrivacyText(new PrivacyValue(PrivacyType.FilePath, sourceRemotePath))} -> {SKvmLogger.BuildPrivacyText(new PrivacyValue(PrivacyType.FilePath, destLocalPath))}");

                // The subclasses of IOException are listed before IOException, so only the
                // remaining IO errors map to ConcurrentWrite. ArgumentNullException is also listed
                // ahead of its base ArgumentException.
                DownloadStatus status = DownloadStatus.Error;
                switch (e)
                {
                    case FileNotFoundException fnfe:
                        status = DownloadStatus.NoSuchFile;
                        break;
                    case UnauthorizedAccessException uaee:
                        status = DownloadStatus.PermissionDeniedLocal;
                        break;
                    case ArgumentNullException ane:
                    case ArgumentException argumentException:
                    case PathTooLongException pathTooLongException:
                    case DirectoryNotFoundException directoryNotFoundException:
                    case NotSupportedException notSupportedException:
                        status = DownloadStatus.InvalidFileName;
                        break;
                    case IOException ioe:
                        status = DownloadStatus.ConcurrentWrite;
                        break;
                    case Microsoft.DevTunnels.Ssh.SshConnectionException se:
                    case Renci.SshNet.Common.SshConnectionException sce:
                        SKvmLogger.Debug("sftp connect failed and retry failed");
                        status = DownloadStatus.Disconnect;
                        break;
                    default:
                        status = SKvmFileDownloadForUi.SftpStatusToDownloadStatus(e.Message);
                        break;
                }

                ReportStatus(isPrimary, sourceRemotePath, destLocalPath, status);
                // Any failure after the file was opened removes the local file, so no partial file
                // is left under the destination name.
                FileHelper.DeleteFile(destLocalPath);
            }
        }

        /// <summary>
        /// Recursively adds regular-file sizes to _overallTotalSize, awaiting each subdirectory in
        /// turn. It skips "." and "..", and other entry types add nothing, matching what
        /// DownloadDir copies. The listing uses _ctsListDir's token, so cancelling it stops the
        /// walk.
        /// </summary>
        private async Task CaculateDir(string sourceRemotePath)
        {
            if (!_isConnected)
            {
                SKvmLogger.Debug($"caculate dir. Disconnected. {SKvmLogger.BuildPrivacyText(new PrivacyValue(PrivacyType.IP, _host))}:{SKvmLogger.BuildPrivacyText(new PrivacyValue(PrivacyType.FilePath, sourceRemotePath))}");
                return;
            }

            if (!sourceRemotePath.StartsWith('/'))
                sourceRemotePath = "/" + sourceRemotePath;

            var enumerator = _client.ListDirectoryAsync(sourceRemotePath, _ctsListDir.Token).GetAsyncEnumerator();

            try
            {
                while (await enumerator.MoveNextAsync())
                {
                    ISftpFile sftpFileInfo = enumerator.Current;
                    if (!_isConnected)
                    {
                        SKvmLogger.Debug($"caculate dir loop. Disconnected. {SKvmLogger.BuildPrivacyText(new PrivacyValue(PrivacyType.IP, _host))}:{SKvmLogger.BuildPrivacyText(new PrivacyValue(PrivacyType.FilePath, sourceRemotePath))}");
                        break;
                    }

                    if (sftpFileInfo.Name == "." || sftpFileInfo.Name == "..")
                        continue;

                    if (sftpFileInfo.IsDirectory)
                    {
                        SKvmLogger.Debug("caculate sub dir: " + SKvmLogger.BuildPrivacyText(new PrivacyValue(PrivacyType.FilePath, sftpFileInfo.FullName)));
                        await CaculateDir(sftpFileInfo.FullName); // caculate subdirectories recursively
                    }
                    else if (sftpFileInfo.IsRegularFile) // is file
                    {
                        _overallTotalSize += sftpFileInfo.Length;
                    }
                }
            }
            catch (Exception e)
            {
                // Rethrows with the original stack trace, and the finally still disposes the
                // enumerator.
                ExceptionDispatchInfo.Capture(e).Throw();
            }
            finally
            {
                if (enumerator != null)
                {
                    await enumerator.DisposeAsync();
                }
            }
        }

        /// <summary>
        /// Applies the same entry checks as DownloadFile. It then creates the local directory,
        /// copies its times, and copies entries one by one, blocking on each subdirectory. Its own
        /// failures are reported through ReportStatus rather than thrown, so a failing subdirectory
        /// does not end the parent's loop.
        /// </summary>
        private async Task DownloadDir(string sourceRemotePath, string destLocalPath, bool isPrimary)
        {
            if (!_isConnected)
            {
                SKvmLogger.Debug($"sftp download dir. Disconnected. {SKvmLogger.BuildPrivacyText(new PrivacyValue(PrivacyType.IP, _host))}:{SKvmLogger.BuildPrivacyText(new PrivacyValue(PrivacyType.FilePath, sourceRemotePath))} -> {SKvmLogger.BuildPrivacyText(new PrivacyValue(PrivacyType.FilePath, destLocalPath))}");
                return;
            }

            if (_overallStatus != DownloadStatus.Running)
            {
                SKvmLogger.Debug($"sftp download dir, _overallStatus={_overallStatus}. {SKvmLogger.BuildPrivacyText(new PrivacyValue(PrivacyType.IP, _host))}:{SKvmLogger.BuildPrivacyText(new PrivacyValue(PrivacyType.FilePath, sourceRemotePath))} -> {SKvmLogger.BuildPrivacyText(new PrivacyValue(PrivacyType.FilePath, destLocalPath))}");
                ReportStatus(isPrimary, sourceRemotePath, destLocalPath, _overallStatus);
                return;
            }

            if (Status != DownloadStatus.Running)
            {
                SKvmLogger.Debug($"sftp download dir, Status={Status}. {SKvmLogger.BuildPrivacyText(new PrivacyValue(PrivacyType.IP, _host))}:{SKvmLogger.BuildPrivacyText(new PrivacyValue(PrivacyType.FilePath, sourceRemotePath))} -> {SKvmLogger.BuildPrivacyText(new PrivacyValue(PrivacyType.FilePath, destLocalPath))}");
                ReportStatus(isPrimary, sourceRemotePath, destLocalPath, Status);
                return;
            }

            if (IsInvalidFileName(Path.GetFileName(destLocalPath)))
            {
                SKvmLogger.Debug($"sftp download dir, invalid filename. {SKvmLogger.BuildPrivacyText(new PrivacyValue(PrivacyType.IP, _host))}:{SKvmLogger.BuildPrivacyText(new PrivacyValue(PrivacyType.FilePath, sourceRemotePath))} -> {SKvmLogger.BuildPrivacyText(new PrivacyValue(PrivacyType.FilePath, destLocalPath))}");
                ReportStatus(isPrimary, sourceRemotePath, destLocalPath, DownloadStatus.InvalidFileName);
                return;
            }

            if (!sourceRemotePath.StartsWith('/'))
                sourceRemotePath = "/" + sourceRemotePath;

            try
            {
                FileHelper.CreateDirectory(destLocalPath);

                // set dir attributes
                SKvmLogger.Debug("set dir attritubes: " + SKvmLogger.BuildPrivacyText(new PrivacyValue(PrivacyType.FilePath, destLocalPath)));
                SftpFileAttributes attributes = _client.GetAttributes(sourceRemotePath);
                Directory.SetLastWriteTime(destLocalPath, attributes.LastWriteTime);
                Directory.SetLastAccessTime(destLocalPath, attributes.LastAccessTime);

                var enumerator = _client.ListDirectoryAsync(sourceRemotePath, _ctsListDir.Token).GetAsyncEnumerator();
                try
                {
                    while (await enumerator.MoveNextAsync())
                    {
                        ISftpFile sftpFileInfo = enumerator.Current;

                        if (sftpFileInfo.Name == "." || sftpFileInfo.Name == "..")
                            continue;

                        string localFileName = Path.Combine(destLocalPath, sftpFileInfo.Name);
                        if (sftpFileInfo.IsDirectory) // is dir
                        {
                            SKvmLogger.Debug("sftp travel dir: " + SKvmLogger.BuildPrivacyText(new PrivacyValue(PrivacyType.FilePath, sftpFileInfo.FullName)));
                            // Wait is used because the nested call ends in its own catch, so a
                            // failing subdirectory returns normally here.
                            DownloadDir(sftpFileInfo.FullName, localFileName, false).Wait(); // download directories recursively
                        }
                        else if (sftpFileInfo.IsRegularFile) // is file
                        {
                            SKvmLogger.Debug("sftp " + SKvmLogger.BuildPrivacyText(new PrivacyValue(PrivacyType.FilePath, sftpFileInfo.FullName)) + " to " + SKvmLogger.BuildPrivacyText(new PrivacyValue(PrivacyType.FilePath, localFileName)));
                            DownloadFile(sftpFileInfo.FullName, localFileName, sftpFileInfo.Length, false);
                        }

                        // Checked after every entry, so a cancel or disconnect ends the walk
                        // before the next entry.
                        if (!_isConnected || _overallStatus != DownloadStatus.Running || Status != DownloadStatus.Running)
                            break;
                    }
                }
                catch (Exception e)
                {
                    ExceptionDispatchInfo.Capture(e).Throw();
                }
                finally
                {
                    if (enumerator != null)
                    {
                        await enumerator.DisposeAsync();
                    }
                }

                // Finish is reported only when every byte counted by sizing was copied. For
                // example, a total of 3000 with 2000 downloaded after a skipped invalid name sends
                // no finish event. Subdirectories compare the same run-wide totals, so they
                // usually do not qualify before the last file.
                if (_isConnected && _overallStatus == DownloadStatus.Running && Status == DownloadStatus.Running && _overallDownloadedSize == _overallTotalSize)
                    DownloadFinished(isPrimary, sourceRemotePath, destLocalPath, _overallTotalSize);
            }
            catch (Exception e)
            {
                SKvmLogger.Error(e, $"sftp download dir error. {SKvmLogger.BuildPrivacyText(new PrivacyValue(PrivacyType.IP, _host))}:{SKvmLogger.BuildPrivacyText(new PrivacyValue(PrivacyType.FilePath, sourceRemotePath))} -> {SKvmLogger.BuildPrivacyText(new PrivacyValue(PrivacyType.FilePath, destLocalPath))}");

                DownloadStatus status = DownloadStatus.Error;
                // Unlike DownloadFile, every IOException here, including plain ones, maps to
                // InvalidFileName, and a cancelled listing maps to Canceled.
                switch (e)
                {
                    case UnauthorizedAccessException uaee:
                        status = DownloadStatus.PermissionDeniedLocal;
                        break;
                    case PathTooLongException pathTooLongException:
                    case System.IO.FileNotFoundException fileNotFoundException:
                    case System.IO.DirectoryNotFoundException directoryNotFoundException:
                    case System.IO.IOException ioException:
                    case ArgumentNullException argumentNullException:
                    case ArgumentException argumentException:
                    case NotSupportedException notSupportedException:
                        status = DownloadStatus.InvalidFileName;
                        break;
                    case TaskCanceledException:
                        status = DownloadStatus.Canceled;
                        break;
                    default:
                        status = SKvmFileDownloadForUi.SftpStatusToDownloadStatus(e.Message);
                        break;
                }
                ReportStatus(isPrimary, sourceRemotePath, destLocalPath, status);
            }
        }

        /// <summary>
        /// Tests against the platform's invalid file-name characters. On Windows, "a:b" returns
        /// true because ':' is in that set.
        /// </summary>
        private bool IsInvalidFileName(string fn)
        {
            char[] invalids = Path.GetInvalidFileNameChars();
            if (fn.IndexOfAny(invalids) >= 0)
            {
                SKvmLogger.Debug("Invalid file name: " + SKvmLogger.BuildPrivacyText(new PrivacyValue(PrivacyType.FilePath, fn)));
                return true;
            }

            return false;
        }

        /// <summary>
        /// A size of 0 is raised to 1 so the event never shows a zero total.
        /// </summary>
        private void DownloadStarted(bool isPrimary, string filename, string destLocalPath, long size = 1)
        {
            if (size == 0)
                size = 1;
            OnDownloading(new SKvmFileDownloadForUi(RequestId, _host, _keyId, isPrimary, filename, destLocalPath, size, 0, DownloadStatus.Running));
        }

        /// <summary>
        /// Reports downloaded equal to total; a size of 0 becomes 1 of 1.
        /// </summary>
        private void DownloadFinished(bool isPrimary, string filename, string destLocalPath, long size = 1)
        {
            if (size == 0)
                size = 1;
            OnDownloading(new SKvmFileDownloadForUi(RequestId, _host, _keyId, isPrimary, filename, destLocalPath, size, size, DownloadStatus.Running));
        }

        private void ReportStatus(bool isPrimary, string filename, string destLocalPath, long totalSize, long downloadedSize, DownloadStatus status)
        {
            OnDownloading(new SKvmFileDownloadForUi(RequestId, _host, _keyId, isPrimary, filename, destLocalPath, totalSize, downloadedSize, status));
        }

        /// <summary>
        /// Status-only reports carry zero sizes.
        /// </summary>
        private void ReportStatus(bool isPrimary, string filename, string destLocalPath, DownloadStatus status)
        {
            OnDownloading(new SKvmFileDownloadForUi(RequestId, _host, _keyId, isPrimary, filename, destLocalPath, 0, 0, status));
        }

        /// <summary>
        /// Primary events pass through unchanged. Non-primary events are replaced by a new event
        /// for the root pair with the overall sizes, keeping only the status. A handler's change to
        /// that new object's Status therefore does not reach the per-chunk check in DownloadFile.
        /// </summary>
        private void OnDownloading(SKvmFileDownloadForUi info)
        {
            if (info.IsPrimary)
            {
                Downloading?.Invoke(this, info);
            }
            else
            {
                SKvmFileDownloadForUi overall = new SKvmFileDownloadForUi(RequestId, _host, _keyId, true, SourceRemotePath, DestLocalPath, _overallTotalSize, _overallDownloadedSize, info.Status);
                Downloading?.Invoke(this, overall);
            }
        }
    }
}
