/*
 * Defines a protobuf message with five optional string fields: Name, DisplayName, CurrentValue,
 * DefaultValue and PossibleValues. Each field is encoded as a string wrapper, so null means the
 * field is absent, while an empty string is a present value. WriteTo and
 * MergeFrom(CodedInputStream) hand off to the buffer-based InternalWriteTo and InternalMergeFrom.
 * CalculateSize must count exactly what InternalWriteTo emits. Tags the message does not recognise
 * are kept in _unknownFields, so they survive a parse followed by a rewrite.
 */
#pragma warning disable 1591, 0612, 3021
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;

namespace Torritix.TechHub.Datatypes {

  #region Messages
  /// <summary>
  /// The debugger shows the JSON diagnostic string produced by ToString instead of the raw field
  /// list.
  /// </summary>
  [global::System.Diagnostics.DebuggerDisplayAttribute("{ToString(),nq}")]
  public sealed class EnumerationAttribute : pb::IMessage<EnumerationAttribute>
      , pb::IBufferMessage {
    /// <summary>
    /// Holds fields read from the wire whose tags match none of the five known fields; it stays
    /// null until the first unknown tag is parsed.
    /// </summary>
    private pb::UnknownFieldSet _unknownFields;

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static pb::MessageParser<global::Torritix.TechHub.Datatypes.EnumerationAttribute> Parser { get { return _parser; } }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static pbr::MessageDescriptor Descriptor {
      // The schema is the first entry in the message list of the reflection file descriptor; this
      // index must stay in step with the order of messages in that descriptor.
      get { return global::Torritix.TechHub.Datatypes.BiosAttributesReflection.Descriptor.MessageTypes[0]; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public EnumerationAttribute() {
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public EnumerationAttribute(EnumerationAttribute other) : this() {
      // Strings are immutable in .NET, so sharing the references gives an independent copy of each
      // field, including null (absent) values.
      Name = other.Name;
      DisplayName = other.DisplayName;
      CurrentValue = other.CurrentValue;
      DefaultValue = other.DefaultValue;
      PossibleValues = other.PossibleValues;
      // The unknown fields are cloned rather than shared, so later merges into the copy do not
      // change the original.
      _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public EnumerationAttribute Clone() {
      // Builds the clone through the copy constructor, so it has the same field values and its own
      // copy of the unknown fields.
      return new EnumerationAttribute(this);
    }

    /// <summary>Field number for the "Name" field.</summary>
    public const int NameFieldNumber = 1;
    /// <summary>
    /// Null means the field is not present; InternalWriteTo and CalculateSize skip null fields
    /// entirely.
    /// </summary>
    private string name_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public string Name {
      get { return name_; }
      set {
        name_ = value;
      }
    }

    /// <summary>Field number for the "DisplayName" field.</summary>
    public const int DisplayNameFieldNumber = 2;
    private string displayName_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public string DisplayName {
      get { return displayName_; }
      set {
        displayName_ = value;
      }
    }

    /// <summary>Field number for the "CurrentValue" field.</summary>
    public const int CurrentValueFieldNumber = 3;
    private string currentValue_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public string CurrentValue {
      get { return currentValue_; }
      set {
        currentValue_ = value;
      }
    }

    /// <summary>Field number for the "DefaultValue" field.</summary>
    public const int DefaultValueFieldNumber = 4;
    private string defaultValue_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public string DefaultValue {
      get { return defaultValue_; }
      set {
        defaultValue_ = value;
      }
    }

    /// <summary>Field number for the "PossibleValues" field.</summary>
    public const int PossibleValuesFieldNumber = 5;
    private string possibleValues_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public string PossibleValues {
      get { return possibleValues_; }
      set {
        possibleValues_ = value;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override bool Equals(object other) {
      // A non-EnumerationAttribute or null becomes null through the as cast, which the typed
      // overload treats as unequal.
      return Equals(other as EnumerationAttribute);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public bool Equals(EnumerationAttribute other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      // The string inequality operator handles nulls, so an absent field equals only another
      // absent field, while null and empty string compare unequal.
      if (Name != other.Name) return false;
      if (DisplayName != other.DisplayName) return false;
      if (CurrentValue != other.CurrentValue) return false;
      if (DefaultValue != other.DefaultValue) return false;
      if (PossibleValues != other.PossibleValues) return false;
      // Unknown fields count toward equality, so two messages with the same five values but
      // different unrecognised data are unequal.
      return Equals(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override int GetHashCode() {
      // Each present field's hash is XORed into a seed of 1, so a message with every field absent
      // hashes to 1.
      int hash = 1;
      if (name_ != null) hash ^= Name.GetHashCode();
      if (displayName_ != null) hash ^= DisplayName.GetHashCode();
      if (currentValue_ != null) hash ^= CurrentValue.GetHashCode();
      if (defaultValue_ != null) hash ^= DefaultValue.GetHashCode();
      if (possibleValues_ != null) hash ^= PossibleValues.GetHashCode();
      if (_unknownFields != null) {
        hash ^= _unknownFields.GetHashCode();
      }
      return hash;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override string ToString() {
      // Produces JSON intended for diagnostics, not for exchanging data.
      return pb::JsonFormatter.ToDiagnosticString(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void WriteTo(pb::CodedOutputStream output) {
      // WriteRawMessage calls back into InternalWriteTo below.
      output.WriteRawMessage(this);
    }
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    void pb::IBufferMessage.InternalWriteTo(ref pb::WriteContext output) {
      // Fields are written in field-number order, and only when not null; an empty string is still
      // written, because it is a present wrapper value.
      if (name_ != null) {
        _single_name_codec.WriteTagAndValue(ref output, Name);
      }
      if (displayName_ != null) {
        _single_displayName_codec.WriteTagAndValue(ref output, DisplayName);
      }
      if (currentValue_ != null) {
        _single_currentValue_codec.WriteTagAndValue(ref output, CurrentValue);
      }
      if (defaultValue_ != null) {
        _single_defaultValue_codec.WriteTagAndValue(ref output, DefaultValue);
      }
      if (possibleValues_ != null) {
        _single_possibleValues_codec.WriteTagAndValue(ref output, PossibleValues);
      }
      // Unknown fields are appended after the known ones, so data from a newer schema is passed
      // through unchanged.
      if (_unknownFields != null) {
        _unknownFields.WriteTo(ref output);
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public int CalculateSize() {
      // Each term mirrors a write in InternalWriteTo; if a field is written there without being
      // counted here, the size no longer matches the emitted bytes.
      int size = 0;
      if (name_ != null) {
        size += _single_name_codec.CalculateSizeWithTag(Name);
      }
      if (displayName_ != null) {
        size += _single_displayName_codec.CalculateSizeWithTag(DisplayName);
      }
      if (currentValue_ != null) {
        size += _single_currentValue_codec.CalculateSizeWithTag(CurrentValue);
      }
      if (defaultValue_ != null) {
        size += _single_defaultValue_codec.CalculateSizeWithTag(DefaultValue);
      }
      if (possibleValues_ != null) {
        size += _single_possibleValues_codec.CalculateSizeWithTag(PossibleValues);
      }
      if (_unknownFields != null) {
        size += _unknownFields.CalculateSize();
      }
      return size;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void MergeFrom(EnumerationAttribute other) {
      // A null source is a no-op rather than an error.
      if (other == null) {
        return;
      }
      // A field is taken from other only if other has it set, and then only when this one is unset
      // or other's value is non-empty. For example, Name "A" merged with other.Name "" stays "A",
      // while a null Name merged with other.Name "" becomes "".
      if (other.name_ != null) {
        if (name_ == null || other.Name != "") {
          Name = other.Name;
        }
      }
      if (other.displayName_ != null) {
        if (displayName_ == null || other.DisplayName != "") {
          DisplayName = other.DisplayName;
        }
      }
      if (other.currentValue_ != null) {
        if (currentValue_ == null || other.CurrentValue != "") {
          CurrentValue = other.CurrentValue;
        }
      }
      if (other.defaultValue_ != null) {
        if (defaultValue_ == null || other.DefaultValue != "") {
          DefaultValue = other.DefaultValue;
        }
      }
      if (other.possibleValues_ != null) {
        if (possibleValues_ == null || other.PossibleValues != "") {
          PossibleValues = other.PossibleValues;
        }
      }
      // Unknown fields from both messages are combined rather than replaced.
      _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void MergeFrom(pb::CodedInputStream input) {
      // ReadRawMessage calls back into InternalMergeFrom, which merges into the existing values
      // instead of clearing them first.
      input.ReadRawMessage(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    void pb::IBufferMessage.InternalMergeFrom(ref pb::ParseContext input) {
      uint tag;
      // A tag of 0 means the input has ended; each non-zero tag is field number shifted left by
      // three, ORed with the wire type.
      while ((tag = input.ReadTag()) != 0) {
      // Wire type 4 marks the end of a group, which ends parsing of this message when it is
      // embedded as a group.
      if ((tag & 7) == 4) {
        // Abort on any end group tag.
        return;
      }
      switch(tag) {
          default:
            // A tag with no matching case is saved in _unknownFields so that WriteTo can emit it
            // again.
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
            break;
          // 10 is field 1 with wire type 2 (1 << 3 | 2); cases 18, 26, 34 and 42 are fields 2 to 5
          // in the same way.
          case 10: {
            string value = _single_name_codec.Read(ref input);
            // Applies the same rule as MergeFrom(EnumerationAttribute): a parsed empty string
            // fills an absent field but does not overwrite a value already set by an earlier merge
            // or an earlier occurrence of the tag.
            if (name_ == null || value != "") {
              Name = value;
            }
            break;
          }
          case 18: {
            string value = _single_displayName_codec.Read(ref input);
            if (displayName_ == null || value != "") {
              DisplayName = value;
            }
            break;
          }
          case 26: {
            string value = _single_currentValue_codec.Read(ref input);
            if (currentValue_ == null || value != "") {
              CurrentValue = value;
            }
            break;
          }
          case 34: {
            string value = _single_defaultValue_codec.Read(ref input);
            if (defaultValue_ == null || value != "") {
              DefaultValue = value;
            }
            break;
          }
          case 42: {
            string value = _single_possibleValues_codec.Read(ref input);
            if (possibleValues_ == null || value != "") {
              PossibleValues = value;
            }
            break;
          }
        }
      }
    }

    /// <summary>
    /// Each parse starts from a new empty instance created by this factory, and the tags read are
    /// then merged into it.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    private static readonly pb::MessageParser<global::Torritix.TechHub.Datatypes.EnumerationAttribute> _parser = new pb::MessageParser<global::Torritix.TechHub.Datatypes.EnumerationAttribute>(() => new global::Torritix.TechHub.Datatypes.EnumerationAttribute());
    /// <summary>
    /// Each codec reads and writes one field as a string wrapper under its full tag, 10 to 42 for
    /// fields 1 to 5; these tags must match the case labels in InternalMergeFrom.
    /// </summary>
    private static readonly pb::FieldCodec<string> _single_name_codec = pb::FieldCodec.ForClassWrapper<string>(10);
    private static readonly pb::FieldCodec<string> _single_displayName_codec = pb::FieldCodec.ForClassWrapper<string>(18);
    private static readonly pb::FieldCodec<string> _single_currentValue_codec = pb::FieldCodec.ForClassWrapper<string>(26);
    private static readonly pb::FieldCodec<string> _single_defaultValue_codec = pb::FieldCodec.ForClassWrapper<string>(34);
    private static readonly pb::FieldCodec<string> _single_possibleValues_codec = pb::FieldCodec.ForClassWrapper<string>(42);
  }
  #endregion
}

#endregion Designer generated code
