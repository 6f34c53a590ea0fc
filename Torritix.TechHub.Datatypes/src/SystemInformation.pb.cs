#pragma warning disable 1591, 0612, 3021, 8981
#region Designer generated code

using pb = global::Google.Protobuf;
using pbr = global::Google.Protobuf.Reflection;
using Torritix.TechHub.Metadata;
using Torritix.TechHub.Sdk.Common.Identifiers;
using Torritix.TechHub.Sdk.Metadata;

namespace Torritix.TechHub.Datatypes {

  /// <summary>
  /// The machine the agent runs on, as the transmitters tell the server
  /// </summary>
  public sealed partial class SystemInformation : pb::IMessage<SystemInformation>, IMetadataProvider<CollectionDatatypeMetadata> {
    private static readonly pb::MessageParser<SystemInformation> _parser = new pb::MessageParser<SystemInformation>(() => new SystemInformation());
    private pb::UnknownFieldSet _unknownFields;
    public static pb::MessageParser<SystemInformation> Parser { get { return _parser; } }
    public static pbr::MessageDescriptor Descriptor { get { return global::Torritix.TechHub.Datatypes.SystemInformationReflection.Descriptor.MessageTypes[0]; } }
    pbr::MessageDescriptor pb::IMessage.Descriptor { get { return Descriptor; } }

    public SystemInformation() { }

    public SystemInformation(SystemInformation other) : this() {
      hostname_ = other.hostname_;
      assetTag_ = other.assetTag_;
      _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
    }

    public SystemInformation Clone() { return new SystemInformation(this); }

    public const int HostnameFieldNumber = 1;
    private string hostname_ = "";
    public string Hostname { get { return hostname_; } set { hostname_ = pb::ProtoPreconditions.CheckNotNull(value, "value"); } }

    public const int AssetTagFieldNumber = 2;
    private string assetTag_ = "";
    public string AssetTag { get { return assetTag_; } set { assetTag_ = pb::ProtoPreconditions.CheckNotNull(value, "value"); } }

    public override bool Equals(object other) { return Equals(other as SystemInformation); }

    public bool Equals(SystemInformation other) {
      if (ReferenceEquals(other, null)) return false;
      if (ReferenceEquals(other, this)) return true;
      if (Hostname != other.Hostname) return false;
      if (AssetTag != other.AssetTag) return false;
      return Equals(_unknownFields, other._unknownFields);
    }

    public override int GetHashCode() {
      int hash = 1;
      if (Hostname.Length != 0) hash ^= Hostname.GetHashCode();
      if (AssetTag.Length != 0) hash ^= AssetTag.GetHashCode();
      if (_unknownFields != null) hash ^= _unknownFields.GetHashCode();
      return hash;
    }

    public override string ToString() { return pb::JsonFormatter.ToDiagnosticString(this); }

    public void WriteTo(pb::CodedOutputStream output) {
      if (Hostname.Length != 0) {
        output.WriteRawTag(10);
        output.WriteString(Hostname);
      }
      if (AssetTag.Length != 0) {
        output.WriteRawTag(18);
        output.WriteString(AssetTag);
      }
      if (_unknownFields != null) _unknownFields.WriteTo(output);
    }

    public int CalculateSize() {
      int size = 0;
      if (Hostname.Length != 0) size += 1 + pb::CodedOutputStream.ComputeStringSize(Hostname);
      if (AssetTag.Length != 0) size += 1 + pb::CodedOutputStream.ComputeStringSize(AssetTag);
      if (_unknownFields != null) size += _unknownFields.CalculateSize();
      return size;
    }

    public void MergeFrom(SystemInformation other) {
      if (other == null) return;
      if (other.Hostname.Length != 0) Hostname = other.Hostname;
      if (other.AssetTag.Length != 0) AssetTag = other.AssetTag;
      _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }

    public void MergeFrom(pb::CodedInputStream input) {
      uint tag;
      while ((tag = input.ReadTag()) != 0) {
        switch(tag) {
          default:
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, input);
            break;
          case 10: {
            Hostname = input.ReadString();
            break;
          }
          case 18: {
            AssetTag = input.ReadString();
            break;
          }
        }
      }
    }

    public CollectionDatatypeMetadata Metadata { get; } = _metadata;

    private static readonly CollectionDatatypeMetadata _metadata = new
    (
        new DatatypeId("{3c1f7d52-8b4e-4a3d-9e61-2f5a7c0d9b14}"),
        "SystemInformation",
        CommonValues.Version1,
        CommodityType.ComputeIndividual,
        "SystemInformation.proto",
        DatatypeState.Preliminary,
        CollectionTrigger.OnDemandRequest,
        Volatility.Low,
        TimeSpan.FromDays(1),
        TimeSpan.FromDays(1)
    )
    {
        Description = "The machine the agent runs on, as the transmitters tell the server"
    };
  }

  /// <summary>
  /// The operating system of the machine, as the transmitters tell the server
  /// </summary>
  public sealed partial class OperatingSystemInfo : pb::IMessage<OperatingSystemInfo>, IMetadataProvider<CollectionDatatypeMetadata> {
    private static readonly pb::MessageParser<OperatingSystemInfo> _parser = new pb::MessageParser<OperatingSystemInfo>(() => new OperatingSystemInfo());
    private pb::UnknownFieldSet _unknownFields;
    public static pb::MessageParser<OperatingSystemInfo> Parser { get { return _parser; } }
    public static pbr::MessageDescriptor Descriptor { get { return global::Torritix.TechHub.Datatypes.SystemInformationReflection.Descriptor.MessageTypes[1]; } }
    pbr::MessageDescriptor pb::IMessage.Descriptor { get { return Descriptor; } }

    public OperatingSystemInfo() { }

    public OperatingSystemInfo(OperatingSystemInfo other) : this() {
      name_ = other.name_;
      version_ = other.version_;
      _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
    }

    public OperatingSystemInfo Clone() { return new OperatingSystemInfo(this); }

    public const int NameFieldNumber = 1;
    private string name_ = "";
    public string Name { get { return name_; } set { name_ = pb::ProtoPreconditions.CheckNotNull(value, "value"); } }

    public const int VersionFieldNumber = 2;
    private string version_ = "";
    public string Version { get { return version_; } set { version_ = pb::ProtoPreconditions.CheckNotNull(value, "value"); } }

    public override bool Equals(object other) { return Equals(other as OperatingSystemInfo); }

    public bool Equals(OperatingSystemInfo other) {
      if (ReferenceEquals(other, null)) return false;
      if (ReferenceEquals(other, this)) return true;
      if (Name != other.Name) return false;
      if (Version != other.Version) return false;
      return Equals(_unknownFields, other._unknownFields);
    }

    public override int GetHashCode() {
      int hash = 1;
      if (Name.Length != 0) hash ^= Name.GetHashCode();
      if (Version.Length != 0) hash ^= Version.GetHashCode();
      if (_unknownFields != null) hash ^= _unknownFields.GetHashCode();
      return hash;
    }

    public override string ToString() { return pb::JsonFormatter.ToDiagnosticString(this); }

    public void WriteTo(pb::CodedOutputStream output) {
      if (Name.Length != 0) {
        output.WriteRawTag(10);
        output.WriteString(Name);
      }
      if (Version.Length != 0) {
        output.WriteRawTag(18);
        output.WriteString(Version);
      }
      if (_unknownFields != null) _unknownFields.WriteTo(output);
    }

    public int CalculateSize() {
      int size = 0;
      if (Name.Length != 0) size += 1 + pb::CodedOutputStream.ComputeStringSize(Name);
      if (Version.Length != 0) size += 1 + pb::CodedOutputStream.ComputeStringSize(Version);
      if (_unknownFields != null) size += _unknownFields.CalculateSize();
      return size;
    }

    public void MergeFrom(OperatingSystemInfo other) {
      if (other == null) return;
      if (other.Name.Length != 0) Name = other.Name;
      if (other.Version.Length != 0) Version = other.Version;
      _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }

    public void MergeFrom(pb::CodedInputStream input) {
      uint tag;
      while ((tag = input.ReadTag()) != 0) {
        switch(tag) {
          default:
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, input);
            break;
          case 10: {
            Name = input.ReadString();
            break;
          }
          case 18: {
            Version = input.ReadString();
            break;
          }
        }
      }
    }

    public CollectionDatatypeMetadata Metadata { get; } = _metadata;

    private static readonly CollectionDatatypeMetadata _metadata = new
    (
        new DatatypeId("{7a2e4b90-1d6c-4f85-b3a7-5c9e0f1d2a36}"),
        "OperatingSystemInfo",
        CommonValues.Version1,
        CommodityType.ComputeIndividual,
        "SystemInformation.proto",
        DatatypeState.Preliminary,
        CollectionTrigger.OnDemandRequest,
        Volatility.Low,
        TimeSpan.FromDays(1),
        TimeSpan.FromDays(1)
    )
    {
        Description = "The operating system of the machine, as the transmitters tell the server"
    };
  }
}

#endregion Designer generated code
