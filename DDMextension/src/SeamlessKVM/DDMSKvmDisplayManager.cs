using DdmCommon;
using DorreTia;
using DorreTia.Utility;
using SeamlessKVM.Common.Proto;
using SeamlessKVM.Monitor;

namespace DDMextension.SeamlessKVM
{
    /// <summary>
    /// The display side of the network KVM: this PC's logical screens (through the KVM engine's
    /// position manager) and their placement so that, on a picture-by-picture monitor, the
    /// screen shown in a PBP window sits where that window sits on the panel.
    /// </summary>
    public class DDMSKvmDisplayManager
    {
        /// <summary>
        /// The edges of a window that face another window.
        /// </summary>
        public class Place
        {
            public bool Left { get; set; }
            public bool Top { get; set; }
            public bool Right { get; set; }
            public bool Bottom { get; set; }
        }

        private static DDMSKvmDisplayManager _instance;
        private static readonly object _lock = new object();
        private readonly IMonitorUtilities _monitorUtilities;

        private DDMSKvmDisplayManager(IMonitorUtilities monitorUtilities)
        {
            _monitorUtilities = monitorUtilities;
        }

        public static void Initialize(IMonitorUtilities monitorUtilities)
        {
            lock (_lock)
                _instance ??= new DDMSKvmDisplayManager(monitorUtilities);
        }

        public static DDMSKvmDisplayManager GetInstance()
        {
            lock (_lock)
                return _instance;
        }

        public void BuildDpiInfos() => PositionManager.GetInstance().BuildDpiInfos();

        public List<MonitorDpiInfo> GetAllLogicalScreen() => PositionManager.GetInstance().GetDpiInfos();

        public void SetSelectedMonitor(string id) => PositionManager.GetInstance().SetSelectedMonitor(id);

        /// <summary>
        /// Moves the selected screen by the offset of its PBP window inside the monitor, with the
        /// layout's windows laid out over the screen's real size.
        /// </summary>
        public void RepositionScreensForPbpMode(InputSelectStructure.PxPModeNames pbpLayout, int pbpWindow, MonitorRotation rotation)
        {
            var selected = PositionManager.GetInstance().GetSelectedMonitorDpiInfos();
            if (selected == null)
                return;
            var real = selected.GetRealCoordinate();
            var helper = new PbpRotationHelper(real.Width, real.Height);
            helper.Setup(pbpLayout, rotation);
            var borders = helper.GetBorders();
            if (pbpWindow < 0 || pbpWindow >= borders.Count)
            {
                Logger.LogLine(LogLevel.DEBUG, $"[SKVM] RepositionScreensForPbpMode window {pbpWindow} not in layout {pbpLayout}");
                return;
            }
            var window = borders[pbpWindow];
            int x = real.X + (int)window.Margin.Left;
            int y = real.Y + (int)window.Margin.Top;
            Logger.LogLine(LogLevel.DEBUG, $"[SKVM] RepositionScreensForPbpMode {selected.deviceName} -> ({x},{y})");
            PositionManager.GetInstance().RepositionMonitor(selected.deviceName, x, y);
        }
    }
}
