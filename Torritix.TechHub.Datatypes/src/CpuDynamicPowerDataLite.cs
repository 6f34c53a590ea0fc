using System;
using System.CodeDom.Compiler;
using System.Diagnostics;
using Google.Protobuf;
using Google.Protobuf.Collections;
using Google.Protobuf.Reflection;
using Torritix.TechHub.Metadata;
using Torritix.TechHub.Sdk.Common;
using Torritix.TechHub.Sdk.Common.Identifiers;
using Torritix.TechHub.Sdk.Metadata;

namespace Torritix.TechHub.Datatypes
{
    [DebuggerDisplay("""{ToString(),nq}""")]
    public sealed class CpuDynamicPowerDataLite : IMessage<CpuDynamicPowerDataLite>, IMessage, IEquatable<CpuDynamicPowerDataLite>, IDeepCloneable<CpuDynamicPowerDataLite>, IBufferMessage, IMetadataProvider<CollectionDatatypeMetadata>
    {
        private static readonly MessageParser<CpuDynamicPowerDataLite> _parser = new MessageParser<CpuDynamicPowerDataLite>(() => new CpuDynamicPowerDataLite());

        private UnknownFieldSet? _unknownFields;

        public const int PackagePowerLimit1FieldNumber = 1;

        private static readonly FieldCodec<float?> _single_packagePowerLimit1_codec = FieldCodec.ForStructWrapper<float>(10u);

        private float? packagePowerLimit1_;

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public static MessageParser<CpuDynamicPowerDataLite> Parser => _parser;

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public static MessageDescriptor Descriptor => CpuPowerDataReflection.Descriptor.MessageTypes[9];

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        MessageDescriptor IMessage.Descriptor => Descriptor;

        public CollectionDatatypeMetadata Metadata { get; } = _metadata;

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public CpuDynamicPowerDataLite()
        {
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public CpuDynamicPowerDataLite(CpuDynamicPowerDataLite other)
            : this()
        {
            PackagePowerLimit1 = other.PackagePowerLimit1;
            _unknownFields = UnknownFieldSet.Clone(other._unknownFields);
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public CpuDynamicPowerDataLite Clone()
        {
            return new CpuDynamicPowerDataLite(this);
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public float? PackagePowerLimit1
        {
            get
            {
                return packagePowerLimit1_;
            }
            set
            {
                packagePowerLimit1_ = value;
            }
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public override bool Equals(object other)
        {
            return Equals(other as CpuDynamicPowerDataLite);
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public bool Equals(CpuDynamicPowerDataLite? other)
        {
            if (other == null)
            {
                return false;
            }

            if (other == this)
            {
                return true;
            }

            if (!ProtobufEqualityComparers.BitwiseNullableSingleEqualityComparer.Equals(PackagePowerLimit1, other.PackagePowerLimit1))
            {
                return false;
            }

            return Equals(_unknownFields, other._unknownFields);
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public override int GetHashCode()
        {
            int hash = 1;
            if (packagePowerLimit1_.HasValue)
            {
                hash ^= ProtobufEqualityComparers.BitwiseNullableSingleEqualityComparer.GetHashCode(PackagePowerLimit1);
            }

            if (_unknownFields != null)
            {
                hash ^= _unknownFields.GetHashCode();
            }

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
            if (packagePowerLimit1_.HasValue)
            {
                _single_packagePowerLimit1_codec.WriteTagAndValue(ref output, PackagePowerLimit1);
            }

            if (_unknownFields != null)
            {
                _unknownFields.WriteTo(ref output);
            }
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public int CalculateSize()
        {
            int size = 0;
            if (packagePowerLimit1_.HasValue)
            {
                size += _single_packagePowerLimit1_codec.CalculateSizeWithTag(PackagePowerLimit1);
            }

            if (_unknownFields != null)
            {
                size += _unknownFields.CalculateSize();
            }

            return size;
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public void MergeFrom(CpuDynamicPowerDataLite? other)
        {
            if (other == null)
            {
                return;
            }

            if (other.packagePowerLimit1_.HasValue)
            {
                if (!packagePowerLimit1_.HasValue || other.PackagePowerLimit1 != 0f)
                {
                    PackagePowerLimit1 = other.PackagePowerLimit1;
                }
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
                if ((tag & 7u) == 4)
                {
                    break;
                }

                switch (tag)
                {
                    default:
                        _unknownFields = UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
                        break;
                    case 10u:
                    {
                        float? value = _single_packagePowerLimit1_codec.Read(ref input);
                        if (!packagePowerLimit1_.HasValue || value != 0f)
                        {
                            PackagePowerLimit1 = value;
                        }

                        break;
                    }
                }
            }
        }

        #region Metadata
        /// <summary>
        /// Datatype metadata.
        /// </summary>
        private static readonly CollectionDatatypeMetadata _metadata = new
        (
            new DatatypeId("{e71a1514-c0e0-4ae4-b00d-74cd614e20d8}"),
            "CpuDynamicPowerDataLite",
            CommonValues.Version1,
            CommodityType.ComputeIndividual,
            "CpuPowerData.proto",
            DatatypeState.Preliminary,
            CollectionTrigger.PeriodicOnly,
            Volatility.VeryHigh,
            TimeSpan.FromDays(1),
            TimeSpan.FromSeconds(1)
        )
        {
            Description = "CPU Dynamic Power Data Lite"
        };
        #endregion
    }
}
