/*
 * Decides when the local pointer should pass to a neighbouring client in a row of positions 0 to
 * 3, for clients that each use one display. Initialize links the local node to the nearest
 * acceptable client on each side. It then gathers local monitor rectangles, leaving out the
 * cluster's named monitor when the local client's first window is not 0, and gives them to the
 * CrossRule from GetInstance. IsInBoundary records which screen holds the pointer, and GetCrossing
 * needs that record before it reports a crossing. A crossing happens when CrossRule reports a left
 * or right edge and a neighbour is linked on that side.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using SeamlessKVM.Common;
using SeamlessKVM.Common.Proto;
using SeamlessKVM.Monitor;
using App.Kvm;
namespace AuthHandlers {
    internal class SingleDisplayBoundary : ClusterHost.IBoundary {
        private SeamlessKVM.Mouse.Boundary.CrossRule _crossRule;
        private List<Rectangle> _screenBounds = new List<Rectangle>();
        /// <summary>
        /// Null when the local client has no row position; GetCrossing then never crosses.
        /// </summary>
        private SingleDisplayNode _localItem;

        private Rectangle _lastScreenRect;
        private Cluster _cluster;

        public void Initialize(ClusterDataForBoundary c) {
            BuildDisplayMap(c);
            _screenBounds.Clear();
            // With no window entries the else branch runs, so the named monitor is also excluded
            // then.
            if (c.Local.MonitorWindows.Count > 0 && c.Local.MonitorWindows[0] == 0) {
                SKvmLogger.Debug("Primary input");
                _screenBounds.AddRange(PositionManager.GetInstance().GetDpiInfos().Select(c => c.GetRealCoordinate()).ToList());
            }
            else {
                var deviceName = c.MonitorDeviceName;
                SKvmLogger.Debug($"Not primary input. _screenBounds does not add the screen whose deviceName is {deviceName}, if {deviceName} is not mirroring");
                foreach (var m in PositionManager.GetInstance().GetDpiInfos()) {
                    // A mirroring monitor with the excluded name is still added.
                    if (m.deviceName == deviceName && !m.mirroring) {
                       SKvmLogger.Debug($"Not add {m.deviceName}:{m.GetRealCoordinate()}");
                        continue;
                    }
                    _screenBounds.Add(m.GetRealCoordinate());
                }
            }
            _crossRule = SeamlessKVM.Mouse.Boundary.CrossRule.GetInstance();
            _crossRule?.CalculateBound(_screenBounds);
            // After this, GetCrossing ignores the pointer until IsInBoundary sees it inside one of
            // the new screens.
            _lastScreenRect = new Rectangle();
        }

        public bool IsInBoundary(int x, int y) {
            // With no screens every point counts as at the edge, and the last rect is not updated.
            if (_screenBounds.Count <= 0) return true;
            UpdateLastScreenRect(x, y);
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
            // With no screen bounds the left neighbour wins whenever one exists.
            if (_screenBounds.Count <= 0 && _localItem != null) {
                if (_localItem.Left != null) return CreateCrossing(_localItem.Left, true, y);
                if (_localItem.Right != null) return CreateCrossing(_localItem.Right, false, y);
            }

            // The last rect stays empty until IsInBoundary has seen the pointer on a screen.
            if (_localItem == null
                || _lastScreenRect.Width == 0
                || _lastScreenRect.Height == 0)
                return NotCrossed();

            // Here the side must match the edge CrossRule reports, and a neighbour must be linked
            // on that side.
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

        private class SingleDisplayNode {
            public int Position;
            public string ClientId;

            public SingleDisplayNode Left;
            public SingleDisplayNode Right;

            public SingleDisplayNode(int position) {
                Position = position;
            }

            /// <summary>
            /// Sets both directions; earlier links on those sides are overwritten.
            /// </summary>
            public void LinkTo(SingleDisplayNode rightItem) {
                Right = rightItem;
                rightItem.Left = this;
            }
        }

        /// <summary>
        /// Calculate the startpoint in new client, reset mouse position based on the ratio of the mouse coordinates in the Y-axis.
        /// </summary>
        private ClusterHost.CrossingResult CreateCrossing(SingleDisplayNode c, bool isCrossLeft, int y) {
            // Falls back to a start height of 0 without a cross rule; X starts at 1 for a left
            // crossing and 0 for a right one.
            float percentY = _crossRule?.GetCrossPercentY(isCrossLeft, y) ?? 0;
            var n = new ClusterHost.CrossingResult();
            n.Crossed = true;
            n.NewPosition = c.Position;
            n.NewClientId = c.ClientId;
            n.StartPercentX = isCrossLeft ? 1 : 0;
            n.StartPercentY = percentY;
            return n;
        }

        private void BuildDisplayMap(ClusterDataForBoundary c) {
            // A negative position leaves the map empty and skips both searches.
            int localPos = c.GetMultipleDisplaysPosition(c.Local.ClientId);
            if (localPos < 0) {
                _localItem = null;
                SKvmLogger.Error($"Failed to generate single displays map localPos={localPos}");
                return;
            }
            
            _localItem = new SingleDisplayNode(localPos);
            _localItem.ClientId = c.GetClientIdByMultipleDisplaysPosition(localPos);

            //Look for left neighbors who bound to local client
            var neighborPos = localPos - 1;
            // Offline clients, known clients that fail the monitor checks and blank ids are all
            // skipped; the first remaining client is linked and the search stops.
            while (neighborPos >= 0) {
                SingleDisplayNode item = new SingleDisplayNode(neighborPos);
                item.ClientId = c.GetClientIdByMultipleDisplaysPosition(neighborPos);
                if (!c.IsClientOnline(item.ClientId)) {
                    SKvmLogger.Debug($"[{neighborPos}] is not online");
                    item = null;
                    neighborPos--;
                    continue;
                }

                // A client with no info record skips the checks and is linked if its id is not
                // blank.
                var client = c.GetClientInfo(item.ClientId);
                if (client != null) {
                    bool isValidClient = true;
                    // No window entries is invalid. A WIN client whose first window is not 0 needs
                    // MonitorAmount above 1, and an OSX one needs it above 0. Other systems pass
                    // once they have a window; e.g. a WIN client with window 1 and MonitorAmount 1
                    // is skipped.
                    if (client.MonitorWindows.Count <= 0) {
                        SKvmLogger.Debug("[" + SKvmLogger.BuildPrivacyText(new PrivacyValue[] { new PrivacyValue(SeamlessKVM.PrivacyType.ClientID, client.ClientId) }) + "] has no pbp position. It can't happen!");
                        isValidClient = false;
                    }
                    else if (client.Os.StartsWith("WIN")) {
                        if (client.MonitorWindows[0] != 0 && client.MonitorAmount <= 1)
                            isValidClient = false;
                    }
                    else if (client.Os.StartsWith("OSX")) {
                        if (client.MonitorWindows[0] != 0 && client.MonitorAmount == 0)
                            isValidClient = false;
                    }
                    
                    if (!isValidClient) {
                        SKvmLogger.Debug($"[{neighborPos}] has no monitor");
                        item = null;
                        neighborPos--;
                        continue;
                    }
                }
                
                // An online, valid client with a blank id is not linked, and the search moves on.
                if (!string.IsNullOrWhiteSpace(item.ClientId)) {
                    item.LinkTo(_localItem);
                    break;
                }
                neighborPos--;
            }

            //Look for right neighbors who bound to local client
            neighborPos = localPos + 1;
            // Same rules moving right up to position 3; the client found becomes the local node's
            // Right.
            while (neighborPos <= 3) {
                SingleDisplayNode item = new SingleDisplayNode(neighborPos);
                item.ClientId = c.GetClientIdByMultipleDisplaysPosition(neighborPos);
                if (!c.IsClientOnline(item.ClientId)) {
                    SKvmLogger.Debug($"[{neighborPos}] is not online");
                    item = null;
                    neighborPos++;
                    continue;
                }

                var client = c.GetClientInfo(item.ClientId);
                if (client != null) {
                    bool isValidClient = true;
                    if (client.MonitorWindows.Count <= 0) {
                        SKvmLogger.Debug("[" + SKvmLogger.BuildPrivacyText(new PrivacyValue[] { new PrivacyValue(SeamlessKVM.PrivacyType.ClientID, client.ClientId) }) + "] has no pbp position");
                        isValidClient = false;
                    }
                    else if (client.Os.StartsWith("WIN")) {
                        if (client.MonitorWindows[0] != 0 && client.MonitorAmount <= 1)
                            isValidClient = false;
                    }
                    else if (client.Os.StartsWith("OSX")) {
                        if (client.MonitorWindows[0] != 0 && client.MonitorAmount == 0)
                            isValidClient = false;
                    }
                    
                    if (!isValidClient) {
                        SKvmLogger.Debug($"[{neighborPos}] has no monitor");
                        item = null;
                        neighborPos++;
                        continue;
                    }
                }
                
                if (!string.IsNullOrWhiteSpace(item.ClientId)) {
                    _localItem.LinkTo(item);
                    break;
                }
                neighborPos++;
            }

            // Only reached with a local node, since a negative position returned early.
            SKvmLogger.Debug($"Refresh single displays map [{_localItem.Left?.Position}]-[{_localItem.Position}]-[{_localItem.Right?.Position}]");
        }
        
        public override string ToString() {
            return $"SingleDisplay boundary position={_localItem?.Position} _screenBounds.count={_screenBounds.Count} _lastScreenRect.loc={_lastScreenRect.Location} .size={_lastScreenRect.Size}";
        }

        /// <summary>
        /// Only exact equality of edge coordinates counts as an adjacent screen.
        /// </summary>
        private bool HasScreenOnLeft(Rectangle screen) {
            return _screenBounds.Exists(c => c.Right == screen.Left);
        }
        private bool HasScreenOnRight(Rectangle screen) {
            return _screenBounds.Exists(c => c.Left == screen.Right);
        }
    }
}
