#pragma warning disable 1591, 0612, 3021, 8981
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace SeamlessKVM.Common.Proto {

  #region Enums
  public enum ErrorType {
    [pbr::OriginalName("UNKNOWN_ERROR")] UnknownError = 0,
    [pbr::OriginalName("BAD_PROTOCOL")] BadProtocol = 1,
    [pbr::OriginalName("NOT_ACTIVE_CLIENT")] NotActiveClient = 2,
    [pbr::OriginalName("CLUSTER_FULL")] ClusterFull = 3,
    [pbr::OriginalName("DIFFERENT_SETUP")] DifferentSetup = 4,
    [pbr::OriginalName("DIFFERENT_MONITOR")] DifferentMonitor = 5,
    [pbr::OriginalName("CLIENT_NOT_OFFLINE")] ClientNotOffline = 6,
    [pbr::OriginalName("WRONG_CLUSTER")] WrongCluster = 7,
    [pbr::OriginalName("NOT_INACTIVE_CLIENT")] NotInactiveClient = 8,
    [pbr::OriginalName("CLIENT_NOT_EXIST")] ClientNotExist = 9,
    [pbr::OriginalName("CLIENT_OFFLINE")] ClientOffline = 10,
    [pbr::OriginalName("ALREADY_CONNECTED")] AlreadyConnected = 11,
    [pbr::OriginalName("INVALID_CLUSTER_NAME")] InvalidClusterName = 12,
    [pbr::OriginalName("OLD_TERM")] OldTerm = 13,
    [pbr::OriginalName("INVALID_ARRANGEMENT")] InvalidArrangement = 14,
    [pbr::OriginalName("INCOMPATIBLE_PROCOTOL")] IncompatibleProcotol = 15,
    [pbr::OriginalName("HAS_UNKNOWN_CLIENT")] HasUnknownClient = 16,
    [pbr::OriginalName("SINGLE_DISPLAY_UNSUPPORTED")] SingleDisplayUnsupported = 17,
    [pbr::OriginalName("UNIVERSAL_CONTROL_IS_ACTIVE")] UniversalControlIsActive = 18,
    [pbr::OriginalName("CLIPBOARD_DATA_EXCEEDED_MAX_SIZE")] ClipboardDataExceededMaxSize = 19,
    [pbr::OriginalName("DUPLICATE_SYSTEM_ID")] DuplicateSystemId = 20,
  }

  public enum SetupType {
    [pbr::OriginalName("INVALID")] Invalid = 0,
    [pbr::OriginalName("OFFLINE")] Offline = 1,
    [pbr::OriginalName("SINGLE_DISPLAY")] SingleDisplay = 2,
    [pbr::OriginalName("PBP")] Pbp = 3,
    [pbr::OriginalName("MULTIPLE_DISPLAYS")] MultipleDisplays = 4,
  }

  public enum MonitorRotation {
    [pbr::OriginalName("NONE")] None = 0,
    [pbr::OriginalName("ROTATE_0")] Rotate0 = 1,
    [pbr::OriginalName("ROTATE_90")] Rotate90 = 2,
    [pbr::OriginalName("ROTATE_180")] Rotate180 = 3,
    [pbr::OriginalName("ROTATE_270")] Rotate270 = 4,
    [pbr::OriginalName("ROTATE_NEGATIVE_90", PreferredAlias = false)] RotateNegative90 = 4,
    [pbr::OriginalName("ROTATE_NEGATIVE_180", PreferredAlias = false)] RotateNegative180 = 3,
    [pbr::OriginalName("ROTATE_NEGATIVE_270", PreferredAlias = false)] RotateNegative270 = 2,
  }

  public enum VirtualKey {
    [pbr::OriginalName("INVALID_KEY")] InvalidKey = 0,
    [pbr::OriginalName("ANSI_A")] AnsiA = 1,
    [pbr::OriginalName("ANSI_S")] AnsiS = 2,
    [pbr::OriginalName("ANSI_D")] AnsiD = 3,
    [pbr::OriginalName("ANSI_F")] AnsiF = 4,
    [pbr::OriginalName("ANSI_H")] AnsiH = 5,
    [pbr::OriginalName("ANSI_G")] AnsiG = 6,
    [pbr::OriginalName("ANSI_Z")] AnsiZ = 7,
    [pbr::OriginalName("ANSI_X")] AnsiX = 8,
    [pbr::OriginalName("ANSI_C")] AnsiC = 9,
    [pbr::OriginalName("ANSI_V")] AnsiV = 10,
    [pbr::OriginalName("ANSI_B")] AnsiB = 11,
    [pbr::OriginalName("ANSI_Q")] AnsiQ = 12,
    [pbr::OriginalName("ANSI_W")] AnsiW = 13,
    [pbr::OriginalName("ANSI_E")] AnsiE = 14,
    [pbr::OriginalName("ANSI_R")] AnsiR = 15,
    [pbr::OriginalName("ANSI_Y")] AnsiY = 16,
    [pbr::OriginalName("ANSI_T")] AnsiT = 17,
    [pbr::OriginalName("ANSI_1")] Ansi1 = 18,
    [pbr::OriginalName("ANSI_2")] Ansi2 = 19,
    [pbr::OriginalName("ANSI_3")] Ansi3 = 20,
    [pbr::OriginalName("ANSI_4")] Ansi4 = 21,
    [pbr::OriginalName("ANSI_6")] Ansi6 = 22,
    [pbr::OriginalName("ANSI_5")] Ansi5 = 23,
    [pbr::OriginalName("ANSI_Equal")] AnsiEqual = 24,
    [pbr::OriginalName("ANSI_9")] Ansi9 = 25,
    [pbr::OriginalName("ANSI_7")] Ansi7 = 26,
    [pbr::OriginalName("ANSI_Minus")] AnsiMinus = 27,
    [pbr::OriginalName("ANSI_8")] Ansi8 = 28,
    [pbr::OriginalName("ANSI_0")] Ansi0 = 29,
    [pbr::OriginalName("ANSI_RightBracket")] AnsiRightBracket = 30,
    [pbr::OriginalName("ANSI_O")] AnsiO = 31,
    [pbr::OriginalName("ANSI_U")] AnsiU = 32,
    [pbr::OriginalName("ANSI_LeftBracket")] AnsiLeftBracket = 33,
    [pbr::OriginalName("ANSI_I")] AnsiI = 34,
    [pbr::OriginalName("ANSI_P")] AnsiP = 35,
    [pbr::OriginalName("ANSI_L")] AnsiL = 36,
    [pbr::OriginalName("ANSI_J")] AnsiJ = 37,
    [pbr::OriginalName("ANSI_Quote")] AnsiQuote = 38,
    [pbr::OriginalName("ANSI_K")] AnsiK = 39,
    [pbr::OriginalName("ANSI_Semicolon")] AnsiSemicolon = 40,
    [pbr::OriginalName("ANSI_Backslash")] AnsiBackslash = 41,
    [pbr::OriginalName("ANSI_Comma")] AnsiComma = 42,
    [pbr::OriginalName("ANSI_Slash")] AnsiSlash = 43,
    [pbr::OriginalName("ANSI_N")] AnsiN = 44,
    [pbr::OriginalName("ANSI_M")] AnsiM = 45,
    [pbr::OriginalName("ANSI_Period")] AnsiPeriod = 46,
    [pbr::OriginalName("ANSI_Grave")] AnsiGrave = 47,
    [pbr::OriginalName("ANSI_KeypadDecimal")] AnsiKeypadDecimal = 48,
    [pbr::OriginalName("ANSI_KeypadMultiply")] AnsiKeypadMultiply = 49,
    [pbr::OriginalName("ANSI_KeypadPlus")] AnsiKeypadPlus = 50,
    [pbr::OriginalName("ANSI_KeypadClear")] AnsiKeypadClear = 51,
    [pbr::OriginalName("ANSI_KeypadDivide")] AnsiKeypadDivide = 52,
    [pbr::OriginalName("ANSI_KeypadEnter")] AnsiKeypadEnter = 53,
    [pbr::OriginalName("ANSI_KeypadMinus")] AnsiKeypadMinus = 54,
    [pbr::OriginalName("ANSI_KeypadEquals")] AnsiKeypadEquals = 55,
    [pbr::OriginalName("ANSI_Keypad0")] AnsiKeypad0 = 56,
    [pbr::OriginalName("ANSI_Keypad1")] AnsiKeypad1 = 57,
    [pbr::OriginalName("ANSI_Keypad2")] AnsiKeypad2 = 58,
    [pbr::OriginalName("ANSI_Keypad3")] AnsiKeypad3 = 59,
    [pbr::OriginalName("ANSI_Keypad4")] AnsiKeypad4 = 60,
    [pbr::OriginalName("ANSI_Keypad5")] AnsiKeypad5 = 61,
    [pbr::OriginalName("ANSI_Keypad6")] AnsiKeypad6 = 62,
    [pbr::OriginalName("ANSI_Keypad7")] AnsiKeypad7 = 63,
    [pbr::OriginalName("ANSI_Keypad8")] AnsiKeypad8 = 64,
    [pbr::OriginalName("ANSI_Keypad9")] AnsiKeypad9 = 65,
    [pbr::OriginalName("Return")] Return = 66,
    [pbr::OriginalName("Tab")] Tab = 67,
    [pbr::OriginalName("Space")] Space = 68,
    [pbr::OriginalName("BackwardDelete")] BackwardDelete = 69,
    [pbr::OriginalName("Escape")] Escape = 70,
    [pbr::OriginalName("CapsLock")] CapsLock = 71,
    [pbr::OriginalName("LeftCommand")] LeftCommand = 72,
    [pbr::OriginalName("LeftShift")] LeftShift = 73,
    [pbr::OriginalName("LeftOption")] LeftOption = 74,
    [pbr::OriginalName("LeftControl")] LeftControl = 75,
    [pbr::OriginalName("RightCommand")] RightCommand = 76,
    [pbr::OriginalName("RightShift")] RightShift = 77,
    [pbr::OriginalName("RightOption")] RightOption = 78,
    [pbr::OriginalName("RightControl")] RightControl = 79,
    [pbr::OriginalName("Home")] Home = 80,
    [pbr::OriginalName("PageUp")] PageUp = 81,
    [pbr::OriginalName("ForwardDelete")] ForwardDelete = 82,
    [pbr::OriginalName("End")] End = 83,
    [pbr::OriginalName("PageDown")] PageDown = 84,
    [pbr::OriginalName("LeftArrow")] LeftArrow = 85,
    [pbr::OriginalName("RightArrow")] RightArrow = 86,
    [pbr::OriginalName("DownArrow")] DownArrow = 87,
    [pbr::OriginalName("UpArrow")] UpArrow = 88,
    [pbr::OriginalName("LeftWin")] LeftWin = 90,
    [pbr::OriginalName("RightWin")] RightWin = 91,
    [pbr::OriginalName("NumLock")] NumLock = 92,
    [pbr::OriginalName("Backspace")] Backspace = 93,
    [pbr::OriginalName("Apps")] Apps = 94,
    [pbr::OriginalName("Insert")] Insert = 95,
    [pbr::OriginalName("F1")] F1 = 96,
    [pbr::OriginalName("F2")] F2 = 97,
    [pbr::OriginalName("F3")] F3 = 98,
    [pbr::OriginalName("F4")] F4 = 99,
    [pbr::OriginalName("F5")] F5 = 100,
    [pbr::OriginalName("F6")] F6 = 101,
    [pbr::OriginalName("F7")] F7 = 102,
    [pbr::OriginalName("F8")] F8 = 103,
    [pbr::OriginalName("F9")] F9 = 104,
    [pbr::OriginalName("F10")] F10 = 105,
    [pbr::OriginalName("F11")] F11 = 106,
    [pbr::OriginalName("F12")] F12 = 107,
    [pbr::OriginalName("KanaMode")] KanaMode = 108,
    [pbr::OriginalName("HanjaMode")] HanjaMode = 109,
    [pbr::OriginalName("PrintScreen")] PrintScreen = 110,
    [pbr::OriginalName("Sleep")] Sleep = 111,
    [pbr::OriginalName("BrowserBack")] BrowserBack = 112,
    [pbr::OriginalName("BrowserForward")] BrowserForward = 113,
    [pbr::OriginalName("BrowserRefresh")] BrowserRefresh = 114,
    [pbr::OriginalName("BrowserStop")] BrowserStop = 115,
    [pbr::OriginalName("BrowserSearch")] BrowserSearch = 116,
    [pbr::OriginalName("BrowserFavorites")] BrowserFavorites = 117,
    [pbr::OriginalName("BrowserHome")] BrowserHome = 118,
    [pbr::OriginalName("VolumeMute")] VolumeMute = 119,
    [pbr::OriginalName("VolumeDown")] VolumeDown = 120,
    [pbr::OriginalName("VolumeUp")] VolumeUp = 121,
    [pbr::OriginalName("MediaNextTrack")] MediaNextTrack = 122,
    [pbr::OriginalName("MediaPreviousTrack")] MediaPreviousTrack = 123,
    [pbr::OriginalName("MediaStop")] MediaStop = 124,
    [pbr::OriginalName("MediaPlayPause")] MediaPlayPause = 125,
    [pbr::OriginalName("LaunchMail")] LaunchMail = 126,
    [pbr::OriginalName("SelectMedia")] SelectMedia = 127,
    [pbr::OriginalName("LaunchApplication1")] LaunchApplication1 = 128,
    [pbr::OriginalName("LaunchApplication2")] LaunchApplication2 = 129,
    [pbr::OriginalName("BrightnessDown")] BrightnessDown = 130,
    [pbr::OriginalName("BrightnessUp")] BrightnessUp = 131,
    [pbr::OriginalName("MediaFastForward")] MediaFastForward = 132,
    [pbr::OriginalName("MediaRewind")] MediaRewind = 133,
    [pbr::OriginalName("MissionControl")] MissionControl = 134,
    [pbr::OriginalName("SpotlightSearch")] SpotlightSearch = 135,
    [pbr::OriginalName("Dictation")] Dictation = 136,
    [pbr::OriginalName("FocusMode")] FocusMode = 137,
    [pbr::OriginalName("LaunchPad")] LaunchPad = 138,
    [pbr::OriginalName("Function")] Function = 139,
    [pbr::OriginalName("Mac_JIS_Kana")] MacJisKana = 140,
    [pbr::OriginalName("Mac_JIS_Eisu")] MacJisEisu = 141,
    [pbr::OriginalName("Mac_JIS_Yen")] MacJisYen = 142,
    [pbr::OriginalName("Mac_JIS_Undercore")] MacJisUndercore = 143,
    [pbr::OriginalName("Mac_JIS_KeyPadComma")] MacJisKeyPadComma = 144,
    [pbr::OriginalName("Imeconvert")] Imeconvert = 145,
    [pbr::OriginalName("Imenonconvert")] Imenonconvert = 146,
    [pbr::OriginalName("Imemodechange")] Imemodechange = 147,
    [pbr::OriginalName("F13")] F13 = 148,
    [pbr::OriginalName("F14")] F14 = 149,
    [pbr::OriginalName("F15")] F15 = 150,
    [pbr::OriginalName("F16")] F16 = 151,
    [pbr::OriginalName("F17")] F17 = 152,
    [pbr::OriginalName("F18")] F18 = 153,
    [pbr::OriginalName("F19")] F19 = 154,
    [pbr::OriginalName("F20")] F20 = 155,
    [pbr::OriginalName("F21")] F21 = 156,
    [pbr::OriginalName("F22")] F22 = 157,
    [pbr::OriginalName("F23")] F23 = 158,
    [pbr::OriginalName("F24")] F24 = 159,
  }

  #endregion

    public sealed partial class CommandSuccess : pb::IMessage<CommandSuccess>
      , pb::IBufferMessage
  {
    private static readonly pb::MessageParser<CommandSuccess> _parser = new pb::MessageParser<CommandSuccess>(() => new CommandSuccess());
    private pb::UnknownFieldSet _unknownFields;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static pb::MessageParser<CommandSuccess> Parser { get { return _parser; } }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static pbr::MessageDescriptor Descriptor {
      get { return global::SeamlessKVM.Common.Proto.ClusterApiReflection.Descriptor.MessageTypes[0]; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public CommandSuccess() {
      OnConstruction();
    }

    partial void OnConstruction();

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public CommandSuccess(CommandSuccess other) : this() {
      _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public CommandSuccess Clone() {
      return new CommandSuccess(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override bool Equals(object other) {
      return Equals(other as CommandSuccess);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public bool Equals(CommandSuccess other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      return Equals(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override int GetHashCode() {
      int hash = 1;
      if (_unknownFields != null) {
        hash ^= _unknownFields.GetHashCode();
      }
      return hash;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override string ToString() {
      return pb::JsonFormatter.ToDiagnosticString(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void WriteTo(pb::CodedOutputStream output) {
      output.WriteRawMessage(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    void pb::IBufferMessage.InternalWriteTo(ref pb::WriteContext output) {
      if (_unknownFields != null) {
        _unknownFields.WriteTo(ref output);
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public int CalculateSize() {
      int size = 0;
      if (_unknownFields != null) {
        size += _unknownFields.CalculateSize();
      }
      return size;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void MergeFrom(CommandSuccess other) {
      if (other == null) {
        return;
      }
      _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void MergeFrom(pb::CodedInputStream input) {
      input.ReadRawMessage(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    void pb::IBufferMessage.InternalMergeFrom(ref pb::ParseContext input) {
      uint tag;
      while ((tag = input.ReadTag()) != 0) {
        switch(tag) {
          default:
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
            break;
        }
      }
    }

  }

  public sealed partial class CommandError : pb::IMessage<CommandError>
      , pb::IBufferMessage
  {
    private static readonly pb::MessageParser<CommandError> _parser = new pb::MessageParser<CommandError>(() => new CommandError());
    private pb::UnknownFieldSet _unknownFields;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static pb::MessageParser<CommandError> Parser { get { return _parser; } }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static pbr::MessageDescriptor Descriptor {
      get { return global::SeamlessKVM.Common.Proto.ClusterApiReflection.Descriptor.MessageTypes[1]; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public CommandError() {
      OnConstruction();
    }

    partial void OnConstruction();

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public CommandError(CommandError other) : this() {
      error_ = other.error_;
      message_ = other.message_;
      activeIpAddress_ = other.activeIpAddress_;
      _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public CommandError Clone() {
      return new CommandError(this);
    }

    /// <summary>Field number for the "error" field.</summary>
    public const int ErrorFieldNumber = 1;
    private global::SeamlessKVM.Common.Proto.ErrorType error_ = global::SeamlessKVM.Common.Proto.ErrorType.UnknownError;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::SeamlessKVM.Common.Proto.ErrorType Error {
      get { return error_; }
      set {
        error_ = value;
      }
    }

    /// <summary>Field number for the "message" field.</summary>
    public const int MessageFieldNumber = 2;
    private string message_ = "";
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public string Message {
      get { return message_; }
      set {
        message_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    /// <summary>Field number for the "active_ip_address" field.</summary>
    public const int ActiveIpAddressFieldNumber = 3;
    private string activeIpAddress_ = "";
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public string ActiveIpAddress {
      get { return activeIpAddress_; }
      set {
        activeIpAddress_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override bool Equals(object other) {
      return Equals(other as CommandError);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public bool Equals(CommandError other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      if (Error != other.Error) return false;
      if (Message != other.Message) return false;
      if (ActiveIpAddress != other.ActiveIpAddress) return false;
      return Equals(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override int GetHashCode() {
      int hash = 1;
      if (Error != global::SeamlessKVM.Common.Proto.ErrorType.UnknownError) hash ^= Error.GetHashCode();
      if (Message.Length != 0) hash ^= Message.GetHashCode();
      if (ActiveIpAddress.Length != 0) hash ^= ActiveIpAddress.GetHashCode();
      if (_unknownFields != null) {
        hash ^= _unknownFields.GetHashCode();
      }
      return hash;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override string ToString() {
      return pb::JsonFormatter.ToDiagnosticString(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void WriteTo(pb::CodedOutputStream output) {
      output.WriteRawMessage(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    void pb::IBufferMessage.InternalWriteTo(ref pb::WriteContext output) {
      if (Error != global::SeamlessKVM.Common.Proto.ErrorType.UnknownError) {
        output.WriteRawTag(8);
        output.WriteEnum((int) Error);
      }
      if (Message.Length != 0) {
        output.WriteRawTag(18);
        output.WriteString(Message);
      }
      if (ActiveIpAddress.Length != 0) {
        output.WriteRawTag(26);
        output.WriteString(ActiveIpAddress);
      }
      if (_unknownFields != null) {
        _unknownFields.WriteTo(ref output);
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public int CalculateSize() {
      int size = 0;
      if (Error != global::SeamlessKVM.Common.Proto.ErrorType.UnknownError) {
        size += 1 + pb::CodedOutputStream.ComputeEnumSize((int) Error);
      }
      if (Message.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(Message);
      }
      if (ActiveIpAddress.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(ActiveIpAddress);
      }
      if (_unknownFields != null) {
        size += _unknownFields.CalculateSize();
      }
      return size;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void MergeFrom(CommandError other) {
      if (other == null) {
        return;
      }
      if (other.Error != global::SeamlessKVM.Common.Proto.ErrorType.UnknownError) {
        Error = other.Error;
      }
      if (other.Message.Length != 0) {
        Message = other.Message;
      }
      if (other.ActiveIpAddress.Length != 0) {
        ActiveIpAddress = other.ActiveIpAddress;
      }
      _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void MergeFrom(pb::CodedInputStream input) {
      input.ReadRawMessage(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    void pb::IBufferMessage.InternalMergeFrom(ref pb::ParseContext input) {
      uint tag;
      while ((tag = input.ReadTag()) != 0) {
        switch(tag) {
          default:
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
            break;
          case 8: {
            Error = (global::SeamlessKVM.Common.Proto.ErrorType) input.ReadEnum();
            break;
          }
          case 18: {
            Message = input.ReadString();
            break;
          }
          case 26: {
            ActiveIpAddress = input.ReadString();
            break;
          }
        }
      }
    }

  }

  public sealed partial class ClusterData : pb::IMessage<ClusterData>
      , pb::IBufferMessage
  {
    private static readonly pb::MessageParser<ClusterData> _parser = new pb::MessageParser<ClusterData>(() => new ClusterData());
    private pb::UnknownFieldSet _unknownFields;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static pb::MessageParser<ClusterData> Parser { get { return _parser; } }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static pbr::MessageDescriptor Descriptor {
      get { return global::SeamlessKVM.Common.Proto.ClusterApiReflection.Descriptor.MessageTypes[2]; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public ClusterData() {
      OnConstruction();
    }

    partial void OnConstruction();

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public ClusterData(ClusterData other) : this() {
      clusterId_ = other.clusterId_;
      clusterName_ = other.clusterName_;
      clientJoinedSequence_ = other.clientJoinedSequence_.Clone();
      clientArrangement_ = other.clientArrangement_.Clone();
      contentTransferEnabled_ = other.contentTransferEnabled_;
      autoConnect_ = other.autoConnect_;
      timestamp_ = other.timestamp_;
      _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public ClusterData Clone() {
      return new ClusterData(this);
    }

    /// <summary>Field number for the "cluster_id" field.</summary>
    public const int ClusterIdFieldNumber = 1;
    private string clusterId_ = "";
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public string ClusterId {
      get { return clusterId_; }
      set {
        clusterId_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    /// <summary>Field number for the "cluster_name" field.</summary>
    public const int ClusterNameFieldNumber = 2;
    private string clusterName_ = "";
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public string ClusterName {
      get { return clusterName_; }
      set {
        clusterName_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    /// <summary>Field number for the "client_joined_sequence" field.</summary>
    public const int ClientJoinedSequenceFieldNumber = 3;
    private static readonly pb::FieldCodec<string> _repeated_clientJoinedSequence_codec
        = pb::FieldCodec.ForString(26);
    private readonly pbc::RepeatedField<string> clientJoinedSequence_ = new pbc::RepeatedField<string>();
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public pbc::RepeatedField<string> ClientJoinedSequence {
      get { return clientJoinedSequence_; }
    }

    /// <summary>Field number for the "client_arrangement" field.</summary>
    public const int ClientArrangementFieldNumber = 4;
    private static readonly pb::FieldCodec<string> _repeated_clientArrangement_codec
        = pb::FieldCodec.ForString(34);
    private readonly pbc::RepeatedField<string> clientArrangement_ = new pbc::RepeatedField<string>();
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public pbc::RepeatedField<string> ClientArrangement {
      get { return clientArrangement_; }
    }

    /// <summary>Field number for the "content_transfer_enabled" field.</summary>
    public const int ContentTransferEnabledFieldNumber = 5;
    private bool contentTransferEnabled_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public bool ContentTransferEnabled {
      get { return contentTransferEnabled_; }
      set {
        contentTransferEnabled_ = value;
      }
    }

    /// <summary>Field number for the "auto_connect" field.</summary>
    public const int AutoConnectFieldNumber = 6;
    private bool autoConnect_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public bool AutoConnect {
      get { return autoConnect_; }
      set {
        autoConnect_ = value;
      }
    }

    /// <summary>Field number for the "timestamp" field.</summary>
    public const int TimestampFieldNumber = 7;
    private long timestamp_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public long Timestamp {
      get { return timestamp_; }
      set {
        timestamp_ = value;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override bool Equals(object other) {
      return Equals(other as ClusterData);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public bool Equals(ClusterData other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      if (ClusterId != other.ClusterId) return false;
      if (ClusterName != other.ClusterName) return false;
      if(!clientJoinedSequence_.Equals(other.clientJoinedSequence_)) return false;
      if(!clientArrangement_.Equals(other.clientArrangement_)) return false;
      if (ContentTransferEnabled != other.ContentTransferEnabled) return false;
      if (AutoConnect != other.AutoConnect) return false;
      if (Timestamp != other.Timestamp) return false;
      return Equals(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override int GetHashCode() {
      int hash = 1;
      if (ClusterId.Length != 0) hash ^= ClusterId.GetHashCode();
      if (ClusterName.Length != 0) hash ^= ClusterName.GetHashCode();
      hash ^= clientJoinedSequence_.GetHashCode();
      hash ^= clientArrangement_.GetHashCode();
      if (ContentTransferEnabled != false) hash ^= ContentTransferEnabled.GetHashCode();
      if (AutoConnect != false) hash ^= AutoConnect.GetHashCode();
      if (Timestamp != 0L) hash ^= Timestamp.GetHashCode();
      if (_unknownFields != null) {
        hash ^= _unknownFields.GetHashCode();
      }
      return hash;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override string ToString() {
      return pb::JsonFormatter.ToDiagnosticString(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void WriteTo(pb::CodedOutputStream output) {
      output.WriteRawMessage(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    void pb::IBufferMessage.InternalWriteTo(ref pb::WriteContext output) {
      if (ClusterId.Length != 0) {
        output.WriteRawTag(10);
        output.WriteString(ClusterId);
      }
      if (ClusterName.Length != 0) {
        output.WriteRawTag(18);
        output.WriteString(ClusterName);
      }
      clientJoinedSequence_.WriteTo(ref output, _repeated_clientJoinedSequence_codec);
      clientArrangement_.WriteTo(ref output, _repeated_clientArrangement_codec);
      if (ContentTransferEnabled != false) {
        output.WriteRawTag(40);
        output.WriteBool(ContentTransferEnabled);
      }
      if (AutoConnect != false) {
        output.WriteRawTag(48);
        output.WriteBool(AutoConnect);
      }
      if (Timestamp != 0L) {
        output.WriteRawTag(56);
        output.WriteInt64(Timestamp);
      }
      if (_unknownFields != null) {
        _unknownFields.WriteTo(ref output);
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public int CalculateSize() {
      int size = 0;
      if (ClusterId.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(ClusterId);
      }
      if (ClusterName.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(ClusterName);
      }
      size += clientJoinedSequence_.CalculateSize(_repeated_clientJoinedSequence_codec);
      size += clientArrangement_.CalculateSize(_repeated_clientArrangement_codec);
      if (ContentTransferEnabled != false) {
        size += 1 + 1;
      }
      if (AutoConnect != false) {
        size += 1 + 1;
      }
      if (Timestamp != 0L) {
        size += 1 + pb::CodedOutputStream.ComputeInt64Size(Timestamp);
      }
      if (_unknownFields != null) {
        size += _unknownFields.CalculateSize();
      }
      return size;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void MergeFrom(ClusterData other) {
      if (other == null) {
        return;
      }
      if (other.ClusterId.Length != 0) {
        ClusterId = other.ClusterId;
      }
      if (other.ClusterName.Length != 0) {
        ClusterName = other.ClusterName;
      }
      clientJoinedSequence_.Add(other.clientJoinedSequence_);
      clientArrangement_.Add(other.clientArrangement_);
      if (other.ContentTransferEnabled != false) {
        ContentTransferEnabled = other.ContentTransferEnabled;
      }
      if (other.AutoConnect != false) {
        AutoConnect = other.AutoConnect;
      }
      if (other.Timestamp != 0L) {
        Timestamp = other.Timestamp;
      }
      _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void MergeFrom(pb::CodedInputStream input) {
      input.ReadRawMessage(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    void pb::IBufferMessage.InternalMergeFrom(ref pb::ParseContext input) {
      uint tag;
      while ((tag = input.ReadTag()) != 0) {
        switch(tag) {
          default:
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
            break;
          case 10: {
            ClusterId = input.ReadString();
            break;
          }
          case 18: {
            ClusterName = input.ReadString();
            break;
          }
          case 26: {
            clientJoinedSequence_.AddEntriesFrom(ref input, _repeated_clientJoinedSequence_codec);
            break;
          }
          case 34: {
            clientArrangement_.AddEntriesFrom(ref input, _repeated_clientArrangement_codec);
            break;
          }
          case 40: {
            ContentTransferEnabled = input.ReadBool();
            break;
          }
          case 48: {
            AutoConnect = input.ReadBool();
            break;
          }
          case 56: {
            Timestamp = input.ReadInt64();
            break;
          }
        }
      }
    }

  }

  public sealed partial class ClusterState : pb::IMessage<ClusterState>
      , pb::IBufferMessage
  {
    private static readonly pb::MessageParser<ClusterState> _parser = new pb::MessageParser<ClusterState>(() => new ClusterState());
    private pb::UnknownFieldSet _unknownFields;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static pb::MessageParser<ClusterState> Parser { get { return _parser; } }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static pbr::MessageDescriptor Descriptor {
      get { return global::SeamlessKVM.Common.Proto.ClusterApiReflection.Descriptor.MessageTypes[3]; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public ClusterState() {
      OnConstruction();
    }

    partial void OnConstruction();

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public ClusterState(ClusterState other) : this() {
      clusterId_ = other.clusterId_;
      setup_ = other.setup_;
      clients_ = other.clients_.Clone();
      activeClientId_ = other.activeClientId_;
      activeTerm_ = other.activeTerm_;
      hotkeys_ = other.hotkeys_.Clone();
      isSingleDisplaySetupAllowed_ = other.isSingleDisplaySetupAllowed_;
      _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public ClusterState Clone() {
      return new ClusterState(this);
    }

    /// <summary>Field number for the "cluster_id" field.</summary>
    public const int ClusterIdFieldNumber = 1;
    private string clusterId_ = "";
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public string ClusterId {
      get { return clusterId_; }
      set {
        clusterId_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    /// <summary>Field number for the "setup" field.</summary>
    public const int SetupFieldNumber = 3;
    private global::SeamlessKVM.Common.Proto.SetupType setup_ = global::SeamlessKVM.Common.Proto.SetupType.Invalid;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::SeamlessKVM.Common.Proto.SetupType Setup {
      get { return setup_; }
      set {
        setup_ = value;
      }
    }

    /// <summary>Field number for the "clients" field.</summary>
    public const int ClientsFieldNumber = 4;
    private static readonly pb::FieldCodec<global::SeamlessKVM.Common.Proto.ClientInfo> _repeated_clients_codec
        = pb::FieldCodec.ForMessage(34, global::SeamlessKVM.Common.Proto.ClientInfo.Parser);
    private readonly pbc::RepeatedField<global::SeamlessKVM.Common.Proto.ClientInfo> clients_ = new pbc::RepeatedField<global::SeamlessKVM.Common.Proto.ClientInfo>();
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public pbc::RepeatedField<global::SeamlessKVM.Common.Proto.ClientInfo> Clients {
      get { return clients_; }
    }

    /// <summary>Field number for the "active_client_id" field.</summary>
    public const int ActiveClientIdFieldNumber = 5;
    private string activeClientId_ = "";
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public string ActiveClientId {
      get { return activeClientId_; }
      set {
        activeClientId_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    /// <summary>Field number for the "active_term" field.</summary>
    public const int ActiveTermFieldNumber = 6;
    private ulong activeTerm_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public ulong ActiveTerm {
      get { return activeTerm_; }
      set {
        activeTerm_ = value;
      }
    }

    /// <summary>Field number for the "hotkeys" field.</summary>
    public const int HotkeysFieldNumber = 7;
    private static readonly pb::FieldCodec<global::SeamlessKVM.Common.Proto.HotkeyInfo> _repeated_hotkeys_codec
        = pb::FieldCodec.ForMessage(58, global::SeamlessKVM.Common.Proto.HotkeyInfo.Parser);
    private readonly pbc::RepeatedField<global::SeamlessKVM.Common.Proto.HotkeyInfo> hotkeys_ = new pbc::RepeatedField<global::SeamlessKVM.Common.Proto.HotkeyInfo>();
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public pbc::RepeatedField<global::SeamlessKVM.Common.Proto.HotkeyInfo> Hotkeys {
      get { return hotkeys_; }
    }

    /// <summary>Field number for the "is_single_display_setup_allowed" field.</summary>
    public const int IsSingleDisplaySetupAllowedFieldNumber = 8;
    private bool isSingleDisplaySetupAllowed_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public bool IsSingleDisplaySetupAllowed {
      get { return isSingleDisplaySetupAllowed_; }
      set {
        isSingleDisplaySetupAllowed_ = value;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override bool Equals(object other) {
      return Equals(other as ClusterState);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public bool Equals(ClusterState other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      if (ClusterId != other.ClusterId) return false;
      if (Setup != other.Setup) return false;
      if(!clients_.Equals(other.clients_)) return false;
      if (ActiveClientId != other.ActiveClientId) return false;
      if (ActiveTerm != other.ActiveTerm) return false;
      if(!hotkeys_.Equals(other.hotkeys_)) return false;
      if (IsSingleDisplaySetupAllowed != other.IsSingleDisplaySetupAllowed) return false;
      return Equals(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override int GetHashCode() {
      int hash = 1;
      if (ClusterId.Length != 0) hash ^= ClusterId.GetHashCode();
      if (Setup != global::SeamlessKVM.Common.Proto.SetupType.Invalid) hash ^= Setup.GetHashCode();
      hash ^= clients_.GetHashCode();
      if (ActiveClientId.Length != 0) hash ^= ActiveClientId.GetHashCode();
      if (ActiveTerm != 0UL) hash ^= ActiveTerm.GetHashCode();
      hash ^= hotkeys_.GetHashCode();
      if (IsSingleDisplaySetupAllowed != false) hash ^= IsSingleDisplaySetupAllowed.GetHashCode();
      if (_unknownFields != null) {
        hash ^= _unknownFields.GetHashCode();
      }
      return hash;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override string ToString() {
      return pb::JsonFormatter.ToDiagnosticString(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void WriteTo(pb::CodedOutputStream output) {
      output.WriteRawMessage(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    void pb::IBufferMessage.InternalWriteTo(ref pb::WriteContext output) {
      if (ClusterId.Length != 0) {
        output.WriteRawTag(10);
        output.WriteString(ClusterId);
      }
      if (Setup != global::SeamlessKVM.Common.Proto.SetupType.Invalid) {
        output.WriteRawTag(24);
        output.WriteEnum((int) Setup);
      }
      clients_.WriteTo(ref output, _repeated_clients_codec);
      if (ActiveClientId.Length != 0) {
        output.WriteRawTag(42);
        output.WriteString(ActiveClientId);
      }
      if (ActiveTerm != 0UL) {
        output.WriteRawTag(48);
        output.WriteUInt64(ActiveTerm);
      }
      hotkeys_.WriteTo(ref output, _repeated_hotkeys_codec);
      if (IsSingleDisplaySetupAllowed != false) {
        output.WriteRawTag(64);
        output.WriteBool(IsSingleDisplaySetupAllowed);
      }
      if (_unknownFields != null) {
        _unknownFields.WriteTo(ref output);
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public int CalculateSize() {
      int size = 0;
      if (ClusterId.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(ClusterId);
      }
      if (Setup != global::SeamlessKVM.Common.Proto.SetupType.Invalid) {
        size += 1 + pb::CodedOutputStream.ComputeEnumSize((int) Setup);
      }
      size += clients_.CalculateSize(_repeated_clients_codec);
      if (ActiveClientId.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(ActiveClientId);
      }
      if (ActiveTerm != 0UL) {
        size += 1 + pb::CodedOutputStream.ComputeUInt64Size(ActiveTerm);
      }
      size += hotkeys_.CalculateSize(_repeated_hotkeys_codec);
      if (IsSingleDisplaySetupAllowed != false) {
        size += 1 + 1;
      }
      if (_unknownFields != null) {
        size += _unknownFields.CalculateSize();
      }
      return size;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void MergeFrom(ClusterState other) {
      if (other == null) {
        return;
      }
      if (other.ClusterId.Length != 0) {
        ClusterId = other.ClusterId;
      }
      if (other.Setup != global::SeamlessKVM.Common.Proto.SetupType.Invalid) {
        Setup = other.Setup;
      }
      clients_.Add(other.clients_);
      if (other.ActiveClientId.Length != 0) {
        ActiveClientId = other.ActiveClientId;
      }
      if (other.ActiveTerm != 0UL) {
        ActiveTerm = other.ActiveTerm;
      }
      hotkeys_.Add(other.hotkeys_);
      if (other.IsSingleDisplaySetupAllowed != false) {
        IsSingleDisplaySetupAllowed = other.IsSingleDisplaySetupAllowed;
      }
      _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void MergeFrom(pb::CodedInputStream input) {
      input.ReadRawMessage(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    void pb::IBufferMessage.InternalMergeFrom(ref pb::ParseContext input) {
      uint tag;
      while ((tag = input.ReadTag()) != 0) {
        switch(tag) {
          default:
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
            break;
          case 10: {
            ClusterId = input.ReadString();
            break;
          }
          case 24: {
            Setup = (global::SeamlessKVM.Common.Proto.SetupType) input.ReadEnum();
            break;
          }
          case 34: {
            clients_.AddEntriesFrom(ref input, _repeated_clients_codec);
            break;
          }
          case 42: {
            ActiveClientId = input.ReadString();
            break;
          }
          case 48: {
            ActiveTerm = input.ReadUInt64();
            break;
          }
          case 58: {
            hotkeys_.AddEntriesFrom(ref input, _repeated_hotkeys_codec);
            break;
          }
          case 64: {
            IsSingleDisplaySetupAllowed = input.ReadBool();
            break;
          }
        }
      }
    }

  }

  public sealed partial class ClientInfo : pb::IMessage<ClientInfo>
      , pb::IBufferMessage
  {
    private static readonly pb::MessageParser<ClientInfo> _parser = new pb::MessageParser<ClientInfo>(() => new ClientInfo());
    private pb::UnknownFieldSet _unknownFields;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static pb::MessageParser<ClientInfo> Parser { get { return _parser; } }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static pbr::MessageDescriptor Descriptor {
      get { return global::SeamlessKVM.Common.Proto.ClusterApiReflection.Descriptor.MessageTypes[4]; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public ClientInfo() {
      OnConstruction();
    }

    partial void OnConstruction();

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public ClientInfo(ClientInfo other) : this() {
      clientId_ = other.clientId_;
      clientName_ = other.clientName_;
      ipAddress_ = other.ipAddress_;
      os_ = other.os_;
      protocolMajorVersion_ = other.protocolMajorVersion_;
      protocolMinorVersion_ = other.protocolMinorVersion_;
      monitorSource_ = other.monitorSource_;
      monitorAmount_ = other.monitorAmount_;
      isOnline_ = other.isOnline_;
      monitorWindows_ = other.monitorWindows_.Clone();
      autoConnectFeature_ = other.autoConnectFeature_;
      contentTransferFeature_ = other.contentTransferFeature_;
      systemClientId_ = other.systemClientId_;
      clientFlag_ = other.clientFlag_ != null ? other.clientFlag_.Clone() : null;
      monitorId_ = other.monitorId_;
      supportedMonitorCount_ = other.supportedMonitorCount_;
      isDdcciConnected_ = other.isDdcciConnected_;
      screenRotation_ = other.screenRotation_;
      _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public ClientInfo Clone() {
      return new ClientInfo(this);
    }

    /// <summary>Field number for the "client_id" field.</summary>
    public const int ClientIdFieldNumber = 1;
    private string clientId_ = "";
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public string ClientId {
      get { return clientId_; }
      set {
        clientId_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    /// <summary>Field number for the "client_name" field.</summary>
    public const int ClientNameFieldNumber = 2;
    private string clientName_ = "";
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public string ClientName {
      get { return clientName_; }
      set {
        clientName_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    /// <summary>Field number for the "ip_address" field.</summary>
    public const int IpAddressFieldNumber = 3;
    private string ipAddress_ = "";
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public string IpAddress {
      get { return ipAddress_; }
      set {
        ipAddress_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    /// <summary>Field number for the "os" field.</summary>
    public const int OsFieldNumber = 4;
    private string os_ = "";
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public string Os {
      get { return os_; }
      set {
        os_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    /// <summary>Field number for the "protocol_major_version" field.</summary>
    public const int ProtocolMajorVersionFieldNumber = 5;
    private uint protocolMajorVersion_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public uint ProtocolMajorVersion {
      get { return protocolMajorVersion_; }
      set {
        protocolMajorVersion_ = value;
      }
    }

    /// <summary>Field number for the "protocol_minor_version" field.</summary>
    public const int ProtocolMinorVersionFieldNumber = 6;
    private uint protocolMinorVersion_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public uint ProtocolMinorVersion {
      get { return protocolMinorVersion_; }
      set {
        protocolMinorVersion_ = value;
      }
    }

    /// <summary>Field number for the "monitor_source" field.</summary>
    public const int MonitorSourceFieldNumber = 7;
    private int monitorSource_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public int MonitorSource {
      get { return monitorSource_; }
      set {
        monitorSource_ = value;
      }
    }

    /// <summary>Field number for the "monitor_amount" field.</summary>
    public const int MonitorAmountFieldNumber = 9;
    private uint monitorAmount_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public uint MonitorAmount {
      get { return monitorAmount_; }
      set {
        monitorAmount_ = value;
      }
    }

    /// <summary>Field number for the "is_online" field.</summary>
    public const int IsOnlineFieldNumber = 10;
    private bool isOnline_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public bool IsOnline {
      get { return isOnline_; }
      set {
        isOnline_ = value;
      }
    }

    /// <summary>Field number for the "monitor_windows" field.</summary>
    public const int MonitorWindowsFieldNumber = 11;
    private static readonly pb::FieldCodec<int> _repeated_monitorWindows_codec
        = pb::FieldCodec.ForInt32(90);
    private readonly pbc::RepeatedField<int> monitorWindows_ = new pbc::RepeatedField<int>();
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public pbc::RepeatedField<int> MonitorWindows {
      get { return monitorWindows_; }
    }

    /// <summary>Field number for the "auto_connect_feature" field.</summary>
    public const int AutoConnectFeatureFieldNumber = 12;
    private bool autoConnectFeature_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public bool AutoConnectFeature {
      get { return autoConnectFeature_; }
      set {
        autoConnectFeature_ = value;
      }
    }

    /// <summary>Field number for the "content_transfer_feature" field.</summary>
    public const int ContentTransferFeatureFieldNumber = 13;
    private bool contentTransferFeature_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public bool ContentTransferFeature {
      get { return contentTransferFeature_; }
      set {
        contentTransferFeature_ = value;
      }
    }

    /// <summary>Field number for the "system_client_id" field.</summary>
    public const int SystemClientIdFieldNumber = 14;
    private string systemClientId_ = "";
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public string SystemClientId {
      get { return systemClientId_; }
      set {
        systemClientId_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    /// <summary>Field number for the "client_flag" field.</summary>
    public const int ClientFlagFieldNumber = 15;
    private global::SeamlessKVM.Common.Proto.ClientFlag clientFlag_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::SeamlessKVM.Common.Proto.ClientFlag ClientFlag {
      get { return clientFlag_; }
      set {
        clientFlag_ = value;
      }
    }

    /// <summary>Field number for the "monitor_id" field.</summary>
    public const int MonitorIdFieldNumber = 16;
    private string monitorId_ = "";
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public string MonitorId {
      get { return monitorId_; }
      set {
        monitorId_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    /// <summary>Field number for the "supported_monitor_count" field.</summary>
    public const int SupportedMonitorCountFieldNumber = 17;
    private uint supportedMonitorCount_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public uint SupportedMonitorCount {
      get { return supportedMonitorCount_; }
      set {
        supportedMonitorCount_ = value;
      }
    }

    /// <summary>Field number for the "is_ddcci_connected" field.</summary>
    public const int IsDdcciConnectedFieldNumber = 18;
    private bool isDdcciConnected_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public bool IsDdcciConnected {
      get { return isDdcciConnected_; }
      set {
        isDdcciConnected_ = value;
      }
    }

    /// <summary>Field number for the "Screen_rotation" field.</summary>
    public const int ScreenRotationFieldNumber = 19;
    private global::SeamlessKVM.Common.Proto.ClientInfo.Types.ScreenRotation screenRotation_ = global::SeamlessKVM.Common.Proto.ClientInfo.Types.ScreenRotation.None;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::SeamlessKVM.Common.Proto.ClientInfo.Types.ScreenRotation ScreenRotation {
      get { return screenRotation_; }
      set {
        screenRotation_ = value;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override bool Equals(object other) {
      return Equals(other as ClientInfo);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public bool Equals(ClientInfo other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      if (ClientId != other.ClientId) return false;
      if (ClientName != other.ClientName) return false;
      if (IpAddress != other.IpAddress) return false;
      if (Os != other.Os) return false;
      if (ProtocolMajorVersion != other.ProtocolMajorVersion) return false;
      if (ProtocolMinorVersion != other.ProtocolMinorVersion) return false;
      if (MonitorSource != other.MonitorSource) return false;
      if (MonitorAmount != other.MonitorAmount) return false;
      if (IsOnline != other.IsOnline) return false;
      if(!monitorWindows_.Equals(other.monitorWindows_)) return false;
      if (AutoConnectFeature != other.AutoConnectFeature) return false;
      if (ContentTransferFeature != other.ContentTransferFeature) return false;
      if (SystemClientId != other.SystemClientId) return false;
      if (!object.Equals(ClientFlag, other.ClientFlag)) return false;
      if (MonitorId != other.MonitorId) return false;
      if (SupportedMonitorCount != other.SupportedMonitorCount) return false;
      if (IsDdcciConnected != other.IsDdcciConnected) return false;
      if (ScreenRotation != other.ScreenRotation) return false;
      return Equals(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override int GetHashCode() {
      int hash = 1;
      if (ClientId.Length != 0) hash ^= ClientId.GetHashCode();
      if (ClientName.Length != 0) hash ^= ClientName.GetHashCode();
      if (IpAddress.Length != 0) hash ^= IpAddress.GetHashCode();
      if (Os.Length != 0) hash ^= Os.GetHashCode();
      if (ProtocolMajorVersion != 0) hash ^= ProtocolMajorVersion.GetHashCode();
      if (ProtocolMinorVersion != 0) hash ^= ProtocolMinorVersion.GetHashCode();
      if (MonitorSource != 0) hash ^= MonitorSource.GetHashCode();
      if (MonitorAmount != 0) hash ^= MonitorAmount.GetHashCode();
      if (IsOnline != false) hash ^= IsOnline.GetHashCode();
      hash ^= monitorWindows_.GetHashCode();
      if (AutoConnectFeature != false) hash ^= AutoConnectFeature.GetHashCode();
      if (ContentTransferFeature != false) hash ^= ContentTransferFeature.GetHashCode();
      if (SystemClientId.Length != 0) hash ^= SystemClientId.GetHashCode();
      if (clientFlag_ != null) hash ^= ClientFlag.GetHashCode();
      if (MonitorId.Length != 0) hash ^= MonitorId.GetHashCode();
      if (SupportedMonitorCount != 0) hash ^= SupportedMonitorCount.GetHashCode();
      if (IsDdcciConnected != false) hash ^= IsDdcciConnected.GetHashCode();
      if (ScreenRotation != global::SeamlessKVM.Common.Proto.ClientInfo.Types.ScreenRotation.None) hash ^= ScreenRotation.GetHashCode();
      if (_unknownFields != null) {
        hash ^= _unknownFields.GetHashCode();
      }
      return hash;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override string ToString() {
      return pb::JsonFormatter.ToDiagnosticString(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void WriteTo(pb::CodedOutputStream output) {
      output.WriteRawMessage(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    void pb::IBufferMessage.InternalWriteTo(ref pb::WriteContext output) {
      if (ClientId.Length != 0) {
        output.WriteRawTag(10);
        output.WriteString(ClientId);
      }
      if (ClientName.Length != 0) {
        output.WriteRawTag(18);
        output.WriteString(ClientName);
      }
      if (IpAddress.Length != 0) {
        output.WriteRawTag(26);
        output.WriteString(IpAddress);
      }
      if (Os.Length != 0) {
        output.WriteRawTag(34);
        output.WriteString(Os);
      }
      if (ProtocolMajorVersion != 0) {
        output.WriteRawTag(40);
        output.WriteUInt32(ProtocolMajorVersion);
      }
      if (ProtocolMinorVersion != 0) {
        output.WriteRawTag(48);
        output.WriteUInt32(ProtocolMinorVersion);
      }
      if (MonitorSource != 0) {
        output.WriteRawTag(56);
        output.WriteInt32(MonitorSource);
      }
      if (MonitorAmount != 0) {
        output.WriteRawTag(72);
        output.WriteUInt32(MonitorAmount);
      }
      if (IsOnline != false) {
        output.WriteRawTag(80);
        output.WriteBool(IsOnline);
      }
      monitorWindows_.WriteTo(ref output, _repeated_monitorWindows_codec);
      if (AutoConnectFeature != false) {
        output.WriteRawTag(96);
        output.WriteBool(AutoConnectFeature);
      }
      if (ContentTransferFeature != false) {
        output.WriteRawTag(104);
        output.WriteBool(ContentTransferFeature);
      }
      if (SystemClientId.Length != 0) {
        output.WriteRawTag(114);
        output.WriteString(SystemClientId);
      }
      if (clientFlag_ != null) {
        output.WriteRawTag(122);
        output.WriteMessage(ClientFlag);
      }
      if (MonitorId.Length != 0) {
        output.WriteRawTag(130, 1);
        output.WriteString(MonitorId);
      }
      if (SupportedMonitorCount != 0) {
        output.WriteRawTag(136, 1);
        output.WriteUInt32(SupportedMonitorCount);
      }
      if (IsDdcciConnected != false) {
        output.WriteRawTag(144, 1);
        output.WriteBool(IsDdcciConnected);
      }
      if (ScreenRotation != global::SeamlessKVM.Common.Proto.ClientInfo.Types.ScreenRotation.None) {
        output.WriteRawTag(152, 1);
        output.WriteEnum((int) ScreenRotation);
      }
      if (_unknownFields != null) {
        _unknownFields.WriteTo(ref output);
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public int CalculateSize() {
      int size = 0;
      if (ClientId.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(ClientId);
      }
      if (ClientName.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(ClientName);
      }
      if (IpAddress.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(IpAddress);
      }
      if (Os.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(Os);
      }
      if (ProtocolMajorVersion != 0) {
        size += 1 + pb::CodedOutputStream.ComputeUInt32Size(ProtocolMajorVersion);
      }
      if (ProtocolMinorVersion != 0) {
        size += 1 + pb::CodedOutputStream.ComputeUInt32Size(ProtocolMinorVersion);
      }
      if (MonitorSource != 0) {
        size += 1 + pb::CodedOutputStream.ComputeInt32Size(MonitorSource);
      }
      if (MonitorAmount != 0) {
        size += 1 + pb::CodedOutputStream.ComputeUInt32Size(MonitorAmount);
      }
      if (IsOnline != false) {
        size += 1 + 1;
      }
      size += monitorWindows_.CalculateSize(_repeated_monitorWindows_codec);
      if (AutoConnectFeature != false) {
        size += 1 + 1;
      }
      if (ContentTransferFeature != false) {
        size += 1 + 1;
      }
      if (SystemClientId.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(SystemClientId);
      }
      if (clientFlag_ != null) {
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(ClientFlag);
      }
      if (MonitorId.Length != 0) {
        size += 2 + pb::CodedOutputStream.ComputeStringSize(MonitorId);
      }
      if (SupportedMonitorCount != 0) {
        size += 2 + pb::CodedOutputStream.ComputeUInt32Size(SupportedMonitorCount);
      }
      if (IsDdcciConnected != false) {
        size += 2 + 1;
      }
      if (ScreenRotation != global::SeamlessKVM.Common.Proto.ClientInfo.Types.ScreenRotation.None) {
        size += 2 + pb::CodedOutputStream.ComputeEnumSize((int) ScreenRotation);
      }
      if (_unknownFields != null) {
        size += _unknownFields.CalculateSize();
      }
      return size;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void MergeFrom(ClientInfo other) {
      if (other == null) {
        return;
      }
      if (other.ClientId.Length != 0) {
        ClientId = other.ClientId;
      }
      if (other.ClientName.Length != 0) {
        ClientName = other.ClientName;
      }
      if (other.IpAddress.Length != 0) {
        IpAddress = other.IpAddress;
      }
      if (other.Os.Length != 0) {
        Os = other.Os;
      }
      if (other.ProtocolMajorVersion != 0) {
        ProtocolMajorVersion = other.ProtocolMajorVersion;
      }
      if (other.ProtocolMinorVersion != 0) {
        ProtocolMinorVersion = other.ProtocolMinorVersion;
      }
      if (other.MonitorSource != 0) {
        MonitorSource = other.MonitorSource;
      }
      if (other.MonitorAmount != 0) {
        MonitorAmount = other.MonitorAmount;
      }
      if (other.IsOnline != false) {
        IsOnline = other.IsOnline;
      }
      monitorWindows_.Add(other.monitorWindows_);
      if (other.AutoConnectFeature != false) {
        AutoConnectFeature = other.AutoConnectFeature;
      }
      if (other.ContentTransferFeature != false) {
        ContentTransferFeature = other.ContentTransferFeature;
      }
      if (other.SystemClientId.Length != 0) {
        SystemClientId = other.SystemClientId;
      }
      if (other.clientFlag_ != null) {
        if (clientFlag_ == null) {
          ClientFlag = new global::SeamlessKVM.Common.Proto.ClientFlag();
        }
        ClientFlag.MergeFrom(other.ClientFlag);
      }
      if (other.MonitorId.Length != 0) {
        MonitorId = other.MonitorId;
      }
      if (other.SupportedMonitorCount != 0) {
        SupportedMonitorCount = other.SupportedMonitorCount;
      }
      if (other.IsDdcciConnected != false) {
        IsDdcciConnected = other.IsDdcciConnected;
      }
      if (other.ScreenRotation != global::SeamlessKVM.Common.Proto.ClientInfo.Types.ScreenRotation.None) {
        ScreenRotation = other.ScreenRotation;
      }
      _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void MergeFrom(pb::CodedInputStream input) {
      input.ReadRawMessage(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    void pb::IBufferMessage.InternalMergeFrom(ref pb::ParseContext input) {
      uint tag;
      while ((tag = input.ReadTag()) != 0) {
        switch(tag) {
          default:
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
            break;
          case 10: {
            ClientId = input.ReadString();
            break;
          }
          case 18: {
            ClientName = input.ReadString();
            break;
          }
          case 26: {
            IpAddress = input.ReadString();
            break;
          }
          case 34: {
            Os = input.ReadString();
            break;
          }
          case 40: {
            ProtocolMajorVersion = input.ReadUInt32();
            break;
          }
          case 48: {
            ProtocolMinorVersion = input.ReadUInt32();
            break;
          }
          case 56: {
            MonitorSource = input.ReadInt32();
            break;
          }
          case 72: {
            MonitorAmount = input.ReadUInt32();
            break;
          }
          case 80: {
            IsOnline = input.ReadBool();
            break;
          }
          case 90:
          case 88: {
            monitorWindows_.AddEntriesFrom(ref input, _repeated_monitorWindows_codec);
            break;
          }
          case 96: {
            AutoConnectFeature = input.ReadBool();
            break;
          }
          case 104: {
            ContentTransferFeature = input.ReadBool();
            break;
          }
          case 114: {
            SystemClientId = input.ReadString();
            break;
          }
          case 122: {
            if (clientFlag_ == null) {
              ClientFlag = new global::SeamlessKVM.Common.Proto.ClientFlag();
            }
            input.ReadMessage(ClientFlag);
            break;
          }
          case 130: {
            MonitorId = input.ReadString();
            break;
          }
          case 136: {
            SupportedMonitorCount = input.ReadUInt32();
            break;
          }
          case 144: {
            IsDdcciConnected = input.ReadBool();
            break;
          }
          case 152: {
            ScreenRotation = (global::SeamlessKVM.Common.Proto.ClientInfo.Types.ScreenRotation) input.ReadEnum();
            break;
          }
        }
      }
    }

    #region Nested types
    /// <summary>Container for nested types declared in the ClientInfo message type.</summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static partial class Types {
      public enum ScreenRotation {
        [pbr::OriginalName("NONE")] None = 0,
        [pbr::OriginalName("LANDSCAPE")] Landscape = 1,
        [pbr::OriginalName("PORTRAIT")] Portrait = 2,
        [pbr::OriginalName("LANDSCAPE_FLIPPED")] LandscapeFlipped = 3,
        [pbr::OriginalName("PORTRAIT_FLIPPED")] PortraitFlipped = 4,
        [pbr::OriginalName("ROTATE_0", PreferredAlias = false)] Rotate0 = 1,
        [pbr::OriginalName("ROTATE_90", PreferredAlias = false)] Rotate90 = 2,
        [pbr::OriginalName("ROTATE_180", PreferredAlias = false)] Rotate180 = 3,
        [pbr::OriginalName("ROTATE_270", PreferredAlias = false)] Rotate270 = 4,
      }

    }
    #endregion

  }

  public sealed partial class ClientFlag : pb::IMessage<ClientFlag>
      , pb::IBufferMessage
  {
    private static readonly pb::MessageParser<ClientFlag> _parser = new pb::MessageParser<ClientFlag>(() => new ClientFlag());
    private pb::UnknownFieldSet _unknownFields;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static pb::MessageParser<ClientFlag> Parser { get { return _parser; } }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static pbr::MessageDescriptor Descriptor {
      get { return global::SeamlessKVM.Common.Proto.ClusterApiReflection.Descriptor.MessageTypes[5]; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public ClientFlag() {
      OnConstruction();
    }

    partial void OnConstruction();

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public ClientFlag(ClientFlag other) : this() {
      isSystemMode_ = other.isSystemMode_;
      isLockScreen_ = other.isLockScreen_;
      _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public ClientFlag Clone() {
      return new ClientFlag(this);
    }

    /// <summary>Field number for the "is_system_mode" field.</summary>
    public const int IsSystemModeFieldNumber = 1;
    private bool isSystemMode_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public bool IsSystemMode {
      get { return isSystemMode_; }
      set {
        isSystemMode_ = value;
      }
    }

    /// <summary>Field number for the "is_lock_screen" field.</summary>
    public const int IsLockScreenFieldNumber = 2;
    private bool isLockScreen_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public bool IsLockScreen {
      get { return isLockScreen_; }
      set {
        isLockScreen_ = value;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override bool Equals(object other) {
      return Equals(other as ClientFlag);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public bool Equals(ClientFlag other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      if (IsSystemMode != other.IsSystemMode) return false;
      if (IsLockScreen != other.IsLockScreen) return false;
      return Equals(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override int GetHashCode() {
      int hash = 1;
      if (IsSystemMode != false) hash ^= IsSystemMode.GetHashCode();
      if (IsLockScreen != false) hash ^= IsLockScreen.GetHashCode();
      if (_unknownFields != null) {
        hash ^= _unknownFields.GetHashCode();
      }
      return hash;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override string ToString() {
      return pb::JsonFormatter.ToDiagnosticString(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void WriteTo(pb::CodedOutputStream output) {
      output.WriteRawMessage(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    void pb::IBufferMessage.InternalWriteTo(ref pb::WriteContext output) {
      if (IsSystemMode != false) {
        output.WriteRawTag(8);
        output.WriteBool(IsSystemMode);
      }
      if (IsLockScreen != false) {
        output.WriteRawTag(16);
        output.WriteBool(IsLockScreen);
      }
      if (_unknownFields != null) {
        _unknownFields.WriteTo(ref output);
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public int CalculateSize() {
      int size = 0;
      if (IsSystemMode != false) {
        size += 1 + 1;
      }
      if (IsLockScreen != false) {
        size += 1 + 1;
      }
      if (_unknownFields != null) {
        size += _unknownFields.CalculateSize();
      }
      return size;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void MergeFrom(ClientFlag other) {
      if (other == null) {
        return;
      }
      if (other.IsSystemMode != false) {
        IsSystemMode = other.IsSystemMode;
      }
      if (other.IsLockScreen != false) {
        IsLockScreen = other.IsLockScreen;
      }
      _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void MergeFrom(pb::CodedInputStream input) {
      input.ReadRawMessage(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    void pb::IBufferMessage.InternalMergeFrom(ref pb::ParseContext input) {
      uint tag;
      while ((tag = input.ReadTag()) != 0) {
        switch(tag) {
          default:
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
            break;
          case 8: {
            IsSystemMode = input.ReadBool();
            break;
          }
          case 16: {
            IsLockScreen = input.ReadBool();
            break;
          }
        }
      }
    }

  }

  public sealed partial class CommandHello : pb::IMessage<CommandHello>
      , pb::IBufferMessage
  {
    private static readonly pb::MessageParser<CommandHello> _parser = new pb::MessageParser<CommandHello>(() => new CommandHello());
    private pb::UnknownFieldSet _unknownFields;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static pb::MessageParser<CommandHello> Parser { get { return _parser; } }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static pbr::MessageDescriptor Descriptor {
      get { return global::SeamlessKVM.Common.Proto.ClusterApiReflection.Descriptor.MessageTypes[6]; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public CommandHello() {
      OnConstruction();
    }

    partial void OnConstruction();

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public CommandHello(CommandHello other) : this() {
      clientId_ = other.clientId_;
      protocolMajorVersion_ = other.protocolMajorVersion_;
      protocolMinorVersion_ = other.protocolMinorVersion_;
      resumeClusterId_ = other.resumeClusterId_;
      resumeClusterTimestamp_ = other.resumeClusterTimestamp_;
      _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public CommandHello Clone() {
      return new CommandHello(this);
    }

    /// <summary>Field number for the "client_id" field.</summary>
    public const int ClientIdFieldNumber = 1;
    private string clientId_ = "";
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public string ClientId {
      get { return clientId_; }
      set {
        clientId_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    /// <summary>Field number for the "protocol_major_version" field.</summary>
    public const int ProtocolMajorVersionFieldNumber = 2;
    private uint protocolMajorVersion_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public uint ProtocolMajorVersion {
      get { return protocolMajorVersion_; }
      set {
        protocolMajorVersion_ = value;
      }
    }

    /// <summary>Field number for the "protocol_minor_version" field.</summary>
    public const int ProtocolMinorVersionFieldNumber = 3;
    private uint protocolMinorVersion_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public uint ProtocolMinorVersion {
      get { return protocolMinorVersion_; }
      set {
        protocolMinorVersion_ = value;
      }
    }

    /// <summary>Field number for the "resume_cluster_id" field.</summary>
    public const int ResumeClusterIdFieldNumber = 4;
    private string resumeClusterId_ = "";
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public string ResumeClusterId {
      get { return resumeClusterId_; }
      set {
        resumeClusterId_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    /// <summary>Field number for the "resume_cluster_timestamp" field.</summary>
    public const int ResumeClusterTimestampFieldNumber = 5;
    private long resumeClusterTimestamp_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public long ResumeClusterTimestamp {
      get { return resumeClusterTimestamp_; }
      set {
        resumeClusterTimestamp_ = value;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override bool Equals(object other) {
      return Equals(other as CommandHello);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public bool Equals(CommandHello other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      if (ClientId != other.ClientId) return false;
      if (ProtocolMajorVersion != other.ProtocolMajorVersion) return false;
      if (ProtocolMinorVersion != other.ProtocolMinorVersion) return false;
      if (ResumeClusterId != other.ResumeClusterId) return false;
      if (ResumeClusterTimestamp != other.ResumeClusterTimestamp) return false;
      return Equals(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override int GetHashCode() {
      int hash = 1;
      if (ClientId.Length != 0) hash ^= ClientId.GetHashCode();
      if (ProtocolMajorVersion != 0) hash ^= ProtocolMajorVersion.GetHashCode();
      if (ProtocolMinorVersion != 0) hash ^= ProtocolMinorVersion.GetHashCode();
      if (ResumeClusterId.Length != 0) hash ^= ResumeClusterId.GetHashCode();
      if (ResumeClusterTimestamp != 0L) hash ^= ResumeClusterTimestamp.GetHashCode();
      if (_unknownFields != null) {
        hash ^= _unknownFields.GetHashCode();
      }
      return hash;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override string ToString() {
      return pb::JsonFormatter.ToDiagnosticString(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void WriteTo(pb::CodedOutputStream output) {
      output.WriteRawMessage(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    void pb::IBufferMessage.InternalWriteTo(ref pb::WriteContext output) {
      if (ClientId.Length != 0) {
        output.WriteRawTag(10);
        output.WriteString(ClientId);
      }
      if (ProtocolMajorVersion != 0) {
        output.WriteRawTag(16);
        output.WriteUInt32(ProtocolMajorVersion);
      }
      if (ProtocolMinorVersion != 0) {
        output.WriteRawTag(24);
        output.WriteUInt32(ProtocolMinorVersion);
      }
      if (ResumeClusterId.Length != 0) {
        output.WriteRawTag(34);
        output.WriteString(ResumeClusterId);
      }
      if (ResumeClusterTimestamp != 0L) {
        output.WriteRawTag(40);
        output.WriteInt64(ResumeClusterTimestamp);
      }
      if (_unknownFields != null) {
        _unknownFields.WriteTo(ref output);
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public int CalculateSize() {
      int size = 0;
      if (ClientId.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(ClientId);
      }
      if (ProtocolMajorVersion != 0) {
        size += 1 + pb::CodedOutputStream.ComputeUInt32Size(ProtocolMajorVersion);
      }
      if (ProtocolMinorVersion != 0) {
        size += 1 + pb::CodedOutputStream.ComputeUInt32Size(ProtocolMinorVersion);
      }
      if (ResumeClusterId.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(ResumeClusterId);
      }
      if (ResumeClusterTimestamp != 0L) {
        size += 1 + pb::CodedOutputStream.ComputeInt64Size(ResumeClusterTimestamp);
      }
      if (_unknownFields != null) {
        size += _unknownFields.CalculateSize();
      }
      return size;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void MergeFrom(CommandHello other) {
      if (other == null) {
        return;
      }
      if (other.ClientId.Length != 0) {
        ClientId = other.ClientId;
      }
      if (other.ProtocolMajorVersion != 0) {
        ProtocolMajorVersion = other.ProtocolMajorVersion;
      }
      if (other.ProtocolMinorVersion != 0) {
        ProtocolMinorVersion = other.ProtocolMinorVersion;
      }
      if (other.ResumeClusterId.Length != 0) {
        ResumeClusterId = other.ResumeClusterId;
      }
      if (other.ResumeClusterTimestamp != 0L) {
        ResumeClusterTimestamp = other.ResumeClusterTimestamp;
      }
      _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void MergeFrom(pb::CodedInputStream input) {
      input.ReadRawMessage(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    void pb::IBufferMessage.InternalMergeFrom(ref pb::ParseContext input) {
      uint tag;
      while ((tag = input.ReadTag()) != 0) {
        switch(tag) {
          default:
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
            break;
          case 10: {
            ClientId = input.ReadString();
            break;
          }
          case 16: {
            ProtocolMajorVersion = input.ReadUInt32();
            break;
          }
          case 24: {
            ProtocolMinorVersion = input.ReadUInt32();
            break;
          }
          case 34: {
            ResumeClusterId = input.ReadString();
            break;
          }
          case 40: {
            ResumeClusterTimestamp = input.ReadInt64();
            break;
          }
        }
      }
    }

  }

  public sealed partial class CommandHelloResponse : pb::IMessage<CommandHelloResponse>
      , pb::IBufferMessage
  {
    private static readonly pb::MessageParser<CommandHelloResponse> _parser = new pb::MessageParser<CommandHelloResponse>(() => new CommandHelloResponse());
    private pb::UnknownFieldSet _unknownFields;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static pb::MessageParser<CommandHelloResponse> Parser { get { return _parser; } }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static pbr::MessageDescriptor Descriptor {
      get { return global::SeamlessKVM.Common.Proto.ClusterApiReflection.Descriptor.MessageTypes[7]; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public CommandHelloResponse() {
      OnConstruction();
    }

    partial void OnConstruction();

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public CommandHelloResponse(CommandHelloResponse other) : this() {
      clusterId_ = other.clusterId_;
      clientId_ = other.clientId_;
      protocolMajorVersion_ = other.protocolMajorVersion_;
      protocolMinorVersion_ = other.protocolMinorVersion_;
      isActive_ = other.isActive_;
      activeIp_ = other.activeIp_;
      isOnline_ = other.isOnline_;
      _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public CommandHelloResponse Clone() {
      return new CommandHelloResponse(this);
    }

    /// <summary>Field number for the "cluster_id" field.</summary>
    public const int ClusterIdFieldNumber = 1;
    private string clusterId_ = "";
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public string ClusterId {
      get { return clusterId_; }
      set {
        clusterId_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    /// <summary>Field number for the "client_id" field.</summary>
    public const int ClientIdFieldNumber = 2;
    private string clientId_ = "";
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public string ClientId {
      get { return clientId_; }
      set {
        clientId_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    /// <summary>Field number for the "protocol_major_version" field.</summary>
    public const int ProtocolMajorVersionFieldNumber = 3;
    private uint protocolMajorVersion_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public uint ProtocolMajorVersion {
      get { return protocolMajorVersion_; }
      set {
        protocolMajorVersion_ = value;
      }
    }

    /// <summary>Field number for the "protocol_minor_version" field.</summary>
    public const int ProtocolMinorVersionFieldNumber = 4;
    private uint protocolMinorVersion_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public uint ProtocolMinorVersion {
      get { return protocolMinorVersion_; }
      set {
        protocolMinorVersion_ = value;
      }
    }

    /// <summary>Field number for the "is_active" field.</summary>
    public const int IsActiveFieldNumber = 5;
    private bool isActive_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public bool IsActive {
      get { return isActive_; }
      set {
        isActive_ = value;
      }
    }

    /// <summary>Field number for the "active_ip" field.</summary>
    public const int ActiveIpFieldNumber = 6;
    private string activeIp_ = "";
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public string ActiveIp {
      get { return activeIp_; }
      set {
        activeIp_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    /// <summary>Field number for the "is_online" field.</summary>
    public const int IsOnlineFieldNumber = 7;
    private bool isOnline_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public bool IsOnline {
      get { return isOnline_; }
      set {
        isOnline_ = value;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override bool Equals(object other) {
      return Equals(other as CommandHelloResponse);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public bool Equals(CommandHelloResponse other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      if (ClusterId != other.ClusterId) return false;
      if (ClientId != other.ClientId) return false;
      if (ProtocolMajorVersion != other.ProtocolMajorVersion) return false;
      if (ProtocolMinorVersion != other.ProtocolMinorVersion) return false;
      if (IsActive != other.IsActive) return false;
      if (ActiveIp != other.ActiveIp) return false;
      if (IsOnline != other.IsOnline) return false;
      return Equals(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override int GetHashCode() {
      int hash = 1;
      if (ClusterId.Length != 0) hash ^= ClusterId.GetHashCode();
      if (ClientId.Length != 0) hash ^= ClientId.GetHashCode();
      if (ProtocolMajorVersion != 0) hash ^= ProtocolMajorVersion.GetHashCode();
      if (ProtocolMinorVersion != 0) hash ^= ProtocolMinorVersion.GetHashCode();
      if (IsActive != false) hash ^= IsActive.GetHashCode();
      if (ActiveIp.Length != 0) hash ^= ActiveIp.GetHashCode();
      if (IsOnline != false) hash ^= IsOnline.GetHashCode();
      if (_unknownFields != null) {
        hash ^= _unknownFields.GetHashCode();
      }
      return hash;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override string ToString() {
      return pb::JsonFormatter.ToDiagnosticString(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void WriteTo(pb::CodedOutputStream output) {
      output.WriteRawMessage(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    void pb::IBufferMessage.InternalWriteTo(ref pb::WriteContext output) {
      if (ClusterId.Length != 0) {
        output.WriteRawTag(10);
        output.WriteString(ClusterId);
      }
      if (ClientId.Length != 0) {
        output.WriteRawTag(18);
        output.WriteString(ClientId);
      }
      if (ProtocolMajorVersion != 0) {
        output.WriteRawTag(24);
        output.WriteUInt32(ProtocolMajorVersion);
      }
      if (ProtocolMinorVersion != 0) {
        output.WriteRawTag(32);
        output.WriteUInt32(ProtocolMinorVersion);
      }
      if (IsActive != false) {
        output.WriteRawTag(40);
        output.WriteBool(IsActive);
      }
      if (ActiveIp.Length != 0) {
        output.WriteRawTag(50);
        output.WriteString(ActiveIp);
      }
      if (IsOnline != false) {
        output.WriteRawTag(56);
        output.WriteBool(IsOnline);
      }
      if (_unknownFields != null) {
        _unknownFields.WriteTo(ref output);
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public int CalculateSize() {
      int size = 0;
      if (ClusterId.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(ClusterId);
      }
      if (ClientId.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(ClientId);
      }
      if (ProtocolMajorVersion != 0) {
        size += 1 + pb::CodedOutputStream.ComputeUInt32Size(ProtocolMajorVersion);
      }
      if (ProtocolMinorVersion != 0) {
        size += 1 + pb::CodedOutputStream.ComputeUInt32Size(ProtocolMinorVersion);
      }
      if (IsActive != false) {
        size += 1 + 1;
      }
      if (ActiveIp.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(ActiveIp);
      }
      if (IsOnline != false) {
        size += 1 + 1;
      }
      if (_unknownFields != null) {
        size += _unknownFields.CalculateSize();
      }
      return size;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void MergeFrom(CommandHelloResponse other) {
      if (other == null) {
        return;
      }
      if (other.ClusterId.Length != 0) {
        ClusterId = other.ClusterId;
      }
      if (other.ClientId.Length != 0) {
        ClientId = other.ClientId;
      }
      if (other.ProtocolMajorVersion != 0) {
        ProtocolMajorVersion = other.ProtocolMajorVersion;
      }
      if (other.ProtocolMinorVersion != 0) {
        ProtocolMinorVersion = other.ProtocolMinorVersion;
      }
      if (other.IsActive != false) {
        IsActive = other.IsActive;
      }
      if (other.ActiveIp.Length != 0) {
        ActiveIp = other.ActiveIp;
      }
      if (other.IsOnline != false) {
        IsOnline = other.IsOnline;
      }
      _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void MergeFrom(pb::CodedInputStream input) {
      input.ReadRawMessage(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    void pb::IBufferMessage.InternalMergeFrom(ref pb::ParseContext input) {
      uint tag;
      while ((tag = input.ReadTag()) != 0) {
        switch(tag) {
          default:
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
            break;
          case 10: {
            ClusterId = input.ReadString();
            break;
          }
          case 18: {
            ClientId = input.ReadString();
            break;
          }
          case 24: {
            ProtocolMajorVersion = input.ReadUInt32();
            break;
          }
          case 32: {
            ProtocolMinorVersion = input.ReadUInt32();
            break;
          }
          case 40: {
            IsActive = input.ReadBool();
            break;
          }
          case 50: {
            ActiveIp = input.ReadString();
            break;
          }
          case 56: {
            IsOnline = input.ReadBool();
            break;
          }
        }
      }
    }

  }

  public sealed partial class CommandJoin : pb::IMessage<CommandJoin>
      , pb::IBufferMessage
  {
    private static readonly pb::MessageParser<CommandJoin> _parser = new pb::MessageParser<CommandJoin>(() => new CommandJoin());
    private pb::UnknownFieldSet _unknownFields;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static pb::MessageParser<CommandJoin> Parser { get { return _parser; } }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static pbr::MessageDescriptor Descriptor {
      get { return global::SeamlessKVM.Common.Proto.ClusterApiReflection.Descriptor.MessageTypes[8]; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public CommandJoin() {
      OnConstruction();
    }

    partial void OnConstruction();

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public CommandJoin(CommandJoin other) : this() {
      setup_ = other.setup_;
      monitorId_ = other.monitorId_;
      client_ = other.client_ != null ? other.client_.Clone() : null;
      requestActive_ = other.requestActive_;
      resumeClusterId_ = other.resumeClusterId_;
      resumeClusterTimestamp_ = other.resumeClusterTimestamp_;
      _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public CommandJoin Clone() {
      return new CommandJoin(this);
    }

    /// <summary>Field number for the "setup" field.</summary>
    public const int SetupFieldNumber = 1;
    private global::SeamlessKVM.Common.Proto.SetupType setup_ = global::SeamlessKVM.Common.Proto.SetupType.Invalid;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::SeamlessKVM.Common.Proto.SetupType Setup {
      get { return setup_; }
      set {
        setup_ = value;
      }
    }

    /// <summary>Field number for the "monitor_id" field.</summary>
    public const int MonitorIdFieldNumber = 2;
    private string monitorId_ = "";
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public string MonitorId {
      get { return monitorId_; }
      set {
        monitorId_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    /// <summary>Field number for the "client" field.</summary>
    public const int ClientFieldNumber = 3;
    private global::SeamlessKVM.Common.Proto.ClientInfo client_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::SeamlessKVM.Common.Proto.ClientInfo Client {
      get { return client_; }
      set {
        client_ = value;
      }
    }

    /// <summary>Field number for the "request_active" field.</summary>
    public const int RequestActiveFieldNumber = 4;
    private bool requestActive_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public bool RequestActive {
      get { return requestActive_; }
      set {
        requestActive_ = value;
      }
    }

    /// <summary>Field number for the "resume_cluster_id" field.</summary>
    public const int ResumeClusterIdFieldNumber = 5;
    private string resumeClusterId_ = "";
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public string ResumeClusterId {
      get { return resumeClusterId_; }
      set {
        resumeClusterId_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    /// <summary>Field number for the "resume_cluster_timestamp" field.</summary>
    public const int ResumeClusterTimestampFieldNumber = 7;
    private long resumeClusterTimestamp_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public long ResumeClusterTimestamp {
      get { return resumeClusterTimestamp_; }
      set {
        resumeClusterTimestamp_ = value;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override bool Equals(object other) {
      return Equals(other as CommandJoin);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public bool Equals(CommandJoin other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      if (Setup != other.Setup) return false;
      if (MonitorId != other.MonitorId) return false;
      if (!object.Equals(Client, other.Client)) return false;
      if (RequestActive != other.RequestActive) return false;
      if (ResumeClusterId != other.ResumeClusterId) return false;
      if (ResumeClusterTimestamp != other.ResumeClusterTimestamp) return false;
      return Equals(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override int GetHashCode() {
      int hash = 1;
      if (Setup != global::SeamlessKVM.Common.Proto.SetupType.Invalid) hash ^= Setup.GetHashCode();
      if (MonitorId.Length != 0) hash ^= MonitorId.GetHashCode();
      if (client_ != null) hash ^= Client.GetHashCode();
      if (RequestActive != false) hash ^= RequestActive.GetHashCode();
      if (ResumeClusterId.Length != 0) hash ^= ResumeClusterId.GetHashCode();
      if (ResumeClusterTimestamp != 0L) hash ^= ResumeClusterTimestamp.GetHashCode();
      if (_unknownFields != null) {
        hash ^= _unknownFields.GetHashCode();
      }
      return hash;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override string ToString() {
      return pb::JsonFormatter.ToDiagnosticString(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void WriteTo(pb::CodedOutputStream output) {
      output.WriteRawMessage(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    void pb::IBufferMessage.InternalWriteTo(ref pb::WriteContext output) {
      if (Setup != global::SeamlessKVM.Common.Proto.SetupType.Invalid) {
        output.WriteRawTag(8);
        output.WriteEnum((int) Setup);
      }
      if (MonitorId.Length != 0) {
        output.WriteRawTag(18);
        output.WriteString(MonitorId);
      }
      if (client_ != null) {
        output.WriteRawTag(26);
        output.WriteMessage(Client);
      }
      if (RequestActive != false) {
        output.WriteRawTag(32);
        output.WriteBool(RequestActive);
      }
      if (ResumeClusterId.Length != 0) {
        output.WriteRawTag(42);
        output.WriteString(ResumeClusterId);
      }
      if (ResumeClusterTimestamp != 0L) {
        output.WriteRawTag(56);
        output.WriteInt64(ResumeClusterTimestamp);
      }
      if (_unknownFields != null) {
        _unknownFields.WriteTo(ref output);
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public int CalculateSize() {
      int size = 0;
      if (Setup != global::SeamlessKVM.Common.Proto.SetupType.Invalid) {
        size += 1 + pb::CodedOutputStream.ComputeEnumSize((int) Setup);
      }
      if (MonitorId.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(MonitorId);
      }
      if (client_ != null) {
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(Client);
      }
      if (RequestActive != false) {
        size += 1 + 1;
      }
      if (ResumeClusterId.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(ResumeClusterId);
      }
      if (ResumeClusterTimestamp != 0L) {
        size += 1 + pb::CodedOutputStream.ComputeInt64Size(ResumeClusterTimestamp);
      }
      if (_unknownFields != null) {
        size += _unknownFields.CalculateSize();
      }
      return size;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void MergeFrom(CommandJoin other) {
      if (other == null) {
        return;
      }
      if (other.Setup != global::SeamlessKVM.Common.Proto.SetupType.Invalid) {
        Setup = other.Setup;
      }
      if (other.MonitorId.Length != 0) {
        MonitorId = other.MonitorId;
      }
      if (other.client_ != null) {
        if (client_ == null) {
          Client = new global::SeamlessKVM.Common.Proto.ClientInfo();
        }
        Client.MergeFrom(other.Client);
      }
      if (other.RequestActive != false) {
        RequestActive = other.RequestActive;
      }
      if (other.ResumeClusterId.Length != 0) {
        ResumeClusterId = other.ResumeClusterId;
      }
      if (other.ResumeClusterTimestamp != 0L) {
        ResumeClusterTimestamp = other.ResumeClusterTimestamp;
      }
      _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void MergeFrom(pb::CodedInputStream input) {
      input.ReadRawMessage(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    void pb::IBufferMessage.InternalMergeFrom(ref pb::ParseContext input) {
      uint tag;
      while ((tag = input.ReadTag()) != 0) {
        switch(tag) {
          default:
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
            break;
          case 8: {
            Setup = (global::SeamlessKVM.Common.Proto.SetupType) input.ReadEnum();
            break;
          }
          case 18: {
            MonitorId = input.ReadString();
            break;
          }
          case 26: {
            if (client_ == null) {
              Client = new global::SeamlessKVM.Common.Proto.ClientInfo();
            }
            input.ReadMessage(Client);
            break;
          }
          case 32: {
            RequestActive = input.ReadBool();
            break;
          }
          case 42: {
            ResumeClusterId = input.ReadString();
            break;
          }
          case 56: {
            ResumeClusterTimestamp = input.ReadInt64();
            break;
          }
        }
      }
    }

  }

  public sealed partial class CommandJoinResponse : pb::IMessage<CommandJoinResponse>
      , pb::IBufferMessage
  {
    private static readonly pb::MessageParser<CommandJoinResponse> _parser = new pb::MessageParser<CommandJoinResponse>(() => new CommandJoinResponse());
    private pb::UnknownFieldSet _unknownFields;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static pb::MessageParser<CommandJoinResponse> Parser { get { return _parser; } }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static pbr::MessageDescriptor Descriptor {
      get { return global::SeamlessKVM.Common.Proto.ClusterApiReflection.Descriptor.MessageTypes[9]; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public CommandJoinResponse() {
      OnConstruction();
    }

    partial void OnConstruction();

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public CommandJoinResponse(CommandJoinResponse other) : this() {
      clusterId_ = other.clusterId_;
      clientId_ = other.clientId_;
      clusterState_ = other.clusterState_ != null ? other.clusterState_.Clone() : null;
      clusterData_ = other.clusterData_ != null ? other.clusterData_.Clone() : null;
      _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public CommandJoinResponse Clone() {
      return new CommandJoinResponse(this);
    }

    /// <summary>Field number for the "cluster_id" field.</summary>
    public const int ClusterIdFieldNumber = 1;
    private string clusterId_ = "";
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public string ClusterId {
      get { return clusterId_; }
      set {
        clusterId_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    /// <summary>Field number for the "client_id" field.</summary>
    public const int ClientIdFieldNumber = 2;
    private string clientId_ = "";
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public string ClientId {
      get { return clientId_; }
      set {
        clientId_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    /// <summary>Field number for the "cluster_state" field.</summary>
    public const int ClusterStateFieldNumber = 3;
    private global::SeamlessKVM.Common.Proto.ClusterState clusterState_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::SeamlessKVM.Common.Proto.ClusterState ClusterState {
      get { return clusterState_; }
      set {
        clusterState_ = value;
      }
    }

    /// <summary>Field number for the "cluster_data" field.</summary>
    public const int ClusterDataFieldNumber = 4;
    private global::SeamlessKVM.Common.Proto.ClusterData clusterData_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::SeamlessKVM.Common.Proto.ClusterData ClusterData {
      get { return clusterData_; }
      set {
        clusterData_ = value;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override bool Equals(object other) {
      return Equals(other as CommandJoinResponse);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public bool Equals(CommandJoinResponse other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      if (ClusterId != other.ClusterId) return false;
      if (ClientId != other.ClientId) return false;
      if (!object.Equals(ClusterState, other.ClusterState)) return false;
      if (!object.Equals(ClusterData, other.ClusterData)) return false;
      return Equals(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override int GetHashCode() {
      int hash = 1;
      if (ClusterId.Length != 0) hash ^= ClusterId.GetHashCode();
      if (ClientId.Length != 0) hash ^= ClientId.GetHashCode();
      if (clusterState_ != null) hash ^= ClusterState.GetHashCode();
      if (clusterData_ != null) hash ^= ClusterData.GetHashCode();
      if (_unknownFields != null) {
        hash ^= _unknownFields.GetHashCode();
      }
      return hash;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override string ToString() {
      return pb::JsonFormatter.ToDiagnosticString(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void WriteTo(pb::CodedOutputStream output) {
      output.WriteRawMessage(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    void pb::IBufferMessage.InternalWriteTo(ref pb::WriteContext output) {
      if (ClusterId.Length != 0) {
        output.WriteRawTag(10);
        output.WriteString(ClusterId);
      }
      if (ClientId.Length != 0) {
        output.WriteRawTag(18);
        output.WriteString(ClientId);
      }
      if (clusterState_ != null) {
        output.WriteRawTag(26);
        output.WriteMessage(ClusterState);
      }
      if (clusterData_ != null) {
        output.WriteRawTag(34);
        output.WriteMessage(ClusterData);
      }
      if (_unknownFields != null) {
        _unknownFields.WriteTo(ref output);
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public int CalculateSize() {
      int size = 0;
      if (ClusterId.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(ClusterId);
      }
      if (ClientId.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(ClientId);
      }
      if (clusterState_ != null) {
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(ClusterState);
      }
      if (clusterData_ != null) {
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(ClusterData);
      }
      if (_unknownFields != null) {
        size += _unknownFields.CalculateSize();
      }
      return size;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void MergeFrom(CommandJoinResponse other) {
      if (other == null) {
        return;
      }
      if (other.ClusterId.Length != 0) {
        ClusterId = other.ClusterId;
      }
      if (other.ClientId.Length != 0) {
        ClientId = other.ClientId;
      }
      if (other.clusterState_ != null) {
        if (clusterState_ == null) {
          ClusterState = new global::SeamlessKVM.Common.Proto.ClusterState();
        }
        ClusterState.MergeFrom(other.ClusterState);
      }
      if (other.clusterData_ != null) {
        if (clusterData_ == null) {
          ClusterData = new global::SeamlessKVM.Common.Proto.ClusterData();
        }
        ClusterData.MergeFrom(other.ClusterData);
      }
      _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void MergeFrom(pb::CodedInputStream input) {
      input.ReadRawMessage(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    void pb::IBufferMessage.InternalMergeFrom(ref pb::ParseContext input) {
      uint tag;
      while ((tag = input.ReadTag()) != 0) {
        switch(tag) {
          default:
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
            break;
          case 10: {
            ClusterId = input.ReadString();
            break;
          }
          case 18: {
            ClientId = input.ReadString();
            break;
          }
          case 26: {
            if (clusterState_ == null) {
              ClusterState = new global::SeamlessKVM.Common.Proto.ClusterState();
            }
            input.ReadMessage(ClusterState);
            break;
          }
          case 34: {
            if (clusterData_ == null) {
              ClusterData = new global::SeamlessKVM.Common.Proto.ClusterData();
            }
            input.ReadMessage(ClusterData);
            break;
          }
        }
      }
    }

  }

  public sealed partial class CommandSyncData : pb::IMessage<CommandSyncData>
      , pb::IBufferMessage
  {
    private static readonly pb::MessageParser<CommandSyncData> _parser = new pb::MessageParser<CommandSyncData>(() => new CommandSyncData());
    private pb::UnknownFieldSet _unknownFields;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static pb::MessageParser<CommandSyncData> Parser { get { return _parser; } }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static pbr::MessageDescriptor Descriptor {
      get { return global::SeamlessKVM.Common.Proto.ClusterApiReflection.Descriptor.MessageTypes[13]; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public CommandSyncData() {
      OnConstruction();
    }

    partial void OnConstruction();

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public CommandSyncData(CommandSyncData other) : this() {
      clusterId_ = other.clusterId_;
      clusterData_ = other.clusterData_ != null ? other.clusterData_.Clone() : null;
      _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public CommandSyncData Clone() {
      return new CommandSyncData(this);
    }

    /// <summary>Field number for the "cluster_id" field.</summary>
    public const int ClusterIdFieldNumber = 1;
    private string clusterId_ = "";
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public string ClusterId {
      get { return clusterId_; }
      set {
        clusterId_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    /// <summary>Field number for the "cluster_data" field.</summary>
    public const int ClusterDataFieldNumber = 2;
    private global::SeamlessKVM.Common.Proto.ClusterData clusterData_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::SeamlessKVM.Common.Proto.ClusterData ClusterData {
      get { return clusterData_; }
      set {
        clusterData_ = value;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override bool Equals(object other) {
      return Equals(other as CommandSyncData);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public bool Equals(CommandSyncData other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      if (ClusterId != other.ClusterId) return false;
      if (!object.Equals(ClusterData, other.ClusterData)) return false;
      return Equals(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override int GetHashCode() {
      int hash = 1;
      if (ClusterId.Length != 0) hash ^= ClusterId.GetHashCode();
      if (clusterData_ != null) hash ^= ClusterData.GetHashCode();
      if (_unknownFields != null) {
        hash ^= _unknownFields.GetHashCode();
      }
      return hash;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override string ToString() {
      return pb::JsonFormatter.ToDiagnosticString(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void WriteTo(pb::CodedOutputStream output) {
      output.WriteRawMessage(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    void pb::IBufferMessage.InternalWriteTo(ref pb::WriteContext output) {
      if (ClusterId.Length != 0) {
        output.WriteRawTag(10);
        output.WriteString(ClusterId);
      }
      if (clusterData_ != null) {
        output.WriteRawTag(18);
        output.WriteMessage(ClusterData);
      }
      if (_unknownFields != null) {
        _unknownFields.WriteTo(ref output);
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public int CalculateSize() {
      int size = 0;
      if (ClusterId.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(ClusterId);
      }
      if (clusterData_ != null) {
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(ClusterData);
      }
      if (_unknownFields != null) {
        size += _unknownFields.CalculateSize();
      }
      return size;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void MergeFrom(CommandSyncData other) {
      if (other == null) {
        return;
      }
      if (other.ClusterId.Length != 0) {
        ClusterId = other.ClusterId;
      }
      if (other.clusterData_ != null) {
        if (clusterData_ == null) {
          ClusterData = new global::SeamlessKVM.Common.Proto.ClusterData();
        }
        ClusterData.MergeFrom(other.ClusterData);
      }
      _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void MergeFrom(pb::CodedInputStream input) {
      input.ReadRawMessage(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    void pb::IBufferMessage.InternalMergeFrom(ref pb::ParseContext input) {
      uint tag;
      while ((tag = input.ReadTag()) != 0) {
        switch(tag) {
          default:
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
            break;
          case 10: {
            ClusterId = input.ReadString();
            break;
          }
          case 18: {
            if (clusterData_ == null) {
              ClusterData = new global::SeamlessKVM.Common.Proto.ClusterData();
            }
            input.ReadMessage(ClusterData);
            break;
          }
        }
      }
    }

  }

  public sealed partial class CommandStartDirect : pb::IMessage<CommandStartDirect>
      , pb::IBufferMessage
  {
    private static readonly pb::MessageParser<CommandStartDirect> _parser = new pb::MessageParser<CommandStartDirect>(() => new CommandStartDirect());
    private pb::UnknownFieldSet _unknownFields;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static pb::MessageParser<CommandStartDirect> Parser { get { return _parser; } }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static pbr::MessageDescriptor Descriptor {
      get { return global::SeamlessKVM.Common.Proto.ClusterApiReflection.Descriptor.MessageTypes[14]; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public CommandStartDirect() {
      OnConstruction();
    }

    partial void OnConstruction();

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public CommandStartDirect(CommandStartDirect other) : this() {
      clusterId_ = other.clusterId_;
      clientId_ = other.clientId_;
      setup_ = other.setup_;
      monitorId_ = other.monitorId_;
      _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public CommandStartDirect Clone() {
      return new CommandStartDirect(this);
    }

    /// <summary>Field number for the "cluster_id" field.</summary>
    public const int ClusterIdFieldNumber = 1;
    private string clusterId_ = "";
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public string ClusterId {
      get { return clusterId_; }
      set {
        clusterId_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    /// <summary>Field number for the "client_id" field.</summary>
    public const int ClientIdFieldNumber = 2;
    private string clientId_ = "";
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public string ClientId {
      get { return clientId_; }
      set {
        clientId_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    /// <summary>Field number for the "setup" field.</summary>
    public const int SetupFieldNumber = 3;
    private global::SeamlessKVM.Common.Proto.SetupType setup_ = global::SeamlessKVM.Common.Proto.SetupType.Invalid;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::SeamlessKVM.Common.Proto.SetupType Setup {
      get { return setup_; }
      set {
        setup_ = value;
      }
    }

    /// <summary>Field number for the "monitor_id" field.</summary>
    public const int MonitorIdFieldNumber = 4;
    private string monitorId_ = "";
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public string MonitorId {
      get { return monitorId_; }
      set {
        monitorId_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override bool Equals(object other) {
      return Equals(other as CommandStartDirect);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public bool Equals(CommandStartDirect other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      if (ClusterId != other.ClusterId) return false;
      if (ClientId != other.ClientId) return false;
      if (Setup != other.Setup) return false;
      if (MonitorId != other.MonitorId) return false;
      return Equals(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override int GetHashCode() {
      int hash = 1;
      if (ClusterId.Length != 0) hash ^= ClusterId.GetHashCode();
      if (ClientId.Length != 0) hash ^= ClientId.GetHashCode();
      if (Setup != global::SeamlessKVM.Common.Proto.SetupType.Invalid) hash ^= Setup.GetHashCode();
      if (MonitorId.Length != 0) hash ^= MonitorId.GetHashCode();
      if (_unknownFields != null) {
        hash ^= _unknownFields.GetHashCode();
      }
      return hash;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override string ToString() {
      return pb::JsonFormatter.ToDiagnosticString(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void WriteTo(pb::CodedOutputStream output) {
      output.WriteRawMessage(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    void pb::IBufferMessage.InternalWriteTo(ref pb::WriteContext output) {
      if (ClusterId.Length != 0) {
        output.WriteRawTag(10);
        output.WriteString(ClusterId);
      }
      if (ClientId.Length != 0) {
        output.WriteRawTag(18);
        output.WriteString(ClientId);
      }
      if (Setup != global::SeamlessKVM.Common.Proto.SetupType.Invalid) {
        output.WriteRawTag(24);
        output.WriteEnum((int) Setup);
      }
      if (MonitorId.Length != 0) {
        output.WriteRawTag(34);
        output.WriteString(MonitorId);
      }
      if (_unknownFields != null) {
        _unknownFields.WriteTo(ref output);
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public int CalculateSize() {
      int size = 0;
      if (ClusterId.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(ClusterId);
      }
      if (ClientId.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(ClientId);
      }
      if (Setup != global::SeamlessKVM.Common.Proto.SetupType.Invalid) {
        size += 1 + pb::CodedOutputStream.ComputeEnumSize((int) Setup);
      }
      if (MonitorId.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(MonitorId);
      }
      if (_unknownFields != null) {
        size += _unknownFields.CalculateSize();
      }
      return size;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void MergeFrom(CommandStartDirect other) {
      if (other == null) {
        return;
      }
      if (other.ClusterId.Length != 0) {
        ClusterId = other.ClusterId;
      }
      if (other.ClientId.Length != 0) {
        ClientId = other.ClientId;
      }
      if (other.Setup != global::SeamlessKVM.Common.Proto.SetupType.Invalid) {
        Setup = other.Setup;
      }
      if (other.MonitorId.Length != 0) {
        MonitorId = other.MonitorId;
      }
      _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void MergeFrom(pb::CodedInputStream input) {
      input.ReadRawMessage(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    void pb::IBufferMessage.InternalMergeFrom(ref pb::ParseContext input) {
      uint tag;
      while ((tag = input.ReadTag()) != 0) {
        switch(tag) {
          default:
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
            break;
          case 10: {
            ClusterId = input.ReadString();
            break;
          }
          case 18: {
            ClientId = input.ReadString();
            break;
          }
          case 24: {
            Setup = (global::SeamlessKVM.Common.Proto.SetupType) input.ReadEnum();
            break;
          }
          case 34: {
            MonitorId = input.ReadString();
            break;
          }
        }
      }
    }

  }

  public sealed partial class CommandSetActive : pb::IMessage<CommandSetActive>
      , pb::IBufferMessage
  {
    private static readonly pb::MessageParser<CommandSetActive> _parser = new pb::MessageParser<CommandSetActive>(() => new CommandSetActive());
    private pb::UnknownFieldSet _unknownFields;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static pb::MessageParser<CommandSetActive> Parser { get { return _parser; } }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static pbr::MessageDescriptor Descriptor {
      get { return global::SeamlessKVM.Common.Proto.ClusterApiReflection.Descriptor.MessageTypes[15]; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public CommandSetActive() {
      OnConstruction();
    }

    partial void OnConstruction();

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public CommandSetActive(CommandSetActive other) : this() {
      clusterId_ = other.clusterId_;
      fromClientId_ = other.fromClientId_;
      toClientId_ = other.toClientId_;
      reason_ = other.reason_;
      startPercentX_ = other.startPercentX_;
      startPercentY_ = other.startPercentY_;
      term_ = other.term_;
      _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public CommandSetActive Clone() {
      return new CommandSetActive(this);
    }

    /// <summary>Field number for the "cluster_id" field.</summary>
    public const int ClusterIdFieldNumber = 1;
    private string clusterId_ = "";
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public string ClusterId {
      get { return clusterId_; }
      set {
        clusterId_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    /// <summary>Field number for the "from_client_id" field.</summary>
    public const int FromClientIdFieldNumber = 2;
    private string fromClientId_ = "";
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public string FromClientId {
      get { return fromClientId_; }
      set {
        fromClientId_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    /// <summary>Field number for the "to_client_id" field.</summary>
    public const int ToClientIdFieldNumber = 3;
    private string toClientId_ = "";
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public string ToClientId {
      get { return toClientId_; }
      set {
        toClientId_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    /// <summary>Field number for the "reason" field.</summary>
    public const int ReasonFieldNumber = 4;
    private global::SeamlessKVM.Common.Proto.CommandSetActive.Types.ActiveReason reason_ = global::SeamlessKVM.Common.Proto.CommandSetActive.Types.ActiveReason.Invalid;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::SeamlessKVM.Common.Proto.CommandSetActive.Types.ActiveReason Reason {
      get { return reason_; }
      set {
        reason_ = value;
      }
    }

    /// <summary>Field number for the "start_percent_x" field.</summary>
    public const int StartPercentXFieldNumber = 5;
    private float startPercentX_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public float StartPercentX {
      get { return startPercentX_; }
      set {
        startPercentX_ = value;
      }
    }

    /// <summary>Field number for the "start_percent_y" field.</summary>
    public const int StartPercentYFieldNumber = 6;
    private float startPercentY_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public float StartPercentY {
      get { return startPercentY_; }
      set {
        startPercentY_ = value;
      }
    }

    /// <summary>Field number for the "term" field.</summary>
    public const int TermFieldNumber = 7;
    private ulong term_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public ulong Term {
      get { return term_; }
      set {
        term_ = value;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override bool Equals(object other) {
      return Equals(other as CommandSetActive);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public bool Equals(CommandSetActive other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      if (ClusterId != other.ClusterId) return false;
      if (FromClientId != other.FromClientId) return false;
      if (ToClientId != other.ToClientId) return false;
      if (Reason != other.Reason) return false;
      if (!pbc::ProtobufEqualityComparers.BitwiseSingleEqualityComparer.Equals(StartPercentX, other.StartPercentX)) return false;
      if (!pbc::ProtobufEqualityComparers.BitwiseSingleEqualityComparer.Equals(StartPercentY, other.StartPercentY)) return false;
      if (Term != other.Term) return false;
      return Equals(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override int GetHashCode() {
      int hash = 1;
      if (ClusterId.Length != 0) hash ^= ClusterId.GetHashCode();
      if (FromClientId.Length != 0) hash ^= FromClientId.GetHashCode();
      if (ToClientId.Length != 0) hash ^= ToClientId.GetHashCode();
      if (Reason != global::SeamlessKVM.Common.Proto.CommandSetActive.Types.ActiveReason.Invalid) hash ^= Reason.GetHashCode();
      if (StartPercentX != 0F) hash ^= pbc::ProtobufEqualityComparers.BitwiseSingleEqualityComparer.GetHashCode(StartPercentX);
      if (StartPercentY != 0F) hash ^= pbc::ProtobufEqualityComparers.BitwiseSingleEqualityComparer.GetHashCode(StartPercentY);
      if (Term != 0UL) hash ^= Term.GetHashCode();
      if (_unknownFields != null) {
        hash ^= _unknownFields.GetHashCode();
      }
      return hash;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override string ToString() {
      return pb::JsonFormatter.ToDiagnosticString(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void WriteTo(pb::CodedOutputStream output) {
      output.WriteRawMessage(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    void pb::IBufferMessage.InternalWriteTo(ref pb::WriteContext output) {
      if (ClusterId.Length != 0) {
        output.WriteRawTag(10);
        output.WriteString(ClusterId);
      }
      if (FromClientId.Length != 0) {
        output.WriteRawTag(18);
        output.WriteString(FromClientId);
      }
      if (ToClientId.Length != 0) {
        output.WriteRawTag(26);
        output.WriteString(ToClientId);
      }
      if (Reason != global::SeamlessKVM.Common.Proto.CommandSetActive.Types.ActiveReason.Invalid) {
        output.WriteRawTag(32);
        output.WriteEnum((int) Reason);
      }
      if (StartPercentX != 0F) {
        output.WriteRawTag(45);
        output.WriteFloat(StartPercentX);
      }
      if (StartPercentY != 0F) {
        output.WriteRawTag(53);
        output.WriteFloat(StartPercentY);
      }
      if (Term != 0UL) {
        output.WriteRawTag(56);
        output.WriteUInt64(Term);
      }
      if (_unknownFields != null) {
        _unknownFields.WriteTo(ref output);
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public int CalculateSize() {
      int size = 0;
      if (ClusterId.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(ClusterId);
      }
      if (FromClientId.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(FromClientId);
      }
      if (ToClientId.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(ToClientId);
      }
      if (Reason != global::SeamlessKVM.Common.Proto.CommandSetActive.Types.ActiveReason.Invalid) {
        size += 1 + pb::CodedOutputStream.ComputeEnumSize((int) Reason);
      }
      if (StartPercentX != 0F) {
        size += 1 + 4;
      }
      if (StartPercentY != 0F) {
        size += 1 + 4;
      }
      if (Term != 0UL) {
        size += 1 + pb::CodedOutputStream.ComputeUInt64Size(Term);
      }
      if (_unknownFields != null) {
        size += _unknownFields.CalculateSize();
      }
      return size;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void MergeFrom(CommandSetActive other) {
      if (other == null) {
        return;
      }
      if (other.ClusterId.Length != 0) {
        ClusterId = other.ClusterId;
      }
      if (other.FromClientId.Length != 0) {
        FromClientId = other.FromClientId;
      }
      if (other.ToClientId.Length != 0) {
        ToClientId = other.ToClientId;
      }
      if (other.Reason != global::SeamlessKVM.Common.Proto.CommandSetActive.Types.ActiveReason.Invalid) {
        Reason = other.Reason;
      }
      if (other.StartPercentX != 0F) {
        StartPercentX = other.StartPercentX;
      }
      if (other.StartPercentY != 0F) {
        StartPercentY = other.StartPercentY;
      }
      if (other.Term != 0UL) {
        Term = other.Term;
      }
      _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void MergeFrom(pb::CodedInputStream input) {
      input.ReadRawMessage(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    void pb::IBufferMessage.InternalMergeFrom(ref pb::ParseContext input) {
      uint tag;
      while ((tag = input.ReadTag()) != 0) {
        switch(tag) {
          default:
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
            break;
          case 10: {
            ClusterId = input.ReadString();
            break;
          }
          case 18: {
            FromClientId = input.ReadString();
            break;
          }
          case 26: {
            ToClientId = input.ReadString();
            break;
          }
          case 32: {
            Reason = (global::SeamlessKVM.Common.Proto.CommandSetActive.Types.ActiveReason) input.ReadEnum();
            break;
          }
          case 45: {
            StartPercentX = input.ReadFloat();
            break;
          }
          case 53: {
            StartPercentY = input.ReadFloat();
            break;
          }
          case 56: {
            Term = input.ReadUInt64();
            break;
          }
        }
      }
    }

    #region Nested types
    /// <summary>Container for nested types declared in the CommandSetActive message type.</summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static partial class Types {
      public enum ActiveReason {
        [pbr::OriginalName("INVALID")] Invalid = 0,
        [pbr::OriginalName("HOTKEY")] Hotkey = 1,
        [pbr::OriginalName("DISCONNECT")] Disconnect = 2,
        [pbr::OriginalName("MOUSE_CROSSING")] MouseCrossing = 3,
        [pbr::OriginalName("JOIN_REQUEST")] JoinRequest = 4,
        [pbr::OriginalName("CHANGE_SOURCE")] ChangeSource = 5,
      }

    }
    #endregion

  }

  public sealed partial class CommandGetMonitorWindow : pb::IMessage<CommandGetMonitorWindow>
      , pb::IBufferMessage
  {
    private static readonly pb::MessageParser<CommandGetMonitorWindow> _parser = new pb::MessageParser<CommandGetMonitorWindow>(() => new CommandGetMonitorWindow());
    private pb::UnknownFieldSet _unknownFields;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static pb::MessageParser<CommandGetMonitorWindow> Parser { get { return _parser; } }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static pbr::MessageDescriptor Descriptor {
      get { return global::SeamlessKVM.Common.Proto.ClusterApiReflection.Descriptor.MessageTypes[16]; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public CommandGetMonitorWindow() {
      OnConstruction();
    }

    partial void OnConstruction();

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public CommandGetMonitorWindow(CommandGetMonitorWindow other) : this() {
      clusterId_ = other.clusterId_;
      _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public CommandGetMonitorWindow Clone() {
      return new CommandGetMonitorWindow(this);
    }

    /// <summary>Field number for the "cluster_id" field.</summary>
    public const int ClusterIdFieldNumber = 1;
    private string clusterId_ = "";
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public string ClusterId {
      get { return clusterId_; }
      set {
        clusterId_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override bool Equals(object other) {
      return Equals(other as CommandGetMonitorWindow);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public bool Equals(CommandGetMonitorWindow other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      if (ClusterId != other.ClusterId) return false;
      return Equals(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override int GetHashCode() {
      int hash = 1;
      if (ClusterId.Length != 0) hash ^= ClusterId.GetHashCode();
      if (_unknownFields != null) {
        hash ^= _unknownFields.GetHashCode();
      }
      return hash;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override string ToString() {
      return pb::JsonFormatter.ToDiagnosticString(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void WriteTo(pb::CodedOutputStream output) {
      output.WriteRawMessage(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    void pb::IBufferMessage.InternalWriteTo(ref pb::WriteContext output) {
      if (ClusterId.Length != 0) {
        output.WriteRawTag(10);
        output.WriteString(ClusterId);
      }
      if (_unknownFields != null) {
        _unknownFields.WriteTo(ref output);
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public int CalculateSize() {
      int size = 0;
      if (ClusterId.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(ClusterId);
      }
      if (_unknownFields != null) {
        size += _unknownFields.CalculateSize();
      }
      return size;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void MergeFrom(CommandGetMonitorWindow other) {
      if (other == null) {
        return;
      }
      if (other.ClusterId.Length != 0) {
        ClusterId = other.ClusterId;
      }
      _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void MergeFrom(pb::CodedInputStream input) {
      input.ReadRawMessage(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    void pb::IBufferMessage.InternalMergeFrom(ref pb::ParseContext input) {
      uint tag;
      while ((tag = input.ReadTag()) != 0) {
        switch(tag) {
          default:
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
            break;
          case 10: {
            ClusterId = input.ReadString();
            break;
          }
        }
      }
    }

  }

  public sealed partial class CommandGetMonitorWindowResponse : pb::IMessage<CommandGetMonitorWindowResponse>
      , pb::IBufferMessage
  {
    private static readonly pb::MessageParser<CommandGetMonitorWindowResponse> _parser = new pb::MessageParser<CommandGetMonitorWindowResponse>(() => new CommandGetMonitorWindowResponse());
    private pb::UnknownFieldSet _unknownFields;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static pb::MessageParser<CommandGetMonitorWindowResponse> Parser { get { return _parser; } }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static pbr::MessageDescriptor Descriptor {
      get { return global::SeamlessKVM.Common.Proto.ClusterApiReflection.Descriptor.MessageTypes[17]; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public CommandGetMonitorWindowResponse() {
      OnConstruction();
    }

    partial void OnConstruction();

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public CommandGetMonitorWindowResponse(CommandGetMonitorWindowResponse other) : this() {
      clusterId_ = other.clusterId_;
      clientId_ = other.clientId_;
      positions_ = other.positions_.Clone();
      _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public CommandGetMonitorWindowResponse Clone() {
      return new CommandGetMonitorWindowResponse(this);
    }

    /// <summary>Field number for the "cluster_id" field.</summary>
    public const int ClusterIdFieldNumber = 1;
    private string clusterId_ = "";
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public string ClusterId {
      get { return clusterId_; }
      set {
        clusterId_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    /// <summary>Field number for the "client_id" field.</summary>
    public const int ClientIdFieldNumber = 2;
    private string clientId_ = "";
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public string ClientId {
      get { return clientId_; }
      set {
        clientId_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    /// <summary>Field number for the "positions" field.</summary>
    public const int PositionsFieldNumber = 4;
    private static readonly pb::FieldCodec<int> _repeated_positions_codec
        = pb::FieldCodec.ForInt32(34);
    private readonly pbc::RepeatedField<int> positions_ = new pbc::RepeatedField<int>();
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public pbc::RepeatedField<int> Positions {
      get { return positions_; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override bool Equals(object other) {
      return Equals(other as CommandGetMonitorWindowResponse);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public bool Equals(CommandGetMonitorWindowResponse other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      if (ClusterId != other.ClusterId) return false;
      if (ClientId != other.ClientId) return false;
      if(!positions_.Equals(other.positions_)) return false;
      return Equals(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override int GetHashCode() {
      int hash = 1;
      if (ClusterId.Length != 0) hash ^= ClusterId.GetHashCode();
      if (ClientId.Length != 0) hash ^= ClientId.GetHashCode();
      hash ^= positions_.GetHashCode();
      if (_unknownFields != null) {
        hash ^= _unknownFields.GetHashCode();
      }
      return hash;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override string ToString() {
      return pb::JsonFormatter.ToDiagnosticString(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void WriteTo(pb::CodedOutputStream output) {
      output.WriteRawMessage(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    void pb::IBufferMessage.InternalWriteTo(ref pb::WriteContext output) {
      if (ClusterId.Length != 0) {
        output.WriteRawTag(10);
        output.WriteString(ClusterId);
      }
      if (ClientId.Length != 0) {
        output.WriteRawTag(18);
        output.WriteString(ClientId);
      }
      positions_.WriteTo(ref output, _repeated_positions_codec);
      if (_unknownFields != null) {
        _unknownFields.WriteTo(ref output);
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public int CalculateSize() {
      int size = 0;
      if (ClusterId.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(ClusterId);
      }
      if (ClientId.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(ClientId);
      }
      size += positions_.CalculateSize(_repeated_positions_codec);
      if (_unknownFields != null) {
        size += _unknownFields.CalculateSize();
      }
      return size;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void MergeFrom(CommandGetMonitorWindowResponse other) {
      if (other == null) {
        return;
      }
      if (other.ClusterId.Length != 0) {
        ClusterId = other.ClusterId;
      }
      if (other.ClientId.Length != 0) {
        ClientId = other.ClientId;
      }
      positions_.Add(other.positions_);
      _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void MergeFrom(pb::CodedInputStream input) {
      input.ReadRawMessage(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    void pb::IBufferMessage.InternalMergeFrom(ref pb::ParseContext input) {
      uint tag;
      while ((tag = input.ReadTag()) != 0) {
        switch(tag) {
          default:
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
            break;
          case 10: {
            ClusterId = input.ReadString();
            break;
          }
          case 18: {
            ClientId = input.ReadString();
            break;
          }
          case 34:
          case 32: {
            positions_.AddEntriesFrom(ref input, _repeated_positions_codec);
            break;
          }
        }
      }
    }

  }

  public sealed partial class CommandUpdatePbpPositions : pb::IMessage<CommandUpdatePbpPositions>
      , pb::IBufferMessage
  {
    private static readonly pb::MessageParser<CommandUpdatePbpPositions> _parser = new pb::MessageParser<CommandUpdatePbpPositions>(() => new CommandUpdatePbpPositions());
    private pb::UnknownFieldSet _unknownFields;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static pb::MessageParser<CommandUpdatePbpPositions> Parser { get { return _parser; } }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static pbr::MessageDescriptor Descriptor {
      get { return global::SeamlessKVM.Common.Proto.ClusterApiReflection.Descriptor.MessageTypes[18]; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public CommandUpdatePbpPositions() {
      OnConstruction();
    }

    partial void OnConstruction();

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public CommandUpdatePbpPositions(CommandUpdatePbpPositions other) : this() {
      clusterId_ = other.clusterId_;
      inputSources_ = other.inputSources_.Clone();
      _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public CommandUpdatePbpPositions Clone() {
      return new CommandUpdatePbpPositions(this);
    }

    /// <summary>Field number for the "cluster_id" field.</summary>
    public const int ClusterIdFieldNumber = 1;
    private string clusterId_ = "";
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public string ClusterId {
      get { return clusterId_; }
      set {
        clusterId_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    /// <summary>Field number for the "input_sources" field.</summary>
    public const int InputSourcesFieldNumber = 2;
    private static readonly pb::FieldCodec<int> _repeated_inputSources_codec
        = pb::FieldCodec.ForInt32(18);
    private readonly pbc::RepeatedField<int> inputSources_ = new pbc::RepeatedField<int>();
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public pbc::RepeatedField<int> InputSources {
      get { return inputSources_; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override bool Equals(object other) {
      return Equals(other as CommandUpdatePbpPositions);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public bool Equals(CommandUpdatePbpPositions other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      if (ClusterId != other.ClusterId) return false;
      if(!inputSources_.Equals(other.inputSources_)) return false;
      return Equals(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override int GetHashCode() {
      int hash = 1;
      if (ClusterId.Length != 0) hash ^= ClusterId.GetHashCode();
      hash ^= inputSources_.GetHashCode();
      if (_unknownFields != null) {
        hash ^= _unknownFields.GetHashCode();
      }
      return hash;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override string ToString() {
      return pb::JsonFormatter.ToDiagnosticString(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void WriteTo(pb::CodedOutputStream output) {
      output.WriteRawMessage(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    void pb::IBufferMessage.InternalWriteTo(ref pb::WriteContext output) {
      if (ClusterId.Length != 0) {
        output.WriteRawTag(10);
        output.WriteString(ClusterId);
      }
      inputSources_.WriteTo(ref output, _repeated_inputSources_codec);
      if (_unknownFields != null) {
        _unknownFields.WriteTo(ref output);
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public int CalculateSize() {
      int size = 0;
      if (ClusterId.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(ClusterId);
      }
      size += inputSources_.CalculateSize(_repeated_inputSources_codec);
      if (_unknownFields != null) {
        size += _unknownFields.CalculateSize();
      }
      return size;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void MergeFrom(CommandUpdatePbpPositions other) {
      if (other == null) {
        return;
      }
      if (other.ClusterId.Length != 0) {
        ClusterId = other.ClusterId;
      }
      inputSources_.Add(other.inputSources_);
      _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void MergeFrom(pb::CodedInputStream input) {
      input.ReadRawMessage(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    void pb::IBufferMessage.InternalMergeFrom(ref pb::ParseContext input) {
      uint tag;
      while ((tag = input.ReadTag()) != 0) {
        switch(tag) {
          default:
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
            break;
          case 10: {
            ClusterId = input.ReadString();
            break;
          }
          case 18:
          case 16: {
            inputSources_.AddEntriesFrom(ref input, _repeated_inputSources_codec);
            break;
          }
        }
      }
    }

  }

  public sealed partial class CommandUpdatePbpMode : pb::IMessage<CommandUpdatePbpMode>
      , pb::IBufferMessage
  {
    private static readonly pb::MessageParser<CommandUpdatePbpMode> _parser = new pb::MessageParser<CommandUpdatePbpMode>(() => new CommandUpdatePbpMode());
    private pb::UnknownFieldSet _unknownFields;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static pb::MessageParser<CommandUpdatePbpMode> Parser { get { return _parser; } }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static pbr::MessageDescriptor Descriptor {
      get { return global::SeamlessKVM.Common.Proto.ClusterApiReflection.Descriptor.MessageTypes[19]; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public CommandUpdatePbpMode() {
      OnConstruction();
    }

    partial void OnConstruction();

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public CommandUpdatePbpMode(CommandUpdatePbpMode other) : this() {
      clusterId_ = other.clusterId_;
      pbpMode_ = other.pbpMode_;
      _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public CommandUpdatePbpMode Clone() {
      return new CommandUpdatePbpMode(this);
    }

    /// <summary>Field number for the "cluster_id" field.</summary>
    public const int ClusterIdFieldNumber = 1;
    private string clusterId_ = "";
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public string ClusterId {
      get { return clusterId_; }
      set {
        clusterId_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    /// <summary>Field number for the "pbp_mode" field.</summary>
    public const int PbpModeFieldNumber = 2;
    private int pbpMode_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public int PbpMode {
      get { return pbpMode_; }
      set {
        pbpMode_ = value;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override bool Equals(object other) {
      return Equals(other as CommandUpdatePbpMode);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public bool Equals(CommandUpdatePbpMode other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      if (ClusterId != other.ClusterId) return false;
      if (PbpMode != other.PbpMode) return false;
      return Equals(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override int GetHashCode() {
      int hash = 1;
      if (ClusterId.Length != 0) hash ^= ClusterId.GetHashCode();
      if (PbpMode != 0) hash ^= PbpMode.GetHashCode();
      if (_unknownFields != null) {
        hash ^= _unknownFields.GetHashCode();
      }
      return hash;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override string ToString() {
      return pb::JsonFormatter.ToDiagnosticString(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void WriteTo(pb::CodedOutputStream output) {
      output.WriteRawMessage(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    void pb::IBufferMessage.InternalWriteTo(ref pb::WriteContext output) {
      if (ClusterId.Length != 0) {
        output.WriteRawTag(10);
        output.WriteString(ClusterId);
      }
      if (PbpMode != 0) {
        output.WriteRawTag(16);
        output.WriteInt32(PbpMode);
      }
      if (_unknownFields != null) {
        _unknownFields.WriteTo(ref output);
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public int CalculateSize() {
      int size = 0;
      if (ClusterId.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(ClusterId);
      }
      if (PbpMode != 0) {
        size += 1 + pb::CodedOutputStream.ComputeInt32Size(PbpMode);
      }
      if (_unknownFields != null) {
        size += _unknownFields.CalculateSize();
      }
      return size;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void MergeFrom(CommandUpdatePbpMode other) {
      if (other == null) {
        return;
      }
      if (other.ClusterId.Length != 0) {
        ClusterId = other.ClusterId;
      }
      if (other.PbpMode != 0) {
        PbpMode = other.PbpMode;
      }
      _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void MergeFrom(pb::CodedInputStream input) {
      input.ReadRawMessage(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    void pb::IBufferMessage.InternalMergeFrom(ref pb::ParseContext input) {
      uint tag;
      while ((tag = input.ReadTag()) != 0) {
        switch(tag) {
          default:
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
            break;
          case 10: {
            ClusterId = input.ReadString();
            break;
          }
          case 16: {
            PbpMode = input.ReadInt32();
            break;
          }
        }
      }
    }

  }

  public sealed partial class CommandAlive : pb::IMessage<CommandAlive>
      , pb::IBufferMessage
  {
    private static readonly pb::MessageParser<CommandAlive> _parser = new pb::MessageParser<CommandAlive>(() => new CommandAlive());
    private pb::UnknownFieldSet _unknownFields;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static pb::MessageParser<CommandAlive> Parser { get { return _parser; } }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static pbr::MessageDescriptor Descriptor {
      get { return global::SeamlessKVM.Common.Proto.ClusterApiReflection.Descriptor.MessageTypes[20]; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public CommandAlive() {
      OnConstruction();
    }

    partial void OnConstruction();

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public CommandAlive(CommandAlive other) : this() {
      _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public CommandAlive Clone() {
      return new CommandAlive(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override bool Equals(object other) {
      return Equals(other as CommandAlive);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public bool Equals(CommandAlive other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      return Equals(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override int GetHashCode() {
      int hash = 1;
      if (_unknownFields != null) {
        hash ^= _unknownFields.GetHashCode();
      }
      return hash;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override string ToString() {
      return pb::JsonFormatter.ToDiagnosticString(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void WriteTo(pb::CodedOutputStream output) {
      output.WriteRawMessage(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    void pb::IBufferMessage.InternalWriteTo(ref pb::WriteContext output) {
      if (_unknownFields != null) {
        _unknownFields.WriteTo(ref output);
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public int CalculateSize() {
      int size = 0;
      if (_unknownFields != null) {
        size += _unknownFields.CalculateSize();
      }
      return size;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void MergeFrom(CommandAlive other) {
      if (other == null) {
        return;
      }
      _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void MergeFrom(pb::CodedInputStream input) {
      input.ReadRawMessage(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    void pb::IBufferMessage.InternalMergeFrom(ref pb::ParseContext input) {
      uint tag;
      while ((tag = input.ReadTag()) != 0) {
        switch(tag) {
          default:
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
            break;
        }
      }
    }

  }

  public sealed partial class CommandNotifyUnreachable : pb::IMessage<CommandNotifyUnreachable>
      , pb::IBufferMessage
  {
    private static readonly pb::MessageParser<CommandNotifyUnreachable> _parser = new pb::MessageParser<CommandNotifyUnreachable>(() => new CommandNotifyUnreachable());
    private pb::UnknownFieldSet _unknownFields;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static pb::MessageParser<CommandNotifyUnreachable> Parser { get { return _parser; } }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static pbr::MessageDescriptor Descriptor {
      get { return global::SeamlessKVM.Common.Proto.ClusterApiReflection.Descriptor.MessageTypes[21]; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public CommandNotifyUnreachable() {
      OnConstruction();
    }

    partial void OnConstruction();

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public CommandNotifyUnreachable(CommandNotifyUnreachable other) : this() {
      clusterId_ = other.clusterId_;
      unreachableClientId_ = other.unreachableClientId_;
      _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public CommandNotifyUnreachable Clone() {
      return new CommandNotifyUnreachable(this);
    }

    /// <summary>Field number for the "cluster_id" field.</summary>
    public const int ClusterIdFieldNumber = 1;
    private string clusterId_ = "";
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public string ClusterId {
      get { return clusterId_; }
      set {
        clusterId_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    /// <summary>Field number for the "unreachable_client_id" field.</summary>
    public const int UnreachableClientIdFieldNumber = 2;
    private string unreachableClientId_ = "";
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public string UnreachableClientId {
      get { return unreachableClientId_; }
      set {
        unreachableClientId_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override bool Equals(object other) {
      return Equals(other as CommandNotifyUnreachable);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public bool Equals(CommandNotifyUnreachable other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      if (ClusterId != other.ClusterId) return false;
      if (UnreachableClientId != other.UnreachableClientId) return false;
      return Equals(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override int GetHashCode() {
      int hash = 1;
      if (ClusterId.Length != 0) hash ^= ClusterId.GetHashCode();
      if (UnreachableClientId.Length != 0) hash ^= UnreachableClientId.GetHashCode();
      if (_unknownFields != null) {
        hash ^= _unknownFields.GetHashCode();
      }
      return hash;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override string ToString() {
      return pb::JsonFormatter.ToDiagnosticString(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void WriteTo(pb::CodedOutputStream output) {
      output.WriteRawMessage(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    void pb::IBufferMessage.InternalWriteTo(ref pb::WriteContext output) {
      if (ClusterId.Length != 0) {
        output.WriteRawTag(10);
        output.WriteString(ClusterId);
      }
      if (UnreachableClientId.Length != 0) {
        output.WriteRawTag(18);
        output.WriteString(UnreachableClientId);
      }
      if (_unknownFields != null) {
        _unknownFields.WriteTo(ref output);
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public int CalculateSize() {
      int size = 0;
      if (ClusterId.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(ClusterId);
      }
      if (UnreachableClientId.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(UnreachableClientId);
      }
      if (_unknownFields != null) {
        size += _unknownFields.CalculateSize();
      }
      return size;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void MergeFrom(CommandNotifyUnreachable other) {
      if (other == null) {
        return;
      }
      if (other.ClusterId.Length != 0) {
        ClusterId = other.ClusterId;
      }
      if (other.UnreachableClientId.Length != 0) {
        UnreachableClientId = other.UnreachableClientId;
      }
      _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void MergeFrom(pb::CodedInputStream input) {
      input.ReadRawMessage(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    void pb::IBufferMessage.InternalMergeFrom(ref pb::ParseContext input) {
      uint tag;
      while ((tag = input.ReadTag()) != 0) {
        switch(tag) {
          default:
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
            break;
          case 10: {
            ClusterId = input.ReadString();
            break;
          }
          case 18: {
            UnreachableClientId = input.ReadString();
            break;
          }
        }
      }
    }

  }

  public sealed partial class CommandDisconnect : pb::IMessage<CommandDisconnect>
      , pb::IBufferMessage
  {
    private static readonly pb::MessageParser<CommandDisconnect> _parser = new pb::MessageParser<CommandDisconnect>(() => new CommandDisconnect());
    private pb::UnknownFieldSet _unknownFields;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static pb::MessageParser<CommandDisconnect> Parser { get { return _parser; } }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static pbr::MessageDescriptor Descriptor {
      get { return global::SeamlessKVM.Common.Proto.ClusterApiReflection.Descriptor.MessageTypes[22]; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public CommandDisconnect() {
      OnConstruction();
    }

    partial void OnConstruction();

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public CommandDisconnect(CommandDisconnect other) : this() {
      clusterId_ = other.clusterId_;
      disconnectClientId_ = other.disconnectClientId_;
      reason_ = other.reason_;
      sourceClientId_ = other.sourceClientId_;
      _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public CommandDisconnect Clone() {
      return new CommandDisconnect(this);
    }

    /// <summary>Field number for the "cluster_id" field.</summary>
    public const int ClusterIdFieldNumber = 1;
    private string clusterId_ = "";
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public string ClusterId {
      get { return clusterId_; }
      set {
        clusterId_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    /// <summary>Field number for the "disconnect_client_id" field.</summary>
    public const int DisconnectClientIdFieldNumber = 2;
    private string disconnectClientId_ = "";
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public string DisconnectClientId {
      get { return disconnectClientId_; }
      set {
        disconnectClientId_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    /// <summary>Field number for the "reason" field.</summary>
    public const int ReasonFieldNumber = 3;
    private global::SeamlessKVM.Common.Proto.CommandDisconnect.Types.DisconnectReason reason_ = global::SeamlessKVM.Common.Proto.CommandDisconnect.Types.DisconnectReason.Invalid;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::SeamlessKVM.Common.Proto.CommandDisconnect.Types.DisconnectReason Reason {
      get { return reason_; }
      set {
        reason_ = value;
      }
    }

    /// <summary>Field number for the "source_client_id" field.</summary>
    public const int SourceClientIdFieldNumber = 4;
    private string sourceClientId_ = "";
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public string SourceClientId {
      get { return sourceClientId_; }
      set {
        sourceClientId_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override bool Equals(object other) {
      return Equals(other as CommandDisconnect);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public bool Equals(CommandDisconnect other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      if (ClusterId != other.ClusterId) return false;
      if (DisconnectClientId != other.DisconnectClientId) return false;
      if (Reason != other.Reason) return false;
      if (SourceClientId != other.SourceClientId) return false;
      return Equals(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override int GetHashCode() {
      int hash = 1;
      if (ClusterId.Length != 0) hash ^= ClusterId.GetHashCode();
      if (DisconnectClientId.Length != 0) hash ^= DisconnectClientId.GetHashCode();
      if (Reason != global::SeamlessKVM.Common.Proto.CommandDisconnect.Types.DisconnectReason.Invalid) hash ^= Reason.GetHashCode();
      if (SourceClientId.Length != 0) hash ^= SourceClientId.GetHashCode();
      if (_unknownFields != null) {
        hash ^= _unknownFields.GetHashCode();
      }
      return hash;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override string ToString() {
      return pb::JsonFormatter.ToDiagnosticString(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void WriteTo(pb::CodedOutputStream output) {
      output.WriteRawMessage(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    void pb::IBufferMessage.InternalWriteTo(ref pb::WriteContext output) {
      if (ClusterId.Length != 0) {
        output.WriteRawTag(10);
        output.WriteString(ClusterId);
      }
      if (DisconnectClientId.Length != 0) {
        output.WriteRawTag(18);
        output.WriteString(DisconnectClientId);
      }
      if (Reason != global::SeamlessKVM.Common.Proto.CommandDisconnect.Types.DisconnectReason.Invalid) {
        output.WriteRawTag(24);
        output.WriteEnum((int) Reason);
      }
      if (SourceClientId.Length != 0) {
        output.WriteRawTag(34);
        output.WriteString(SourceClientId);
      }
      if (_unknownFields != null) {
        _unknownFields.WriteTo(ref output);
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public int CalculateSize() {
      int size = 0;
      if (ClusterId.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(ClusterId);
      }
      if (DisconnectClientId.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(DisconnectClientId);
      }
      if (Reason != global::SeamlessKVM.Common.Proto.CommandDisconnect.Types.DisconnectReason.Invalid) {
        size += 1 + pb::CodedOutputStream.ComputeEnumSize((int) Reason);
      }
      if (SourceClientId.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(SourceClientId);
      }
      if (_unknownFields != null) {
        size += _unknownFields.CalculateSize();
      }
      return size;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void MergeFrom(CommandDisconnect other) {
      if (other == null) {
        return;
      }
      if (other.ClusterId.Length != 0) {
        ClusterId = other.ClusterId;
      }
      if (other.DisconnectClientId.Length != 0) {
        DisconnectClientId = other.DisconnectClientId;
      }
      if (other.Reason != global::SeamlessKVM.Common.Proto.CommandDisconnect.Types.DisconnectReason.Invalid) {
        Reason = other.Reason;
      }
      if (other.SourceClientId.Length != 0) {
        SourceClientId = other.SourceClientId;
      }
      _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void MergeFrom(pb::CodedInputStream input) {
      input.ReadRawMessage(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    void pb::IBufferMessage.InternalMergeFrom(ref pb::ParseContext input) {
      uint tag;
      while ((tag = input.ReadTag()) != 0) {
        switch(tag) {
          default:
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
            break;
          case 10: {
            ClusterId = input.ReadString();
            break;
          }
          case 18: {
            DisconnectClientId = input.ReadString();
            break;
          }
          case 24: {
            Reason = (global::SeamlessKVM.Common.Proto.CommandDisconnect.Types.DisconnectReason) input.ReadEnum();
            break;
          }
          case 34: {
            SourceClientId = input.ReadString();
            break;
          }
        }
      }
    }

    #region Nested types
    /// <summary>Container for nested types declared in the CommandDisconnect message type.</summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static partial class Types {
      public enum DisconnectReason {
        [pbr::OriginalName("INVALID")] Invalid = 0,
        [pbr::OriginalName("NETWORK_UNREACHABLE")] NetworkUnreachable = 1,
        [pbr::OriginalName("USER_REQUEST")] UserRequest = 2,
      }

    }
    #endregion

  }

  public sealed partial class CommandIdentify : pb::IMessage<CommandIdentify>
      , pb::IBufferMessage
  {
    private static readonly pb::MessageParser<CommandIdentify> _parser = new pb::MessageParser<CommandIdentify>(() => new CommandIdentify());
    private pb::UnknownFieldSet _unknownFields;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static pb::MessageParser<CommandIdentify> Parser { get { return _parser; } }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static pbr::MessageDescriptor Descriptor {
      get { return global::SeamlessKVM.Common.Proto.ClusterApiReflection.Descriptor.MessageTypes[23]; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public CommandIdentify() {
      OnConstruction();
    }

    partial void OnConstruction();

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public CommandIdentify(CommandIdentify other) : this() {
      _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public CommandIdentify Clone() {
      return new CommandIdentify(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override bool Equals(object other) {
      return Equals(other as CommandIdentify);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public bool Equals(CommandIdentify other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      return Equals(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override int GetHashCode() {
      int hash = 1;
      if (_unknownFields != null) {
        hash ^= _unknownFields.GetHashCode();
      }
      return hash;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override string ToString() {
      return pb::JsonFormatter.ToDiagnosticString(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void WriteTo(pb::CodedOutputStream output) {
      output.WriteRawMessage(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    void pb::IBufferMessage.InternalWriteTo(ref pb::WriteContext output) {
      if (_unknownFields != null) {
        _unknownFields.WriteTo(ref output);
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public int CalculateSize() {
      int size = 0;
      if (_unknownFields != null) {
        size += _unknownFields.CalculateSize();
      }
      return size;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void MergeFrom(CommandIdentify other) {
      if (other == null) {
        return;
      }
      _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void MergeFrom(pb::CodedInputStream input) {
      input.ReadRawMessage(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    void pb::IBufferMessage.InternalMergeFrom(ref pb::ParseContext input) {
      uint tag;
      while ((tag = input.ReadTag()) != 0) {
        switch(tag) {
          default:
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
            break;
        }
      }
    }

  }

  public sealed partial class CommandLeave : pb::IMessage<CommandLeave>
      , pb::IBufferMessage
  {
    private static readonly pb::MessageParser<CommandLeave> _parser = new pb::MessageParser<CommandLeave>(() => new CommandLeave());
    private pb::UnknownFieldSet _unknownFields;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static pb::MessageParser<CommandLeave> Parser { get { return _parser; } }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static pbr::MessageDescriptor Descriptor {
      get { return global::SeamlessKVM.Common.Proto.ClusterApiReflection.Descriptor.MessageTypes[24]; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public CommandLeave() {
      OnConstruction();
    }

    partial void OnConstruction();

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public CommandLeave(CommandLeave other) : this() {
      clusterId_ = other.clusterId_;
      leaveClientId_ = other.leaveClientId_;
      _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public CommandLeave Clone() {
      return new CommandLeave(this);
    }

    /// <summary>Field number for the "cluster_id" field.</summary>
    public const int ClusterIdFieldNumber = 1;
    private string clusterId_ = "";
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public string ClusterId {
      get { return clusterId_; }
      set {
        clusterId_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    /// <summary>Field number for the "leave_client_id" field.</summary>
    public const int LeaveClientIdFieldNumber = 2;
    private string leaveClientId_ = "";
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public string LeaveClientId {
      get { return leaveClientId_; }
      set {
        leaveClientId_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override bool Equals(object other) {
      return Equals(other as CommandLeave);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public bool Equals(CommandLeave other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      if (ClusterId != other.ClusterId) return false;
      if (LeaveClientId != other.LeaveClientId) return false;
      return Equals(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override int GetHashCode() {
      int hash = 1;
      if (ClusterId.Length != 0) hash ^= ClusterId.GetHashCode();
      if (LeaveClientId.Length != 0) hash ^= LeaveClientId.GetHashCode();
      if (_unknownFields != null) {
        hash ^= _unknownFields.GetHashCode();
      }
      return hash;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override string ToString() {
      return pb::JsonFormatter.ToDiagnosticString(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void WriteTo(pb::CodedOutputStream output) {
      output.WriteRawMessage(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    void pb::IBufferMessage.InternalWriteTo(ref pb::WriteContext output) {
      if (ClusterId.Length != 0) {
        output.WriteRawTag(10);
        output.WriteString(ClusterId);
      }
      if (LeaveClientId.Length != 0) {
        output.WriteRawTag(18);
        output.WriteString(LeaveClientId);
      }
      if (_unknownFields != null) {
        _unknownFields.WriteTo(ref output);
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public int CalculateSize() {
      int size = 0;
      if (ClusterId.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(ClusterId);
      }
      if (LeaveClientId.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(LeaveClientId);
      }
      if (_unknownFields != null) {
        size += _unknownFields.CalculateSize();
      }
      return size;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void MergeFrom(CommandLeave other) {
      if (other == null) {
        return;
      }
      if (other.ClusterId.Length != 0) {
        ClusterId = other.ClusterId;
      }
      if (other.LeaveClientId.Length != 0) {
        LeaveClientId = other.LeaveClientId;
      }
      _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void MergeFrom(pb::CodedInputStream input) {
      input.ReadRawMessage(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    void pb::IBufferMessage.InternalMergeFrom(ref pb::ParseContext input) {
      uint tag;
      while ((tag = input.ReadTag()) != 0) {
        switch(tag) {
          default:
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
            break;
          case 10: {
            ClusterId = input.ReadString();
            break;
          }
          case 18: {
            LeaveClientId = input.ReadString();
            break;
          }
        }
      }
    }

  }

  public sealed partial class CommandKeyboard : pb::IMessage<CommandKeyboard>
      , pb::IBufferMessage
  {
    private static readonly pb::MessageParser<CommandKeyboard> _parser = new pb::MessageParser<CommandKeyboard>(() => new CommandKeyboard());
    private pb::UnknownFieldSet _unknownFields;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static pb::MessageParser<CommandKeyboard> Parser { get { return _parser; } }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static pbr::MessageDescriptor Descriptor {
      get { return global::SeamlessKVM.Common.Proto.ClusterApiReflection.Descriptor.MessageTypes[25]; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public CommandKeyboard() {
      OnConstruction();
    }

    partial void OnConstruction();

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public CommandKeyboard(CommandKeyboard other) : this() {
      clusterId_ = other.clusterId_;
      type_ = other.type_;
      vkCode_ = other.vkCode_;
      _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public CommandKeyboard Clone() {
      return new CommandKeyboard(this);
    }

    /// <summary>Field number for the "cluster_id" field.</summary>
    public const int ClusterIdFieldNumber = 1;
    private string clusterId_ = "";
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public string ClusterId {
      get { return clusterId_; }
      set {
        clusterId_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    /// <summary>Field number for the "type" field.</summary>
    public const int TypeFieldNumber = 2;
    private global::SeamlessKVM.Common.Proto.CommandKeyboard.Types.SubType type_ = global::SeamlessKVM.Common.Proto.CommandKeyboard.Types.SubType.Invalid;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::SeamlessKVM.Common.Proto.CommandKeyboard.Types.SubType Type {
      get { return type_; }
      set {
        type_ = value;
      }
    }

    /// <summary>Field number for the "vkCode" field.</summary>
    public const int VkCodeFieldNumber = 3;
    private global::SeamlessKVM.Common.Proto.VirtualKey vkCode_ = global::SeamlessKVM.Common.Proto.VirtualKey.InvalidKey;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::SeamlessKVM.Common.Proto.VirtualKey VkCode {
      get { return vkCode_; }
      set {
        vkCode_ = value;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override bool Equals(object other) {
      return Equals(other as CommandKeyboard);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public bool Equals(CommandKeyboard other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      if (ClusterId != other.ClusterId) return false;
      if (Type != other.Type) return false;
      if (VkCode != other.VkCode) return false;
      return Equals(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override int GetHashCode() {
      int hash = 1;
      if (ClusterId.Length != 0) hash ^= ClusterId.GetHashCode();
      if (Type != global::SeamlessKVM.Common.Proto.CommandKeyboard.Types.SubType.Invalid) hash ^= Type.GetHashCode();
      if (VkCode != global::SeamlessKVM.Common.Proto.VirtualKey.InvalidKey) hash ^= VkCode.GetHashCode();
      if (_unknownFields != null) {
        hash ^= _unknownFields.GetHashCode();
      }
      return hash;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override string ToString() {
      return pb::JsonFormatter.ToDiagnosticString(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void WriteTo(pb::CodedOutputStream output) {
      output.WriteRawMessage(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    void pb::IBufferMessage.InternalWriteTo(ref pb::WriteContext output) {
      if (ClusterId.Length != 0) {
        output.WriteRawTag(10);
        output.WriteString(ClusterId);
      }
      if (Type != global::SeamlessKVM.Common.Proto.CommandKeyboard.Types.SubType.Invalid) {
        output.WriteRawTag(16);
        output.WriteEnum((int) Type);
      }
      if (VkCode != global::SeamlessKVM.Common.Proto.VirtualKey.InvalidKey) {
        output.WriteRawTag(24);
        output.WriteEnum((int) VkCode);
      }
      if (_unknownFields != null) {
        _unknownFields.WriteTo(ref output);
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public int CalculateSize() {
      int size = 0;
      if (ClusterId.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(ClusterId);
      }
      if (Type != global::SeamlessKVM.Common.Proto.CommandKeyboard.Types.SubType.Invalid) {
        size += 1 + pb::CodedOutputStream.ComputeEnumSize((int) Type);
      }
      if (VkCode != global::SeamlessKVM.Common.Proto.VirtualKey.InvalidKey) {
        size += 1 + pb::CodedOutputStream.ComputeEnumSize((int) VkCode);
      }
      if (_unknownFields != null) {
        size += _unknownFields.CalculateSize();
      }
      return size;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void MergeFrom(CommandKeyboard other) {
      if (other == null) {
        return;
      }
      if (other.ClusterId.Length != 0) {
        ClusterId = other.ClusterId;
      }
      if (other.Type != global::SeamlessKVM.Common.Proto.CommandKeyboard.Types.SubType.Invalid) {
        Type = other.Type;
      }
      if (other.VkCode != global::SeamlessKVM.Common.Proto.VirtualKey.InvalidKey) {
        VkCode = other.VkCode;
      }
      _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void MergeFrom(pb::CodedInputStream input) {
      input.ReadRawMessage(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    void pb::IBufferMessage.InternalMergeFrom(ref pb::ParseContext input) {
      uint tag;
      while ((tag = input.ReadTag()) != 0) {
        switch(tag) {
          default:
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
            break;
          case 10: {
            ClusterId = input.ReadString();
            break;
          }
          case 16: {
            Type = (global::SeamlessKVM.Common.Proto.CommandKeyboard.Types.SubType) input.ReadEnum();
            break;
          }
          case 24: {
            VkCode = (global::SeamlessKVM.Common.Proto.VirtualKey) input.ReadEnum();
            break;
          }
        }
      }
    }

    #region Nested types
    /// <summary>Container for nested types declared in the CommandKeyboard message type.</summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static partial class Types {
      public enum SubType {
        [pbr::OriginalName("INVALID")] Invalid = 0,
        [pbr::OriginalName("KEYDOWN")] Keydown = 1,
        [pbr::OriginalName("KEYUP")] Keyup = 2,
      }

    }
    #endregion

  }

  public sealed partial class CommandMouse : pb::IMessage<CommandMouse>
      , pb::IBufferMessage
  {
    private static readonly pb::MessageParser<CommandMouse> _parser = new pb::MessageParser<CommandMouse>(() => new CommandMouse());
    private pb::UnknownFieldSet _unknownFields;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static pb::MessageParser<CommandMouse> Parser { get { return _parser; } }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static pbr::MessageDescriptor Descriptor {
      get { return global::SeamlessKVM.Common.Proto.ClusterApiReflection.Descriptor.MessageTypes[26]; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public CommandMouse() {
      OnConstruction();
    }

    partial void OnConstruction();

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public CommandMouse(CommandMouse other) : this() {
      clusterId_ = other.clusterId_;
      type_ = other.type_;
      dx_ = other.dx_;
      dy_ = other.dy_;
      delta_ = other.delta_;
      _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public CommandMouse Clone() {
      return new CommandMouse(this);
    }

    /// <summary>Field number for the "cluster_id" field.</summary>
    public const int ClusterIdFieldNumber = 1;
    private string clusterId_ = "";
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public string ClusterId {
      get { return clusterId_; }
      set {
        clusterId_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    /// <summary>Field number for the "type" field.</summary>
    public const int TypeFieldNumber = 2;
    private global::SeamlessKVM.Common.Proto.CommandMouse.Types.SubType type_ = global::SeamlessKVM.Common.Proto.CommandMouse.Types.SubType.Invalid;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::SeamlessKVM.Common.Proto.CommandMouse.Types.SubType Type {
      get { return type_; }
      set {
        type_ = value;
      }
    }

    /// <summary>Field number for the "dx" field.</summary>
    public const int DxFieldNumber = 3;
    private int dx_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public int Dx {
      get { return dx_; }
      set {
        dx_ = value;
      }
    }

    /// <summary>Field number for the "dy" field.</summary>
    public const int DyFieldNumber = 4;
    private int dy_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public int Dy {
      get { return dy_; }
      set {
        dy_ = value;
      }
    }

    /// <summary>Field number for the "delta" field.</summary>
    public const int DeltaFieldNumber = 5;
    private int delta_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public int Delta {
      get { return delta_; }
      set {
        delta_ = value;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override bool Equals(object other) {
      return Equals(other as CommandMouse);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public bool Equals(CommandMouse other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      if (ClusterId != other.ClusterId) return false;
      if (Type != other.Type) return false;
      if (Dx != other.Dx) return false;
      if (Dy != other.Dy) return false;
      if (Delta != other.Delta) return false;
      return Equals(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override int GetHashCode() {
      int hash = 1;
      if (ClusterId.Length != 0) hash ^= ClusterId.GetHashCode();
      if (Type != global::SeamlessKVM.Common.Proto.CommandMouse.Types.SubType.Invalid) hash ^= Type.GetHashCode();
      if (Dx != 0) hash ^= Dx.GetHashCode();
      if (Dy != 0) hash ^= Dy.GetHashCode();
      if (Delta != 0) hash ^= Delta.GetHashCode();
      if (_unknownFields != null) {
        hash ^= _unknownFields.GetHashCode();
      }
      return hash;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override string ToString() {
      return pb::JsonFormatter.ToDiagnosticString(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void WriteTo(pb::CodedOutputStream output) {
      output.WriteRawMessage(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    void pb::IBufferMessage.InternalWriteTo(ref pb::WriteContext output) {
      if (ClusterId.Length != 0) {
        output.WriteRawTag(10);
        output.WriteString(ClusterId);
      }
      if (Type != global::SeamlessKVM.Common.Proto.CommandMouse.Types.SubType.Invalid) {
        output.WriteRawTag(16);
        output.WriteEnum((int) Type);
      }
      if (Dx != 0) {
        output.WriteRawTag(24);
        output.WriteInt32(Dx);
      }
      if (Dy != 0) {
        output.WriteRawTag(32);
        output.WriteInt32(Dy);
      }
      if (Delta != 0) {
        output.WriteRawTag(40);
        output.WriteInt32(Delta);
      }
      if (_unknownFields != null) {
        _unknownFields.WriteTo(ref output);
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public int CalculateSize() {
      int size = 0;
      if (ClusterId.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(ClusterId);
      }
      if (Type != global::SeamlessKVM.Common.Proto.CommandMouse.Types.SubType.Invalid) {
        size += 1 + pb::CodedOutputStream.ComputeEnumSize((int) Type);
      }
      if (Dx != 0) {
        size += 1 + pb::CodedOutputStream.ComputeInt32Size(Dx);
      }
      if (Dy != 0) {
        size += 1 + pb::CodedOutputStream.ComputeInt32Size(Dy);
      }
      if (Delta != 0) {
        size += 1 + pb::CodedOutputStream.ComputeInt32Size(Delta);
      }
      if (_unknownFields != null) {
        size += _unknownFields.CalculateSize();
      }
      return size;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void MergeFrom(CommandMouse other) {
      if (other == null) {
        return;
      }
      if (other.ClusterId.Length != 0) {
        ClusterId = other.ClusterId;
      }
      if (other.Type != global::SeamlessKVM.Common.Proto.CommandMouse.Types.SubType.Invalid) {
        Type = other.Type;
      }
      if (other.Dx != 0) {
        Dx = other.Dx;
      }
      if (other.Dy != 0) {
        Dy = other.Dy;
      }
      if (other.Delta != 0) {
        Delta = other.Delta;
      }
      _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void MergeFrom(pb::CodedInputStream input) {
      input.ReadRawMessage(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    void pb::IBufferMessage.InternalMergeFrom(ref pb::ParseContext input) {
      uint tag;
      while ((tag = input.ReadTag()) != 0) {
        switch(tag) {
          default:
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
            break;
          case 10: {
            ClusterId = input.ReadString();
            break;
          }
          case 16: {
            Type = (global::SeamlessKVM.Common.Proto.CommandMouse.Types.SubType) input.ReadEnum();
            break;
          }
          case 24: {
            Dx = input.ReadInt32();
            break;
          }
          case 32: {
            Dy = input.ReadInt32();
            break;
          }
          case 40: {
            Delta = input.ReadInt32();
            break;
          }
        }
      }
    }

    #region Nested types
    /// <summary>Container for nested types declared in the CommandMouse message type.</summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static partial class Types {
      public enum SubType {
        [pbr::OriginalName("INVALID")] Invalid = 0,
        [pbr::OriginalName("MOVE")] Move = 1,
        [pbr::OriginalName("LEFT_DOWN")] LeftDown = 2,
        [pbr::OriginalName("LEFT_UP")] LeftUp = 3,
        [pbr::OriginalName("RIGHT_DOWN")] RightDown = 4,
        [pbr::OriginalName("RIGHT_UP")] RightUp = 5,
        [pbr::OriginalName("MIDDLE_DOWN")] MiddleDown = 6,
        [pbr::OriginalName("MIDDLE_UP")] MiddleUp = 7,
        [pbr::OriginalName("WHEEL")] Wheel = 8,
      }

    }
    #endregion

  }

  public sealed partial class ContentTransferData : pb::IMessage<ContentTransferData>
      , pb::IBufferMessage
  {
    private static readonly pb::MessageParser<ContentTransferData> _parser = new pb::MessageParser<ContentTransferData>(() => new ContentTransferData());
    private pb::UnknownFieldSet _unknownFields;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static pb::MessageParser<ContentTransferData> Parser { get { return _parser; } }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static pbr::MessageDescriptor Descriptor {
      get { return global::SeamlessKVM.Common.Proto.ClusterApiReflection.Descriptor.MessageTypes[27]; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public ContentTransferData() {
      OnConstruction();
    }

    partial void OnConstruction();

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public ContentTransferData(ContentTransferData other) : this() {
      sourceClientId_ = other.sourceClientId_;
      plainText_ = other.plainText_;
      rtfText_ = other.rtfText_;
      pngImage_ = other.pngImage_;
      files_ = other.files_.Clone();
      _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public ContentTransferData Clone() {
      return new ContentTransferData(this);
    }

    /// <summary>Field number for the "source_client_id" field.</summary>
    public const int SourceClientIdFieldNumber = 1;
    private string sourceClientId_ = "";
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public string SourceClientId {
      get { return sourceClientId_; }
      set {
        sourceClientId_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    /// <summary>Field number for the "plainText" field.</summary>
    public const int PlainTextFieldNumber = 2;
    private string plainText_ = "";
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public string PlainText {
      get { return plainText_; }
      set {
        plainText_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    /// <summary>Field number for the "rtfText" field.</summary>
    public const int RtfTextFieldNumber = 3;
    private string rtfText_ = "";
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public string RtfText {
      get { return rtfText_; }
      set {
        rtfText_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    /// <summary>Field number for the "pngImage" field.</summary>
    public const int PngImageFieldNumber = 4;
    private pb::ByteString pngImage_ = pb::ByteString.Empty;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public pb::ByteString PngImage {
      get { return pngImage_; }
      set {
        pngImage_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    /// <summary>Field number for the "files" field.</summary>
    public const int FilesFieldNumber = 6;
    private static readonly pb::FieldCodec<global::SeamlessKVM.Common.Proto.ContentTransferFile> _repeated_files_codec
        = pb::FieldCodec.ForMessage(50, global::SeamlessKVM.Common.Proto.ContentTransferFile.Parser);
    private readonly pbc::RepeatedField<global::SeamlessKVM.Common.Proto.ContentTransferFile> files_ = new pbc::RepeatedField<global::SeamlessKVM.Common.Proto.ContentTransferFile>();
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public pbc::RepeatedField<global::SeamlessKVM.Common.Proto.ContentTransferFile> Files {
      get { return files_; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override bool Equals(object other) {
      return Equals(other as ContentTransferData);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public bool Equals(ContentTransferData other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      if (SourceClientId != other.SourceClientId) return false;
      if (PlainText != other.PlainText) return false;
      if (RtfText != other.RtfText) return false;
      if (PngImage != other.PngImage) return false;
      if(!files_.Equals(other.files_)) return false;
      return Equals(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override int GetHashCode() {
      int hash = 1;
      if (SourceClientId.Length != 0) hash ^= SourceClientId.GetHashCode();
      if (PlainText.Length != 0) hash ^= PlainText.GetHashCode();
      if (RtfText.Length != 0) hash ^= RtfText.GetHashCode();
      if (PngImage.Length != 0) hash ^= PngImage.GetHashCode();
      hash ^= files_.GetHashCode();
      if (_unknownFields != null) {
        hash ^= _unknownFields.GetHashCode();
      }
      return hash;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override string ToString() {
      return pb::JsonFormatter.ToDiagnosticString(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void WriteTo(pb::CodedOutputStream output) {
      output.WriteRawMessage(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    void pb::IBufferMessage.InternalWriteTo(ref pb::WriteContext output) {
      if (SourceClientId.Length != 0) {
        output.WriteRawTag(10);
        output.WriteString(SourceClientId);
      }
      if (PlainText.Length != 0) {
        output.WriteRawTag(18);
        output.WriteString(PlainText);
      }
      if (RtfText.Length != 0) {
        output.WriteRawTag(26);
        output.WriteString(RtfText);
      }
      if (PngImage.Length != 0) {
        output.WriteRawTag(34);
        output.WriteBytes(PngImage);
      }
      files_.WriteTo(ref output, _repeated_files_codec);
      if (_unknownFields != null) {
        _unknownFields.WriteTo(ref output);
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public int CalculateSize() {
      int size = 0;
      if (SourceClientId.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(SourceClientId);
      }
      if (PlainText.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(PlainText);
      }
      if (RtfText.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(RtfText);
      }
      if (PngImage.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeBytesSize(PngImage);
      }
      size += files_.CalculateSize(_repeated_files_codec);
      if (_unknownFields != null) {
        size += _unknownFields.CalculateSize();
      }
      return size;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void MergeFrom(ContentTransferData other) {
      if (other == null) {
        return;
      }
      if (other.SourceClientId.Length != 0) {
        SourceClientId = other.SourceClientId;
      }
      if (other.PlainText.Length != 0) {
        PlainText = other.PlainText;
      }
      if (other.RtfText.Length != 0) {
        RtfText = other.RtfText;
      }
      if (other.PngImage.Length != 0) {
        PngImage = other.PngImage;
      }
      files_.Add(other.files_);
      _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void MergeFrom(pb::CodedInputStream input) {
      input.ReadRawMessage(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    void pb::IBufferMessage.InternalMergeFrom(ref pb::ParseContext input) {
      uint tag;
      while ((tag = input.ReadTag()) != 0) {
        switch(tag) {
          default:
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
            break;
          case 10: {
            SourceClientId = input.ReadString();
            break;
          }
          case 18: {
            PlainText = input.ReadString();
            break;
          }
          case 26: {
            RtfText = input.ReadString();
            break;
          }
          case 34: {
            PngImage = input.ReadBytes();
            break;
          }
          case 50: {
            files_.AddEntriesFrom(ref input, _repeated_files_codec);
            break;
          }
        }
      }
    }

  }

  public sealed partial class ContentTransferFile : pb::IMessage<ContentTransferFile>
      , pb::IBufferMessage
  {
    private static readonly pb::MessageParser<ContentTransferFile> _parser = new pb::MessageParser<ContentTransferFile>(() => new ContentTransferFile());
    private pb::UnknownFieldSet _unknownFields;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static pb::MessageParser<ContentTransferFile> Parser { get { return _parser; } }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static pbr::MessageDescriptor Descriptor {
      get { return global::SeamlessKVM.Common.Proto.ClusterApiReflection.Descriptor.MessageTypes[28]; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public ContentTransferFile() {
      OnConstruction();
    }

    partial void OnConstruction();

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public ContentTransferFile(ContentTransferFile other) : this() {
      name_ = other.name_;
      sourcePath_ = other.sourcePath_;
      isDirectory_ = other.isDirectory_;
      _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public ContentTransferFile Clone() {
      return new ContentTransferFile(this);
    }

    /// <summary>Field number for the "name" field.</summary>
    public const int NameFieldNumber = 1;
    private string name_ = "";
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public string Name {
      get { return name_; }
      set {
        name_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    /// <summary>Field number for the "source_path" field.</summary>
    public const int SourcePathFieldNumber = 2;
    private string sourcePath_ = "";
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public string SourcePath {
      get { return sourcePath_; }
      set {
        sourcePath_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    /// <summary>Field number for the "isDirectory" field.</summary>
    public const int IsDirectoryFieldNumber = 3;
    private bool isDirectory_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public bool IsDirectory {
      get { return isDirectory_; }
      set {
        isDirectory_ = value;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override bool Equals(object other) {
      return Equals(other as ContentTransferFile);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public bool Equals(ContentTransferFile other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      if (Name != other.Name) return false;
      if (SourcePath != other.SourcePath) return false;
      if (IsDirectory != other.IsDirectory) return false;
      return Equals(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override int GetHashCode() {
      int hash = 1;
      if (Name.Length != 0) hash ^= Name.GetHashCode();
      if (SourcePath.Length != 0) hash ^= SourcePath.GetHashCode();
      if (IsDirectory != false) hash ^= IsDirectory.GetHashCode();
      if (_unknownFields != null) {
        hash ^= _unknownFields.GetHashCode();
      }
      return hash;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override string ToString() {
      return pb::JsonFormatter.ToDiagnosticString(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void WriteTo(pb::CodedOutputStream output) {
      output.WriteRawMessage(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    void pb::IBufferMessage.InternalWriteTo(ref pb::WriteContext output) {
      if (Name.Length != 0) {
        output.WriteRawTag(10);
        output.WriteString(Name);
      }
      if (SourcePath.Length != 0) {
        output.WriteRawTag(18);
        output.WriteString(SourcePath);
      }
      if (IsDirectory != false) {
        output.WriteRawTag(24);
        output.WriteBool(IsDirectory);
      }
      if (_unknownFields != null) {
        _unknownFields.WriteTo(ref output);
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public int CalculateSize() {
      int size = 0;
      if (Name.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(Name);
      }
      if (SourcePath.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(SourcePath);
      }
      if (IsDirectory != false) {
        size += 1 + 1;
      }
      if (_unknownFields != null) {
        size += _unknownFields.CalculateSize();
      }
      return size;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void MergeFrom(ContentTransferFile other) {
      if (other == null) {
        return;
      }
      if (other.Name.Length != 0) {
        Name = other.Name;
      }
      if (other.SourcePath.Length != 0) {
        SourcePath = other.SourcePath;
      }
      if (other.IsDirectory != false) {
        IsDirectory = other.IsDirectory;
      }
      _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void MergeFrom(pb::CodedInputStream input) {
      input.ReadRawMessage(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    void pb::IBufferMessage.InternalMergeFrom(ref pb::ParseContext input) {
      uint tag;
      while ((tag = input.ReadTag()) != 0) {
        switch(tag) {
          default:
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
            break;
          case 10: {
            Name = input.ReadString();
            break;
          }
          case 18: {
            SourcePath = input.ReadString();
            break;
          }
          case 24: {
            IsDirectory = input.ReadBool();
            break;
          }
        }
      }
    }

  }

  public sealed partial class CommandSyncClipboard : pb::IMessage<CommandSyncClipboard>
      , pb::IBufferMessage
  {
    private static readonly pb::MessageParser<CommandSyncClipboard> _parser = new pb::MessageParser<CommandSyncClipboard>(() => new CommandSyncClipboard());
    private pb::UnknownFieldSet _unknownFields;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static pb::MessageParser<CommandSyncClipboard> Parser { get { return _parser; } }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static pbr::MessageDescriptor Descriptor {
      get { return global::SeamlessKVM.Common.Proto.ClusterApiReflection.Descriptor.MessageTypes[29]; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public CommandSyncClipboard() {
      OnConstruction();
    }

    partial void OnConstruction();

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public CommandSyncClipboard(CommandSyncClipboard other) : this() {
      clusterId_ = other.clusterId_;
      content_ = other.content_ != null ? other.content_.Clone() : null;
      _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public CommandSyncClipboard Clone() {
      return new CommandSyncClipboard(this);
    }

    /// <summary>Field number for the "cluster_id" field.</summary>
    public const int ClusterIdFieldNumber = 1;
    private string clusterId_ = "";
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public string ClusterId {
      get { return clusterId_; }
      set {
        clusterId_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    /// <summary>Field number for the "content" field.</summary>
    public const int ContentFieldNumber = 2;
    private global::SeamlessKVM.Common.Proto.ContentTransferData content_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::SeamlessKVM.Common.Proto.ContentTransferData Content {
      get { return content_; }
      set {
        content_ = value;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override bool Equals(object other) {
      return Equals(other as CommandSyncClipboard);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public bool Equals(CommandSyncClipboard other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      if (ClusterId != other.ClusterId) return false;
      if (!object.Equals(Content, other.Content)) return false;
      return Equals(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override int GetHashCode() {
      int hash = 1;
      if (ClusterId.Length != 0) hash ^= ClusterId.GetHashCode();
      if (content_ != null) hash ^= Content.GetHashCode();
      if (_unknownFields != null) {
        hash ^= _unknownFields.GetHashCode();
      }
      return hash;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override string ToString() {
      return pb::JsonFormatter.ToDiagnosticString(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void WriteTo(pb::CodedOutputStream output) {
      output.WriteRawMessage(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    void pb::IBufferMessage.InternalWriteTo(ref pb::WriteContext output) {
      if (ClusterId.Length != 0) {
        output.WriteRawTag(10);
        output.WriteString(ClusterId);
      }
      if (content_ != null) {
        output.WriteRawTag(18);
        output.WriteMessage(Content);
      }
      if (_unknownFields != null) {
        _unknownFields.WriteTo(ref output);
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public int CalculateSize() {
      int size = 0;
      if (ClusterId.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(ClusterId);
      }
      if (content_ != null) {
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(Content);
      }
      if (_unknownFields != null) {
        size += _unknownFields.CalculateSize();
      }
      return size;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void MergeFrom(CommandSyncClipboard other) {
      if (other == null) {
        return;
      }
      if (other.ClusterId.Length != 0) {
        ClusterId = other.ClusterId;
      }
      if (other.content_ != null) {
        if (content_ == null) {
          Content = new global::SeamlessKVM.Common.Proto.ContentTransferData();
        }
        Content.MergeFrom(other.Content);
      }
      _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void MergeFrom(pb::CodedInputStream input) {
      input.ReadRawMessage(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    void pb::IBufferMessage.InternalMergeFrom(ref pb::ParseContext input) {
      uint tag;
      while ((tag = input.ReadTag()) != 0) {
        switch(tag) {
          default:
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
            break;
          case 10: {
            ClusterId = input.ReadString();
            break;
          }
          case 18: {
            if (content_ == null) {
              Content = new global::SeamlessKVM.Common.Proto.ContentTransferData();
            }
            input.ReadMessage(Content);
            break;
          }
        }
      }
    }

  }

  public sealed partial class CommandStartDrag : pb::IMessage<CommandStartDrag>
      , pb::IBufferMessage
  {
    private static readonly pb::MessageParser<CommandStartDrag> _parser = new pb::MessageParser<CommandStartDrag>(() => new CommandStartDrag());
    private pb::UnknownFieldSet _unknownFields;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static pb::MessageParser<CommandStartDrag> Parser { get { return _parser; } }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static pbr::MessageDescriptor Descriptor {
      get { return global::SeamlessKVM.Common.Proto.ClusterApiReflection.Descriptor.MessageTypes[30]; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public CommandStartDrag() {
      OnConstruction();
    }

    partial void OnConstruction();

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public CommandStartDrag(CommandStartDrag other) : this() {
      clusterId_ = other.clusterId_;
      content_ = other.content_ != null ? other.content_.Clone() : null;
      _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public CommandStartDrag Clone() {
      return new CommandStartDrag(this);
    }

    /// <summary>Field number for the "cluster_id" field.</summary>
    public const int ClusterIdFieldNumber = 1;
    private string clusterId_ = "";
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public string ClusterId {
      get { return clusterId_; }
      set {
        clusterId_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    /// <summary>Field number for the "content" field.</summary>
    public const int ContentFieldNumber = 2;
    private global::SeamlessKVM.Common.Proto.ContentTransferData content_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::SeamlessKVM.Common.Proto.ContentTransferData Content {
      get { return content_; }
      set {
        content_ = value;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override bool Equals(object other) {
      return Equals(other as CommandStartDrag);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public bool Equals(CommandStartDrag other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      if (ClusterId != other.ClusterId) return false;
      if (!object.Equals(Content, other.Content)) return false;
      return Equals(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override int GetHashCode() {
      int hash = 1;
      if (ClusterId.Length != 0) hash ^= ClusterId.GetHashCode();
      if (content_ != null) hash ^= Content.GetHashCode();
      if (_unknownFields != null) {
        hash ^= _unknownFields.GetHashCode();
      }
      return hash;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override string ToString() {
      return pb::JsonFormatter.ToDiagnosticString(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void WriteTo(pb::CodedOutputStream output) {
      output.WriteRawMessage(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    void pb::IBufferMessage.InternalWriteTo(ref pb::WriteContext output) {
      if (ClusterId.Length != 0) {
        output.WriteRawTag(10);
        output.WriteString(ClusterId);
      }
      if (content_ != null) {
        output.WriteRawTag(18);
        output.WriteMessage(Content);
      }
      if (_unknownFields != null) {
        _unknownFields.WriteTo(ref output);
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public int CalculateSize() {
      int size = 0;
      if (ClusterId.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(ClusterId);
      }
      if (content_ != null) {
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(Content);
      }
      if (_unknownFields != null) {
        size += _unknownFields.CalculateSize();
      }
      return size;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void MergeFrom(CommandStartDrag other) {
      if (other == null) {
        return;
      }
      if (other.ClusterId.Length != 0) {
        ClusterId = other.ClusterId;
      }
      if (other.content_ != null) {
        if (content_ == null) {
          Content = new global::SeamlessKVM.Common.Proto.ContentTransferData();
        }
        Content.MergeFrom(other.Content);
      }
      _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void MergeFrom(pb::CodedInputStream input) {
      input.ReadRawMessage(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    void pb::IBufferMessage.InternalMergeFrom(ref pb::ParseContext input) {
      uint tag;
      while ((tag = input.ReadTag()) != 0) {
        switch(tag) {
          default:
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
            break;
          case 10: {
            ClusterId = input.ReadString();
            break;
          }
          case 18: {
            if (content_ == null) {
              Content = new global::SeamlessKVM.Common.Proto.ContentTransferData();
            }
            input.ReadMessage(Content);
            break;
          }
        }
      }
    }

  }

  public sealed partial class CommandDownload : pb::IMessage<CommandDownload>
      , pb::IBufferMessage
  {
    private static readonly pb::MessageParser<CommandDownload> _parser = new pb::MessageParser<CommandDownload>(() => new CommandDownload());
    private pb::UnknownFieldSet _unknownFields;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static pb::MessageParser<CommandDownload> Parser { get { return _parser; } }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static pbr::MessageDescriptor Descriptor {
      get { return global::SeamlessKVM.Common.Proto.ClusterApiReflection.Descriptor.MessageTypes[31]; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public CommandDownload() {
      OnConstruction();
    }

    partial void OnConstruction();

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public CommandDownload(CommandDownload other) : this() {
      clusterId_ = other.clusterId_;
      destClientId_ = other.destClientId_;
      sourceFilePath_ = other.sourceFilePath_;
      _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public CommandDownload Clone() {
      return new CommandDownload(this);
    }

    /// <summary>Field number for the "cluster_id" field.</summary>
    public const int ClusterIdFieldNumber = 1;
    private string clusterId_ = "";
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public string ClusterId {
      get { return clusterId_; }
      set {
        clusterId_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    /// <summary>Field number for the "dest_client_id" field.</summary>
    public const int DestClientIdFieldNumber = 2;
    private string destClientId_ = "";
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public string DestClientId {
      get { return destClientId_; }
      set {
        destClientId_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    /// <summary>Field number for the "source_file_path" field.</summary>
    public const int SourceFilePathFieldNumber = 3;
    private string sourceFilePath_ = "";
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public string SourceFilePath {
      get { return sourceFilePath_; }
      set {
        sourceFilePath_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override bool Equals(object other) {
      return Equals(other as CommandDownload);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public bool Equals(CommandDownload other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      if (ClusterId != other.ClusterId) return false;
      if (DestClientId != other.DestClientId) return false;
      if (SourceFilePath != other.SourceFilePath) return false;
      return Equals(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override int GetHashCode() {
      int hash = 1;
      if (ClusterId.Length != 0) hash ^= ClusterId.GetHashCode();
      if (DestClientId.Length != 0) hash ^= DestClientId.GetHashCode();
      if (SourceFilePath.Length != 0) hash ^= SourceFilePath.GetHashCode();
      if (_unknownFields != null) {
        hash ^= _unknownFields.GetHashCode();
      }
      return hash;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override string ToString() {
      return pb::JsonFormatter.ToDiagnosticString(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void WriteTo(pb::CodedOutputStream output) {
      output.WriteRawMessage(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    void pb::IBufferMessage.InternalWriteTo(ref pb::WriteContext output) {
      if (ClusterId.Length != 0) {
        output.WriteRawTag(10);
        output.WriteString(ClusterId);
      }
      if (DestClientId.Length != 0) {
        output.WriteRawTag(18);
        output.WriteString(DestClientId);
      }
      if (SourceFilePath.Length != 0) {
        output.WriteRawTag(26);
        output.WriteString(SourceFilePath);
      }
      if (_unknownFields != null) {
        _unknownFields.WriteTo(ref output);
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public int CalculateSize() {
      int size = 0;
      if (ClusterId.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(ClusterId);
      }
      if (DestClientId.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(DestClientId);
      }
      if (SourceFilePath.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(SourceFilePath);
      }
      if (_unknownFields != null) {
        size += _unknownFields.CalculateSize();
      }
      return size;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void MergeFrom(CommandDownload other) {
      if (other == null) {
        return;
      }
      if (other.ClusterId.Length != 0) {
        ClusterId = other.ClusterId;
      }
      if (other.DestClientId.Length != 0) {
        DestClientId = other.DestClientId;
      }
      if (other.SourceFilePath.Length != 0) {
        SourceFilePath = other.SourceFilePath;
      }
      _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void MergeFrom(pb::CodedInputStream input) {
      input.ReadRawMessage(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    void pb::IBufferMessage.InternalMergeFrom(ref pb::ParseContext input) {
      uint tag;
      while ((tag = input.ReadTag()) != 0) {
        switch(tag) {
          default:
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
            break;
          case 10: {
            ClusterId = input.ReadString();
            break;
          }
          case 18: {
            DestClientId = input.ReadString();
            break;
          }
          case 26: {
            SourceFilePath = input.ReadString();
            break;
          }
        }
      }
    }

  }

  public sealed partial class CommandDownloadResponse : pb::IMessage<CommandDownloadResponse>
      , pb::IBufferMessage
  {
    private static readonly pb::MessageParser<CommandDownloadResponse> _parser = new pb::MessageParser<CommandDownloadResponse>(() => new CommandDownloadResponse());
    private pb::UnknownFieldSet _unknownFields;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static pb::MessageParser<CommandDownloadResponse> Parser { get { return _parser; } }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static pbr::MessageDescriptor Descriptor {
      get { return global::SeamlessKVM.Common.Proto.ClusterApiReflection.Descriptor.MessageTypes[32]; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public CommandDownloadResponse() {
      OnConstruction();
    }

    partial void OnConstruction();

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public CommandDownloadResponse(CommandDownloadResponse other) : this() {
      fileData_ = other.fileData_;
      _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public CommandDownloadResponse Clone() {
      return new CommandDownloadResponse(this);
    }

    /// <summary>Field number for the "file_data" field.</summary>
    public const int FileDataFieldNumber = 1;
    private pb::ByteString fileData_ = pb::ByteString.Empty;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public pb::ByteString FileData {
      get { return fileData_; }
      set {
        fileData_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override bool Equals(object other) {
      return Equals(other as CommandDownloadResponse);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public bool Equals(CommandDownloadResponse other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      if (FileData != other.FileData) return false;
      return Equals(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override int GetHashCode() {
      int hash = 1;
      if (FileData.Length != 0) hash ^= FileData.GetHashCode();
      if (_unknownFields != null) {
        hash ^= _unknownFields.GetHashCode();
      }
      return hash;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override string ToString() {
      return pb::JsonFormatter.ToDiagnosticString(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void WriteTo(pb::CodedOutputStream output) {
      output.WriteRawMessage(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    void pb::IBufferMessage.InternalWriteTo(ref pb::WriteContext output) {
      if (FileData.Length != 0) {
        output.WriteRawTag(10);
        output.WriteBytes(FileData);
      }
      if (_unknownFields != null) {
        _unknownFields.WriteTo(ref output);
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public int CalculateSize() {
      int size = 0;
      if (FileData.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeBytesSize(FileData);
      }
      if (_unknownFields != null) {
        size += _unknownFields.CalculateSize();
      }
      return size;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void MergeFrom(CommandDownloadResponse other) {
      if (other == null) {
        return;
      }
      if (other.FileData.Length != 0) {
        FileData = other.FileData;
      }
      _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void MergeFrom(pb::CodedInputStream input) {
      input.ReadRawMessage(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    void pb::IBufferMessage.InternalMergeFrom(ref pb::ParseContext input) {
      uint tag;
      while ((tag = input.ReadTag()) != 0) {
        switch(tag) {
          default:
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
            break;
          case 10: {
            FileData = input.ReadBytes();
            break;
          }
        }
      }
    }

  }

  public sealed partial class CommandNotifyError : pb::IMessage<CommandNotifyError>
      , pb::IBufferMessage
  {
    private static readonly pb::MessageParser<CommandNotifyError> _parser = new pb::MessageParser<CommandNotifyError>(() => new CommandNotifyError());
    private pb::UnknownFieldSet _unknownFields;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static pb::MessageParser<CommandNotifyError> Parser { get { return _parser; } }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static pbr::MessageDescriptor Descriptor {
      get { return global::SeamlessKVM.Common.Proto.ClusterApiReflection.Descriptor.MessageTypes[37]; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public CommandNotifyError() {
      OnConstruction();
    }

    partial void OnConstruction();

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public CommandNotifyError(CommandNotifyError other) : this() {
      clusterId_ = other.clusterId_;
      sourceClientId_ = other.sourceClientId_;
      error_ = other.error_;
      _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public CommandNotifyError Clone() {
      return new CommandNotifyError(this);
    }

    /// <summary>Field number for the "cluster_id" field.</summary>
    public const int ClusterIdFieldNumber = 1;
    private string clusterId_ = "";
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public string ClusterId {
      get { return clusterId_; }
      set {
        clusterId_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    /// <summary>Field number for the "source_client_id" field.</summary>
    public const int SourceClientIdFieldNumber = 2;
    private string sourceClientId_ = "";
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public string SourceClientId {
      get { return sourceClientId_; }
      set {
        sourceClientId_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    /// <summary>Field number for the "error" field.</summary>
    public const int ErrorFieldNumber = 3;
    private global::SeamlessKVM.Common.Proto.ErrorType error_ = global::SeamlessKVM.Common.Proto.ErrorType.UnknownError;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::SeamlessKVM.Common.Proto.ErrorType Error {
      get { return error_; }
      set {
        error_ = value;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override bool Equals(object other) {
      return Equals(other as CommandNotifyError);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public bool Equals(CommandNotifyError other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      if (ClusterId != other.ClusterId) return false;
      if (SourceClientId != other.SourceClientId) return false;
      if (Error != other.Error) return false;
      return Equals(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override int GetHashCode() {
      int hash = 1;
      if (ClusterId.Length != 0) hash ^= ClusterId.GetHashCode();
      if (SourceClientId.Length != 0) hash ^= SourceClientId.GetHashCode();
      if (Error != global::SeamlessKVM.Common.Proto.ErrorType.UnknownError) hash ^= Error.GetHashCode();
      if (_unknownFields != null) {
        hash ^= _unknownFields.GetHashCode();
      }
      return hash;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override string ToString() {
      return pb::JsonFormatter.ToDiagnosticString(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void WriteTo(pb::CodedOutputStream output) {
      output.WriteRawMessage(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    void pb::IBufferMessage.InternalWriteTo(ref pb::WriteContext output) {
      if (ClusterId.Length != 0) {
        output.WriteRawTag(10);
        output.WriteString(ClusterId);
      }
      if (SourceClientId.Length != 0) {
        output.WriteRawTag(18);
        output.WriteString(SourceClientId);
      }
      if (Error != global::SeamlessKVM.Common.Proto.ErrorType.UnknownError) {
        output.WriteRawTag(24);
        output.WriteEnum((int) Error);
      }
      if (_unknownFields != null) {
        _unknownFields.WriteTo(ref output);
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public int CalculateSize() {
      int size = 0;
      if (ClusterId.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(ClusterId);
      }
      if (SourceClientId.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(SourceClientId);
      }
      if (Error != global::SeamlessKVM.Common.Proto.ErrorType.UnknownError) {
        size += 1 + pb::CodedOutputStream.ComputeEnumSize((int) Error);
      }
      if (_unknownFields != null) {
        size += _unknownFields.CalculateSize();
      }
      return size;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void MergeFrom(CommandNotifyError other) {
      if (other == null) {
        return;
      }
      if (other.ClusterId.Length != 0) {
        ClusterId = other.ClusterId;
      }
      if (other.SourceClientId.Length != 0) {
        SourceClientId = other.SourceClientId;
      }
      if (other.Error != global::SeamlessKVM.Common.Proto.ErrorType.UnknownError) {
        Error = other.Error;
      }
      _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void MergeFrom(pb::CodedInputStream input) {
      input.ReadRawMessage(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    void pb::IBufferMessage.InternalMergeFrom(ref pb::ParseContext input) {
      uint tag;
      while ((tag = input.ReadTag()) != 0) {
        switch(tag) {
          default:
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
            break;
          case 10: {
            ClusterId = input.ReadString();
            break;
          }
          case 18: {
            SourceClientId = input.ReadString();
            break;
          }
          case 24: {
            Error = (global::SeamlessKVM.Common.Proto.ErrorType) input.ReadEnum();
            break;
          }
        }
      }
    }

  }

  public sealed partial class HotkeyInfo : pb::IMessage<HotkeyInfo>
      , pb::IBufferMessage
  {
    private static readonly pb::MessageParser<HotkeyInfo> _parser = new pb::MessageParser<HotkeyInfo>(() => new HotkeyInfo());
    private pb::UnknownFieldSet _unknownFields;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static pb::MessageParser<HotkeyInfo> Parser { get { return _parser; } }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static pbr::MessageDescriptor Descriptor {
      get { return global::SeamlessKVM.Common.Proto.ClusterApiReflection.Descriptor.MessageTypes[38]; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public HotkeyInfo() {
      OnConstruction();
    }

    partial void OnConstruction();

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public HotkeyInfo(HotkeyInfo other) : this() {
      hotkeyFunc_ = other.hotkeyFunc_;
      vkCode_ = other.vkCode_;
      isControl_ = other.isControl_;
      isAlt_ = other.isAlt_;
      isShift_ = other.isShift_;
      timestamp_ = other.timestamp_;
      _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public HotkeyInfo Clone() {
      return new HotkeyInfo(this);
    }

    /// <summary>Field number for the "hotkey_func" field.</summary>
    public const int HotkeyFuncFieldNumber = 1;
    private global::SeamlessKVM.Common.Proto.HotkeyInfo.Types.HotkeyFuncTable hotkeyFunc_ = global::SeamlessKVM.Common.Proto.HotkeyInfo.Types.HotkeyFuncTable.None;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::SeamlessKVM.Common.Proto.HotkeyInfo.Types.HotkeyFuncTable HotkeyFunc {
      get { return hotkeyFunc_; }
      set {
        hotkeyFunc_ = value;
      }
    }

    /// <summary>Field number for the "vkCode" field.</summary>
    public const int VkCodeFieldNumber = 2;
    private global::SeamlessKVM.Common.Proto.VirtualKey vkCode_ = global::SeamlessKVM.Common.Proto.VirtualKey.InvalidKey;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::SeamlessKVM.Common.Proto.VirtualKey VkCode {
      get { return vkCode_; }
      set {
        vkCode_ = value;
      }
    }

    /// <summary>Field number for the "is_control" field.</summary>
    public const int IsControlFieldNumber = 3;
    private bool isControl_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public bool IsControl {
      get { return isControl_; }
      set {
        isControl_ = value;
      }
    }

    /// <summary>Field number for the "is_alt" field.</summary>
    public const int IsAltFieldNumber = 4;
    private bool isAlt_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public bool IsAlt {
      get { return isAlt_; }
      set {
        isAlt_ = value;
      }
    }

    /// <summary>Field number for the "is_shift" field.</summary>
    public const int IsShiftFieldNumber = 5;
    private bool isShift_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public bool IsShift {
      get { return isShift_; }
      set {
        isShift_ = value;
      }
    }

    /// <summary>Field number for the "timestamp" field.</summary>
    public const int TimestampFieldNumber = 6;
    private int timestamp_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public int Timestamp {
      get { return timestamp_; }
      set {
        timestamp_ = value;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override bool Equals(object other) {
      return Equals(other as HotkeyInfo);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public bool Equals(HotkeyInfo other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      if (HotkeyFunc != other.HotkeyFunc) return false;
      if (VkCode != other.VkCode) return false;
      if (IsControl != other.IsControl) return false;
      if (IsAlt != other.IsAlt) return false;
      if (IsShift != other.IsShift) return false;
      if (Timestamp != other.Timestamp) return false;
      return Equals(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override int GetHashCode() {
      int hash = 1;
      if (HotkeyFunc != global::SeamlessKVM.Common.Proto.HotkeyInfo.Types.HotkeyFuncTable.None) hash ^= HotkeyFunc.GetHashCode();
      if (VkCode != global::SeamlessKVM.Common.Proto.VirtualKey.InvalidKey) hash ^= VkCode.GetHashCode();
      if (IsControl != false) hash ^= IsControl.GetHashCode();
      if (IsAlt != false) hash ^= IsAlt.GetHashCode();
      if (IsShift != false) hash ^= IsShift.GetHashCode();
      if (Timestamp != 0) hash ^= Timestamp.GetHashCode();
      if (_unknownFields != null) {
        hash ^= _unknownFields.GetHashCode();
      }
      return hash;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override string ToString() {
      return pb::JsonFormatter.ToDiagnosticString(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void WriteTo(pb::CodedOutputStream output) {
      output.WriteRawMessage(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    void pb::IBufferMessage.InternalWriteTo(ref pb::WriteContext output) {
      if (HotkeyFunc != global::SeamlessKVM.Common.Proto.HotkeyInfo.Types.HotkeyFuncTable.None) {
        output.WriteRawTag(8);
        output.WriteEnum((int) HotkeyFunc);
      }
      if (VkCode != global::SeamlessKVM.Common.Proto.VirtualKey.InvalidKey) {
        output.WriteRawTag(16);
        output.WriteEnum((int) VkCode);
      }
      if (IsControl != false) {
        output.WriteRawTag(24);
        output.WriteBool(IsControl);
      }
      if (IsAlt != false) {
        output.WriteRawTag(32);
        output.WriteBool(IsAlt);
      }
      if (IsShift != false) {
        output.WriteRawTag(40);
        output.WriteBool(IsShift);
      }
      if (Timestamp != 0) {
        output.WriteRawTag(48);
        output.WriteInt32(Timestamp);
      }
      if (_unknownFields != null) {
        _unknownFields.WriteTo(ref output);
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public int CalculateSize() {
      int size = 0;
      if (HotkeyFunc != global::SeamlessKVM.Common.Proto.HotkeyInfo.Types.HotkeyFuncTable.None) {
        size += 1 + pb::CodedOutputStream.ComputeEnumSize((int) HotkeyFunc);
      }
      if (VkCode != global::SeamlessKVM.Common.Proto.VirtualKey.InvalidKey) {
        size += 1 + pb::CodedOutputStream.ComputeEnumSize((int) VkCode);
      }
      if (IsControl != false) {
        size += 1 + 1;
      }
      if (IsAlt != false) {
        size += 1 + 1;
      }
      if (IsShift != false) {
        size += 1 + 1;
      }
      if (Timestamp != 0) {
        size += 1 + pb::CodedOutputStream.ComputeInt32Size(Timestamp);
      }
      if (_unknownFields != null) {
        size += _unknownFields.CalculateSize();
      }
      return size;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void MergeFrom(HotkeyInfo other) {
      if (other == null) {
        return;
      }
      if (other.HotkeyFunc != global::SeamlessKVM.Common.Proto.HotkeyInfo.Types.HotkeyFuncTable.None) {
        HotkeyFunc = other.HotkeyFunc;
      }
      if (other.VkCode != global::SeamlessKVM.Common.Proto.VirtualKey.InvalidKey) {
        VkCode = other.VkCode;
      }
      if (other.IsControl != false) {
        IsControl = other.IsControl;
      }
      if (other.IsAlt != false) {
        IsAlt = other.IsAlt;
      }
      if (other.IsShift != false) {
        IsShift = other.IsShift;
      }
      if (other.Timestamp != 0) {
        Timestamp = other.Timestamp;
      }
      _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void MergeFrom(pb::CodedInputStream input) {
      input.ReadRawMessage(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    void pb::IBufferMessage.InternalMergeFrom(ref pb::ParseContext input) {
      uint tag;
      while ((tag = input.ReadTag()) != 0) {
        switch(tag) {
          default:
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
            break;
          case 8: {
            HotkeyFunc = (global::SeamlessKVM.Common.Proto.HotkeyInfo.Types.HotkeyFuncTable) input.ReadEnum();
            break;
          }
          case 16: {
            VkCode = (global::SeamlessKVM.Common.Proto.VirtualKey) input.ReadEnum();
            break;
          }
          case 24: {
            IsControl = input.ReadBool();
            break;
          }
          case 32: {
            IsAlt = input.ReadBool();
            break;
          }
          case 40: {
            IsShift = input.ReadBool();
            break;
          }
          case 48: {
            Timestamp = input.ReadInt32();
            break;
          }
        }
      }
    }

    #region Nested types
    /// <summary>Container for nested types declared in the HotkeyInfo message type.</summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static partial class Types {
      public enum HotkeyFuncTable {
        [pbr::OriginalName("None")] None = 0,
        [pbr::OriginalName("USBKVMToggleInputSource")] UsbkvmtoggleInputSource = 5,
        [pbr::OriginalName("KVMRestoreMouseCursor")] KvmrestoreMouseCursor = 19,
      }

    }
    #endregion

  }

  public sealed partial class CommandSyncHotkey : pb::IMessage<CommandSyncHotkey>
      , pb::IBufferMessage
  {
    private static readonly pb::MessageParser<CommandSyncHotkey> _parser = new pb::MessageParser<CommandSyncHotkey>(() => new CommandSyncHotkey());
    private pb::UnknownFieldSet _unknownFields;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static pb::MessageParser<CommandSyncHotkey> Parser { get { return _parser; } }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static pbr::MessageDescriptor Descriptor {
      get { return global::SeamlessKVM.Common.Proto.ClusterApiReflection.Descriptor.MessageTypes[39]; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public CommandSyncHotkey() {
      OnConstruction();
    }

    partial void OnConstruction();

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public CommandSyncHotkey(CommandSyncHotkey other) : this() {
      clusterId_ = other.clusterId_;
      sourceClientId_ = other.sourceClientId_;
      hotkeys_ = other.hotkeys_.Clone();
      _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public CommandSyncHotkey Clone() {
      return new CommandSyncHotkey(this);
    }

    /// <summary>Field number for the "cluster_id" field.</summary>
    public const int ClusterIdFieldNumber = 1;
    private string clusterId_ = "";
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public string ClusterId {
      get { return clusterId_; }
      set {
        clusterId_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    /// <summary>Field number for the "source_client_id" field.</summary>
    public const int SourceClientIdFieldNumber = 2;
    private string sourceClientId_ = "";
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public string SourceClientId {
      get { return sourceClientId_; }
      set {
        sourceClientId_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    /// <summary>Field number for the "hotkeys" field.</summary>
    public const int HotkeysFieldNumber = 3;
    private static readonly pb::FieldCodec<global::SeamlessKVM.Common.Proto.HotkeyInfo> _repeated_hotkeys_codec
        = pb::FieldCodec.ForMessage(26, global::SeamlessKVM.Common.Proto.HotkeyInfo.Parser);
    private readonly pbc::RepeatedField<global::SeamlessKVM.Common.Proto.HotkeyInfo> hotkeys_ = new pbc::RepeatedField<global::SeamlessKVM.Common.Proto.HotkeyInfo>();
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public pbc::RepeatedField<global::SeamlessKVM.Common.Proto.HotkeyInfo> Hotkeys {
      get { return hotkeys_; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override bool Equals(object other) {
      return Equals(other as CommandSyncHotkey);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public bool Equals(CommandSyncHotkey other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      if (ClusterId != other.ClusterId) return false;
      if (SourceClientId != other.SourceClientId) return false;
      if(!hotkeys_.Equals(other.hotkeys_)) return false;
      return Equals(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override int GetHashCode() {
      int hash = 1;
      if (ClusterId.Length != 0) hash ^= ClusterId.GetHashCode();
      if (SourceClientId.Length != 0) hash ^= SourceClientId.GetHashCode();
      hash ^= hotkeys_.GetHashCode();
      if (_unknownFields != null) {
        hash ^= _unknownFields.GetHashCode();
      }
      return hash;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override string ToString() {
      return pb::JsonFormatter.ToDiagnosticString(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void WriteTo(pb::CodedOutputStream output) {
      output.WriteRawMessage(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    void pb::IBufferMessage.InternalWriteTo(ref pb::WriteContext output) {
      if (ClusterId.Length != 0) {
        output.WriteRawTag(10);
        output.WriteString(ClusterId);
      }
      if (SourceClientId.Length != 0) {
        output.WriteRawTag(18);
        output.WriteString(SourceClientId);
      }
      hotkeys_.WriteTo(ref output, _repeated_hotkeys_codec);
      if (_unknownFields != null) {
        _unknownFields.WriteTo(ref output);
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public int CalculateSize() {
      int size = 0;
      if (ClusterId.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(ClusterId);
      }
      if (SourceClientId.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(SourceClientId);
      }
      size += hotkeys_.CalculateSize(_repeated_hotkeys_codec);
      if (_unknownFields != null) {
        size += _unknownFields.CalculateSize();
      }
      return size;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void MergeFrom(CommandSyncHotkey other) {
      if (other == null) {
        return;
      }
      if (other.ClusterId.Length != 0) {
        ClusterId = other.ClusterId;
      }
      if (other.SourceClientId.Length != 0) {
        SourceClientId = other.SourceClientId;
      }
      hotkeys_.Add(other.hotkeys_);
      _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void MergeFrom(pb::CodedInputStream input) {
      input.ReadRawMessage(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    void pb::IBufferMessage.InternalMergeFrom(ref pb::ParseContext input) {
      uint tag;
      while ((tag = input.ReadTag()) != 0) {
        switch(tag) {
          default:
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
            break;
          case 10: {
            ClusterId = input.ReadString();
            break;
          }
          case 18: {
            SourceClientId = input.ReadString();
            break;
          }
          case 26: {
            hotkeys_.AddEntriesFrom(ref input, _repeated_hotkeys_codec);
            break;
          }
        }
      }
    }

  }

  public sealed partial class CommandNotify : pb::IMessage<CommandNotify>
      , pb::IBufferMessage
  {
    private static readonly pb::MessageParser<CommandNotify> _parser = new pb::MessageParser<CommandNotify>(() => new CommandNotify());
    private pb::UnknownFieldSet _unknownFields;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static pb::MessageParser<CommandNotify> Parser { get { return _parser; } }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static pbr::MessageDescriptor Descriptor {
      get { return global::SeamlessKVM.Common.Proto.ClusterApiReflection.Descriptor.MessageTypes[40]; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public CommandNotify() {
      OnConstruction();
    }

    partial void OnConstruction();

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public CommandNotify(CommandNotify other) : this() {
      clusterId_ = other.clusterId_;
      notificationKey_ = other.notificationKey_;
      sourceClientId_ = other.sourceClientId_;
      extraInfo_ = other.extraInfo_.Clone();
      _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public CommandNotify Clone() {
      return new CommandNotify(this);
    }

    /// <summary>Field number for the "cluster_id" field.</summary>
    public const int ClusterIdFieldNumber = 1;
    private string clusterId_ = "";
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public string ClusterId {
      get { return clusterId_; }
      set {
        clusterId_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    /// <summary>Field number for the "notification_key" field.</summary>
    public const int NotificationKeyFieldNumber = 2;
    private string notificationKey_ = "";
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public string NotificationKey {
      get { return notificationKey_; }
      set {
        notificationKey_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    /// <summary>Field number for the "source_client_id" field.</summary>
    public const int SourceClientIdFieldNumber = 3;
    private string sourceClientId_ = "";
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public string SourceClientId {
      get { return sourceClientId_; }
      set {
        sourceClientId_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    /// <summary>Field number for the "extra_info" field.</summary>
    public const int ExtraInfoFieldNumber = 4;
    private static readonly pbc::MapField<string, string>.Codec _map_extraInfo_codec
        = new pbc::MapField<string, string>.Codec(pb::FieldCodec.ForString(10, ""), pb::FieldCodec.ForString(18, ""), 34);
    private readonly pbc::MapField<string, string> extraInfo_ = new pbc::MapField<string, string>();
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public pbc::MapField<string, string> ExtraInfo {
      get { return extraInfo_; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override bool Equals(object other) {
      return Equals(other as CommandNotify);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public bool Equals(CommandNotify other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      if (ClusterId != other.ClusterId) return false;
      if (NotificationKey != other.NotificationKey) return false;
      if (SourceClientId != other.SourceClientId) return false;
      if (!ExtraInfo.Equals(other.ExtraInfo)) return false;
      return Equals(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override int GetHashCode() {
      int hash = 1;
      if (ClusterId.Length != 0) hash ^= ClusterId.GetHashCode();
      if (NotificationKey.Length != 0) hash ^= NotificationKey.GetHashCode();
      if (SourceClientId.Length != 0) hash ^= SourceClientId.GetHashCode();
      hash ^= ExtraInfo.GetHashCode();
      if (_unknownFields != null) {
        hash ^= _unknownFields.GetHashCode();
      }
      return hash;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override string ToString() {
      return pb::JsonFormatter.ToDiagnosticString(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void WriteTo(pb::CodedOutputStream output) {
      output.WriteRawMessage(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    void pb::IBufferMessage.InternalWriteTo(ref pb::WriteContext output) {
      if (ClusterId.Length != 0) {
        output.WriteRawTag(10);
        output.WriteString(ClusterId);
      }
      if (NotificationKey.Length != 0) {
        output.WriteRawTag(18);
        output.WriteString(NotificationKey);
      }
      if (SourceClientId.Length != 0) {
        output.WriteRawTag(26);
        output.WriteString(SourceClientId);
      }
      extraInfo_.WriteTo(ref output, _map_extraInfo_codec);
      if (_unknownFields != null) {
        _unknownFields.WriteTo(ref output);
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public int CalculateSize() {
      int size = 0;
      if (ClusterId.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(ClusterId);
      }
      if (NotificationKey.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(NotificationKey);
      }
      if (SourceClientId.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(SourceClientId);
      }
      size += extraInfo_.CalculateSize(_map_extraInfo_codec);
      if (_unknownFields != null) {
        size += _unknownFields.CalculateSize();
      }
      return size;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void MergeFrom(CommandNotify other) {
      if (other == null) {
        return;
      }
      if (other.ClusterId.Length != 0) {
        ClusterId = other.ClusterId;
      }
      if (other.NotificationKey.Length != 0) {
        NotificationKey = other.NotificationKey;
      }
      if (other.SourceClientId.Length != 0) {
        SourceClientId = other.SourceClientId;
      }
      extraInfo_.Add(other.extraInfo_);
      _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void MergeFrom(pb::CodedInputStream input) {
      input.ReadRawMessage(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    void pb::IBufferMessage.InternalMergeFrom(ref pb::ParseContext input) {
      uint tag;
      while ((tag = input.ReadTag()) != 0) {
        switch(tag) {
          default:
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
            break;
          case 10: {
            ClusterId = input.ReadString();
            break;
          }
          case 18: {
            NotificationKey = input.ReadString();
            break;
          }
          case 26: {
            SourceClientId = input.ReadString();
            break;
          }
          case 34: {
            extraInfo_.AddEntriesFrom(ref input, _map_extraInfo_codec);
            break;
          }
        }
      }
    }

  }

}

#endregion Designer generated code
