/*
 * Turns fractional cursor coordinates into absolute desktop points and moves the pointer there.
 * The move goes through the supplied IShareMouseServiceConnection, or through
 * ClusterHost.NativeMouse when that connection is null. Each public entry point reads monitor
 * rectangles from the PositionManager singleton and maps xPer and yPer onto one of these: a single
 * monitor, the bounding box of all monitors, a pair of same-named base monitors, or a CrossRule
 * mapping. In the bounding-box modes, a point that lands in a gap between monitors is pulled
 * sideways onto a monitor in the same row, or to the nearest point in two dimensions when no
 * monitor spans that row. No state is kept between calls, and monitor data is read fresh on each
 * call.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using SeamlessKVM.Common;
using SeamlessKVM.Monitor;
using SeamlessKVM.Mouse;
using SeamlessKVM.Mouse.Boundary;
using SeamlessKVM.Service;
using SeamlessKVM.Utils;

namespace App.Kvm
{
    internal class CursorPositioner
    {
        /// <summary>
        /// The private constructor blocks instantiation, since every member is static and is
        /// reached through the class name.
        /// </summary>
        private CursorPositioner()
        {
        }

        // 單一螢幕，移動滑鼠到指定螢幕的比例位置
        public static void MoveToStartPositionSingleMonitor(
            float xPer,
            float yPer,
            IShareMouseServiceConnection connection
        )
        {
            // 取得螢幕資訊
            var positionManager = PositionManager.GetInstance();
            // Only the monitor PositionManager reports as selected is used, so the layout of the
            // other monitors has no effect on the result.
            MonitorDpiInfo uacScreen = positionManager.GetSelectedMonitorDpiInfos();
            Rectangle dpiCoordinate = uacScreen.GetDpiCoordinate();

            // 縮小 5 個 pixel，以免移動到螢幕邊緣無法回來
            dpiCoordinate.Inflate(-5, -5);

            // After the 5-pixel inset, a 1920x1080 monitor at (0,0) becomes (5,5,1910,1070). xPer
            // 0.5 and yPer 1.0 then give x = 5 + 955 = 960 and y = 5 + 1070 = 1075, so fractions 0
            // and 1 stay five pixels inside the edges. The int cast truncates toward zero.
            int x = (int)(dpiCoordinate.X + dpiCoordinate.Width * xPer);
            int y = (int)(dpiCoordinate.Y + dpiCoordinate.Height * yPer);

            SKvmLogger.Debug("MoveMouseToStartPositionSingleMonitor " + x.ToString() + " " + y.ToString() + " " + dpiCoordinate.ToString());
            // A non-null connection routes the move through the service, and otherwise the local
            // native mouse is driven. Every public method here that reaches a move makes the same
            // choice.
            if (connection != null)
                connection.SetCursor(x, y);
            else
                ClusterHost.NativeMouse.MoveTo(x, y);
        }

        // 多螢幕切換模式，移動滑鼠到指定螢幕的比例位置
        public static void MoveToStartPositionMultipleMonitors(
            float xPer,
            float yPer,
            IShareMouseServiceConnection connection,
            bool isHybridPbp = false,
            string modelName = ""
        )
        {
            // 取得目標點
            Point point = CalculatePosition(xPer, yPer, isHybridPbp, modelName);

            // 取得螢幕資訊
            List<Rectangle> dpiMonitorRectangles = GetDpiMonitorRectangles();

            // 檢查點是否在螢幕內
            // 如果不在，則將點移動到最近的高度螢幕內
            // 如果在，則直接移動滑鼠到該點

            SKvmLogger.Debug("MoveMouseToStartPositionMultipleMonitor " + xPer + " " + yPer + " " + point.X + " " + point.Y);
            // The bounding-box or hybrid mapping can fall into a gap between monitors of different
            // sizes or offsets, so the point is used as-is only when some monitor rectangle
            // contains it.
            if (dpiMonitorRectangles.Any(rect => rect.Contains(point.X, point.Y)))
            {
                Rectangle area = dpiMonitorRectangles.FirstOrDefault(rect => rect.Contains(point.X, point.Y));
                // 縮小 5 個 pixel，以免移動到螢幕邊緣無法回來
                if (area.Width > 0 && area.Height > 0)
                    area.Inflate(-5, -5);

                SKvmLogger.Debug("MoveMouseToStartPositionMultipleMonitor " + point.X + " " + point.Y + " " + area);
                if (connection != null)
                    connection.SetCursor(point.X, point.Y);
                else
                    ClusterHost.NativeMouse.MoveTo(point.X, point.Y);
            }
            else
            {
                SKvmLogger.Debug("MoveMouseToStartPositionMultipleMonitor no screen contain " + point.X + " " + point.Y + ", move to nearst height screen");
                // Outside every monitor, X is pulled onto the closest monitor that spans the
                // current Y. Y is kept unless no monitor spans that row, in which case the
                // two-dimensional fallback may change it.
                point = FindNearestPointOnSameRow(point);
               
                Rectangle area = dpiMonitorRectangles.FirstOrDefault(rect => rect.Contains(point.X, point.Y));
                
                // 縮小 5 個 pixel，以免移動到螢幕邊緣無法回來
                if (area.Width > 0 && area.Height > 0)
                    area.Inflate(-5, -5);

                SKvmLogger.Debug("MoveMouseToStartPositionMultipleMonitor new point " + point.X + " " + point.Y + " " + area);
                if (connection != null)
                    connection.SetCursor(point.X, point.Y);
                else
                    ClusterHost.NativeMouse.MoveTo(point.X, point.Y);
            }
        }

        /// <summary>
        /// Collects the DPI-adjusted rectangle of every monitor PositionManager reports, keeping
        /// its order. That order decides which monitor the FirstOrDefault lookups pick and which
        /// wins ties in the nearest-point searches, because those use a strict less-than.
        /// </summary>
        private static List<Rectangle> GetDpiMonitorRectangles()
        {
            List<Rectangle> dpiMonitorRectangles = new List<Rectangle>();
            // 左右是所有螢幕的 x 軸
            // 上下是所有螢幕的 y 軸
            // 需要加上螢幕的高寬

            // 取得螢幕資訊
            var positionManager = PositionManager.GetInstance();
            List<MonitorDpiInfo> monitorDpiInfos = positionManager.GetDpiInfos();
            foreach (var screen in monitorDpiInfos)
            {
                dpiMonitorRectangles.Add(screen.GetDpiCoordinate());
            }

            return dpiMonitorRectangles;
        }

        /// <summary>
        /// Maps the fractions to an absolute point. Apart from a logged check in hybrid mode, it
        /// does not test whether the point lies on a monitor, so callers test containment
        /// themselves.
        /// </summary>
        private static Point CalculatePosition(
            float xPer,
            float yPer,
            bool isHybridPbp = false,
            string modelName = ""
            )
        {
            List<Rectangle> dpiMonitorRectangles = GetDpiMonitorRectangles();

            // 沒有螢幕
            if (dpiMonitorRectangles == null || dpiMonitorRectangles.Count <= 0)
            {
                SKvmLogger.Debug("[CalculatePosition] No screens found!");
                // With no monitors the caller's containment test fails, the same-row search and
                // its fallback both return (0,0), and the cursor is moved to (0,0).
                return new Point(0, 0);
            }

            Point point = new Point();
            if (isHybridPbp) // Hybrid PBP 模式
            {
                // The desktop bounds drive the extension zones to the left and right of the base
                // pair, whose Y spans the full desktop height rather than one monitor's.
                int leftMost = dpiMonitorRectangles.Min(rect => rect.Left);
                int rightMost = dpiMonitorRectangles.Max(rect => rect.Right);
                int topMost = dpiMonitorRectangles.Min(rect => rect.Top);
                int bottomMost = dpiMonitorRectangles.Max(rect => rect.Bottom);

                // 取得所有螢幕資訊
                var positionManager = PositionManager.GetInstance();
                List<MonitorDpiInfo> monitorDpiInfos = positionManager.GetDpiInfos();

                // 找出所有螢幕，選出型號相符的螢幕
                SKvmLogger.Debug("[CalculatePosition] inhybridpbp: modelName=" + modelName);

                // 所有螢幕的位置座標列出
                foreach (var item in monitorDpiInfos)
                {
                    Rectangle coordinates = item.GetDpiCoordinate();
                    SKvmLogger.Debug($"[CalculatePosition] AllScreen: deviceName={item.name}, Left={coordinates.Left}, Right={coordinates.Right}, Top={coordinates.Top}, Bottom={coordinates.Bottom}");
                }

                // The base pair is the first two monitors by left edge whose name exactly equals
                // modelName, and any further monitor with that name is ignored. The left one
                // serves xPer below 0.5, and the right one serves xPer from 0.5 to 1.
                var baseScreens = monitorDpiInfos
                    .Where(info => info.name == modelName)
                    .OrderBy(info => info.GetDpiCoordinate().Left)
                    .Take(2)
                    .Select(info => info.GetDpiCoordinate())
                    .ToList();

                // 判斷是否有兩個螢幕 baseScreens.Count == 2
                if (baseScreens.Count < 2)
                {
                    SKvmLogger.Error("[CalculatePosition] Not enough base monitors for hybrid pbp! baseScreens.Count=" + baseScreens.Count);
                    if (baseScreens.Count == 1)
                    {
                        // 5.1.0.13 修正單螢幕模式支援 (可以是 pbp1 或 pbp2)
                        SKvmLogger.Error("[CalculatePosition] Only one base monitors for hybrid pbp!");
                        // With a single base monitor the fractions map straight onto it, without
                        // halving xPer and without clamping. For example, xPer 0.5 on a 1920-wide
                        // monitor at X 0 gives X 960.
                        point.X = (int)(baseScreens[0].Left + baseScreens[0].Width * xPer);
                        point.Y = (int)(baseScreens[0].Top + baseScreens[0].Height * yPer);
                        return point;
                    }
                    else
                    {
                        // 找不到兩個螢幕，直接回傳(0,0)
                        SKvmLogger.Error("[CalculatePosition] No base monitors for hybrid pbp!");
                        return new Point(0, 0);
                    }
                }

                Rectangle leftScreen = baseScreens[0];
                Rectangle rightScreen = baseScreens[1];

                // 計算滑鼠的 X 與 Y 的位置
                SKvmLogger.Debug($"[CalculatePosition] leftScreen: Left={leftScreen.Left}, Right={leftScreen.Right}, Width={leftScreen.Width}");
                SKvmLogger.Debug($"[CalculatePosition] rightScreen: Left={rightScreen.Left}, Right={rightScreen.Right}, Width={rightScreen.Width}");
                SKvmLogger.Debug($"[CalculatePosition] leftMost={leftMost}, rightMost={rightMost}, xPer={xPer}, yPer={yPer}");

                string section = "";
                // xPer below 0 addresses the desktop area left of the base pair, with -1 mapping
                // to leftMost and 0 to leftScreen.Left. For example, leftMost -1280,
                // leftScreen.Left 0 and xPer -0.5 give -1280 + 1280 * 0.5 = -640. When nothing
                // lies left of the pair, X stays at leftScreen.Left.
                if (xPer < 0f)
                {
                    // X軸左側延伸
                    section = "-1~0(左側延伸)";
                    if (leftScreen.Left == leftMost)    // 判斷在界線上
                        point.X = leftScreen.Left;
                    else
                        point.X = (int)(leftMost + (leftScreen.Left - leftMost) * (xPer + 1f));
                    // yPer is spread over the whole desktop height here, from topMost to
                    // bottomMost, not over the left monitor alone.
                    point.Y = (int)(topMost + (bottomMost - topMost) * yPer);
                }
                else if (xPer >= 0f && xPer < 0.5f)
                {
                    // 0~0.5
                    section = "0~0.5(左螢幕內)";
                    // The lower half of the xPer range is stretched over the whole left base
                    // monitor. For example, xPer 0.25 on a 1920-wide monitor at X 0 gives 0 + 1920
                    // * 0.5 = 960.
                    point.X = (int)(leftScreen.Left + leftScreen.Width * (xPer / 0.5f));
                    point.Y = (int)(leftScreen.Top + leftScreen.Height * yPer);
                    // Rectangle.Right and Bottom are exclusive edges, so clamping to Right - 1 and
                    // Bottom - 1 keeps the point on the monitor.
                    point.X = Clamp(point.X, leftScreen.Left, leftScreen.Right - 1);
                    point.Y = Clamp(point.Y, leftScreen.Top, leftScreen.Bottom - 1);
                }
                else if (xPer >= 0.5f && xPer <= 1.0f)
                {
                    // 0.5~1
                    section = "0.5~1(右螢幕內)";
                    // xPer 1.0 gives rightScreen.Left + Width, which equals Right and is pulled
                    // back to Right - 1 by the clamp below. xPer 0.75 lands mid-screen.
                    point.X = (int)(rightScreen.Left + rightScreen.Width * ((xPer - 0.5f) / 0.5f));
                    point.Y = (int)(rightScreen.Top + rightScreen.Height * yPer);
                    point.X = Clamp(point.X, rightScreen.Left, rightScreen.Right - 1);
                    point.Y = Clamp(point.Y, rightScreen.Top, rightScreen.Bottom - 1);
                }
                else
                {
                    // X軸右側延伸
                    section = "1~2(右側延伸)";
                    // xPer above 1 addresses the area right of the pair, scaled by xPer - 1. For
                    // example, rightScreen.Right 3840, rightMost 5120 and xPer 1.5 give 3840 +
                    // 1280 * 0.5 = 4480.
                    if (rightMost == rightScreen.Right)     // 判斷在界線上
                        point.X = rightScreen.Right;
                    else
                        point.X = (int)(rightScreen.Right + (rightMost - rightScreen.Right) * (xPer - 1f));
                    point.Y = (int)(topMost + (bottomMost - topMost) * yPer);
                }

                SKvmLogger.Debug($"[CalculatePosition] section={section}, x={point.X}, y={point.Y}, xPer={xPer}, yPer={yPer}");

                // 檢查結果座標是否在任一螢幕範圍內，若不在則印出debug資訊
                bool inAnyScreen = dpiMonitorRectangles.Any(screen => screen.Contains(point.X, point.Y));
                SKvmLogger.Debug($"[CalculatePosition] Result in any screen: {inAnyScreen}");
                // A point outside every monitor is only logged here. It is returned unchanged, and
                // the caller's containment test and same-row search then handle it.
                if (!inAnyScreen)
                {
                    SKvmLogger.Error($"[CalculatePosition] Result ({point.X},{point.Y}) not in any screen! xPer={xPer}, yPer={yPer}, section={section}");
                }

                return new Point(point.X, point.Y);
            }
            else
            {
                // 判斷螢幕有效範圍
                int minX = dpiMonitorRectangles.Min(rect => rect.Left);
                // Subtracting 1 from the exclusive Right and Bottom makes fraction 1 map to the
                // last pixel. For example, monitors (0,0,1920,1080) and (1920,0,1920,1080) give
                // minX 0 and maxX 3839, so xPer 0.5 gives (int)1919.5 = 1919.
                int maxX = dpiMonitorRectangles.Max(rect => rect.Right) - 1;
                int minY = dpiMonitorRectangles.Min(rect => rect.Top);
                int maxY = dpiMonitorRectangles.Max(rect => rect.Bottom) - 1;

                // 計算滑鼠的 X 與 Y 的位置
                point.X = (int)((maxX - minX) * xPer + minX);
                point.Y = (int)((maxY - minY) * yPer + minY);
            }

            return point;
        }

        // 計算兩點距離
        private static double GetDistance(Point first, Point second)
        {
            // Straight-line distance, computed as the root of the summed squared X and Y
            // differences.
            return Math.Sqrt(Math.Pow(first.X - second.X, 2) + Math.Pow(first.Y - second.Y, 2));
        }

        // 最近的可移動點
        private static Point FindNearestPoint(Point center)
        {
            // Returns center unchanged when a monitor already contains it. Otherwise it clamps
            // center into each rectangle and keeps the clamped point with the smallest distance,
            // with the earliest rectangle winning ties.
            List<Rectangle> dpiMonitorRectangles = GetDpiMonitorRectangles();

            double minDistance = double.MaxValue;
            // With an empty monitor list the loop never runs and default (0,0) is returned.
            Point result = default(Point);

            // 判斷當前座標是否在任一螢幕範圍內
            if (dpiMonitorRectangles.Any(rect => rect.Contains(center.X, center.Y)))
            {
                return center;
            }
            else
            {
                foreach (var dpiMonitorRectangle in dpiMonitorRectangles)
                {
                    Point point = default(Point);
                    if (center.X < dpiMonitorRectangle.Left)
                    {
                        // 小於左
                        point.X = dpiMonitorRectangle.Left;
                    }
                    else if (dpiMonitorRectangle.Left <= center.X && center.X < dpiMonitorRectangle.Right)
                    {
                        // 介於左與右之間
                        point.X = center.X;
                    }
                    else
                    {
                        // 大於右 (多減一)
                        point.X = dpiMonitorRectangle.Right - 1;
                    }

                    if (center.Y < dpiMonitorRectangle.Top)
                    {
                        // 小於上
                        point.Y = dpiMonitorRectangle.Top;
                    }
                    else if (dpiMonitorRectangle.Top <= center.Y && center.Y < dpiMonitorRectangle.Bottom)
                    {
                        // 介於上與下之間
                        point.Y = center.Y;
                    }
                    else
                    {
                        // 大於下 (多減一)
                        point.Y = dpiMonitorRectangle.Bottom - 1;
                    }

                    // For example, center (2000,-50) against (0,0,1920,1080) clamps to (1919,0),
                    // at distance sqrt(81*81 + 50*50), about 95.2.
                    double distance = GetDistance(center, point);
                    if (distance < minDistance)
                    {
                        result = point;
                        minDistance = distance;
                    }
                }

                return result;
            }
        }

        // 計算可移動的 X 軸在螢幕中的位置
        private static Point FindNearestPointOnSameRow(Point center)
        {
            // Searches only horizontally. Each monitor proposes a point at center's Y with X
            // clamped into its span, and the proposal is kept only if that monitor's vertical span
            // holds the Y, so the cursor stays at the same height.
            List<Rectangle> dpiMonitorRectangles = GetDpiMonitorRectangles();

            int minDistance = int.MaxValue;
            // result starts equal to center. Because center is in no monitor, any accepted
            // candidate differs from it, and the check after the loop relies on this.
            Point result = new Point(center.X, center.Y);

            // 判斷當前座標是否在任一螢幕範圍內
            if (dpiMonitorRectangles.Any(rect => rect.Contains(center.X, center.Y)))
            {
                return center;
            }
            else
            {
                foreach (Rectangle item in dpiMonitorRectangles)
                {
                    Point candidatePoint = default(Point);

                    // 這裡的 Y 軸不要離原本的 Y 軸太遠，否則可能會跳到其他螢幕下面。
                    candidatePoint.Y = center.Y;
                    if (center.X < item.Left)
                    {
                        candidatePoint.X = item.Left;
                    }
                    else if (item.Left <= center.X && center.X < item.Right)
                    {
                        candidatePoint.X = center.X;
                    }
                    else
                    {
                        // 這裡不是求中心點(point)與螢幕的距離，而是求這個螢幕下，最近的座標。
                        // 減去 1 是為了讓滑鼠不會停在螢幕的邊緣，避免難以移動回去。
                        candidatePoint.X = item.Right - 1;
                    }
                    // This rejects monitors lying wholly above or below center.Y. For example,
                    // with (0,0,1920,1080) and (1920,0,1920,600), center (2500,800) skips the
                    // second monitor and yields (1919,800) from the first.
                    if (!item.Contains(candidatePoint.X, candidatePoint.Y))
                    {
                        continue;
                    }
                    // 計算 X 軸的距離，距離越小，則代表中心點與螢幕最近。
                    int distance = Math.Abs(center.X - candidatePoint.X);
                    if (distance < minDistance)
                    {
                        result = candidatePoint;
                        minDistance = distance;
                    }
                }
                // No monitor spans center.Y, so the search widens to two dimensions and Y may
                // change.
                if (result == center)
                {
                    // 找不到最近的座標，改找最近的可移動點
                    result = FindNearestPoint(center);
                }
                return result;
            }
        }

        // 單螢幕切換模式，移動滑鼠到指定螢幕的比例位置 (依螢幕方向計算)
        public static void MoveToStartPositionSingleDisplay(
            string deviceName, // 螢幕名稱
            Cluster cluster,
            float xPer,
            float yPer,
            IShareMouseServiceConnection connection
        )
        {
            // When the local cluster monitor's window type is Display, all monitors are used.
            // Otherwise the non-mirroring monitor named deviceName is left out of both the mapping
            // and the search.
            bool ContainLocal = cluster.Local.MonitorWindow == ClusterMonitor.MonitorWindowType.Display;
            // CalculatePosition is called with its default arguments, so the hybrid path never
            // applies here.
            Point point = ContainLocal
                ? CalculatePosition(xPer, yPer)
                : CalculateDevicePosition(deviceName, xPer, yPer);

            // The rectangle list comes from the same source as the point, so the containment test
            // checks the same monitor set that produced the point.
            List<Rectangle> dpiMonitorRectangles = ContainLocal
                ? GetDpiMonitorRectangles()
                : GetDeviceDpiMonitorRectangles(deviceName);

            SKvmLogger.Debug("MoveMouseToStartPositionSingleDisplay " + xPer.ToString() + " " + yPer.ToString() + " " + point.X.ToString() + " " + point.Y.ToString());
            if (dpiMonitorRectangles.Any(rect => rect.Contains(point.X, point.Y)))
            {
                Rectangle area = dpiMonitorRectangles.FirstOrDefault(rect => rect.Contains(point.X, point.Y));
                // 縮小 5 個 pixel，以免移動到螢幕邊緣無法回來
                if (area.Width > 0 && area.Height > 0)
                    area.Inflate(-5, -5);

                SKvmLogger.Debug("MoveMouseToStartPositionSingleDisplay " + point.X + " " + point.Y + " " + area);
                if (connection != null)
                    connection.SetCursor(point.X, point.Y);
                else
                    ClusterHost.NativeMouse.MoveTo(point.X, point.Y);
            }
            else
            {
                SKvmLogger.Debug("MoveMouseToStartPositionSingleDisplay no screen contain " + point.X + " " + point.Y + ", move to nearst height screen");
                // The fallback search follows the same choice of monitor set as the mapping above.
                point = ContainLocal 
                    ? FindNearestPointOnSameRow(point)
                    : FindNearestDevicePointOnSameRow(deviceName, point);

                Rectangle area = dpiMonitorRectangles.FirstOrDefault(rect => rect.Contains(point.X, point.Y));
                // 縮小 5 個 pixel，以免移動到螢幕邊緣無法回來
                if (area.Width > 0 && area.Height > 0)
                    area.Inflate(-5, -5);

                SKvmLogger.Debug("MoveMouseToStartPositionSingleDisplay new point " + point.X + " " + point.Y + " " + area);
                if (connection != null)
                    connection.SetCursor(point.X, point.Y);
                else
                    ClusterHost.NativeMouse.MoveTo(point.X, point.Y);
            }
        }

        /// <summary>
        /// Builds the monitor list with every non-mirroring monitor whose deviceName equals the
        /// argument removed. A mirroring monitor with that name stays in, as do all other monitors.
        /// </summary>
        private static List<Rectangle> GetDeviceDpiMonitorRectangles(string deviceName)
        {
            List<Rectangle> dpiMonitorRectangles = new List<Rectangle>();
            // 左右是所有螢幕的 x 軸
            // 上下是所有螢幕的 y 軸
            // 需要加上螢幕的高寬

            // 取得螢幕資訊
            var positionManager = PositionManager.GetInstance();
            var monitorDpiInfos = positionManager.GetDpiInfos();
            foreach (var screen in monitorDpiInfos)
            {
                // 跳過指定且非鏡像的螢幕
                if (screen.deviceName == deviceName && !screen.mirroring)
                {
                    continue;
                }
                dpiMonitorRectangles.Add(screen.GetDpiCoordinate());
            }
            return dpiMonitorRectangles;
        }

        private static Point CalculateDevicePosition(
            string deviceName, // 螢幕名稱
            float xPer,
            float yPer
            )
        {
            // Uses the same bounding-box mapping as the non-hybrid branch of CalculatePosition,
            // over the reduced list. At least one monitor must remain, because Enumerable.Min on
            // an empty list throws InvalidOperationException.
            List<Rectangle> dpiMonitorRectangles = GetDeviceDpiMonitorRectangles(deviceName);

            // 判斷螢幕有效範圍
            int minX = dpiMonitorRectangles.Min(rect => rect.Left);
            int maxX = dpiMonitorRectangles.Max(rect => rect.Right) - 1;
            int minY = dpiMonitorRectangles.Min(rect => rect.Top);
            int maxY = dpiMonitorRectangles.Max(rect => rect.Bottom) - 1;

            // 計算滑鼠的 X 與 Y 的位置
            Point result = new Point();
            result.X = (int)((maxX - minX) * xPer + minX);
            result.Y = (int)((maxY - minY) * yPer + minY);
            return result;
        }

        // 最近的可移動點 (符合相同螢幕的逆向假設)
        private static Point FindNearestDevicePoint(
            string deviceName, // 螢幕名稱
            Point center       // 滑鼠心點
        )
        {
            // Uses the same two-dimensional clamp-and-compare as FindNearestPoint, over the list
            // with deviceName removed. center is returned when a remaining monitor holds it.
            List<Rectangle> dpiMonitorRectangles = GetDeviceDpiMonitorRectangles(deviceName);

            double minDistance = double.MaxValue;
            // An empty reduced list skips the loop and leaves default (0,0) as the result.
            Point result = default(Point);

            // 判斷當前座標是否在任一螢幕範圍內
            if (dpiMonitorRectangles.Any(rect => rect.Contains(center.X, center.Y)))
            {
                return center;
            }
            else
            {
                foreach (var dpiMonitorRectangle in dpiMonitorRectangles)
                {
                    Point point = default(Point);
                    if (center.X < dpiMonitorRectangle.Left)
                    {
                        // 小於左
                        point.X = dpiMonitorRectangle.Left;
                    }
                    else if (dpiMonitorRectangle.Left <= center.X && center.X < dpiMonitorRectangle.Right)
                    {
                        // 介於左與右之間
                        point.X = center.X;
                    }
                    else
                    {
                        // 大於右 (多減一)
                        point.X = dpiMonitorRectangle.Right - 1;
                    }

                    if (center.Y < dpiMonitorRectangle.Top)
                    {
                        // 小於上
                        point.Y = dpiMonitorRectangle.Top;
                    }
                    else if (dpiMonitorRectangle.Top <= center.Y && center.Y < dpiMonitorRectangle.Bottom)
                    {
                        // 介於上與下之間
                        point.Y = center.Y;
                    }
                    else
                    {
                        // 大於下 (多減一)
                        point.Y = dpiMonitorRectangle.Bottom - 1;
                    }

                    double distance = GetDistance(center, point);
                    if (distance < minDistance)
                    {
                        result = point;
                        minDistance = distance;
                    }
                }

                return result;
            }
        }

        // 最近的可移動點 (符合相同螢幕的正向假設)
        private static Point FindNearestDevicePointOnSameRow(
            string deviceName, // 螢幕名稱
            Point center       // 滑鼠心點
        )
        {
            // Runs the same-row search of FindNearestPointOnSameRow over the reduced list. Its
            // fallback is FindNearestDevicePoint, so both stages search the same monitors.
            List<Rectangle> dpiMonitorRectangles = GetDeviceDpiMonitorRectangles(deviceName);

            int minDistance = int.MaxValue;
            Point result = new Point(center.X, center.Y);

            // 判斷當前座標是否在任一螢幕範圍內
            if (dpiMonitorRectangles.Any(rect => rect.Contains(center.X, center.Y)))
            {
                return center;
            }
            else
            {
                foreach (Rectangle item in dpiMonitorRectangles)
                {
                    Point candidatePoint = default(Point);

                    // 這裡的 Y 軸不要離原本的 Y 軸太遠，否則可能會跳到其他螢幕下面。
                    candidatePoint.Y = center.Y;
                    if (center.X < item.Left)
                    {
                        candidatePoint.X = item.Left;
                    }
                    else if (item.Left <= center.X && center.X < item.Right)
                    {
                        candidatePoint.X = center.X;
                    }
                    else
                    {
                        // 這裡不是求中心點(point)與螢幕的距離，而是求這個螢幕下，最近的座標。
                        // 減去 1 是為了讓滑鼠不會停在螢幕的邊緣，避免難以移動回去。
                        candidatePoint.X = item.Right - 1;
                    }
                    if (!item.Contains(candidatePoint.X, candidatePoint.Y))
                    {
                        continue;
                    }
                    // 計算 X 軸的距離，距離越小，則代表中心點與螢幕最近。
                    int distance = Math.Abs(center.X - candidatePoint.X);
                    if (distance < minDistance)
                    {
                        result = candidatePoint;
                        minDistance = distance;
                    }
                }
                if (result == center)
                {
                    // 找不到最近的座標，改找最近的可移動點
                    result = FindNearestDevicePoint(deviceName, center);
                }
                return result;
            }
        }

        // 單螢幕切換模式，移動滑鼠到該螢幕的中心點
        public static void MoveToCenterPositionSingleDisplay(string deviceName, IShareMouseServiceConnection connection)
        {
            var monitorDpiInfos = PositionManager.GetInstance().GetDpiInfos();
            // The first monitor whose deviceName matches is taken, whether or not it is mirroring.
            // When none matches, the method logs and leaves the cursor where it is.
            var mirroringScreen = monitorDpiInfos.FirstOrDefault(info => info.deviceName == deviceName);
            if (mirroringScreen == null)
            {
                SKvmLogger.Error("MoveMouseToCenterPositionSingleDisplay: null primary monitor");
                return;
            }
            Rectangle pbp2Coordinate = mirroringScreen.GetDpiCoordinate();

            // Integer halving gives the centre, so (1920,0,1920,1080) yields (2880,540) and odd
            // sizes round down. No inset is applied here.
            int x = pbp2Coordinate.X + pbp2Coordinate.Width / 2;
            int y = pbp2Coordinate.Y + pbp2Coordinate.Height / 2;
            SKvmLogger.Debug($"MoveMouseToCenterPositionSingleDisplay to {x},{y} in {pbp2Coordinate}");
            if (connection != null)
                connection.SetCursor(x, y);
            else
                ClusterHost.NativeMouse.MoveTo(x, y);
        }


        // 指定 X 軸百分比和 Y 軸比例，移動滑鼠到指定螢幕的比例位置
        // 需先經過對應的 X 軸比例，且不可超過螢幕。
        public static void MoveToStartPositionSingleDisplayWithStartPercentX(
            float xPer,
            float yPer,
            IShareMouseServiceConnection connection
        )
        {
            // Y is resolved first because the X lookup takes it as input, so yPer reaches the
            // result only through GetBoundTotalHeight. The flag is true for xPer up to and
            // including 0.5, so 0.5 gives true and 0.51 gives false.
            int newY = CrossRule.GetInstance().GetBoundTotalHeight(xPer <= 0.5, yPer);
            int newX = CrossRule.GetInstance().GetBoundMappingX(xPer <= 0.5, newY);

            SKvmLogger.Debug($"MoveMouseToStartPositionSingleDisplayWithStartPercentX: xPer={xPer}, yPer={yPer}, adjustedX={newX}, adjustedY={newY}");

            if (connection != null)
                connection.SetCursor(newX, newY);
            else
                ClusterHost.NativeMouse.MoveTo(newX, newY);
        }

        // 指定 X 軸百分比和 Y 軸比例，移動滑鼠到指定螢幕的比例位置
        // 需先經過對應的 X 軸比例，且不可超過螢幕。
        public static void MoveToStartPositionMultipleMonitorsWithStartPercentX(
            float xPer,
            float yPer,
            IShareMouseServiceConnection connection
        )
        {
            // Performs the same computation as MoveToStartPositionSingleDisplayWithStartPercentX,
            // and only the log text differs.
            int newY = CrossRule.GetInstance().GetBoundTotalHeight(xPer <= 0.5, yPer);
            int newX = CrossRule.GetInstance().GetBoundMappingX(xPer <= 0.5, newY);

            SKvmLogger.Debug($"MoveMouseToStartPositionMultipleMonitorsWithStartPercentX: xPer={xPer}, yPer={yPer}, adjustedX={newX}, adjustedY={newY}");

            if (connection != null)
                connection.SetCursor(newX, newY);
            else
                ClusterHost.NativeMouse.MoveTo(newX, newY);
        }

        // 移動滑鼠到指定螢幕的主螢幕比例位置
        public static void MoveToStartPositionPrimaryMonitor(
            float xPer,
            float yPer,
            IShareMouseServiceConnection connection
        )
        {
            List<MonitorDpiInfo> dpiMonitorRectangles = PositionManager.GetInstance().GetDpiInfos();

            // 沒有螢幕
            if (dpiMonitorRectangles == null || dpiMonitorRectangles.Count <= 0)
            {
                SKvmLogger.Debug("MoveMouseToStartPositionPrimaryMonitor null dpiInfos");
                // With null or empty monitor data the cursor is left unmoved.
                return;
            }

            // The first monitor flagged primary is used, and the first monitor in the list is used
            // when none is flagged.
            var primaryMonitor = dpiMonitorRectangles.FirstOrDefault(info => info.primary);
            if (primaryMonitor == null)
            {
                SKvmLogger.Debug("MoveMouseToStartPositionPrimaryMonitor no primary, use dpiInfos[0]");
                primaryMonitor = dpiMonitorRectangles[0];
            }
            Rectangle pbp2Coordinate = primaryMonitor.GetDpiCoordinate();
            // 縮小 5 個 pixel，以免移動到螢幕邊緣無法回來
            pbp2Coordinate.Inflate(-5, -5);

            // As in the single-monitor case, the 5-pixel inset keeps fractions 0 and 1 inside the
            // edges. For example, a 2560x1440 primary at (0,0) with xPer 1 gives 5 + 2550 = 2555.
            int x = (int)(pbp2Coordinate.X + pbp2Coordinate.Width * xPer);
            int y = (int)(pbp2Coordinate.Y + pbp2Coordinate.Height * yPer);

            SKvmLogger.Debug("MoveMouseToStartPositionPrimaryMonitor to " + x.ToString() + "," + y.ToString() + " in " + pbp2Coordinate.ToString() + " by MouseInput.MoveTo");

            if (connection != null)
                connection.SetCursor(x, y);
            else
                ClusterHost.NativeMouse.MoveTo(x, y);
        }

        /// <summary>
        /// Bounds value to the inclusive range [min, max], so Clamp(1920, 0, 1919) = 1919. If min
        /// exceeds max, min is returned because Math.Max is applied last.
        /// </summary>
        public static int Clamp(
            int value,
            int min,
            int max
        )
        {
            return Math.Max(min, Math.Min(value, max));
        }

    }
}
