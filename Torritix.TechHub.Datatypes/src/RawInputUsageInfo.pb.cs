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

  /// <summary>
  /// Kind of raw-input device. The C# names are the analyzer's; the wire names keep the collector's Rawinput prefix.
  /// </summary>
  public enum RawInputType {
    [pbr::OriginalName("RawinputUndefined")] Unknown = 0,
    [pbr::OriginalName("RawinputKeyboard")] Keyboard = 1,
    [pbr::OriginalName("RawinputMouse")] Mouse = 2,
    [pbr::OriginalName("RawinputPen")] Touchpad = 3,
    [pbr::OriginalName("RawinputTouch")] Touchscreen = 4,
  }

  /// <summary>
  /// Total usage of one kind of raw-input device.
  /// </summary>
  public sealed partial class RawInputUsageData : pb::IMessage<RawInputUsageData> {
    private static readonly pb::MessageParser<RawInputUsageData> _parser = new pb::MessageParser<RawInputUsageData>(() => new RawInputUsageData());
    private pb::UnknownFieldSet _unknownFields;
    public static pb::MessageParser<RawInputUsageData> Parser { get { return _parser; } }
    public static pbr::MessageDescriptor Descriptor { get { return global::Torritix.TechHub.Datatypes.RawInputUsageInfoReflection.Descriptor.MessageTypes[0]; } }
    pbr::MessageDescriptor pb::IMessage.Descriptor { get { return Descriptor; } }

    public RawInputUsageData() { }

    public RawInputUsageData(RawInputUsageData other) : this() {
      type_ = other.type_;
      totalUsage_ = other.totalUsage_ != null ? other.totalUsage_.Clone() : null;
      _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
    }

    public RawInputUsageData Clone() { return new RawInputUsageData(this); }

    public const int TypeFieldNumber = 1;
    private global::Torritix.TechHub.Datatypes.RawInputType type_ = global::Torritix.TechHub.Datatypes.RawInputType.Unknown;
    public global::Torritix.TechHub.Datatypes.RawInputType Type { get { return type_; } set { type_ = value; } }

    public const int TotalUsageFieldNumber = 2;
    private pbwkt::Duration totalUsage_;
    public pbwkt::Duration TotalUsage { get { return totalUsage_; } set { totalUsage_ = value; } }

    public override bool Equals(object other) { return Equals(other as RawInputUsageData); }

    public bool Equals(RawInputUsageData other) {
      if (ReferenceEquals(other, null)) return false;
      if (ReferenceEquals(other, this)) return true;
      if (Type != other.Type) return false;
      if (!object.Equals(TotalUsage, other.TotalUsage)) return false;
      return Equals(_unknownFields, other._unknownFields);
    }

    public override int GetHashCode() {
      int hash = 1;
      if (Type != global::Torritix.TechHub.Datatypes.RawInputType.Unknown) hash ^= Type.GetHashCode();
      if (totalUsage_ != null) hash ^= TotalUsage.GetHashCode();
      if (_unknownFields != null) hash ^= _unknownFields.GetHashCode();
      return hash;
    }

    public override string ToString() { return pb::JsonFormatter.ToDiagnosticString(this); }

    public void WriteTo(pb::CodedOutputStream output) {
      if (Type != global::Torritix.TechHub.Datatypes.RawInputType.Unknown) {
        output.WriteRawTag(8);
        output.WriteEnum((int) Type);
      }
      if (totalUsage_ != null) {
        output.WriteRawTag(18);
        output.WriteMessage(TotalUsage);
      }
      if (_unknownFields != null) _unknownFields.WriteTo(output);
    }

    public int CalculateSize() {
      int size = 0;
      if (Type != global::Torritix.TechHub.Datatypes.RawInputType.Unknown) size += 1 + pb::CodedOutputStream.ComputeEnumSize((int) Type);
      if (totalUsage_ != null) size += 1 + pb::CodedOutputStream.ComputeMessageSize(TotalUsage);
      if (_unknownFields != null) size += _unknownFields.CalculateSize();
      return size;
    }

    public void MergeFrom(RawInputUsageData other) {
      if (other == null) return;
      if (other.Type != global::Torritix.TechHub.Datatypes.RawInputType.Unknown) Type = other.Type;
      if (other.totalUsage_ != null) {
        if (totalUsage_ == null) TotalUsage = new pbwkt::Duration();
        TotalUsage.MergeFrom(other.TotalUsage);
      }
      _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }

    public void MergeFrom(pb::CodedInputStream input) {
      uint tag;
      while ((tag = input.ReadTag()) != 0) {
        switch(tag) {
          default:
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, input);
            break;
          case 8: {
            Type = (global::Torritix.TechHub.Datatypes.RawInputType) input.ReadEnum();
            break;
          }
          case 18: {
            if (totalUsage_ == null) TotalUsage = new pbwkt::Duration();
            input.ReadMessage(TotalUsage);
            break;
          }
        }
      }
    }
  }

  /// <summary>
  /// Usage of the raw-input devices over the sampling interval.
  /// </summary>
  public sealed partial class RawInputUsageInfo : pb::IMessage<RawInputUsageInfo>, IMetadataProvider<CollectionDatatypeMetadata> {
    private static readonly pb::MessageParser<RawInputUsageInfo> _parser = new pb::MessageParser<RawInputUsageInfo>(() => new RawInputUsageInfo());
    private pb::UnknownFieldSet _unknownFields;
    public static pb::MessageParser<RawInputUsageInfo> Parser { get { return _parser; } }
    public static pbr::MessageDescriptor Descriptor { get { return global::Torritix.TechHub.Datatypes.RawInputUsageInfoReflection.Descriptor.MessageTypes[1]; } }
    pbr::MessageDescriptor pb::IMessage.Descriptor { get { return Descriptor; } }

    public RawInputUsageInfo() { }

    public RawInputUsageInfo(RawInputUsageInfo other) : this() {
      samplingInterval_ = other.samplingInterval_ != null ? other.samplingInterval_.Clone() : null;
      data_ = other.data_.Clone();
      _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
    }

    public RawInputUsageInfo Clone() { return new RawInputUsageInfo(this); }

    public const int SamplingIntervalFieldNumber = 1;
    private pbwkt::Duration samplingInterval_;
    public pbwkt::Duration SamplingInterval { get { return samplingInterval_; } set { samplingInterval_ = value; } }

    public const int DataFieldNumber = 2;
    private static readonly pb::FieldCodec<global::Torritix.TechHub.Datatypes.RawInputUsageData> _repeated_data_codec
        = pb::FieldCodec.ForMessage(18, global::Torritix.TechHub.Datatypes.RawInputUsageData.Parser);
    private readonly pbc::RepeatedField<global::Torritix.TechHub.Datatypes.RawInputUsageData> data_ = new pbc::RepeatedField<global::Torritix.TechHub.Datatypes.RawInputUsageData>();
    public pbc::RepeatedField<global::Torritix.TechHub.Datatypes.RawInputUsageData> Data { get { return data_; } }

    public override bool Equals(object other) { return Equals(other as RawInputUsageInfo); }

    public bool Equals(RawInputUsageInfo other) {
      if (ReferenceEquals(other, null)) return false;
      if (ReferenceEquals(other, this)) return true;
      if (!object.Equals(SamplingInterval, other.SamplingInterval)) return false;
      if (!data_.Equals(other.data_)) return false;
      return Equals(_unknownFields, other._unknownFields);
    }

    public override int GetHashCode() {
      int hash = 1;
      if (samplingInterval_ != null) hash ^= SamplingInterval.GetHashCode();
      hash ^= data_.GetHashCode();
      if (_unknownFields != null) hash ^= _unknownFields.GetHashCode();
      return hash;
    }

    public override string ToString() { return pb::JsonFormatter.ToDiagnosticString(this); }

    public void WriteTo(pb::CodedOutputStream output) {
      if (samplingInterval_ != null) {
        output.WriteRawTag(10);
        output.WriteMessage(SamplingInterval);
      }
      data_.WriteTo(output, _repeated_data_codec);
      if (_unknownFields != null) _unknownFields.WriteTo(output);
    }

    public int CalculateSize() {
      int size = 0;
      if (samplingInterval_ != null) size += 1 + pb::CodedOutputStream.ComputeMessageSize(SamplingInterval);
      size += data_.CalculateSize(_repeated_data_codec);
      if (_unknownFields != null) size += _unknownFields.CalculateSize();
      return size;
    }

    public void MergeFrom(RawInputUsageInfo other) {
      if (other == null) return;
      if (other.samplingInterval_ != null) {
        if (samplingInterval_ == null) SamplingInterval = new pbwkt::Duration();
        SamplingInterval.MergeFrom(other.SamplingInterval);
      }
      data_.Add(other.data_);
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
            if (samplingInterval_ == null) SamplingInterval = new pbwkt::Duration();
            input.ReadMessage(SamplingInterval);
            break;
          }
          case 18: {
            data_.AddEntriesFrom(input, _repeated_data_codec);
            break;
          }
        }
      }
    }

    public CollectionDatatypeMetadata Metadata { get; } = _metadata;

    private static readonly CollectionDatatypeMetadata _metadata = new
    (
        new DatatypeId("{5b0e3c8a-6f0d-4d52-9a55-7f2f0b1c4e61}"),
        "RawInputUsageInfo",
        CommonValues.Version1,
        CommodityType.ComputeIndividual,
        "RawInputUsageInfo.proto",
        DatatypeState.Preliminary,
        CollectionTrigger.Periodic,
        Volatility.High,
        TimeSpan.FromDays(1),
        TimeSpan.FromMinutes(1)
    )
    {
        Description = "Usage of the raw-input devices"
    };
  }
}

#endregion Designer generated code
