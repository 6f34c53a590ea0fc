/*
 * Maps the local screen into a grid of position rectangles for a picture-by-picture layout and
 * picks the client the pointer passes to. ApplyLayout or ApplyLayoutForClients fill the
 * position-to-rectangle map from PbpRotationHelper. SetLocal and SetClientAt record the local
 * screen rect, local position and which client sits at each position. GetCrossing scales the
 * pointer from real pixels into the grid. It then returns the first other position whose rectangle
 * holds that point and that has a client.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using SeamlessKVM.Common;
using SeamlessKVM.Common.Proto;
using SeamlessKVM.Utils;
using App.Kvm;

namespace AuthHandlers
{
    internal class PbpBoundary : ClusterHost.IBoundary
    {
        private const float GRID_SIZE = 100f;

        /// <summary>
        /// Keyed by position; GetCrossing only considers positions found here and in
        /// _posToClientId.
        /// </summary>
        private readonly Dictionary<int, RectangleF> _posToMapRect = new Dictionary<int, RectangleF>();
        private readonly Dictionary<int, string> _posToClientId = new Dictionary<int, string>();

        private string _localClientId = string.Empty;
        /// <summary>
        /// Stays -1 until SetLocal; no map key is negative, so until then GetCrossing finds no
        /// local rect and returns no crossing.
        /// </summary>
        private int _localPosition = -1;
        private Rectangle _localScreenRect;
        private PbpRotationHelper _pbpRotationHelper;

        public void ApplyLayout(int localPbpLayout, MonitorRotation monitorRotation) {
            _posToMapRect.Clear();
            // The map is cleared first, so 0 or any unlisted value leaves it empty and then throws
            // NotSupportedException.
            switch (localPbpLayout) {
                case 35:
                case 36:
                case 37:
                case 38:
                case 39:
                case 40:
                case 41:
                case 42:
                case 43:
                case 44:
                case 45:
                case 46:
                case 47:
                case 49:
                case 50:
                case 51:
                case 52:
                case 53:
                case 54:
                case 65:
                case 66:
                case 81:
                case 306:
                case 309: {
                    _pbpRotationHelper = new PbpRotationHelper(GRID_SIZE);
                    _pbpRotationHelper.Setup(localPbpLayout, monitorRotation);
                    var rects = _pbpRotationHelper.GetRectangleFs();
                    // Rectangle i from the helper becomes position i.
                    for (var i = 0; i < rects.Count; i++)
                        _posToMapRect.Add(i, rects[i]);
                    break;
                }
                case 0:
                default: throw new NotSupportedException("Invalid PBP layout");
            }
        }

        public void ApplyLayoutForClients(int localPbpLayout, MonitorRotation monitorRotation, ClusterDataForBoundary c) {
            // For any other layout the current map is kept.
            if (localPbpLayout != 54 && localPbpLayout != 66 && localPbpLayout != 52)
                return;

            // The shift drops the low four bits: 54 and 52 give 3, 66 gives 4.
            var newPbpLayoutToken = localPbpLayout >> 4;

            var validClientNumber = 0;
            var boundPositions = new List<int> { 0, 1, 2, 3 };
            foreach (var valueTuple in c.ClientsInOrder) {
                // Counts entries flagged by Item3 or belonging to the local client; each counted
                // entry with a window removes its first window value from the unbound list.
                if (valueTuple.Item3 || valueTuple.Item1 == c.Local.ClientId) {
                    validClientNumber++;
                    if (valueTuple.Item2.MonitorWindows.Count > 0)
                        boundPositions.Remove(valueTuple.Item2.MonitorWindows[0]);
                }
            }

            //If the default layout has the same number of clients as the event triggered layout, it means that this is a useless event.
            if (newPbpLayoutToken == validClientNumber) return;

            _posToMapRect.Clear();
            _pbpRotationHelper = new PbpRotationHelper(GRID_SIZE);
            _pbpRotationHelper.Setup(localPbpLayout, monitorRotation);
            var rects = _pbpRotationHelper.GetRectangleFs();
            var j = 0;
            for (var i = 0; i < rects.Count; i++) {
                // Rectangles are handed out in order to positions that are not skipped, e.g. valid
                // clients at 0 and 2 leave {1,3} unbound, so position 0 gets rects[0] and position
                // 2 gets rects[1].
                if (boundPositions.Contains(i)) continue;
                _posToMapRect.Add(i, rects[j]);
                j++;
            }
        }

        public void SetLocal(int localPosition, string clientId, Rectangle realScreenRect) {
            _localPosition = localPosition;
            _localClientId = clientId;
            _localScreenRect = new Rectangle(realScreenRect.Location, realScreenRect.Size);
            // The local client is registered too; a negative position stores no client.
            SetClientAt(localPosition, clientId);
        }

        public void SetClientAt(int position, string clientId) {
            if (position < 0) return;
            // Remove then Add replaces an existing entry instead of throwing on a duplicate key.
            _posToClientId.Remove(position);
            _posToClientId.Add(position, clientId);
        }

        public void ClearClients() {
            _posToClientId.Clear();
        }

        public bool IsInBoundary(int x, int y) {
            // An unset, empty rect contains no point, so every position counts as outside.
            return !_localScreenRect.Contains(x, y);
        }

        public ClusterHost.CrossingResult GetCrossing(int x, int y) {
            if (_localScreenRect.Width <= 0 || _localScreenRect.Height <= 0)
                return NotCrossed();

            if (!_posToMapRect.TryGetValue(_localPosition, out var localPosMapRect))
                return NotCrossed();

            // The real screen rect point to the base rectangle ratio in the X & Y axis
            var xRatio = (x - _localScreenRect.X) / (float)_localScreenRect.Width;
            var yRatio = (y - _localScreenRect.Y) / (float)_localScreenRect.Height;

            // The virtual screen rect point match to the base rect X & Y axis
            var mapX = localPosMapRect.X + xRatio * localPosMapRect.Width;
            // Example: local rect (0,0,1920,1080), local map rect (0,0,50,100), pointer (1930,540)
            // gives xRatio ≈ 1.005, yRatio 0.5, so mapX ≈ 50.26 and mapY = 50, which lands in a
            // map rect such as (50,0,50,100).
            var mapY = localPosMapRect.Y + yRatio * localPosMapRect.Height;

            // Find out which rectangle contains this point,
            // if contains, he will be new remote hand over client
            foreach (var keyValuePair in _posToMapRect) {
                var position = keyValuePair.Key;
                var mapRect = keyValuePair.Value;
                
                if (position == _localPosition)
                    continue;
                
                if (!mapRect.Contains(mapX, mapY)) 
                    continue;
                
                // Rectangles without a client are passed over; if several hold the point,
                // dictionary order decides which one wins.
                if (_posToClientId.ContainsKey(position))
                    return CreateCrossing(mapX, mapY, position, mapRect);
            }

            return NotCrossed();
        }

        private ClusterHost.CrossingResult NotCrossed() {
            return new ClusterHost.CrossingResult { Crossed = false };
        }

        private ClusterHost.CrossingResult CreateCrossing(float x, float y, int id, RectangleF fromRect) {
            var n = new ClusterHost.CrossingResult();
            n.Crossed = true;
            n.NewPosition = id;
            // Left unset if the position has no client; GetCrossing only calls this for positions
            // that have one.
            if (_posToClientId.TryGetValue(id, out var clientId)) 
                n.NewClientId = clientId;
            // The point's offsets inside the target rectangle; in the example above, (50.26-50)/50
            // ≈ 0.005 and (50-0)/100 = 0.5.
            n.StartPercentX = (x - fromRect.X) / fromRect.Width;
            n.StartPercentY = (y - fromRect.Y) / fromRect.Height;
            return n;
        }
        
        public override string ToString() {
            var s = $"PBP boundary postion={_localPosition} rect={_localScreenRect.Location},{_localScreenRect.Size}\n";
            s += "all positions=";
            // Lists only positions that have a client, each followed by a comma.
            foreach (var pair in _posToClientId) {
                s += $"{pair.Key},";
            }
            return s;
        }
    }
}
