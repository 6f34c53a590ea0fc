namespace SeamlessKVM.Common.Proto;

using App.Kvm;
using Google.Protobuf;
using Google.Protobuf.Collections;
using Google.Protobuf.Reflection;
using System.CodeDom.Compiler;
using System.Diagnostics;
using System.Text;

public sealed class CommandInvite : IMessage<CommandInvite>, IBufferMessage
{
	private static readonly MessageParser<CommandInvite> _parser = new MessageParser<CommandInvite>(() => new CommandInvite());
	private UnknownFieldSet _unknownFields;

	[DebuggerNonUserCode]
	[GeneratedCode("protoc", null)]
	public static MessageParser<CommandInvite> Parser { get { return _parser; } }

	[DebuggerNonUserCode]
	[GeneratedCode("protoc", null)]
	public static MessageDescriptor Descriptor
	{
		get { return ClusterApiReflection.Descriptor.MessageTypes[10]; }
	}

	[DebuggerNonUserCode]
	[GeneratedCode("protoc", null)]
	MessageDescriptor IMessage.Descriptor
	{
		get { return Descriptor; }
	}

	[DebuggerNonUserCode]
	[GeneratedCode("protoc", null)]
	public CommandInvite()
	{
	}

	[DebuggerNonUserCode]
	[GeneratedCode("protoc", null)]
	public CommandInvite(CommandInvite other) : this()
	{
		setup_ = other.setup_;
		monitorId_ = other.monitorId_;
		clientId_ = other.clientId_;
		offlineOnly_ = other.offlineOnly_;
		systemIds_ = other.systemIds_.Clone();
		clientIds_ = other.clientIds_.Clone();
		_unknownFields = UnknownFieldSet.Clone(other._unknownFields);
	}

	[DebuggerNonUserCode]
	[GeneratedCode("protoc", null)]
	public CommandInvite Clone()
	{
		return new CommandInvite(this);
	}

	public const int SetupFieldNumber = 1;
	private SetupType setup_ = SetupType.Invalid;
	[DebuggerNonUserCode]
	[GeneratedCode("protoc", null)]
	public SetupType Setup
	{
		get { return setup_; }
		set { setup_ = value; }
	}

	public const int MonitorIdFieldNumber = 2;
	private string monitorId_ = "";
	[DebuggerNonUserCode]
	[GeneratedCode("protoc", null)]
	public string MonitorId
	{
		get { return monitorId_; }
		set { monitorId_ = ProtoPreconditions.CheckNotNull(value, "value"); }
	}

	public const int ClientIdFieldNumber = 3;
	private string clientId_ = "";
	[DebuggerNonUserCode]
	[GeneratedCode("protoc", null)]
	public string ClientId
	{
		get { return clientId_; }
		set { clientId_ = ProtoPreconditions.CheckNotNull(value, "value"); }
	}

	public const int OfflineOnlyFieldNumber = 4;
	private bool offlineOnly_;
	[DebuggerNonUserCode]
	[GeneratedCode("protoc", null)]
	public bool OfflineOnly
	{
		get { return offlineOnly_; }
		set { offlineOnly_ = value; }
	}

	public const int SystemIdsFieldNumber = 5;
	private static readonly FieldCodec<string> _repeated_systemIds_codec = FieldCodec.ForString(42);
	private readonly RepeatedField<string> systemIds_ = new RepeatedField<string>();
	[DebuggerNonUserCode]
	[GeneratedCode("protoc", null)]
	public RepeatedField<string> SystemIds
	{
		get { return systemIds_; }
	}

	public const int ClientIdsFieldNumber = 6;
	private static readonly FieldCodec<string> _repeated_clientIds_codec = FieldCodec.ForString(50);
	private readonly RepeatedField<string> clientIds_ = new RepeatedField<string>();
	[DebuggerNonUserCode]
	[GeneratedCode("protoc", null)]
	public RepeatedField<string> ClientIds
	{
		get { return clientIds_; }
	}

	[DebuggerNonUserCode]
	[GeneratedCode("protoc", null)]
	public override bool Equals(object other)
	{
		return Equals(other as CommandInvite);
	}

	[DebuggerNonUserCode]
	[GeneratedCode("protoc", null)]
	public bool Equals(CommandInvite other)
	{
		if (ReferenceEquals(other, null))
			return false;
		if (ReferenceEquals(other, this))
			return true;
		if (Setup != other.Setup) return false;
		if (MonitorId != other.MonitorId) return false;
		if (ClientId != other.ClientId) return false;
		if (OfflineOnly != other.OfflineOnly) return false;
		if (!systemIds_.Equals(other.systemIds_)) return false;
		if (!clientIds_.Equals(other.clientIds_)) return false;
		return Equals(_unknownFields, other._unknownFields);
	}

	[DebuggerNonUserCode]
	[GeneratedCode("protoc", null)]
	public override int GetHashCode()
	{
		int hash = 1;
		if (Setup != SetupType.Invalid) hash ^= Setup.GetHashCode();
		if (MonitorId.Length != 0) hash ^= MonitorId.GetHashCode();
		if (ClientId.Length != 0) hash ^= ClientId.GetHashCode();
		if (OfflineOnly != false) hash ^= OfflineOnly.GetHashCode();
		hash ^= systemIds_.GetHashCode();
		hash ^= clientIds_.GetHashCode();
		if (_unknownFields != null)
			hash ^= _unknownFields.GetHashCode();
		return hash;
	}

	[DebuggerNonUserCode]
	[GeneratedCode("protoc", null)]
	public override string ToString()
	{
		return JsonFormatter.ToDiagnosticString(this);
	}

	[DebuggerNonUserCode]
	[GeneratedCode("protoc", null)]
	public void WriteTo(CodedOutputStream output)
	{
		output.WriteRawMessage(this);
	}

	[DebuggerNonUserCode]
	[GeneratedCode("protoc", null)]
	void IBufferMessage.InternalWriteTo(ref WriteContext output)
	{
		if (Setup != SetupType.Invalid)
		{
			output.WriteRawTag(8);
			output.WriteEnum((int)Setup);
		}
		if (MonitorId.Length != 0)
		{
			output.WriteRawTag(18);
			output.WriteString(MonitorId);
		}
		if (ClientId.Length != 0)
		{
			output.WriteRawTag(26);
			output.WriteString(ClientId);
		}
		if (OfflineOnly != false)
		{
			output.WriteRawTag(32);
			output.WriteBool(OfflineOnly);
		}
		systemIds_.WriteTo(ref output, _repeated_systemIds_codec);
		clientIds_.WriteTo(ref output, _repeated_clientIds_codec);
		if (_unknownFields != null)
			_unknownFields.WriteTo(ref output);
	}

	[DebuggerNonUserCode]
	[GeneratedCode("protoc", null)]
	public int CalculateSize()
	{
		int size = 0;
		if (Setup != SetupType.Invalid)
			size += 1 + CodedOutputStream.ComputeEnumSize((int)Setup);
		if (MonitorId.Length != 0)
			size += 1 + CodedOutputStream.ComputeStringSize(MonitorId);
		if (ClientId.Length != 0)
			size += 1 + CodedOutputStream.ComputeStringSize(ClientId);
		if (OfflineOnly != false)
			size += 1 + 1;
		size += systemIds_.CalculateSize(_repeated_systemIds_codec);
		size += clientIds_.CalculateSize(_repeated_clientIds_codec);
		if (_unknownFields != null)
			size += _unknownFields.CalculateSize();
		return size;
	}

	[DebuggerNonUserCode]
	[GeneratedCode("protoc", null)]
	public void MergeFrom(CommandInvite other)
	{
		if (other == null)
			return;
		if (other.Setup != SetupType.Invalid)
			Setup = other.Setup;
		if (other.MonitorId.Length != 0)
			MonitorId = other.MonitorId;
		if (other.ClientId.Length != 0)
			ClientId = other.ClientId;
		if (other.OfflineOnly != false)
			OfflineOnly = other.OfflineOnly;
		systemIds_.Add(other.systemIds_);
		clientIds_.Add(other.clientIds_);
		_unknownFields = UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
	}

	[DebuggerNonUserCode]
	[GeneratedCode("protoc", null)]
	public void MergeFrom(CodedInputStream input)
	{
		input.ReadRawMessage(this);
	}

	[DebuggerNonUserCode]
	[GeneratedCode("protoc", null)]
	void IBufferMessage.InternalMergeFrom(ref ParseContext input)
	{
		uint tag;
		while ((tag = input.ReadTag()) != 0)
		{
			switch (tag)
			{
				default:
					_unknownFields = UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
					break;
				case 8:
					Setup = (SetupType)input.ReadEnum();
					break;
				case 18:
					MonitorId = input.ReadString();
					break;
				case 26:
					ClientId = input.ReadString();
					break;
				case 32:
					OfflineOnly = input.ReadBool();
					break;
				case 42:
					systemIds_.AddEntriesFrom(ref input, _repeated_systemIds_codec);
					break;
				case 50:
					clientIds_.AddEntriesFrom(ref input, _repeated_clientIds_codec);
					break;
			}
		}
	}
}

public sealed class CommandSyncFull : IMessage<CommandSyncFull>, IBufferMessage
{
	private static readonly MessageParser<CommandSyncFull> _parser = new MessageParser<CommandSyncFull>(() => new CommandSyncFull());
	private UnknownFieldSet _unknownFields;

	[DebuggerNonUserCode]
	[GeneratedCode("protoc", null)]
	public static MessageParser<CommandSyncFull> Parser { get { return _parser; } }

	[DebuggerNonUserCode]
	[GeneratedCode("protoc", null)]
	public static MessageDescriptor Descriptor
	{
		get { return ClusterApiReflection.Descriptor.MessageTypes[11]; }
	}

	[DebuggerNonUserCode]
	[GeneratedCode("protoc", null)]
	MessageDescriptor IMessage.Descriptor
	{
		get { return Descriptor; }
	}

	[DebuggerNonUserCode]
	[GeneratedCode("protoc", null)]
	public CommandSyncFull()
	{
	}

	[DebuggerNonUserCode]
	[GeneratedCode("protoc", null)]
	public CommandSyncFull(CommandSyncFull other) : this()
	{
		clusterId_ = other.clusterId_;
		clusterState_ = other.clusterState_ != null ? other.clusterState_.Clone() : null;
		clusterData_ = other.clusterData_ != null ? other.clusterData_.Clone() : null;
		_unknownFields = UnknownFieldSet.Clone(other._unknownFields);
	}

	[DebuggerNonUserCode]
	[GeneratedCode("protoc", null)]
	public CommandSyncFull Clone()
	{
		return new CommandSyncFull(this);
	}

	public const int ClusterIdFieldNumber = 1;
	private string clusterId_ = "";
	[DebuggerNonUserCode]
	[GeneratedCode("protoc", null)]
	public string ClusterId
	{
		get { return clusterId_; }
		set { clusterId_ = ProtoPreconditions.CheckNotNull(value, "value"); }
	}

	public const int ClusterStateFieldNumber = 2;
	private ClusterState clusterState_;
	[DebuggerNonUserCode]
	[GeneratedCode("protoc", null)]
	public ClusterState ClusterState
	{
		get { return clusterState_; }
		set { clusterState_ = value; }
	}

	public const int ClusterDataFieldNumber = 3;
	private ClusterData clusterData_;
	[DebuggerNonUserCode]
	[GeneratedCode("protoc", null)]
	public ClusterData ClusterData
	{
		get { return clusterData_; }
		set { clusterData_ = value; }
	}

	[DebuggerNonUserCode]
	[GeneratedCode("protoc", null)]
	public override bool Equals(object other)
	{
		return Equals(other as CommandSyncFull);
	}

	[DebuggerNonUserCode]
	[GeneratedCode("protoc", null)]
	public bool Equals(CommandSyncFull other)
	{
		if (ReferenceEquals(other, null))
			return false;
		if (ReferenceEquals(other, this))
			return true;
		if (ClusterId != other.ClusterId) return false;
		if (!Equals(ClusterState, other.ClusterState)) return false;
		if (!Equals(ClusterData, other.ClusterData)) return false;
		return Equals(_unknownFields, other._unknownFields);
	}

	[DebuggerNonUserCode]
	[GeneratedCode("protoc", null)]
	public override int GetHashCode()
	{
		int hash = 1;
		if (ClusterId.Length != 0) hash ^= ClusterId.GetHashCode();
		if (clusterState_ != null) hash ^= ClusterState.GetHashCode();
		if (clusterData_ != null) hash ^= ClusterData.GetHashCode();
		if (_unknownFields != null)
			hash ^= _unknownFields.GetHashCode();
		return hash;
	}

	[DebuggerNonUserCode]
	[GeneratedCode("protoc", null)]
	public override string ToString()
	{
		return JsonFormatter.ToDiagnosticString(this);
	}

	[DebuggerNonUserCode]
	[GeneratedCode("protoc", null)]
	public void WriteTo(CodedOutputStream output)
	{
		output.WriteRawMessage(this);
	}

	[DebuggerNonUserCode]
	[GeneratedCode("protoc", null)]
	void IBufferMessage.InternalWriteTo(ref WriteContext output)
	{
		if (ClusterId.Length != 0)
		{
			output.WriteRawTag(10);
			output.WriteString(ClusterId);
		}
		if (clusterState_ != null)
		{
			output.WriteRawTag(18);
			output.WriteMessage(ClusterState);
		}
		if (clusterData_ != null)
		{
			output.WriteRawTag(26);
			output.WriteMessage(ClusterData);
		}
		if (_unknownFields != null)
			_unknownFields.WriteTo(ref output);
	}

	[DebuggerNonUserCode]
	[GeneratedCode("protoc", null)]
	public int CalculateSize()
	{
		int size = 0;
		if (ClusterId.Length != 0)
			size += 1 + CodedOutputStream.ComputeStringSize(ClusterId);
		if (clusterState_ != null)
			size += 1 + CodedOutputStream.ComputeMessageSize(ClusterState);
		if (clusterData_ != null)
			size += 1 + CodedOutputStream.ComputeMessageSize(ClusterData);
		if (_unknownFields != null)
			size += _unknownFields.CalculateSize();
		return size;
	}

	[DebuggerNonUserCode]
	[GeneratedCode("protoc", null)]
	public void MergeFrom(CommandSyncFull other)
	{
		if (other == null)
			return;
		if (other.ClusterId.Length != 0)
			ClusterId = other.ClusterId;
		if (other.clusterState_ != null)
		{
			if (clusterState_ == null)
				ClusterState = new ClusterState();
			ClusterState.MergeFrom(other.ClusterState);
		}
		if (other.clusterData_ != null)
		{
			if (clusterData_ == null)
				ClusterData = new ClusterData();
			ClusterData.MergeFrom(other.ClusterData);
		}
		_unknownFields = UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
	}

	[DebuggerNonUserCode]
	[GeneratedCode("protoc", null)]
	public void MergeFrom(CodedInputStream input)
	{
		input.ReadRawMessage(this);
	}

	[DebuggerNonUserCode]
	[GeneratedCode("protoc", null)]
	void IBufferMessage.InternalMergeFrom(ref ParseContext input)
	{
		uint tag;
		while ((tag = input.ReadTag()) != 0)
		{
			switch (tag)
			{
				default:
					_unknownFields = UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
					break;
				case 10:
					ClusterId = input.ReadString();
					break;
				case 18:
					if (clusterState_ == null)
						ClusterState = new ClusterState();
					input.ReadMessage(ClusterState);
					break;
				case 26:
					if (clusterData_ == null)
						ClusterData = new ClusterData();
					input.ReadMessage(ClusterData);
					break;
			}
		}
	}

	public string GetDisplayString()
	{
		string idStr = SKvmLogger.BuildPrivacyText(new[] { new PrivacyValue(PrivacyType.ClusterID, ClusterId) });
		StringBuilder sb = new StringBuilder();
		sb.Append("{ ");
		sb.Append($"clusterId:{idStr}, ");
		sb.Append($"clusterState:{ClusterState?.GetDisplayString()}, ");
		sb.Append($"clusterData:{ClusterData?.GetDisplayString()}");
		sb.Append(" }");
		return sb.ToString();
	}
}

public sealed class CommandSyncState : IMessage<CommandSyncState>, IBufferMessage
{
	private static readonly MessageParser<CommandSyncState> _parser = new MessageParser<CommandSyncState>(() => new CommandSyncState());
	private UnknownFieldSet _unknownFields;

	[DebuggerNonUserCode]
	[GeneratedCode("protoc", null)]
	public static MessageParser<CommandSyncState> Parser { get { return _parser; } }

	[DebuggerNonUserCode]
	[GeneratedCode("protoc", null)]
	public static MessageDescriptor Descriptor
	{
		get { return ClusterApiReflection.Descriptor.MessageTypes[12]; }
	}

	[DebuggerNonUserCode]
	[GeneratedCode("protoc", null)]
	MessageDescriptor IMessage.Descriptor
	{
		get { return Descriptor; }
	}

	[DebuggerNonUserCode]
	[GeneratedCode("protoc", null)]
	public CommandSyncState()
	{
	}

	[DebuggerNonUserCode]
	[GeneratedCode("protoc", null)]
	public CommandSyncState(CommandSyncState other) : this()
	{
		clusterId_ = other.clusterId_;
		clusterState_ = other.clusterState_ != null ? other.clusterState_.Clone() : null;
		_unknownFields = UnknownFieldSet.Clone(other._unknownFields);
	}

	[DebuggerNonUserCode]
	[GeneratedCode("protoc", null)]
	public CommandSyncState Clone()
	{
		return new CommandSyncState(this);
	}

	public const int ClusterIdFieldNumber = 1;
	private string clusterId_ = "";
	[DebuggerNonUserCode]
	[GeneratedCode("protoc", null)]
	public string ClusterId
	{
		get { return clusterId_; }
		set { clusterId_ = ProtoPreconditions.CheckNotNull(value, "value"); }
	}

	public const int ClusterStateFieldNumber = 2;
	private ClusterState clusterState_;
	[DebuggerNonUserCode]
	[GeneratedCode("protoc", null)]
	public ClusterState ClusterState
	{
		get { return clusterState_; }
		set { clusterState_ = value; }
	}

	[DebuggerNonUserCode]
	[GeneratedCode("protoc", null)]
	public override bool Equals(object other)
	{
		return Equals(other as CommandSyncState);
	}

	[DebuggerNonUserCode]
	[GeneratedCode("protoc", null)]
	public bool Equals(CommandSyncState other)
	{
		if (ReferenceEquals(other, null))
			return false;
		if (ReferenceEquals(other, this))
			return true;
		if (ClusterId != other.ClusterId) return false;
		if (!Equals(ClusterState, other.ClusterState)) return false;
		return Equals(_unknownFields, other._unknownFields);
	}

	[DebuggerNonUserCode]
	[GeneratedCode("protoc", null)]
	public override int GetHashCode()
	{
		int hash = 1;
		if (ClusterId.Length != 0) hash ^= ClusterId.GetHashCode();
		if (clusterState_ != null) hash ^= ClusterState.GetHashCode();
		if (_unknownFields != null)
			hash ^= _unknownFields.GetHashCode();
		return hash;
	}

	[DebuggerNonUserCode]
	[GeneratedCode("protoc", null)]
	public override string ToString()
	{
		return JsonFormatter.ToDiagnosticString(this);
	}

	[DebuggerNonUserCode]
	[GeneratedCode("protoc", null)]
	public void WriteTo(CodedOutputStream output)
	{
		output.WriteRawMessage(this);
	}

	[DebuggerNonUserCode]
	[GeneratedCode("protoc", null)]
	void IBufferMessage.InternalWriteTo(ref WriteContext output)
	{
		if (ClusterId.Length != 0)
		{
			output.WriteRawTag(10);
			output.WriteString(ClusterId);
		}
		if (clusterState_ != null)
		{
			output.WriteRawTag(18);
			output.WriteMessage(ClusterState);
		}
		if (_unknownFields != null)
			_unknownFields.WriteTo(ref output);
	}

	[DebuggerNonUserCode]
	[GeneratedCode("protoc", null)]
	public int CalculateSize()
	{
		int size = 0;
		if (ClusterId.Length != 0)
			size += 1 + CodedOutputStream.ComputeStringSize(ClusterId);
		if (clusterState_ != null)
			size += 1 + CodedOutputStream.ComputeMessageSize(ClusterState);
		if (_unknownFields != null)
			size += _unknownFields.CalculateSize();
		return size;
	}

	[DebuggerNonUserCode]
	[GeneratedCode("protoc", null)]
	public void MergeFrom(CommandSyncState other)
	{
		if (other == null)
			return;
		if (other.ClusterId.Length != 0)
			ClusterId = other.ClusterId;
		if (other.clusterState_ != null)
		{
			if (clusterState_ == null)
				ClusterState = new ClusterState();
			ClusterState.MergeFrom(other.ClusterState);
		}
		_unknownFields = UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
	}

	[DebuggerNonUserCode]
	[GeneratedCode("protoc", null)]
	public void MergeFrom(CodedInputStream input)
	{
		input.ReadRawMessage(this);
	}

	[DebuggerNonUserCode]
	[GeneratedCode("protoc", null)]
	void IBufferMessage.InternalMergeFrom(ref ParseContext input)
	{
		uint tag;
		while ((tag = input.ReadTag()) != 0)
		{
			switch (tag)
			{
				default:
					_unknownFields = UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
					break;
				case 10:
					ClusterId = input.ReadString();
					break;
				case 18:
					if (clusterState_ == null)
						ClusterState = new ClusterState();
					input.ReadMessage(ClusterState);
					break;
			}
		}
	}

	public string GetDisplayString()
	{
		string idStr = SKvmLogger.BuildPrivacyText(new[] { new PrivacyValue(PrivacyType.ClusterID, ClusterId) });
		StringBuilder sb = new StringBuilder();
		sb.Append("{ ");
		sb.Append($"clusterId:{idStr}, ");
		sb.Append($"clusterState:{ClusterState?.GetDisplayString()}");
		sb.Append(" }");
		return sb.ToString();
	}
}
