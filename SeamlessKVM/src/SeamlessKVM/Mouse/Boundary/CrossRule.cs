/*
 * Keeps, for each side, the screens that form the outer left or right edge of the desktop.
 * CalculateBound copies the rectangles and rebuilds both lists. Starting from the outermost screen
 * and moving inward, a screen is kept only if its vertical span overlaps none already kept.
 * CrossLeft/CrossRight test whether a point lies past that edge. GetCrossPercentY and
 * GetBoundTotalHeight convert between an absolute Y and a fraction of the kept screens' combined
 * height. The rebuild and Clear hold _lock; the query methods read the lists without it.
 */
using System.Drawing;
using App.Kvm;

namespace  SeamlessKVM.Mouse.Boundary;

public class CrossRule
{
    /// <summary>
    /// Created lazily under _instanceLock, so all callers share one set of edges.
    /// </summary>
    private static CrossRule _instance;
    private List<Rectangle> _crossLeftBounds = new List<Rectangle>();
    private List<Rectangle> _crossRightBounds = new List<Rectangle>();
    private List<Rectangle> _screenBounds = new List<Rectangle>();
    private object _lock = new object();

    public static CrossRule GetInstance()
    {
        lock (_instanceLock)
        {
            if (_instance == null)
            {
                _instance = new CrossRule();
            }
            return _instance;
        }
    }
    
    public void Clear()
    {
        lock (_lock) {
            _crossLeftBounds.Clear();
            _crossRightBounds.Clear();
            _screenBounds.Clear();
        }
    }

    /// <summary>
    /// Must run before any query. Until then the lists are empty, so nothing crosses and the Y
    /// fraction is 0.
    /// </summary>
    public void CalculateBound(List<System.Drawing.Rectangle> screenBounds)
    {
        lock (_lock) {
            _screenBounds.Clear();
            _screenBounds.AddRange(screenBounds);
            _crossLeftBounds.Clear();
            _crossRightBounds.Clear();
            AddLeftBounds();
            AddRightBounds();
        }
        SKvmLogger.Debug($"CrossRule: {_crossLeftBounds.Count} left bounds, {_crossRightBounds.Count} right bounds.");

        foreach (var bound in _crossLeftBounds)
        {
            SKvmLogger.Debug($"Left Bound: {bound}");
        }
        foreach (var bound in _crossRightBounds)
        {
            SKvmLogger.Debug($"Right Bound: {bound}");
        }
    }

    /// <summary>
    /// These append to _crossLeftBounds without clearing it; CalculateBound clears it first.
    /// Example: A at x=0, y 0..1080; B at x=1920, y 0..1080; C at x=0, y 1080..2160. A is taken
    /// first, then C, which shares only the edge at 1080, so it is kept. B overlaps A vertically
    /// and is dropped.
    /// </summary>
    public void AddLeftBounds()
    {
        //從最左方開始，尋找所有螢幕的左側邊界，將每個螢幕左側邊緣的垂直線段整合起來。
        //最終的結果是一個連續的、不重疊的線段列表。
        var screenCopy = new List<Rectangle>();
        screenCopy.AddRange(_screenBounds);
        var length = screenCopy.Count;
        while (length > 0)
        {
            length--;
            
            //找到最左邊的螢幕
            var leftMostBound = int.MaxValue;
            var targetScreen = screenCopy[0];
            foreach (var screen in screenCopy)
            {
                // The strict comparison means that on a tie the screen listed earlier is chosen.
                if (screen.Left < leftMostBound)
                {
                    leftMostBound = screen.Left;
                    targetScreen = screen;
                }
            }

            //Remove 並加入到 bounds
            screenCopy.Remove(targetScreen);
            if (_crossLeftBounds.Count == 0)
            {
                _crossLeftBounds.Add(targetScreen);
            }
            else
            {
                //判斷是否有lastBound不在bounds範圍內
                var isNeedAdd = true;
                foreach (var lastBound in _crossLeftBounds)
                {
                    // Touching spans (Bottom equal to Top) do not count as overlapping, so screens
                    // stacked exactly edge to edge are all kept.
                    if(targetScreen.Bottom <= lastBound.Top || targetScreen.Top >= lastBound.Bottom) {}
                    else
                    {
                        isNeedAdd = false;
                        break; //如果有重疊就不處理
                    }
                }

                if (isNeedAdd)
                {
                    _crossLeftBounds.Add(targetScreen);
                }
            }
        }
    }

    public void AddRightBounds()
    {
        //從最右方開始，尋找所有螢幕的右側邊界，將每個螢幕右側邊緣的垂直線段整合起來。
        //最終的結果是一個連續的、不重疊的線段列表。
        var screenCopy = new List<Rectangle>();
        screenCopy.AddRange(_screenBounds);
        var length = screenCopy.Count;
        while (length > 0)
        {
            length--;
            
            //找到最右邊的螢幕
            var rightMostBound = int.MinValue;
            // As on the left side, a tie on Right keeps the screen listed earlier.
            var targetScreen = screenCopy[0];
            foreach (var screen in screenCopy)
            {
                if (screen.Right > rightMostBound)
                {
                    rightMostBound = screen.Right;
                    targetScreen = screen;
                }
            }

            //Remove 並加入到 bounds
            screenCopy.Remove(targetScreen);
            if (_crossRightBounds.Count == 0)
            {
                _crossRightBounds.Add(targetScreen);
            }
            else
            {
                //判斷是否有lastBound不在bounds範圍內
                var isNeedAdd = true;
                foreach (var lastBound in _crossRightBounds)
                {
                    if(targetScreen.Bottom <= lastBound.Top || targetScreen.Top >= lastBound.Bottom) {}
                    else
                    {
                        isNeedAdd = false;
                        break; //如果有重疊就不處理
                    }
                }

                if (isNeedAdd)
                {
                    _crossRightBounds.Add(targetScreen);
                }
            }
        }
    }

    public bool CrossLeft(int x, int y)
    {
        var ret = false;
        foreach (var bound in _crossLeftBounds)
        {
            // Bottom is included here, although it lies just outside the rectangle, so a Y on a
            // shared edge can match two bounds. The first match past the edge decides.
            if(y < bound.Top || y > bound.Bottom) continue;
            if (x < bound.Left)
            {
                ret = true;
                break;
            }
        }

        return ret;
    }

    public bool CrossRight(int x, int y)
    {
        var ret = false;
        foreach (var bound in _crossRightBounds)
        {
            if(y < bound.Top || y > bound.Bottom) continue;
            if (x > bound.Right)
            {
                ret = true;
                break;
            }
        }

        return ret;
    }

    public float GetCrossPercentY(bool isToLeft, int y)
    {
        var bounds = isToLeft ? _crossLeftBounds : _crossRightBounds;
        if(bounds.Count == 0) return 0.0f;
        // Heights are summed without regard to gaps, so the fraction runs over the stacked
        // heights. In the A/C example the total is 2160, and y = 1620 gives 0.75. The result is
        // clamped to 0..1.
        var totalHeight = bounds.Sum(bound => bound.Height);
        var posTop = bounds.Min(bound => bound.Top);
        var startPercentY = (float)(y - posTop) / totalHeight;
        startPercentY = Math.Clamp(startPercentY, 0.0f, 1.0f);
        
        SKvmLogger.Debug($"GetCrossPercentY: isToLeft={isToLeft}, y={y}, posTop={posTop}, totalHeight={totalHeight}, startPercentY={startPercentY}");

        return startPercentY;
    }

    public int GetBoundTotalHeight(bool isToLeft, float yPer)
    {
        var bounds = isToLeft ? _crossLeftBounds : _crossRightBounds;
        if(bounds.Count == 0) return 0;
        var totalHeight = bounds.Sum(bound => bound.Height);
        var posBottom = bounds.Max(bound => bound.Bottom);
        // This is the inverse of GetCrossPercentY, measured up from the lowest bottom. With bottom
        // 2160, total 2160 and yPer 0.75, it gives 2160 - (int)540 = 1620. The cast truncates the
        // product.
        var result = posBottom - (int)(totalHeight * (1 - yPer));
        SKvmLogger.Debug($"GetBoundTotalHeight: isToLeft={isToLeft}, yPer={yPer}, posBottom={posBottom}, totalHeight={totalHeight}, result={result}");
        return result;
    }
    
    public int GetBoundMappingX(bool isToLeft, int y)
    {
        var posX = 0;
        if (isToLeft)
        {
            // The last matching bound in list order wins. If no bound's span contains y, the
            // result is 0.
            foreach (var bound in _crossLeftBounds)
            {
                if(y < bound.Top || y > bound.Bottom) continue;
                posX = bound.Left;
            }
        }
        else
        {
            foreach (var bound in _crossRightBounds)
            {
                if(y < bound.Top || y > bound.Bottom) continue;
                posX = bound.Right;
            }
        }
        
        SKvmLogger.Debug($"GetBoundMappingX: isToLeft={isToLeft}, y={y}, posX={posX}");
        
        return posX; 
    }
    
    private static object _instanceLock = new object();
}
