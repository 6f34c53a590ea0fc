using App.Kvm;
using ClusterHost;
using SeamlessKVM;

namespace AuthHandlers
{
    class BoundaryManager : IBoundary
    {
        private SeamlessKVM.ISKvmSystemManager _systemManager;

        /// <summary>
        /// Swaps the active boundary under _boundaryLock; any exception leaves a NullBoundary, so
        /// callers never see a half-built one.
        /// </summary>
        public void SetUp(IAppController uiManager, SeamlessKVM.Common.Cluster cluster, int layout, SeamlessKVM.ISKvmSystemManager systemManager = null)
        {
            SeamlessKVM.Common.ClusterDataForBoundary clusterData = null;
            _systemManager = systemManager;
            // Picks hybrid versus plain PBP below.
            var isLocalPortrait = uiManager.IsClusterOnline();
            // Cluster data is snapshotted under the shared cluster lock before any boundary work
            // begins.
            lock (SyncLocks.CLUSTER)
            {
                clusterData =
                    SeamlessKVM.Common.ClusterDataForBoundary.From(cluster, uiManager.GetAuthenticationKey(), uiManager.HasClient);
            }

            try
            {
                lock (_boundaryLock)
                {
                    SKvmLogger.Debug(clusterData.ToString());

                    // Setup types not listed keep the previous boundary.
                    switch (clusterData.Setup)
                    {
                        case SeamlessKVM.Common.Proto.SetupType.Invalid:
                        case SeamlessKVM.Common.Proto.SetupType.Offline:
                            _boundary = new NullBoundary();
                            break;
                        case SeamlessKVM.Common.Proto.SetupType.Pbp:
                            if (isLocalPortrait)
                                SetUpHybridPbp(clusterData, layout);
                            else
                                SetUpPbp(clusterData, layout);
                            break;
                        case SeamlessKVM.Common.Proto.SetupType.MultipleDisplays:
                            SetUpMultipleDisplays(clusterData);
                            break;
                        case SeamlessKVM.Common.Proto.SetupType.SingleDisplay:
                            SetUpSingleDisplay(clusterData);
                            break;
                    }
                }

                SKvmLogger.Debug(_boundary.ToString());
            }
            catch (Exception e)
            {
                SKvmLogger.Error(e, $"Setup boundary failed");
                _boundary = new NullBoundary();
            }
        }

        private void SetUpPbp(SeamlessKVM.Common.ClusterDataForBoundary clusterData, int layout)
        {
            var rotation = GetLocalRotation(clusterData);
            SKvmLogger.Debug($"Set up PBP layout: 0x{layout:X} Rotation:{rotation}");
            try
            {
                var info = SeamlessKVM.Monitor.PositionManager.GetInstance().GetSelectedMonitorDpiInfos();
                if (info == null)
                {
                    SKvmLogger.Error("Can't GetSelectedMonitorDpiInfos yet");
                    _boundary = new NullBoundary();
                    return;
                }
                // Real coordinates of the selected monitor, used as the local rectangle.
                System.Drawing.Rectangle rect = info.GetRealCoordinate();

                var boundary = new PbpBoundary();
                boundary.ApplyLayout(layout, rotation);
                boundary.ApplyLayoutForClients(layout, rotation, clusterData);
                // Clears clients after applying the layout, so only connected remotes added below
                // take part.
                boundary.ClearClients();

                // Only the first monitor window is used; with none, the local slot stays unset but
                // the boundary is still installed.
                if (clusterData.Local.MonitorWindows.Count > 0)
                {
                    SKvmLogger.Debug($"Set PBP boundary(local): position={clusterData.Local.MonitorWindows[0]} rect={rect.Location},{rect.Size}");
                    boundary.SetLocal(clusterData.Local.MonitorWindows[0], clusterData.Local.ClientId, rect);
                }
                else
                {
                    SKvmLogger.Debug($"Set PBP boundary(local) error: MonitorWindows.Count={clusterData.Local.MonitorWindows.Count}");
                }

                foreach (var (IDCombination, client, isConnected) in clusterData.ClientsInOrder)
                {
                    if (!isConnected)
                        continue;

                    // The local client also appears in ClientsInOrder and was already placed
                    // above.
                    if (IDCombination == clusterData.Local.ClientId)
                        continue;

                    var remote = client;
                    // A negative first position means no slot was given, so that client is only
                    // logged.
                    if (remote.MonitorWindows.Count > 0 && remote.MonitorWindows[0] >= 0)
                    {
                        SKvmLogger.Debug($"PBP boundary add: {remote.MonitorWindows[0]} -> {SKvmLogger.BuildPrivacyText(new[] { new PrivacyValue(PrivacyType.ClientID, remote.ClientId) })}");
                        boundary.SetClientAt(remote.MonitorWindows[0], remote.ClientId);
                    }
                    else
                    {
                        SKvmLogger.Debug($"PBP boundary add remote error: {SKvmLogger.BuildPrivacyText(new[] { new PrivacyValue(PrivacyType.ClientID, remote.ClientId) })}: MonitorWindows.Count={remote.MonitorWindows.Count} MonitorWindows[0]={(remote.MonitorWindows.Count > 0 ? remote.MonitorWindows[0] : -1)}");
                    }
                }

                _boundary = boundary;
            }
            catch (Exception ex)
            {
                SKvmLogger.Error(ex, $"Set up PBP layout(0x{layout:X}) failed");
                _boundary = new NullBoundary();
            }
        }

        /// <summary>
        /// Not wrapped in its own try; a failure reaches SetUp's catch.
        /// </summary>
        private void SetUpMultipleDisplays(SeamlessKVM.Common.ClusterDataForBoundary clusterData)
        {
            var boundary = new MultiDisplayBoundary();
            boundary.Initialize(clusterData);
            _boundary = boundary;
        }

        private void SetUpSingleDisplay(SeamlessKVM.Common.ClusterDataForBoundary clusterData)
        {
            var boundary = new SingleDisplayBoundary();
            boundary.Initialize(clusterData);
            _boundary = boundary;
        }

        private void SetUpHybridPbp(SeamlessKVM.Common.ClusterDataForBoundary clusterData, int layout)
        {
            var rotation = GetLocalRotation(clusterData);
            SKvmLogger.Debug($"Set up Hybrid PBP layout: 0x{layout:X} Rotation:{rotation}");
            try
            {
                var boundary = new HybridPbpCrossing(_systemManager);
                boundary.ValidatePbpLayout(layout, rotation);
                boundary.ClearPositions();

                if (clusterData.Local.MonitorWindows.Count > 0)
                {
                    SKvmLogger.Debug($"Set Hybrid PBP boundary(local): position={clusterData.Local.MonitorWindows[0]}");
                    boundary.SetLocalClient(clusterData.Local.MonitorWindows[0], clusterData.Local.ClientId);
                }
                else
                {
                    SKvmLogger.Debug($"Set Hybrid PBP boundary(local) error: MonitorWindows.Count={clusterData.Local.MonitorWindows.Count}");
                }

                foreach (var (IDCombination, client, isConnected) in clusterData.ClientsInOrder)
                {
                    if (!isConnected)
                        continue;

                    if (IDCombination == clusterData.Local.ClientId)
                        continue;

                    var remote = client;
                    if (remote.MonitorWindows.Count > 0 && remote.MonitorWindows[0] >= 0)
                    {
                        SKvmLogger.Debug($"Hybrid PBP boundary add: {remote.MonitorWindows[0]} -> {SKvmLogger.BuildPrivacyText(new[] { new PrivacyValue(PrivacyType.ClientID, remote.ClientId) })}");
                        boundary.MapPositionClient(remote.MonitorWindows[0], remote.ClientId);
                    }
                    else
                    {
                        SKvmLogger.Debug($"Hybrid PBP boundary add remote error: {SKvmLogger.BuildPrivacyText(new[] { new PrivacyValue(PrivacyType.ClientID, remote.ClientId) })}: MonitorWindows.Count={remote.MonitorWindows.Count} MonitorWindows[0]={(remote.MonitorWindows.Count > 0 ? remote.MonitorWindows[0] : -1)}");
                    }
                }

                _boundary = boundary;
            }
            catch (Exception)
            {
                SKvmLogger.Error($"Set up Hybrid PBP layout(0x{layout:X}) failed");
                _boundary = new NullBoundary();
            }
        }

        /// <summary>
        /// Boundary queries hold the same lock as setup, so a lookup never sees a half-swapped
        /// boundary.
        /// </summary>
        public CrossingResult GetCrossing(int x, int y)
        {
            lock (_boundaryLock)
            {
                return _boundary.GetCrossing(x, y);
            }
        }

        public bool IsInBoundary(int x, int y)
        {
            lock (_boundaryLock)
            {
                return _boundary.IsInBoundary(x, y);
            }
        }

        /// <summary>
        /// Reads _boundary without the lock.
        /// </summary>
        public override string ToString()
        {
            return _boundary.ToString();
        }

        /// <summary>
        /// Maps screen orientation to rotation: portrait maps to 270 and flipped portrait to 90;
        /// anything unknown falls back to 0.
        /// </summary>
        SeamlessKVM.Common.Proto.MonitorRotation GetLocalRotation(SeamlessKVM.Common.ClusterDataForBoundary clusterData)
        {
            var ret = SeamlessKVM.Common.Proto.MonitorRotation.Rotate0;
            switch (clusterData.Local.ScreenRotation)
            {
                case SeamlessKVM.Common.Proto.ClientInfo.Types.ScreenRotation.Landscape:
                    ret = SeamlessKVM.Common.Proto.MonitorRotation.Rotate0;
                    break;
                case SeamlessKVM.Common.Proto.ClientInfo.Types.ScreenRotation.Portrait:
                    ret = SeamlessKVM.Common.Proto.MonitorRotation.Rotate270;
                    break;
                case SeamlessKVM.Common.Proto.ClientInfo.Types.ScreenRotation.LandscapeFlipped:
                    ret = SeamlessKVM.Common.Proto.MonitorRotation.Rotate180;
                    break;
                case SeamlessKVM.Common.Proto.ClientInfo.Types.ScreenRotation.PortraitFlipped:
                    ret = SeamlessKVM.Common.Proto.MonitorRotation.Rotate90;
                    break;
                default:
                    ret = SeamlessKVM.Common.Proto.MonitorRotation.Rotate0;
                    break;
            }

            return ret;
        }
        readonly object _boundaryLock = new object();
        IBoundary _boundary = new NullBoundary();
    }
}
