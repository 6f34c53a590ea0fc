/*
 * Builds outgoing cluster protocol messages as BaseClusterCommand envelopes. Each public Create
 * method calls one of the two NewCommand overloads. The overload stamps the command type and a
 * fresh id from a static counter, and the Create method then attaches the one payload message that
 * matches that type. Replies to a received command (Success, Error and the Response types) take
 * the request's id as correlationId, so the peer can pair the reply with its request. Commands
 * that start an exchange get correlation id 0. The only shared state is the id counter, which a
 * lock guards, so the methods need no call order.
 */
using SeamlessKVM.Common.Proto;
using System.Collections.Generic;
using System.Linq;

namespace ClusterHost
{
    internal class CommandFactory
    {
        /// <summary>
        /// Protocol version pair as major and minor numbers. CreateHello and CreateHelloResponse
        /// take the version as parameters and do not read these fields themselves.
        /// </summary>
        public static readonly uint PROTOCOL_MAJOR_VERSION = 5;
        public static readonly uint PROTOCOL_MINOR_VERSION = 1;

        /// <summary>
        /// Holds the last id handed out, not the next one. It is shared by every command built in
        /// the process and must only be touched under _idLock.
        /// </summary>
        static ulong _nextCommandId = 1;
        /// <summary>
        /// Private lock object for the counter, so concurrent callers never read the same value
        /// between the increment and the return.
        /// </summary>
        static object _idLock = new object();

        /// <summary>
        /// Returns a process-wide unique, non-zero id. The counter is incremented before it is
        /// read, so the first call returns 2, not 1.
        /// </summary>
        private static ulong NextCommandId()
        {
            lock (_idLock)
            {
                ++_nextCommandId;
                // Keeps 0 free, because 0 means "no correlation". At ulong.MaxValue the increment
                // wraps to 0 in the default unchecked context, and the counter restarts at 1.
                if (_nextCommandId == 0)
                    _nextCommandId = 1;
                return _nextCommandId;
            }
        }
        /// <summary>
        /// Used for commands that begin an exchange. The caller must still set the payload that
        /// matches type, because this overload only fills the envelope.
        /// </summary>
        private static BaseClusterCommand NewCommand(BaseClusterCommand.Types.Type type)
        {
            BaseClusterCommand command = new BaseClusterCommand();
            command.Type = type;
            command.Id = NextCommandId();
            command.CorrelationId = 0; // 0 indicate N/A
            return command;
        }
        /// <summary>
        /// Used for replies. Pass the Id of the command being answered; passing 0 makes the reply
        /// look uncorrelated.
        /// </summary>
        private static BaseClusterCommand NewCommand(BaseClusterCommand.Types.Type type, ulong correlationId)
        {
            BaseClusterCommand command = new BaseClusterCommand();
            command.Type = type;
            command.Id = NextCommandId();
            command.CorrelationId = correlationId;
            return command;
        }
        /// <summary>
        /// The payload is an empty CommandSuccess. The Success type and the correlation id alone
        /// tell the requester that its command worked.
        /// </summary>
        public static BaseClusterCommand CreateSuccess(ulong correlationId)
        {
            BaseClusterCommand command = NewCommand(BaseClusterCommand.Types.Type.Success, correlationId);
            command.Success = new CommandSuccess();
            return command;
        }
        /// <summary>
        /// Reports only an error code. Use CreateErrorWithMessage when the peer also needs text or
        /// the active client's address.
        /// </summary>
        public static BaseClusterCommand CreateError(ulong correlationId, ErrorType error)
        {
            BaseClusterCommand command = NewCommand(BaseClusterCommand.Types.Type.Error, correlationId);
            command.Error = new CommandError { Error = error };
            return command;
        }
        /// <summary>
        /// Protobuf string fields reject null, so errorMessage and activeIpAddress must be
        /// non-null; pass string.Empty when there is nothing to say.
        /// </summary>
        public static BaseClusterCommand CreateErrorWithMessage(ulong correlationId, ErrorType error, string errorMessage, string activeIpAddress)
        {
            BaseClusterCommand command = NewCommand(BaseClusterCommand.Types.Type.Error, correlationId);
            command.Error = new CommandError { Error = error, Message = errorMessage, ActiveIpAddress = activeIpAddress };
            return command;
        }
        /// <summary>
        /// Opens a connection handshake with correlation id 0. The peer answers with
        /// CreateHelloResponse, echoing this command's Id. The resume id and timestamp let the
        /// sender name a cluster it was in before.
        /// </summary>
        public static BaseClusterCommand CreateHello(string clientId, uint protocolMajorVersion, uint protocolMinorVersion, string resumeClusterId, long resumeClusterTimestamp)
        {
            BaseClusterCommand command = NewCommand(BaseClusterCommand.Types.Type.Hello);
            command.Hello = new CommandHello
            {
                ClientId = clientId,
                ProtocolMajorVersion = protocolMajorVersion,
                ProtocolMinorVersion = protocolMinorVersion,
                ResumeClusterId = resumeClusterId,
                ResumeClusterTimestamp = resumeClusterTimestamp
            };
            return command;
        }
        /// <summary>
        /// Answers a Hello, carrying the responder's cluster and client ids, its protocol version,
        /// whether it is active (with the active IP), and whether it is online.
        /// </summary>
        public static BaseClusterCommand CreateHelloResponse(ulong correlationId, string clusterId, string clientId, uint protocolMajorVersion, uint protocolMinorVersion, bool isActive, string activeIp, bool isOnline)
        {
            BaseClusterCommand command = NewCommand(BaseClusterCommand.Types.Type.HelloResponse, correlationId);
            command.HelloResponse = new CommandHelloResponse
            {
                ClusterId = clusterId,
                ClientId = clientId,
                ProtocolMajorVersion = protocolMajorVersion,
                ProtocolMinorVersion = protocolMinorVersion,
                IsActive = isActive,
                ActiveIp = activeIp,
                IsOnline = isOnline
            };
            return command;
        }
        /// <summary>
        /// Joins without resuming: it delegates with an empty resume cluster id and timestamp 0.
        /// </summary>
        public static BaseClusterCommand CreateJoin(SetupType setupType, string monitorId, ClientInfo client, bool requestActive)
        {
            return CreateJoinWithResume(setupType, monitorId, client, requestActive, string.Empty, 0);
        }
        /// <summary>
        /// Only this method fills the resume fields of CommandJoin. The answer is built by
        /// CreateJoinResponse, using this command's Id as its correlation id.
        /// </summary>
        public static BaseClusterCommand CreateJoinWithResume(SetupType setupType, string monitorId, ClientInfo client, bool requestActive, string resumeClusterId, long resumeClusterTimestamp)
        {
            BaseClusterCommand command = NewCommand(BaseClusterCommand.Types.Type.Join);
            command.Join = new CommandJoin
            {
                Setup = setupType,
                MonitorId = monitorId,
                Client = client,
                RequestActive = requestActive,
                ResumeClusterId = resumeClusterId,
                ResumeClusterTimestamp = resumeClusterTimestamp
            };
            return command;
        }
        /// <summary>
        /// ClusterId is copied from clusterState, so clusterState must not be null or a
        /// NullReferenceException is thrown before the payload is built.
        /// </summary>
        public static BaseClusterCommand CreateJoinResponse(ulong correlationId, string clientId, ClusterState clusterState, ClusterData clusterData)
        {
            BaseClusterCommand command = NewCommand(BaseClusterCommand.Types.Type.JoinResponse, correlationId);
            command.JoinResponse = new CommandJoinResponse
            {
                ClusterId = clusterState.ClusterId,
                ClientId = clientId,
                ClusterState = clusterState,
                ClusterData = clusterData
            };
            return command;
        }
        /// <summary>
        /// Both lists are copied element by element into repeated fields, so later changes to the
        /// caller's lists do not affect the command. A null list, or a null string inside one,
        /// makes protobuf throw.
        /// </summary>
        public static BaseClusterCommand CreateInvite(string clientId, SetupType setupType, string monitorId, List<string> systemIds, List<string> clientIds)
        {
            BaseClusterCommand command = NewCommand(BaseClusterCommand.Types.Type.Invite);
            command.Invite = new CommandInvite
            {
                ClientId = clientId,
                Setup = setupType,
                MonitorId = monitorId,
            };
            command.Invite.SystemIds.Add(systemIds);
            command.Invite.ClientIds.Add(clientIds);
            return command;
        }
        /// <summary>
        /// Sends the full cluster state and data together. ClusterId comes from clusterState, which
        /// therefore must not be null.
        /// </summary>
        public static BaseClusterCommand CreateSyncFull(ClusterState clusterState, ClusterData clusterData)
        {
            BaseClusterCommand command = NewCommand(BaseClusterCommand.Types.Type.SyncFull);
            command.SyncFull = new CommandSyncFull
            {
                ClusterId = clusterState.ClusterId,
                ClusterState = clusterState,
                ClusterData = clusterData
            };
            return command;
        }
        /// <summary>
        /// Sends state only. The cluster id is read from clusterState, so a null argument throws
        /// here.
        /// </summary>
        public static BaseClusterCommand CreateSyncState(ClusterState clusterState)
        {
            BaseClusterCommand command = NewCommand(BaseClusterCommand.Types.Type.SyncState);
            command.SyncState = new CommandSyncState
            {
                ClusterId = clusterState.ClusterId,
                ClusterState = clusterState
            };
            return command;
        }
        /// <summary>
        /// Sends data only. The cluster id is read from clusterData, so a null argument throws
        /// here.
        /// </summary>
        public static BaseClusterCommand CreateSyncData(ClusterData clusterData)
        {
            BaseClusterCommand command = NewCommand(BaseClusterCommand.Types.Type.SyncData);
            command.SyncData = new CommandSyncData
            {
                ClusterId = clusterData.ClusterId,
                ClusterData = clusterData
            };
            return command;
        }
        public static BaseClusterCommand CreateStartDirect(string clusterId, string clientId, SetupType setup, string monitorId)
        {
            BaseClusterCommand command = NewCommand(BaseClusterCommand.Types.Type.StartDirect);
            command.StartDirect = new CommandStartDirect
            {
                ClusterId = clusterId,
                ClientId = clientId,
                Setup = setup,
                MonitorId = monitorId
            };
            return command;
        }
        /// <summary>
        /// Hands the active role from one client to another. startPercentX and startPercentY and
        /// term are copied as given, with no range check or scaling.
        /// </summary>
        public static BaseClusterCommand CreateSetActive(string clusterId, string fromClientId, string toClientId, CommandSetActive.Types.ActiveReason reason, float startPercentX, float startPercentY, ulong term)
        {
            BaseClusterCommand command = NewCommand(BaseClusterCommand.Types.Type.SetActive);
            command.SetActive = new CommandSetActive
            {
                ClusterId = clusterId,
                FromClientId = fromClientId,
                ToClientId = toClientId,
                Reason = reason,
                StartPercentX = startPercentX,
                StartPercentY = startPercentY,
                Term = term
            };
            return command;
        }
        public static BaseClusterCommand CreateGetMonitorWindow(string clusterId)
        {
            BaseClusterCommand command = NewCommand(BaseClusterCommand.Types.Type.GetMonitorWindow);
            command.GetMonitorWindow = new CommandGetMonitorWindow { ClusterId = clusterId };
            return command;
        }
        /// <summary>
        /// Positions is a repeated field, but this method always adds exactly one entry, the given
        /// position.
        /// </summary>
        public static BaseClusterCommand CreateGetMonitorWindowResponse(ulong correlationId, string clusterId, string clientId, int position)
        {
            BaseClusterCommand command = NewCommand(BaseClusterCommand.Types.Type.GetMonitorWindowResponse, correlationId);
            command.GetMonitorWindowResponse = new CommandGetMonitorWindowResponse
            {
                ClusterId = clusterId,
                ClientId = clientId
            };
            command.GetMonitorWindowResponse.Positions.Add(position);
            return command;
        }
        /// <summary>
        /// Carries an empty payload. The type and the fresh Id are the whole message.
        /// </summary>
        public static BaseClusterCommand CreateAlive()
        {
            BaseClusterCommand command = NewCommand(BaseClusterCommand.Types.Type.Alive);
            command.Alive = new CommandAlive();
            return command;
        }
        /// <summary>
        /// Payload property is named Identfy on the message class, and this method sets it under
        /// that name.
        /// </summary>
        public static BaseClusterCommand CreateIdentify()
        {
            BaseClusterCommand command = NewCommand(BaseClusterCommand.Types.Type.Identify);
            command.Identfy = new CommandIdentify();
            return command;
        }
        public static BaseClusterCommand CreateNotifyUnreachable(string clusterId, string unreachableClientId)
        {
            BaseClusterCommand command = NewCommand(BaseClusterCommand.Types.Type.NotifyUnreachable);
            command.NotifyUnreachable = new CommandNotifyUnreachable
            {
                ClusterId = clusterId,
                UnreachableClientId = unreachableClientId
            };
            return command;
        }
        public static BaseClusterCommand CreateDisconnect(string clusterId, string disconnectClientId, CommandDisconnect.Types.DisconnectReason reason, string sourceClientId)
        {
            BaseClusterCommand command = NewCommand(BaseClusterCommand.Types.Type.Disconnect);
            command.Disconnect = new CommandDisconnect
            {
                ClusterId = clusterId,
                DisconnectClientId = disconnectClientId,
                Reason = reason,
                SourceClientId = sourceClientId
            };
            return command;
        }
        /// <summary>
        /// The command type set here is Notify, matching the payload.
        /// </summary>
        public static BaseClusterCommand CreateNotify(string clusterId, string notificationKey, string sourceClientId, Dictionary<string, string> extraInfo)
        {
            // ExtraInfo is filled after construction because protobuf map fields have no setter.
            BaseClusterCommand command = NewCommand(BaseClusterCommand.Types.Type.Notify);
            command.Notify = new CommandNotify
            {
                ClusterId = clusterId,
                NotificationKey = notificationKey,
                SourceClientId = sourceClientId,
            };
            // Copies each entry into the new, empty map. The source dictionary's keys are unique,
            // so no duplicate-key error can arise; a null dictionary throws.
            command.Notify.ExtraInfo.Add(extraInfo);
            return command;
        }
        public static BaseClusterCommand CreateLeave(string clusterId, string leaveClientId)
        {
            BaseClusterCommand command = NewCommand(BaseClusterCommand.Types.Type.Leave);
            command.Leave = new CommandLeave
            {
                ClusterId = clusterId,
                LeaveClientId = leaveClientId,
            };
            return command;
        }
        /// <summary>
        /// The key is sent as a VirtualKey value together with a subtype, with no translation here.
        /// </summary>
        public static BaseClusterCommand CreateKeyboard(string clusterId, CommandKeyboard.Types.SubType subType, VirtualKey vk)
        {
            BaseClusterCommand command = NewCommand(BaseClusterCommand.Types.Type.Keyboard);
            command.Keyboard = new CommandKeyboard
            {
                ClusterId = clusterId,
                Type = subType,
                VkCode = vk
            };
            return command;
        }
        /// <summary>
        /// dx, dy and delta are passed through unchanged as integers. Any unit or scaling is
        /// decided by whoever builds and reads the command.
        /// </summary>
        public static BaseClusterCommand CreateMouse(string clusterId, CommandMouse.Types.SubType subType, int dx, int dy, int delta)
        {
            BaseClusterCommand command = NewCommand(BaseClusterCommand.Types.Type.Mouse);
            command.Mouse = new CommandMouse
            {
                ClusterId = clusterId,
                Type = subType,
                Dx = dx,
                Dy = dy,
                Delta = delta
            };
            return command;
        }
        /// <summary>
        /// The ContentTransferData message is attached as given, not copied into a new one.
        /// </summary>
        public static BaseClusterCommand CreateSyncClipboard(string clusterId, ContentTransferData content)
        {
            BaseClusterCommand command = NewCommand(BaseClusterCommand.Types.Type.SyncClipboard);
            command.SyncClipboard = new CommandSyncClipboard
            {
                ClusterId = clusterId,
                Content = content
            };
            return command;
        }
        public static BaseClusterCommand CreateStartDrag(string clusterId, ContentTransferData content)
        {
            BaseClusterCommand command = NewCommand(BaseClusterCommand.Types.Type.StartDrag);
            command.StartDrag = new CommandStartDrag
            {
                ClusterId = clusterId,
                Content = content
            };
            return command;
        }
        public static BaseClusterCommand CreateDownload(string clusterId, string destClientId, string sourceFilePath)
        {
            BaseClusterCommand command = NewCommand(BaseClusterCommand.Types.Type.Download);
            command.Download = new CommandDownload
            {
                ClusterId = clusterId,
                DestClientId = destClientId,
                SourceFilePath = sourceFilePath
            };
            return command;
        }
        /// <summary>
        /// Answers a Download. Protobuf bytes fields reject null, so fileData must be non-null;
        /// ByteString.Empty stands for an empty file.
        /// </summary>
        public static BaseClusterCommand CreateDownloadResponse(ulong correlationId, Google.Protobuf.ByteString fileData)
        {
            BaseClusterCommand command = NewCommand(BaseClusterCommand.Types.Type.DownloadResponse, correlationId);
            command.DownloadResponse = new CommandDownloadResponse
            {
                FileData = fileData
            };
            return command;
        }
        /// <summary>
        /// The answer is built by CreateSshCopyIdResponse with this command's Id as correlation id.
        /// </summary>
        public static BaseClusterCommand CreateSshCopyId(string sourceIdentities, string sourceClientId, bool requestRelay)
        {
            BaseClusterCommand command = NewCommand(BaseClusterCommand.Types.Type.SshCopyId);
            command.SshCopyId = new CommandSshCopyId
            {
                SourceIdentities = sourceIdentities,
                SourceClientId = sourceClientId,
                RequestRelay = requestRelay
            };
            return command;
        }
        public static BaseClusterCommand CreateSshCopyIdResponse(ulong correlationId, string destIdentities)
        {
            BaseClusterCommand command = NewCommand(BaseClusterCommand.Types.Type.SshCopyIdResponse, correlationId);
            command.SshCopyIdResponse = new CommandSshCopyIdResponse
            {
                DestIdentities = destIdentities
            };
            return command;
        }
        /// <summary>
        /// The answer is built by CreateSshKeyScanResponse with this command's Id as correlation
        /// id.
        /// </summary>
        public static BaseClusterCommand CreateSshKeyScan(string sourceKnownHosts, string sourceClientId, bool requestScanAll)
        {
            BaseClusterCommand command = NewCommand(BaseClusterCommand.Types.Type.SshKeyScan);
            command.SshKeyScan = new CommandSshKeyScan
            {
                SourceKnownHosts = sourceKnownHosts,
                SourceClientId = sourceClientId,
                RequestScanAll = requestScanAll
            };
            return command;
        }
        public static BaseClusterCommand CreateSshKeyScanResponse(ulong correlationId, string destKnownHosts)
        {
            BaseClusterCommand command = NewCommand(BaseClusterCommand.Types.Type.SshKeyScanResponse, correlationId);
            command.SshKeyScanResponse = new CommandSshKeyScanResponse
            {
                DestKnownHosts = destKnownHosts
            };
            return command;
        }
        public static BaseClusterCommand CreateUpdatePbpPositions(string clusterId, int[] inputSources)
        {
            BaseClusterCommand command = NewCommand(BaseClusterCommand.Types.Type.UpdatePbpPositions);
            command.UpdatePbpPositions = new CommandUpdatePbpPositions
            {
                ClusterId = clusterId
            };
            // Appends the array in order, so index i of InputSources matches index i of
            // inputSources. A null array throws.
            command.UpdatePbpPositions.InputSources.AddRange(inputSources);
            return command;
        }
        public static BaseClusterCommand CreateUpdatePbpMode(string clusterId, int pbpMode)
        {
            BaseClusterCommand command = NewCommand(BaseClusterCommand.Types.Type.UpdatePbpMode);
            command.UpdatePbpMode = new CommandUpdatePbpMode
            {
                ClusterId = clusterId,
                PbpMode = pbpMode
            };
            return command;
        }
        public static BaseClusterCommand CreateNotifyError(string clusterId, string sourceClientId, ErrorType error)
        {
            BaseClusterCommand command = NewCommand(BaseClusterCommand.Types.Type.NotifyError);
            command.NotifyError = new CommandNotifyError
            {
                ClusterId = clusterId,
                SourceClientId = sourceClientId,
                Error = error
            };
            return command;
        }
        public static BaseClusterCommand CreateSyncHotkey(string clusterId, string sourceClientId, HotkeyInfo[] hotkeys)
        {
            BaseClusterCommand command = NewCommand(BaseClusterCommand.Types.Type.SyncHotkey);
            command.SyncHotkey = new CommandSyncHotkey
            {
                ClusterId = clusterId,
                SourceClientId = sourceClientId
            };
            // A null hotkeys array yields an empty Hotkeys list instead of throwing; a null
            // element inside the array is still rejected by the repeated field.
            foreach (HotkeyInfo hotkey in hotkeys ?? Enumerable.Empty<HotkeyInfo>())
                command.SyncHotkey.Hotkeys.Add(hotkey);
            return command;
        }
    }
}
