/*
 * Reacts to cluster, connection and display events by bringing local input handling, cluster state
 * and the setup wizard into line with them. When the local machine becomes active, it takes over
 * mouse boundaries and the keyboard. Otherwise it clears them and, when a share-mouse service
 * connection exists, turns redirect on. Closed connections and removed clients lead to picking a
 * new active client from the join order, then cycling the wizard and pausing the network. Display
 * changes rebuild boundaries, send the local monitor window to all peers, and keep the cluster
 * setup type matched to PbpLayout.
 */
using SeamlessKVM.Common;
using SeamlessKVM.Service;
using SeamlessKVM;
using System;
using System.Collections.Generic;
using System.Net;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Threading;
using SeamlessKVM.Common.Proto;
using SeamlessKVM.Net;
using SeamlessKVM.DragDrop;
using ClusterHost;
using SeamlessKVM.Mouse.Boundary;
using Timer = System.Timers.Timer;

namespace App.Kvm
{
    internal class ClusterEventHandler
    {
        // === Dependencies ===
        private IAppController _core;
        private Cluster _cluster;
        private IRemoteConnectionManager _remoteConnectionManager;
        private RemoteCommandHandler _remoteRequestHandler;
        private KeyboardInputHandler _localKeyboardHandler;
        private BoundaryBase _localMouseHandler;
        private ISKvmSystemManager _systemManager;
        /// <summary>
        /// A null value here marks standalone mode: redirect calls are skipped and the cursor is
        /// shown or hidden directly through NativeMouse instead.
        /// </summary>
        private IShareMouseServiceConnection _shareMouseServiceConnection;

        // === Fake Purple Marker State ===
        private Timer _fakeTimer;
        /// <summary>
        /// Holds the current marker window and is replaced each time ShowPurpleFormAction runs.
        /// </summary>
        private TorritixDisplayManager24_Full _fakeSourceForm;
        private const int FakeSourceFormSize = 400;

        // === ClusterState Management State ===
        private string _strClusterState = "Wait";

        public ClusterEventHandler(IAppController core, Cluster cluster, IRemoteConnectionManager remoteConnectionManager,
                RemoteCommandHandler remoteRequestHandler, KeyboardInputHandler localKeyboardHandler, BoundaryBase localMouseHandler,
                ISKvmSystemManager systemManager, IShareMouseServiceConnection shareMouseServiceConnection)
        {
            _core = core;
            _cluster = cluster;
            _remoteConnectionManager = remoteConnectionManager;
            _remoteRequestHandler = remoteRequestHandler;
            _localKeyboardHandler = localKeyboardHandler;
            _localMouseHandler = localMouseHandler;
            _systemManager = systemManager;
            _shareMouseServiceConnection = shareMouseServiceConnection;
        }

        /// <summary>
        /// Runs the marker action synchronously through the WPF application dispatcher; when there
        /// is no current Application, the null-conditional skips the call. True hides the marker
        /// and false shows a new one.
        /// </summary>
        private void HandleClusterStateWait(bool bForceNoWaitForOrderChange)
        {
            if (bForceNoWaitForOrderChange)
            {
                System.Windows.Application.Current?.Dispatcher.Invoke(HidePurpleFormAction, DispatcherPriority.Normal);
            }
            else
            {
                System.Windows.Application.Current?.Dispatcher.Invoke(ShowPurpleFormAction, DispatcherPriority.Normal);
            }
        }
        public void OnActiveChanged(object sender, Cluster cluster)
        {
            SKvmLogger.Debug($"Active Changed clientId={SKvmLogger.BuildPrivacyText(new PrivacyValue[] { new PrivacyValue(PrivacyType.ClientID, cluster.ActiveClientId) })} term={cluster.ActiveTerm}");
            // When the local client is active, redirect is turned off first. The mouse boundary
            // handler is then initialised from the cluster and the current PbpLayout, and
            // UpdateClient is called on the keyboard handler.
            if (cluster.IsActive())
            {
                // just in case, we disable redirect here
                _shareMouseServiceConnection?.DisableRedirect();

                // new active on this client
                _localMouseHandler.Init(cluster, _systemManager.PbpLayout);
                _localKeyboardHandler.UpdateClient();

                if (_shareMouseServiceConnection == null)
                {
                    // only for standalone
                    NativeMouse.ShowMouseCursor();
                }
            }
            else
            {
                // new active on another client
                _localMouseHandler.Clear();
                // When another client is active, local mouse and keyboard state is cleared before
                // redirect is enabled.
                _localKeyboardHandler.Clear();

                _shareMouseServiceConnection?.EnableRedirect();

                if (_shareMouseServiceConnection == null)
                {
                    // only for standalone
                    NativeMouse.HideMouseCursor();
                }
            }

            // The wizard is closed whichever branch ran.
            _core.CloseWizard();
        }

        public void OnArrangementChanged(object sender, Cluster cluster)
        {
            // Client ids are logged through BuildPrivacyText with the ClientID privacy type rather
            // than as raw ids.
            System.Collections.Generic.List<string> clientIdList = cluster.GetArrangement().ConvertAll(b => SKvmLogger.BuildPrivacyText(new PrivacyValue[] { new PrivacyValue(PrivacyType.ClientID, b) }));
            SKvmLogger.Debug($"New arrangement={clientIdList}");
            // Boundaries are rebuilt only when this client is active, the same state in which
            // OnActiveChanged initialises the mouse handler.
            if (cluster.IsActive())
            {
                _localMouseHandler.UpdateArrangement(cluster, _systemManager.PbpLayout);
            }

        }

        public void OnRemoteClientRemoved(object sender, string clientId)
        {
            // After the client's connection entry is removed, the active role is re-checked, the
            // wizard is closed and reopened, and network activity is paused.
            _remoteConnectionManager.Remove(clientId);

            // if active client has leaved, select another active on the fly
            ChangeClusterActiveIfNecessary();

            _core.CloseWizard();
            _core.ShowWizard();
            _core.PauseNetwork();
        }


        /// <summary>
        /// Keeps the active role on a connected client, keeping the current term and changing only
        /// the client id. It walks GetJoinedSequence in order, skips the current active client and
        /// picks the first connected one. Example: with sequence [A, B, C], active B offline, A
        /// offline and C connected, it calls SetActive(term, C).
        /// </summary>
        private void ChangeClusterActiveIfNecessary()
        {
            if (_core.IsClientConnected(_cluster.ActiveClientId)) return;

            System.Collections.Generic.List<string> clients = _cluster.GetJoinedSequence();
            clients.Remove(_cluster.ActiveClientId);
            foreach (string newActiveClientId in clients)
            {
                if (_core.IsClientConnected(newActiveClientId))
                {
                    SKvmLogger.Debug("Change active because current active is offline, newActiveClientId=" + SKvmLogger.BuildPrivacyText(new PrivacyValue[] { new PrivacyValue(PrivacyType.ClientID, newActiveClientId) }));
                    _cluster.SetActive(_cluster.ActiveTerm, newActiveClientId);
                    return;
                }
            }

            // Fallback reached only when no other joined client is connected; the local client
            // then takes the active role.
            SKvmLogger.Debug("Something wrong, Change active local");
            _cluster.SetActive(_cluster.ActiveTerm, _core.GetLocalClient().ClientId);
        }

        public BaseClusterCommand ForwardRequest(BaseClusterCommand cmd, IPEndPoint remote, IPEndPoint local)
        {
            // Hands a peer's command, with the remote and local endpoints it arrived on, to
            // RemoteCommandHandler and returns its reply command as is.
            return _remoteRequestHandler.HandleCommand(cmd, remote, local);
        }

        public void OnConnectionClosed(IRemoteConnection conn)
        {
            // Teardown order: drop the connection, clear errors, re-pick the active client, stop
            // the client and cycle the wizard. A reconnect is queued only when IsDisconnect is
            // false and the cluster has AutoConnect set. Network is paused last in every case.
            _remoteConnectionManager.RemoveConnection(conn);

            _core.ClearErrors();

            // if active client has leaved, select another active on the fly
            ChangeClusterActiveIfNecessary();
            _core.StopClient();
            _core.CloseWizard();
            _core.ShowWizard();
            SKvmLogger.Debug($"[reconnect] Close Connection IsDissconnect={conn.IsDisconnect}");
            if (_cluster != null &&
                !conn.IsDisconnect &&
                _cluster.AutoConnect)
            {
                _remoteConnectionManager.RetryToReconnect(conn.ClientId);
            }
            _core.PauseNetwork();
        }

        public void OnClusterRefreshRequested(object sender, EventArgs e)
        {
            // A refresh removes the local client through the controller and then pauses the
            // network.
            _core.RemoveClient(_core.GetLocalClient().ClientId);
            _core.PauseNetwork();
        }

        public void OnDisplayChanged(object sender, DisplayChangedItem changedItems)
        {
            // None returns at once, so even the boundary refresh and the wizard calls are skipped.
            if (changedItems == DisplayChangedItem.None) return;

            // True only when every flag in the query is set in the changed value. Example: with
            // changed = MainSourceChanged | MonitorsChanged, the MainSourceChanged and
            // MonitorsChanged checks pass and the PipPbpModeChanged check fails.
            Func<DisplayChangedItem, DisplayChangedItem, bool> ChangedItemsIs = (querys, changed) => (querys & changed) == querys;
            SKvmLogger.Debug($"OnDisplayChanged: {changedItems}");
            _systemManager.RefreshBoundarys();
            // On source changes, the local position is recomputed from PbpWindow and the monitor
            // window response is built under the cluster lock, then sent to all peers after the
            // lock is released. A null cluster returns here, skipping every later step, including
            // the wizard calls.
            if (ChangedItemsIs(DisplayChangedItem.PipPbpSourcesChanged, changedItems) ||
                ChangedItemsIs(DisplayChangedItem.MainSourceChanged, changedItems))
            {
                BaseClusterCommand info = null;
                lock (SyncLocks.CLUSTER)
                {
                    if (_cluster == null) return;
                    _cluster.UpdateSingleDisplayLocalClientPosition(_systemManager.PbpWindow);
                    LocalClient local = _cluster.Local;
                    info = CommandFactory.CreateGetMonitorWindowResponse(0, _cluster.ClusterId, local.ClientId, local.MonitorWindow);
                }
                _remoteConnectionManager.SendAll(info);
                _core.ClearErrors();
                _core.StopClient();
            }

            // In a single-display setup with PbpLayout 0, a main source change also resets the
            // connection.
            if (_cluster?.Setup == SetupType.SingleDisplay && _systemManager.PbpLayout == 0 &&
                ChangedItemsIs(DisplayChangedItem.MainSourceChanged, changedItems))
            {
                _core.ResetConnection();
            }

            // Keeps Setup in line with PbpLayout: layout 0 turns Pbp into SingleDisplay and resets
            // the connection, while a nonzero layout turns SingleDisplay into Pbp without a reset.
            // MultipleDisplays is left as it is.
            if (ChangedItemsIs(DisplayChangedItem.PipPbpModeChanged, changedItems))
            {
                if (_systemManager.PbpLayout == 0)
                {
                    if (_cluster?.Setup == SetupType.Pbp)
                    {
                        _cluster.Setup = SetupType.SingleDisplay;
                        _core.ResetConnection();
                    }
                }
                else
                {
                    if (_cluster?.Setup == SetupType.SingleDisplay)
                        _cluster.Setup = SetupType.Pbp;
                }
            }

            // Monitor changes save settings before clearing errors and stopping the client.
            if (ChangedItemsIs(DisplayChangedItem.MonitorsChanged, changedItems))
            {
                _core.SaveSettings();
                _core.ClearErrors();
                _core.StopClient();
            }

            // Runs for every change other than None that reaches this point, after the branches
            // above.
            _core.ShowWizard();
            _core.CloseWizard();
        }

        public void OnUpdateAllPositions(object sender, EventArgs e)
        {
            // Works like the source-change path of OnDisplayChanged, but runs unconditionally and
            // keeps going even when the cluster is null.
            _systemManager.RefreshBoundarys();
            BaseClusterCommand info = null;
            lock (SyncLocks.CLUSTER)
            {
                if (_cluster != null)
                {
                    _cluster.UpdateSingleDisplayLocalClientPosition(_systemManager.PbpWindow);
                    LocalClient local = _cluster.Local;
                    info = CommandFactory.CreateGetMonitorWindowResponse(0, _cluster.ClusterId, local.ClientId, local.MonitorWindow);
                }
            }
            // The response is sent only if one was built, that is, when the cluster existed inside
            // the lock.
            if (info?.GetMonitorWindowResponse != null)
            {
                SKvmLogger.Debug($"OnUpdateAll send my position: {info.GetMonitorWindowResponse} to others");
                _remoteConnectionManager.SendAll(info);
            }

            // Applies the same Setup and PbpLayout matching as OnDisplayChanged, but under the
            // cluster lock and without resetting the connection; the layout is logged in hex.
            lock (SyncLocks.CLUSTER)
            {
                SKvmLogger.Debug($"PBP_MODE=0x{_systemManager.PbpLayout:X}, _cluster.Setup={_cluster?.Setup}");
                if (_systemManager.PbpLayout == 0)
                {
                    if (_cluster != null &&
                        _cluster.Setup == SetupType.Pbp)
                        _cluster.Setup = SetupType.SingleDisplay;
                }
                else
                {
                    if (_cluster != null &&
                        _cluster.Setup == SetupType.SingleDisplay)
                        _cluster.Setup = SetupType.Pbp;
                }
            }

            _core.ShowWizard();
            _core.CloseWizard();

        }
        public void OnRemoteStatusChanged(object sender, string clientId)
        {
            // Any status change of a remote client only pauses the network.
            _core.PauseNetwork();
        }

        public void OnRemoteDisconnected(object sender, string clientId)
        {
        }

        // === FAKE PURPLE MARKER LOGIC ===
        private void HidePurpleFormAction()
        {
            // Closes the marker only when one exists and is visible; the field keeps its reference
            // after Close.
            if (_fakeSourceForm != null && _fakeSourceForm.Visible)
            {
                _fakeSourceForm.Close();
            }
        }

        private void ShowPurpleFormAction()
        {
            // Replaces any visible marker with a new 2x2 topmost form centred on the cursor; the
            // Top = 0 in the initializer is overwritten when Location is set. Example: a cursor at
            // (500, 300) gives left = 500 - 1 = 499 and top = 299.
            if (_fakeSourceForm != null && _fakeSourceForm.Visible)
            {
                _fakeSourceForm.Close();
            }

            var pos = NativeMouse.GetCursorPosition();
            int formW = 2;
            int formH = 2;
            _fakeSourceForm = new TorritixDisplayManager24_Full
            {
                TopMost = true,
                Width = formW,
                Height = formH,
                Top = 0,
            };
            int left = pos.x - (formW / 2);
            int top = pos.y - (formH / 2);
            _fakeSourceForm.Location = new System.Drawing.Point(left, top);
            _fakeSourceForm.Show();
        }
    }
}
