/*
 * Holds the state and public surface of the dock retriever: the listeners, the shared set of
 * connected dock paths, the startup and per-event signals, and the events raised to subscribers.
 * StartUp starts the first collection and then registers listeners, and CloseDown disposes them.
 * CollectDockInfoEvents queries the dock info retriever and rebuilds the connected-path set from
 * the result, which the handlers read.
 */
using Torritix.Client.Framework.Interfaces;
using Torritix.TechHub.Datatypes;
using Torritix.TechHub.Plugins.DockInfoRetriever;
using Torritix.TechHub.Plugins.SystemNotification;
using Torritix.TechHub.Plugins.SystemNotification.Events;
using Torritix.TechHub.Sdk.Common.Utilities.Helpers;
using Torritix.TechHub.Sdk.Common.Utilities.Logging;
using Torritix.TechHub.Sdk.Exceptions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;


namespace Torritix.TechHub.Plugins
    {
    public partial class DockRetriever : DebugExProperty, IDockRetriever
        {
        private readonly IDtpLog _log;
        private readonly IAgent _agent;
        private readonly CancellationToken _cancellationToken;
        private readonly IDockInfoRetriever _dockInfoRetriever;

        /// <summary>
        /// Connected dock interface paths, compared ignoring case. CollectDockInfoEvents replaces
        /// the set, OnDockRemoval removes from it, OnResume diffs it and the hourly loop reports
        /// it.
        /// </summary>
        private HashSet<string> _connectedDockDevicePaths = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// HKLM key and value name that GetDelayTimeOfCollection reads for the collection delay in
        /// seconds.
        /// </summary>
        private const string DockCollectionBehaviorConfigKey = @"SOFTWARE\TORRITIX\DTP.Instrumentation.SubAgent";
        private const string DelayTimeOfCollection = "DelayedDockCollectionSeconds";

        /// <summary>
        /// Maps device interface class GUIDs to the class names stored in DockStateEvent.
        /// Device-change events of any other class are ignored.
        /// </summary>
        private readonly Dictionary<Guid, string> _dockDevInterfaceClassDictionary = new Dictionary<Guid, string>()
            {
            {GUID_DEVINTERFACE_HID, "HID"},
            {GUID_DEVINTERFACE_USB_HUB, "USB_HUB"}
            };

        /// <summary>
        /// Each entry pairs a class GUID with the expected name that MatchDeviceName compares
        /// against, and feeds the device-change listener's user argument.
        /// </summary>
        private readonly List<(Guid, string)> _supportedDeviceList = new List<ValueTuple<Guid, string>>()
            {
            new ValueTuple<Guid, string>(GUID_DEVINTERFACE_HID, "HID\\VID_413C&PID_B06E")
            };

        private IEventListener _dockEventListener;
        private IEventListener _resumeEventListener;
        private readonly TimeSpan _reportInterval = TimeSpan.FromHours(1);
        private readonly TimeSpan _timeout30Seconds = TimeSpan.FromSeconds(30);
        private readonly TimeSpan _timeout60Seconds = TimeSpan.FromSeconds(60);
        /// <summary>
        /// Set once by the startup collection and never reset, so every later wait returns at once.
        /// The two AutoResetEvents each release one waiter per Set and then reset, pairing one
        /// collection with one delivery.
        /// </summary>
        private readonly ManualResetEventSlim _collectDockInfoOnStartupCompleted = new ManualResetEventSlim(false);
        private readonly AutoResetEvent _collectDockInfoOnInsertionCompleted = new AutoResetEvent(false);
        private readonly AutoResetEvent _collectDockInfoOnResumeCompleted = new AutoResetEvent(false);

        public DockRetriever(IAgent agent, IDtpLog log, CancellationToken cancellationToken = default) : base(log)
            {
            _agent = agent;
            _log = log;
            _cancellationToken = cancellationToken;
            _dockInfoRetriever = new DockInfoRetriever.DockInfoRetriever(agent, log, cancellationToken);
            }

        /// <summary>
        /// Collection starts first so the gate can be set while Event_StartUp blocks on it through
        /// PeriodicReportStateAsync.
        /// </summary>
        public void StartUp()
            {
            using (DebugEx.TraceEntryAndExit())
                {
                // Not depend on Sensor API service
                // DockInfoRetriever may not be initialized successfully if Sensor API service is not running 
                OnDockCollectorPluginStartup();

                Event_StartUp();
                }
            }

        public void CloseDown()
            {
            Event_CloseDown();
            }

        public List<IDockRetriever.DockInfoRaisedEventArgs> CollectDockInfoEvents()
            {
            using (DebugEx.DebugEntryAndExit())
                {
                List<IDockRetriever.DockInfoRaisedEventArgs> dockInfo = _dockInfoRetriever?.CollectDockInfoEvents();

                lock (_connectedDockDevicePaths)
                    {
                    // A null result empties the set, so a later resume diff treats every
                    // previously connected dock as removed.
                    if (dockInfo is null)
                        {
                        _connectedDockDevicePaths = new HashSet<string>();
                        return null;
                        }

                     // Each item's DevicePath becomes a member of the set, and paths differing
                     // only in case collapse to one.
                     _connectedDockDevicePaths = new HashSet<string>(dockInfo.Select(d => d.Data.DevicePath).ToList(), StringComparer.OrdinalIgnoreCase);
                    }

                return dockInfo;
                }
            }

        public string GetDockDeviceInterfacePath()
            {
            return _dockInfoRetriever?.GetDockDeviceInterfacePath();
            }

        public event EventHandler<IDockRetriever.DockInfoRaisedEventArgs> DockInfoRaised;

        public event EventHandler<IDockRetriever.DockStateEventRaisedEventArgs> DockStateEventRaised;

        public event EventHandler<DateTime> ResumeHandlerCompleted;
        }
    }
