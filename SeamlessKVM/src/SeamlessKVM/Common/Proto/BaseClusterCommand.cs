/*
 * Carries one cluster command in the protobuf binary format: two unsigned 64-bit header numbers, a
 * Type enum, and one optional sub-message slot for each kind of command. Outgoing data flows from
 * WriteTo through CodedOutputStream.WriteRawMessage into InternalWriteTo, which emits only
 * non-default fields in field-number order; CalculateSize applies the same tests so that length
 * prefixes agree with the bytes written. Incoming bytes flow from Parser or
 * MergeFrom(CodedInputStream) through ReadRawMessage into InternalMergeFrom, which dispatches on
 * each tag and keeps unrecognized tags in _unknownFields so they are written back out unchanged.
 * Nothing here ties Type to a particular slot, so any number of slots may be non-null at once, and
 * each one is copied, compared, hashed, sized and merged on its own.
 */
#pragma warning disable 1591, 0612, 3021, 8981
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace SeamlessKVM.Common.Proto {
  /// <summary>
  /// A sealed, mutable message class. Implementing IBufferMessage routes the CodedOutputStream and
  /// CodedInputStream calls below to the span-based InternalWriteTo and InternalMergeFrom methods.
  /// The class holds no locks, so callers that share one instance across threads must coordinate
  /// their own access.
  /// </summary>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  [global::System.Runtime.CompilerServices.CompilerGenerated]
  [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public sealed class BaseClusterCommand : pb::IMessage<BaseClusterCommand>
      , pb::IBufferMessage
  {
    /// <summary>
    /// The single static parser builds each result from ParserFactory.CreateInstance. Every parse
    /// therefore starts from an empty instance, with all scalars zero and all slots null, and then
    /// merges the input into it. Because the instance is new, earlier parses never leak state into
    /// later ones.
    /// </summary>
    private static readonly pb::MessageParser<BaseClusterCommand> _parser = new pb::MessageParser<BaseClusterCommand>(ParserFactory.Instance.CreateInstance);
    /// <summary>
    /// Stays null until InternalMergeFrom meets a tag it does not handle or MergeFrom brings in
    /// another message's unknown fields. Equals, GetHashCode, CalculateSize and InternalWriteTo all
    /// include it, so two messages with the same known fields but different unknown bytes are not
    /// equal, and those bytes are re-emitted after the known fields.
    /// </summary>
    private pb::UnknownFieldSet _unknownFields;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGenerated]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static pb::MessageParser<BaseClusterCommand> Parser { get { return _parser; } }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGenerated]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static pbr::MessageDescriptor Descriptor {
      // Looks up this message's descriptor by its position in the MessageTypes list of the
      // ClusterApiReflection file descriptor. The index must match where this message is declared
      // in that descriptor; otherwise reflection, JSON formatting and ToString would describe a
      // different message type.
      get { return global::SeamlessKVM.Common.Proto.ClusterApiReflection.Descriptor.MessageTypes[41]; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGenerated]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    pbr::MessageDescriptor pb::IMessage.Descriptor {
      // Explicit IMessage implementation that forwards to the static Descriptor. Code that holds
      // only an IMessage reference still reaches the same descriptor object.
      get { return Descriptor; }
    }

    /// <summary>
    /// Leaves Id and CorrelationId at 0, Type at Invalid and every sub-message slot null. Each of
    /// these is the value InternalWriteTo skips, so a new instance serializes to zero bytes.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGenerated]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public BaseClusterCommand() {
    }

    /// <summary>
    /// Deep copy constructor. The scalars are copied by value, and each non-null slot is replaced
    /// by that slot's own Clone. Editing a sub-message of the copy therefore leaves the original
    /// untouched, and a slot that is null in the original stays null in the copy.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGenerated]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public BaseClusterCommand(BaseClusterCommand other) : this() {
      id_ = other.id_;
      correlationId_ = other.correlationId_;
      type_ = other.type_;
      // Example: when other.Success is set, the copy gets a separate CommandSuccess with equal
      // contents, so Equals is true between the two while ReferenceEquals on the slots is false.
      success_ = other.success_ != null ? other.success_.Clone() : null;
      error_ = other.error_ != null ? other.error_.Clone() : null;
      hello_ = other.hello_ != null ? other.hello_.Clone() : null;
      helloResponse_ = other.helloResponse_ != null ? other.helloResponse_.Clone() : null;
      join_ = other.join_ != null ? other.join_.Clone() : null;
      joinResponse_ = other.joinResponse_ != null ? other.joinResponse_.Clone() : null;
      invite_ = other.invite_ != null ? other.invite_.Clone() : null;
      syncFull_ = other.syncFull_ != null ? other.syncFull_.Clone() : null;
      startDirect_ = other.startDirect_ != null ? other.startDirect_.Clone() : null;
      setActive_ = other.setActive_ != null ? other.setActive_.Clone() : null;
      getMonitorWindow_ = other.getMonitorWindow_ != null ? other.getMonitorWindow_.Clone() : null;
      getMonitorWindowResponse_ = other.getMonitorWindowResponse_ != null ? other.getMonitorWindowResponse_.Clone() : null;
      alive_ = other.alive_ != null ? other.alive_.Clone() : null;
      notifyUnreachable_ = other.notifyUnreachable_ != null ? other.notifyUnreachable_.Clone() : null;
      disconnect_ = other.disconnect_ != null ? other.disconnect_.Clone() : null;
      leave_ = other.leave_ != null ? other.leave_.Clone() : null;
      keyboard_ = other.keyboard_ != null ? other.keyboard_.Clone() : null;
      mouse_ = other.mouse_ != null ? other.mouse_.Clone() : null;
      syncClipboard_ = other.syncClipboard_ != null ? other.syncClipboard_.Clone() : null;
      startDrag_ = other.startDrag_ != null ? other.startDrag_.Clone() : null;
      download_ = other.download_ != null ? other.download_.Clone() : null;
      downloadResponse_ = other.downloadResponse_ != null ? other.downloadResponse_.Clone() : null;
      sshCopyId_ = other.sshCopyId_ != null ? other.sshCopyId_.Clone() : null;
      sshCopyIdResponse_ = other.sshCopyIdResponse_ != null ? other.sshCopyIdResponse_.Clone() : null;
      sshKeyScan_ = other.sshKeyScan_ != null ? other.sshKeyScan_.Clone() : null;
      sshKeyScanResponse_ = other.sshKeyScanResponse_ != null ? other.sshKeyScanResponse_.Clone() : null;
      identfy_ = other.identfy_ != null ? other.identfy_.Clone() : null;
      updatePbpPositions_ = other.updatePbpPositions_ != null ? other.updatePbpPositions_.Clone() : null;
      updatePbpMode_ = other.updatePbpMode_ != null ? other.updatePbpMode_.Clone() : null;
      notifyError_ = other.notifyError_ != null ? other.notifyError_.Clone() : null;
      syncState_ = other.syncState_ != null ? other.syncState_.Clone() : null;
      syncData_ = other.syncData_ != null ? other.syncData_.Clone() : null;
      syncHotkey_ = other.syncHotkey_ != null ? other.syncHotkey_.Clone() : null;
      notify_ = other.notify_ != null ? other.notify_.Clone() : null;
      // The unknown-field bytes are copied as well, so a cloned message re-emits the same extra
      // fields that the original would.
      _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGenerated]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public BaseClusterCommand Clone() {
      // Returns a deep copy through the copy constructor, not this instance, so a caller can
      // modify the result freely.
      return new BaseClusterCommand(this);
    }

    /// <summary>Field number for the "id" field.</summary>
    public const int IdFieldNumber = 1;
    /// <summary>
    /// Zero stands for "not set". InternalWriteTo omits the field at zero, and MergeFrom copies it
    /// from another message only when it is non-zero. On the wire it is field 1, varint, tag 8 = (1
    /// &lt;&lt; 3) | 0.
    /// </summary>
    private ulong id_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGenerated]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public ulong Id {
      get { return id_; }
      set {
        id_ = value;
      }
    }

    /// <summary>Field number for the "correlation_id" field.</summary>
    public const int CorrelationIdFieldNumber = 2;
    /// <summary>
    /// Follows the same zero rules as id_. Its tag is 16 = (2 &lt;&lt; 3) | 0. The class itself
    /// never relates it to Id; any pairing of the two is up to callers.
    /// </summary>
    private ulong correlationId_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGenerated]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public ulong CorrelationId {
      get { return correlationId_; }
      set {
        correlationId_ = value;
      }
    }

    /// <summary>Field number for the "type" field.</summary>
    public const int TypeFieldNumber = 3;
    /// <summary>
    /// Starts at Invalid, enum value 0. That value is treated as unset and is never written. The
    /// setter does not check the value against the declared enum members or against which slot is
    /// filled.
    /// </summary>
    private BaseClusterCommand.Types.Type type_ = BaseClusterCommand.Types.Type.Invalid;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGenerated]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public BaseClusterCommand.Types.Type Type {
      get { return type_; }
      set {
        type_ = value;
      }
    }

    /// <summary>Field number for the "success" field.</summary>
    public const int SuccessFieldNumber = 4;
    /// <summary>
    /// Null means absent. The setter assigns whatever it is given, so assigning null clears the
    /// slot. Field 4 is length-delimited: tag 34 = (4 &lt;&lt; 3) | 2.
    /// </summary>
    private CommandSuccess success_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGenerated]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public CommandSuccess Success {
      get { return success_; }
      set {
        success_ = value;
      }
    }

    /// <summary>Field number for the "error" field.</summary>
    public const int ErrorFieldNumber = 5;
    private CommandError error_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGenerated]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public CommandError Error {
      get { return error_; }
      set {
        error_ = value;
      }
    }

    /// <summary>Field number for the "hello" field.</summary>
    public const int HelloFieldNumber = 6;
    /// <summary>
    /// Tag 50 = (6 &lt;&lt; 3) | 2. As with every other slot, an empty CommandHello still counts as
    /// present and differs from null in both Equals and the wire bytes.
    /// </summary>
    private CommandHello hello_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGenerated]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public CommandHello Hello {
      get { return hello_; }
      set {
        hello_ = value;
      }
    }

    /// <summary>Field number for the "hello_response" field.</summary>
    public const int HelloResponseFieldNumber = 7;
    private CommandHelloResponse helloResponse_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGenerated]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public CommandHelloResponse HelloResponse {
      get { return helloResponse_; }
      set {
        helloResponse_ = value;
      }
    }

    /// <summary>Field number for the "join" field.</summary>
    public const int JoinFieldNumber = 8;
    private CommandJoin join_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGenerated]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public CommandJoin Join {
      get { return join_; }
      set {
        join_ = value;
      }
    }

    /// <summary>Field number for the "join_response" field.</summary>
    public const int JoinResponseFieldNumber = 9;
    private CommandJoinResponse joinResponse_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGenerated]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public CommandJoinResponse JoinResponse {
      get { return joinResponse_; }
      set {
        joinResponse_ = value;
      }
    }

    /// <summary>Field number for the "invite" field.</summary>
    public const int InviteFieldNumber = 10;
    private CommandInvite invite_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGenerated]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public CommandInvite Invite {
      get { return invite_; }
      set {
        invite_ = value;
      }
    }

    /// <summary>Field number for the "sync_full" field.</summary>
    public const int SyncFullFieldNumber = 11;
    /// <summary>
    /// Field 11, tag 90 = (11 &lt;&lt; 3) | 2. The numbers run 1 to 12 here and then continue at
    /// 15.
    /// </summary>
    private CommandSyncFull syncFull_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGenerated]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public CommandSyncFull SyncFull {
      get { return syncFull_; }
      set {
        syncFull_ = value;
      }
    }

    /// <summary>Field number for the "start_direct" field.</summary>
    public const int StartDirectFieldNumber = 12;
    private CommandStartDirect startDirect_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGenerated]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public CommandStartDirect StartDirect {
      get { return startDirect_; }
      set {
        startDirect_ = value;
      }
    }

    /// <summary>Field number for the "set_active" field.</summary>
    public const int SetActiveFieldNumber = 15;
    /// <summary>
    /// Field 15 gives tag 122 = (15 &lt;&lt; 3) | 2. This is the largest tag that still fits in one
    /// varint byte, which is why every later slot takes two tag bytes in InternalWriteTo and
    /// CalculateSize.
    /// </summary>
    private CommandSetActive setActive_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGenerated]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public CommandSetActive SetActive {
      get { return setActive_; }
      set {
        setActive_ = value;
      }
    }

    /// <summary>Field number for the "get_monitor_window" field.</summary>
    public const int GetMonitorWindowFieldNumber = 16;
    /// <summary>
    /// Field 16 gives tag 130. That value needs two varint bytes, written as 130, 1. Field numbers
    /// 13, 14 and 18 are not used by this message, so incoming tags for them end up in
    /// _unknownFields.
    /// </summary>
    private CommandGetMonitorWindow getMonitorWindow_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGenerated]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public CommandGetMonitorWindow GetMonitorWindow {
      get { return getMonitorWindow_; }
      set {
        getMonitorWindow_ = value;
      }
    }

    /// <summary>Field number for the "get_monitor_window_response" field.</summary>
    public const int GetMonitorWindowResponseFieldNumber = 17;
    private CommandGetMonitorWindowResponse getMonitorWindowResponse_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGenerated]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public CommandGetMonitorWindowResponse GetMonitorWindowResponse {
      get { return getMonitorWindowResponse_; }
      set {
        getMonitorWindowResponse_ = value;
      }
    }

    /// <summary>Field number for the "alive" field.</summary>
    public const int AliveFieldNumber = 19;
    /// <summary>
    /// Field 19, tag 154 = (19 &lt;&lt; 3) | 2, written as the bytes 154, 1.
    /// </summary>
    private CommandAlive alive_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGenerated]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public CommandAlive Alive {
      get { return alive_; }
      set {
        alive_ = value;
      }
    }

    /// <summary>Field number for the "notify_unreachable" field.</summary>
    public const int NotifyUnreachableFieldNumber = 20;
    private CommandNotifyUnreachable notifyUnreachable_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGenerated]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public CommandNotifyUnreachable NotifyUnreachable {
      get { return notifyUnreachable_; }
      set {
        notifyUnreachable_ = value;
      }
    }

    /// <summary>Field number for the "disconnect" field.</summary>
    public const int DisconnectFieldNumber = 21;
    private CommandDisconnect disconnect_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGenerated]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public CommandDisconnect Disconnect {
      get { return disconnect_; }
      set {
        disconnect_ = value;
      }
    }

    /// <summary>Field number for the "leave" field.</summary>
    public const int LeaveFieldNumber = 22;
    private CommandLeave leave_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGenerated]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public CommandLeave Leave {
      get { return leave_; }
      set {
        leave_ = value;
      }
    }

    /// <summary>Field number for the "keyboard" field.</summary>
    public const int KeyboardFieldNumber = 23;
    private CommandKeyboard keyboard_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGenerated]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public CommandKeyboard Keyboard {
      get { return keyboard_; }
      set {
        keyboard_ = value;
      }
    }

    /// <summary>Field number for the "mouse" field.</summary>
    public const int MouseFieldNumber = 24;
    private CommandMouse mouse_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGenerated]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public CommandMouse Mouse {
      get { return mouse_; }
      set {
        mouse_ = value;
      }
    }

    /// <summary>Field number for the "sync_clipboard" field.</summary>
    public const int SyncClipboardFieldNumber = 25;
    private CommandSyncClipboard syncClipboard_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGenerated]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public CommandSyncClipboard SyncClipboard {
      get { return syncClipboard_; }
      set {
        syncClipboard_ = value;
      }
    }

    /// <summary>Field number for the "start_drag" field.</summary>
    public const int StartDragFieldNumber = 26;
    private CommandStartDrag startDrag_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGenerated]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public CommandStartDrag StartDrag {
      get { return startDrag_; }
      set {
        startDrag_ = value;
      }
    }

    /// <summary>Field number for the "download" field.</summary>
    public const int DownloadFieldNumber = 27;
    private CommandDownload download_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGenerated]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public CommandDownload Download {
      get { return download_; }
      set {
        download_ = value;
      }
    }

    /// <summary>Field number for the "download_response" field.</summary>
    public const int DownloadResponseFieldNumber = 28;
    private CommandDownloadResponse downloadResponse_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGenerated]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public CommandDownloadResponse DownloadResponse {
      get { return downloadResponse_; }
      set {
        downloadResponse_ = value;
      }
    }

    /// <summary>Field number for the "ssh_copy_id" field.</summary>
    public const int SshCopyIdFieldNumber = 29;
    private CommandSshCopyId sshCopyId_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGenerated]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public CommandSshCopyId SshCopyId {
      get { return sshCopyId_; }
      set {
        sshCopyId_ = value;
      }
    }

    /// <summary>Field number for the "ssh_copy_id_response" field.</summary>
    public const int SshCopyIdResponseFieldNumber = 30;
    private CommandSshCopyIdResponse sshCopyIdResponse_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGenerated]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public CommandSshCopyIdResponse SshCopyIdResponse {
      get { return sshCopyIdResponse_; }
      set {
        sshCopyIdResponse_ = value;
      }
    }

    /// <summary>Field number for the "ssh_key_scan" field.</summary>
    public const int SshKeyScanFieldNumber = 31;
    private CommandSshKeyScan sshKeyScan_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGenerated]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public CommandSshKeyScan SshKeyScan {
      get { return sshKeyScan_; }
      set {
        sshKeyScan_ = value;
      }
    }

    /// <summary>Field number for the "ssh_key_scan_response" field.</summary>
    public const int SshKeyScanResponseFieldNumber = 32;
    /// <summary>
    /// Field 32 gives tag 258 = (32 &lt;&lt; 3) | 2. Its low seven bits are 2 and carry the
    /// continuation bit, giving 130, and 258 &gt;&gt; 7 = 2 is the second byte, so it is written as
    /// 130, 2.
    /// </summary>
    private CommandSshKeyScanResponse sshKeyScanResponse_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGenerated]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public CommandSshKeyScanResponse SshKeyScanResponse {
      get { return sshKeyScanResponse_; }
      set {
        sshKeyScanResponse_ = value;
      }
    }

    /// <summary>Field number for the "identfy" field.</summary>
    public const int IdentfyFieldNumber = 33;
    /// <summary>
    /// The property, field and constant names use the spelling Identfy, while the enum member below
    /// is Identify. Code that matches names as text must use each spelling where it appears.
    /// </summary>
    private CommandIdentify identfy_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGenerated]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public CommandIdentify Identfy {
      get { return identfy_; }
      set {
        identfy_ = value;
      }
    }

    /// <summary>Field number for the "update_pbp_positions" field.</summary>
    public const int UpdatePbpPositionsFieldNumber = 34;
    private CommandUpdatePbpPositions updatePbpPositions_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGenerated]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public CommandUpdatePbpPositions UpdatePbpPositions {
      get { return updatePbpPositions_; }
      set {
        updatePbpPositions_ = value;
      }
    }

    /// <summary>Field number for the "update_pbp_mode" field.</summary>
    public const int UpdatePbpModeFieldNumber = 35;
    private CommandUpdatePbpMode updatePbpMode_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGenerated]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public CommandUpdatePbpMode UpdatePbpMode {
      get { return updatePbpMode_; }
      set {
        updatePbpMode_ = value;
      }
    }

    /// <summary>Field number for the "notify_error" field.</summary>
    public const int NotifyErrorFieldNumber = 36;
    private CommandNotifyError notifyError_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGenerated]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public CommandNotifyError NotifyError {
      get { return notifyError_; }
      set {
        notifyError_ = value;
      }
    }

    /// <summary>Field number for the "sync_state" field.</summary>
    public const int SyncStateFieldNumber = 37;
    private CommandSyncState syncState_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGenerated]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public CommandSyncState SyncState {
      get { return syncState_; }
      set {
        syncState_ = value;
      }
    }

    /// <summary>Field number for the "sync_data" field.</summary>
    public const int SyncDataFieldNumber = 38;
    private CommandSyncData syncData_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGenerated]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public CommandSyncData SyncData {
      get { return syncData_; }
      set {
        syncData_ = value;
      }
    }

    /// <summary>Field number for the "sync_hotkey" field.</summary>
    public const int SyncHotkeyFieldNumber = 39;
    private CommandSyncHotkey syncHotkey_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGenerated]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public CommandSyncHotkey SyncHotkey {
      get { return syncHotkey_; }
      set {
        syncHotkey_ = value;
      }
    }

    /// <summary>Field number for the "notify" field.</summary>
    public const int NotifyFieldNumber = 40;
    /// <summary>
    /// Field 40 is the highest-numbered slot. Its tag is 322 = (40 &lt;&lt; 3) | 2, written as 194,
    /// 2.
    /// </summary>
    private CommandNotify notify_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGenerated]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public CommandNotify Notify {
      get { return notify_; }
      set {
        notify_ = value;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGenerated]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override bool Equals(object other) {
      // The as-cast turns any object that is not a BaseClusterCommand, and null itself, into null.
      // The typed overload then returns false for it.
      return Equals(other as BaseClusterCommand);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGenerated]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public bool Equals(BaseClusterCommand other) {
      // The null check comes first, so comparing with null never dereferences other. The reference
      // check lets a message equal itself without walking all the fields.
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      // Scalars are compared by value, including zero values. Two messages that differ only in
      // CorrelationId, for example 7 against 0, are not equal.
      if (Id != other.Id) return false;
      if (CorrelationId != other.CorrelationId) return false;
      if (Type != other.Type) return false;
      // object.Equals treats two nulls as equal and a single null as unequal, and otherwise calls
      // the sub-message's own Equals. A slot holding an empty message is therefore not equal to a
      // null slot, which matches the two encoding differently.
      if (!object.Equals(Success, other.Success)) return false;
      if (!object.Equals(Error, other.Error)) return false;
      if (!object.Equals(Hello, other.Hello)) return false;
      if (!object.Equals(HelloResponse, other.HelloResponse)) return false;
      if (!object.Equals(Join, other.Join)) return false;
      if (!object.Equals(JoinResponse, other.JoinResponse)) return false;
      if (!object.Equals(Invite, other.Invite)) return false;
      if (!object.Equals(SyncFull, other.SyncFull)) return false;
      if (!object.Equals(StartDirect, other.StartDirect)) return false;
      if (!object.Equals(SetActive, other.SetActive)) return false;
      if (!object.Equals(GetMonitorWindow, other.GetMonitorWindow)) return false;
      if (!object.Equals(GetMonitorWindowResponse, other.GetMonitorWindowResponse)) return false;
      if (!object.Equals(Alive, other.Alive)) return false;
      if (!object.Equals(NotifyUnreachable, other.NotifyUnreachable)) return false;
      if (!object.Equals(Disconnect, other.Disconnect)) return false;
      if (!object.Equals(Leave, other.Leave)) return false;
      if (!object.Equals(Keyboard, other.Keyboard)) return false;
      if (!object.Equals(Mouse, other.Mouse)) return false;
      if (!object.Equals(SyncClipboard, other.SyncClipboard)) return false;
      if (!object.Equals(StartDrag, other.StartDrag)) return false;
      if (!object.Equals(Download, other.Download)) return false;
      if (!object.Equals(DownloadResponse, other.DownloadResponse)) return false;
      if (!object.Equals(SshCopyId, other.SshCopyId)) return false;
      if (!object.Equals(SshCopyIdResponse, other.SshCopyIdResponse)) return false;
      if (!object.Equals(SshKeyScan, other.SshKeyScan)) return false;
      if (!object.Equals(SshKeyScanResponse, other.SshKeyScanResponse)) return false;
      if (!object.Equals(Identfy, other.Identfy)) return false;
      if (!object.Equals(UpdatePbpPositions, other.UpdatePbpPositions)) return false;
      if (!object.Equals(UpdatePbpMode, other.UpdatePbpMode)) return false;
      if (!object.Equals(NotifyError, other.NotifyError)) return false;
      if (!object.Equals(SyncState, other.SyncState)) return false;
      if (!object.Equals(SyncData, other.SyncData)) return false;
      if (!object.Equals(SyncHotkey, other.SyncHotkey)) return false;
      if (!object.Equals(Notify, other.Notify)) return false;
      // Unknown fields are compared last. Two messages parsed from bytes that differ only in
      // unrecognized fields still compare unequal.
      return object.Equals(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGenerated]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override int GetHashCode() {
      // Starts at 1 and XORs in the hash of each field that is not at its default. A message with
      // every field at its default and no unknown fields hashes to 1. Example: with only Id = 5
      // set, the result is 1 ^ 5.GetHashCode() = 1 ^ 5 = 4.
      int hash = 1;
      if (Id != 0UL) hash ^= Id.GetHashCode();
      if (CorrelationId != 0UL) hash ^= CorrelationId.GetHashCode();
      if (Type != BaseClusterCommand.Types.Type.Invalid) hash ^= Type.GetHashCode();
      // The test reads the backing field and the hash reads the property, but both refer to the
      // same object. Only present slots contribute, and equal messages present the same slots, so
      // equal messages always get equal hashes.
      if (success_ != null) hash ^= Success.GetHashCode();
      if (error_ != null) hash ^= Error.GetHashCode();
      if (hello_ != null) hash ^= Hello.GetHashCode();
      if (helloResponse_ != null) hash ^= HelloResponse.GetHashCode();
      if (join_ != null) hash ^= Join.GetHashCode();
      if (joinResponse_ != null) hash ^= JoinResponse.GetHashCode();
      if (invite_ != null) hash ^= Invite.GetHashCode();
      if (syncFull_ != null) hash ^= SyncFull.GetHashCode();
      if (startDirect_ != null) hash ^= StartDirect.GetHashCode();
      if (setActive_ != null) hash ^= SetActive.GetHashCode();
      if (getMonitorWindow_ != null) hash ^= GetMonitorWindow.GetHashCode();
      if (getMonitorWindowResponse_ != null) hash ^= GetMonitorWindowResponse.GetHashCode();
      if (alive_ != null) hash ^= Alive.GetHashCode();
      if (notifyUnreachable_ != null) hash ^= NotifyUnreachable.GetHashCode();
      if (disconnect_ != null) hash ^= Disconnect.GetHashCode();
      if (leave_ != null) hash ^= Leave.GetHashCode();
      if (keyboard_ != null) hash ^= Keyboard.GetHashCode();
      if (mouse_ != null) hash ^= Mouse.GetHashCode();
      if (syncClipboard_ != null) hash ^= SyncClipboard.GetHashCode();
      if (startDrag_ != null) hash ^= StartDrag.GetHashCode();
      if (download_ != null) hash ^= Download.GetHashCode();
      if (downloadResponse_ != null) hash ^= DownloadResponse.GetHashCode();
      if (sshCopyId_ != null) hash ^= SshCopyId.GetHashCode();
      if (sshCopyIdResponse_ != null) hash ^= SshCopyIdResponse.GetHashCode();
      if (sshKeyScan_ != null) hash ^= SshKeyScan.GetHashCode();
      if (sshKeyScanResponse_ != null) hash ^= SshKeyScanResponse.GetHashCode();
      if (identfy_ != null) hash ^= Identfy.GetHashCode();
      if (updatePbpPositions_ != null) hash ^= UpdatePbpPositions.GetHashCode();
      if (updatePbpMode_ != null) hash ^= UpdatePbpMode.GetHashCode();
      if (notifyError_ != null) hash ^= NotifyError.GetHashCode();
      if (syncState_ != null) hash ^= SyncState.GetHashCode();
      if (syncData_ != null) hash ^= SyncData.GetHashCode();
      if (syncHotkey_ != null) hash ^= SyncHotkey.GetHashCode();
      if (notify_ != null) hash ^= Notify.GetHashCode();
      if (_unknownFields != null) {
        hash ^= _unknownFields.GetHashCode();
      }
      return hash;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGenerated]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override string ToString() {
      // Produces JSON text through the protobuf diagnostic formatter. This is meant for logs and
      // debugging, not for the binary wire exchange done by WriteTo.
      return pb::JsonFormatter.ToDiagnosticString(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGenerated]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void WriteTo(pb::CodedOutputStream output) {
      // Hands this message to the stream, which calls back into InternalWriteTo through
      // IBufferMessage. Callers do not invoke InternalWriteTo directly.
      output.WriteRawMessage(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGenerated]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    void pb::IBufferMessage.InternalWriteTo(ref pb::WriteContext output) {
      // Under proto3 rules, zero scalars are left out entirely. A reader sees the missing field as
      // 0 and so gets the same value back.
      if (Id != 0UL) {
        output.WriteRawTag(8);
        output.WriteUInt64(Id);
      }
      if (CorrelationId != 0UL) {
        output.WriteRawTag(16);
        output.WriteUInt64(CorrelationId);
      }
      // The enum is written as its integer value in varint form. Tag 24 = (3 << 3) | 0, and
      // Invalid (0) is skipped like any other default.
      if (Type != BaseClusterCommand.Types.Type.Invalid) {
        output.WriteRawTag(24);
        output.WriteEnum((int) Type);
      }
      // WriteMessage writes the sub-message's length and then its body. A non-null but empty
      // Success therefore still produces the tag and a zero length, which is how its presence
      // survives a round trip.
      if (success_ != null) {
        output.WriteRawTag(34);
        output.WriteMessage(Success);
      }
      if (error_ != null) {
        output.WriteRawTag(42);
        output.WriteMessage(Error);
      }
      if (hello_ != null) {
        output.WriteRawTag(50);
        output.WriteMessage(Hello);
      }
      if (helloResponse_ != null) {
        output.WriteRawTag(58);
        output.WriteMessage(HelloResponse);
      }
      if (join_ != null) {
        output.WriteRawTag(66);
        output.WriteMessage(Join);
      }
      if (joinResponse_ != null) {
        output.WriteRawTag(74);
        output.WriteMessage(JoinResponse);
      }
      if (invite_ != null) {
        output.WriteRawTag(82);
        output.WriteMessage(Invite);
      }
      if (syncFull_ != null) {
        output.WriteRawTag(90);
        output.WriteMessage(SyncFull);
      }
      if (startDirect_ != null) {
        output.WriteRawTag(98);
        output.WriteMessage(StartDirect);
      }
      if (setActive_ != null) {
        // Single-byte tag 122 for field 15. This is the last one-byte tag in this method.
        output.WriteRawTag(122);
        output.WriteMessage(SetActive);
      }
      if (getMonitorWindow_ != null) {
        // From field 16 onward each tag takes two varint bytes. The pair 130, 1 decodes to 2 + 1 ×
        // 128 = 130, which is the same value InternalMergeFrom matches in its case 130.
        output.WriteRawTag(130, 1);
        output.WriteMessage(GetMonitorWindow);
      }
      if (getMonitorWindowResponse_ != null) {
        output.WriteRawTag(138, 1);
        output.WriteMessage(GetMonitorWindowResponse);
      }
      if (alive_ != null) {
        output.WriteRawTag(154, 1);
        output.WriteMessage(Alive);
      }
      if (notifyUnreachable_ != null) {
        output.WriteRawTag(162, 1);
        output.WriteMessage(NotifyUnreachable);
      }
      if (disconnect_ != null) {
        output.WriteRawTag(170, 1);
        output.WriteMessage(Disconnect);
      }
      if (leave_ != null) {
        output.WriteRawTag(178, 1);
        output.WriteMessage(Leave);
      }
      if (keyboard_ != null) {
        output.WriteRawTag(186, 1);
        output.WriteMessage(Keyboard);
      }
      if (mouse_ != null) {
        output.WriteRawTag(194, 1);
        output.WriteMessage(Mouse);
      }
      if (syncClipboard_ != null) {
        output.WriteRawTag(202, 1);
        output.WriteMessage(SyncClipboard);
      }
      if (startDrag_ != null) {
        output.WriteRawTag(210, 1);
        output.WriteMessage(StartDrag);
      }
      if (download_ != null) {
        output.WriteRawTag(218, 1);
        output.WriteMessage(Download);
      }
      if (downloadResponse_ != null) {
        output.WriteRawTag(226, 1);
        output.WriteMessage(DownloadResponse);
      }
      if (sshCopyId_ != null) {
        output.WriteRawTag(234, 1);
        output.WriteMessage(SshCopyId);
      }
      if (sshCopyIdResponse_ != null) {
        output.WriteRawTag(242, 1);
        output.WriteMessage(SshCopyIdResponse);
      }
      if (sshKeyScan_ != null) {
        output.WriteRawTag(250, 1);
        output.WriteMessage(SshKeyScan);
      }
      if (sshKeyScanResponse_ != null) {
        // The pair 130, 2 decodes to 2 + 2 × 128 = 258, the tag for field 32. The first byte is
        // the same as for field 16, but the second byte differs.
        output.WriteRawTag(130, 2);
        output.WriteMessage(SshKeyScanResponse);
      }
      if (identfy_ != null) {
        output.WriteRawTag(138, 2);
        output.WriteMessage(Identfy);
      }
      if (updatePbpPositions_ != null) {
        output.WriteRawTag(146, 2);
        output.WriteMessage(UpdatePbpPositions);
      }
      if (updatePbpMode_ != null) {
        output.WriteRawTag(154, 2);
        output.WriteMessage(UpdatePbpMode);
      }
      if (notifyError_ != null) {
        output.WriteRawTag(162, 2);
        output.WriteMessage(NotifyError);
      }
      if (syncState_ != null) {
        output.WriteRawTag(170, 2);
        output.WriteMessage(SyncState);
      }
      if (syncData_ != null) {
        output.WriteRawTag(178, 2);
        output.WriteMessage(SyncData);
      }
      if (syncHotkey_ != null) {
        output.WriteRawTag(186, 2);
        output.WriteMessage(SyncHotkey);
      }
      if (notify_ != null) {
        // The pair 194, 2 decodes to 66 + 2 × 128 = 322 = (40 << 3) | 2.
        output.WriteRawTag(194, 2);
        output.WriteMessage(Notify);
      }
      if (_unknownFields != null) {
        // Unknown fields are always appended after the known ones. They therefore come back at the
        // end of the output even if they sat between known fields in the bytes that were parsed.
        _unknownFields.WriteTo(ref output);
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGenerated]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public int CalculateSize() {
      // Must apply exactly the same presence tests as InternalWriteTo. WriteMessage on an
      // enclosing message uses this size as the length prefix, so any mismatch would misframe
      // every byte that follows.
      int size = 0;
      if (Id != 0UL) {
        // One tag byte plus the varint length of the value. Example: Id = 300 needs two varint
        // bytes, so this adds 3.
        size += 1 + pb::CodedOutputStream.ComputeUInt64Size(Id);
      }
      if (CorrelationId != 0UL) {
        size += 1 + pb::CodedOutputStream.ComputeUInt64Size(CorrelationId);
      }
      if (Type != BaseClusterCommand.Types.Type.Invalid) {
        size += 1 + pb::CodedOutputStream.ComputeEnumSize((int) Type);
      }
      if (success_ != null) {
        // ComputeMessageSize counts the sub-message's length prefix and its body. The leading 1 is
        // the single tag byte for field numbers 4 through 15.
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(Success);
      }
      if (error_ != null) {
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(Error);
      }
      if (hello_ != null) {
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(Hello);
      }
      if (helloResponse_ != null) {
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(HelloResponse);
      }
      if (join_ != null) {
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(Join);
      }
      if (joinResponse_ != null) {
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(JoinResponse);
      }
      if (invite_ != null) {
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(Invite);
      }
      if (syncFull_ != null) {
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(SyncFull);
      }
      if (startDirect_ != null) {
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(StartDirect);
      }
      if (setActive_ != null) {
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(SetActive);
      }
      if (getMonitorWindow_ != null) {
        // The addend becomes 2 here because tags for fields 16 through 40 take two bytes, as in
        // the 130, 1 pair written by InternalWriteTo.
        size += 2 + pb::CodedOutputStream.ComputeMessageSize(GetMonitorWindow);
      }
      if (getMonitorWindowResponse_ != null) {
        size += 2 + pb::CodedOutputStream.ComputeMessageSize(GetMonitorWindowResponse);
      }
      if (alive_ != null) {
        size += 2 + pb::CodedOutputStream.ComputeMessageSize(Alive);
      }
      if (notifyUnreachable_ != null) {
        size += 2 + pb::CodedOutputStream.ComputeMessageSize(NotifyUnreachable);
      }
      if (disconnect_ != null) {
        size += 2 + pb::CodedOutputStream.ComputeMessageSize(Disconnect);
      }
      if (leave_ != null) {
        size += 2 + pb::CodedOutputStream.ComputeMessageSize(Leave);
      }
      if (keyboard_ != null) {
        size += 2 + pb::CodedOutputStream.ComputeMessageSize(Keyboard);
      }
      if (mouse_ != null) {
        size += 2 + pb::CodedOutputStream.ComputeMessageSize(Mouse);
      }
      if (syncClipboard_ != null) {
        size += 2 + pb::CodedOutputStream.ComputeMessageSize(SyncClipboard);
      }
      if (startDrag_ != null) {
        size += 2 + pb::CodedOutputStream.ComputeMessageSize(StartDrag);
      }
      if (download_ != null) {
        size += 2 + pb::CodedOutputStream.ComputeMessageSize(Download);
      }
      if (downloadResponse_ != null) {
        size += 2 + pb::CodedOutputStream.ComputeMessageSize(DownloadResponse);
      }
      if (sshCopyId_ != null) {
        size += 2 + pb::CodedOutputStream.ComputeMessageSize(SshCopyId);
      }
      if (sshCopyIdResponse_ != null) {
        size += 2 + pb::CodedOutputStream.ComputeMessageSize(SshCopyIdResponse);
      }
      if (sshKeyScan_ != null) {
        size += 2 + pb::CodedOutputStream.ComputeMessageSize(SshKeyScan);
      }
      if (sshKeyScanResponse_ != null) {
        size += 2 + pb::CodedOutputStream.ComputeMessageSize(SshKeyScanResponse);
      }
      if (identfy_ != null) {
        size += 2 + pb::CodedOutputStream.ComputeMessageSize(Identfy);
      }
      if (updatePbpPositions_ != null) {
        size += 2 + pb::CodedOutputStream.ComputeMessageSize(UpdatePbpPositions);
      }
      if (updatePbpMode_ != null) {
        size += 2 + pb::CodedOutputStream.ComputeMessageSize(UpdatePbpMode);
      }
      if (notifyError_ != null) {
        size += 2 + pb::CodedOutputStream.ComputeMessageSize(NotifyError);
      }
      if (syncState_ != null) {
        size += 2 + pb::CodedOutputStream.ComputeMessageSize(SyncState);
      }
      if (syncData_ != null) {
        size += 2 + pb::CodedOutputStream.ComputeMessageSize(SyncData);
      }
      if (syncHotkey_ != null) {
        size += 2 + pb::CodedOutputStream.ComputeMessageSize(SyncHotkey);
      }
      if (notify_ != null) {
        size += 2 + pb::CodedOutputStream.ComputeMessageSize(Notify);
      }
      if (_unknownFields != null) {
        // Adds the exact byte count that _unknownFields.WriteTo will append at the end of
        // InternalWriteTo.
        size += _unknownFields.CalculateSize();
      }
      return size;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGenerated]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void MergeFrom(BaseClusterCommand other) {
      // Merging from null changes nothing.
      if (other == null) {
        return;
      }
      // Copies a scalar only when other's value is non-zero. A merge can therefore never reset Id,
      // CorrelationId or Type to zero or Invalid; to clear them, assign directly.
      if (other.Id != 0UL) {
        Id = other.Id;
      }
      if (other.CorrelationId != 0UL) {
        CorrelationId = other.CorrelationId;
      }
      if (other.Type != BaseClusterCommand.Types.Type.Invalid) {
        Type = other.Type;
      }
      // When the target slot is null, an empty instance is created first, and then other's
      // contents are merged in recursively. The result never holds a reference to other's
      // sub-message, and a slot that was already present keeps its own values wherever other's are
      // at their defaults.
      if (other.success_ != null) {
        if (success_ == null) {
          Success = new global::SeamlessKVM.Common.Proto.CommandSuccess();
        }
        Success.MergeFrom(other.Success);
      }
      if (other.error_ != null) {
        if (error_ == null) {
          Error = new global::SeamlessKVM.Common.Proto.CommandError();
        }
        Error.MergeFrom(other.Error);
      }
      if (other.hello_ != null) {
        if (hello_ == null) {
          Hello = new global::SeamlessKVM.Common.Proto.CommandHello();
        }
        Hello.MergeFrom(other.Hello);
      }
      if (other.helloResponse_ != null) {
        if (helloResponse_ == null) {
          HelloResponse = new global::SeamlessKVM.Common.Proto.CommandHelloResponse();
        }
        HelloResponse.MergeFrom(other.HelloResponse);
      }
      if (other.join_ != null) {
        if (join_ == null) {
          Join = new global::SeamlessKVM.Common.Proto.CommandJoin();
        }
        Join.MergeFrom(other.Join);
      }
      if (other.joinResponse_ != null) {
        if (joinResponse_ == null) {
          JoinResponse = new global::SeamlessKVM.Common.Proto.CommandJoinResponse();
        }
        JoinResponse.MergeFrom(other.JoinResponse);
      }
      if (other.invite_ != null) {
        if (invite_ == null) {
          Invite = new global::SeamlessKVM.Common.Proto.CommandInvite();
        }
        Invite.MergeFrom(other.Invite);
      }
      if (other.syncFull_ != null) {
        if (syncFull_ == null) {
          SyncFull = new global::SeamlessKVM.Common.Proto.CommandSyncFull();
        }
        SyncFull.MergeFrom(other.SyncFull);
      }
      if (other.startDirect_ != null) {
        if (startDirect_ == null) {
          StartDirect = new global::SeamlessKVM.Common.Proto.CommandStartDirect();
        }
        StartDirect.MergeFrom(other.StartDirect);
      }
      if (other.setActive_ != null) {
        if (setActive_ == null) {
          SetActive = new global::SeamlessKVM.Common.Proto.CommandSetActive();
        }
        SetActive.MergeFrom(other.SetActive);
      }
      if (other.getMonitorWindow_ != null) {
        if (getMonitorWindow_ == null) {
          GetMonitorWindow = new global::SeamlessKVM.Common.Proto.CommandGetMonitorWindow();
        }
        GetMonitorWindow.MergeFrom(other.GetMonitorWindow);
      }
      if (other.getMonitorWindowResponse_ != null) {
        if (getMonitorWindowResponse_ == null) {
          GetMonitorWindowResponse = new global::SeamlessKVM.Common.Proto.CommandGetMonitorWindowResponse();
        }
        GetMonitorWindowResponse.MergeFrom(other.GetMonitorWindowResponse);
      }
      if (other.alive_ != null) {
        if (alive_ == null) {
          Alive = new global::SeamlessKVM.Common.Proto.CommandAlive();
        }
        Alive.MergeFrom(other.Alive);
      }
      if (other.notifyUnreachable_ != null) {
        if (notifyUnreachable_ == null) {
          NotifyUnreachable = new global::SeamlessKVM.Common.Proto.CommandNotifyUnreachable();
        }
        NotifyUnreachable.MergeFrom(other.NotifyUnreachable);
      }
      if (other.disconnect_ != null) {
        if (disconnect_ == null) {
          Disconnect = new global::SeamlessKVM.Common.Proto.CommandDisconnect();
        }
        Disconnect.MergeFrom(other.Disconnect);
      }
      if (other.leave_ != null) {
        if (leave_ == null) {
          Leave = new global::SeamlessKVM.Common.Proto.CommandLeave();
        }
        Leave.MergeFrom(other.Leave);
      }
      if (other.keyboard_ != null) {
        if (keyboard_ == null) {
          Keyboard = new global::SeamlessKVM.Common.Proto.CommandKeyboard();
        }
        Keyboard.MergeFrom(other.Keyboard);
      }
      if (other.mouse_ != null) {
        if (mouse_ == null) {
          Mouse = new global::SeamlessKVM.Common.Proto.CommandMouse();
        }
        Mouse.MergeFrom(other.Mouse);
      }
      if (other.syncClipboard_ != null) {
        if (syncClipboard_ == null) {
          SyncClipboard = new global::SeamlessKVM.Common.Proto.CommandSyncClipboard();
        }
        SyncClipboard.MergeFrom(other.SyncClipboard);
      }
      if (other.startDrag_ != null) {
        if (startDrag_ == null) {
          StartDrag = new global::SeamlessKVM.Common.Proto.CommandStartDrag();
        }
        StartDrag.MergeFrom(other.StartDrag);
      }
      if (other.download_ != null) {
        if (download_ == null) {
          Download = new global::SeamlessKVM.Common.Proto.CommandDownload();
        }
        Download.MergeFrom(other.Download);
      }
      if (other.downloadResponse_ != null) {
        if (downloadResponse_ == null) {
          DownloadResponse = new global::SeamlessKVM.Common.Proto.CommandDownloadResponse();
        }
        DownloadResponse.MergeFrom(other.DownloadResponse);
      }
      if (other.sshCopyId_ != null) {
        if (sshCopyId_ == null) {
          SshCopyId = new global::SeamlessKVM.Common.Proto.CommandSshCopyId();
        }
        SshCopyId.MergeFrom(other.SshCopyId);
      }
      if (other.sshCopyIdResponse_ != null) {
        if (sshCopyIdResponse_ == null) {
          SshCopyIdResponse = new global::SeamlessKVM.Common.Proto.CommandSshCopyIdResponse();
        }
        SshCopyIdResponse.MergeFrom(other.SshCopyIdResponse);
      }
      if (other.sshKeyScan_ != null) {
        if (sshKeyScan_ == null) {
          SshKeyScan = new global::SeamlessKVM.Common.Proto.CommandSshKeyScan();
        }
        SshKeyScan.MergeFrom(other.SshKeyScan);
      }
      if (other.sshKeyScanResponse_ != null) {
        if (sshKeyScanResponse_ == null) {
          SshKeyScanResponse = new global::SeamlessKVM.Common.Proto.CommandSshKeyScanResponse();
        }
        SshKeyScanResponse.MergeFrom(other.SshKeyScanResponse);
      }
      if (other.identfy_ != null) {
        if (identfy_ == null) {
          Identfy = new global::SeamlessKVM.Common.Proto.CommandIdentify();
        }
        Identfy.MergeFrom(other.Identfy);
      }
      if (other.updatePbpPositions_ != null) {
        if (updatePbpPositions_ == null) {
          UpdatePbpPositions = new global::SeamlessKVM.Common.Proto.CommandUpdatePbpPositions();
        }
        UpdatePbpPositions.MergeFrom(other.UpdatePbpPositions);
      }
      if (other.updatePbpMode_ != null) {
        if (updatePbpMode_ == null) {
          UpdatePbpMode = new global::SeamlessKVM.Common.Proto.CommandUpdatePbpMode();
        }
        UpdatePbpMode.MergeFrom(other.UpdatePbpMode);
      }
      if (other.notifyError_ != null) {
        if (notifyError_ == null) {
          NotifyError = new global::SeamlessKVM.Common.Proto.CommandNotifyError();
        }
        NotifyError.MergeFrom(other.NotifyError);
      }
      if (other.syncState_ != null) {
        if (syncState_ == null) {
          SyncState = new global::SeamlessKVM.Common.Proto.CommandSyncState();
        }
        SyncState.MergeFrom(other.SyncState);
      }
      if (other.syncData_ != null) {
        if (syncData_ == null) {
          SyncData = new global::SeamlessKVM.Common.Proto.CommandSyncData();
        }
        SyncData.MergeFrom(other.SyncData);
      }
      if (other.syncHotkey_ != null) {
        if (syncHotkey_ == null) {
          SyncHotkey = new global::SeamlessKVM.Common.Proto.CommandSyncHotkey();
        }
        SyncHotkey.MergeFrom(other.SyncHotkey);
      }
      if (other.notify_ != null) {
        if (notify_ == null) {
          Notify = new global::SeamlessKVM.Common.Proto.CommandNotify();
        }
        Notify.MergeFrom(other.Notify);
      }
      // Other's unknown fields are added to this message's set, so the merged message will re-emit
      // both.
      _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGenerated]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void MergeFrom(pb::CodedInputStream input) {
      // Reads into the current instance without clearing it first. Parsing into a message that
      // already holds data therefore merges the new bytes on top of the old.
      input.ReadRawMessage(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGenerated]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    void pb::IBufferMessage.InternalMergeFrom(ref pb::ParseContext input) {
      // ReadTag returns 0 once the input or the current length limit is used up, which ends the
      // loop.
      uint tag;
      while ((tag = input.ReadTag()) != 0) {
      switch(tag) {
          default:
            // Any tag without a case lands here. That covers field numbers 13, 14 and 18 and any
            // known field number sent with another wire type. Example: tag 10 = (1 << 3) | 2, a
            // length-delimited field 1, is stored as unknown rather than read into Id.
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
            break;
          case 8: {
            // If field 1 appears more than once, each read overwrites the previous value, so the
            // last occurrence wins.
            Id = input.ReadUInt64();
            break;
          }
          case 16: {
            CorrelationId = input.ReadUInt64();
            break;
          }
          case 24: {
            // The integer is cast without checking it against the declared members. A value such
            // as 1, which the enum does not declare, is kept as that raw number in Type.
            Type = (global::SeamlessKVM.Common.Proto.BaseClusterCommand.Types.Type) input.ReadEnum();
            break;
          }
          case 34: {
            // A slot that is already present, either from an earlier occurrence in the same input
            // or from state the message held before, receives the new bytes merged into it. It is
            // not replaced.
            if (success_ == null) {
              Success = new global::SeamlessKVM.Common.Proto.CommandSuccess();
            }
            input.ReadMessage(Success);
            break;
          }
          case 42: {
            if (error_ == null) {
              Error = new global::SeamlessKVM.Common.Proto.CommandError();
            }
            input.ReadMessage(Error);
            break;
          }
          case 50: {
            if (hello_ == null) {
              Hello = new global::SeamlessKVM.Common.Proto.CommandHello();
            }
            input.ReadMessage(Hello);
            break;
          }
          case 58: {
            if (helloResponse_ == null) {
              HelloResponse = new global::SeamlessKVM.Common.Proto.CommandHelloResponse();
            }
            input.ReadMessage(HelloResponse);
            break;
          }
          case 66: {
            if (join_ == null) {
              Join = new global::SeamlessKVM.Common.Proto.CommandJoin();
            }
            input.ReadMessage(Join);
            break;
          }
          case 74: {
            if (joinResponse_ == null) {
              JoinResponse = new global::SeamlessKVM.Common.Proto.CommandJoinResponse();
            }
            input.ReadMessage(JoinResponse);
            break;
          }
          case 82: {
            if (invite_ == null) {
              Invite = new global::SeamlessKVM.Common.Proto.CommandInvite();
            }
            input.ReadMessage(Invite);
            break;
          }
          case 90: {
            if (syncFull_ == null) {
              SyncFull = new global::SeamlessKVM.Common.Proto.CommandSyncFull();
            }
            input.ReadMessage(SyncFull);
            break;
          }
          case 98: {
            if (startDirect_ == null) {
              StartDirect = new global::SeamlessKVM.Common.Proto.CommandStartDirect();
            }
            input.ReadMessage(StartDirect);
            break;
          }
          case 122: {
            if (setActive_ == null) {
              SetActive = new global::SeamlessKVM.Common.Proto.CommandSetActive();
            }
            input.ReadMessage(SetActive);
            break;
          }
          // ReadTag returns the whole decoded varint, so the two bytes 130, 1 arrive here as the
          // single value 130 = (16 << 3) | 2.
          case 130: {
            if (getMonitorWindow_ == null) {
              GetMonitorWindow = new global::SeamlessKVM.Common.Proto.CommandGetMonitorWindow();
            }
            input.ReadMessage(GetMonitorWindow);
            break;
          }
          case 138: {
            if (getMonitorWindowResponse_ == null) {
              GetMonitorWindowResponse = new global::SeamlessKVM.Common.Proto.CommandGetMonitorWindowResponse();
            }
            input.ReadMessage(GetMonitorWindowResponse);
            break;
          }
          case 154: {
            if (alive_ == null) {
              Alive = new global::SeamlessKVM.Common.Proto.CommandAlive();
            }
            input.ReadMessage(Alive);
            break;
          }
          case 162: {
            if (notifyUnreachable_ == null) {
              NotifyUnreachable = new global::SeamlessKVM.Common.Proto.CommandNotifyUnreachable();
            }
            input.ReadMessage(NotifyUnreachable);
            break;
          }
          case 170: {
            if (disconnect_ == null) {
              Disconnect = new global::SeamlessKVM.Common.Proto.CommandDisconnect();
            }
            input.ReadMessage(Disconnect);
            break;
          }
          case 178: {
            if (leave_ == null) {
              Leave = new global::SeamlessKVM.Common.Proto.CommandLeave();
            }
            input.ReadMessage(Leave);
            break;
          }
          case 186: {
            if (keyboard_ == null) {
              Keyboard = new global::SeamlessKVM.Common.Proto.CommandKeyboard();
            }
            input.ReadMessage(Keyboard);
            break;
          }
          case 194: {
            if (mouse_ == null) {
              Mouse = new global::SeamlessKVM.Common.Proto.CommandMouse();
            }
            input.ReadMessage(Mouse);
            break;
          }
          case 202: {
            if (syncClipboard_ == null) {
              SyncClipboard = new global::SeamlessKVM.Common.Proto.CommandSyncClipboard();
            }
            input.ReadMessage(SyncClipboard);
            break;
          }
          case 210: {
            if (startDrag_ == null) {
              StartDrag = new global::SeamlessKVM.Common.Proto.CommandStartDrag();
            }
            input.ReadMessage(StartDrag);
            break;
          }
          case 218: {
            if (download_ == null) {
              Download = new global::SeamlessKVM.Common.Proto.CommandDownload();
            }
            input.ReadMessage(Download);
            break;
          }
          case 226: {
            if (downloadResponse_ == null) {
              DownloadResponse = new global::SeamlessKVM.Common.Proto.CommandDownloadResponse();
            }
            input.ReadMessage(DownloadResponse);
            break;
          }
          case 234: {
            if (sshCopyId_ == null) {
              SshCopyId = new global::SeamlessKVM.Common.Proto.CommandSshCopyId();
            }
            input.ReadMessage(SshCopyId);
            break;
          }
          case 242: {
            if (sshCopyIdResponse_ == null) {
              SshCopyIdResponse = new global::SeamlessKVM.Common.Proto.CommandSshCopyIdResponse();
            }
            input.ReadMessage(SshCopyIdResponse);
            break;
          }
          case 250: {
            if (sshKeyScan_ == null) {
              SshKeyScan = new global::SeamlessKVM.Common.Proto.CommandSshKeyScan();
            }
            input.ReadMessage(SshKeyScan);
            break;
          }
          // The bytes 130, 2 arrive here as 258 = (32 << 3) | 2, the tag for field 32. They are
          // not confused with field 16, whose tag value is 130.
          case 258: {
            if (sshKeyScanResponse_ == null) {
              SshKeyScanResponse = new global::SeamlessKVM.Common.Proto.CommandSshKeyScanResponse();
            }
            input.ReadMessage(SshKeyScanResponse);
            break;
          }
          case 266: {
            if (identfy_ == null) {
              Identfy = new global::SeamlessKVM.Common.Proto.CommandIdentify();
            }
            input.ReadMessage(Identfy);
            break;
          }
          case 274: {
            if (updatePbpPositions_ == null) {
              UpdatePbpPositions = new global::SeamlessKVM.Common.Proto.CommandUpdatePbpPositions();
            }
            input.ReadMessage(UpdatePbpPositions);
            break;
          }
          case 282: {
            if (updatePbpMode_ == null) {
              UpdatePbpMode = new global::SeamlessKVM.Common.Proto.CommandUpdatePbpMode();
            }
            input.ReadMessage(UpdatePbpMode);
            break;
          }
          case 290: {
            if (notifyError_ == null) {
              NotifyError = new global::SeamlessKVM.Common.Proto.CommandNotifyError();
            }
            input.ReadMessage(NotifyError);
            break;
          }
          case 298: {
            if (syncState_ == null) {
              SyncState = new global::SeamlessKVM.Common.Proto.CommandSyncState();
            }
            input.ReadMessage(SyncState);
            break;
          }
          case 306: {
            if (syncData_ == null) {
              SyncData = new global::SeamlessKVM.Common.Proto.CommandSyncData();
            }
            input.ReadMessage(SyncData);
            break;
          }
          case 314: {
            if (syncHotkey_ == null) {
              SyncHotkey = new global::SeamlessKVM.Common.Proto.CommandSyncHotkey();
            }
            input.ReadMessage(SyncHotkey);
            break;
          }
          // Tag 322 = (40 << 3) | 2, the highest-numbered case handled.
          case 322: {
            if (notify_ == null) {
              Notify = new global::SeamlessKVM.Common.Proto.CommandNotify();
            }
            input.ReadMessage(Notify);
            break;
          }
        }
      }
    }

    /// <summary>
    /// Holds a single shared instance whose CreateInstance method is passed to the static
    /// MessageParser as its factory.
    /// </summary>
    [global::System.Serializable]
    private sealed class ParserFactory {
      public static readonly ParserFactory Instance = new ParserFactory();

      /// <summary>
      /// Returns an empty message with every field at its default. The parser fills that message
      /// from the input.
      /// </summary>
      internal BaseClusterCommand CreateInstance() {
        return new BaseClusterCommand();
      }
    }

    #region Nested types
    /// <summary>Container for nested types declared in the BaseClusterCommand message type.</summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGenerated]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static class Types {
      /// <summary>
      /// Each Type value is written and read as a plain integer. These values are not the field
      /// numbers of the slots: Success is 2 here but field 4 above. No fixed offset links the two
      /// numbering schemes.
      /// </summary>
      public enum Type {
        /// <summary>
        /// Zero is the default. InternalWriteTo never writes it, and MergeFrom never copies it.
        /// </summary>
        [pbr::OriginalName("INVALID")] Invalid = 0,
        /// <summary>
        /// Value 1 is not declared. If it is read, it still survives as the raw integer cast by
        /// InternalMergeFrom.
        /// </summary>
        [pbr::OriginalName("SUCCESS")] Success = 2,
        [pbr::OriginalName("ERROR")] Error = 3,
        [pbr::OriginalName("HELLO")] Hello = 4,
        [pbr::OriginalName("HELLO_RESPONSE")] HelloResponse = 5,
        [pbr::OriginalName("JOIN")] Join = 6,
        [pbr::OriginalName("JOIN_RESPONSE")] JoinResponse = 7,
        [pbr::OriginalName("INVITE")] Invite = 8,
        [pbr::OriginalName("SYNC_FULL")] SyncFull = 9,
        [pbr::OriginalName("START_DIRECT")] StartDirect = 10,
        /// <summary>
        /// The values jump from 10 to 13 and later from 15 to 17; the missing numbers are not
        /// declared.
        /// </summary>
        [pbr::OriginalName("SET_ACTIVE")] SetActive = 13,
        [pbr::OriginalName("GET_MONITOR_WINDOW")] GetMonitorWindow = 14,
        [pbr::OriginalName("GET_MONITOR_WINDOW_RESPONSE")] GetMonitorWindowResponse = 15,
        [pbr::OriginalName("ALIVE")] Alive = 17,
        [pbr::OriginalName("NOTIFY_UNREACHABLE")] NotifyUnreachable = 18,
        [pbr::OriginalName("DISCONNECT")] Disconnect = 19,
        [pbr::OriginalName("LEAVE")] Leave = 20,
        [pbr::OriginalName("KEYBOARD")] Keyboard = 21,
        [pbr::OriginalName("MOUSE")] Mouse = 22,
        [pbr::OriginalName("SYNC_CLIPBOARD")] SyncClipboard = 23,
        [pbr::OriginalName("START_DRAG")] StartDrag = 24,
        [pbr::OriginalName("DOWNLOAD")] Download = 25,
        [pbr::OriginalName("DOWNLOAD_RESPONSE")] DownloadResponse = 26,
        [pbr::OriginalName("SSH_COPY_ID")] SshCopyId = 27,
        [pbr::OriginalName("SSH_COPY_ID_RESPONSE")] SshCopyIdResponse = 28,
        [pbr::OriginalName("SSH_KEY_SCAN")] SshKeyScan = 29,
        [pbr::OriginalName("SSH_KEY_SCAN_RESPONSE")] SshKeyScanResponse = 30,
        [pbr::OriginalName("IDENTIFY")] Identify = 31,
        [pbr::OriginalName("UPDATE_PBP_POSITIONS")] UpdatePbpPositions = 32,
        [pbr::OriginalName("UPDATE_PBP_MODE")] UpdatePbpMode = 33,
        [pbr::OriginalName("NOTIFY_ERROR")] NotifyError = 34,
        /// <summary>
        /// SyncData is 35 and SyncState is 36, whereas the sync_state field is 37 and sync_data is
        /// 38. Their relative order differs between the two numbering schemes.
        /// </summary>
        [pbr::OriginalName("SYNC_DATA")] SyncData = 35,
        [pbr::OriginalName("SYNC_STATE")] SyncState = 36,
        [pbr::OriginalName("SYNC_HOTKEY")] SyncHotkey = 37,
        /// <summary>
        /// Notify is the highest declared value, 38.
        /// </summary>
        [pbr::OriginalName("NOTIFY")] Notify = 38,
      }

    }
    #endregion

  }

}

#endregion Designer generated code
