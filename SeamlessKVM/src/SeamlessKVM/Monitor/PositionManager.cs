/*
 * A lazily created singleton keeps one MonitorDpiInfo per display and answers queries over that
 * list. BuildDpiInfos gets the monitor array from MonitorInfo and measures each display's scale
 * factor through a device context. From that it derives a "real" rectangle with pixels scaled by
 * DPI and a "dpi" rectangle mapped back from it. Every read and write of the list holds _datalock,
 * and readers get a copy or a single entry. It also wraps the Win32 display-settings calls that
 * read and move a display's desktop position.
 */
using System.Drawing;
using System.Runtime.InteropServices;

using App.Kvm;

using ClusterHost;

namespace SeamlessKVM.Monitor;

public class PositionManager
{
  /// <summary>
  /// Set once by GetInstance. It is volatile so a thread that skips the lock still sees a fully
  /// built instance.
  /// </summary>
  private static volatile PositionManager instance;
  private static readonly object padlock = new();

  private readonly object _datalock;

  [DllImport("user32.dll", CharSet = CharSet.Ansi)]
  [DefaultDllImportSearchPaths(DllImportSearchPath.System32)]
  public static extern int EnumDisplaySettings(string? lpszDeviceName,
    int iModeNum, ref DEVMODE lpDevMode);

  [DllImport("user32.dll", CharSet = CharSet.Ansi)]
  [DefaultDllImportSearchPaths(DllImportSearchPath.System32)]
  public static extern StatusCode
    ChangeDisplaySettingsEx(string? devName, ref DEVMODE devMode, nint hwnd, uint flags, nint lParam);

  [DllImport("gdi32.dll")]
  [DefaultDllImportSearchPaths(DllImportSearchPath.System32)]
  private static extern bool DeleteDC(nint hdc);

  /// <summary>
  /// Explicit offsets follow the ANSI DEVMODE layout, since the imports use CharSet.Ansi, where
  /// each name character is one byte. dmSize tells the native side how large the struct is, and
  /// dmFields tells it which members hold valid data.
  /// </summary>
  [StructLayout(LayoutKind.Explicit)]
  public struct DEVMODE
  {
    public const int CCHDEVICENAME = 32;
    public const int CCHFORMNAME = 32;

    [FieldOffset(0)]
    [MarshalAs(UnmanagedType.ByValTStr, SizeConst = CCHDEVICENAME)]
    public string dmDeviceName;

    [FieldOffset(32)] public short dmSpecVersion;
    [FieldOffset(34)] public short dmDriverVersion;
    [FieldOffset(36)] public short dmSize;
    [FieldOffset(38)] public short dmDriverExtra;
    [FieldOffset(40)] public DM dmFields;

    [FieldOffset(44)] private short dmOrientation;
    [FieldOffset(46)] private short dmPaperSize;
    [FieldOffset(48)] private short dmPaperLength;
    [FieldOffset(50)] private short dmPaperWidth;
    [FieldOffset(52)] private short dmScale;
    [FieldOffset(54)] private short dmCopies;
    [FieldOffset(56)] private short dmDefaultSource;
    [FieldOffset(58)] private short dmPrintQuality;

    /// <summary>
    /// These overlap the printer fields at offsets 44 to 58, as in the native union, so a single
    /// DEVMODE is read either as printer or as display data.
    /// </summary>
    [FieldOffset(44)] public POINTL dmPosition;
    [FieldOffset(52)] public int dmDisplayOrientation;
    [FieldOffset(56)] public int dmDisplayFixedOutput;

    [FieldOffset(60)] public short dmColor;
    [FieldOffset(62)] public short dmDuplex;
    [FieldOffset(64)] public short dmYResolution;
    [FieldOffset(66)] public short dmTTOption;
    [FieldOffset(68)] public short dmCollate;

    [FieldOffset(72)]
    [MarshalAs(UnmanagedType.ByValTStr, SizeConst = CCHFORMNAME)]
    public string dmFormName;

    [FieldOffset(102)] public short dmLogPixels;
    [FieldOffset(104)] public int dmBitsPerPel;
    [FieldOffset(108)] public int dmPelsWidth;
    [FieldOffset(112)] public int dmPelsHeight;
    [FieldOffset(116)] public int dmDisplayFlags;
    /// <summary>
    /// Shares offset 116 with dmDisplayFlags, again mirroring the native union.
    /// </summary>
    [FieldOffset(116)] public int dmNup;
    [FieldOffset(120)] public int dmDisplayFrequency;
  }

  /// <summary>
  /// Bits stored in dmFields to mark which DEVMODE members the native call should read.
  /// RepositionMonitor sets only Position.
  /// </summary>
  [Flags]
  public enum DM
  {
    Orientation = 0x00000001,
    PaperSize = 0x00000002,
    PaperLength = 0x00000004,
    PaperWidth = 0x00000008,
    Scale = 0x00000010,
    Position = 0x00000020,
    NUP = 0x00000040,
    DisplayOrientation = 0x00000080,
    Copies = 0x00000100,
    DefaultSource = 0x00000200,
    PrintQuality = 0x00000400,
    Color = 0x00000800,
    Duplex = 0x00001000,
    YResolution = 0x00002000,
    TTOption = 0x00004000,
    Collate = 0x00008000,
    FormName = 0x00010000,
    LogPixels = 0x00020000,
    BitsPerPixel = 0x00040000,
    PelsWidth = 0x00080000,
    PelsHeight = 0x00100000,
    DisplayFlags = 0x00200000,
    DisplayFrequency = 0x00400000,
    ICMMethod = 0x00800000,
    ICMIntent = 0x01000000,
    MediaType = 0x02000000,
    DitherType = 0x04000000,
    PanningWidth = 0x08000000,
    PanningHeight = 0x10000000,
    DisplayFixedOutput = 0x20000000
  }

  public struct POINTL
  {
    public int x;
    public int y;
  }

  /// <summary>
  /// Flags for ChangeDisplaySettingsEx. Only CDS_UPDATEREGISTRY is used here, which applies the
  /// change and saves it to the registry.
  /// </summary>
  [Flags]
  public enum DisplaySettingsFlags
  {
    CDS_NONE = 0,
    CDS_UPDATEREGISTRY = 0x00000001,
    CDS_TEST = 0x00000002,
    CDS_FULLSCREEN = 0x00000004,
    CDS_GLOBAL = 0x00000008,
    CDS_SET_PRIMARY = 0x00000010,
    CDS_VIDEOPARAMETERS = 0x00000020,
    CDS_ENABLE_UNSAFE_MODES = 0x00000100,
    CDS_DISABLE_UNSAFE_MODES = 0x00000200,
    CDS_RESET = 0x40000000,
    CDS_RESET_EX = 0x20000000,
    CDS_NORESET = 0x10000000
  }

  /// <summary>
  /// Return values of ChangeDisplaySettingsEx. Zero is success, negatives are failures, and
  /// RepositionMonitor only logs the result.
  /// </summary>
  public enum StatusCode
  {
    DISP_CHANGE_SUCCESSFUL = 0,
    DISP_CHANGE_BADDUALVIEW = -6,
    DISP_CHANGE_BADFLAGS = -4,
    DISP_CHANGE_BADMODE = -2,
    DISP_CHANGE_BADPARAM = -5,
    DISP_CHANGE_FAILED = -1,
    DISP_CHANGE_NOTUPDATED = -3,
    DISP_CHANGE_RESTART = 1
  }

  /// <summary>
  /// Cleared and refilled by BuildDpiInfos under _datalock, and never handed out directly.
  /// </summary>
  private List<MonitorDpiInfo> _dpiInfos = new();

  /// <summary>
  /// Matched against MonitorDpiInfo.id. SetSelectedMonitor stores any value without checking that a
  /// matching entry exists.
  /// </summary>
  private string _selectedMonitorId = string.Empty;

  private PositionManager()
  {
    _datalock = new object();
  }

  /// <summary>
  /// Double-checked locking. The outer check skips the lock once the instance exists, and the inner
  /// check stops two threads that both saw null from creating two instances.
  /// </summary>
  public static PositionManager GetInstance()
  {
    if (instance == null)
      lock (padlock)
      {
        if (instance == null) instance = new PositionManager();
      }

    return instance;
  }

  public void SetSelectedMonitor(string id)
  {
    lock (_datalock)
    {
      _selectedMonitorId = id;
      SKvmLogger.Debug("SetSelectedMonitor: " + _selectedMonitorId);
    }
  }

  public List<MonitorDpiInfo> GetDpiInfos()
  {
    lock (_datalock)
    {
      // Returns a new list holding the same entries, so callers can enumerate it without the lock
      // while BuildDpiInfos replaces the contents.
      return new List<MonitorDpiInfo>(_dpiInfos);
    }
  }

  public MonitorDpiInfo GetSelectedMonitorDpiInfos()
  {
    lock (_datalock)
    {
      // Yields null when no entry's id matches, including before BuildDpiInfos has run.
      return _dpiInfos.Where(e => e.id == _selectedMonitorId).FirstOrDefault();
    }
  }

  public MonitorDpiInfo GetBottomLeftMonitorDpiInfo()
  {
    lock (_datalock)
    {
      if (_dpiInfos.Count == 0) return null;
      try
      {
        // Finds the smallest real Left, then the largest Bottom among those tied at it; screen y
        // grows downward, so this is the lowest one. For example, A (Left -1920, Bottom 1080), B
        // (Left -1920, Bottom 2160) and C (Left 0) give B. Any exception is logged and yields
        // null.
        var mostLeft = _dpiInfos.Min(e => e.GetRealCoordinate().Left);
        var mostBottomFiltered = _dpiInfos.Where(e => e.GetRealCoordinate().Left == mostLeft);
        var mostBottom = mostBottomFiltered.Max(e => e.GetRealCoordinate().Bottom);
        return mostBottomFiltered.Where(e => e.GetRealCoordinate().Bottom == mostBottom).FirstOrDefault();
      }
      catch (Exception ex)
      {
        SKvmLogger.Debug("GetBottomLeftMonitorDpiInfo: ex=" + ex.Message);
        return null;
      }
    }
  }

  public MonitorDpiInfo GetBottomRightMonitorDpiInfo()
  {
    lock (_datalock)
    {
      if (_dpiInfos.Count == 0) return null;
      try
      {
        // Mirrors the bottom-left search using the largest real Right. For example, A (Right 3840,
        // Bottom 1080) and B (Right 3840, Bottom 2160) give B.
        var mostRight = _dpiInfos.Max(e => e.GetRealCoordinate().Right);
        var mostBottomFiltered = _dpiInfos.Where(e => e.GetRealCoordinate().Right == mostRight);
        var mostBottom = mostBottomFiltered.Max(e => e.GetRealCoordinate().Bottom);
        return mostBottomFiltered.Where(e => e.GetRealCoordinate().Bottom == mostBottom).FirstOrDefault();
      }
      catch (Exception ex)
      {
        SKvmLogger.Debug("GetBottomRightMonitorDpiInfo: ex=" + ex.Message);
        return null;
      }
    }
  }

  public void BuildDpiInfos()
  {
    // The monitor array is fetched before taking the lock, so the native enumeration does not
    // block readers.
    var array = MonitorInfo.getInstance().CreateMonitorInfoArray();
    lock (_datalock)
    {
      // The list is emptied first, so a missing array or a missing primary display leaves it empty
      // rather than stale.
      _dpiInfos.Clear();
      if (array == null || array.Length == 0)
      {
        SKvmLogger.Debug("BuildDpiInfos: can't get monitorInfoMap");
        return;
      }

      // Every entry's position is computed against the primary display's scale, so without one
      // nothing is built.
      var monitorInfoPrimary = array.FirstOrDefault(e => e.Primary);
      if (monitorInfoPrimary == null)
      {
        SKvmLogger.Debug("BuildDpiInfos: monitorInfoPrimary is null");
        return;
      }

      var monitorInfoMapEnumerator = array;
      foreach (var item in monitorInfoMapEnumerator ?? Enumerable.Empty<MonitorInfoItem>())
      {
        if (item == null) continue;
        var info = BuildMonitorDpiInfo(monitorInfoPrimary, item);
        // Null items and entries whose build threw are skipped, so the list may hold fewer entries
        // than the array.
        if (info != null)
          _dpiInfos.Add(info);
      }

      SKvmLogger.Debug($"BuildDpiInfos: _dpiInfos.Count={_dpiInfos.Count}");
    }
  }

  private MonitorDpiInfo BuildMonitorDpiInfo(MonitorInfoItem monitorInfoPrimary, MonitorInfoItem monitorInfoTarget)
  {
    try
    {
      if (monitorInfoPrimary == null) return null;

      // A blank name falls back to a fixed label. The primary scale is measured again for every
      // target.
      var name = string.IsNullOrWhiteSpace(monitorInfoTarget.name)
        ? "Internal Display"
        : monitorInfoTarget.name;
      SKvmLogger.Debug("Name: " + name);
      var devicePath = monitorInfoTarget.DeviceName;

      var dpiPrimary = GetDpi(monitorInfoPrimary);
      var dpiTarget = GetDpi(monitorInfoTarget);

      var realRect = GetRealCoordinate(monitorInfoTarget, dpiPrimary, dpiTarget);
      var dpiRect = GetDpiCoordinate(realRect, dpiPrimary, dpiTarget);
      var mirroring = monitorInfoTarget.Mirroring;
      var primary = monitorInfoTarget.Primary;
      var rotation = monitorInfoTarget.Rotation;
      SKvmLogger.Debug($"dpiPrimary:{dpiPrimary} dpiTarget:{dpiTarget}");
      return new MonitorDpiInfo(monitorInfoTarget.id, name, devicePath, dpiPrimary,
        dpiTarget, realRect, dpiRect, mirroring, primary, rotation);
    }
    catch (Exception ex)
    {
      SKvmLogger.Debug(ex.ToString());
      return null;
    }
  }


  /**
   * Windows dpi for one monitor (1.0 / 1.5 / 2.0 ... / 5.0)
   */
  private float GetDpi(MonitorInfoItem info)
  {
    var hdcScreen = DeviceCapsNative.CreateDC(info.DeviceName, "", "", nint.Zero);
    // The scale is the display's vertical resolution in physical pixels divided by Bounds.Height
    // in logical pixels. For example, 2160 / 1080 = 2.0. The division is in float, so a zero
    // height yields Infinity or NaN rather than an exception.
    int desktopVertRes = DeviceCapsNative.GetDeviceCaps(hdcScreen, 117);
    int desktopHorzRes = DeviceCapsNative.GetDeviceCaps(hdcScreen, 118);
    // The device context is released before returning, and only when creation succeeded.
    if (hdcScreen != nint.Zero) DeleteDC(hdcScreen);
    return (float)desktopVertRes / info.Bounds.Height;
  }

  /**
   * Real work physical size/coordinate (24" => 3840x2160 / 1.0 dpi
   * 27" => 5120x2880 / 1.0 dpi 27" => 3840x2160 / 1.0 dpi 27" => 2560x1440 / 1.0
   * dpi
   */
  private Rectangle GetRealCoordinate(MonitorInfoItem info, float dpiPrimary, float dpiTarget)
  {
    var oldRect = info.Bounds;
    // Position is scaled by the lower of the two scales, and size by the target's own scale. For
    // example, with X 1920 and a 1920x1080 target at scale 2.0 beside a primary at 1.5, X becomes
    // 2880 and the size 3840x2160. Convert.ToInt32 rounds halves to even.
    var newDpiPrimary = AdjustDpi(dpiTarget, dpiPrimary);
    var realRect = new Rectangle(
      Convert.ToInt32(oldRect.X * newDpiPrimary),
      Convert.ToInt32(oldRect.Y * newDpiPrimary),
      Convert.ToInt32(oldRect.Width * dpiTarget),
      Convert.ToInt32(oldRect.Height * dpiTarget));
    SKvmLogger.Debug("realX:" + realRect.X);
    SKvmLogger.Debug("realY:" + realRect.Y);
    SKvmLogger.Debug("realW:" + realRect.Width);
    SKvmLogger.Debug("realH:" + realRect.Height);
    return realRect;
  }

  /**
   * dpi size/coordinate (24" => 1920x1080 scale 2.0 dpi 27" => 2560x1440 scale
   * 2.0 dpi 27" => 2560x1440 scale 1.0 dpi 27" => 2560x1440 scale 1.0 dpi
   * <p>
   * Must use this method to send touch/mouse event coordinate. E.g. 27" =>
   * 2560x1440 scale 1.0 dpi can send 640x480 coordinate to open a large window
   * 640x480. 27" => 3840x2160 scale 2.0 dpi can also send 1920x1080 coordinate to
   * open a small 1920x1080 window.
   */
  private Rectangle GetDpiCoordinate(Rectangle realRect, float dpiPrimary, float dpiTarget)
  {
    var dpiRect = new Rectangle(
      Convert.ToInt32(RealToDpi(realRect.X, realRect.X, dpiPrimary, dpiTarget)),
      Convert.ToInt32(RealToDpi(realRect.Y, realRect.Y, dpiPrimary, dpiTarget)),
      Convert.ToInt32(realRect.Width / dpiTarget),
      Convert.ToInt32(realRect.Height / dpiTarget));
    SKvmLogger.Debug("dpiX:" + dpiRect.X);
    SKvmLogger.Debug("dpiY:" + dpiRect.Y);
    SKvmLogger.Debug("dpiW:" + dpiRect.Width);
    SKvmLogger.Debug("dpiH:" + dpiRect.Height);
    return dpiRect;
  }

  /**
   * Primary Monitor is not identity of Monitor , so we must convert real
   * coordinate relative to Primary Monitor 's workingArea.
   *
   * @param x
   *          real screen position
   * @param workingX
   *          one monitor working area x (left)
   * @param dpiPrimary
   *          primary monitor dpi
   * @param dpiTarget
   *          target monitor dpi
   * @return resulted screen position
   */
  public float RealToDpi(float posx, int workingX, float dpiPrimary, float dpiTarget)
  {
    // The span up to workingX is divided by the lower scale, and the offset inside the display by
    // the target's scale. For example, posx 3880, workingX 2880, primary 1.5 and target 2.0 give
    // 1920 + 500 = 2420.
    float newDpiPrimary = AdjustDpi(dpiTarget, dpiPrimary);
    return workingX / newDpiPrimary + (posx - workingX) / dpiTarget;
  }

  public float DpiToReal(float x, int workingX, float dpiPrimary, float dpiTarget)
  {
    float newDpiPrimary = AdjustDpi(dpiTarget, dpiPrimary);
    // Inverse of RealToDpi. With the same values, (2420 - 1920) * 2.0 + 2880 = 3880.
    return (x - workingX / newDpiPrimary) * dpiTarget + workingX;
  }


  /**
   * set the effective dpi to be the lower one, if two dpi is different
   */
  private float AdjustDpi(float dpiTarget, float dpiPrimary)
  {
    // Equal scales return the primary's value, which is the same number.
    if (dpiTarget >= dpiPrimary)
      return dpiPrimary;
    else
      return dpiTarget;
  }

  /**
   * Reposition the monitor to (x,y)
   *
   * @param deviceName device name
   * @param x          x position
   * @param y          y position
   */
  public void RepositionMonitor(string deviceName, int x, int y)
  {
    var dm = new DEVMODE();
    // Only the Position bit is set, so the native call ignores every other member. The status is
    // only logged, and a failure raises no exception.
    dm.dmSize = (short)Marshal.SizeOf(typeof(DEVMODE));
    dm.dmFields = DM.Position;
    dm.dmPosition.x = x;
    dm.dmPosition.y = y;
    var position = ChangeDisplaySettingsEx(deviceName, ref dm, nint.Zero, (uint)DisplaySettingsFlags.CDS_UPDATEREGISTRY,
      nint.Zero);
    SKvmLogger.Debug($"RepositionMonitor: {deviceName} to ({x},{y}): {position}");
  }

  public (int X, int Y) GetMonitorPosition(string deviceName)
  {
    var dm = new DEVMODE();
    dm.dmSize = (short)Marshal.SizeOf(typeof(DEVMODE));
    // Passing -1 (ENUM_CURRENT_SETTINGS) asks for the active mode. If the call fails, the struct
    // keeps its default zeros and (0, 0) is returned.
    var result = EnumDisplaySettings(deviceName, -1, ref dm);
    return (dm.dmPosition.x, dm.dmPosition.y);
  }
}
