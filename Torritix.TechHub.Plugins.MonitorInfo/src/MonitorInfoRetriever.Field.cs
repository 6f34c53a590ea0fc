/*
 * Holds the state shared by the partial class: injected services, the lookup tables used to filter
 * device events, the two event listeners and the pending notification task.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using Torritix.Client.Framework.Interfaces;
using Torritix.TechHub.Datatypes;
using Torritix.TechHub.Plugins.SystemNotification;
using Torritix.TechHub.Plugins.SystemNotification.Events;
using Torritix.TechHub.Sdk.Common.Identifiers;
using Torritix.TechHub.Sdk.Common.Utilities.Logging;

namespace Torritix.TechHub.Plugins
{
    /// <summary>
    ///  The Monitor information retriever.
    /// </summary>
    public partial class MonitorInfoRetriever
    {
        /// <summary>
        /// Gets a value indicating whether the current process is in session zero.
        /// </summary>
        private static readonly bool _inSessionZero = System.Diagnostics.Process.GetCurrentProcess().SessionId == 0;

        /// <summary>
        /// The GUID corresponds to GUID_DEVINTERFACE_MONITOR.
        /// </summary>
        private static readonly Guid GUID_DEVINTERFACE_MONITOR = new Guid("E6F07B5F-EE97-4a90-B076-33F57BF4EAA7");

        private readonly IDtpLog _log;
        private readonly IAgent _agent;
        private readonly VcpHelper _vcpHelper;
        private readonly CancellationToken _cancellationToken;
        /// <summary>
        /// Serializes GetAllMonitors so that concurrent callers collect one at a time.
        /// </summary>
        private readonly object _getAllMonitorsLock;
        /// <summary>
        /// Interface class IDs accepted by DeviceChangeEventHandler; only the keys are checked
        /// there.
        /// </summary>
        private readonly Dictionary<Guid, string> _monitorDevInterfaceClassDictionary;
        private readonly List<(Guid, string)> _supportedDeviceList;
        private IEventListener? _monitorEventListener;
        private IEventListener? _resumeEventListener;
        /// <summary>
        /// Non-null while a delayed change notification is pending; new requests are ignored until
        /// its continuation sets it back to null.
        /// </summary>
        private Task? _raiseMonitorInfoChangeTask;
    }
}
