using Torritix.TechHub.Datatypes;
using Torritix.TechHub.Sdk.Common.Identifiers;

namespace Torritix.TechHub.Plugins;

/// <summary>
/// Represents a monitor information retriever that can provide monitor information.
/// </summary>
public interface IMonitorInfoRetriever
{
    /// <summary>
    /// Event raised when there is an update in monitor information.
    /// </summary>
    event EventHandler<MonitorInfoRaisedEventArgs> MonitorInfoChangeRaised;

    /// <summary>
    /// Starts the monitor information retriever and will raise an event when there is an update.
    /// </summary>
    void StartUp();

    /// <summary>
    /// Stops the retriever.
    /// </summary>
    void CloseDown();

    /// <summary>
    /// Gets all monitors information.
    /// </summary>
    /// <returns>All monitor information.</returns>
    List<MonitorInfoRaisedEventArgs> GetAllMonitors();

    /// <summary>
    /// Provides data for the MonitorInfoRaisedEvent.
    /// </summary>
    public class MonitorInfoRaisedEventArgs : EventArgs
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="MonitorInfoRaisedEventArgs"/> class.
        /// </summary>
        /// <param name="itemId">The monitor ItemId.</param>
        /// <param name="monitorInfo">The current monitor information.</param>
        /// <param name="collectionTimeUtc">The time (UTC) at which the sample was collected.</param>
        public MonitorInfoRaisedEventArgs(ItemId itemId, MonitorInfo monitorInfo, DateTimeOffset collectionTimeUtc)
        {
            // All three values are set only here and the properties have no setters, so handlers
            // receive one fixed snapshot of a monitor.
            ItemId = itemId;
            Info = monitorInfo;
            // The time is stored as given and is not converted, so the caller must pass a UTC
            // value. The time marks when the sample was taken, not when the event was raised, so
            // it stays accurate if the event is delivered later.
            CollectionTimeUtc = collectionTimeUtc;
        }

        /// <summary>
        /// Gets the monitor ItemId.
        /// </summary>
        public ItemId ItemId { get; }

        /// <summary>
        /// Gets the monitor information.
        /// </summary>
        public MonitorInfo Info { get; }

        /// <summary>
        /// Gets the current monitor information's collection date and time in ISO 8601 Coordinated Universal Time.
        /// </summary>
        public DateTimeOffset CollectionTimeUtc { get; }
    }
}
