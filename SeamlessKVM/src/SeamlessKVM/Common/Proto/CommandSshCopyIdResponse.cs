/*
 * Holds a protobuf reply message with a single string field, and converts it to and from the wire
 * format. Parser creates an empty instance that InternalMergeFrom fills. WriteTo leads to
 * InternalWriteTo, whose output length CalculateSize must match. An empty string counts as unset
 * and is neither written nor merged. Tags it does not recognise are kept in _unknownFields and
 * written back out after the known field.
 */
using System;
using System.Diagnostics;
using Google.Protobuf;
using Google.Protobuf.Reflection;

namespace SeamlessKVM.Common.Proto
{
    public sealed class CommandSshCopyIdResponse : IMessage<CommandSshCopyIdResponse>, IMessage, IEquatable<CommandSshCopyIdResponse>, IDeepCloneable<CommandSshCopyIdResponse>, IBufferMessage
    {
        /// <summary>
        /// Each parse begins from a fresh message whose string is "" and whose unknown set is null.
        /// </summary>
        private static readonly MessageParser<CommandSshCopyIdResponse> _parser = new MessageParser<CommandSshCopyIdResponse>(() => new CommandSshCopyIdResponse());

        private UnknownFieldSet _unknownFields;

        [DebuggerNonUserCode]
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public static MessageParser<CommandSshCopyIdResponse> Parser => _parser;

        [DebuggerNonUserCode]
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public static MessageDescriptor Descriptor => ClusterApiReflection.Descriptor.MessageTypes[34];

        [DebuggerNonUserCode]
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        MessageDescriptor IMessage.Descriptor => Descriptor;

        [DebuggerNonUserCode]
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public CommandSshCopyIdResponse()
        {
        }

        [DebuggerNonUserCode]
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public CommandSshCopyIdResponse(CommandSshCopyIdResponse other)
            : this()
        {
            // The string reference is shared because strings cannot change; the unknown set is
            // cloned so that the two messages stay independent.
            destIdentities_ = other.destIdentities_;
            _unknownFields = UnknownFieldSet.Clone(other._unknownFields);
        }

        [DebuggerNonUserCode]
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public CommandSshCopyIdResponse Clone()
        {
            return new CommandSshCopyIdResponse(this);
        }

        public const int DestIdentitiesFieldNumber = 1;
        /// <summary>
        /// Starts empty, which is the proto3 default, and is never null.
        /// </summary>
        private string destIdentities_ = "";

        [DebuggerNonUserCode]
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public string DestIdentities
        {
            get { return destIdentities_; }
            // A null value throws here, so DestIdentities.Length below is always safe to read.
            set { destIdentities_ = ProtoPreconditions.CheckNotNull(value, "value"); }
        }

        [DebuggerNonUserCode]
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public override bool Equals(object other)
        {
            return Equals(other as CommandSshCopyIdResponse);
        }

        [DebuggerNonUserCode]
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public bool Equals(CommandSshCopyIdResponse other)
        {
            if (other == null)
            {
                return false;
            }
            if (object.ReferenceEquals(other, this))
            {
                return true;
            }
            if (DestIdentities != other.DestIdentities)
            {
                return false;
            }
            // Falls back to the unknown sets, which object.Equals treats as equal when both are
            // null.
            return object.Equals(_unknownFields, other._unknownFields);
        }

        [DebuggerNonUserCode]
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public override int GetHashCode()
        {
            // Seeded with 1 and XORed only with non-default parts; an empty message with no
            // unknown fields hashes to 1.
            int num = 1;
            if (DestIdentities.Length != 0)
            {
                num ^= DestIdentities.GetHashCode();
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
            output.WriteRawMessage(this);
        }

        [DebuggerNonUserCode]
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        void IBufferMessage.InternalWriteTo(ref WriteContext output)
        {
            if (DestIdentities.Length != 0)
            {
                // Tag 10 is field 1 with wire type 2, a length-delimited string, written only when
                // the text is non-empty.
                output.WriteRawTag(10);
                output.WriteString(DestIdentities);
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
            if (DestIdentities.Length != 0)
            {
                // For example, a 200-byte UTF-8 string needs a 2-byte varint length, giving 1 + 2
                // + 200 = 203.
                num += 1 + CodedOutputStream.ComputeStringSize(DestIdentities);
            }
            if (_unknownFields != null)
            {
                num += _unknownFields.CalculateSize();
            }
            return num;
        }

        [DebuggerNonUserCode]
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public void MergeFrom(CommandSshCopyIdResponse other)
        {
            if (other == null)
            {
                return;
            }
            // Skipping an empty source keeps an already-set value from being cleared by a blank
            // merge.
            if (other.DestIdentities.Length != 0)
            {
                DestIdentities = other.DestIdentities;
            }
            // Adds the other message's unknown fields to this one's without dropping either set.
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
            // A zero tag marks the end of input, so the loop reads until the input is used up.
            while ((num = input.ReadTag()) != 0)
            {
                // Any tag other than 10, including field 1 sent with a different wire type, is
                // stored as unknown instead of being read as the string.
                if (num != 10)
                {
                    _unknownFields = UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
                }
                else
                {
                    // A repeated field 1 replaces the earlier value, so the last one read is kept.
                    DestIdentities = input.ReadString();
                }
            }
        }
    }
}
