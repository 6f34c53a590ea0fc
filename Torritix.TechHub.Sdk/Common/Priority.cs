namespace Torritix.TechHub.Common;

/// <summary>
/// The order in which queued transmissions are sent.
/// </summary>
public enum Priority
{
    Low,
    Normal,
    MID,
    High,
    DDC,
    Realtime,
}
