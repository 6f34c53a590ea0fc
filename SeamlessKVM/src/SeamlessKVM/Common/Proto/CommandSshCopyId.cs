/*
 * Holds one protobuf request message with two string fields and one bool field, and converts it to
 * and from the protobuf wire format. Parsing starts at Parser, which creates an empty instance and
 * fills it through InternalMergeFrom. Writing goes from WriteTo through InternalWriteTo.
 * CalculateSize predicts the byte count that InternalWriteTo produces. Fields left at their proto3
 * defaults ("" or false) are skipped when writing, merging and hashing. Unrecognised tags are kept
 * in _unknownFields so they survive a read-then-write round trip.
 */
using System;
using System.Diagnostics;
using Google.Protobuf;
using Google.Protobuf.Reflection;

namespace SeamlessKVM.Common.Proto
{
    public sealed class CommandSshCopyId : IMessage<CommandSshCopyId>, IMessage, IEquatable<CommandSshCopyId>, IDeepCloneable<CommandSshCopyId>, IBufferMessage
    {
        /// <summary>
        /// The factory yields a blank message, so every parse starts from default values before
        /// input is merged in.
        /// </summary>
        private static readonly MessageParser<CommandSshCopyId> _parser = new MessageParser<CommandSshCopyId>(() => new CommandSshCopyId());

        /// <summary>
        /// Stays null until an unrecognised tag is read or merged in, so each use below checks for
        /// null first.
        /// </summary>
        private UnknownFieldSet _unknownFields;

        [DebuggerNonUserCode]
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public static MessageParser<CommandSshCopyId> Parser => _parser;

        [DebuggerNonUserCode]
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public static MessageDescriptor Descriptor => ClusterApiReflection.Descriptor.MessageTypes[33];

        [DebuggerNonUserCode]
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        MessageDescriptor IMessage.Descriptor => Descriptor;

        [DebuggerNonUserCode]
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public CommandSshCopyId()
        {
        }

        [DebuggerNonUserCode]
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public CommandSshCopyId(CommandSshCopyId other)
            : this()
        {
            // Strings are immutable, so sharing the references is enough; the unknown fields are
            // cloned instead, so that merging into the copy cannot alter the source.
            sourceIdentities_ = other.sourceIdentities_;
            sourceClientId_ = other.sourceClientId_;
            requestRelay_ = other.requestRelay_;
            _unknownFields = UnknownFieldSet.Clone(other._unknownFields);
        }

        [DebuggerNonUserCode]
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public CommandSshCopyId Clone()
        {
            return new CommandSshCopyId(this);
        }

        public const int SourceIdentitiesFieldNumber = 1;
        /// <summary>
        /// Proto3 default; an empty value is treated as unset and is never written to the wire.
        /// </summary>
        private string sourceIdentities_ = "";

        [DebuggerNonUserCode]
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public string SourceIdentities
        {
            get { return sourceIdentities_; }
            // CheckNotNull throws on null, which keeps the rule that the field is never null, so
            // the Length checks elsewhere need no null guard.
            set { sourceIdentities_ = ProtoPreconditions.CheckNotNull(value, "value"); }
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

        public const int RequestRelayFieldNumber = 3;
        private bool requestRelay_;

        [DebuggerNonUserCode]
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public bool RequestRelay
        {
            get { return requestRelay_; }
            set { requestRelay_ = value; }
        }

        [DebuggerNonUserCode]
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public override bool Equals(object other)
        {
            return Equals(other as CommandSshCopyId);
        }

        [DebuggerNonUserCode]
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public bool Equals(CommandSshCopyId other)
        {
            if (other == null)
            {
                return false;
            }
            if (object.ReferenceEquals(other, this))
            {
                return true;
            }
            // String inequality here is an ordinal value comparison, so two separate instances
            // with equal text still match.
            if (SourceIdentities != other.SourceIdentities)
            {
                return false;
            }
            if (SourceClientId != other.SourceClientId)
            {
                return false;
            }
            if (RequestRelay != other.RequestRelay)
            {
                return false;
            }
            // object.Equals treats two null sets as equal, so messages without unknown fields
            // compare on their known fields alone.
            return object.Equals(_unknownFields, other._unknownFields);
        }

        [DebuggerNonUserCode]
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public override int GetHashCode()
        {
            // Only non-default fields are mixed in, matching Equals; for example, with only
            // RequestRelay true and no unknown fields, the result is 1 ^ true.GetHashCode() = 1 ^
            // 1 = 0.
            int num = 1;
            if (SourceIdentities.Length != 0)
            {
                num ^= SourceIdentities.GetHashCode();
            }
            if (SourceClientId.Length != 0)
            {
                num ^= SourceClientId.GetHashCode();
            }
            if (RequestRelay)
            {
                num ^= RequestRelay.GetHashCode();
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
            // Hands off to the buffer-based path, which ends in InternalWriteTo below.
            output.WriteRawMessage(this);
        }

        [DebuggerNonUserCode]
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        void IBufferMessage.InternalWriteTo(ref WriteContext output)
        {
            if (SourceIdentities.Length != 0)
            {
                // Tag 10 is (field 1 << 3) | wire type 2, a length-delimited string; the order and
                // tags must stay in step with InternalMergeFrom and CalculateSize.
                output.WriteRawTag(10);
                output.WriteString(SourceIdentities);
            }
            if (SourceClientId.Length != 0)
            {
                output.WriteRawTag(18);
                output.WriteString(SourceClientId);
            }
            if (RequestRelay)
            {
                // Tag 24 is (field 3 << 3) | wire type 0, a varint; this runs only when the flag
                // is true, so false never appears on the wire.
                output.WriteRawTag(24);
                output.WriteBool(RequestRelay);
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
            if (SourceIdentities.Length != 0)
            {
                // One tag byte plus the length prefix and UTF-8 bytes; for example, "abc" gives 1
                // + (1 + 3) = 5.
                num += 1 + CodedOutputStream.ComputeStringSize(SourceIdentities);
            }
            if (SourceClientId.Length != 0)
            {
                num += 1 + CodedOutputStream.ComputeStringSize(SourceClientId);
            }
            if (RequestRelay)
            {
                // One tag byte plus one varint byte for true.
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
        public void MergeFrom(CommandSshCopyId other)
        {
            if (other == null)
            {
                return;
            }
            // A default value in other never overwrites a set value here, because empty strings
            // and false are skipped.
            if (other.SourceIdentities.Length != 0)
            {
                SourceIdentities = other.SourceIdentities;
            }
            if (other.SourceClientId.Length != 0)
            {
                SourceClientId = other.SourceClientId;
            }
            if (other.RequestRelay)
            {
                RequestRelay = other.RequestRelay;
            }
            // Combines both unknown sets rather than replacing them, so fields unknown to either
            // message are kept.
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
            // ReadTag returns 0 at the end of the input, which ends the loop.
            while ((num = input.ReadTag()) != 0)
            {
                switch (num)
                {
                    default:
                        // An unrecognised tag is stored with its value, so WriteTo can emit it
                        // again unchanged.
                        _unknownFields = UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
                        break;
                    case 10u:
                        // If a field repeats in the input, the setter is called each time, so the
                        // last occurrence wins.
                        SourceIdentities = input.ReadString();
                        break;
                    case 18u:
                        SourceClientId = input.ReadString();
                        break;
                    case 24u:
                        RequestRelay = input.ReadBool();
                        break;
                }
            }
        }
    }
}
