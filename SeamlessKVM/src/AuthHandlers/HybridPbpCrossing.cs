/*
 * Detects when the cursor leaves the local desktop through its top or bottom edge and builds a
 * crossing result for the other of two stacked layout slots. ValidatePbpLayout reads the screen
 * rectangles from PositionManager and computes the desktop bounds. IsInBoundary records which
 * screen holds the point, and the top/bottom checks in GetCrossing then use that screen.
 * GenerateCrossedResult maps the cursor X onto two base monitors whose DPI name equals the system
 * manager's ModelName. The scale runs from -1 to 0 in the left extension, 0 to 0.5 on the left
 * monitor, 0.5 to 1 on the right monitor and 1 to 2 in the right extension.
 */
using SeamlessKVM.Common.Proto;
using SeamlessKVM.Monitor;
using SeamlessKVM.Utils;

namespace AuthHandlers;

using App.Kvm;
using ClusterHost;
using SeamlessKVM;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

internal class HybridPbpCrossing : IBoundary
{
  private const float GRID_SIZE = 100f;
  private PbpRotationHelper _pbpRotationHelper;
  /// <summary>
  /// Maps a layout slot to its client id. GetCrossing never crosses while this map is empty, and
  /// the target slot must have an entry.
  /// </summary>
  private readonly Dictionary<int, string> _posToClientId = new Dictionary<int, string>();
  private string _localClientId = string.Empty;
  private int _localPosition = -1;
  private List<Rectangle> _screenBounds = new List<Rectangle>();
  private int _leftBound = 0;
  private int _rightBound = 0;
  private int _topBound = 0;
  private int _bottomBound = 0;
  /// <summary>
  /// Starts as an empty rectangle at the origin and changes only in SetLastScreen. Until the cursor
  /// has been seen inside a screen, the crossing checks compare against Y 0.
  /// </summary>
  private Rectangle _lastScreenRect = new Rectangle();
  private ISKvmSystemManager _systemManager;

  public HybridPbpCrossing(ISKvmSystemManager systemManager)
  {
    _systemManager = systemManager;
  }

  public void ValidatePbpLayout(int rotationType, MonitorRotation MonitorRotation)
  {
    // This is the only place the screen bounds are recomputed. Any rotationType other than 65
    // throws NotSupportedException, but only after the bounds have already been refreshed.
    CalculateBound();
    int num = 0;
    switch (rotationType)
    {
      case 65:
        num = 47;
        break;
      default:
        throw new NotSupportedException($"Invalid PBP layout 0x{rotationType:X} in Hybrid PBP".ToString());
    }
    if (num == 0)
      throw new NotSupportedException($"Not supported 0x{rotationType:X} -> 0x{num:X} in Hybrid PBP");
  }

  /// <summary>
  /// Must run before GetCrossing for the same point, because the crossing checks use the
  /// _lastScreenRect recorded here.
  /// </summary>
  public bool IsInBoundary(int screenX, int screenY)
  {
    SetLastScreen(screenX, screenY);
    
    return CrossTop(screenY) || CrossBottom(screenY);
  }
  
  public CrossingResult GetCrossing(int screenX, int screenY)
  {
    if (_posToClientId.Count <= 0)
    {
      return GenerateNotCrossedResult();
    }

    // Slot 0 leaving through the bottom enters slot 1 at its top (Y fraction 0). Slot 1 leaving
    // through the top enters slot 0 at its bottom (Y fraction 1). Any other local position never
    // crosses.
    if (_localPosition == 0 && CrossBottom(screenY))
    {
      return GenerateCrossedResult(1, screenX, 0f);
    }

    if (_localPosition == 1 && CrossTop(screenY))
    {
      return GenerateCrossedResult(0, screenX, 1f);
    }

    return GenerateNotCrossedResult();
  }

  public void ClearPositions()
  {
    _posToClientId.Clear();
  }

  public void SetLocalClient(int position, string clientId)
  {
    _localPosition = position;
    _localClientId = clientId;
    MapPositionClient(position, clientId);
  }

  public void MapPositionClient(int position, string clientId)
  {
    // Negative positions are ignored. Removing before adding replaces an existing mapping instead
    // of throwing on a duplicate key.
    if (position < 0) return;
    _posToClientId.Remove(position);
    _posToClientId.Add(position, clientId);
  }
  
  private void CalculateBound()
  {
    // 使用所有螢幕計算全局邊界
    _screenBounds.Clear();
    _screenBounds.AddRange(PositionManager.GetInstance().GetDpiInfos().Select(d => d.GetRealCoordinate()).ToList());
    // When no screens are reported, left and right are reset to 0 and the method returns early, so
    // top and bottom keep their previous values.
    _leftBound = _rightBound = 0;
    if (_screenBounds.Count <= 0) return;
    
    _leftBound = _screenBounds.Min(c => c.X);
    _rightBound = _screenBounds.Max(c => c.X + c.Width);
    _topBound = _screenBounds.Min(c => c.Y);
    _bottomBound = _screenBounds.Max(c => c.Y + c.Height);
  }
  
  private void SetLastScreen(int screenX, int screenY)
  {
      // Update _lastScreenRect if current position is within a screen
      // Width and Height must be > 0
      var justScreenRect = _screenBounds.Where(c => c.Contains(screenX, screenY));
      if (!justScreenRect.Any()) return;

      var screenRect = justScreenRect.FirstOrDefault();
      if (screenRect.Width > 0 && screenRect.Height > 0) _lastScreenRect = screenRect;
  }
  
  // 判斷是否剛離開螢幕上方
  private bool CrossTop(int screenY)
  {
    // The cursor crosses the top when it is above every screen, or above the last screen's top
    // where no screen's bottom lies at that same Y. For example, if the last screen's top is 0 and
    // another screen's bottom is 0, then y = -5 is not a crossing unless it is also below
    // _topBound. Only Y is compared, so a screen at any X blocks the crossing.
    return screenY < _topBound || (screenY < _lastScreenRect.Top && !IsLastScreenRectInAnyScreenEdge(_lastScreenRect));
  }
  
  private bool IsLastScreenRectInAnyScreenEdge(Rectangle screen)
  {
    return _screenBounds.Exists(s => s.Bottom == screen.Top);
  }

  // 判斷是否剛離開螢幕下方
  private bool CrossBottom(int screenY)
  {
    // Mirror of CrossTop: the cursor crosses when it is below every screen, or below the last
    // screen's bottom where no screen's top starts at that Y.
    return screenY > _bottomBound || (screenY > _lastScreenRect.Bottom && !IsLastScreenRectInAnyScreenTop(_lastScreenRect));
  }
  
  private bool IsLastScreenRectInAnyScreenTop(Rectangle screen)
  {
    return _screenBounds.Exists(s => s.Top == screen.Bottom);
  }

  private CrossingResult GenerateNotCrossedResult()
  {
    return new CrossingResult
    {
      Crossed = false
    };
  }
  
  private CrossingResult GenerateCrossedResult(int position, int screenX, float startPercentY)
  {
    SKvmLogger.Debug($"[GenerateCrossedResult] position={position}, screenX={screenX}, startPercentY={startPercentY}");
    // An unmapped target slot is logged and reported as not crossed.
    if (!_posToClientId.ContainsKey(position))
    {
      SKvmLogger.Error($"[GenerateCrossedResult] _posToClientId does not contain position {position}");
      return GenerateNotCrossedResult();
    }

    var result = new CrossingResult
    {
      Crossed = true,
      NewPosition = position,
      NewClientId = _posToClientId[position]
    };

    // 使用所有螢幕（不限於本機螢幕）計算同步X，因為你可以在其他螢幕上方/下方找到
    // 螢幕不同 DPI 應該要調整至相同的DPI後再進行計算
    var allScreens = PositionManager.GetInstance().GetDpiInfos().Select(d => d.GetRealCoordinate()).ToList();
    // At least one screen must be reported here, because Min and Max over an empty list throw
    // InvalidOperationException.
    int leftMost = allScreens.Min(c => c.Left);
    int rightMost = allScreens.Max(c => c.Right);
    SKvmLogger.Debug($"[GenerateCrossedResult] allScreens.Count={allScreens.Count}, leftMost={leftMost}, rightMost={rightMost}");

    for (int i = 0; i < allScreens.Count; i++)
    {
      var s = allScreens[i];
      SKvmLogger.Debug($"[GenerateCrossedResult] allScreens[{i}]: Left={s.Left}, Right={s.Right}, Top={s.Top}, Bottom={s.Bottom}");
    }

    // The two leftmost monitors whose DPI name equals ModelName form the 0 to 1 span. Other
    // screens only widen the extensions.
    var baseScreens = PositionManager.GetInstance()
        .GetDpiInfos()
        .Where(d => d.name == _systemManager.ModelName)
        .OrderBy(d => d.GetRealCoordinate().Left)
        .Take(2)
        .Select(d => d.GetRealCoordinate())
        .ToList();

    if (baseScreens.Count < 2)
    {
      SKvmLogger.Error($"[GenerateCrossedResult] Less than 2 base monitors for hybrid pbp calculation. baseScreens.Count={baseScreens.Count}");
      if (baseScreens.Count == 1)
      {
          SKvmLogger.Error($"[GenerateCrossedResult] by baseScreens[0]: {baseScreens[0]}");
          // This fallback divides the raw screenX by the width without subtracting the screen's
          // Left. With width 1920 and screenX 960, the fraction is 0.5.
          if (baseScreens[0].Width > 0) result.StartPercentX = (float) screenX / (float) baseScreens[0].Width;
          else result.StartPercentX = 0f;
      }
      else
      {
          SKvmLogger.Error($"[GenerateCrossedResult] by _lastScreenRect: {_lastScreenRect}");
          if (_lastScreenRect.Width > 0) result.StartPercentX = (float) screenX / (float) _lastScreenRect.Width;
          else result.StartPercentX = 0f;
      }
      result.StartPercentY = startPercentY;
      
      return result;
    }

    var leftScreen = baseScreens[0];
    var rightScreen = baseScreens[1];
    SKvmLogger.Debug($"[GenerateCrossedResult] leftScreen: Left={leftScreen.Left}, Right={leftScreen.Right}, Width={leftScreen.Width}");
    SKvmLogger.Debug($"[GenerateCrossedResult] rightScreen: Left={rightScreen.Left}, Right={rightScreen.Right}, Width={rightScreen.Width}");

    float startPercentX = 0f;
    string section = "";
    // Example with left 0..1920, right 1920..3840, leftMost -1920 and rightMost 3840. Then x =
    // -960 gives -1 + 960/1920 = -0.5, x = 960 gives 0.25, and x = 2880 gives 0.75. Since Right is
    // exclusive, x = 1920 falls in the left section and gives 0.5.
    if (screenX < leftScreen.Left)
    {
      section = "-1~0(左側延伸)";
      if (leftScreen.Left != leftMost)
        startPercentX = -1f + (float)(screenX - leftMost) / (float)(leftScreen.Left - leftMost);
      else
        startPercentX = -1f;
    }
    else if (screenX >= leftScreen.Left && screenX <= leftScreen.Right)
    {
      section = "0~0.5(左螢幕內)";
      startPercentX = (float)(screenX - leftScreen.Left) / (float)leftScreen.Width * 0.5f;
    }
    else if (screenX > leftScreen.Right && screenX <= rightScreen.Right)
    {
      section = "0.5~1(右螢幕內)";
      startPercentX = 0.5f + (float)(screenX - rightScreen.Left) / (float)rightScreen.Width * 0.5f;
    }
    else
    {
      section = "1~2(右側延伸)";
      // Beyond the right monitor the fraction scales over the remaining width: with rightMost
      // 5760, x = 4800 gives 1.5. With no screens further right, the result is a flat 2.
      if (rightMost != rightScreen.Right)
        startPercentX = 1f + (float)(screenX - rightScreen.Right) / (float)(rightMost - rightScreen.Right);
      else
        startPercentX = 2f;
    }

    // clamp startPercentX
    if (startPercentX < -1f)
    {
      // This applies only when screenX lies outside leftMost..rightMost, for example x = -2880 in
      // the example above, which would give -1.5.
      SKvmLogger.Error($"[GenerateCrossedResult] startPercentX({startPercentX}) < -1, clamp to -1");
      startPercentX = -1f;
    }
    if (startPercentX > 2f)
    {
      SKvmLogger.Error($"[GenerateCrossedResult] startPercentX({startPercentX}) > 2, clamp to 2");
      startPercentX = 2f;
    }
    result.StartPercentX = startPercentX;
    result.StartPercentY = startPercentY;
    SKvmLogger.Debug($"[GenerateCrossedResult] section={section}, startPercentX={result.StartPercentX}, startPercentY={result.StartPercentY}, NewPosition={result.NewPosition}, NewClientId={result.NewClientId}");

    return result;
  }
}
