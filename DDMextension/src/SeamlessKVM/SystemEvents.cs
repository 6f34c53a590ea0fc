using System.Net.NetworkInformation;
using SeamlessKVM.Utils;

namespace DDMextension.SeamlessKVM
{
    /// <summary>
    /// A power or session event of this PC (suspend, resume, lock, display change, ...).
    /// </summary>
    public interface ISystemEvent
    {
    }

    public interface ISystemEventNotification
    {
        EventHandler<ISystemEvent> Notification { get; set; }
    }

    public interface ISKvmNetworkHelper
    {
        event EventHandler<NetworkItem> NetworkChanged;
        event EventHandler<NetworkAvailabilityEventArgs> NetworkAvailabilityChanged;

        void Register();
        void Unregister();
    }

    /// <summary>
    /// Corner of a PBP window where its settings gear is drawn.
    /// </summary>
    public enum GearPosition
    {
        LeftTop,
        RightTop,
        LeftBottom,
        RightBottom,
        Center,
        /// <summary>
        /// The UI's (071) name for the gear of a window that fills the display: drawn at the centre.
        /// </summary>
        all = Center,
    }

    /// <summary>
    /// Corner of a PBP window where its connect/disconnect icon is drawn.
    /// </summary>
    public enum ConnectDisconnectIconPosition
    {
        LeftTop,
        RightTop,
        LeftBottom,
        RightBottom,
        // The UI's (071) names: the icon on the right or the left.
        R, L,
    }
}

namespace DDMextension.SeamlessKVM
{
    /// <summary>
    /// What changed on the display, in the bits of the KVM engine's DisplayChangedItem.
    /// </summary>
    [Flags]
    public enum DisplayChangedFlags : uint
    {
        SingleDisplayMainSource = 1,
        SingleDisplayPipPbpMode = 2,
        SingleDisplayPipAndPbp = 4,
        BoundarySettings = 8,
        All = 15,
    }
}
