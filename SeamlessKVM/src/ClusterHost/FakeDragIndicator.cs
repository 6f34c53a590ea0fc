using System.Collections.Specialized;
using System.Windows.Forms;
using App.Kvm;
using AuthHandlers;
using SeamlessKVM.DragDrop;
using SeamlessKVM.FileTransfer;

namespace ClusterHost
{
    /// <summary>
    /// Continues on this client a drag that started on another: a placeholder file is dragged from
    /// the cursor, and the folder it is dropped into receives the dragged files through the download
    /// manager.
    /// </summary>
    internal class FakeDragIndicator
    {
        private const string DragTempFile = "__SeamlessKVM_Drag__Temp__.tmp";

        private readonly IAppController _core;
        private readonly IDownloadManager _downloadManager;
        private readonly IDownloadServer _downloadServer;

        public bool Enable { get; set; }

        public FakeDragIndicator(IAppController core, IDownloadManager downloadManager, IDownloadServer downloadServer)
        {
            _core = core;
            _downloadManager = downloadManager;
            _downloadServer = downloadServer;
        }

        public void StartFakeDrag(DragData data)
        {
            if (!Enable || data?.Content == null || _downloadManager == null) return;
            var sourceClientId = data.Content.SourceClientId;
            var sourcePaths = data.Content.Files.Select(f => f.SourcePath).ToList();

            var thread = new Thread(() =>
            {
                FilePathCatcher catcher = null;
                catcher = new FilePathCatcher(DragTempFile, folder =>
                {
                    catcher.Stop();
                    _downloadManager.Request(sourceClientId, sourcePaths, folder);
                });
                try
                {
                    catcher.Start();
                    using var source = new Control();
                    var obj = new DataObject();
                    obj.SetFileDropList(new StringCollection { catcher.GetTempFilePath() });
                    source.DoDragDrop(obj, DragDropEffects.Copy);
                }
                catch (Exception ex)
                {
                    SKvmLogger.Error(ex, "Fake drag failed");
                }
                finally
                {
                    // The drop is seen by the catcher only after DoDragDrop returns, so it keeps
                    // watching a little longer.
                    Thread.Sleep(3000);
                    catcher.Stop();
                }
            });
            thread.SetApartmentState(ApartmentState.STA);
            thread.IsBackground = true;
            thread.Start();
        }
    }
}
