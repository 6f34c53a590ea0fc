/*
 * Holds a protobuf reply message with a single string field, and converts it to and from the wire
 * format. Parser gives an empty instance that InternalMergeFrom fills. WriteTo reaches
 * InternalWriteTo, whose output size CalculateSize computes ahead of time. An empty string counts
 * as unset, so it is not written and does not overwrite a value during a merge. Unknown tags are
 * collected in _unknownFields and written back after the known field.
 */
using System;
using System.Diagnostics;
using Google.Protobuf;
using Google.Protobuf.Reflection;

namespace SeamlessKVM.Common.Proto
{
    public sealed class CommandSshKeyScanResponse : IMessage<CommandSshKeyScanResponse>, IMessage, IEquatable<CommandSshKeyScanResponse>, IDeepCloneable<CommandSshKeyScanResponse>, IBufferMessage
    {
        /// <summary>
        /// Every parse starts from a new blank message, with an empty string and no unknown fields.
        /// </summary>
        private static readonly MessageParser<CommandSshKeyScanResponse> _parser = new MessageParser<CommandSshKeyScanResponse>(() => new CommandSshKeyScanResponse());

        private UnknownFieldSet _unknownFields;

        [DebuggerNonUserCode]
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public static MessageParser<CommandSshKeyScanResponse> Parser => _parser;

        [DebuggerNonUserCode]
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public static MessageDescriptor Descriptor => ClusterApiReflection.Descriptor.MessageTypes[36];

        [DebuggerNonUserCode]
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        MessageDescriptor IMessage.Descriptor => Descriptor;

        [DebuggerNonUserCode]
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public CommandSshKeyScanResponse()
        {
        }

        [DebuggerNonUserCode]
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public CommandSshKeyScanResponse(CommandSshKeyScanResponse other)
            : this()
        {
            // Sharing the immutable string is enough; the unknown set is cloned so that the copy
            // can be changed without touching the source.
            destKnownHosts_ = other.destKnownHosts_;
            _unknownFields = UnknownFieldSet.Clone(other._unknownFields);
        }

        [DebuggerNonUserCode]
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public CommandSshKeyScanResponse Clone()
        {
            return new CommandSshKeyScanResponse(this);
        }

        public const int DestKnownHostsFieldNumber = 1;
        /// <summary>
        /// The proto3 default; left empty, the field adds nothing to the serialized size.
        /// </summary>
        private string destKnownHosts_ = "";

        [DebuggerNonUserCode]
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public string DestKnownHosts
        {
            get { return destKnownHosts_; }
            // A null value throws, which keeps the rule that DestKnownHosts is never null.
            set { destKnownHosts_ = ProtoPreconditions.CheckNotNull(value, "value"); }
        }

        [DebuggerNonUserCode]
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public override bool Equals(object other)
        {
            return Equals(other as CommandSshKeyScanResponse);
        }

        [DebuggerNonUserCode]
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public bool Equals(CommandSshKeyScanResponse other)
        {
            if (other == null)
            {
                return false;
            }
            if (object.ReferenceEquals(other, this))
            {
                return true;
            }
            if (DestKnownHosts != other.DestKnownHosts)
            {
                return false;
            }
            // Both null unknown sets count as equal through object.Equals.
            return object.Equals(_unknownFields, other._unknownFields);
        }

        [DebuggerNonUserCode]
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public override int GetHashCode()
        {
            // Starts at 1 and XORs in only the parts that are set, so a blank message hashes to 1.
            int num = 1;
            if (DestKnownHosts.Length != 0)
            {
                num ^= DestKnownHosts.GetHashCode();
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
            if (DestKnownHosts.Length != 0)
            {
                // Tag 10 marks field 1 with the length-delimited wire type; an empty value is left
                // out altogether.
                output.WriteRawTag(10);
                output.WriteString(DestKnownHosts);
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
            if (DestKnownHosts.Length != 0)
            {
                // For example, a 130-byte string needs a 2-byte length varint, so it adds 1 + 2 +
                // 130 = 133.
                num += 1 + CodedOutputStream.ComputeStringSize(DestKnownHosts);
            }
            if (_unknownFields != null)
            {
                num += _unknownFields.CalculateSize();
            }
            return num;
        }

        [DebuggerNonUserCode]
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public void MergeFrom(CommandSshKeyScanResponse other)
        {
            if (other == null)
            {
                return;
            }
            // An empty value in other is ignored, so it cannot clear text that is already set
            // here.
            if (other.DestKnownHosts.Length != 0)
            {
                DestKnownHosts = other.DestKnownHosts;
            }
            // The result holds the unknown fields from both messages.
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
            // A zero tag means the input is used up.
            while ((num = input.ReadTag()) != 0)
            {
                // Anything other than tag 10, including field 1 with a wrong wire type, goes to
                // the unknown set.
                if (num != 10)
                {
                    _unknownFields = UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
                }
                else
                {
                    // A repeated field 1 replaces the earlier text, so the last value read is
                    // kept.
                    DestKnownHosts = input.ReadString();
                }
            }
        }
    }
}
