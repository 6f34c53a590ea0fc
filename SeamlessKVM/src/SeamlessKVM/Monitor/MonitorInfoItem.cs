/*
 * Immutable snapshot of one display: ids and name, native handle, full bounds and working area,
 * primary and mirroring flags, device name and rotation, all set once in the constructor.
 */
using System.Drawing;

using SeamlessKVM.Common.Proto;

namespace SeamlessKVM.Monitor;

public class MonitorInfoItem
{
  public string id { get; }
  public string name { get; }
  public nint monitorHandle { get; }
  public Rectangle Bounds { get; }
  public Rectangle WorkingArea { get; }
  public bool Primary { get; }
  public string DeviceName { get; }
  public bool Mirroring { get; }
  public string DeviceID { get; }
  public ClientInfo.Types.ScreenRotation Rotation { get; }

  /// <summary>
  /// Stores its arguments as given, with no validation. PositionManager reads Bounds and DeviceName
  /// to measure scale, and copies id, name, Primary, Mirroring and Rotation into MonitorDpiInfo.
  /// </summary>
  public MonitorInfoItem(
    string id, string name, nint monitorHandle, Rectangle bounds, Rectangle workingArea,
    bool primary, string deviceName,
    bool mirroring, string deviceID, ClientInfo.Types.ScreenRotation rotation)
  {
    this.id = id;
    this.name = name;
    this.monitorHandle = monitorHandle;
    Bounds = bounds;
    WorkingArea = workingArea;
    Primary = primary;
    DeviceName = deviceName;
    Mirroring = mirroring;
    DeviceID = deviceID;
    Rotation = rotation;
  }
}
