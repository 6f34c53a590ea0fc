/*
 * Keeps an in-memory list of authorized public keys, each optionally tied to a client id, and
 * loads and saves it as a text file with one key per line. Each public member takes _storeLock,
 * and every addition goes through AppendAuthorizedKeys. That method drops unparsable lines and
 * lets a later entry with the same type and key replace an earlier one. Export moves the current
 * file to a ".bak" copy before rewriting it, and import falls back to that copy when the main file
 * is missing. A failed write therefore leaves the previous contents for the next import.
 */
using ShareMouseUtility;
using App.Kvm;
using SeamlessKVM.Security;
using System;

namespace ClusterHost {
    class AuthorizedKeyStore {
        private readonly List<IdentityKeyFile> _authorizedKeys;
        private object _storeLock = new object();

        public AuthorizedKeyStore() {
            _authorizedKeys = new List<IdentityKeyFile>();
        }

        /// <summary>
        /// Each file is imported under its own lock. ImportKeyFile logs and swallows its errors, so
        /// one bad path does not stop the remaining files.
        /// </summary>
        public void ImportKeyFiles(string[] filePaths) {
            foreach (string filePath in filePaths) {
                ImportKeyFile(filePath);
            }
        }

        /// <summary>
        /// Merges into the current list without clearing it; call ClearKeys first to replace the
        /// whole set.
        /// </summary>
        public void ImportKeyFile(string filePath) {
            lock (_storeLock) {
                try {
                    string backupFile = filePath + ".bak";
                    // Example: with only "keys.bak" present, that copy is read and kept. With
                    // neither file present, the FileNotFoundException is logged and the list is
                    // unchanged.
                    if (!File.Exists(filePath)) {
                        if (!File.Exists(backupFile))
                            throw new FileNotFoundException(filePath);

                        filePath = backupFile;
                    }

                    using (StreamReader sr = new StreamReader(filePath)) {
                        // Peek returns -1 only at the end of the stream, so every line, including
                        // a last line without a newline, is read.
                        while (sr.Peek() >= 0) {
                            String? content = sr.ReadLine();
                            if (content != null) {
                                AppendAuthorizedKeys(new IdentityKeyFile(content));
                            }
                        }
                    }

                    // The backup is removed after a successful read of the main file; if it was the
                    // only copy, it is kept.
                    if (filePath != backupFile)
                        FileHelper.DeleteFile(backupFile);
                } catch (Exception ex) {
                    SKvmLogger.Error(ex, "Import authorized keys failed.");
                }
            }
        }

        /// <summary>
        /// Must be called with _storeLock held. A failed parse leaves KeyType or Base64Key empty,
        /// and such an entry is skipped. Otherwise every cached entry with the same type and key is
        /// removed first, so the new entry and its client id end up last and unique.
        /// </summary>
        private void AppendAuthorizedKeys(IdentityKeyFile key) {
            if (string.IsNullOrEmpty(key.KeyType) || string.IsNullOrEmpty(key.Base64Key))
                return;

            // Matches are gathered first because removing from _authorizedKeys inside its own
            // foreach would throw.
            List<IdentityKeyFile> keys = new List<IdentityKeyFile>();
            foreach (IdentityKeyFile cached in _authorizedKeys)
                if (cached.KeyType.Equals(key.KeyType) && cached.Base64Key.Equals(key.Base64Key))
                    keys.Add(cached);

            foreach (IdentityKeyFile cached in keys)
                _authorizedKeys.Remove(cached);

            _authorizedKeys.Add(key);
        }

        /// <summary>
        /// Appends keep type-and-key pairs unique, so at most one entry can match. When false is
        /// returned, client is left as the caller passed it.
        /// </summary>
        public bool TryGetClientId(string keyType, string base64Key, ref string client) {
            lock (_storeLock) {
                foreach (IdentityKeyFile key in _authorizedKeys) {
                    if (key.KeyType.Equals(keyType) && key.Base64Key.Equals(base64Key)) {
                        client = new string(key.ClientId);
                        return true;
                    }
                }
            }

            return false;
        }

        public void AddKey(string contents) {
            lock (_storeLock) {
                AppendAuthorizedKeys(new IdentityKeyFile(contents));
            }
        }

        /// <summary>
        /// Replaces the key sets of the clients named in keys: all stored entries for any of those
        /// client ids are removed, then every given key is appended. Keys with an empty ClientId
        /// remove nothing but are still added.
        /// </summary>
        public void RemoveKeysByClientId(List<IdentityKeyFile> keys) {
            lock (_storeLock) {
                List<string> clients = new List<string>();
                foreach (IdentityKeyFile key in keys) {
                    string client = key.ClientId;
                    if (string.IsNullOrEmpty(client) || clients.Contains(client)) {
                        continue;
                    }

                    clients.Add(client);
                }

                // The overload taking client ids takes _storeLock again; C# locks are re-entrant
                // on the same thread, so this call does not block.
                RemoveKeysByClientId(clients);

                foreach (IdentityKeyFile key in keys) {
                    AppendAuthorizedKeys(key);
                }
            }
        }

        public void RemoveKeysByClientId(List<string> clients) {
            lock (_storeLock) {
                foreach (string client in clients) {
                    // string.Equals compares ordinally and is case-sensitive, and entries with an
                    // empty ClientId never match a non-empty id.
                    _authorizedKeys.RemoveAll(e => client.Equals(e.ClientId));
                }
            }
        }

        public void ExportKeys(string filePath) {
            lock (_storeLock) {
                try {
                    if (!File.Exists(filePath)) {
                        SKvmLogger.Debug(filePath + " not exist, create it");
                    }

                    FileHelper.CheckDirectoryOrCreate(filePath);
                    string backupFileName = filePath + ".bak";
                    // The existing file becomes the backup and overwrites any older one, so a
                    // failed write below leaves it for ImportKeyFile to fall back on.
                    FileHelper.MoveFile(filePath, backupFileName, true);

                    WriteAuthorizedKeys(filePath);
                    // The backup is deleted only after WriteAuthorizedKeys returns without
                    // throwing.
                    FileHelper.DeleteFile(backupFileName);
                } catch (Exception ex) {
                    SKvmLogger.Error(ex, "Export authorized keys failed.");
                }
            }
        }

        private void WriteAuthorizedKeys(string filename) {
            try {
                using (StreamWriter sw = new StreamWriter(filename, false)) {
                    // Each entry is written through ToString, the layout that the IdentityKeyFile
                    // parser reads back.
                    foreach (IdentityKeyFile keyFile in _authorizedKeys)
                        sw.WriteLine(keyFile.ToString());

                    sw.Flush();
                }
            } catch (Exception ex) {
                SKvmLogger.Error(ex, "Write authorized keys failed.");
                // The partial file is deleted before rethrowing, and ExportKeys then skips
                // deleting the backup, so the next import finds only the ".bak" copy.
                FileHelper.DeleteFile(filename);
                throw;
            }
        }

        public void ClearKeys() {
            lock (_storeLock) {
                _authorizedKeys.Clear();
            }
        }
    }
}
