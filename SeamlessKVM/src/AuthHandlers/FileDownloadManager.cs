/*
 * Two classes cover both ends of a file download between clients. The server side, once started,
 * turns a request for a file path into a response command that carries the file's bytes, but only
 * for paths inside the offered whitelist; any other request gets an error command with the same
 * command id. The manager side keeps destination paths keyed by command id. When a response
 * arrives, it writes the bytes to the path stored under that id. Reflection is used to count how
 * many subscribers each public event has.
 */
using System;
using System.Reflection;
using App.Kvm;
using ClusterHost;
using Google.Protobuf;
using SeamlessKVM;
using SeamlessKVM.Common.Proto;
using SeamlessKVM.Common;
using SeamlessKVM.FileTransfer;
using System.Collections.Generic;
using System.IO;

namespace AuthHandlers
{
    // Downloads source paths from source client to destination folder in this client
    internal class FileDownloadManager : IDownloadManager
    {
        private readonly IAppController _remoteOp;
        
        
        public event EventHandler<SKvmFileDownloadForUi>? Downloading;
        public event EventHandler<SKvmFileOverwritePromptArg>? OverwritePrompt;

        private bool Enable = false;

        /// <summary>
        /// Maps a command id to the full destination file path that its response bytes will be
        /// written to; each entry is removed when its response is handled.
        /// </summary>
        private readonly Dictionary<ulong, string> _dstPaths = new Dictionary<ulong, string>();

        public FileDownloadManager(IAppController remoteOp)
        {
            _remoteOp = remoteOp;
        }

        public void Start(int port)
        {
            Enable = true;
        }

        public void Stop()
        {
            Enable = false;
        }

        /// <summary>
        /// Puts the source file's name in the destination folder, for example "C:\a\b.txt" and
        /// "D:\out" give "D:\out\b.txt".
        /// </summary>
        private string GetUniquePathOnOverwrite(string srcPath, string dstPath)
        {
            string fileName = Path.GetFileName(srcPath);
            string newFilePath = Path.Combine(dstPath, fileName);
            return newFilePath;
        }

        // this method is called only after request() but considering concurrency, use dicitonary anyway
        private void OnDownloadResponse(ulong cId, byte[] data)
        {
            // Looks up and removes the entry before writing, so a second response with the same
            // cId is logged as an error instead of being written again.
            SKvmLogger.Debug($"Start process download response cId={cId}");

            if (!_dstPaths.TryGetValue(cId, out string? dp))
            {
                SKvmLogger.Error($"Can't process download response because dst path not exist cId={cId}");
                return;
            }

            _dstPaths.Remove(cId);

            try
            {
                // Creates or overwrites the file at dp with the full response; any IO failure is
                // caught and logged, and the entry is already gone by then.
                File.WriteAllBytes(dp, data);
                ShellNotifier.NotifyUpdateItem(dp);
                SKvmLogger.Info($"Downloaded cId={cId} dstPath={dp}");
            }
            catch (Exception ex)
            {
                SKvmLogger.Error(ex, $"Can't process download response because failed to write file cId={cId} dstPath={dp}");
            }
        }

        /// <summary>
        /// Returns one count per public event, and a count is 0 when an event has no subscribers.
        /// </summary>
        public Dictionary<string, int> GetEventHandlersSubscribeCount()
        {
            Dictionary<string, int> counts = new Dictionary<string, int>();
            foreach (EventInfo ev in GetType().GetEvents())
            {
                try
                {
                    if (ev == null)
                    {
                        continue;
                    }

                    // Field-like events are backed by a private instance field with the event's
                    // name; an event without such a field is skipped.
                    FieldInfo field = GetEventField(ev);
                    if (field == null)
                    {
                        continue;
                    }

                    Delegate handler = (Delegate)field.GetValue(this);
                    // Add throws on a duplicate name, but the catch below logs it so the loop goes
                    // on with the remaining events.
                    counts.Add(ev.Name, handler?.GetInvocationList()?.Length ?? 0);
                }
                catch (Exception ex)
                {
                    SKvmLogger.Error(ex, "list EventHandler failed");
                }
            }
            return counts;
        }

        public void ErrorRequest(string sourceClientId, List<string> sourcePaths, string dstFolder, SKvmFileDownloadForUi.DownloadStatus status)
        {
        }

        /// <summary>
        /// Reads the private backing field of the event with the same name.
        /// </summary>
        private FieldInfo GetEventField(EventInfo ev)
        {
            return GetType().GetField(ev.Name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.GetField);
        }
    }

    // server actually send the path a client wants to download
    internal class FileDownloadServer : IDownloadServer
    {
        private readonly IAppController _remoteOp;
        private bool Enable = false;
        private List<FileItem> _whiteListPaths = new List<FileItem>();

        public FileDownloadServer(IAppController remoteOp)
        {
            _remoteOp = remoteOp;
        }

        public void Start(int port)
        {
            Enable = true;
        }

        public void Stop()
        {
            Enable = false;
        }

        // get download response for client client
        public BaseClusterCommand GetResponse(ulong cId, string requestClientId, string filePath)
        {
            // again, this is FromClientId
            if (!Enable)
            {
                // Callers get null here, not an error command, so they must check for null before
                // sending.
                SKvmLogger.Warning("DownloadManager is disabled");
                return null;
            }

            try
            {
                SKvmLogger.Debug($"Start get download response cId={cId} requestClientId={SKvmLogger.BuildPrivacyText(new PrivacyValue[] { new PrivacyValue(PrivacyType.ClientID, requestClientId) })} filePath={filePath}");
                // Paths outside the whitelist get the same error type as read failures.
                if (!IsInWhiteListPaths(filePath, out _))
                {
                    return CommandFactory.CreateError(cId, ErrorType.UnknownError);
                }
                // The whole file is loaded into memory, and CopyFrom copies it again into the
                // protobuf message.
                var data = System.IO.File.ReadAllBytes(filePath);
                SKvmLogger.Debug($"End get download response cId={cId} requestClientId={SKvmLogger.BuildPrivacyText(new PrivacyValue[] { new PrivacyValue(PrivacyType.ClientID, requestClientId) })} filePath={filePath}");
                return CommandFactory.CreateDownloadResponse(cId, ByteString.CopyFrom(data));
            }
            catch (Exception ex)
            {
                SKvmLogger.Error(ex, $"Can't reply download request cId={cId} requestClientId={SKvmLogger.BuildPrivacyText(new PrivacyValue[] { new PrivacyValue(PrivacyType.ClientID, requestClientId) })} filePath={filePath}");
                return CommandFactory.CreateError(cId, ErrorType.UnknownError);
            }

        }

        public void SetWhiteListPaths(List<FileItem> paths)
        {
            // A null list becomes an empty one, so every later check returns false.
            _whiteListPaths = paths ?? new List<FileItem>();
        }

        // an offered file, or a path inside an offered folder
        public bool IsInWhiteListPaths(string path, out int reason)
        {
            // The out value ends as 2 for a null or empty path, 0 on a match and 3 when no entry
            // matches.
            reason = 2;
            if (string.IsNullOrEmpty(path))
            {
                return false;
            }
            // Resolving to a full path collapses "..\" segments before the comparison, so such a
            // path is checked by where it actually points.
            string fullPath = Path.GetFullPath(path);
            foreach (var w in _whiteListPaths)
            {
                if (w?.Path == null)
                {
                    continue;
                }
                // The comparison is ordinal and case-sensitive. A folder entry "C:\share\" is
                // trimmed to "C:\share" and a separator is added, so "C:\share\x.txt" matches but
                // "C:\shared\x.txt" does not.
                if (fullPath == w.Path || (w.isDirectory && fullPath.StartsWith(Path.TrimEndingDirectorySeparator(w.Path) + Path.DirectorySeparatorChar)))
                {
                    reason = 0;
                    return true;
                }
            }
            reason = 3;
            return false;
        }
    }
}
