/*
 * Defines two message types nested under IdentifyControllerData that Google.Protobuf uses to copy,
 * compare, hash, serialize and parse their values: one holds three byte-string fields, the other
 * ten boolean flags. Each type reaches the wire through a pair of entry points: WriteTo hands the
 * message to CodedOutputStream, which calls back into InternalWriteTo, and
 * MergeFrom(CodedInputStream) does the same through InternalMergeFrom. Fields at their default
 * value (empty bytes or false) are skipped when writing, sizing, hashing and merging, so a default
 * field and an absent one cannot be told apart. Tags the readers do not recognise are kept in
 * _unknownFields and written back after the known fields, so they survive a parse and re-serialize
 * round trip.
 */
using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
#pragma warning disable 1591, 0612, 3021, 8981
namespace Torritix.Serdes.Nvme {

  #region Messages
  public sealed partial class IdentifyControllerData : pb::IMessage<IdentifyControllerData>
      , pb::IBufferMessage
  {
    #region Nested types
    public static partial class Types {
      public sealed partial class MFruGloballyUniqueIdentifier : pb::IMessage<MFruGloballyUniqueIdentifier>
          , pb::IBufferMessage
      {
        /// <summary>
        /// Shared parser whose factory supplies a fresh empty instance; the parser then fills that
        /// instance through MergeFrom, so parsing always starts from all-empty fields.
        /// </summary>
        private static readonly pb::MessageParser<MFruGloballyUniqueIdentifier> _parser = new pb::MessageParser<MFruGloballyUniqueIdentifier>(() => new MFruGloballyUniqueIdentifier());

        [global::System.Diagnostics.DebuggerNonUserCode]
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public static pbr::MessageDescriptor Descriptor {
          // Resolves by position in the parent descriptor's nested-type list, so this index must
          // stay in step with the order of nested messages in that descriptor; the sibling type
          // below uses the next position, 6.
          get { return global::Torritix.Serdes.Nvme.IdentifyControllerData.Descriptor.NestedTypes[5]; }
        }

        [global::System.Diagnostics.DebuggerNonUserCode]
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        pbr::MessageDescriptor pb::IMessage.Descriptor {
          get { return Descriptor; }
        }

        [global::System.Diagnostics.DebuggerNonUserCode]
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public MFruGloballyUniqueIdentifier() {
        }

        [global::System.Diagnostics.DebuggerNonUserCode]
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public MFruGloballyUniqueIdentifier(MFruGloballyUniqueIdentifier other) : this() {
          // ByteString values cannot be changed after creation, so the copy can share the same
          // instances without one message being able to alter the other's bytes.
          vendorSpecificExtensionIdentifier_ = other.vendorSpecificExtensionIdentifier_;
          oui_ = other.oui_;
          extensionIdentifier_ = other.extensionIdentifier_;
          // Unknown fields are cloned rather than shared, because UnknownFieldSet can be changed
          // by later merges and the copy must not see those changes.
          _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
        }

        [global::System.Diagnostics.DebuggerNonUserCode]
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public MFruGloballyUniqueIdentifier Clone() {
          return new MFruGloballyUniqueIdentifier(this);
        }

        /// <summary>
        /// Starts as ByteString.Empty rather than null, which is what lets every Length check below
        /// run without a null test; the setter keeps it non-null.
        /// </summary>
        private pb::ByteString vendorSpecificExtensionIdentifier_ = pb::ByteString.Empty;
        [global::System.Diagnostics.DebuggerNonUserCode]
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public pb::ByteString VendorSpecificExtensionIdentifier {
          get { return vendorSpecificExtensionIdentifier_; }
          set {
            // CheckNotNull throws ArgumentNullException on null, so callers clear the field by
            // assigning ByteString.Empty instead.
            vendorSpecificExtensionIdentifier_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
          }
        }

        private pb::ByteString oui_ = pb::ByteString.Empty;
        [global::System.Diagnostics.DebuggerNonUserCode]
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public pb::ByteString Oui {
          get { return oui_; }
          set {
            oui_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
          }
        }

        private pb::ByteString extensionIdentifier_ = pb::ByteString.Empty;
        [global::System.Diagnostics.DebuggerNonUserCode]
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public pb::ByteString ExtensionIdentifier {
          get { return extensionIdentifier_; }
          set {
            extensionIdentifier_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
          }
        }

        [global::System.Diagnostics.DebuggerNonUserCode]
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public override bool Equals(object other) {
          // The cast yields null for any other type, and the typed overload then returns false for
          // it.
          return Equals(other as MFruGloballyUniqueIdentifier);
        }

        [global::System.Diagnostics.DebuggerNonUserCode]
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public bool Equals(MFruGloballyUniqueIdentifier other) {
          if (ReferenceEquals(other, null)) {
            return false;
          }
          if (ReferenceEquals(other, this)) {
            return true;
          }
          // ByteString's inequality operator compares contents, not references, so two separately
          // parsed but byte-identical identifiers compare equal here.
          if (VendorSpecificExtensionIdentifier != other.VendorSpecificExtensionIdentifier) return false;
          if (Oui != other.Oui) return false;
          if (ExtensionIdentifier != other.ExtensionIdentifier) return false;
          // The static object.Equals is used so that two messages with no unknown fields (both
          // null) still compare equal.
          return Equals(_unknownFields, other._unknownFields);
        }

        [global::System.Diagnostics.DebuggerNonUserCode]
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public override int GetHashCode() {
          // Starts at 1 and XORs in only non-empty fields, matching Equals: messages that differ
          // only in fields left empty get the same hash.
          int hash = 1;
          if (VendorSpecificExtensionIdentifier.Length != 0) hash ^= VendorSpecificExtensionIdentifier.GetHashCode();
          if (Oui.Length != 0) hash ^= Oui.GetHashCode();
          if (ExtensionIdentifier.Length != 0) hash ^= ExtensionIdentifier.GetHashCode();
          if (_unknownFields != null) {
            hash ^= _unknownFields.GetHashCode();
          }
          return hash;
        }

        [global::System.Diagnostics.DebuggerNonUserCode]
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public override string ToString() {
          // Produces JSON text for debugging and logging; it is not the binary wire form written
          // by WriteTo.
          return pb::JsonFormatter.ToDiagnosticString(this);
        }

        [global::System.Diagnostics.DebuggerNonUserCode]
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public void WriteTo(pb::CodedOutputStream output) {
          // WriteRawMessage routes back into InternalWriteTo through the IBufferMessage interface,
          // so the actual encoding lives there.
          output.WriteRawMessage(this);
        }

        [global::System.Diagnostics.DebuggerNonUserCode]
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        void pb::IBufferMessage.InternalWriteTo(ref pb::WriteContext output) {
          if (VendorSpecificExtensionIdentifier.Length != 0) {
            // Tag 10 is field 1 with wire type 2 (1 << 3 | 2); 18 and 26 below are fields 2 and 3
            // with the same length-delimited wire type, and InternalMergeFrom must use the same
            // three values.
            output.WriteRawTag(10);
            output.WriteBytes(VendorSpecificExtensionIdentifier);
          }
          // An empty field writes nothing at all, so a reader cannot tell an empty Oui from one
          // that was never set.
          if (Oui.Length != 0) {
            output.WriteRawTag(18);
            output.WriteBytes(Oui);
          }
          if (ExtensionIdentifier.Length != 0) {
            output.WriteRawTag(26);
            output.WriteBytes(ExtensionIdentifier);
          }
          // Unknown fields go after the known ones, so the output keeps known fields in
          // field-number order followed by any preserved extras.
          if (_unknownFields != null) {
            _unknownFields.WriteTo(ref output);
          }
        }

        [global::System.Diagnostics.DebuggerNonUserCode]
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public int CalculateSize() {
          // Must mirror InternalWriteTo field for field, since callers size buffers from this
          // value before writing.
          int size = 0;
          if (VendorSpecificExtensionIdentifier.Length != 0) {
            // One byte for the tag plus ComputeBytesSize, which counts the length prefix and the
            // bytes; a 3-byte Oui costs 1 + (1 + 3) = 5 bytes.
            size += 1 + pb::CodedOutputStream.ComputeBytesSize(VendorSpecificExtensionIdentifier);
          }
          if (Oui.Length != 0) {
            size += 1 + pb::CodedOutputStream.ComputeBytesSize(Oui);
          }
          if (ExtensionIdentifier.Length != 0) {
            size += 1 + pb::CodedOutputStream.ComputeBytesSize(ExtensionIdentifier);
          }
          if (_unknownFields != null) {
            size += _unknownFields.CalculateSize();
          }
          return size;
        }

        [global::System.Diagnostics.DebuggerNonUserCode]
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public void MergeFrom(MFruGloballyUniqueIdentifier other) {
          // A null source merges nothing rather than throwing.
          if (other == null) {
            return;
          }
          // Only non-empty source fields overwrite, so merging a message whose
          // VendorSpecificExtensionIdentifier is empty leaves this one's value as it was.
          if (other.VendorSpecificExtensionIdentifier.Length != 0) {
            VendorSpecificExtensionIdentifier = other.VendorSpecificExtensionIdentifier;
          }
          if (other.Oui.Length != 0) {
            Oui = other.Oui;
          }
          if (other.ExtensionIdentifier.Length != 0) {
            ExtensionIdentifier = other.ExtensionIdentifier;
          }
          // Combines both unknown-field sets so extras from either side are kept after the merge.
          _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
        }

        [global::System.Diagnostics.DebuggerNonUserCode]
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public void MergeFrom(pb::CodedInputStream input) {
          // ReadRawMessage calls back into InternalMergeFrom, which fills this instance in place
          // on top of any values it already holds.
          input.ReadRawMessage(this);
        }

        [global::System.Diagnostics.DebuggerNonUserCode]
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        void pb::IBufferMessage.InternalMergeFrom(ref pb::ParseContext input) {
          uint tag;
          // ReadTag returns 0 at the end of the input or of the current message's length limit,
          // which ends the loop.
          while ((tag = input.ReadTag()) != 0) {
            switch(tag) {
              default:
                // Any tag not listed, including a known field number arriving with a different
                // wire type, is stored as an unknown field instead of being dropped.
                _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
                break;
              // If the same field appears more than once, each read replaces the previous value,
              // so the last occurrence wins.
              case 10: {
                VendorSpecificExtensionIdentifier = input.ReadBytes();
                break;
              }
              case 18: {
                Oui = input.ReadBytes();
                break;
              }
              case 26: {
                ExtensionIdentifier = input.ReadBytes();
                break;
              }
            }
          }
        }

      }

      [global::System.Diagnostics.CodeAnalysis.SuppressMessage("Style", "IDE1006:Naming Styles", Justification = "Type names match the proto message names")]
      [global::System.Diagnostics.DebuggerDisplay("{ToString(),nq}")]
      public sealed partial class OptionalAdminCommandSupport : pb::IMessage<OptionalAdminCommandSupport>
          , pb::IBufferMessage
      {
        /// <summary>
        /// Shared parser for the flag message; its factory yields an instance with every flag
        /// false, which parsing then sets from the input.
        /// </summary>
        private static readonly pb::MessageParser<OptionalAdminCommandSupport> _parser = new pb::MessageParser<OptionalAdminCommandSupport>(() => new OptionalAdminCommandSupport());
        /// <summary>
        /// Stays null until a merge or parse meets a tag this type does not know; the null checks
        /// in the methods below rely on that.
        /// </summary>
        private pb::UnknownFieldSet _unknownFields;

        /// <summary>
        /// Exposes the shared parser so callers can build instances from bytes or streams without
        /// constructing one first.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCode]
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public static pb::MessageParser<OptionalAdminCommandSupport> Parser { get { return _parser; } }

        [global::System.Diagnostics.DebuggerNonUserCode]
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public static pbr::MessageDescriptor Descriptor {
          // Position 6 in the parent descriptor's nested-type list, directly after the identifier
          // message at 5; both depend on that list's order.
          get { return global::Torritix.Serdes.Nvme.IdentifyControllerData.Descriptor.NestedTypes[6]; }
        }

        [global::System.Diagnostics.DebuggerNonUserCode]
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        pbr::MessageDescriptor pb::IMessage.Descriptor {
          get { return Descriptor; }
        }

        [global::System.Diagnostics.DebuggerNonUserCode]
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public OptionalAdminCommandSupport() {
        }

        [global::System.Diagnostics.DebuggerNonUserCode]
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public OptionalAdminCommandSupport(OptionalAdminCommandSupport other) : this() {
          // Each flag is a plain bool, so copying values is enough for a fully independent copy.
          supportSecuritySendSecurityReceive_ = other.supportSecuritySendSecurityReceive_;
          supportFormatNvm_ = other.supportFormatNvm_;
          supportFirmwareActivateFirmwareDownload_ = other.supportFirmwareActivateFirmwareDownload_;
          supportNamespaceMgmtAndAttachment_ = other.supportNamespaceMgmtAndAttachment_;
          supportDeviceSelfTest_ = other.supportDeviceSelfTest_;
          supportDirectiveSendAndDirectiveReceive_ = other.supportDirectiveSendAndDirectiveReceive_;
          supportNvmeMiSendAndNvmeMiReceive_ = other.supportNvmeMiSendAndNvmeMiReceive_;
          supportVirtualizationMgmt_ = other.supportVirtualizationMgmt_;
          supportDoorbellBufferConfig_ = other.supportDoorbellBufferConfig_;
          supportGetLbaStatus_ = other.supportGetLbaStatus_;
          // Cloned rather than shared, so later merges into either message cannot change the
          // other's unknown fields.
          _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
        }

        [global::System.Diagnostics.DebuggerNonUserCode]
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public OptionalAdminCommandSupport Clone() {
          return new OptionalAdminCommandSupport(this);
        }

        /// <summary>
        /// Field numbers 1 through 10 follow the property order, and each wire tag below is the
        /// field number shifted left by three with wire type 0, e.g. 1 → 8 and 10 → 80.
        /// </summary>
        public const int SupportSecuritySendSecurityReceiveFieldNumber = 1;
        private bool supportSecuritySendSecurityReceive_;
        [global::System.Diagnostics.DebuggerNonUserCode]
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public bool SupportSecuritySendSecurityReceive {
          get { return supportSecuritySendSecurityReceive_; }
          set {
            supportSecuritySendSecurityReceive_ = value;
          }
        }

        public const int SupportFormatNvmFieldNumber = 2;
        private bool supportFormatNvm_;
        [global::System.Diagnostics.DebuggerNonUserCode]
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public bool SupportFormatNvm {
          get { return supportFormatNvm_; }
          set {
            supportFormatNvm_ = value;
          }
        }

        public const int SupportFirmwareActivateFirmwareDownloadFieldNumber = 3;
        private bool supportFirmwareActivateFirmwareDownload_;
        [global::System.Diagnostics.DebuggerNonUserCode]
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public bool SupportFirmwareActivateFirmwareDownload {
          get { return supportFirmwareActivateFirmwareDownload_; }
          set {
            supportFirmwareActivateFirmwareDownload_ = value;
          }
        }

        public const int SupportNamespaceMgmtAndAttachmentFieldNumber = 4;
        private bool supportNamespaceMgmtAndAttachment_;
        [global::System.Diagnostics.DebuggerNonUserCode]
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public bool SupportNamespaceMgmtAndAttachment {
          get { return supportNamespaceMgmtAndAttachment_; }
          set {
            supportNamespaceMgmtAndAttachment_ = value;
          }
        }

        public const int SupportDeviceSelfTestFieldNumber = 5;
        private bool supportDeviceSelfTest_;
        [global::System.Diagnostics.DebuggerNonUserCode]
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public bool SupportDeviceSelfTest {
          get { return supportDeviceSelfTest_; }
          set {
            supportDeviceSelfTest_ = value;
          }
        }

        public const int SupportDirectiveSendAndDirectiveReceiveFieldNumber = 6;
        private bool supportDirectiveSendAndDirectiveReceive_;
        [global::System.Diagnostics.DebuggerNonUserCode]
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public bool SupportDirectiveSendAndDirectiveReceive {
          get { return supportDirectiveSendAndDirectiveReceive_; }
          set {
            supportDirectiveSendAndDirectiveReceive_ = value;
          }
        }

        public const int SupportNvmeMiSendAndNvmeMiReceiveFieldNumber = 7;
        private bool supportNvmeMiSendAndNvmeMiReceive_;
        [global::System.Diagnostics.DebuggerNonUserCode]
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public bool SupportNvmeMiSendAndNvmeMiReceive {
          get { return supportNvmeMiSendAndNvmeMiReceive_; }
          set {
            supportNvmeMiSendAndNvmeMiReceive_ = value;
          }
        }

        public const int SupportVirtualizationMgmtFieldNumber = 8;
        private bool supportVirtualizationMgmt_;
        [global::System.Diagnostics.DebuggerNonUserCode]
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public bool SupportVirtualizationMgmt {
          get { return supportVirtualizationMgmt_; }
          set {
            supportVirtualizationMgmt_ = value;
          }
        }

        public const int SupportDoorbellBufferConfigFieldNumber = 9;
        private bool supportDoorbellBufferConfig_;
        [global::System.Diagnostics.DebuggerNonUserCode]
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public bool SupportDoorbellBufferConfig {
          get { return supportDoorbellBufferConfig_; }
          set {
            supportDoorbellBufferConfig_ = value;
          }
        }

        public const int SupportGetLbaStatusFieldNumber = 10;
        private bool supportGetLbaStatus_;
        [global::System.Diagnostics.DebuggerNonUserCode]
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public bool SupportGetLbaStatus {
          get { return supportGetLbaStatus_; }
          set {
            supportGetLbaStatus_ = value;
          }
        }

        [global::System.Diagnostics.DebuggerNonUserCode]
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public override bool Equals(object other) {
          return Equals(other as OptionalAdminCommandSupport);
        }

        [global::System.Diagnostics.DebuggerNonUserCode]
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public bool Equals(OptionalAdminCommandSupport other) {
          if (ReferenceEquals(other, null)) {
            return false;
          }
          if (ReferenceEquals(other, this)) {
            return true;
          }
          // Compares all ten flags in field-number order, returning at the first difference.
          if (SupportSecuritySendSecurityReceive != other.SupportSecuritySendSecurityReceive) return false;
          if (SupportFormatNvm != other.SupportFormatNvm) return false;
          if (SupportFirmwareActivateFirmwareDownload != other.SupportFirmwareActivateFirmwareDownload) return false;
          if (SupportNamespaceMgmtAndAttachment != other.SupportNamespaceMgmtAndAttachment) return false;
          if (SupportDeviceSelfTest != other.SupportDeviceSelfTest) return false;
          if (SupportDirectiveSendAndDirectiveReceive != other.SupportDirectiveSendAndDirectiveReceive) return false;
          if (SupportNvmeMiSendAndNvmeMiReceive != other.SupportNvmeMiSendAndNvmeMiReceive) return false;
          if (SupportVirtualizationMgmt != other.SupportVirtualizationMgmt) return false;
          if (SupportDoorbellBufferConfig != other.SupportDoorbellBufferConfig) return false;
          if (SupportGetLbaStatus != other.SupportGetLbaStatus) return false;
          // The static object.Equals treats two null unknown-field sets as equal.
          return Equals(_unknownFields, other._unknownFields);
        }

        [global::System.Diagnostics.DebuggerNonUserCode]
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public override int GetHashCode() {
          // Starts at 1 and XORs in only the flags that are true, so false flags never change the
          // hash, matching how they are skipped on the wire.
          int hash = 1;
          // Every set flag contributes the same value, true.GetHashCode() = 1, so with unknown
          // fields absent the result depends only on how many flags are set: one flag gives 1 ^ 1
          // = 0, two give 0 ^ 1 = 1.
          if (SupportSecuritySendSecurityReceive != false) hash ^= SupportSecuritySendSecurityReceive.GetHashCode();
          if (SupportFormatNvm != false) hash ^= SupportFormatNvm.GetHashCode();
          if (SupportFirmwareActivateFirmwareDownload != false) hash ^= SupportFirmwareActivateFirmwareDownload.GetHashCode();
          if (SupportNamespaceMgmtAndAttachment != false) hash ^= SupportNamespaceMgmtAndAttachment.GetHashCode();
          if (SupportDeviceSelfTest != false) hash ^= SupportDeviceSelfTest.GetHashCode();
          if (SupportDirectiveSendAndDirectiveReceive != false) hash ^= SupportDirectiveSendAndDirectiveReceive.GetHashCode();
          if (SupportNvmeMiSendAndNvmeMiReceive != false) hash ^= SupportNvmeMiSendAndNvmeMiReceive.GetHashCode();
          if (SupportVirtualizationMgmt != false) hash ^= SupportVirtualizationMgmt.GetHashCode();
          if (SupportDoorbellBufferConfig != false) hash ^= SupportDoorbellBufferConfig.GetHashCode();
          if (SupportGetLbaStatus != false) hash ^= SupportGetLbaStatus.GetHashCode();
          if (_unknownFields != null) {
            hash ^= _unknownFields.GetHashCode();
          }
          return hash;
        }

        [global::System.Diagnostics.DebuggerNonUserCode]
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public override string ToString() {
          // Produces JSON text for debugging; it is not the binary encoding produced by WriteTo.
          return pb::JsonFormatter.ToDiagnosticString(this);
        }

        [global::System.Diagnostics.DebuggerNonUserCode]
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public void WriteTo(pb::CodedOutputStream output) {
          // Hands off to InternalWriteTo through the IBufferMessage interface.
          output.WriteRawMessage(this);
        }

        [global::System.Diagnostics.DebuggerNonUserCode]
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        void pb::IBufferMessage.InternalWriteTo(ref pb::WriteContext output) {
          // Only true flags are written; a false flag emits no bytes, so an all-false message
          // serializes to nothing but its unknown fields.
          if (SupportSecuritySendSecurityReceive != false) {
            // Tag 8 is field 1 with varint wire type 0 (1 << 3 | 0); the tags that follow step by
            // 8 up to 80 for field 10.
            output.WriteRawTag(8);
            output.WriteBool(SupportSecuritySendSecurityReceive);
          }
          if (SupportFormatNvm != false) {
            output.WriteRawTag(16);
            output.WriteBool(SupportFormatNvm);
          }
          if (SupportFirmwareActivateFirmwareDownload != false) {
            output.WriteRawTag(24);
            output.WriteBool(SupportFirmwareActivateFirmwareDownload);
          }
          if (SupportNamespaceMgmtAndAttachment != false) {
            output.WriteRawTag(32);
            output.WriteBool(SupportNamespaceMgmtAndAttachment);
          }
          if (SupportDeviceSelfTest != false) {
            output.WriteRawTag(40);
            output.WriteBool(SupportDeviceSelfTest);
          }
          if (SupportDirectiveSendAndDirectiveReceive != false) {
            output.WriteRawTag(48);
            output.WriteBool(SupportDirectiveSendAndDirectiveReceive);
          }
          if (SupportNvmeMiSendAndNvmeMiReceive != false) {
            output.WriteRawTag(56);
            output.WriteBool(SupportNvmeMiSendAndNvmeMiReceive);
          }
          if (SupportVirtualizationMgmt != false) {
            output.WriteRawTag(64);
            output.WriteBool(SupportVirtualizationMgmt);
          }
          if (SupportDoorbellBufferConfig != false) {
            output.WriteRawTag(72);
            output.WriteBool(SupportDoorbellBufferConfig);
          }
          if (SupportGetLbaStatus != false) {
            output.WriteRawTag(80);
            output.WriteBool(SupportGetLbaStatus);
          }
          // Preserved unknown fields are appended after all known flags.
          if (_unknownFields != null) {
            _unknownFields.WriteTo(ref output);
          }
        }

        [global::System.Diagnostics.DebuggerNonUserCode]
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public int CalculateSize() {
          // Must match InternalWriteTo exactly, since it is used to size buffers before writing.
          int size = 0;
          if (SupportSecuritySendSecurityReceive != false) {
            // One tag byte plus one byte for the boolean varint; with all ten flags true the known
            // fields take 10 × 2 = 20 bytes.
            size += 1 + 1;
          }
          if (SupportFormatNvm != false) {
            size += 1 + 1;
          }
          if (SupportFirmwareActivateFirmwareDownload != false) {
            size += 1 + 1;
          }
          if (SupportNamespaceMgmtAndAttachment != false) {
            size += 1 + 1;
          }
          if (SupportDeviceSelfTest != false) {
            size += 1 + 1;
          }
          if (SupportDirectiveSendAndDirectiveReceive != false) {
            size += 1 + 1;
          }
          if (SupportNvmeMiSendAndNvmeMiReceive != false) {
            size += 1 + 1;
          }
          if (SupportVirtualizationMgmt != false) {
            size += 1 + 1;
          }
          if (SupportDoorbellBufferConfig != false) {
            size += 1 + 1;
          }
          if (SupportGetLbaStatus != false) {
            size += 1 + 1;
          }
          if (_unknownFields != null) {
            size += _unknownFields.CalculateSize();
          }
          return size;
        }

        [global::System.Diagnostics.DebuggerNonUserCode]
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public void MergeFrom(OptionalAdminCommandSupport other) {
          // A null source leaves this message unchanged.
          if (other == null) {
            return;
          }
          // Only true flags are copied, so merging can set a flag but never clear one: if this
          // message has SupportFormatNvm true and the source has it false, it stays true.
          if (other.SupportSecuritySendSecurityReceive != false) {
            SupportSecuritySendSecurityReceive = other.SupportSecuritySendSecurityReceive;
          }
          if (other.SupportFormatNvm != false) {
            SupportFormatNvm = other.SupportFormatNvm;
          }
          if (other.SupportFirmwareActivateFirmwareDownload != false) {
            SupportFirmwareActivateFirmwareDownload = other.SupportFirmwareActivateFirmwareDownload;
          }
          if (other.SupportNamespaceMgmtAndAttachment != false) {
            SupportNamespaceMgmtAndAttachment = other.SupportNamespaceMgmtAndAttachment;
          }
          if (other.SupportDeviceSelfTest != false) {
            SupportDeviceSelfTest = other.SupportDeviceSelfTest;
          }
          if (other.SupportDirectiveSendAndDirectiveReceive != false) {
            SupportDirectiveSendAndDirectiveReceive = other.SupportDirectiveSendAndDirectiveReceive;
          }
          if (other.SupportNvmeMiSendAndNvmeMiReceive != false) {
            SupportNvmeMiSendAndNvmeMiReceive = other.SupportNvmeMiSendAndNvmeMiReceive;
          }
          if (other.SupportVirtualizationMgmt != false) {
            SupportVirtualizationMgmt = other.SupportVirtualizationMgmt;
          }
          if (other.SupportDoorbellBufferConfig != false) {
            SupportDoorbellBufferConfig = other.SupportDoorbellBufferConfig;
          }
          if (other.SupportGetLbaStatus != false) {
            SupportGetLbaStatus = other.SupportGetLbaStatus;
          }
          // Keeps unknown fields from both messages after the merge.
          _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
        }

        [global::System.Diagnostics.DebuggerNonUserCode]
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public void MergeFrom(pb::CodedInputStream input) {
          // ReadRawMessage calls back into InternalMergeFrom, which sets flags on this existing
          // instance.
          input.ReadRawMessage(this);
        }

        [global::System.Diagnostics.DebuggerNonUserCode]
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        void pb::IBufferMessage.InternalMergeFrom(ref pb::ParseContext input) {
          uint tag;
          // Reads tags until ReadTag returns 0 at the end of input or of the enclosing length
          // limit.
          while ((tag = input.ReadTag()) != 0) {
            switch(tag) {
              default:
                // Unrecognised tags, including known field numbers sent with an unexpected wire
                // type, are kept rather than discarded, so re-serializing preserves them.
                _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
                break;
              // Each case assigns the decoded value directly, so a false in the input clears a
              // flag that an earlier merge had set, unlike MergeFrom(OptionalAdminCommandSupport).
              case 8: {
                SupportSecuritySendSecurityReceive = input.ReadBool();
                break;
              }
              case 16: {
                SupportFormatNvm = input.ReadBool();
                break;
              }
              case 24: {
                SupportFirmwareActivateFirmwareDownload = input.ReadBool();
                break;
              }
              case 32: {
                SupportNamespaceMgmtAndAttachment = input.ReadBool();
                break;
              }
              case 40: {
                SupportDeviceSelfTest = input.ReadBool();
                break;
              }
              case 48: {
                SupportDirectiveSendAndDirectiveReceive = input.ReadBool();
                break;
              }
              case 56: {
                SupportNvmeMiSendAndNvmeMiReceive = input.ReadBool();
                break;
              }
              case 64: {
                SupportVirtualizationMgmt = input.ReadBool();
                break;
              }
              case 72: {
                SupportDoorbellBufferConfig = input.ReadBool();
                break;
              }
              // Tag 80 is field 10 as a varint; a repeated occurrence simply overwrites the
              // earlier value.
              case 80: {
                SupportGetLbaStatus = input.ReadBool();
                break;
              }
            }
          }
        }

      }

    }
    #endregion

  }

  #endregion

}
