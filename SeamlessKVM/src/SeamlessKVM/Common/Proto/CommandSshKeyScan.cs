/*
 * Holds a protobuf request message with two string fields and a bool flag, and converts it to and
 * from the protobuf wire format. Parser starts each read from an empty instance that
 * InternalMergeFrom fills tag by tag. WriteTo routes through InternalWriteTo, and CalculateSize
 * gives the exact byte count that this writer produces. Empty strings and false are proto3
 * defaults, and they are skipped when writing, merging and hashing. Unrecognised tags are kept in
 * _unknownFields, so they are not lost when the message is parsed and written again.
 */
using System;
using System.Diagnostics;
using Google.Protobuf;
using Google.Protobuf.Reflection;

namespace SeamlessKVM.Common.Proto
{
    public sealed class CommandSshKeyScan : IMessage<CommandSshKeyScan>, IMessage, IEquatable<CommandSshKeyScan>, IDeepCloneable<CommandSshKeyScan>, IBufferMessage
    {
        /// <summary>
        /// The lambda creates a blank message for each parse, so no state carries over between
        /// reads.
        /// </summary>
        private static readonly MessageParser<CommandSshKeyScan> _parser = new MessageParser<CommandSshKeyScan>(() => new CommandSshKeyScan());

        /// <summary>
        /// Null until some unknown field arrives, so every method that uses it checks for null
        /// first.
        /// </summary>
        private UnknownFieldSet _unknownFields;

        [DebuggerNonUserCode]
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public static MessageParser<CommandSshKeyScan> Parser => _parser;

        [DebuggerNonUserCode]
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public static MessageDescriptor Descriptor => ClusterApiReflection.Descriptor.MessageTypes[35];

        [DebuggerNonUserCode]
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        MessageDescriptor IMessage.Descriptor => Descriptor;

        [DebuggerNonUserCode]
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public CommandSshKeyScan()
        {
        }

        [DebuggerNonUserCode]
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public CommandSshKeyScan(CommandSshKeyScan other)
            : this()
        {
            // The strings are shared because they are immutable; the unknown set is copied so that
            // changes to the clone stay local.
            sourceKnownHosts_ = other.sourceKnownHosts_;
            sourceClientId_ = other.sourceClientId_;
            requestScanAll_ = other.requestScanAll_;
            _unknownFields = UnknownFieldSet.Clone(other._unknownFields);
        }

        [DebuggerNonUserCode]
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public CommandSshKeyScan Clone()
        {
            return new CommandSshKeyScan(this);
        }

        public const int SourceKnownHostsFieldNumber = 1;
        /// <summary>
        /// An empty string is the unset state and produces no bytes on the wire.
        /// </summary>
        private string sourceKnownHosts_ = "";

        [DebuggerNonUserCode]
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public string SourceKnownHosts
        {
            get { return sourceKnownHosts_; }
            // Null is rejected with an exception, so the field always holds a string and the
            // Length tests need no null check.
            set { sourceKnownHosts_ = ProtoPreconditions.CheckNotNull(value, "value"); }
        }

        public const int SourceClientIdFieldNumber = 2;
        private string sourceClientId_ = "";

        [DebuggerNonUserCode]
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public string SourceClientId
        {
            get { return sourceClientId_; }
            set { sourceClientId_ = ProtoPreconditions.CheckNotNull(value, "value"); }
        }

        public const int RequestScanAllFieldNumber = 3;
        private bool requestScanAll_;

        [DebuggerNonUserCode]
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public bool RequestScanAll
        {
            get { return requestScanAll_; }
            set { requestScanAll_ = value; }
        }

        [DebuggerNonUserCode]
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public override bool Equals(object other)
        {
            return Equals(other as CommandSshKeyScan);
        }

        [DebuggerNonUserCode]
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public bool Equals(CommandSshKeyScan other)
        {
            if (other == null)
            {
                return false;
            }
            if (object.ReferenceEquals(other, this))
            {
                return true;
            }
            // Compares the string contents, not the references, so two equal values read from
            // separate parses still match.
            if (SourceKnownHosts != other.SourceKnownHosts)
            {
                return false;
            }
            if (SourceClientId != other.SourceClientId)
            {
                return false;
            }
            if (RequestScanAll != other.RequestScanAll)
            {
                return false;
            }
            // Two null unknown sets are equal, so messages without extra fields are judged on the
            // three known fields alone.
            return object.Equals(_unknownFields, other._unknownFields);
        }

        [DebuggerNonUserCode]
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public override int GetHashCode()
        {
            // For example, with only RequestScanAll true and no unknown fields, 1 ^
            // true.GetHashCode() = 1 ^ 1 = 0; default fields are left out, in line with Equals.
            int num = 1;
            if (SourceKnownHosts.Length != 0)
            {
                num ^= SourceKnownHosts.GetHashCode();
            }
            if (SourceClientId.Length != 0)
            {
                num ^= SourceClientId.GetHashCode();
            }
            if (RequestScanAll)
            {
                num ^= RequestScanAll.GetHashCode();
            }
            if (_unknownFields != null)
            {
                num ^= _unknownFields.GetHashCode();
            }
            return num;
        }

        [DebuggerNonUserCode]
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public override string ToString()
        {
            return JsonFormatter.ToDiagnosticString(this);
        }

        [DebuggerNonUserCode]
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public void WriteTo(CodedOutputStream output)
        {
            // Goes through the buffer writer, which in turn calls InternalWriteTo.
            output.WriteRawMessage(this);
        }

        [DebuggerNonUserCode]
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        void IBufferMessage.InternalWriteTo(ref WriteContext output)
        {
            if (SourceKnownHosts.Length != 0)
            {
                // Tag 10 is (1 << 3) | 2, marking field 1 as a length-delimited string; it must
                // agree with case 10u in InternalMergeFrom.
                output.WriteRawTag(10);
                output.WriteString(SourceKnownHosts);
            }
            if (SourceClientId.Length != 0)
            {
                output.WriteRawTag(18);
                // Tag 18 is (2 << 3) | 2, marking field 2 as another length-delimited string.
                output.WriteString(SourceClientId);
            }
            if (RequestScanAll)
            {
                // Tag 24 is (3 << 3) | 0, a varint; it is written only for true, because false is
                // the default.
                output.WriteRawTag(24);
                output.WriteBool(RequestScanAll);
            }
            if (_unknownFields != null)
            {
                _unknownFields.WriteTo(ref output);
            }
        }

        [DebuggerNonUserCode]
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public int CalculateSize()
        {
            int num = 0;
            if (SourceKnownHosts.Length != 0)
            {
                // Counts the tag byte, the length prefix and the UTF-8 bytes; for example, "host"
                // gives 1 + 1 + 4 = 6.
                num += 1 + CodedOutputStream.ComputeStringSize(SourceKnownHosts);
            }
            if (SourceClientId.Length != 0)
            {
                num += 1 + CodedOutputStream.ComputeStringSize(SourceClientId);
            }
            if (RequestScanAll)
            {
                // A true flag takes one tag byte and one value byte, which makes 2.
                num += 2;
            }
            if (_unknownFields != null)
            {
                num += _unknownFields.CalculateSize();
            }
            return num;
        }

        [DebuggerNonUserCode]
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public void MergeFrom(CommandSshKeyScan other)
        {
            if (other == null)
            {
                return;
            }
            // Only non-default values are copied, so merging a blank message changes nothing.
            if (other.SourceKnownHosts.Length != 0)
            {
                SourceKnownHosts = other.SourceKnownHosts;
            }
            if (other.SourceClientId.Length != 0)
            {
                SourceClientId = other.SourceClientId;
            }
            if (other.RequestScanAll)
            {
                RequestScanAll = other.RequestScanAll;
            }
            // Merges the two unknown sets instead of overwriting this one.
            _unknownFields = UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
        }

        [DebuggerNonUserCode]
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public void MergeFrom(CodedInputStream input)
        {
            input.ReadRawMessage(this);
        }

        [DebuggerNonUserCode]
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        void IBufferMessage.InternalMergeFrom(ref ParseContext input)
        {
            uint num;
            // Reading stops when ReadTag returns 0, which marks the end of the input.
            while ((num = input.ReadTag()) != 0)
            {
                switch (num)
                {
                    default:
                        // Keeps the unknown tag and its value so that they are written out again
                        // later.
                        _unknownFields = UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
                        break;
                    case 10u:
                        // Each time a tag repeats, the field is assigned again, so the last value
                        // in the input wins.
                        SourceKnownHosts = input.ReadString();
                        break;
                    case 18u:
                        SourceClientId = input.ReadString();
                        break;
                    case 24u:
                        RequestScanAll = input.ReadBool();
                        break;
                }
            }
        }
    }
}
