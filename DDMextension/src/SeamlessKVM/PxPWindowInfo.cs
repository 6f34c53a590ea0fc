/*
 * Holds the WPF layout data for one window: alignment, size and margin, the arrows shown on it,
 * the gear and connect/disconnect icon positions, and a DDMSKvmDisplayManager.Place limit.
 */
using System.Collections.Generic;
using System.Windows;
using static DDMextension.SeamlessKVM.ArrowInfo;

namespace DDMextension.SeamlessKVM
{
    public class PxPWindowInfo
    {
        public VerticalAlignment VerticalAlignment { get; set; }
        public HorizontalAlignment HorizontalAlignment { get; set; }
        public double Width { get; set; }
        public double Height { get; set; }
        public Thickness Margin { get; set; }
        public List<ArrowInfo> ArrowInfos { get; set; }
        public GearPosition GearPosition { get; set; }
        public ConnectDisconnectIconPosition ConnectDisconnectIconPosition { get; set; }
        public DDMSKvmDisplayManager.Place LimitedPlace { get; set; }
        /// <summary>
        /// Defaults to top-left with a zero margin, a non-null empty ArrowInfos and a new
        /// LimitedPlace; Width and Height start at 0.
        /// </summary>
        public PxPWindowInfo()
        {
            VerticalAlignment = VerticalAlignment.Top;
            HorizontalAlignment = HorizontalAlignment.Left;
            Margin = new Thickness();
            ArrowInfos = new List<ArrowInfo>();
            LimitedPlace = new DDMSKvmDisplayManager.Place();
        }
    }
}
