using ClusterHost;
using SeamlessKVM.Common.Proto;

namespace SeamlessKVM.DragDrop
{
    /// <summary>
    /// Files dragged from one client to another: the content of a start-drag command.
    /// </summary>
    public class DragData
    {
        public ContentTransferData Content { get; }

        public DragData(ContentTransferData content)
        {
            Content = content;
        }

        /// <summary>Null when the command carries no files.</summary>
        public static DragData From(CommandStartDrag cmd)
        {
            return cmd?.Content == null || cmd.Content.Files.Count == 0 ? null : new DragData(cmd.Content);
        }

        public BaseClusterCommand CreateStartDragCommand(string clusterId)
        {
            return Content == null ? null : CommandFactory.CreateStartDrag(clusterId, Content);
        }
    }
}
