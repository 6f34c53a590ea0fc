using System.Collections.Specialized;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;
using App.Kvm;
using ClusterHost;
using Google.Protobuf;
using SeamlessKVM.Common.Proto;

namespace SeamlessKVM.Clipboard
{
    /// <summary>
    /// Clipboard content as the cluster shares it: plain text, RTF, a PNG image and the paths of
    /// copied files, which the other clients download on paste.
    /// </summary>
    public class ClipboardData
    {
        public ContentTransferData Content { get; }

        private ClipboardData(ContentTransferData content)
        {
            Content = content;
        }

        /// <summary>The content of a clipboard; null when it holds nothing that is shared.</summary>
        public static ClipboardData From(IClipboard clipboard, string sourceClientId)
        {
            var obj = clipboard?.GetData();
            if (obj == null) return null;

            var content = new ContentTransferData { SourceClientId = sourceClientId ?? string.Empty };
            if (obj.GetDataPresent(DataFormats.UnicodeText))
                content.PlainText = obj.GetData(DataFormats.UnicodeText) as string ?? string.Empty;
            if (obj.GetDataPresent(DataFormats.Rtf))
                content.RtfText = obj.GetData(DataFormats.Rtf) as string ?? string.Empty;
            if (obj.GetDataPresent(DataFormats.Bitmap) && obj.GetData(DataFormats.Bitmap) is Image image)
            {
                using var png = new MemoryStream();
                image.Save(png, ImageFormat.Png);
                content.PngImage = ByteString.CopyFrom(png.ToArray());
            }
            if (obj.GetDataPresent(DataFormats.FileDrop) && obj.GetData(DataFormats.FileDrop) is string[] paths)
            {
                foreach (var path in paths)
                {
                    content.Files.Add(new ContentTransferFile
                    {
                        Name = Path.GetFileName(path.TrimEnd(Path.DirectorySeparatorChar)),
                        SourcePath = path,
                        IsDirectory = Directory.Exists(path),
                    });
                }
            }

            bool empty = content.PlainText.Length == 0 && content.RtfText.Length == 0 && content.PngImage.IsEmpty && content.Files.Count == 0;
            return empty ? null : new ClipboardData(content);
        }

        /// <summary>The content of a clipboard sync from another client; null when it carries none.</summary>
        public static ClipboardData From(CommandSyncClipboard cmd)
        {
            return cmd?.Content == null ? null : new ClipboardData(cmd.Content);
        }

        /// <summary>The sync command that shares this content; the client id names its source.</summary>
        public BaseClusterCommand CreateSyncClipboardCommand(string sourceClientId)
        {
            if (!string.IsNullOrEmpty(sourceClientId)) Content.SourceClientId = sourceClientId;
            return CommandFactory.CreateSyncClipboard(string.Empty, Content);
        }

        /// <summary>Puts the content on a clipboard, naming its source client for file downloads.</summary>
        public void ToClipboard(IClipboard clipboard)
        {
            var obj = new DataObject();
            if (Content.PlainText.Length > 0) obj.SetData(DataFormats.UnicodeText, Content.PlainText);
            if (Content.RtfText.Length > 0) obj.SetData(DataFormats.Rtf, Content.RtfText);
            if (!Content.PngImage.IsEmpty)
            {
                using var png = new MemoryStream(Content.PngImage.ToByteArray());
                obj.SetData(DataFormats.Bitmap, new Bitmap(png));
            }
            if (Content.Files.Count > 0)
            {
                var files = new StringCollection();
                files.AddRange(Content.Files.Select(f => f.SourcePath).ToArray());
                obj.SetFileDropList(files);
            }
            clipboard.SetSourceClientId(Content.SourceClientId);
            clipboard.SetData(obj);
        }

        public static void LogClipboardFormat(IDataObject obj)
        {
            if (obj == null) return;
            SKvmLogger.Debug("Clipboard formats: " + string.Join(", ", obj.GetFormats(false)));
        }
    }
}
