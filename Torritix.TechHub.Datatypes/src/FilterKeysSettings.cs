/*
 * Holds a settings message made of four optional on/off flags and three optional nested option
 * messages, and reads and writes it in the Protocol Buffers wire format through Google.Protobuf.
 * The flags are nullable, so an unset flag is kept apart from false. Each flag is encoded as a
 * wrapper message rather than a bare bool. WriteTo and MergeFrom(CodedInputStream) hand off to the
 * IBufferMessage methods, which handle fields in field-number order, and CalculateSize counts the
 * same bytes that InternalWriteTo emits. Tags that are not recognized are kept in the
 * unknown-field set and written back out, and equality, hashing and cloning cover them too.
 */
#pragma warning disable 1591, 0612, 3021, 8981
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace Torritix.TechHub.Datatypes {
#region Messages
[global::System.Diagnostics.DebuggerDisplayAttribute("{ToString(),nq}")]
public sealed partial class FilterKeysSettings : pb::IMessage<FilterKeysSettings>
    , pb::IBufferMessage
{
  /// <summary>
  /// The factory gives each parse a fresh, empty instance to merge into.
  /// </summary>
  private static readonly pb::MessageParser<FilterKeysSettings> _parser = new pb::MessageParser<FilterKeysSettings>(() => new FilterKeysSettings());
  /// <summary>
  /// Stays null until an unrecognized tag is read or merged in, so every use below checks for null
  /// first.
  /// </summary>
  private pb::UnknownFieldSet _unknownFields;
  public const int IsEnabledFieldNumber = 1;
  /// <summary>
  /// Null means the flag is absent on the wire, while false and true are both written when set.
  /// </summary>
  private bool? isEnabled_;
  public const int KeyboardShortcutFieldNumber = 2;
  private bool? keyboardShortcut_;
  public const int ShowIconOnTaskbarFieldNumber = 3;
  private bool? showIconOnTaskbar_;
  public const int BeepOnKeyPressFieldNumber = 4;
  private bool? beepOnKeyPress_;
  public const int SlowKeysFieldNumber = 5;
  /// <summary>
  /// Null means no SlowKeys message is present, and the setter stores the given reference without
  /// copying it.
  /// </summary>
  private global::Torritix.TechHub.Datatypes.SlowKeysOptions slowKeys_;
  public const int BounceKeysFieldNumber = 6;
  private global::Torritix.TechHub.Datatypes.BounceKeysOptions bounceKeys_;
  public const int RepeatKeysFieldNumber = 7;
  private global::Torritix.TechHub.Datatypes.RepeatKeysOptions repeatKeys_;
  public static pb::MessageParser<FilterKeysSettings> Parser { get { return _parser; } }
  public static pbr::MessageDescriptor Descriptor {
    // Index 4 is this message's position among the message types of the shared
    // WindowsUserSettingsInfoReflection descriptor.
    get { return global::Torritix.TechHub.Datatypes.WindowsUserSettingsInfoReflection.Descriptor.MessageTypes[4]; }
  }
  pbr::MessageDescriptor pb::IMessage.Descriptor {
    get { return Descriptor; }
  }
  public FilterKeysSettings() {
  }
  /// <summary>
  /// Flags copy by value, while non-null nested messages and the unknown fields are cloned, so the
  /// copy shares no nested message with the source.
  /// </summary>
  public FilterKeysSettings(FilterKeysSettings other) : this() {
    IsEnabled = other.IsEnabled;
    KeyboardShortcut = other.KeyboardShortcut;
    ShowIconOnTaskbar = other.ShowIconOnTaskbar;
    BeepOnKeyPress = other.BeepOnKeyPress;
    slowKeys_ = other.slowKeys_ != null ? other.slowKeys_.Clone() : null;
    bounceKeys_ = other.bounceKeys_ != null ? other.bounceKeys_.Clone() : null;
    repeatKeys_ = other.repeatKeys_ != null ? other.repeatKeys_.Clone() : null;
    _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
  }
  public FilterKeysSettings Clone() {
    return new FilterKeysSettings(this);
  }
  public bool? IsEnabled {
    get { return isEnabled_; }
    set {
      isEnabled_ = value;
    }
  }
  public bool? KeyboardShortcut {
    get { return keyboardShortcut_; }
    set {
      keyboardShortcut_ = value;
    }
  }
  public bool? ShowIconOnTaskbar {
    get { return showIconOnTaskbar_; }
    set {
      showIconOnTaskbar_ = value;
    }
  }
  public bool? BeepOnKeyPress {
    get { return beepOnKeyPress_; }
    set {
      beepOnKeyPress_ = value;
    }
  }
  public global::Torritix.TechHub.Datatypes.SlowKeysOptions SlowKeys {
    get { return slowKeys_; }
    set {
      slowKeys_ = value;
    }
  }
  public global::Torritix.TechHub.Datatypes.BounceKeysOptions BounceKeys {
    get { return bounceKeys_; }
    set {
      bounceKeys_ = value;
    }
  }
  public global::Torritix.TechHub.Datatypes.RepeatKeysOptions RepeatKeys {
    get { return repeatKeys_; }
    set {
      repeatKeys_ = value;
    }
  }
  public override bool Equals(object other) {
    return Equals(other as FilterKeysSettings);
  }
  public bool Equals(FilterKeysSettings other) {
    if (ReferenceEquals(other, null)) {
      return false;
    }
    if (ReferenceEquals(other, this)) {
      return true;
    }
    // Nullable comparison makes null equal only to null, so an unset flag differs from one set to
    // false.
    if (!(IsEnabled == other.IsEnabled)) return false;
    if (!(KeyboardShortcut == other.KeyboardShortcut)) return false;
    if (!(ShowIconOnTaskbar == other.ShowIconOnTaskbar)) return false;
    if (!(BeepOnKeyPress == other.BeepOnKeyPress)) return false;
    // object.Equals treats two nulls as equal and otherwise uses the nested message's own Equals.
    if (!object.Equals(SlowKeys, other.SlowKeys)) return false;
    if (!object.Equals(BounceKeys, other.BounceKeys)) return false;
    if (!object.Equals(RepeatKeys, other.RepeatKeys)) return false;
    // Messages that differ only in unrecognized data compare unequal.
    return Equals(_unknownFields, other._unknownFields);
  }
  public override int GetHashCode() {
    // Starts at 1 and XORs in the hash of each set field, so unset fields add nothing.
    int hash = 1;
    if (isEnabled_.HasValue) hash ^= IsEnabled.GetHashCode();
    if (keyboardShortcut_.HasValue) hash ^= KeyboardShortcut.GetHashCode();
    if (showIconOnTaskbar_.HasValue) hash ^= ShowIconOnTaskbar.GetHashCode();
    if (beepOnKeyPress_.HasValue) hash ^= BeepOnKeyPress.GetHashCode();
    if (slowKeys_ != null) hash ^= SlowKeys.GetHashCode();
    if (bounceKeys_ != null) hash ^= BounceKeys.GetHashCode();
    if (repeatKeys_ != null) hash ^= RepeatKeys.GetHashCode();
    if (_unknownFields != null) {
      hash ^= _unknownFields.GetHashCode();
    }
    return hash;
  }
  public override string ToString() {
    return pb::JsonFormatter.ToDiagnosticString(this);
  }
  public void WriteTo(pb::CodedOutputStream output) {
    output.WriteRawMessage(this);
  }
  void pb::IBufferMessage.InternalWriteTo(ref pb::WriteContext output) {
    // Each wrapper codec writes its full tag (10, 18, 26 or 34) and then the flag as a
    // length-delimited wrapper message, and a null flag writes nothing.
    if (isEnabled_ != null) {
      _single_isEnabled_codec.WriteTagAndValue(ref output, IsEnabled);
    }
    if (keyboardShortcut_ != null) {
      _single_keyboardShortcut_codec.WriteTagAndValue(ref output, KeyboardShortcut);
    }
    if (showIconOnTaskbar_ != null) {
      _single_showIconOnTaskbar_codec.WriteTagAndValue(ref output, ShowIconOnTaskbar);
    }
    if (beepOnKeyPress_ != null) {
      _single_beepOnKeyPress_codec.WriteTagAndValue(ref output, BeepOnKeyPress);
    }
    if (slowKeys_ != null) {
      // Tag 42 is field 5 shifted left three bits plus wire type 2, so 5*8+2 = 42, and fields 6
      // and 7 likewise give 50 and 58.
      output.WriteRawTag(42);
      output.WriteMessage(SlowKeys);
    }
    if (bounceKeys_ != null) {
      output.WriteRawTag(50);
      output.WriteMessage(BounceKeys);
    }
    if (repeatKeys_ != null) {
      output.WriteRawTag(58);
      output.WriteMessage(RepeatKeys);
    }
    // Unknown fields are written last, after every known field.
    if (_unknownFields != null) {
      _unknownFields.WriteTo(ref output);
    }
  }
  public int CalculateSize() {
    int size = 0;
    if (isEnabled_ != null) {
      size += _single_isEnabled_codec.CalculateSizeWithTag(IsEnabled);
    }
    if (keyboardShortcut_ != null) {
      size += _single_keyboardShortcut_codec.CalculateSizeWithTag(KeyboardShortcut);
    }
    if (showIconOnTaskbar_ != null) {
      size += _single_showIconOnTaskbar_codec.CalculateSizeWithTag(ShowIconOnTaskbar);
    }
    if (beepOnKeyPress_ != null) {
      size += _single_beepOnKeyPress_codec.CalculateSizeWithTag(BeepOnKeyPress);
    }
    if (slowKeys_ != null) {
      // The 1 counts the one-byte tag 42, since every tag here is below 128. ComputeMessageSize
      // adds the length prefix and the body.
      size += 1 + pb::CodedOutputStream.ComputeMessageSize(SlowKeys);
    }
    if (bounceKeys_ != null) {
      size += 1 + pb::CodedOutputStream.ComputeMessageSize(BounceKeys);
    }
    if (repeatKeys_ != null) {
      size += 1 + pb::CodedOutputStream.ComputeMessageSize(RepeatKeys);
    }
    if (_unknownFields != null) {
      size += _unknownFields.CalculateSize();
    }
    return size;
  }
  public void MergeFrom(FilterKeysSettings other) {
    if (other == null) {
      return;
    }
    if (other.isEnabled_ != null) {
      // An incoming true always overwrites, but an incoming false overwrites only an unset flag,
      // so merging IsEnabled=false into IsEnabled=true leaves true.
      if (isEnabled_ == null || other.IsEnabled != false) {
        IsEnabled = other.IsEnabled;
      }
    }
    if (other.keyboardShortcut_ != null) {
      if (keyboardShortcut_ == null || other.KeyboardShortcut != false) {
        KeyboardShortcut = other.KeyboardShortcut;
      }
    }
    if (other.showIconOnTaskbar_ != null) {
      if (showIconOnTaskbar_ == null || other.ShowIconOnTaskbar != false) {
        ShowIconOnTaskbar = other.ShowIconOnTaskbar;
      }
    }
    if (other.beepOnKeyPress_ != null) {
      if (beepOnKeyPress_ == null || other.BeepOnKeyPress != false) {
        BeepOnKeyPress = other.BeepOnKeyPress;
      }
    }
    // A nested message is merged field by field into the existing instance, with an empty one
    // created first if absent, rather than replaced.
    if (other.slowKeys_ != null) {
      if (slowKeys_ == null) {
        SlowKeys = new global::Torritix.TechHub.Datatypes.SlowKeysOptions();
      }
      SlowKeys.MergeFrom(other.SlowKeys);
    }
    if (other.bounceKeys_ != null) {
      if (bounceKeys_ == null) {
        BounceKeys = new global::Torritix.TechHub.Datatypes.BounceKeysOptions();
      }
      BounceKeys.MergeFrom(other.BounceKeys);
    }
    if (other.repeatKeys_ != null) {
      if (repeatKeys_ == null) {
        RepeatKeys = new global::Torritix.TechHub.Datatypes.RepeatKeysOptions();
      }
      RepeatKeys.MergeFrom(other.RepeatKeys);
    }
    _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
  }
  public void MergeFrom(pb::CodedInputStream input) {
    input.ReadRawMessage(this);
  }
  void pb::IBufferMessage.InternalMergeFrom(ref pb::ParseContext input) {
    uint tag;
    // ReadTag returns 0 at the end of input, which ends the loop.
    while ((tag = input.ReadTag()) != 0) {
      // The low three bits of a tag hold the wire type, and 4 marks an end-group tag.
      if ((tag & 7) == 4) {
        // Abort on any end group tag.
        return;
      }
      switch(tag) {
          default:
            // Unrecognized fields are kept rather than dropped, so writing the message sends them
            // back out.
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
            break;
          case 10: {
            bool? value = _single_isEnabled_codec.Read(ref input);
            // This follows the same rule as MergeFrom, so field 1 read as true and then as false
            // ends as true.
            if (isEnabled_ == null || value != false) {
              IsEnabled = value;
            }
            break;
          }
          case 18: {
            bool? value = _single_keyboardShortcut_codec.Read(ref input);
            if (keyboardShortcut_ == null || value != false) {
              KeyboardShortcut = value;
            }
            break;
          }
          case 26: {
            bool? value = _single_showIconOnTaskbar_codec.Read(ref input);
            if (showIconOnTaskbar_ == null || value != false) {
              ShowIconOnTaskbar = value;
            }
            break;
          }
          case 34: {
            bool? value = _single_beepOnKeyPress_codec.Read(ref input);
            if (beepOnKeyPress_ == null || value != false) {
              BeepOnKeyPress = value;
            }
            break;
          }
          // A repeated field 5 merges into the SlowKeys read earlier instead of replacing it.
          case 42: {
            if (slowKeys_ == null) {
              SlowKeys = new global::Torritix.TechHub.Datatypes.SlowKeysOptions();
            }
            input.ReadMessage(SlowKeys);
            break;
          }
          case 50: {
            if (bounceKeys_ == null) {
              BounceKeys = new global::Torritix.TechHub.Datatypes.BounceKeysOptions();
            }
            input.ReadMessage(BounceKeys);
            break;
          }
          case 58: {
            if (repeatKeys_ == null) {
              RepeatKeys = new global::Torritix.TechHub.Datatypes.RepeatKeysOptions();
            }
            input.ReadMessage(RepeatKeys);
            break;
          }
      }
    }
  }
  /// <summary>
  /// The number passed is the full tag rather than the field number: field 1 with wire type 2 gives
  /// 10.
  /// </summary>
  private static readonly pb::FieldCodec<bool?> _single_isEnabled_codec = pb::FieldCodec.ForStructWrapper<bool>(10);
  private static readonly pb::FieldCodec<bool?> _single_keyboardShortcut_codec = pb::FieldCodec.ForStructWrapper<bool>(18);
  private static readonly pb::FieldCodec<bool?> _single_showIconOnTaskbar_codec = pb::FieldCodec.ForStructWrapper<bool>(26);
  private static readonly pb::FieldCodec<bool?> _single_beepOnKeyPress_codec = pb::FieldCodec.ForStructWrapper<bool>(34);
}
#endregion
}
#endregion Designer generated code
