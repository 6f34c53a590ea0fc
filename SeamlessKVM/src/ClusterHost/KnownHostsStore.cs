/*
 * Keeps an in-memory list of known SSH host entries under one lock. Each entry pairs a hostname,
 * in the "[host]:port" form used by lookups, with a key type, a Base64 key and an optional client
 * id. Entries arrive from files or single lines through AddEntry, which drops incomplete lines and
 * keeps one key from being claimed by two hosts. Lookups match an exact endpoint or every port of
 * a host, and entries can be removed by client id. ExportToFile writes the list back through a
 * .bak copy, which ImportFile falls back on when the main file is missing.
 */
using ShareMouseUtility;
using System;
using System.Collections.Generic;
using System.IO;
using App.Kvm;

namespace ClusterHost
{
    class KnownHostsStore
    {
        /// <summary>
        /// Guarded by _storeLock; every public member that reads or changes it takes the lock
        /// first, and the private helpers run only under a caller's lock.
        /// </summary>
        readonly private System.Collections.Generic.List<KnownHostEntry> _knownHosts;
        private object _storeLock = new object();

        public KnownHostsStore()
        {
            _knownHosts = new System.Collections.Generic.List<KnownHostEntry>();
        }

        /// <summary>
        /// Files are merged in order through AddEntry, so a later file's entry displaces a matching
        /// key from an earlier one; a file that fails is logged by ImportFile and the remaining
        /// files still load.
        /// </summary>
        public void ImportFiles(string[] paths)
        {
            foreach (string path in paths)
            {
                ImportFile(path);
            }
        }

        /// <summary>
        /// Adds to the current list rather than replacing it, so callers that want the store to
        /// mirror the file call Clear first.
        /// </summary>
        public void ImportFile(string path)
        {
            lock (_storeLock)
            {
                try
                {
                    string text = path + ".bak";
                    // When the main file is gone, the .bak left by a failed ExportToFile is read
                    // instead; with neither present, the FileNotFoundException is caught below and
                    // nothing is loaded.
                    if (!System.IO.File.Exists(path))
                    {
                        if (!System.IO.File.Exists(text))
                        {
                            throw new System.IO.FileNotFoundException(path);
                        }
                        path = text;
                    }
                    using (System.IO.StreamReader streamReader = new System.IO.StreamReader(path))
                    {
                        // Peek returns -1 at end of stream, which ends the loop after the last
                        // line. If a later line throws, entries already added stay in the list.
                        while (streamReader.Peek() >= 0)
                        {
                            string line = streamReader.ReadLine();
                            if (line != null)
                            {
                                AddEntry(new KnownHostEntry(line));
                            }
                        }
                    }
                    // The backup is passed to FileHelper.DeleteFile after a good import, even when the
                    // import itself read from the backup.
                    FileHelper.DeleteFile(text);
                }
                catch (System.Exception ex)
                {
                    SKvmLogger.Error(ex, "Import known hosts failed.");
                }
            }
        }

        /// <summary>
        /// Lines without a hostname, key type or key are ignored. An entry with the same key type
        /// and key replaces any earlier one at another host or at the same endpoint, so one key
        /// maps to one host; that host keeps it at each of its ports (a cluster link opens two).
        /// The caller must hold _storeLock.
        /// </summary>
        private void AddEntry(KnownHostEntry newEntry)
        {
            if (string.IsNullOrEmpty(newEntry.Hostname) || string.IsNullOrEmpty(newEntry.KeyType) || string.IsNullOrEmpty(newEntry.Base64Key))
            {
                return;
            }

            // Matches are collected first and removed afterwards, because removing from
            // _knownHosts inside the foreach would invalidate its enumerator.
            System.Collections.Generic.List<KnownHostEntry> list = new System.Collections.Generic.List<KnownHostEntry>();
            foreach (KnownHostEntry entry in _knownHosts)
            {
                // Example: with "[pc1]:22" holding key K, adding "[pc1]:23" with K keeps both,
                // because HostOf gives "[pc1]" for each; adding "[pc2]:22" with K removes
                // "[pc1]:22" as belonging to another host.
                if (entry.KeyType.Equals(newEntry.KeyType) && entry.Base64Key.Equals(newEntry.Base64Key)
                    && (entry.Hostname.Equals(newEntry.Hostname) || !HostOf(entry.Hostname).Equals(HostOf(newEntry.Hostname))))
                {
                    list.Add(entry);
                }
            }

            foreach (KnownHostEntry entry2 in list)
            {
                _knownHosts.Remove(entry2);
            }
            _knownHosts.Add(newEntry);
        }

        /// <summary>"[pc1]" of "[pc1]:22"; a hostname without a port stands for itself.</summary>
        private static string HostOf(string hostname)
        {
            int end = hostname.IndexOf(']');
            // An unclosed "[pc1" or a bare "pc1" comes back unchanged, so such names compare as
            // whole strings.
            return hostname.StartsWith("[") && end > 0 ? hostname.Substring(0, end + 1) : hostname;
        }

        public bool HasKnownHost(string host, int port, string keyType, string base64Key)
        {
            lock (_storeLock)
            {
                SKvmLogger.Warning("knownHosts count:" + _knownHosts.Count.ToString());
                if (string.IsNullOrEmpty(host))
                {
                    return false;
                }
                // Example: host "pc1" and port 22 give "[pc1]:22". The comparison is exact and
                // case-sensitive, so entries stored for port 23 or as "[PC1]:22" do not match.
                string endpoint = string.Format("[{0}]:{1}", host, port.ToString());
                foreach (KnownHostEntry elem in _knownHosts)
                {
                    if (elem.Hostname.Equals(endpoint) && elem.KeyType.Equals(keyType) && elem.Base64Key.Equals(base64Key))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        public void AddHost(string line)
        {
            lock (_storeLock)
            {
                AddEntry(new KnownHostEntry(line));
            }
        }

        public System.Collections.Generic.List<KnownHostEntry> FindHostsByName(string host)
        {
            lock (_storeLock)
            {
                System.Collections.Generic.List<KnownHostEntry> list = new System.Collections.Generic.List<KnownHostEntry>();
                if (!string.IsNullOrEmpty(host))
                {
                    // The closing bracket in the prefix stops "[pc1]" from matching "[pc10]:22"
                    // while still matching every port of pc1, such as "[pc1]:22" and "[pc1]:23".
                    string text = string.Format("[{0}]", host);
                    foreach (KnownHostEntry entry in _knownHosts)
                    {
                        if (entry.Hostname.StartsWith(text))
                        {
                            list.Add(entry);
                        }
                    }
                }
                return list;
            }
        }

        public System.Collections.Generic.List<KnownHostEntry> FindHostsByEndpoint(string host, int port)
        {
            lock (_storeLock)
            {
                System.Collections.Generic.List<KnownHostEntry> list = new System.Collections.Generic.List<KnownHostEntry>();
                if (!string.IsNullOrEmpty(host))
                {
                    string text = string.Format("[{0}]:{1}", host, port.ToString());
                    foreach (KnownHostEntry entry in _knownHosts)
                    {
                        if (entry.Hostname.Equals(text))
                        {
                            list.Add(entry);
                        }
                    }
                }
                return list;
            }
        }

        /// <summary>
        /// Deletes every stored entry of each client id named in entries, then re-adds the given
        /// entries, so each listed client's set is replaced. Entries without an id remove nothing
        /// but are still added. The nested call to the string overload retakes _storeLock, which
        /// lock allows on the same thread.
        /// </summary>
        public void RemoveClients(System.Collections.Generic.List<KnownHostEntry> entries)
        {
            lock (_storeLock)
            {
                List<string> list = new List<string>();
                foreach (KnownHostEntry entry in entries)
                {
                    string clientId = entry.ClientId;
                    if (!(string.IsNullOrEmpty(clientId) || list.Contains(clientId)))
                    {
                        list.Add(clientId);
                    }
                }
                RemoveClients(list);
                foreach (KnownHostEntry entry2 in entries)
                {
                    AddEntry(entry2);
                }
            }
        }

        public void RemoveClients(System.Collections.Generic.List<string> clientIds)
        {
            lock (_storeLock)
            {
                foreach (string client in clientIds)
                {
                    // An entry with a null ClientId never matches, because Equals is called on the
                    // id from the list.
                    _knownHosts.RemoveAll(entry => client.Equals(entry.ClientId));
                }
            }
        }

        /// <summary>
        /// The current file is copied to .bak before being overwritten, and the backup is passed to
        /// FileHelper.DeleteFile only after WriteFile succeeds. If the write fails, the .bak survives for
        /// ImportFile to fall back on. Errors are logged, not thrown.
        /// </summary>
        public void ExportToFile(string path)
        {
            lock (_storeLock)
            {
                try
                {
                    if (!System.IO.File.Exists(path))
                    {
                        SKvmLogger.Debug(path + " not exist, create it");
                    }

                    FileHelper.CheckDirectoryOrCreate(path);
                    string backupPath = path + ".bak";
                    // The move runs before WriteFile opens the path, so the old contents survive
                    // in .bak while the new file is written.
                    FileHelper.MoveFile(path, backupPath, true);
                    WriteFile(path);
                    FileHelper.DeleteFile(backupPath);
                }
                catch (System.Exception ex)
                {
                    SKvmLogger.Error(ex, "Export known hosts failed.");
                }
            }
        }

        private void WriteFile(string path)
        {
            try
            {
                // false means overwrite rather than append. Each entry becomes one line through
                // ToString, in the form the KnownHostEntry line constructor reads back in
                // ImportFile.
                using (System.IO.StreamWriter streamWriter = new System.IO.StreamWriter(path, false))
                {
                    foreach (KnownHostEntry entry in _knownHosts)
                    {
                        streamWriter.WriteLine(entry.ToString());
                    }
                    streamWriter.Flush();
                }
            }
            catch (System.Exception ex)
            {
                // The partial file is passed to FileHelper.DeleteFile and the error is rethrown, so
                // ExportToFile skips the backup removal and the .bak stays as the copy to recover
                // from.
                SKvmLogger.Error(ex, "Write known hosts failed.");
                FileHelper.DeleteFile(path);
                throw;
            }
        }

        public void Clear()
        {
            lock (_storeLock)
            {
                // Clears memory only; files on disk keep their entries until the next
                // ExportToFile.
                _knownHosts.Clear();
            }
        }
    }
}
