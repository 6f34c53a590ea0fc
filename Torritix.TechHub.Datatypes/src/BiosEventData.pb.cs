#pragma warning disable 1591, 0612, 3021, 8981
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using pbwkt = global::Google.Protobuf.WellKnownTypes;
using Torritix.TechHub.Metadata;
using Torritix.TechHub.Sdk.Common.Identifiers;
using Torritix.TechHub.Sdk.Metadata;

namespace Torritix.TechHub.Datatypes {

  public enum ChargerEventCause {
    [pbr::OriginalName("Unknown")] Unknown = 0,
    [pbr::OriginalName("LessThanSysMin")] LessThanSysMin = 1,
    [pbr::OriginalName("LessThanExpCharge")] LessThanExpCharge = 2,
    [pbr::OriginalName("LessThanSysNvdc")] LessThanSysNvdc = 3,
    [pbr::OriginalName("DockLessThanSysMin")] DockLessThanSysMin = 4,
    [pbr::OriginalName("NbLessThanSysMin")] NbLessThanSysMin = 5,
    [pbr::OriginalName("DockLessThanExpCharge")] DockLessThanExpCharge = 6,
    [pbr::OriginalName("NbLessThanExpCharge")] NbLessThanExpCharge = 7,
    [pbr::OriginalName("DockUnknonw")] DockUnknonw = 8,
    [pbr::OriginalName("NbUnknown")] NbUnknown = 9,
    [pbr::OriginalName("NonPdPort")] NonPdPort = 10,
    [pbr::OriginalName("OverPowerRequest")] OverPowerRequest = 11,
    [pbr::OriginalName("DockOnNonPowerPort")] DockOnNonPowerPort = 12,
    [pbr::OriginalName("OverCurrent")] OverCurrent = 13,
    [pbr::OriginalName("MultiplePowerSources")] MultiplePowerSources = 14,
  }

  public sealed partial class BiosEventData : pb::IMessage<BiosEventData>, IMetadataProvider<CollectionDatatypeMetadata> {
    private static readonly pb::MessageParser<BiosEventData> _parser = new pb::MessageParser<BiosEventData>(() => new BiosEventData());
    private pb::UnknownFieldSet _unknownFields;
    public static pb::MessageParser<BiosEventData> Parser { get { return _parser; } }
    public static pbr::MessageDescriptor Descriptor { get { return BiosEventDataReflection.Descriptor.MessageTypes[0]; } }
    pbr::MessageDescriptor pb::IMessage.Descriptor { get { return Descriptor; } }
    public BiosEventData() { }
    public BiosEventData(BiosEventData other) : this() {
      type_ = other.type_;
      rawData_ = other.rawData_;
      timeStamp_ = other.timeStamp_ != null ? other.timeStamp_.Clone() : null;
      _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
    }
    public BiosEventData Clone() { return new BiosEventData(this); }
    public const int TypeFieldNumber = 1;
    private global::Torritix.TechHub.Datatypes.BiosEventData.Types.EventType type_;
    public global::Torritix.TechHub.Datatypes.BiosEventData.Types.EventType Type { get { return type_; } set { type_ = value; } }
    public const int RawDataFieldNumber = 2;
    private pb::ByteString rawData_ = pb::ByteString.Empty;
    public pb::ByteString RawData { get { return rawData_; } set { rawData_ = pb::ProtoPreconditions.CheckNotNull(value, "value"); } }
    public const int TimeStampFieldNumber = 3;
    private pbwkt::Timestamp timeStamp_;
    public pbwkt::Timestamp TimeStamp { get { return timeStamp_; } set { timeStamp_ = value; } }
    public override bool Equals(object other) { return Equals(other as BiosEventData); }
    public bool Equals(BiosEventData other) {
      if (ReferenceEquals(other, null)) return false;
      if (ReferenceEquals(other, this)) return true;
      if (!object.Equals(type_, other.type_)) return false;
      if (!object.Equals(rawData_, other.rawData_)) return false;
      if (!object.Equals(timeStamp_, other.timeStamp_)) return false;
      return Equals(_unknownFields, other._unknownFields);
    }
    public override int GetHashCode() {
      int hash = 1;
      if (type_ != 0) hash ^= type_.GetHashCode();
      if (rawData_.Length != 0) hash ^= rawData_.GetHashCode();
      if (timeStamp_ != null) hash ^= timeStamp_.GetHashCode();
      if (_unknownFields != null) hash ^= _unknownFields.GetHashCode();
      return hash;
    }
    public override string ToString() { return pb::JsonFormatter.ToDiagnosticString(this); }
    public void WriteTo(pb::CodedOutputStream output) {
      if (type_ != 0) { output.WriteRawTag(8); output.WriteEnum((int) type_); }
      if (rawData_.Length != 0) { output.WriteRawTag(18); output.WriteBytes(rawData_); }
      if (timeStamp_ != null) { output.WriteRawTag(26); output.WriteMessage(timeStamp_); }
      if (_unknownFields != null) _unknownFields.WriteTo(output);
    }
    public int CalculateSize() {
      int size = 0;
      if (type_ != 0) size += 1 + pb::CodedOutputStream.ComputeEnumSize((int) type_);
      if (rawData_.Length != 0) size += 1 + pb::CodedOutputStream.ComputeBytesSize(rawData_);
      if (timeStamp_ != null) size += 1 + pb::CodedOutputStream.ComputeMessageSize(timeStamp_);
      if (_unknownFields != null) size += _unknownFields.CalculateSize();
      return size;
    }
    public void MergeFrom(BiosEventData other) {
      if (other == null) return;
      if (other.type_ != 0) type_ = other.type_;
      if (other.rawData_.Length != 0) rawData_ = other.rawData_;
      if (other.timeStamp_ != null) { if (timeStamp_ == null) timeStamp_ = new pbwkt::Timestamp(); timeStamp_.MergeFrom(other.timeStamp_); }
      _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }
    public void MergeFrom(pb::CodedInputStream input) {
      uint tag;
      while ((tag = input.ReadTag()) != 0) {
        switch(tag) {
          default:
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, input);
            break;
          case 8: type_ = (global::Torritix.TechHub.Datatypes.BiosEventData.Types.EventType) input.ReadEnum(); break;
          case 18: rawData_ = input.ReadBytes(); break;
          case 26: if (timeStamp_ == null) timeStamp_ = new pbwkt::Timestamp(); input.ReadMessage(timeStamp_); break;
        }
      }
    }
    public CollectionDatatypeMetadata Metadata { get; } = _metadata;
    private static readonly CollectionDatatypeMetadata _metadata = new
    (
        new DatatypeId("{8d7c2a1e-5b3f-4a96-9e0d-2f6c1b7a4e10}"),
        "BiosEventData",
        CommonValues.Version1,
        CommodityType.ComputeIndividual,
        "BiosEventData.proto",
        DatatypeState.Preliminary,
        CollectionTrigger.Event,
        Volatility.High,
        TimeSpan.FromDays(1),
        TimeSpan.FromMinutes(1)
    )
    {
        Description = "BIOS event with its raw data"
    };
    public static partial class Types {
      public enum EventType {
        [pbr::OriginalName("Unknown")] Unknown = 0,
        [pbr::OriginalName("Acsti")] Acsti = 1,
        [pbr::OriginalName("SystemEvent")] SystemEvent = 2,
      }
    }
  }

  public sealed partial class ChargerBiosEventInfo : pb::IMessage<ChargerBiosEventInfo>, IMetadataProvider<CollectionDatatypeMetadata> {
    private static readonly pb::MessageParser<ChargerBiosEventInfo> _parser = new pb::MessageParser<ChargerBiosEventInfo>(() => new ChargerBiosEventInfo());
    private pb::UnknownFieldSet _unknownFields;
    public static pb::MessageParser<ChargerBiosEventInfo> Parser { get { return _parser; } }
    public static pbr::MessageDescriptor Descriptor { get { return BiosEventDataReflection.Descriptor.MessageTypes[1]; } }
    pbr::MessageDescriptor pb::IMessage.Descriptor { get { return Descriptor; } }
    public ChargerBiosEventInfo() { }
    public ChargerBiosEventInfo(ChargerBiosEventInfo other) : this() {
      timestamp_ = other.timestamp_ != null ? other.timestamp_.Clone() : null;
      attachedAdapterWattage_ = other.attachedAdapterWattage_;
      minimumRequiredAdapterWattage_ = other.minimumRequiredAdapterWattage_;
      impacts_ = other.impacts_.Clone();
      causes_ = other.causes_.Clone();
      _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
    }
    public ChargerBiosEventInfo Clone() { return new ChargerBiosEventInfo(this); }
    public const int TimestampFieldNumber = 1;
    private pbwkt::Timestamp timestamp_;
    public pbwkt::Timestamp Timestamp { get { return timestamp_; } set { timestamp_ = value; } }
    public const int AttachedAdapterWattageFieldNumber = 2;
    private static readonly pb::FieldCodec<uint?> _single_attachedAdapterWattage_codec = pb::FieldCodec.ForStructWrapper<uint>(18);
    private uint? attachedAdapterWattage_;
    public uint? AttachedAdapterWattage { get { return attachedAdapterWattage_; } set { attachedAdapterWattage_ = value; } }
    public const int MinimumRequiredAdapterWattageFieldNumber = 3;
    private static readonly pb::FieldCodec<uint?> _single_minimumRequiredAdapterWattage_codec = pb::FieldCodec.ForStructWrapper<uint>(26);
    private uint? minimumRequiredAdapterWattage_;
    public uint? MinimumRequiredAdapterWattage { get { return minimumRequiredAdapterWattage_; } set { minimumRequiredAdapterWattage_ = value; } }
    public const int ImpactsFieldNumber = 4;
    private static readonly pb::FieldCodec<global::Torritix.TechHub.Datatypes.SystemImpact> _repeated_impacts_codec = pb::FieldCodec.ForEnum(34, x => (int) x, x => (global::Torritix.TechHub.Datatypes.SystemImpact) x);
    private readonly pbc::RepeatedField<global::Torritix.TechHub.Datatypes.SystemImpact> impacts_ = new pbc::RepeatedField<global::Torritix.TechHub.Datatypes.SystemImpact>();
    public pbc::RepeatedField<global::Torritix.TechHub.Datatypes.SystemImpact> Impacts { get { return impacts_; } }
    public const int CausesFieldNumber = 5;
    private static readonly pb::FieldCodec<global::Torritix.TechHub.Datatypes.ChargerEventCause> _repeated_causes_codec = pb::FieldCodec.ForEnum(42, x => (int) x, x => (global::Torritix.TechHub.Datatypes.ChargerEventCause) x);
    private readonly pbc::RepeatedField<global::Torritix.TechHub.Datatypes.ChargerEventCause> causes_ = new pbc::RepeatedField<global::Torritix.TechHub.Datatypes.ChargerEventCause>();
    public pbc::RepeatedField<global::Torritix.TechHub.Datatypes.ChargerEventCause> Causes { get { return causes_; } }
    public override bool Equals(object other) { return Equals(other as ChargerBiosEventInfo); }
    public bool Equals(ChargerBiosEventInfo other) {
      if (ReferenceEquals(other, null)) return false;
      if (ReferenceEquals(other, this)) return true;
      if (!object.Equals(timestamp_, other.timestamp_)) return false;
      if (!object.Equals(attachedAdapterWattage_, other.attachedAdapterWattage_)) return false;
      if (!object.Equals(minimumRequiredAdapterWattage_, other.minimumRequiredAdapterWattage_)) return false;
      if (!impacts_.Equals(other.impacts_)) return false;
      if (!causes_.Equals(other.causes_)) return false;
      return Equals(_unknownFields, other._unknownFields);
    }
    public override int GetHashCode() {
      int hash = 1;
      if (timestamp_ != null) hash ^= timestamp_.GetHashCode();
      if (attachedAdapterWattage_ != null) hash ^= attachedAdapterWattage_.GetHashCode();
      if (minimumRequiredAdapterWattage_ != null) hash ^= minimumRequiredAdapterWattage_.GetHashCode();
      hash ^= impacts_.GetHashCode();
      hash ^= causes_.GetHashCode();
      if (_unknownFields != null) hash ^= _unknownFields.GetHashCode();
      return hash;
    }
    public override string ToString() { return pb::JsonFormatter.ToDiagnosticString(this); }
    public void WriteTo(pb::CodedOutputStream output) {
      if (timestamp_ != null) { output.WriteRawTag(10); output.WriteMessage(timestamp_); }
      if (attachedAdapterWattage_ != null) _single_attachedAdapterWattage_codec.WriteTagAndValue(output, AttachedAdapterWattage);
      if (minimumRequiredAdapterWattage_ != null) _single_minimumRequiredAdapterWattage_codec.WriteTagAndValue(output, MinimumRequiredAdapterWattage);
      impacts_.WriteTo(output, _repeated_impacts_codec);
      causes_.WriteTo(output, _repeated_causes_codec);
      if (_unknownFields != null) _unknownFields.WriteTo(output);
    }
    public int CalculateSize() {
      int size = 0;
      if (timestamp_ != null) size += 1 + pb::CodedOutputStream.ComputeMessageSize(timestamp_);
      if (attachedAdapterWattage_ != null) size += _single_attachedAdapterWattage_codec.CalculateSizeWithTag(AttachedAdapterWattage);
      if (minimumRequiredAdapterWattage_ != null) size += _single_minimumRequiredAdapterWattage_codec.CalculateSizeWithTag(MinimumRequiredAdapterWattage);
      size += impacts_.CalculateSize(_repeated_impacts_codec);
      size += causes_.CalculateSize(_repeated_causes_codec);
      if (_unknownFields != null) size += _unknownFields.CalculateSize();
      return size;
    }
    public void MergeFrom(ChargerBiosEventInfo other) {
      if (other == null) return;
      if (other.timestamp_ != null) { if (timestamp_ == null) timestamp_ = new pbwkt::Timestamp(); timestamp_.MergeFrom(other.timestamp_); }
      if (other.attachedAdapterWattage_ != null) attachedAdapterWattage_ = other.attachedAdapterWattage_;
      if (other.minimumRequiredAdapterWattage_ != null) minimumRequiredAdapterWattage_ = other.minimumRequiredAdapterWattage_;
      impacts_.Add(other.impacts_);
      causes_.Add(other.causes_);
      _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }
    public void MergeFrom(pb::CodedInputStream input) {
      uint tag;
      while ((tag = input.ReadTag()) != 0) {
        switch(tag) {
          default:
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, input);
            break;
          case 10: if (timestamp_ == null) timestamp_ = new pbwkt::Timestamp(); input.ReadMessage(timestamp_); break;
          case 18: { uint? value = _single_attachedAdapterWattage_codec.Read(input); if (attachedAdapterWattage_ == null || value != 0) AttachedAdapterWattage = value; break; }
          case 26: { uint? value = _single_minimumRequiredAdapterWattage_codec.Read(input); if (minimumRequiredAdapterWattage_ == null || value != 0) MinimumRequiredAdapterWattage = value; break; }
          case 34: case 32: impacts_.AddEntriesFrom(input, _repeated_impacts_codec); break;
          case 42: case 40: causes_.AddEntriesFrom(input, _repeated_causes_codec); break;
        }
      }
    }
    public CollectionDatatypeMetadata Metadata { get; } = _metadata;
    private static readonly CollectionDatatypeMetadata _metadata = new
    (
        new DatatypeId("{3e9b6f42-7c1d-4e85-a2b0-9d4f8c6e1a27}"),
        "ChargerBiosEventInfo",
        CommonValues.Version1,
        CommodityType.ComputeIndividual,
        "BiosEventData.proto",
        DatatypeState.Preliminary,
        CollectionTrigger.Event,
        Volatility.High,
        TimeSpan.FromDays(1),
        TimeSpan.FromMinutes(1)
    )
    {
        Description = "Charger event parsed from a BIOS system event"
    };
  }

}

#endregion Designer generated code
