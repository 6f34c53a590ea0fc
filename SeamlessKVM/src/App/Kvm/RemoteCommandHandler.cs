/*
 * Turns cluster commands from remote peers into local actions and builds the reply for each, if
 * one is sent. HandleCommand holds SyncLocks.PROCESS_CMD, switches on the command type and passes
 * the payload to one private handler. Each handler returns either a reply command or null, and
 * null means nothing is sent back. Handlers change shared cluster state through IAppController and
 * Cluster. They inject keyboard and mouse input either directly or through the service connection,
 * and they pass clipboard, drag, download, SSH, hotkey and display-layout requests to their
 * helpers. Any exception that reaches HandleCommand is logged and gives a null reply.
 */
using ShareMouseUtility.KVM;
using SeamlessKVM;
using SeamlessKVM.Common;
using SeamlessKVM.Common.Proto;
using SeamlessKVM.Net;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text;
using Google.Protobuf;
using static SeamlessKVM.Common.Proto.BaseClusterCommand.Types;
using static SeamlessKVM.Common.Proto.CommandSetActive.Types;
using SeamlessKVM.Service;
using SeamlessKVM.DragDrop;
using SeamlessKVM.Clipboard;
using System.Threading.Tasks;
using System.Windows.Forms;
using SeamlessKVM.Utils;
using ClusterHost;
using AuthHandlers;
using Type = SeamlessKVM.Common.Proto.BaseClusterCommand.Types.Type;

namespace App.Kvm
{
    internal class RemoteCommandHandler
    {
        private IAppController _core;
        private Cluster _cluster;
        private IRemoteConnectionManager _remoteConnectionManager;
        /// <summary>
        /// Translates the key codes carried in keyboard commands into Windows Keys values, and both
        /// keyboard paths share it.
        /// </summary>
        private readonly KeyMapper _keyMapper = new KeyMapper();
        private readonly FakeDragIndicator _dragHandler;
        private readonly SeamlessKVM.FileTransfer.IDownloadManager _downloadManager;
        private readonly SeamlessKVM.FileTransfer.IDownloadServer _downloadServer;
        private readonly SecurityControllerBase _securityManager;
        /// <summary>
        /// When this is non-null, keyboard and mouse commands are forwarded through it instead of
        /// being injected directly, and it is also passed to every CursorPositioner call.
        /// </summary>
        private readonly IShareMouseServiceConnection _shareMouseServiceConnection;
        private readonly ISKvmSystemManager _systemManager;
        /// <summary>
        /// Only stores the dependencies; nothing is validated here. A null
        /// shareMouseServiceConnection is allowed and selects the direct-injection input paths in
        /// HandleCommand.
        /// </summary>
        public RemoteCommandHandler(IAppController core, Cluster cluster, IRemoteConnectionManager remoteConnectionManager,
            FakeDragIndicator dragHandler,
            SeamlessKVM.FileTransfer.IDownloadManager downloadManager,
            SeamlessKVM.FileTransfer.IDownloadServer downloadServer,
            SecurityControllerBase securityManager,
            IShareMouseServiceConnection shareMouseServiceConnection,
            ISKvmSystemManager systemManager)
        {
            _core = core;
            _cluster = cluster;
            _remoteConnectionManager = remoteConnectionManager;
            _dragHandler = dragHandler;
            _downloadManager = downloadManager;
            _downloadServer = downloadServer;
            _securityManager = securityManager;
            _shareMouseServiceConnection = shareMouseServiceConnection;
            _systemManager = systemManager;
        }

        public BaseClusterCommand HandleCommand(BaseClusterCommand cmd, IPEndPoint localEndPoint, IPEndPoint? remoteEndPoint)
        {
            // Every incoming command takes this one lock, so handlers never run at the same time.
            // Work they start with Task.Run runs on another thread and is not covered by it.
            lock (SyncLocks.PROCESS_CMD)
            {
                try
                {
                    // Each case returns the handler's reply, or null when the command is one-way.
                    // For example, Alive gets a success reply carrying cmd.Id, while Mouse gets
                    // nothing.
                    switch (cmd.Type)
                    {
                        case Type.SyncData:
                            return HandleSyncData(cmd.Id, cmd.SyncData);
                        case Type.SyncState:
                            return HandleSyncState(cmd.Id, cmd.SyncState);
                        case Type.SyncFull:
                            return HandleSyncFull(cmd.Id, cmd.SyncFull);
                        case Type.SetActive:
                            return HandleSetActive(cmd.SetActive);
                        case Type.Keyboard:
                            // The presence of the service connection decides the input path. With
                            // it, the keystroke is forwarded through the connection; without it,
                            // the keystroke is injected locally with KeyboardInjector.
                            if (_shareMouseServiceConnection != null)
                                HandleKeyboard_(cmd.Keyboard);
                            else
                                HandleKeyboard(cmd.Keyboard);
                            return null!;
                        case Type.Mouse:
                            // Same choice as for the keyboard: forward through the service
                            // connection when one exists, otherwise drive the local cursor with
                            // NativeMouse.
                            if (_shareMouseServiceConnection != null)
                                HandleMouse_(cmd.Mouse);
                            else
                                HandleMouse(cmd.Mouse);
                            return null!;
                        case Type.StartDrag:
                            HandleStartDrag(cmd.StartDrag);
                            return null;
                        case Type.Download:
                            return HandleDownload(cmd.Id, cmd.Download);
                        case Type.SyncClipboard:
                            HandleSyncClipboard(cmd.SyncClipboard);
                            return null;
                        case Type.Disconnect:
                            return HandleDisconnect(cmd.Id, cmd.Disconnect);
                        case Type.Leave:
                            return HandleLeave(cmd.Id, cmd.Leave);
                        case Type.Alive:
                            return HandleAlive(cmd.Id);
                        case Type.Identify:
                            return HandleIdentify(cmd.Id);
                        case Type.NotifyError:
                            return HandleNotifyError(cmd.NotifyError.Error);
                        case Type.SshCopyId:
                            return HandleSshCopyId(cmd.Id, cmd.SshCopyId);
                        case Type.GetMonitorWindow:
                            return HandleGetMonitorWindow(cmd.Id);
                        case Type.SshKeyScan:
                            return HandleSshKeyScan(cmd.Id, cmd.SshKeyScan);
                        case Type.GetMonitorWindowResponse:
                            HandleGetMonitorWindowResponse(cmd.GetMonitorWindowResponse);
                            return null!;
                        case Type.UpdatePbpPositions:
                            HandleUpdatePbpPositions(cmd.UpdatePbpPositions);
                            return null!;
                        case Type.UpdatePbpMode:
                            HandleUpdatePbpMode(cmd.UpdatePbpMode);
                            return null!;
                        case Type.SyncHotkey:
                            HandleSyncHotkey(cmd.SyncHotkey);
                            return null!;
                        case Type.Notify:
                            HandleNotify(cmd.Notify);
                            return null!;
                        // Any type not listed above is logged and answered with a BadProtocol
                        // error that echoes cmd.Id, so the sender can match the error to its
                        // request.
                        default:
                            SKvmLogger.Debug($"Ignore command type={cmd.Type}");
                            return HandleBadProtocol(cmd.Id);
                    }
                }
                catch (Exception e)
                {
                    SKvmLogger.Error(e, "Remote request handle error");
                }
            }
            return null;
        }

        private BaseClusterCommand HandleAlive(ulong id)
        {
            // A liveness probe that only confirms receipt with a success reply for the same id.
            return CommandFactory.CreateSuccess(id);
        }

        private BaseClusterCommand HandleIdentify(ulong id)
        {
            // Brings the main window forward before confirming, so the remote side can see which
            // machine it has reached.
            _core.ShowMainWindow();
            return CommandFactory.CreateSuccess(id);
        }

        private BaseClusterCommand HandleNotifyError(ErrorType error)
        {
            // Hands the error to the controller and sends no reply.
            _core.ReportError(error);
            return null!;
        }

        private BaseClusterCommand HandleSyncFull(ulong id, CommandSyncFull syncCmd)
        {
            SKvmLogger.Debug("HandleSyncFull: " + syncCmd.GetDisplayString());
            // Applies state and data together from one command. The later SyncState and SyncData
            // handlers each apply only one of the two.
            _core.ApplyClusterState(syncCmd.ClusterState, syncCmd.ClusterData);
            _core.CloseWizard();
            // The status event is raised only when the controller is a ClusterController; any
            // other IAppController gets the update without the event.
            if (this._core is ClusterController am)
                am.RaiseClusterStatusUpdated();
            return null!;
        }

        private BaseClusterCommand HandleSyncState(ulong id, CommandSyncState syncCmd)
        {
            SKvmLogger.Debug("HandleSyncState: " + syncCmd.GetDisplayString());
            _core.SetClusterState(syncCmd.ClusterState);
            // Unlike the full and data syncs, a state sync also clears any errors the controller
            // is showing.
            _core.ClearErrors();
            _core.CloseWizard();
            if (this._core is ClusterController am)
                am.RaiseClusterStatusUpdated();
            return null!;
        }

        private BaseClusterCommand HandleSyncData(ulong id, CommandSyncData syncCmd)
        {
            SKvmLogger.Debug("HandleSyncData: " + syncCmd.GetDisplayString());
            // Replaces only the cluster data and leaves the cluster state as it was.
            _core.SetClusterData(syncCmd.ClusterData);
            _core.CloseWizard();
            if (this._core is ClusterController am)
                am.RaiseClusterStatusUpdated();
            return null!;
        }

        private BaseClusterCommand HandleBadProtocol(ulong id)
        {
            // Both message arguments are empty strings, so only the error type and the echoed id
            // carry information.
            return CommandFactory.CreateErrorWithMessage(id, ErrorType.BadProtocol, "", "");
        }

        private BaseClusterCommand HandleSetActive(CommandSetActive setActive)
        {
            // These three ids are copied while the cluster lock is held, so the hotkey check below
            // compares the values from before SetActive changed the active client.
            string localClientId = string.Empty;
            string previousActiveClientId = string.Empty;
            string toClientId = string.Empty;
            lock (SyncLocks.CLUSTER)
            {
                // Terms order the activation requests. A command with a lower term than the
                // current one is dropped. An equal term is still accepted. For example, with
                // ActiveTerm 5, a term of 4 is ignored and a term of 5 goes through.
                if (setActive.Term < _cluster.ActiveTerm)
                {
                    SKvmLogger.Debug($"Received set active term is older, ignored. cmdTerm={setActive.Term}");
                    return null!;
                }
                localClientId = _cluster.Local.ClientId;
                previousActiveClientId = _cluster.ActiveClientId;
                toClientId = setActive.ToClientId;
                // The cursor is placed on the newly active screen according to the display setup.
                // The start percentages from the command say where on the screen it lands. A setup
                // not covered by these branches leaves the cursor where it is.
                if (_cluster.Setup == SetupType.Pbp)
                {
                    // In a Pbp setup, an online cluster uses the multi-monitor placement with the
                    // system model name; otherwise the single-monitor placement is used.
                    if(_core.IsClusterOnline())
                    {
                        SKvmLogger.Debug("IsHybridpbp");
                        CursorPositioner.MoveToStartPositionMultipleMonitors(setActive.StartPercentX, setActive.StartPercentY, _shareMouseServiceConnection, true, _systemManager.ModelName);
                    }
                    else
                    {
                        CursorPositioner.MoveToStartPositionSingleMonitor(setActive.StartPercentX, setActive.StartPercentY, _shareMouseServiceConnection);
                    }
                }
                else if (_cluster.Setup == SetupType.MultipleDisplays)
                {
                    CursorPositioner.MoveToStartPositionMultipleMonitorsWithStartPercentX(setActive.StartPercentX, setActive.StartPercentY, _shareMouseServiceConnection);
                }
                else if (_cluster.Setup == SetupType.SingleDisplay)
                {
                    // A change of source centres the cursor, using the authentication key from the
                    // controller. Any other reason places the cursor at the start percentages
                    // instead.
                    if (setActive.Reason == ActiveReason.ChangeSource)
                        CursorPositioner.MoveToCenterPositionSingleDisplay(_core.GetAuthenticationKey(), _shareMouseServiceConnection);
                    else
                        CursorPositioner.MoveToStartPositionSingleDisplayWithStartPercentX(setActive.StartPercentX, setActive.StartPercentY, _shareMouseServiceConnection);
                }

                // Once the guard above has passed, this is always setActive.Term. The stored term
                // is then one above it, so a command with term 5 leaves ActiveTerm at 6. A replay
                // of that command is then older than ActiveTerm and is ignored.
                ulong term = setActive.Term > _cluster.ActiveTerm ? setActive.Term : _cluster.ActiveTerm;
                _cluster.SetActive(term + 1, setActive.ToClientId);
            }
            _core.CloseWizard();

            // Only a hotkey switch that moves activity away from this machine makes the controller
            // forget the target client. All three ids must be non-empty. For example, local A was
            // active and the hotkey moves activity to B, so B is forgotten. A switch from C to B,
            // or from A back to A, does nothing.
            if (setActive.Reason == ActiveReason.Hotkey)
            {
                if (!string.IsNullOrEmpty(localClientId) &&
                    !string.IsNullOrEmpty(previousActiveClientId) &&
                    !string.IsNullOrEmpty(toClientId))
                {
                    if (localClientId == previousActiveClientId && localClientId != toClientId)
                    {
                        _core.ForgetClient(toClientId);
                    }
                }
            }
            return null!;
        }

        void HandleKeyboard(CommandKeyboard keyboardCmd)
        {
            // Input is dropped unless the cluster reports itself active, so keystrokes arriving
            // while the cluster is inactive are never injected.
            if (_cluster.IsActive() == false)
                return;
            // A code with no mapping gives Keys.None, which is only logged. Sub-types other than
            // Keydown and Keyup are ignored without a message.
            var winKey = _keyMapper.ToWinKey(keyboardCmd.VkCode);
            if (winKey == Keys.None)
            {
                SKvmLogger.Error($"Failed to map kvm key to win key kvmKey={keyboardCmd.VkCode}");
            }
            else if (keyboardCmd.Type == CommandKeyboard.Types.SubType.Keydown)
            {
                // Convert.ToByte throws OverflowException for a Keys value above 255.
                // HandleCommand's catch then logs the exception.
                KeyboardInjector.KeyDown(Convert.ToByte(winKey));
            }
            else if (keyboardCmd.Type == CommandKeyboard.Types.SubType.Keyup)
            {
                KeyboardInjector.KeyUp(Convert.ToByte(winKey));
            }
        }
        /// <summary>
        /// The service-connection version of HandleKeyboard. The mapping and the failure check are
        /// the same, but the whole command is forwarded with the mapped key, so every sub-type is
        /// passed on.
        /// </summary>
        void HandleKeyboard_(CommandKeyboard keyboardCmd)
        {
            if (_cluster.IsActive() == false)
                return;
            var winKey = _keyMapper.ToWinKey(keyboardCmd.VkCode);
            if (winKey == Keys.None)
            {
                SKvmLogger.Error($"Failed to map kvm key to win key kvmKey={keyboardCmd.VkCode}");
                return;
            }
            _shareMouseServiceConnection.Send(keyboardCmd, winKey);
        }

        void HandleMouse(CommandMouse mouseCmd)
        {
            if (_cluster.IsActive() == false)
                return;
            // Move is relative, by Dx and Dy. Each button press reads the current cursor position
            // just before pressing, so the click lands where earlier Move commands left the
            // cursor. Sub-types not listed here do nothing.
            switch (mouseCmd.Type)
            {
                case CommandMouse.Types.SubType.Move:
                    NativeMouse.MoveBy(mouseCmd.Dx, mouseCmd.Dy);
                    break;
                case CommandMouse.Types.SubType.LeftDown:
                    NativePoint leftDownPosition = NativeMouse.GetCursorPosition();
                    NativeMouse.LeftDown(leftDownPosition.x, leftDownPosition.y);
                    break;
                case CommandMouse.Types.SubType.LeftUp:
                    NativeMouse.LeftUp();
                    break;
                case CommandMouse.Types.SubType.RightDown:
                    NativePoint rightDownPosition = NativeMouse.GetCursorPosition();
                    NativeMouse.RightDown(rightDownPosition.x, rightDownPosition.y);
                    break;
                case CommandMouse.Types.SubType.RightUp:
                    NativeMouse.RightUp();
                    break;
                case CommandMouse.Types.SubType.MiddleDown:
                    NativePoint middleDownPosition = NativeMouse.GetCursorPosition();
                    NativeMouse.MiddleDown(middleDownPosition.x, middleDownPosition.y);
                    break;
                case CommandMouse.Types.SubType.MiddleUp:
                    NativeMouse.MiddleUp();
                    break;
                case CommandMouse.Types.SubType.Wheel:
                    NativeMouse.MoveWheel(mouseCmd.Delta);
                    break;
            }
        }

        /// <summary>
        /// The service-connection version of HandleMouse forwards every mouse sub-type unchanged.
        /// Before each one it asks the system manager to stop the screen saver, so mouse activity
        /// arriving over the cluster wakes the screen.
        /// </summary>
        void HandleMouse_(CommandMouse mouseCmd)
        {
            if (_cluster.IsActive() == false)
                return;
            _systemManager.StopScreenSaver();
            _shareMouseServiceConnection.Send(mouseCmd);
        }

        private BaseClusterCommand HandleDisconnect(ulong id, CommandDisconnect disconnectCmd)
        {
            SKvmLogger.Info("Notified Disconnect " + SKvmLogger.BuildPrivacyText(new PrivacyValue[] { new PrivacyValue(PrivacyType.ClientID, disconnectCmd.DisconnectClientId) })
                            + " from " + SKvmLogger.BuildPrivacyText(new PrivacyValue[] { new PrivacyValue(PrivacyType.ClientID, disconnectCmd.SourceClientId) }));
            // Three cases, all answered with success. In the first, this machine is the one being
            // disconnected: retries are cancelled and all remote connections are removed. In the
            // second, the sender announces its own disconnect. In the third, a third party reports
            // the disconnect. In the last two cases the client is removed locally.
            if (_cluster.isLocalClient(disconnectCmd.DisconnectClientId, null))
            {
                SKvmLogger.Verbose($"Disconnect client is me, response then do disconnect");
                // Retries are cancelled before the connections are removed. The success reply is
                // still returned to the caller after this.
                _remoteConnectionManager.cancelretry();
                _remoteConnectionManager.RemoveAll();
                return CommandFactory.CreateSuccess(id);
            }
            else if (disconnectCmd.SourceClientId == disconnectCmd.DisconnectClientId)
            {
                _core.RemoveClient(disconnectCmd.DisconnectClientId);
                return CommandFactory.CreateSuccess(id);
            }
            else
            {
                // The result of this call is not used. The client is removed either way.
                _core.IsClientOnline(disconnectCmd.DisconnectClientId);
                _core.RemoveClient(disconnectCmd.DisconnectClientId);
                return CommandFactory.CreateSuccess(id);
            }
        }

        private BaseClusterCommand HandleLeave(ulong id, CommandLeave leaveCmd)
        {
            SKvmLogger.Info("Notified Leave " + SKvmLogger.BuildPrivacyText(new PrivacyValue[] { new PrivacyValue(PrivacyType.ClientID, leaveCmd.LeaveClientId) }));
            // The client that is leaving is disconnected from the local side, and no
            // acknowledgement is sent.
            _core.DisconnectClient(leaveCmd.LeaveClientId!);
            return null!;
        }

        private void HandleStartDrag(CommandStartDrag? cmd)
        {
            // DragData.From may return null. In that case no fake drag is started and the command
            // is dropped without a log message.
            var data = DragData.From(cmd!);
            if (data != null)
            {
                SKvmLogger.Debug("Start fake drag");
                _dragHandler.StartFakeDrag(data);
            }
        }

        private BaseClusterCommand HandleDownload(ulong id, CommandDownload copy)
        {
            // If there is no download server, the null-conditional gives null and no reply is
            // sent. Otherwise the server builds the reply for the requested file and destination
            // client.
            return _downloadServer?.GetResponse(id, copy.DestClientId, copy.SourceFilePath)!;
        }

        private void HandleSyncClipboard(CommandSyncClipboard cmd)
        {
            SKvmLogger.Debug("Sync clipboard");
            SKvmLogger.Debug($"CommandSyncClipboard.Content size={cmd.Content.CalculateSize()}");
            SeamlessKVM.Clipboard.ClipboardData clip = null;
            // The parse and the clipboard write are wrapped separately so each logs its own
            // message. A parse exception leaves clip null, so the "Unsupported" message is logged
            // as well.
            try
            {
                clip = SeamlessKVM.Clipboard.ClipboardData.From(cmd);
            }
            catch (Exception e)
            {
                SKvmLogger.Error(e, "Sync clipboard failed");
            }
            if (clip == null)
            {
                SKvmLogger.Error("Unsupported update clipboard cmd");
            }
            else
            {
                try
                {
                    // The parsed data is written into the Windows clipboard through the shared
                    // WindowsClipboard instance.
                    clip.ToClipboard(WindowsClipboard.Instance);
                }
                catch (Exception e)
                {
                    SKvmLogger.Error(e, "Update clipboard failed");
                }
            }
        }

        private BaseClusterCommand HandleSshCopyId(ulong id, CommandSshCopyId cmd)
        {
            // The response is always built first. It is then either returned as the direct reply
            // or handed to the relay.
            var response = _securityManager.CreateClusterCommand(id, cmd.SourceIdentities);
            // With a relay request, the response is sent to the source client from a thread-pool
            // task. The handler returns null at once, without waiting for that send. An exception
            // inside the task does not reach HandleCommand's catch.
            if (cmd.RequestRelay)
            {
                Task.Run(() =>
                {
                    _securityManager.SendClusterCommand(cmd.SourceClientId, cmd.SourceIdentities, response);
                });
                return null!;
            }
            return response;
        }

        private BaseClusterCommand HandleGetMonitorWindow(ulong id)
        {
            SKvmLogger.Debug("HandleGetMonitorWindow");
            // Update is called before the local client's MonitorWindow is read, so the reply
            // carries whatever value that call leaves behind.
            _systemManager.Update();
            var local = _cluster.Local;
            var response = CommandFactory.CreateGetMonitorWindowResponse(id, _cluster.ClusterId, local.ClientId, local.MonitorWindow);
            SKvmLogger.Debug($"local.MonitorWindow={local.MonitorWindow}");
            return response;
        }

        private BaseClusterCommand HandleSshKeyScan(ulong id, CommandSshKeyScan cmd)
        {
            // The security manager builds the whole reply for a key-scan request.
            return _securityManager.CreateSshKeyScanCommand(id, cmd);
        }

        private void HandleGetMonitorWindowResponse(CommandGetMonitorWindowResponse rsp)
        {
            // The log shows -1 as the position when the response carries none.
            SKvmLogger.Debug($"HandleGetMonitorWindowResponse: cluster={SKvmLogger.BuildPrivacyText(new PrivacyValue[] { new PrivacyValue(PrivacyType.ClusterID, rsp.ClusterId) })}, client={SKvmLogger.BuildPrivacyText(new PrivacyValue[] { new PrivacyValue(PrivacyType.ClientID, rsp.ClientId) })}, position={(rsp.Positions.Count > 0 ? rsp.Positions[0] : -1)}");
            var cluster = _core.GetCluster();
            // A response for a different cluster id is ignored. Only the first position in the
            // list is stored for the responding client.
            if (rsp.ClusterId != cluster.ClusterId)
                return;
            if (rsp.Positions.Count > 0)
                cluster.UpdateSingleDisplayClientPosition(rsp.ClientId, rsp.Positions[0]);
            // The wizard is shown and then closed straight after the position update.
            _core.ShowWizard();
            _core.CloseWizard();
        }


        private void HandleUpdatePbpPositions(CommandUpdatePbpPositions rsp)
        {
            SKvmLogger.Debug($"HandleUpdatePbpPositions: cluster={SKvmLogger.BuildPrivacyText(new PrivacyValue[] { new PrivacyValue(PrivacyType.ClusterID, rsp.ClusterId) })}, inputSources={rsp.InputSources}");
            var cluster = _core.GetCluster();
            // Positions are applied only for the local cluster id. The same input-source list goes
            // to the cluster model and to the system manager, each as its own array copy.
            if (rsp.ClusterId != cluster.ClusterId)
                return;
            cluster.SetSingleDisplayPositions(rsp.InputSources.ToArray());
            _systemManager.PipPbpSourcesIsChanged(rsp.InputSources.ToArray());
        }

        private void HandleUpdatePbpMode(CommandUpdatePbpMode rsp)
        {
            SKvmLogger.Debug($"HandleUpdatePbpMode: cluster={SKvmLogger.BuildPrivacyText(new PrivacyValue[] { new PrivacyValue(PrivacyType.ClusterID, rsp.ClusterId) })}, PbpMode=0x{rsp.PbpMode:X}");
            var cluster = _core.GetCluster();
            // The new mode value is passed on only when the cluster id matches. The log prints it
            // in hexadecimal.
            if (rsp.ClusterId != cluster.ClusterId)
                return;
            _systemManager.PipPbpModeIsChanged(rsp.PbpMode);
        }

        private void HandleSyncHotkey(CommandSyncHotkey cmd)
        {
            SKvmLogger.Debug($"HandleSyncHotkey: cluster={SKvmLogger.BuildPrivacyText(new PrivacyValue[] { new PrivacyValue(PrivacyType.ClusterID, cmd.ClusterId) })}, new hotkeys=[{string.Join(", ", cmd.Hotkeys.Select(h => h.GetDisplayString()))}]");
            var cluster = _core.GetCluster();
            // Hotkeys from another cluster are ignored before any work is done.
            if (cmd.ClusterId != cluster.ClusterId)
                return;

            StringBuilder sb = new StringBuilder();
            sb.Append("HandleSyncHotkey: current hotkeys=");
            sb.Append(string.Join(", ", cluster!.Hotkeys.Values.Select(h => h.GetDisplayString())));
            SKvmLogger.Debug(sb.ToString());

            // Null entries and entries that HotkeyFormatUtils rejects are skipped. Clones of the
            // usable ones are collected.
            List<HotkeyInfo> usableHotkeys = new List<HotkeyInfo>();
            if (cmd?.Hotkeys != null)
            {
                foreach (var hk in cmd.Hotkeys)
                {
                    if (hk == null)
                        continue;
                    else if (HotkeyFormatUtils.IsUsableHotkey(hk))
                    {
                        usableHotkeys.Add(hk.Clone());
                    }
                }
            }

            // When no usable hotkeys arrive and this machine stores at least one, recent clusters
            // are cleared on a background task. When some usable hotkeys arrive, they are passed
            // to UnregisterHotkeys. If there are fewer of them than are stored locally, recent
            // clusters are also cleared. For example, with 3 stored and 2 usable received, both
            // steps run.
            if (usableHotkeys == null || !(usableHotkeys.Count > 0))
            {
                if (cluster.Hotkeys.Count > 0)
                {
                    Task.Run(() => _core.ClearRecentClusters());
                }
            }
            else
            {
                _core.UnregisterHotkeys(usableHotkeys);
                // 可用热键的数量小于当前PC存储的热键数量
                if (usableHotkeys.Count < cluster.Hotkeys.Count)
                    Task.Run(() => _core.ClearRecentClusters());
            }
        }

        private void HandleNotify(CommandNotify cmd)
        {
            try
            {
                SKvmLogger.Debug($"HandleNotify: cluster={SKvmLogger.BuildPrivacyText(new PrivacyValue[] { new PrivacyValue(PrivacyType.ClusterID, cmd.ClusterId) })}, notificationKey={cmd.NotificationKey}, clientId={cmd.SourceClientId}, extraInfo={cmd.ExtraInfo}");
                // Only the "other_client_show_pin" key leads to any action. Any other notification
                // key is just logged.
                if (cmd.NotificationKey == "other_client_show_pin")
                {
                    var cluster = _core.GetCluster();
                    // The notification is acted on only for the local cluster and only when the
                    // controller is a ClusterController. The notification key is passed to that
                    // controller's disconnect handling.
                    if (cmd.ClusterId != cluster.ClusterId)
                        return;
                    RemoteClient remote = cluster.GetRemote(cmd.SourceClientId)!;
                    string remoteName = remote?.ClientName ?? string.Empty;
                    if (_core is ClusterController client)
                    {
                        client.HandleRemoteDisconnect(cmd.NotificationKey);
                    }
                }
            }
            catch (Exception)
            {
                SKvmLogger.Debug("HandleNotify: error");
            }
        }
    }
}
