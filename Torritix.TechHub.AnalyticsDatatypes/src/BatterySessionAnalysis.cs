using System;
using System.CodeDom.Compiler;
using System.Diagnostics;
using Google.Protobuf;
using Google.Protobuf.Collections;
using Google.Protobuf.Reflection;

using Torritix.TechHub.Datatypes;
using Torritix.TechHub.Metadata;
using Torritix.TechHub.Metadata.Interfaces;
using Torritix.TechHub.Sdk.Common.Identifiers;
using Torritix.TechHub.Sdk.Metadata;

namespace Torritix.TechHub.AnalyticsDatatypes;
[DebuggerDisplay("{ToString(),nq}")]
public sealed class BatterySessionAnalysis :
  IMessage<BatterySessionAnalysis>,
  IEquatable<BatterySessionAnalysis>,
  IDeepCloneable<BatterySessionAnalysis>,
  IBufferMessage,
  IMetadataProvider<AnalysisDatatypeMetadata>
{
  private static readonly MessageParser<BatterySessionAnalysis> _parser = new(() => new BatterySessionAnalysis());
  private UnknownFieldSet _unknownFields;

  public const int HoursOnFieldNumber = 1;
  private static readonly FieldCodec<float?> _single_hoursOn_codec = FieldCodec.ForStructWrapper<float>(10);
  private float? hoursOn_;

  public const int HoursOnAcFieldNumber = 2;
  private static readonly FieldCodec<float?> _single_hoursOnAc_codec = FieldCodec.ForStructWrapper<float>(18);
  private float? hoursOnAc_;

  public const int HoursOnBatteryFieldNumber = 3;
  private static readonly FieldCodec<float?> _single_hoursOnBattery_codec = FieldCodec.ForStructWrapper<float>(26);
  private float? hoursOnBattery_;

  public const int NumberOfAcInsertionFieldNumber = 4;
  private static readonly FieldCodec<int?> _single_numberOfAcInsertion_codec = FieldCodec.ForStructWrapper<int>(34);
  private int? numberOfAcInsertion_;

  public const int NumberOfBatteryInsertionFieldNumber = 5;
  private static readonly FieldCodec<int?> _single_numberOfBatteryInsertion_codec = FieldCodec.ForStructWrapper<int>(42);
  private int? numberOfBatteryInsertion_;

  public const int NumberOfBatterySessionFieldNumber = 6;
  private static readonly FieldCodec<int?> _single_numberOfBatterySession_codec = FieldCodec.ForStructWrapper<int>(50);
  private int? numberOfBatterySession_;

  public const int BatterySession0To30MinsFieldNumber = 7;
  private static readonly FieldCodec<int?> _single_batterySession0To30Mins_codec = FieldCodec.ForStructWrapper<int>(58);
  private int? batterySession0To30Mins_;

  public const int BatterySession31MinsTo1HrFieldNumber = 8;
  private static readonly FieldCodec<int?> _single_batterySession31MinsTo1Hr_codec = FieldCodec.ForStructWrapper<int>(66);
  private int? batterySession31MinsTo1Hr_;

  public const int BatterySession1HrTo2HrsFieldNumber = 9;
  private static readonly FieldCodec<int?> _single_batterySession1HrTo2Hrs_codec = FieldCodec.ForStructWrapper<int>(74);
  private int? batterySession1HrTo2Hrs_;

  public const int BatterySession2HrsTo3HrsFieldNumber = 10;
  private static readonly FieldCodec<int?> _single_batterySession2HrsTo3Hrs_codec = FieldCodec.ForStructWrapper<int>(82);
  private int? batterySession2HrsTo3Hrs_;

  public const int BatterySession3HrsTo4HrsFieldNumber = 11;
  private static readonly FieldCodec<int?> _single_batterySession3HrsTo4Hrs_codec = FieldCodec.ForStructWrapper<int>(90);
  private int? batterySession3HrsTo4Hrs_;

  public const int BatterySession4HrsTo6HrsFieldNumber = 12;
  private static readonly FieldCodec<int?> _single_batterySession4HrsTo6Hrs_codec = FieldCodec.ForStructWrapper<int>(98);
  private int? batterySession4HrsTo6Hrs_;

  public const int BatterySession6HrsTo8HrsFieldNumber = 13;
  private static readonly FieldCodec<int?> _single_batterySession6HrsTo8Hrs_codec = FieldCodec.ForStructWrapper<int>(106);
  private int? batterySession6HrsTo8Hrs_;

  public const int BatterySession8HrsTo12HrsFieldNumber = 14;
  private static readonly FieldCodec<int?> _single_batterySession8HrsTo12Hrs_codec = FieldCodec.ForStructWrapper<int>(114);
  private int? batterySession8HrsTo12Hrs_;

  public const int BatterySessionGreaterThanOrEqualTo12HrsFieldNumber = 15;
  private static readonly FieldCodec<int?> _single_batterySessionGreaterThanOrEqualTo12Hrs_codec = FieldCodec.ForStructWrapper<int>(122);
  private int? batterySessionGreaterThanOrEqualTo12Hrs_;

  private static readonly AnalysisDatatypeMetadata _metadata;

  static BatterySessionAnalysis()
  {
    _metadata = new(id: new DatatypeId("{8e082520-52c9-4647-b0cb-3cda551cd492}"),
      name: nameof(BatterySessionAnalysis),
      version: new("1.0.0.0"),
      commodity: CommodityType.Analysis,
      state: DatatypeState.Release,
      source: "BatterySessionAnalysis.proto",
      dependencies:
      [
        new CollectionDependencyRule<OsBootInfo>(RetrievalOptions.Last24Hours, 0),
        new CollectionDependencyRule<OsRestartShutdownInfo>(RetrievalOptions.Last24Hours, 0),
        new CollectionDependencyRule<ServiceStatus>(RetrievalOptions.LastFile, 1),
        new CollectionDependencyRule<PowerSource>(RetrievalOptions.LastFile, 0),
        new CollectionDependencyRule<PowerSourceChangeEvent>(RetrievalOptions.Last24Hours, 0),
      ]);
    _metadata.Description = "Battery session data analysis";
  }

  [DebuggerNonUserCode]
  [GeneratedCode("protoc", null)]
  public static MessageParser<BatterySessionAnalysis> Parser => _parser;

  [DebuggerNonUserCode]
  [GeneratedCode("protoc", null)]
  public static MessageDescriptor Descriptor => BatterySessionAnalysisReflection.Descriptor.MessageTypes[0];

  [DebuggerNonUserCode]
  [GeneratedCode("protoc", null)]
  MessageDescriptor IMessage.Descriptor => Descriptor;

  [DebuggerNonUserCode]
  [GeneratedCode("protoc", null)]
  public BatterySessionAnalysis()
  {
  }

  [DebuggerNonUserCode]
  [GeneratedCode("protoc", null)]
  public BatterySessionAnalysis(BatterySessionAnalysis other) : this()
  {
    HoursOn = other.HoursOn;
    HoursOnAc = other.HoursOnAc;
    HoursOnBattery = other.HoursOnBattery;
    NumberOfAcInsertion = other.NumberOfAcInsertion;
    NumberOfBatteryInsertion = other.NumberOfBatteryInsertion;
    NumberOfBatterySession = other.NumberOfBatterySession;
    BatterySession0To30Mins = other.BatterySession0To30Mins;
    BatterySession31MinsTo1Hr = other.BatterySession31MinsTo1Hr;
    BatterySession1HrTo2Hrs = other.BatterySession1HrTo2Hrs;
    BatterySession2HrsTo3Hrs = other.BatterySession2HrsTo3Hrs;
    BatterySession3HrsTo4Hrs = other.BatterySession3HrsTo4Hrs;
    BatterySession4HrsTo6Hrs = other.BatterySession4HrsTo6Hrs;
    BatterySession6HrsTo8Hrs = other.BatterySession6HrsTo8Hrs;
    BatterySession8HrsTo12Hrs = other.BatterySession8HrsTo12Hrs;
    BatterySessionGreaterThanOrEqualTo12Hrs = other.BatterySessionGreaterThanOrEqualTo12Hrs;
    _unknownFields = UnknownFieldSet.Clone(other._unknownFields);
  }

  [DebuggerNonUserCode]
  [GeneratedCode("protoc", null)]
  public BatterySessionAnalysis Clone() => new BatterySessionAnalysis(this);

  [DebuggerNonUserCode]
  [GeneratedCode("protoc", null)]
  public float? HoursOn
  {
    get { return hoursOn_; }
    set { hoursOn_ = value; }
  }

  [DebuggerNonUserCode]
  [GeneratedCode("protoc", null)]
  public float? HoursOnAc
  {
    get { return hoursOnAc_; }
    set { hoursOnAc_ = value; }
  }

  [DebuggerNonUserCode]
  [GeneratedCode("protoc", null)]
  public float? HoursOnBattery
  {
    get { return hoursOnBattery_; }
    set { hoursOnBattery_ = value; }
  }

  [DebuggerNonUserCode]
  [GeneratedCode("protoc", null)]
  public int? NumberOfAcInsertion
  {
    get { return numberOfAcInsertion_; }
    set { numberOfAcInsertion_ = value; }
  }

  [DebuggerNonUserCode]
  [GeneratedCode("protoc", null)]
  public int? NumberOfBatteryInsertion
  {
    get { return numberOfBatteryInsertion_; }
    set { numberOfBatteryInsertion_ = value; }
  }

  [DebuggerNonUserCode]
  [GeneratedCode("protoc", null)]
  public int? NumberOfBatterySession
  {
    get { return numberOfBatterySession_; }
    set { numberOfBatterySession_ = value; }
  }

  [DebuggerNonUserCode]
  [GeneratedCode("protoc", null)]
  public int? BatterySession0To30Mins
  {
    get { return batterySession0To30Mins_; }
    set { batterySession0To30Mins_ = value; }
  }

  [DebuggerNonUserCode]
  [GeneratedCode("protoc", null)]
  public int? BatterySession31MinsTo1Hr
  {
    get { return batterySession31MinsTo1Hr_; }
    set { batterySession31MinsTo1Hr_ = value; }
  }

  [DebuggerNonUserCode]
  [GeneratedCode("protoc", null)]
  public int? BatterySession1HrTo2Hrs
  {
    get { return batterySession1HrTo2Hrs_; }
    set { batterySession1HrTo2Hrs_ = value; }
  }

  [DebuggerNonUserCode]
  [GeneratedCode("protoc", null)]
  public int? BatterySession2HrsTo3Hrs
  {
    get { return batterySession2HrsTo3Hrs_; }
    set { batterySession2HrsTo3Hrs_ = value; }
  }

  [DebuggerNonUserCode]
  [GeneratedCode("protoc", null)]
  public int? BatterySession3HrsTo4Hrs
  {
    get { return batterySession3HrsTo4Hrs_; }
    set { batterySession3HrsTo4Hrs_ = value; }
  }

  [DebuggerNonUserCode]
  [GeneratedCode("protoc", null)]
  public int? BatterySession4HrsTo6Hrs
  {
    get { return batterySession4HrsTo6Hrs_; }
    set { batterySession4HrsTo6Hrs_ = value; }
  }

  [DebuggerNonUserCode]
  [GeneratedCode("protoc", null)]
  public int? BatterySession6HrsTo8Hrs
  {
    get { return batterySession6HrsTo8Hrs_; }
    set { batterySession6HrsTo8Hrs_ = value; }
  }

  [DebuggerNonUserCode]
  [GeneratedCode("protoc", null)]
  public int? BatterySession8HrsTo12Hrs
  {
    get { return batterySession8HrsTo12Hrs_; }
    set { batterySession8HrsTo12Hrs_ = value; }
  }

  [DebuggerNonUserCode]
  [GeneratedCode("protoc", null)]
  public int? BatterySessionGreaterThanOrEqualTo12Hrs
  {
    get { return batterySessionGreaterThanOrEqualTo12Hrs_; }
    set { batterySessionGreaterThanOrEqualTo12Hrs_ = value; }
  }

  [DebuggerNonUserCode]
  [GeneratedCode("protoc", null)]
  public override bool Equals(object other) => Equals(other as BatterySessionAnalysis);

  [DebuggerNonUserCode]
  [GeneratedCode("protoc", null)]
  public bool Equals(BatterySessionAnalysis other)
  {
    if (other is null) return false;
    if (ReferenceEquals(other, this)) return true;
    if (!ProtobufEqualityComparers.BitwiseNullableSingleEqualityComparer.Equals(HoursOn, other.HoursOn)) return false;
    if (!ProtobufEqualityComparers.BitwiseNullableSingleEqualityComparer.Equals(HoursOnAc, other.HoursOnAc)) return false;
    if (!ProtobufEqualityComparers.BitwiseNullableSingleEqualityComparer.Equals(HoursOnBattery, other.HoursOnBattery)) return false;
    if (NumberOfAcInsertion != other.NumberOfAcInsertion) return false;
    if (NumberOfBatteryInsertion != other.NumberOfBatteryInsertion) return false;
    if (NumberOfBatterySession != other.NumberOfBatterySession) return false;
    if (BatterySession0To30Mins != other.BatterySession0To30Mins) return false;
    if (BatterySession31MinsTo1Hr != other.BatterySession31MinsTo1Hr) return false;
    if (BatterySession1HrTo2Hrs != other.BatterySession1HrTo2Hrs) return false;
    if (BatterySession2HrsTo3Hrs != other.BatterySession2HrsTo3Hrs) return false;
    if (BatterySession3HrsTo4Hrs != other.BatterySession3HrsTo4Hrs) return false;
    if (BatterySession4HrsTo6Hrs != other.BatterySession4HrsTo6Hrs) return false;
    if (BatterySession6HrsTo8Hrs != other.BatterySession6HrsTo8Hrs) return false;
    if (BatterySession8HrsTo12Hrs != other.BatterySession8HrsTo12Hrs) return false;
    if (BatterySessionGreaterThanOrEqualTo12Hrs != other.BatterySessionGreaterThanOrEqualTo12Hrs) return false;
    return Equals(_unknownFields, other._unknownFields);
  }

  [DebuggerNonUserCode]
  [GeneratedCode("protoc", null)]
  public override int GetHashCode()
  {
    int hash = 1;
    if (hoursOn_ != null) hash ^= ProtobufEqualityComparers.BitwiseNullableSingleEqualityComparer.GetHashCode(HoursOn);
    if (hoursOnAc_ != null) hash ^= ProtobufEqualityComparers.BitwiseNullableSingleEqualityComparer.GetHashCode(HoursOnAc);
    if (hoursOnBattery_ != null) hash ^= ProtobufEqualityComparers.BitwiseNullableSingleEqualityComparer.GetHashCode(HoursOnBattery);
    if (numberOfAcInsertion_ != null) hash ^= NumberOfAcInsertion.GetHashCode();
    if (numberOfBatteryInsertion_ != null) hash ^= NumberOfBatteryInsertion.GetHashCode();
    if (numberOfBatterySession_ != null) hash ^= NumberOfBatterySession.GetHashCode();
    if (batterySession0To30Mins_ != null) hash ^= BatterySession0To30Mins.GetHashCode();
    if (batterySession31MinsTo1Hr_ != null) hash ^= BatterySession31MinsTo1Hr.GetHashCode();
    if (batterySession1HrTo2Hrs_ != null) hash ^= BatterySession1HrTo2Hrs.GetHashCode();
    if (batterySession2HrsTo3Hrs_ != null) hash ^= BatterySession2HrsTo3Hrs.GetHashCode();
    if (batterySession3HrsTo4Hrs_ != null) hash ^= BatterySession3HrsTo4Hrs.GetHashCode();
    if (batterySession4HrsTo6Hrs_ != null) hash ^= BatterySession4HrsTo6Hrs.GetHashCode();
    if (batterySession6HrsTo8Hrs_ != null) hash ^= BatterySession6HrsTo8Hrs.GetHashCode();
    if (batterySession8HrsTo12Hrs_ != null) hash ^= BatterySession8HrsTo12Hrs.GetHashCode();
    if (batterySessionGreaterThanOrEqualTo12Hrs_ != null) hash ^= BatterySessionGreaterThanOrEqualTo12Hrs.GetHashCode();
    if (_unknownFields != null) hash ^= _unknownFields.GetHashCode();
    return hash;
  }

  [DebuggerNonUserCode]
  [GeneratedCode("protoc", null)]
  public override string ToString() => JsonFormatter.ToDiagnosticString(this);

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
    if (hoursOn_ != null) _single_hoursOn_codec.WriteTagAndValue(ref output, HoursOn);
    if (hoursOnAc_ != null) _single_hoursOnAc_codec.WriteTagAndValue(ref output, HoursOnAc);
    if (hoursOnBattery_ != null) _single_hoursOnBattery_codec.WriteTagAndValue(ref output, HoursOnBattery);
    if (numberOfAcInsertion_ != null) _single_numberOfAcInsertion_codec.WriteTagAndValue(ref output, NumberOfAcInsertion);
    if (numberOfBatteryInsertion_ != null) _single_numberOfBatteryInsertion_codec.WriteTagAndValue(ref output, NumberOfBatteryInsertion);
    if (numberOfBatterySession_ != null) _single_numberOfBatterySession_codec.WriteTagAndValue(ref output, NumberOfBatterySession);
    if (batterySession0To30Mins_ != null) _single_batterySession0To30Mins_codec.WriteTagAndValue(ref output, BatterySession0To30Mins);
    if (batterySession31MinsTo1Hr_ != null) _single_batterySession31MinsTo1Hr_codec.WriteTagAndValue(ref output, BatterySession31MinsTo1Hr);
    if (batterySession1HrTo2Hrs_ != null) _single_batterySession1HrTo2Hrs_codec.WriteTagAndValue(ref output, BatterySession1HrTo2Hrs);
    if (batterySession2HrsTo3Hrs_ != null) _single_batterySession2HrsTo3Hrs_codec.WriteTagAndValue(ref output, BatterySession2HrsTo3Hrs);
    if (batterySession3HrsTo4Hrs_ != null) _single_batterySession3HrsTo4Hrs_codec.WriteTagAndValue(ref output, BatterySession3HrsTo4Hrs);
    if (batterySession4HrsTo6Hrs_ != null) _single_batterySession4HrsTo6Hrs_codec.WriteTagAndValue(ref output, BatterySession4HrsTo6Hrs);
    if (batterySession6HrsTo8Hrs_ != null) _single_batterySession6HrsTo8Hrs_codec.WriteTagAndValue(ref output, BatterySession6HrsTo8Hrs);
    if (batterySession8HrsTo12Hrs_ != null) _single_batterySession8HrsTo12Hrs_codec.WriteTagAndValue(ref output, BatterySession8HrsTo12Hrs);
    if (batterySessionGreaterThanOrEqualTo12Hrs_ != null) _single_batterySessionGreaterThanOrEqualTo12Hrs_codec.WriteTagAndValue(ref output, BatterySessionGreaterThanOrEqualTo12Hrs);
    if (_unknownFields != null) _unknownFields.WriteTo(ref output);
  }

  [DebuggerNonUserCode]
  [GeneratedCode("protoc", null)]
  public int CalculateSize()
  {
    int size = 0;
    if (hoursOn_ != null) size += _single_hoursOn_codec.CalculateSizeWithTag(HoursOn);
    if (hoursOnAc_ != null) size += _single_hoursOnAc_codec.CalculateSizeWithTag(HoursOnAc);
    if (hoursOnBattery_ != null) size += _single_hoursOnBattery_codec.CalculateSizeWithTag(HoursOnBattery);
    if (numberOfAcInsertion_ != null) size += _single_numberOfAcInsertion_codec.CalculateSizeWithTag(NumberOfAcInsertion);
    if (numberOfBatteryInsertion_ != null) size += _single_numberOfBatteryInsertion_codec.CalculateSizeWithTag(NumberOfBatteryInsertion);
    if (numberOfBatterySession_ != null) size += _single_numberOfBatterySession_codec.CalculateSizeWithTag(NumberOfBatterySession);
    if (batterySession0To30Mins_ != null) size += _single_batterySession0To30Mins_codec.CalculateSizeWithTag(BatterySession0To30Mins);
    if (batterySession31MinsTo1Hr_ != null) size += _single_batterySession31MinsTo1Hr_codec.CalculateSizeWithTag(BatterySession31MinsTo1Hr);
    if (batterySession1HrTo2Hrs_ != null) size += _single_batterySession1HrTo2Hrs_codec.CalculateSizeWithTag(BatterySession1HrTo2Hrs);
    if (batterySession2HrsTo3Hrs_ != null) size += _single_batterySession2HrsTo3Hrs_codec.CalculateSizeWithTag(BatterySession2HrsTo3Hrs);
    if (batterySession3HrsTo4Hrs_ != null) size += _single_batterySession3HrsTo4Hrs_codec.CalculateSizeWithTag(BatterySession3HrsTo4Hrs);
    if (batterySession4HrsTo6Hrs_ != null) size += _single_batterySession4HrsTo6Hrs_codec.CalculateSizeWithTag(BatterySession4HrsTo6Hrs);
    if (batterySession6HrsTo8Hrs_ != null) size += _single_batterySession6HrsTo8Hrs_codec.CalculateSizeWithTag(BatterySession6HrsTo8Hrs);
    if (batterySession8HrsTo12Hrs_ != null) size += _single_batterySession8HrsTo12Hrs_codec.CalculateSizeWithTag(BatterySession8HrsTo12Hrs);
    if (batterySessionGreaterThanOrEqualTo12Hrs_ != null) size += _single_batterySessionGreaterThanOrEqualTo12Hrs_codec.CalculateSizeWithTag(BatterySessionGreaterThanOrEqualTo12Hrs);
    if (_unknownFields != null) size += _unknownFields.CalculateSize();
    return size;
  }

  [DebuggerNonUserCode]
  [GeneratedCode("protoc", null)]
  public void MergeFrom(BatterySessionAnalysis other)
  {
    if (other == null) return;
    if (other.hoursOn_ != null)
    {
      if (hoursOn_ == null || other.HoursOn != 0F) HoursOn = other.HoursOn;
    }
    if (other.hoursOnAc_ != null)
    {
      if (hoursOnAc_ == null || other.HoursOnAc != 0F) HoursOnAc = other.HoursOnAc;
    }
    if (other.hoursOnBattery_ != null)
    {
      if (hoursOnBattery_ == null || other.HoursOnBattery != 0F) HoursOnBattery = other.HoursOnBattery;
    }
    if (other.numberOfAcInsertion_ != null)
    {
      if (numberOfAcInsertion_ == null || other.NumberOfAcInsertion != 0) NumberOfAcInsertion = other.NumberOfAcInsertion;
    }
    if (other.numberOfBatteryInsertion_ != null)
    {
      if (numberOfBatteryInsertion_ == null || other.NumberOfBatteryInsertion != 0) NumberOfBatteryInsertion = other.NumberOfBatteryInsertion;
    }
    if (other.numberOfBatterySession_ != null)
    {
      if (numberOfBatterySession_ == null || other.NumberOfBatterySession != 0) NumberOfBatterySession = other.NumberOfBatterySession;
    }
    if (other.batterySession0To30Mins_ != null)
    {
      if (batterySession0To30Mins_ == null || other.BatterySession0To30Mins != 0) BatterySession0To30Mins = other.BatterySession0To30Mins;
    }
    if (other.batterySession31MinsTo1Hr_ != null)
    {
      if (batterySession31MinsTo1Hr_ == null || other.BatterySession31MinsTo1Hr != 0) BatterySession31MinsTo1Hr = other.BatterySession31MinsTo1Hr;
    }
    if (other.batterySession1HrTo2Hrs_ != null)
    {
      if (batterySession1HrTo2Hrs_ == null || other.BatterySession1HrTo2Hrs != 0) BatterySession1HrTo2Hrs = other.BatterySession1HrTo2Hrs;
    }
    if (other.batterySession2HrsTo3Hrs_ != null)
    {
      if (batterySession2HrsTo3Hrs_ == null || other.BatterySession2HrsTo3Hrs != 0) BatterySession2HrsTo3Hrs = other.BatterySession2HrsTo3Hrs;
    }
    if (other.batterySession3HrsTo4Hrs_ != null)
    {
      if (batterySession3HrsTo4Hrs_ == null || other.BatterySession3HrsTo4Hrs != 0) BatterySession3HrsTo4Hrs = other.BatterySession3HrsTo4Hrs;
    }
    if (other.batterySession4HrsTo6Hrs_ != null)
    {
      if (batterySession4HrsTo6Hrs_ == null || other.BatterySession4HrsTo6Hrs != 0) BatterySession4HrsTo6Hrs = other.BatterySession4HrsTo6Hrs;
    }
    if (other.batterySession6HrsTo8Hrs_ != null)
    {
      if (batterySession6HrsTo8Hrs_ == null || other.BatterySession6HrsTo8Hrs != 0) BatterySession6HrsTo8Hrs = other.BatterySession6HrsTo8Hrs;
    }
    if (other.batterySession8HrsTo12Hrs_ != null)
    {
      if (batterySession8HrsTo12Hrs_ == null || other.BatterySession8HrsTo12Hrs != 0) BatterySession8HrsTo12Hrs = other.BatterySession8HrsTo12Hrs;
    }
    if (other.batterySessionGreaterThanOrEqualTo12Hrs_ != null)
    {
      if (batterySessionGreaterThanOrEqualTo12Hrs_ == null || other.BatterySessionGreaterThanOrEqualTo12Hrs != 0) BatterySessionGreaterThanOrEqualTo12Hrs = other.BatterySessionGreaterThanOrEqualTo12Hrs;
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
      if ((tag & 7) == 4) return;
      switch (tag)
      {
        default:
          _unknownFields = UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
          break;
        case 10:
        {
          float? value = _single_hoursOn_codec.Read(ref input);
          if (hoursOn_ == null || value != 0F) HoursOn = value;
          break;
        }
        case 18:
        {
          float? value = _single_hoursOnAc_codec.Read(ref input);
          if (hoursOnAc_ == null || value != 0F) HoursOnAc = value;
          break;
        }
        case 26:
        {
          float? value = _single_hoursOnBattery_codec.Read(ref input);
          if (hoursOnBattery_ == null || value != 0F) HoursOnBattery = value;
          break;
        }
        case 34:
        {
          int? value = _single_numberOfAcInsertion_codec.Read(ref input);
          if (numberOfAcInsertion_ == null || value != 0) NumberOfAcInsertion = value;
          break;
        }
        case 42:
        {
          int? value = _single_numberOfBatteryInsertion_codec.Read(ref input);
          if (numberOfBatteryInsertion_ == null || value != 0) NumberOfBatteryInsertion = value;
          break;
        }
        case 50:
        {
          int? value = _single_numberOfBatterySession_codec.Read(ref input);
          if (numberOfBatterySession_ == null || value != 0) NumberOfBatterySession = value;
          break;
        }
        case 58:
        {
          int? value = _single_batterySession0To30Mins_codec.Read(ref input);
          if (batterySession0To30Mins_ == null || value != 0) BatterySession0To30Mins = value;
          break;
        }
        case 66:
        {
          int? value = _single_batterySession31MinsTo1Hr_codec.Read(ref input);
          if (batterySession31MinsTo1Hr_ == null || value != 0) BatterySession31MinsTo1Hr = value;
          break;
        }
        case 74:
        {
          int? value = _single_batterySession1HrTo2Hrs_codec.Read(ref input);
          if (batterySession1HrTo2Hrs_ == null || value != 0) BatterySession1HrTo2Hrs = value;
          break;
        }
        case 82:
        {
          int? value = _single_batterySession2HrsTo3Hrs_codec.Read(ref input);
          if (batterySession2HrsTo3Hrs_ == null || value != 0) BatterySession2HrsTo3Hrs = value;
          break;
        }
        case 90:
        {
          int? value = _single_batterySession3HrsTo4Hrs_codec.Read(ref input);
          if (batterySession3HrsTo4Hrs_ == null || value != 0) BatterySession3HrsTo4Hrs = value;
          break;
        }
        case 98:
        {
          int? value = _single_batterySession4HrsTo6Hrs_codec.Read(ref input);
          if (batterySession4HrsTo6Hrs_ == null || value != 0) BatterySession4HrsTo6Hrs = value;
          break;
        }
        case 106:
        {
          int? value = _single_batterySession6HrsTo8Hrs_codec.Read(ref input);
          if (batterySession6HrsTo8Hrs_ == null || value != 0) BatterySession6HrsTo8Hrs = value;
          break;
        }
        case 114:
        {
          int? value = _single_batterySession8HrsTo12Hrs_codec.Read(ref input);
          if (batterySession8HrsTo12Hrs_ == null || value != 0) BatterySession8HrsTo12Hrs = value;
          break;
        }
        case 122:
        {
          int? value = _single_batterySessionGreaterThanOrEqualTo12Hrs_codec.Read(ref input);
          if (batterySessionGreaterThanOrEqualTo12Hrs_ == null || value != 0) BatterySessionGreaterThanOrEqualTo12Hrs = value;
          break;
        }
      }
    }
  }

  public AnalysisDatatypeMetadata Metadata => _metadata;
}
