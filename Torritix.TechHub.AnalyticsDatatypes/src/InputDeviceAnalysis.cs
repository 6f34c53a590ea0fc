using System;
using System.Collections.Generic;
using Google.Protobuf;
using Google.Protobuf.Collections;
using Google.Protobuf.Reflection;
using Torritix.TechHub.Metadata;
using Torritix.TechHub.Metadata.Interfaces;
using Torritix.TechHub.Datatypes;
using Torritix.TechHub.Sdk.Common.Identifiers;
using Torritix.TechHub.Sdk.Metadata;
using w=Torritix.TechHub.Metadata.Interfaces.RetrievalOptions;
namespace Torritix.TechHub.AnalyticsDatatypes
{
    [System.Diagnostics.DebuggerDisplay("{ToString(),nq}")]
    public sealed class InputDeviceAnalysis : IMessage<InputDeviceAnalysis>, IBufferMessage, IMetadataProvider<AnalysisDatatypeMetadata>
    {
        private static readonly MessageParser<InputDeviceAnalysis> _parser = new MessageParser<InputDeviceAnalysis>(() => new InputDeviceAnalysis());
        private UnknownFieldSet _unknownFields;

        public const int UsageAnalysisFieldNumber = 1;
        private static readonly FieldCodec<global::Torritix.TechHub.AnalyticsDatatypes.UsageAnalysis> _repeated_usageAnalysis_codec
            = FieldCodec.ForMessage(10, global::Torritix.TechHub.AnalyticsDatatypes.UsageAnalysis.Parser);
        public const int ErrorInfosFieldNumber = 2;
        private static readonly FieldCodec<global::Torritix.TechHub.AnalyticsDatatypes.InputDeviceErrorInfo> _repeated_errorInfos_codec
            = FieldCodec.ForMessage(18, global::Torritix.TechHub.AnalyticsDatatypes.InputDeviceErrorInfo.Parser);
        public const int UserSettingsFieldNumber = 3;
        private static readonly FieldCodec<global::Torritix.TechHub.AnalyticsDatatypes.UserSetting> _repeated_userSettings_codec
            = FieldCodec.ForMessage(26, global::Torritix.TechHub.AnalyticsDatatypes.UserSetting.Parser);
        public const int BiosSettingsFieldNumber = 4;
        private static readonly FieldCodec<global::Torritix.TechHub.AnalyticsDatatypes.BiosSetting> _repeated_biosSettings_codec
            = FieldCodec.ForMessage(34, global::Torritix.TechHub.AnalyticsDatatypes.BiosSetting.Parser);

        private readonly RepeatedField<global::Torritix.TechHub.AnalyticsDatatypes.UsageAnalysis> usageAnalysis_ = new RepeatedField<global::Torritix.TechHub.AnalyticsDatatypes.UsageAnalysis>();
        private readonly RepeatedField<global::Torritix.TechHub.AnalyticsDatatypes.InputDeviceErrorInfo> errorInfos_ = new RepeatedField<global::Torritix.TechHub.AnalyticsDatatypes.InputDeviceErrorInfo>();
        private readonly RepeatedField<global::Torritix.TechHub.AnalyticsDatatypes.UserSetting> userSettings_ = new RepeatedField<global::Torritix.TechHub.AnalyticsDatatypes.UserSetting>();
        private readonly RepeatedField<global::Torritix.TechHub.AnalyticsDatatypes.BiosSetting> biosSettings_ = new RepeatedField<global::Torritix.TechHub.AnalyticsDatatypes.BiosSetting>();

        [System.Diagnostics.DebuggerNonUserCode]
        [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public static MessageParser<InputDeviceAnalysis> Parser => _parser;

        [System.Diagnostics.DebuggerNonUserCode]
        [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public static MessageDescriptor Descriptor => global::Torritix.TechHub.AnalyticsDatatypes.InputDeviceAnalysisReflection.Descriptor.MessageTypes[4];

        [System.Diagnostics.DebuggerNonUserCode]
        [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        MessageDescriptor IMessage.Descriptor => Descriptor;

        [System.Diagnostics.DebuggerNonUserCode]
        [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public InputDeviceAnalysis()
        {
        }

        [System.Diagnostics.DebuggerNonUserCode]
        [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public InputDeviceAnalysis(InputDeviceAnalysis other) : this()
        {
            usageAnalysis_ = other.usageAnalysis_.Clone();
            errorInfos_ = other.errorInfos_.Clone();
            userSettings_ = other.userSettings_.Clone();
            biosSettings_ = other.biosSettings_.Clone();
            _unknownFields = UnknownFieldSet.Clone(other._unknownFields);
        }

        [System.Diagnostics.DebuggerNonUserCode]
        [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public InputDeviceAnalysis Clone()
        {
            return new InputDeviceAnalysis(this);
        }

        [System.Diagnostics.DebuggerNonUserCode]
        [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public RepeatedField<global::Torritix.TechHub.AnalyticsDatatypes.UsageAnalysis> UsageAnalysis => usageAnalysis_;

        [System.Diagnostics.DebuggerNonUserCode]
        [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public RepeatedField<global::Torritix.TechHub.AnalyticsDatatypes.InputDeviceErrorInfo> ErrorInfos => errorInfos_;

        [System.Diagnostics.DebuggerNonUserCode]
        [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public RepeatedField<global::Torritix.TechHub.AnalyticsDatatypes.UserSetting> UserSettings => userSettings_;

        [System.Diagnostics.DebuggerNonUserCode]
        [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public RepeatedField<global::Torritix.TechHub.AnalyticsDatatypes.BiosSetting> BiosSettings => biosSettings_;

        [System.Diagnostics.DebuggerNonUserCode]
        [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public override bool Equals(object other)
        {
            return Equals(other as InputDeviceAnalysis);
        }

        [System.Diagnostics.DebuggerNonUserCode]
        [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public bool Equals(InputDeviceAnalysis other)
        {
            if (ReferenceEquals(other, null))
            {
                return false;
            }
            if (ReferenceEquals(other, this))
            {
                return true;
            }
            if (!usageAnalysis_.Equals(other.usageAnalysis_)) return false;
            if (!errorInfos_.Equals(other.errorInfos_)) return false;
            if (!userSettings_.Equals(other.userSettings_)) return false;
            if (!biosSettings_.Equals(other.biosSettings_)) return false;
            return Equals(_unknownFields, other._unknownFields);
        }

        [System.Diagnostics.DebuggerNonUserCode]
        [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public override int GetHashCode()
        {
            int hash = 1;
            hash ^= usageAnalysis_.GetHashCode();
            hash ^= errorInfos_.GetHashCode();
            hash ^= userSettings_.GetHashCode();
            hash ^= biosSettings_.GetHashCode();
            if (_unknownFields != null)
            {
                hash ^= _unknownFields.GetHashCode();
            }
            return hash;
        }

        [System.Diagnostics.DebuggerNonUserCode]
        [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public override string ToString()
        {
            return JsonFormatter.ToDiagnosticString(this);
        }

        [System.Diagnostics.DebuggerNonUserCode]
        [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public void WriteTo(CodedOutputStream output)
        {
            output.WriteRawMessage(this);
        }

        [System.Diagnostics.DebuggerNonUserCode]
        [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        void IBufferMessage.InternalWriteTo(ref WriteContext output)
        {
            usageAnalysis_.WriteTo(ref output, _repeated_usageAnalysis_codec);
            errorInfos_.WriteTo(ref output, _repeated_errorInfos_codec);
            userSettings_.WriteTo(ref output, _repeated_userSettings_codec);
            biosSettings_.WriteTo(ref output, _repeated_biosSettings_codec);
            if (_unknownFields != null)
            {
                _unknownFields.WriteTo(ref output);
            }
        }

        [System.Diagnostics.DebuggerNonUserCode]
        [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public int CalculateSize()
        {
            int size = 0;
            size += usageAnalysis_.CalculateSize(_repeated_usageAnalysis_codec);
            size += errorInfos_.CalculateSize(_repeated_errorInfos_codec);
            size += userSettings_.CalculateSize(_repeated_userSettings_codec);
            size += biosSettings_.CalculateSize(_repeated_biosSettings_codec);
            if (_unknownFields != null)
            {
                size += _unknownFields.CalculateSize();
            }
            return size;
        }

        [System.Diagnostics.DebuggerNonUserCode]
        [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public void MergeFrom(InputDeviceAnalysis other)
        {
            if (other == null)
            {
                return;
            }
            usageAnalysis_.Add(other.usageAnalysis_);
            errorInfos_.Add(other.errorInfos_);
            userSettings_.Add(other.userSettings_);
            biosSettings_.Add(other.biosSettings_);
            _unknownFields = UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
        }

        [System.Diagnostics.DebuggerNonUserCode]
        [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public void MergeFrom(CodedInputStream input)
        {
            input.ReadRawMessage(this);
        }

        [System.Diagnostics.DebuggerNonUserCode]
        [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        void IBufferMessage.InternalMergeFrom(ref ParseContext input)
        {
            uint tag;
            while ((tag = input.ReadTag()) != 0)
            {
                if ((tag & 7) == 4)
                {
                    return;
                }
                switch (tag)
                {
                    default:
                        _unknownFields = UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
                        break;
                    case 10:
                        usageAnalysis_.AddEntriesFrom(ref input, _repeated_usageAnalysis_codec);
                        break;
                    case 18:
                        errorInfos_.AddEntriesFrom(ref input, _repeated_errorInfos_codec);
                        break;
                    case 26:
                        userSettings_.AddEntriesFrom(ref input, _repeated_userSettings_codec);
                        break;
                    case 34:
                        biosSettings_.AddEntriesFrom(ref input, _repeated_biosSettings_codec);
                        break;
                }
            }
        }

        public AnalysisDatatypeMetadata Metadata => _metadata;

        private static readonly AnalysisDatatypeMetadata _metadata = new AnalysisDatatypeMetadata(
	           datatypeId: new DatatypeId("{04656d64-fa1f-4692-8ba7-dd3991d55024}"),
	           name: "InputDeviceAnalysis",
	           version: new Version("1.0.0.0"),
	           commodityType: CommodityType.General,
	           datatypeState: DatatypeState.Alpha,
	           protoFileName: "InputDeviceAnalysis.proto",
	           dependencies: new List<DependencyRulesBase>()
	           {
                new CollectionDependencyRule<RawInputUsageInfo>(w.Latest, 1),
                new CollectionDependencyRule<MouseData>(w.AllTime),
                new CollectionDependencyRule<TouchPadInfo>(w.AllTime),
                new CollectionDependencyRule<TouchScreenInfo>(w.AllTime),
                new CollectionDependencyRule<KeyboardData>(w.AllTime),
                new CollectionDependencyRule<CableInfo>(w.AllTime),
                new CollectionDependencyRule<DriverInfo>(w.AllTime),
                new CollectionDependencyRule<BiosIqGenericEvent>(w.AllTime),
                new CollectionDependencyRule<WindowsUserSettingsInfo>(w.AllTime),
                new CollectionDependencyRule<WindowsUserSettingsInfo>(w.TimeStampAfter, DependencyAge.FromMinutes(5), 1),
                new CollectionDependencyRule<BiosAttributes>(w.AllTime),
                new CollectionDependencyRule<BiosAttributes>(w.TimeStampAfter, DependencyAge.FromMinutes(5), 1),
	           }
 			   )
	        {
		        Description = "Input device analysis"
 	        };
    }
}
