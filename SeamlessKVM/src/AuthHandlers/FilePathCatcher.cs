using App.Kvm;

namespace AuthHandlers
{
    /// <summary>
    /// Finds where the user pastes or drops a placeholder file: while started, a copy of the
    /// placeholder that appears in any folder of the fixed drives is removed again and its folder is
    /// handed to the callback.
    /// </summary>
    internal class FilePathCatcher
    {
        private readonly string _fileName;
        private readonly Action<string> _onDropPath;
        private readonly List<FileSystemWatcher> _watchers = new List<FileSystemWatcher>();
        private readonly object _lock = new object();

        public FilePathCatcher(string fileName, Action<string> onDropPath)
        {
            _fileName = fileName;
            _onDropPath = onDropPath;
        }

        /// <summary>The placeholder, made empty in the temp folder when it is missing.</summary>
        public string GetTempFilePath()
        {
            var path = Path.Combine(Path.GetTempPath(), _fileName);
            if (!File.Exists(path)) File.WriteAllBytes(path, Array.Empty<byte>());
            return path;
        }

        public void Start()
        {
            lock (_lock)
            {
                if (_watchers.Count > 0) return;
                foreach (var drive in DriveInfo.GetDrives().Where(d => d.DriveType == DriveType.Fixed && d.IsReady))
                {
                    try
                    {
                        var watcher = new FileSystemWatcher(drive.RootDirectory.FullName, _fileName)
                        {
                            IncludeSubdirectories = true,
                            NotifyFilter = NotifyFilters.FileName,
                        };
                        watcher.Created += OnCreated;
                        watcher.EnableRaisingEvents = true;
                        _watchers.Add(watcher);
                    }
                    catch (Exception ex)
                    {
                        SKvmLogger.Warning(ex, "Watch drive failed " + drive.Name);
                    }
                }
            }
        }

        public void Stop()
        {
            lock (_lock)
            {
                foreach (var watcher in _watchers)
                {
                    watcher.EnableRaisingEvents = false;
                    watcher.Created -= OnCreated;
                    watcher.Dispose();
                }
                _watchers.Clear();
            }
        }

        private void OnCreated(object sender, FileSystemEventArgs e)
        {
            var folder = Path.GetDirectoryName(e.FullPath);
            if (string.Equals(e.FullPath, Path.Combine(Path.GetTempPath(), _fileName), StringComparison.OrdinalIgnoreCase)) return;
            try
            {
                File.Delete(e.FullPath);
            }
            catch (Exception ex)
            {
                SKvmLogger.Warning(ex, "Remove placeholder failed");
            }
            _onDropPath?.Invoke(folder);
        }
    }
}
