/*
 * Holds one monitor's identity, DPI values, real and DPI coordinate rectangles, and mirroring,
 * primary and rotation flags, all fixed at construction. The boundary classes read deviceName,
 * mirroring and GetRealCoordinate to choose which screens bound the pointer.
 */
using System.Drawing;
using SeamlessKVM.Common.Proto;
using static SeamlessKVM.Common.Proto.ClientInfo.Types;

namespace SeamlessKVM.Monitor
{
    public class MonitorDpiInfo
    {
        public string id { get; }
        public string name { get; }
        public string deviceName { get; }
        public float dpiPrimary { get; }
        public float dpiTarget { get; }
        /// <summary>
        /// Private, so callers only receive new Rectangle values built by the getters below.
        /// </summary>
        private Rectangle realCoordinate;
        private Rectangle dpiCoordinate;
        public bool mirroring { get; }
        public bool primary { get; }
        public ScreenRotation rotation { get; }

        public MonitorDpiInfo(string id, string name, string deviceName, float dpiPrimary, float dpiTarget, Rectangle realCoordinate, Rectangle dpiCoordinate, bool mirroring, bool primary, ScreenRotation rotation)
        {
            this.id = id;
            this.name = name;
            this.deviceName = deviceName;
            this.dpiPrimary = dpiPrimary;
            this.dpiTarget = dpiTarget;
            this.realCoordinate = realCoordinate;
            this.dpiCoordinate = dpiCoordinate;
            this.mirroring = mirroring;
            this.primary = primary;
            this.rotation = rotation;
        }

        public Rectangle GetRealCoordinate() {
            return new Rectangle(realCoordinate.Location, realCoordinate.Size);
        }

        public Rectangle GetDpiCoordinate() {
            return new Rectangle(dpiCoordinate.Location, dpiCoordinate.Size);
        }

        /// <summary>
        /// Returns an empty string when name is null.
        /// </summary>
        public override string ToString() => name ?? "";
    }
}
