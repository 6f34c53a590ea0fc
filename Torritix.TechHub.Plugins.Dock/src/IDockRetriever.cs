using Torritix.TechHub.Datatypes;
using Torritix.TechHub.Sdk.Common.Identifiers;

namespace Torritix.TechHub.Plugins;

/// <summary>
/// Finds the connected docks and raises their info and their state events (insertion, removal, hourly report) to the
/// dock collector.
/// </summary>
public interface IDockRetriever
{
    /// <summary>
    /// A dock's info, under its item id, with the time it was collected.
    /// </summary>
    public class DockInfoRaisedEventArgs(ItemId itemId, DockInfo data, DateTimeOffset timeStampUtc) : EventArgs
    {
        public ItemId ItemId { get; } = itemId;

        public DockInfo Data { get; } = data;

        public DateTimeOffset TimeStampUtc { get; } = timeStampUtc;
    }

    /// <summary>
    /// A dock's state event, under its item id, with the time it happened.
    /// </summary>
    public class DockStateEventRaisedEventArgs(ItemId itemId, DockStateEvent data, DateTimeOffset timeStamp) : EventArgs
    {
        public ItemId ItemId { get; } = itemId;

        public DockStateEvent Data { get; } = data;

        public DateTimeOffset TimeStamp { get; } = timeStamp;
    }

    void StartUp();

    void CloseDown();

    /// <summary>
    /// The info of every dock connected now; null when the docks can't be read.
    /// </summary>
    List<DockInfoRaisedEventArgs> CollectDockInfoEvents();

    string GetDockDeviceInterfacePath();

    event EventHandler<DockInfoRaisedEventArgs> DockInfoRaised;

    event EventHandler<DockStateEventRaisedEventArgs> DockStateEventRaised;

    event EventHandler<DateTime> ResumeHandlerCompleted;
}
