/*
 * Shows a window listing file transfers and their progress, fed by Update from any thread. Update
 * queues a snapshot into a blocking collection. A background loop drains that queue into fileList
 * under a reader-writer lock, sets ToAdd or ToRefresh on the affected rows and signals an
 * auto-reset event. A second loop waits on that event, applies the flags to the ListView on the
 * dispatcher, drops rows flagged ToRemove, flags finished rows for removal, and hides the window
 * 1.5 s after the list empties. The cancel button and window closing set the same flags and signal
 * the same event. Removed rows are remembered so that late snapshots for them are discarded.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Runtime;
using System.Threading;
using System.Threading.Tasks;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;
using DorreTia;
using SeamlessKVM;
using SeamlessKVM.Common;

namespace BRANOVIO._0_UX.UI.UIComponent.NetworkKVM
{
    /// <summary>
    /// Interaction logic for DownloadProgress.xaml
    /// </summary>
    public partial class DownloadProgress : Window
    {
        /// <summary>
        /// Single-shot timer behind Debounce, null when no hide is pending. RefreshUiThread stops
        /// it whenever new work is signalled, so a pending hide is dropped while entries keep
        /// arriving.
        /// </summary>
        private System.Timers.Timer hideDebounceTimer;

        /// <summary>
        /// Raised by ClearButton_Click on a pool thread to tell listeners the user asked to cancel
        /// one transfer. It starts with an empty delegate, so it is never null.
        /// </summary>
        public event EventHandler<SKvmFileNotifyFromUI> DownloadProgressChanged = delegate { };

        /// <summary>
        /// Guards fileList, removedFileList and the flags on their entries. Scans hold the
        /// upgradeable read lock and enter the write lock inside it to change a flag, which
        /// ReaderWriterLockSlim allows without recursion support because only one thread at a time
        /// can hold the upgradeable lock.
        /// </summary>
        ReaderWriterLockSlim readerWriterLock = new ReaderWriterLockSlim();

        /// <summary>
        /// Rows in display order; when rows flagged ToAdd are inserted, index i here is also their
        /// ListView position.
        /// </summary>
        List<FileDownloadProgress> fileList = new List<FileDownloadProgress>();
        /// <summary>
        /// Unbounded queue of progress snapshots; Update produces them and UpdateFileListThread
        /// consumes them.
        /// </summary>
        BlockingCollection<FileDownloadProgress> bc = new BlockingCollection<FileDownloadProgress>();
        /// <summary>
        /// Rows already taken off screen. A snapshot that matches one by request id, host and both
        /// paths is discarded, so a finished or cleared transfer does not reappear. The list is
        /// emptied only when the window hides.
        /// </summary>
        List<FileDownloadProgress> removedFileList = new List<FileDownloadProgress>();
        CancellationTokenSource cts = new CancellationTokenSource();
        /// <summary>
        /// Wakes RefreshUiThread; because it auto-resets, several Set calls before a wait collapse
        /// into one pass, and each pass scans the whole list anyway.
        /// </summary>
        AutoResetEvent updateUiEvent = new AutoResetEvent(false);

        /// <summary>
        /// Read by Window_Closing; CloseDisable makes it refuse the close.
        /// </summary>
        private bool IsCloseEnabled = true;
        /// <summary>
        /// True from the start of a close until the delayed sweep that flags every row for removal;
        /// it stops a second close from repeating the cancellation.
        /// </summary>
        private bool closing = false;
        public DownloadProgress()
        {
            InitializeComponent();

            // Both loops block, one on the event and one on the queue, instead of spinning, so
            // each occupies a pool thread while it waits.
            Task.Factory.StartNew(() => { RefreshUiThread(); }, cts.Token);

            Task.Factory.StartNew(() => { UpdateFileListThread(); }, cts.Token);
        }

        public void Update(object sender, SKvmFileDownloadForUi e)
        {         
            // Invoke is synchronous, so a caller on a worker thread waits until the window is
            // shown before its snapshot is queued.
            Application.Current.Dispatcher.Invoke(() =>
            {
                Show();
            }, System.Windows.Threading.DispatcherPriority.Normal);

            // A new object is queued, not the caller's argument. Percent is Downloaded*100/Size
            // truncated, so 512 of 2048 gives 25. A zero Size counts as 100, so an empty file
            // completes at once and no division by zero occurs.
            bc.Add(new FileDownloadProgress()
            {
                RequestId = e.RequestId,
                Host = e.Host,
                SrcPath = e.SrcPath,
                DestPath = e.DestPath,
                Status = e.Status,
                ProgressBarValue = e.Size == 0 ? 100 : (int)(e.Downloaded * 100 / e.Size),
            });

            readerWriterLock.EnterUpgradeableReadLock();
            try
            {
                // Unlike the lookup in UpdateFileListThread, this match includes RequestId.
                var item = fileList.Find(x => x.RequestId == e.RequestId && x.Host == e.Host && x.SrcPath == e.SrcPath && x.DestPath == e.DestPath);
                if (item != null)
                {
                    if (e.Status != item.Status)
                    {
                        Logger.LogLine(LogLevel.INFO, $"[DLP] return: {item.Host}:{item.SrcPath} -> {item.DestPath} {item.Percentage} {e.Status}->{item.Status} {(e.Size == 0 ? 100 : (int)(e.Downloaded * 100 / e.Size))}%");
                        // Only the caller's argument takes the stored status, for example
                        // CANCELLING after a click; the snapshot already queued keeps the incoming
                        // status.
                        e.Status = item.Status;
                    }
                }
            }
            finally
            {
                readerWriterLock.ExitUpgradeableReadLock();
            }
        }        

        private void UpdateFileListThread()
        {
            // Each outer pass waits for one item, then drains whatever else is queued before
            // signalling the UI.
            while (!cts.IsCancellationRequested)
            {
                int count = 0;
                // During a long drain the UI is also signalled after every 21 items, since count
                // must exceed 20.
                int maxRefreshCount = 20;
                FileDownloadProgress update = bc.Take();
                do
                {
                    readerWriterLock.EnterUpgradeableReadLock();
                    try
                    {
                        var removeItem = removedFileList.Find(x => x.RequestId == update.RequestId && x.Host == update.Host && x.SrcPath == update.SrcPath && x.DestPath == update.DestPath);
                        if (removeItem != null)
                        {
                            Logger.LogLine(LogLevel.INFO, $"[DLP] not add removed item {update.Host}:{update.SrcPath} -> {update.DestPath} {update.Percentage} {update.Status}");
                            // Leaves the drain loop; the items still queued stay in bc and are
                            // read on the next outer pass, after the UI is signalled.
                            break;
                        }

                        // The match uses host and paths only, so a new request for the same file
                        // pair updates the existing row instead of adding another.
                        var item = fileList.Find(x => x.Host == update.Host && x.SrcPath == update.SrcPath && x.DestPath == update.DestPath);

                        if (item == null)
                        {
                            Logger.LogLine(LogLevel.INFO, $"[DLP] add {update.Host}:{update.SrcPath} -> {update.DestPath} {update.Percentage} {update.Status}");
                            // Numbers are one-based with a trailing dot: with two rows present the
                            // new one is "3.". RefreshUiThread renumbers after removals.
                            update.No = $"{fileList.Count + 1}.";
                            // RefreshUiThread inserts the row and clears this flag once the
                            // ListView holds it.
                            update.ToAdd = true;
                            readerWriterLock.EnterWriteLock();
                            try
                            {
                                fileList.Add(update);
                            }
                            finally
                            {
                                readerWriterLock.ExitWriteLock();
                            }
                        }
                        else
                        {
                            // Rows no longer DOWNLOADING, such as CANCELLING ones, ignore further
                            // snapshots, so late progress cannot revert a cancellation.
                            if (item.Status == SKvmFileDownloadForUi.DownloadStatus.DOWNLOADING)
                            {
                                // Progress only moves forward; an out-of-order snapshot with a
                                // lower value is ignored.
                                if (update.ProgressBarValue > item.ProgressBarValue)
                                {
                                    readerWriterLock.EnterWriteLock();
                                    try
                                    {
                                        item.ProgressBarValue = update.ProgressBarValue;
                                        item.ToRefresh = true;
                                    }
                                    finally
                                    {
                                        readerWriterLock.ExitWriteLock();
                                    }
                                }

                                if (update.Status != item.Status)
                                {
                                    Logger.LogLine(LogLevel.INFO, $"[DLP] update status {item.Host}:{item.SrcPath} -> {item.DestPath} {item.Percentage} {item.Status} -> {update.Status}");
                                    readerWriterLock.EnterWriteLock();
                                    try
                                    {
                                        item.Status = update.Status;
                                        item.ToRefresh = true;
                                    }
                                    finally
                                    {
                                        readerWriterLock.ExitWriteLock();
                                    }
                                }
                            }
                        }

                    }
                    finally
                    {
                        readerWriterLock.ExitUpgradeableReadLock();
                    }
                    if (++count > maxRefreshCount)
                    {
                        count = 0;
                        updateUiEvent.Set();
                    }
                } while (bc.TryTake(out update));

                // Signals once per drained batch, even when the batch ended on a removed item.
                updateUiEvent.Set();
            }
        }

        /// <summary>
        /// Each pass runs in this order: remove ToRemove rows from the ListView and renumber the
        /// rest, drop them from fileList, flag finished rows, arm the hide timer if nothing is
        /// shown, then add or refresh rows. Flagging a finished row sets the event again, so the
        /// row vanishes on the following pass, at least 300 ms later.
        /// </summary>
        private void RefreshUiThread()
        {
            while (!cts.IsCancellationRequested)
            {
                updateUiEvent.WaitOne();
                // New work cancels a pending hide; Debounce arms it again if the list is still
                // empty.
                hideDebounceTimer?.Stop();

                Application.Current.Dispatcher.Invoke(() =>
                {
                    readerWriterLock.EnterUpgradeableReadLock();
                    try
                    {
                        int removeCount = 0;
                        for (int i = 0; i < fileList.Count; ++i)
                        {
                            if (fileList[i].ToRemove)
                            {
                                Logger.LogLine(LogLevel.INFO, $"[DLP] UI - remove {fileList[i].Host}:{fileList[i].SrcPath} -> {fileList[i].DestPath}");
                                FileListView.Items.Remove(fileList[i]);
                                removeCount += 1;
                            }
                            else if (removeCount > 0)
                            {
                                readerWriterLock.EnterWriteLock();
                                try
                                {
                                    fileList[i].No = $"{i + 1 - removeCount}.";
                                    fileList[i].ToRefresh = true;
                                }
                                finally
                                {
                                    readerWriterLock.ExitWriteLock();
                                }
                            }
                        }
                    }
                    finally
                    {
                        readerWriterLock.ExitUpgradeableReadLock();
                    }

                }, System.Windows.Threading.DispatcherPriority.Normal);

                readerWriterLock.EnterWriteLock();
                try
                {
                    // Removed rows are remembered before they are dropped, so UpdateFileListThread
                    // filters out later snapshots for them.
                    removedFileList.AddRange(fileList.FindAll(x => x.ToRemove));
                    fileList.RemoveAll(x => x.ToRemove);
                }
                finally
                {
                    readerWriterLock.ExitWriteLock();
                }

                readerWriterLock.EnterUpgradeableReadLock();
                try
                {
                    foreach (var item in fileList)
                    {
                        // Completion is judged by percent alone, whatever the status.
                        if (item.ProgressBarValue >= 100)
                        {
                            readerWriterLock.EnterWriteLock();
                            try
                            {
                                item.ToRemove = true;
                                // Schedules another pass to carry out the removal.
                                updateUiEvent.Set();
                            }
                            finally
                            {
                                readerWriterLock.ExitWriteLock();
                            }
                        }
                    }
                }
                finally
                {
                    readerWriterLock.ExitUpgradeableReadLock();
                }

                // The count is checked after removals and before additions, so a list emptied this
                // pass arms the timer even if new rows follow. The action checks again after 1500
                // ms and does nothing if rows have reappeared.
                if (FileListView.Items.Count == 0)
                {
                    Logger.LogLine(LogLevel.INFO, $"[DLP] UI - set debounce timer");
                    Debounce(1500.0, new System.Action(() =>
                    {
                        if (FileListView.Items.Count == 0)
                        {
                            Logger.LogLine(LogLevel.INFO, $"[DLP] UI - Hide");
                            Hide();
                            // Once removed entries are forgotten here, a later download of the
                            // same file pair is shown again.
                            removedFileList.Clear();
                        }
                    }));
                }

                Application.Current.Dispatcher.Invoke(() =>
                {
                    readerWriterLock.EnterUpgradeableReadLock();
                    try
                    {
                        for (int i = 0; i < fileList.Count; i++)
                        {
                            if (fileList[i].ToAdd)
                            {
                                Logger.LogLine(LogLevel.INFO, $"[DLP] UI - add {fileList[i].Host}:{fileList[i].SrcPath} -> {fileList[i].DestPath} {fileList[i].Status}");
                                // ToAdd rows are inserted at their fileList index so both lists
                                // keep the same order; a row is appended when the ListView is
                                // shorter than that index.
                                if (FileListView.Items.Count <= i)
                                    FileListView.Items.Add(fileList[i]);
                                else
                                    FileListView.Items.Insert(i, fileList[i]);
                            }
                            else if (fileList[i].ToRefresh)
                            {
                                Logger.LogLine(LogLevel.INFO, $"[DLP] UI - refresh {fileList[i].Host}:{fileList[i].SrcPath} -> {fileList[i].DestPath}");
                                // Removing the row and inserting it again at the same index makes
                                // the ListView rebuild it, because FileDownloadProgress raises no
                                // change notifications.
                                var index = FileListView.Items.IndexOf(fileList[i]);
                                FileListView.Items.Remove(fileList[i]);
                                FileListView.Items.Insert(index, fileList[i]);
                            }

                            // Clearing both flags here means each add or refresh is applied once.
                            if (fileList[i].ToAdd || fileList[i].ToRefresh)
                            {
                                readerWriterLock.EnterWriteLock();
                                try
                                {
                                    fileList[i].ToAdd = false;
                                    fileList[i].ToRefresh = false;
                                }
                                finally
                                {
                                    readerWriterLock.ExitWriteLock();
                                }
                            }
                        }
                    }
                    finally
                    {
                        readerWriterLock.ExitUpgradeableReadLock();
                    }
                }, System.Windows.Threading.DispatcherPriority.Normal);

                // Limits UI passes to about three per second, however often the event is set.
                Thread.Sleep(300);
            }
        }

        /// <summary>
        /// Steps a one-character spinner through dash, backslash, bar and slash. Any other current
        /// text restarts it at the dash, and the modulo wraps the slash back to the dash.
        /// </summary>
        private void UpdateActive()
        {
            string[] items = new string[] { "-", "\\", "|", "/" };
            int index = Array.IndexOf(items, Active.Text);
            if (index == -1)
                Active.Text = items[0];
            else
                Active.Text = items[(++index) % items.Length];
        }

        /// <summary>
        /// Restarts one single-shot timer on each call, so the action runs only after interval
        /// milliseconds pass with no further call. Only the action given when the timer is created
        /// is attached; later calls while it exists just restart it. On expiry the timer disposes
        /// itself, clears the field and posts the action to the UI dispatcher without waiting.
        /// </summary>
        private void Debounce(double interval, Action action)
        {
            lock (this)
            {
                if (hideDebounceTimer == null)
                {
                    hideDebounceTimer = new System.Timers.Timer(interval);
                    hideDebounceTimer.AutoReset = false;
                    hideDebounceTimer.Elapsed += (object o, ElapsedEventArgs e) =>
                    {
                        hideDebounceTimer.Stop();
                        hideDebounceTimer.Close();
                        hideDebounceTimer = null;
                        Application.Current.Dispatcher.BeginInvoke(action);
                    };
                }

                hideDebounceTimer.Stop();
                hideDebounceTimer.Start();
            }
        }

        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // A disabled close is refused, yet the cancellation below still runs.
            if (!IsCloseEnabled)
                e.Cancel = true;

            // While an earlier close's delayed sweep is pending, a further close request only gets
            // the check above.
            if (closing)
                return;

            // Runs on a pool thread so the cancellation call does not hold the UI thread.
            Task.Run(() => SKvmControl.GetInstance().CancelAllDownload());

            readerWriterLock.EnterWriteLock();
            try
            {
                closing = true;
                // Downloading rows become CANCELLING and stay visible to be redrawn; rows already
                // CANCELLING are left alone; every other row is flagged for removal.
                foreach (var item in fileList)
                {
                    if (item.Status == SKvmFileDownloadForUi.DownloadStatus.CANCELLING)
                        continue;

                    if (item.Status == SKvmFileDownloadForUi.DownloadStatus.DOWNLOADING)
                    {
                        item.Status = SKvmFileDownloadForUi.DownloadStatus.CANCELLING;
                        item.ToRefresh = true;
                        continue;
                    }
                    item.ToRemove = true;
                }
            }
            finally
            {
                readerWriterLock.ExitWriteLock();
            }

            updateUiEvent.Set();

            // After 200 ms every remaining row, cancelling ones included, is flagged for removal
            // and closing is reset, so the list empties and the window hides through the debounce.
            Task.Run(() =>
            {
                Thread.Sleep(200);
                readerWriterLock.EnterWriteLock();
                try
                {
                    foreach (var item in fileList)
                    {
                        item.ToRemove = true;
                    }
                }
                finally
                {
                    closing = false;
                    readerWriterLock.ExitWriteLock();
                }
                updateUiEvent.Set();
            });
        }

        private void ClearButton_Click(object sender, RoutedEventArgs e)
        {
            // The row model is the DataContext of the clicked button, the list item the button
            // belongs to.
            var cancelItem = (sender as Button)?.DataContext as FileDownloadProgress;

            // Listeners are notified on a pool thread with status CANCELLING, whatever state the
            // row is in.
            Task.Run(() =>
            {
                Logger.LogLine(LogLevel.INFO, $"[DLP] notify download manager cancel {cancelItem.Host}:{cancelItem.SrcPath} -> {cancelItem.DestPath} {cancelItem.Percentage} {cancelItem.Status}");
                var e = new SKvmFileNotifyFromUI();
                e.RequestId = cancelItem.RequestId;
                e.Host = cancelItem.Host;
                e.SrcPath = cancelItem.SrcPath;
                e.DestPath = cancelItem.DestPath;
                e.Status = SKvmFileDownloadForUi.DownloadStatus.CANCELLING;
                DownloadProgressChanged?.Invoke(this, e);
            });

            readerWriterLock.EnterUpgradeableReadLock();
            try
            {
                // Matched by host and paths, not by RequestId.
                var item = fileList.Find(x => x.Host == cancelItem.Host && x.SrcPath == cancelItem.SrcPath && x.DestPath == cancelItem.DestPath);
                if (item != null)
                {
                    // An active transfer is only marked CANCELLING and redrawn; its row stays in
                    // the list.
                    if (item.Status == SKvmFileDownloadForUi.DownloadStatus.DOWNLOADING)
                    {
                        Logger.LogLine(LogLevel.INFO, $"[DLP] cancel {item.Host}:{item.SrcPath} -> {item.DestPath} {item.Percentage}");
                        readerWriterLock.EnterWriteLock();
                        try
                        {
                            item.Status = SKvmFileDownloadForUi.DownloadStatus.CANCELLING;
                            item.ToRefresh = true;
                        }
                        finally
                        {
                            readerWriterLock.ExitWriteLock();
                        }

                        updateUiEvent.Set();
                    }
                    else
                    {
                        Logger.LogLine(LogLevel.INFO, $"[DLP] clear {item.Host}:{item.SrcPath} -> {item.DestPath} {item.Status}");

                        // A row that is not downloading is flagged for removal after 200 ms, on a
                        // pool thread outside the current read lock.
                        Task.Run(() =>
                        {
                            Thread.Sleep(200);
                            readerWriterLock.EnterWriteLock();
                            try
                            {
                                item.ToRemove = true;
                            }
                            finally
                            {
                                readerWriterLock.ExitWriteLock();
                            }

                            updateUiEvent.Set();
                        });
                    }
                }
            }
            finally
            {
                readerWriterLock.ExitUpgradeableReadLock();
            }
        }

        /// <summary>
        /// CloseEnable and CloseDisable set the flag Window_Closing reads; neither affects the
        /// cancellation that handler performs.
        /// </summary>
        public void CloseEnable()
        {
            IsCloseEnabled = true;
        }

        public void CloseDisable()
        {
            IsCloseEnabled = false;
        }

        public void CloseFromOutside()
        {
            // Runs the close synchronously on the UI thread, so any thread can call this, and the
            // call returns only after Close and Window_Closing have run.
            Application.Current.Dispatcher.Invoke(() => this.Close());
        }
    }

    /// <summary>
    /// Row model for the list. The three To flags pass work between UpdateFileListThread, the click
    /// and close handlers, and RefreshUiThread.
    /// </summary>
    public class FileDownloadProgress
    {       
        /// <summary>
        /// One-based position text such as "3.", set when the row is added and again after
        /// removals.
        /// </summary>
        public string No { get; set; } = string.Empty;
        public uint RequestId { get; set; }
        public string Host { get; set; }
        public string SrcPath { get; set; }
        public string DestPath { get; set; }
        /// <summary>
        /// File name part of SrcPath, for example report.pdf for C:\docs\report.pdf.
        /// </summary>
        public string Name { get => System.IO.Path.GetFileName(SrcPath); }
        public int ProgressBarValue { get; set; }
        /// <summary>
        /// Percent text; a value of 25 gives "25%".
        /// </summary>
        public string Percentage { get => ProgressBarValue.ToString() + "%"; }
        public bool ToAdd { get; set; } = false;
        public bool ToRemove { get; set; } = false;
        public bool ToRefresh { get; set; } = false;

        public SKvmFileDownloadForUi.DownloadStatus Status { get; set; }
        public string StatusDescription
        {
            get
            {
                // Localised text is looked up under "DLP_" plus the enum name, for example
                // DLP_DOWNLOADING. A blank result falls back to the enum name, and a lookup
                // exception gives an empty string.
                var resourceKey = "DLP_" + Status.ToString();
                var msg = string.Empty;
                try
                {
                    msg = global::DorreTia.Utility.LanguageLibrary.FindResourceString(resourceKey);
                }
                catch (Exception)
                {
                    return string.Empty;
                }
                return string.IsNullOrWhiteSpace(msg) ? Status.ToString() : msg;
            }
        }
        /// <summary>
        /// The error icon is always hidden; the warning icon shows for any status other than
        /// DOWNLOADING.
        /// </summary>
        public Visibility ErrorIconVisibility { get => Visibility.Hidden; }
        public Visibility WarningIconVisibility { get => (Status == SKvmFileDownloadForUi.DownloadStatus.DOWNLOADING) ? Visibility.Hidden : Visibility.Visible; }
        /// <summary>
        /// One brush is used while downloading and the other for any other status; both are static
        /// and shared by every row.
        /// </summary>
        public Brush ForegroundColor { get => (Status == SKvmFileDownloadForUi.DownloadStatus.DOWNLOADING) ? _normalColor : _errorColor; }
        private static SolidColorBrush _normalColor = new SolidColorBrush(Color.FromArgb(255, 0, 118, 206));
        private static SolidColorBrush _errorColor = new SolidColorBrush(Color.FromArgb(255, 0, 93, 164));
    }
}
