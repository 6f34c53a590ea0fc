/*
 * Decides when the local pointer should pass to a neighbouring client in a row of positions
 * numbered 0 to 3. Initialize first builds a node for the local position, linked to the nearest
 * usable client on each side. It then collects the real rectangles of all local monitors from
 * PositionManager and hands them to the CrossRule from GetInstance, which computes the outer
 * edges. On each move, IsInBoundary records the screen under the pointer, and GetCrossing only
 * reports a crossing once that record exists. A crossing also needs CrossRule to report a left or
 * right edge with a neighbour linked on that side.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Text;
using SeamlessKVM.Common;
using SeamlessKVM.Monitor;
using App.Kvm;

namespace AuthHandlers {
    internal class MultiDisplayBoundary : ClusterHost.IBoundary {
        private SeamlessKVM.Mouse.Boundary.CrossRule _crossRule;
        private List<Rectangle> _screenBounds = new List<Rectangle>();
        /// <summary>
        /// Stays null when the local client has no row position; every GetCrossing call then
        /// returns no crossing.
        /// </summary>
        private MultiDisplayNode _localItem;

        /// <summary>
        /// Updated only by UpdateLastScreenRect and reset by Initialize.
        /// </summary>
        private Rectangle _lastScreenRect;

        public void Initialize(ClusterDataForBoundary c) {
            BuildDisplayMap(c);
            _screenBounds.Clear();
            // Replaces any rects from an earlier Initialize with the real-coordinate rectangle of
            // each monitor PositionManager reports.
            _screenBounds.AddRange(PositionManager.GetInstance().GetDpiInfos().Select(c => c.GetRealCoordinate())
                .ToList());
            _crossRule = SeamlessKVM.Mouse.Boundary.CrossRule.GetInstance();
            // If GetInstance yields null, no bounds are computed and both edge checks return
            // false.
            _crossRule?.CalculateBound(_screenBounds);
            // An empty rect makes GetCrossing report no crossing until IsInBoundary has
            // seen the pointer inside a screen.
            _lastScreenRect = new Rectangle();
            SKvmLogger.Debug($"{_screenBounds.Count} screens: ");
            int i = 0;
            foreach (var sc in _screenBounds) {
                SKvmLogger.Debug($"[{i}]:{sc.Location},{sc.Size}");
                i++;
            }
        }

        /// <summary>
        /// Generate multi-display information of every client based on the information
        /// of each client's primary display.
        /// </summary>
        private void BuildDisplayMap(ClusterDataForBoundary c) {
            // A negative position means the local client is not in the row, so no neighbours are
            // searched.
            int localPos = c.GetMultipleDisplaysPosition(c.Local.ClientId);
            if (localPos < 0) {
                _localItem = null;
                SKvmLogger.Error($"Failed to generate multiple displays map localPos={localPos}");
                return;
            }

            _localItem = new MultiDisplayNode(localPos);
            _localItem.ClientId = c.GetClientIdByMultipleDisplaysPosition(localPos);

            //Look for left neighbors who bound to local client
            var neighborPos = localPos - 1;
            // The loop moves on when the client is offline or its id is blank, and stops at the
            // first online client with an id.
            while (neighborPos >= 0) {
                MultiDisplayNode item = new MultiDisplayNode(neighborPos);
                item.ClientId = c.GetClientIdByMultipleDisplaysPosition(neighborPos);
                if (!c.IsClientOnline(item.ClientId) || string.IsNullOrWhiteSpace(item.ClientId)) {
                    item = null;
                    neighborPos--;
                } else if (!string.IsNullOrWhiteSpace(item.ClientId)) {
                    item.LinkTo(_localItem);
                    break;
                }
            }

            //Look for right neighbors who bound to local client
            neighborPos = localPos + 1;
            // Example: local at 1, position 2 offline, position 3 online with an id links position
            // 3 as Right.
            while (neighborPos <= 3) {
                MultiDisplayNode item = new MultiDisplayNode(neighborPos);
                item.ClientId = c.GetClientIdByMultipleDisplaysPosition(neighborPos);
                if (!c.IsClientOnline(item.ClientId) || string.IsNullOrWhiteSpace(item.ClientId)) {
                    SKvmLogger.Debug($"[{neighborPos}] is not online");
                    item = null;
                    neighborPos++;
                } else if (!string.IsNullOrWhiteSpace(item.ClientId)) {
                    // LinkTo sets both directions, so the neighbour's Left also points back to the
                    // local node.
                    _localItem.LinkTo(item);
                    break;
                }
            }

            SKvmLogger.Debug($"Generated multiple displays map [{_localItem.Left?.Position}]-[{_localItem.Position}]-[{_localItem.Right?.Position}]");
        }

        public bool IsInBoundary(int x, int y) {
            // With no screens known, every point counts as at the edge and nothing is recorded.
            if (_screenBounds.Count <= 0) return true;
            UpdateLastScreenRect(x, y);
            // The right edge is only tested when the left test is false.
            return IsCrossingLeft(x, y) || IsCrossingRight(x, y);
        }

        private void UpdateLastScreenRect(int screenX, int screenY) {
            // Only a rect with positive width and height is stored; a point on no screen keeps the
            // previous rect.
            if (_screenBounds.Any(r => r.Contains(screenX, screenY))) {
                Rectangle frame = _screenBounds.Where(r => r.Contains(screenX, screenY)).FirstOrDefault();
                if (frame.Width > 0 && frame.Height > 0)
                    _lastScreenRect = frame;
            }
        }

        private bool IsCrossingLeft(int x, int y) {
            return _crossRule?.CrossLeft(x, y) ?? false;
        }

        private bool IsCrossingRight(int x, int y) {
            return _crossRule?.CrossRight(x, y) ?? false;
        }

        public ClusterHost.CrossingResult GetCrossing(int x, int y) {
            // Example: no screens and both neighbours linked gives a left crossing, since the Left
            // branch returns first.
            if (_screenBounds.Count <= 0 && _localItem != null) {
                if (_localItem.Left != null) return CreateCrossing(_localItem.Left, true, y);
                if (_localItem.Right != null) return CreateCrossing(_localItem.Right, false, y);
            }

            // With no local slot or no screen seen yet there is no crossing.
            if (_localItem == null
                || _lastScreenRect.Width == 0
                || _lastScreenRect.Height == 0)
                return NotCrossed();

            // Needs both the rule's edge and a neighbour on that side; a left edge with no Left
            // neighbour still gets the right test, then no crossing.
            if (IsCrossingLeft(x, y) && _localItem.Left != null)
                return CreateCrossing(_localItem.Left, true, y);
            else if (IsCrossingRight(x, y) && _localItem.Right != null)
                return CreateCrossing(_localItem.Right, false, y);
            else
                return NotCrossed();
        }

        private ClusterHost.CrossingResult NotCrossed() {
            return new ClusterHost.CrossingResult() { Crossed = false };
        }

        private class MultiDisplayNode {
            public int Position;
            public string ClientId;

            public MultiDisplayNode Left;
            public MultiDisplayNode Right;

            public MultiDisplayNode(int position) {
                Position = position;
            }

            /// <summary>
            /// Any earlier Right of this node or Left of rightItem is overwritten.
            /// </summary>
            public void LinkTo(MultiDisplayNode rightItem) {
                Right = rightItem;
                rightItem.Left = this;
            }
        }

        /// <summary>
        /// Calculate the startpoint in new client, reset mouse position based on the ratio of the mouse coordinates in the Y-axis.
        /// </summary>
        private ClusterHost.CrossingResult CreateCrossing(MultiDisplayNode c, bool isCrossLeft, int y) {
            // Y comes from the cross rule, or 0 without one; X starts at 1 when crossing left and
            // at 0 when crossing right, the side nearest the local client.
            float percentY = _crossRule?.GetCrossPercentY(isCrossLeft, y) ?? 0;
            var n = new ClusterHost.CrossingResult();
            n.Crossed = true;
            n.NewPosition = c.Position;
            n.NewClientId = c.ClientId;
            n.StartPercentX = isCrossLeft ? 1 : 0;
            n.StartPercentY = percentY;
            return n;
        }
        
        public override string ToString() {
            var s = new StringBuilder();
            s.Append(
                $"MultiDisplay boundary position={_localItem?.Position} _lastScreenRect={_lastScreenRect.Location},{_lastScreenRect.Size} _screenBounds=");
            s.AppendJoin(",", _screenBounds);
            return s.ToString();
        }
        
        /// <summary>
        /// Only exact equality of edge coordinates counts, so a one-pixel gap means no screen on
        /// that side.
        /// </summary>
        private bool HasScreenOnLeft(Rectangle screen) {
            return _screenBounds.Exists(c => c.Right == screen.Left);
        }
        private bool HasScreenOnRight(Rectangle screen) {
            return _screenBounds.Exists(c => c.Left == screen.Right);
        }
    }
}
