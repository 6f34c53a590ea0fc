using System.Windows.Forms;
using DdmCommon;
using MonitorInfo = DorreTia.Monitor.MonitorInfo;
using DorreTia;
using DorreTia.Communication;
using DorreTia.Monitor;
using DorreTia.Utility;

namespace DDMExtension.DDMHandler
{
    /// <summary>
    /// The display manager's in-process hub: it starts the background window (ApplicationStartUp)
    /// on its own UI thread, holds the monitor list and the selected monitor for the pages, hands
    /// the background's messages to the UI (RecieveEvent) and the UI's requests to the background
    /// (SendRequest2DLL).
    /// </summary>
    public partial class DDMHandler
    {
        private static DDMHandler _instance;
        private static readonly object _lock = new object();

        public delegate void DDMRecvDataHandler(CommunityDataStruct args);

        /// <summary>
        /// Messages that the background sends to the UI.
        /// </summary>
        public event DDMRecvDataHandler RecieveEvent;

        public TelemetryHandler TelemetryHandler { get; } = new TelemetryHandler();

        public string sCurrMonitorKey { get; set; } = "";

        public ApplicationStartUp BackgroundWindow { get; private set; }

        public MonitorInfo[] monitorInfos => ClassMonitorControllerBase.GetInstance()?.MonitorInfos;

        public int iCurrMonitorIndex
        {
            get => ClassMonitorControllerBase.GetInstance()?.CurrentMonitorIdx ?? -1;
            set
            {
                var controller = ClassMonitorControllerBase.GetInstance();
                if (controller != null)
                    controller.CurrentMonitorIdx = value;
            }
        }

        public static DDMHandler GetInstance()
        {
            lock (_lock)
                return _instance ??= new DDMHandler();
        }

        private DDMHandler()
        {
            ClassMonitorControllerBase.CreateInstance();
            MessageBroker.GetInstance();
            MessageBroker.SendRequestEvent += args => RecieveEvent?.Invoke(args);
        }

        /// <summary>
        /// Creates the background window on a UI thread of its own and runs its message loop; the
        /// call returns once the window exists.
        /// </summary>
        public void StartBackground()
        {
            lock (_lock)
            {
                if (BackgroundWindow != null)
                    return;
                using var created = new ManualResetEventSlim(false);
                var thread = new Thread(() =>
                {
                    BackgroundWindow = new ApplicationStartUp();
                    created.Set();
                    Application.Run(BackgroundWindow);
                })
                {
                    IsBackground = true,
                    Name = "DDM background",
                };
                thread.SetApartmentState(ApartmentState.STA);
                thread.Start();
                created.Wait();
            }
        }

        /// <summary>
        /// A request from the UI to the background; the background's handlers fill the answer.
        /// </summary>
        public CommunityDataStruct SendRequest2DLL(CommunityDataStruct request)
        {
            var response = new CommunityDataStruct();
            MessageBroker.Publish_RecieveRequest(request, ref response);
            return response;
        }

        /// <summary>
        /// Takes the monitors that the host display application reports as the monitor list and
        /// tells the UI.
        /// </summary>
        public void ChangeMonitorInfo(List<IMonitorInfo> infos)
        {
            if (infos == null)
                return;
            var converted = new List<MonitorInfo>();
            foreach (var info in infos)
                if (new DDMextension.Utility.MonitorInfoFormatUtil().ToMonitorInfo(info, out var mi))
                    converted.Add(mi);
            var controller = ClassMonitorControllerBase.CreateInstance();
            controller.MonitorInfos = converted.ToArray();
            if (controller.CurrentMonitorIdx >= converted.Count)
                controller.CurrentMonitorIdx = 0;
            var data = new CommunityDataStruct();
            data.AddVal("Job", (byte)TargetJob.UpdateMonitorInfos);
            data.AddVal("MonitorCt", converted.Count);
            RecieveEvent?.Invoke(data);
        }
    }
}
