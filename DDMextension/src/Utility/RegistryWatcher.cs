using System.Runtime.InteropServices;
using Microsoft.Win32;
using Microsoft.Win32.SafeHandles;

namespace DDMExtension.Utility
{
    /// <summary>
    /// Raises RegChanged whenever a registry key or anything below it changes
    /// (RegNotifyChangeKeyValue on a background thread).
    /// </summary>
    public class RegistryWatcher : IDisposable
    {
        private const int REG_NOTIFY_CHANGE_NAME = 0x1;
        private const int REG_NOTIFY_CHANGE_LAST_SET = 0x4;
        private const int KEY_NOTIFY = 0x0010;
        private const int KEY_READ = 0x20019;

        [DllImport("advapi32.dll", SetLastError = true)]
        private static extern int RegNotifyChangeKeyValue(SafeRegistryHandle hKey, bool watchSubtree, int dwNotifyFilter, SafeWaitHandle hEvent, bool fAsynchronous);

        private readonly RegistryHive _hive;
        private readonly string _path;
        private CancellationTokenSource _cts;
        private Task _task;

        public event EventHandler RegChanged;

        public RegistryWatcher(RegistryHive hive, string path)
        {
            _hive = hive;
            _path = path;
        }

        public void Start()
        {
            if (_task != null)
                return;
            _cts = new CancellationTokenSource();
            var token = _cts.Token;
            _task = Task.Run(() => Watch(token));
        }

        public void Stop()
        {
            _cts?.Cancel();
            _task = null;
        }

        private void Watch(CancellationToken token)
        {
            try
            {
                using var baseKey = RegistryKey.OpenBaseKey(_hive, RegistryView.Default);
                using var key = baseKey.OpenSubKey(_path, false);
                if (key == null)
                    return;
                using var changed = new AutoResetEvent(false);
                while (!token.IsCancellationRequested)
                {
                    if (RegNotifyChangeKeyValue(key.Handle, true, REG_NOTIFY_CHANGE_NAME | REG_NOTIFY_CHANGE_LAST_SET, changed.SafeWaitHandle, true) != 0)
                        return;
                    if (WaitHandle.WaitAny(new[] { changed, token.WaitHandle }) == 0)
                        RegChanged?.Invoke(this, EventArgs.Empty);
                }
            }
            catch (Exception e)
            {
                DorreTia.Logger.LogLine(DorreTia.LogLevel.Debug, "RegistryWatcher " + _path + ": " + e.Message);
            }
        }

        public void Dispose() => Stop();
    }
}
