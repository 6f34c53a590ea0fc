/*
 * Bridges the Windows clipboard and remote clients through a single instance created by Initialize
 * and gated by the static Enable and Allow switches. It reads and writes the clipboard on the WPF
 * dispatcher and listens for changes through a hidden listener form. SetData swaps an incoming
 * file list for one placeholder temp file and keeps the real paths and the source client ID. When
 * FilePathCatcher calls back with a drop path, those paths and the drop path go to the download
 * manager. After its own write, the next change event compares the clipboard with what was written
 * to set HasChangedByExternalApp.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Drawing;
using System.IO;
using System.Security.Cryptography;
using System.Windows.Forms;
using System.Windows.Threading;
using App.Kvm;
using SeamlessKVM.FileTransfer;
using SeamlessKVM.Common;
using SeamlessKVM.Clipboard;
using SeamlessKVM.DragDrop;

namespace AuthHandlers
{
    internal class WindowsClipboard : IClipboard
    {
        /// <summary>
        /// Placeholder file name given to FilePathCatcher. The clipboard holds this file's path in
        /// place of a file list from another client.
        /// </summary>
        private const string ClipboardTempFile = "__SeamlessKVM_Clipboard__Temp__.tmp";


        private FilePathCatcher _filePathCatcher;
        private readonly IDownloadManager _downloadManager;

        /// <summary>
        /// State of the last file list set: its source client, its paths, and whether they are
        /// stale. _isExpiredFilePaths starts true and becomes true again when Enable is turned off,
        /// so a drop then reports an error instead of requesting old paths.
        /// </summary>
        private string _sourceClientId;
        private List<string> _sourceFilePaths;
        private bool _isExpiredFilePaths;

        /// <summary>
        /// Set by SetData just before writing so the next clipboard change can be checked against
        /// _setData. It is cleared by that change event or by a skipped SetData.
        /// </summary>
        private bool _hasChangedByMyself;
        /// <summary>
        /// What SetData last wrote, after any file-list swap, so the comparison sees the
        /// placeholder path rather than the original paths.
        /// </summary>
        private IDataObject _setData = null;

        private static bool _enable = true;
        /// <summary>
        /// The setter logs and raises EnableChanged on every assignment, even when the value is
        /// unchanged.
        /// </summary>
        public static bool Enable
        {
            get => _enable;
            set
            {
                SKvmLogger.Debug($"Set WindowsClipboard.Enable={value}");
                _enable = value;
                EnableChanged?.Invoke(value);
            }
        }
        public static event Action<bool> EnableChanged;

        private static bool _allow = true;
        /// <summary>
        /// Unlike Enable, this raises no event, so turning Allow off does not mark stored file
        /// paths as stale.
        /// </summary>
        public static bool Allow
        {
            get => _allow;
            set
            {
                SKvmLogger.Debug($"Set WindowsClipboard.Allow={value}");
                _allow = value;
            }
        }

        /// <summary>
        /// Public static flag that becomes true after a clipboard change that did not match the
        /// last SetData. SetData, StartHook and StopHook reset it to false.
        /// </summary>
        public static bool HasChangedByExternalApp = false;

        static object _lock = new object();
        static WindowsClipboard _instance = null;
        /// <summary>
        /// The lock lets only one caller create the instance. Any later call throws, and nothing
        /// here resets it.
        /// </summary>
        public static void Initialize(IDownloadManager fileTransferManager)
        {
            lock (_lock)
            {
                if (_instance != null)
                    throw new InvalidOperationException("WindowsClipboard already initialized");
                _instance = new WindowsClipboard(fileTransferManager);
            }
        }

        /// <summary>
        /// Returns null whenever Allow or Enable is off, even after Initialize, so callers must
        /// check for null. GetInstance below ignores both switches.
        /// </summary>
        public static WindowsClipboard Instance
        {
            get
            {
                if (Allow && Enable)
                {
                    return _instance;
                }
                SKvmLogger.Debug($"Allow={Allow} Enable={Enable}. No clipbaord func");
                return null;
            }
        }

        public static WindowsClipboard GetInstance()
        {
            return _instance;
        }

        WindowsClipboardListenerHandle _listenerHandle = null;

        WindowsClipboard(IDownloadManager fileTransferManager)
        {
            _downloadManager = fileTransferManager;

            _filePathCatcher = new FilePathCatcher(ClipboardTempFile, SetDropPathToContextDownloadManager);
            EnableChanged += OnEnableChanged;

            _sourceClientId = String.Empty;
            _sourceFilePaths = new List<string>();

            _isExpiredFilePaths = true;
            _hasChangedByMyself = false;
        }

        /// <summary>
        /// Only disabling marks the paths stale. Re-enabling leaves them stale until the next
        /// SetData with a file list.
        /// </summary>
        void OnEnableChanged(bool enable)
        {
            if (!enable)
                _isExpiredFilePaths = true;
        }

        /// <summary>
        /// Returns null when disabled or when the clipboard read throws. The read runs
        /// synchronously on the WPF dispatcher thread because the clipboard API needs an STA
        /// thread, so a WPF Application must be running.
        /// </summary>
        public IDataObject GetData()
        {
            if (!Enable || !Allow)
            {
                SKvmLogger.Debug($"Clipboard GetData() Enable={Enable} Allow={Allow}");
                return null;
            }

            IDataObject dataObj = null;
            System.Windows.Application.Current.Dispatcher.Invoke(() =>
            {
                try
                {
                    dataObj = Clipboard.GetDataObject();
                }
                catch (Exception ex)
                {
                    SKvmLogger.Error(ex, $"System.Windows.Forms.Clipboard.GetDataObject failed");
                    dataObj = null;
                }
            });
            return dataObj;
        }
        /// <summary>
        /// When disabled, nothing is written and the self-change flag is cleared, so the next
        /// change counts as external.
        /// </summary>
        public void SetData(IDataObject obj)
        {
            if (!Enable || !Allow)
            {
                _hasChangedByMyself = false;
                return;
            }

            // The catcher is stopped for every write, file list or not. Start runs again below
            // only when a new file list arrives.
            _filePathCatcher.Stop();
            if (obj.GetDataPresent(DataFormats.FileDrop))
            {
                // Example: two paths from a remote client are stored in _sourceFilePaths, and the
                // clipboard gets a new object holding only the placeholder path. Other formats in
                // the incoming object are not copied.
                var filepaths = (string[])obj.GetData(DataFormats.FileDrop, false);
                _filePathCatcher.Stop();
                _sourceFilePaths.Clear();
                _sourceFilePaths.AddRange(filepaths);
                _isExpiredFilePaths = false;
                _filePathCatcher.Start();
                DataObject o = new DataObject();
                StringCollection coll = new StringCollection() { _filePathCatcher.GetTempFilePath() };
                o.SetFileDropList(coll);
                obj = o;
            }

            // Set before the write so the change event that the write triggers can see it.
            _hasChangedByMyself = true;
            _setData = obj;
            System.Windows.Application.Current.Dispatcher.Invoke(() =>
            {
                try
                {
                    Clipboard.SetDataObject(obj);
                }
                catch (Exception ex)
                {
                    SKvmLogger.Error(ex, $"System.Windows.Forms.Clipboard.SetDataObject failed");
                }
            });
            HasChangedByExternalApp = false;
        }

        public void StartHook()
        {
            SKvmLogger.Debug("Clipboard hook start");
            try
            {
                if (_listenerHandle == null || _listenerHandle.IsDisposed)
                {
                    _listenerHandle = new WindowsClipboardListenerHandle();
                }

                // Show fires the form's Load, which registers its handle as a clipboard listener.
                // The handler is added on every call, so calling StartHook again without StopHook
                // subscribes it twice on a reused listener.
                _listenerHandle.Show();
                // Capturing clipboard changes ...
                _listenerHandle.ClipboardChanged += OnClipboardChanged;
                HasChangedByExternalApp = false;
            }
            catch (Exception ex)
            {
                SKvmLogger.Error(ex, "WindowsClipboard.StartHook failed");
            }
        }

        /// <summary>
        /// On the first change after its own write, this re-reads the clipboard: a match with
        /// _setData means the change was its own, otherwise another app replaced the data. If the
        /// re-read returns null, HasChangedByExternalApp is left as it was. Any other change counts
        /// as external.
        /// </summary>
        void OnClipboardChanged(object sender, bool handled)
        {
            if (_hasChangedByMyself)
            {
                SKvmLogger.Debug("OnClipboardChanged by _hasChangeedByMyself?");
                _hasChangedByMyself = false;

                SKvmLogger.Debug("Clipboard format after ToClipboard:");
                var obj = GetData();
                if (obj == null)
                {
                    SKvmLogger.Debug($"GetData() return null");
                }
                else
                {
                    ClipboardData.LogClipboardFormat(obj);
                    ClipboardData.LogClipboardFormat(_setData);
                    if (AreSameDataObject(_setData, obj))
                    {
                        SKvmLogger.Debug("Yes. _hasChangeedByMyself");
                        HasChangedByExternalApp = false;
                    }
                    else
                    {
                        SKvmLogger.Debug("No. Not _hasChangeedByMyself");
                        HasChangedByExternalApp = true;
                    }
                }
            }
            else
            {
                SKvmLogger.Debug("OnClipboardChanged");
                HasChangedByExternalApp = true;
            }
        }

        /// <summary>
        /// With a WPF Application running, the teardown is posted at Send priority through
        /// BeginInvoke, so it may run after StopHook returns; otherwise it runs on the calling
        /// thread. The field is not cleared, and StartHook replaces it once it is disposed.
        /// </summary>
        public void StopHook()
        {
            SKvmLogger.Debug("Clipboard hook stop");
            if (System.Windows.Application.Current != null)
            {
                System.Windows.Application.Current.Dispatcher.BeginInvoke(() =>
                {
                    try
                    {
                        if (_listenerHandle != null)
                        {
                            _listenerHandle.ClipboardChanged -= OnClipboardChanged;
                            _listenerHandle?.Close();
                        }

                        HasChangedByExternalApp = false;
                    }
                    catch (Exception ex)
                    {
                        SKvmLogger.Error(ex, "WindowsClipboard.StopHook failed");
                    }
                }, DispatcherPriority.Send);
            }
            else
            {
                try
                {
                    if (_listenerHandle != null)
                    {
                        _listenerHandle.ClipboardChanged -= OnClipboardChanged;
                        _listenerHandle?.Close();
                    }

                    HasChangedByExternalApp = false;
                }
                catch (Exception ex)
                {
                    SKvmLogger.Error(ex, "WindowsClipboard.StopHook failed");
                }
            }
        }

        /// <summary>
        /// Null is stored as empty, so later download requests never receive a null client ID.
        /// </summary>
        public void SetSourceClientId(string sourceClientId)
        {
            _sourceClientId = sourceClientId ?? string.Empty;
        }

        /// <summary>
        /// Callback for a drop of the placeholder. When disabled, it reports
        /// ContentTransferDisabled. When enabled and allowed, it reports Error for stale paths and
        /// otherwise requests the stored paths into dropPath. When enabled but not allowed, nothing
        /// is reported.
        /// </summary>
        void SetDropPathToContextDownloadManager(string dropPath)
        {
            if (!Enable)
            {
                SKvmLogger.Debug("Context transfer is disabled");
                _downloadManager?.ErrorRequest(_sourceClientId, _sourceFilePaths, dropPath,
                    SKvmFileDownloadForUi.DownloadStatus.ContentTransferDisabled);
            }
            else if (Enable && Allow)
            {
                if (_isExpiredFilePaths)
                {
                    SKvmLogger.Debug("Expired file paths");
                    _downloadManager?.ErrorRequest(_sourceClientId, _sourceFilePaths, dropPath, 
                        SKvmFileDownloadForUi.DownloadStatus.Error);
                }
                else
                    _downloadManager?.Request(_sourceClientId, _sourceFilePaths, dropPath);
            }
        }

        /// <summary>
        /// Returns true only if both objects have the same set of format names, in any order, and
        /// matching content in each of RTF, string, file drop and bitmap that obj1 holds. Other
        /// formats are compared by name only. Nulls or any exception give false.
        /// </summary>
        bool AreSameDataObject(IDataObject obj1, IDataObject obj2)
        {
            try
            {
                if (obj1 == null || obj2 == null)
                {
                    SKvmLogger.Debug($"null object. obj1 == null?({obj1 == null}), obj2 == null?({obj2 == null})");
                    return false;
                }

                string[] formats1 = obj1.GetFormats();
                string[] formats2 = obj2.GetFormats();
                bool sameContent = formats1
                    .OrderBy(a => a)
                    .SequenceEqual(formats2.OrderBy(a => a));
                if (!sameContent)
                {
                    SKvmLogger.Debug($"Formats are different. [{String.Join(",", formats1)}] and [{String.Join(",", formats2)}]");
                    return false;
                }

                if (obj1.GetDataPresent(System.Windows.Forms.DataFormats.Rtf))
                {
                    string rtf1 = obj1.GetData(System.Windows.Forms.DataFormats.Rtf) as string;
                    string rtf2 = obj2.GetData(System.Windows.Forms.DataFormats.Rtf) as string;
                    if (rtf1 == null || rtf2 == null) return false;
                    var encoder = new System.Text.UTF8Encoding();
                    using (SHA256 sha256Hash = SHA256.Create())
                    {
                        // Text is compared by the SHA-256 of its UTF-8 bytes. The log shows at
                        // most 16 characters of each, so a 40-character RTF string is logged as
                        // its first 16 characters and an ellipsis.
                        byte[] sha1 = sha256Hash.ComputeHash(encoder.GetBytes(rtf1));
                        byte[] sha2 = sha256Hash.ComputeHash(encoder.GetBytes(rtf2));
                        if (!sha1.SequenceEqual(sha2))
                        {
                            int len1 = Math.Min(rtf1.Length, 16);
                            int len2 = Math.Min(rtf2.Length, 16);
                            SKvmLogger.Debug($"RTF are different. {rtf1.Substring(0,len1)}... and {rtf2.Substring(0, len2)}...");
                            return false;
                        }
                    }
                }

                if (obj1.GetDataPresent(System.Windows.Forms.DataFormats.StringFormat))
                {
                    string str1 = obj1.GetData(System.Windows.Forms.DataFormats.StringFormat) as string;
                    string str2 = obj2.GetData(System.Windows.Forms.DataFormats.StringFormat) as string;
                    if (str1 == null || str2 == null) return false;
                    var encoder = new System.Text.UTF8Encoding();
                    using (SHA256 sha256Hash = SHA256.Create())
                    {
                        byte[] sha1 = sha256Hash.ComputeHash(encoder.GetBytes(str1));
                        byte[] sha2 = sha256Hash.ComputeHash(encoder.GetBytes(str2));
                        if (!sha1.SequenceEqual(sha2))
                        {
                            int len1 = Math.Min(str1.Length, 16);
                            int len2 = Math.Min(str2.Length, 16);
                            SKvmLogger.Debug($"StringFormat are different. {str1.Substring(0, len1)}... and {str2.Substring(0, len2)}...");
                            return false;
                        }
                    }
                }

                if (obj1.GetDataPresent(DataFormats.FileDrop))
                {
                    var filepaths1 = (string[])obj1.GetData(DataFormats.FileDrop, false);
                    // Paths are compared as sorted lists, so the same files in another order
                    // match. A null array from either object throws, and the catch below returns
                    // false.
                    var filepaths2 = (string[])obj2.GetData(DataFormats.FileDrop, false);
                    if (!filepaths1
                        .OrderBy(a => a)
                        .SequenceEqual(filepaths2.OrderBy(a => a)))
                    {
                        SKvmLogger.Debug($"FileDrop are different. [{String.Join(",", filepaths1)}] and [{String.Join(",", filepaths2)}]");
                        return false;
                    }
                }

                if (obj1.GetDataPresent(DataFormats.Bitmap))
                {
                    Bitmap bitmap1 = obj1.GetData(DataFormats.Bitmap) as Bitmap;
                    Bitmap bitmap2 = obj2.GetData(DataFormats.Bitmap) as Bitmap;
                    if (bitmap1 == null || bitmap2 == null) return false;
                    // Size is checked first so images of different sizes are rejected before
                    // encoding. Images of the same size are encoded to bytes by ImageConverter and
                    // hashed.
                    if ((bitmap1.Width != bitmap2.Width) || (bitmap1.Height != bitmap2.Height))
                    {
                        SKvmLogger.Debug($"Bitmap size are different. {bitmap1.Width}x{bitmap1.Height} and {bitmap2.Width}x{bitmap2.Height}");
                        return false;
                    }
                    var converter = new ImageConverter();
                    var buffer1 = converter.ConvertTo(bitmap1, typeof(byte[])) as byte[];
                    var buffer2 = converter.ConvertTo(bitmap2, typeof(byte[])) as byte[];
                    using (SHA256 sha256Hash = SHA256.Create())
                    {
                        byte[] sha1 = sha256Hash.ComputeHash(buffer1);
                        byte[] sha2 = sha256Hash.ComputeHash(buffer2);

                        if (!sha1.SequenceEqual(sha2))
                        {
                            SKvmLogger.Debug($"Bitmap are different.");
                            return false;
                        }
                    }
                }

                return true;
            }
            catch (Exception ex)
            {
                SKvmLogger.Error(ex, "AreSameDataObject exception");
                return false;
            }
        }
    }
}
