/*
 * Queues download requests for worker threads while callers can still edit or cancel them before
 * they start. Each request is held twice: its id in a blocking first-in, first-out queue that Take
 * waits on, and the request itself in a dictionary keyed by id. Take dequeues an id and removes
 * the matching request, while RemoveInside and ToList use only the dictionary. NewDownloadRequest
 * only builds a request with a fresh id; Add makes it visible to Take.
 */
using App.Kvm;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Xml.Linq;

namespace SeamlessKVM.FileTransfer;
public class DownloadRequestManager
{
    private readonly object _requestIdLock;
    private uint _requestId;
    private BlockingCollection<uint> _IDs;
    private ConcurrentDictionary<uint, DownloadRequest> _requests;

    public DownloadRequestManager()
    {
        _requestIdLock =  new object();
        _requestId = 0;
        _IDs =      new BlockingCollection<uint>();
        _requests = new ConcurrentDictionary<uint, DownloadRequest>();
    }

    public void Clear()
    {
        _requests.Clear();
        while (_IDs.TryTake(out _)) { }
    }

    public void Add(DownloadRequest item)
    {
        // If a request with the same id is already stored, TryAdd keeps the old one, but the id is
        // still queued a second time.
        _requests.TryAdd(item.Id, item);
        _IDs.Add(item.Id);
    }

    public DownloadRequest? Take(CancellationToken token)
    {
        uint id = 0;
        try
        {
            id = _IDs.Take(token);
        }
        catch (OperationCanceledException e)
        {
            SKvmLogger.Error(e,$"NewDownloadRequest: Take failed {e.Message}");
            return null;
        }

        // An id with no stored request goes back to the end of the queue and null is returned, so
        // a request that RemoveInside has briefly taken out stays reachable.
        if (!_requests.TryRemove(id, out var req))
            _IDs.Add(id);

        return req;
    }

    public List<DownloadRequest> ToList()
    {
        var t = _requests.ToArray();
        var requests = new List<DownloadRequest>();
        if (t != null)
        {
            foreach(var p in t)
            {
                requests.Add(p.Value);
            }
        }

        return requests;
    }

    public bool RemoveInside(uint requestId, string host, string sourceRemotePath, string destLocalPath)
    {
        if (_requests.TryRemove(requestId, out var req))
        {
            if (req.Host != host)
            {
                _requests.TryAdd(requestId, req);
                return false;
            }

            // True is returned below even when the pair was not in the list, as long as the
            // request could be stored again.
            req.CopyPaths.Remove((sourceRemotePath, destLocalPath));
            if (_requests.TryAdd(requestId, req))
                return true;
        }

        return false;
    }

    public DownloadRequest NewDownloadRequest(string host, List<string> sourcePaths, string dstFolder)
    {
        DownloadRequest? req = null;
        lock (_requestIdLock)
        {
            // Ids run from 1 to UInt32.MaxValue - 1 and then wrap: after 4294967294 the modulo
            // gives 0, which is bumped to 1, so 0 is never issued.
            _requestId = (_requestId + 1) % UInt32.MaxValue;
            if (_requestId == 0) _requestId++;
            req = new DownloadRequest(_requestId, host);
        }
        
        foreach (string sourceHostFilePath in sourcePaths)
        {
            string? filename = Path.GetFileName(sourceHostFilePath);
            // A source path with no file-name part, such as one ending in a separator, adds no
            // pair, but the request is still returned, possibly with no pairs at all.
            if (string.IsNullOrWhiteSpace(filename))
            {
                SKvmLogger.Error($"NewDownloadRequest: Unable to get filename({SKvmLogger.BuildPrivacyText(new PrivacyValue[] { new PrivacyValue(PrivacyType.FilePath, sourceHostFilePath) })})");
            }
            else
            {
                try
                {
                    var pair = MakeFilePaths(sourceHostFilePath, dstFolder);
                    req.CopyPaths.Add(pair);
                    SKvmLogger.Debug($"NewDownloadRequest: adding {SKvmLogger.BuildPrivacyText(new PrivacyValue[] { new PrivacyValue(PrivacyType.IP, host) })}:{SKvmLogger.BuildPrivacyText(new PrivacyValue[] { new PrivacyValue(PrivacyType.FilePath, pair.Item1) })} -> {SKvmLogger.BuildPrivacyText(new PrivacyValue[] { new PrivacyValue(PrivacyType.FilePath, pair.Item2) })}");
                }
                catch (Exception e)
                {
                    SKvmLogger.Error(e, $"NewDownloadRequest: adding failed. {e.Message}");
                }
            }
        }
        
        return req;
    }

    private (string, string) MakeFilePaths(string sourceHostFilePath, string dstFolder)
    {
        // The destination keeps only the source's file name, and the remote path gets a leading
        // slash: source docs/a.txt with folder F gives (/docs/a.txt, F combined with a.txt).
        string sourceClientFilePath = Path.GetFileName(sourceHostFilePath);
        string destLocalFilePath = Path.Combine(dstFolder, sourceClientFilePath);
        string sourceRemoteFilePath = sourceHostFilePath;
        if (!sourceRemoteFilePath.StartsWith('/'))
            sourceRemoteFilePath = "/" + sourceRemoteFilePath;
        return (sourceRemoteFilePath, destLocalFilePath);
    }
}
