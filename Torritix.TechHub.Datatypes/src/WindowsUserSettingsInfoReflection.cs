#pragma warning disable 1591, 0612, 3021, 8981
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace Torritix.TechHub.Datatypes {

  /// <summary>Holder for reflection information generated from WindowsUserSettingsInfo.proto</summary>
  public static partial class WindowsUserSettingsInfoReflection {

    #region Descriptor
    /// <summary>File descriptor for WindowsUserSettingsInfo.proto</summary>
    public static pbr::FileDescriptor Descriptor {
      // No lock or null check is needed here, because the runtime runs the static constructor to
      // completion before the first access to any static member. Every caller therefore sees the
      // finished descriptor, and concurrent first calls wait for that one initialization.
      get { return descriptor; }
    }
    /// <summary>
    /// Assigned exactly once, in the static constructor, and never changed afterwards, so all
    /// message types in this file share the same descriptor instance.
    /// </summary>
    private static pbr::FileDescriptor descriptor;

    /// <summary>
    /// Runs at most once per application domain, on first use of this class. If decoding or
    /// descriptor building throws, the type initializer fails, and every later access to Descriptor
    /// throws TypeInitializationException instead of retrying.
    /// </summary>
    static WindowsUserSettingsInfoReflection() {
      // The string pieces are joined before decoding, so they form one continuous Base64 text, and
      // only the joined whole has to be valid. An invalid character or a wrong length makes
      // FromBase64String throw FormatException, which surfaces as the initializer failure
      // described above. The decoded bytes must describe the same enum, messages and fields, in
      // the same order, as the type table passed below. The two are paired by position, so editing
      // one without the other breaks reflection over these types.
      byte[] descriptorData = global::System.Convert.FromBase64String(
          string.Concat(
            "Ch1XaW5kb3dzVXNlclNldHRpbmdzSW5mby5wcm90bxIWRGVsbC5UZWNoSHVi",
            "LkRhdGF0eXBlcxoeZ29vZ2xlL3Byb3RvYnVmL3dyYXBwZXJzLnByb3RvIvcC",
            "ChJTdGlja3lLZXlzU2V0dGluZ3MSLQoJSXNFbmFibGVkGAEgASgLMhouZ29v",
            "Z2xlLnByb3RvYnVmLkJvb2xWYWx1ZRI7ChdBbGxvd1Nob3J0Y3V0U3RpY2t5",
            "S2V5cxgCIAEoCzIaLmdvb2dsZS5wcm90b2J1Zi5Cb29sVmFsdWUSNQoRU2hv",
            "d0ljb25PblRhc2tiYXIYAyABKAsyGi5nb29nbGUucHJvdG9idWYuQm9vbFZh",
            "bHVlEkEKHUxvY2tNb2RpZmllcktleXNPbkRvdWJsZVByZXNzGAQgASgLMhou",
            "Z29vZ2xlLnByb3RvYnVmLkJvb2xWYWx1ZRI4ChRUdXJuT2ZmT25Ud29LZXlQ",
            "cmVzcxgFIAEoCzIaLmdvb2dsZS5wcm90b2J1Zi5Cb29sVmFsdWUSQQodUGxh",
            "eVNvdW5kT25LZXlQcmVzc0FuZFJlbGVhc2UYBiABKAsyGi5nb29nbGUucHJv",
            "dG9idWYuQm9vbFZhbHVlIn4KD1Nsb3dLZXlzT3B0aW9ucxItCglJc0VuYWJs",
            "ZWQYASABKAsyGi5nb29nbGUucHJvdG9idWYuQm9vbFZhbHVlEjwKFkFjY2Vw",
            "dGFuY2VEZWxheVNlY29uZHMYAiABKAsyHC5nb29nbGUucHJvdG9idWYuRG91",
            "YmxlVmFsdWUidgoRQm91bmNlS2V5c09wdGlvbnMSLQoJSXNFbmFibGVkGAEg",
            "ASgLMhouZ29vZ2xlLnByb3RvYnVmLkJvb2xWYWx1ZRIyCgxEZWxheVNlY29u",
            "ZHMYAiABKAsyHC5nb29nbGUucHJvdG9idWYuRG91YmxlVmFsdWUiqQEKEVJl",
            "cGVhdEtleXNPcHRpb25zEi0KCUlzRW5hYmxlZBgBIAEoCzIaLmdvb2dsZS5w",
            "cm90b2J1Zi5Cb29sVmFsdWUSMQoLUmF0ZVNlY29uZHMYAiABKAsyHC5nb29n",
            "bGUucHJvdG9idWYuRG91YmxlVmFsdWUSMgoMRGVsYXlTZWNvbmRzGAMgASgL",
            "MhwuZ29vZ2xlLnByb3RvYnVmLkRvdWJsZVZhbHVlIp0DChJGaWx0ZXJLZXlz",
            "U2V0dGluZ3MSLQoJSXNFbmFibGVkGAEgASgLMhouZ29vZ2xlLnByb3RvYnVm",
            "LkJvb2xWYWx1ZRI0ChBLZXlib2FyZFNob3J0Y3V0GAIgASgLMhouZ29vZ2xl",
            "LnByb3RvYnVmLkJvb2xWYWx1ZRI1ChFTaG93SWNvbk9uVGFza2JhchgDIAEo",
            "CzIaLmdvb2dsZS5wcm90b2J1Zi5Cb29sVmFsdWUSMgoOQmVlcE9uS2V5UHJl",
            "c3MYBCABKAsyGi5nb29nbGUucHJvdG9idWYuQm9vbFZhbHVlEjkKCFNsb3dL",
            "ZXlzGAUgASgLMicuRGVsbC5UZWNoSHViLkRhdGF0eXBlcy5TbG93S2V5c09w",
            "dGlvbnMSPQoKQm91bmNlS2V5cxgGIAEoCzIpLkRlbGwuVGVjaEh1Yi5EYXRh",
            "dHlwZXMuQm91bmNlS2V5c09wdGlvbnMSPQoKUmVwZWF0S2V5cxgHIAEoCzIp",
            "LkRlbGwuVGVjaEh1Yi5EYXRhdHlwZXMuUmVwZWF0S2V5c09wdGlvbnMi3wMK",
            "EFRvdWNocGFkU2V0dGluZ3MSMQoLQ3Vyc29yU3BlZWQYASABKAsyHC5nb29n",
            "bGUucHJvdG9idWYuVUludDMyVmFsdWUSLwoLVGFwc0VuYWJsZWQYAiABKAsy",
            "Gi5nb29nbGUucHJvdG9idWYuQm9vbFZhbHVlEjcKE1R3b0ZpbmdlclRhcEVu",
            "YWJsZWQYAyABKAsyGi5nb29nbGUucHJvdG9idWYuQm9vbFZhbHVlEjUKEVRh",
            "cEFuZERyYWdFbmFibGVkGAQgASgLMhouZ29vZ2xlLnByb3RvYnVmLkJvb2xW",
            "YWx1ZRI5ChVSaWdodENsaWNrWm9uZUVuYWJsZWQYBSABKAsyGi5nb29nbGUu",
            "cHJvdG9idWYuQm9vbFZhbHVlEjMKD1RvdWNocGFkRW5hYmxlZBgGIAEoCzIa",
            "Lmdvb2dsZS5wcm90b2J1Zi5Cb29sVmFsdWUSRQohTGVhdmVUb3VjaHBhZE9u",
            "V2l0aE1vdXNlQ29ubmVjdGVkGAcgASgLMhouZ29vZ2xlLnByb3RvYnVmLkJv",
            "b2xWYWx1ZRJACgtTZW5zaXRpdml0eRgIIAEoDjIrLkRlbGwuVGVjaEh1Yi5E",
            "YXRhdHlwZXMuVG91Y2hwYWRTZW5zaXRpdml0eSJ1Cg5LZXlib2FyZFN0YXR1",
            "cxIwCgxOdW1Mb2NrU3RhdGUYASABKAsyGi5nb29nbGUucHJvdG9idWYuQm9v",
            "bFZhbHVlEjEKDUNhcHNMb2NrU3RhdGUYAiABKAsyGi5nb29nbGUucHJvdG9i",
            "dWYuQm9vbFZhbHVlIqYEChBLZXlib2FyZFNldHRpbmdzElcKElByZWZlcnJl",
            "ZExhbmd1YWdlcxgBIAMoCzI7LkRlbGwuVGVjaEh1Yi5EYXRhdHlwZXMuS2V5",
            "Ym9hcmRTZXR0aW5ncy5MYW5ndWFnZVByZWZlcmVuY2USNQoPQ291bnRyeU9y",
            "UmVnaW9uGAIgASgLMhwuZ29vZ2xlLnByb3RvYnVmLlN0cmluZ1ZhbHVlEkYK",
            "ElN0aWNreUtleXNTZXR0aW5ncxgDIAEoCzIqLkRlbGwuVGVjaEh1Yi5EYXRh",
            "dHlwZXMuU3RpY2t5S2V5c1NldHRpbmdzEkYKEkZpbHRlcktleXNTZXR0aW5n",
            "cxgEIAEoCzIqLkRlbGwuVGVjaEh1Yi5EYXRhdHlwZXMuRmlsdGVyS2V5c1Nl",
            "dHRpbmdzEj4KDktleWJvYXJkU3RhdHVzGAUgASgLMiYuRGVsbC5UZWNoSHVi",
            "LkRhdGF0eXBlcy5LZXlib2FyZFN0YXR1cxqxAQoSTGFuZ3VhZ2VQcmVmZXJl",
            "bmNlEjEKC0xhbmd1YWdlVGFnGAEgASgLMhwuZ29vZ2xlLnByb3RvYnVmLlN0",
            "cmluZ1ZhbHVlEjEKC0Rpc3BsYXlOYW1lGAIgASgLMhwuZ29vZ2xlLnByb3Rv",
            "YnVmLlN0cmluZ1ZhbHVlEjUKD0tleWJvYXJkTGF5b3V0cxgDIAMoCzIcLmdv",
            "b2dsZS5wcm90b2J1Zi5TdHJpbmdWYWx1ZSLiAgoRTW91c2VLZXlzU2V0dGlu",
            "Z3MSLQoJSXNFbmFibGVkGAEgASgLMhouZ29vZ2xlLnByb3RvYnVmLkJvb2xW",
            "YWx1ZRI4ChRPbmx5VXNlV2hlbk51bUxvY2tPbhgCIAEoCzIaLmdvb2dsZS5w",
            "cm90b2J1Zi5Cb29sVmFsdWUSNQoRU2hvd0ljb25PblRhc2tiYXIYAyABKAsy",
            "Gi5nb29nbGUucHJvdG9idWYuQm9vbFZhbHVlEjoKFkhvbGRDdHJsU3BlZWRT",
            "aGlmdFNsb3cYBCABKAsyGi5nb29nbGUucHJvdG9idWYuQm9vbFZhbHVlEjQK",
            "Dk1vdXNlS2V5c1NwZWVkGAUgASgLMhwuZ29vZ2xlLnByb3RvYnVmLlVJbnQz",
            "MlZhbHVlEjsKFU1vdXNlS2V5c0FjY2VsZXJhdGlvbhgGIAEoCzIcLmdvb2ds",
            "ZS5wcm90b2J1Zi5VSW50MzJWYWx1ZSLzAQoXV2luZG93c1VzZXJTZXR0aW5n",
            "c0luZm8SRgoUVG91Y2hwYWRTZXR0aW5nc0luZm8YASABKAsyKC5EZWxsLlRl",
            "Y2hIdWIuRGF0YXR5cGVzLlRvdWNocGFkU2V0dGluZ3MSRgoUS2V5Ym9hcmRT",
            "ZXR0aW5nc0luZm8YAiABKAsyKC5EZWxsLlRlY2hIdWIuRGF0YXR5cGVzLktl",
            "eWJvYXJkU2V0dGluZ3MSSAoVTW91c2VLZXlzU2V0dGluZ3NJbmZvGAMgASgL",
            "MikuRGVsbC5UZWNoSHViLkRhdGF0eXBlcy5Nb3VzZUtleXNTZXR0aW5ncyrJ",
            "AQoTVG91Y2hwYWRTZW5zaXRpdml0eRIbChdUb3VjaHBhZFNlbnNpdGl2aXR5",
            "TW9zdBAAEhsKF1RvdWNocGFkU2Vuc2l0aXZpdHlIaWdoEAESHQoZVG91Y2hw",
            "YWRTZW5zaXRpdml0eU1lZGl1bRACEhoKFlRvdWNocGFkU2Vuc2l0aXZpdHlM",
            "b3cQAxIcChhUb3VjaHBhZFNlbnNpdGl2aXR5TGVhc3QQBBIfChpUb3VjaHBh",
            "ZHNlbnNpdGl2aXR5VW5rbm93bhC5YGIGcHJvdG8z"));
      // The dependency array lists WrappersReflection.Descriptor. Reading that property runs the
      // wrappers' own static initializer first, so their descriptor exists before this file's
      // descriptor is linked against it. The first GeneratedClrTypeInfo argument maps the file's
      // single top-level enum to TouchpadSensitivity, and the null after it means no extensions.
      // The array that follows has ten entries, one per top-level message, in the order the
      // descriptor declares them. Each entry supplies the CLR type, its static Parser and its
      // property names in field order. For example, FilterKeysSettings lists seven names,
      // IsEnabled through RepeatKeys, one for each of its fields. The trailing nulls mean no
      // oneofs, nested enums or extensions. Only KeyboardSettings fills the final nested-types
      // slot, with its LanguagePreference entry. Property names must match the real C# properties,
      // because reflection locates the accessors by these names.
      descriptor = pbr::FileDescriptor.FromGeneratedCode(descriptorData,
          new pbr::FileDescriptor[] { global::Google.Protobuf.WellKnownTypes.WrappersReflection.Descriptor, },
          new pbr::GeneratedClrTypeInfo(new[] {typeof(global::Torritix.TechHub.Datatypes.TouchpadSensitivity), }, null, new pbr::GeneratedClrTypeInfo[] {
            new pbr::GeneratedClrTypeInfo(typeof(global::Torritix.TechHub.Datatypes.StickyKeysSettings), global::Torritix.TechHub.Datatypes.StickyKeysSettings.Parser, new[]{ "IsEnabled", "AllowShortcutStickyKeys", "ShowIconOnTaskbar", "LockModifierKeysOnDoublePress", "TurnOffOnTwoKeyPress", "PlaySoundOnKeyPressAndRelease" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Torritix.TechHub.Datatypes.SlowKeysOptions), global::Torritix.TechHub.Datatypes.SlowKeysOptions.Parser, new[]{ "IsEnabled", "AcceptanceDelaySeconds" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Torritix.TechHub.Datatypes.BounceKeysOptions), global::Torritix.TechHub.Datatypes.BounceKeysOptions.Parser, new[]{ "IsEnabled", "DelaySeconds" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Torritix.TechHub.Datatypes.RepeatKeysOptions), global::Torritix.TechHub.Datatypes.RepeatKeysOptions.Parser, new[]{ "IsEnabled", "RateSeconds", "DelaySeconds" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Torritix.TechHub.Datatypes.FilterKeysSettings), global::Torritix.TechHub.Datatypes.FilterKeysSettings.Parser, new[]{ "IsEnabled", "KeyboardShortcut", "ShowIconOnTaskbar", "BeepOnKeyPress", "SlowKeys", "BounceKeys", "RepeatKeys" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Torritix.TechHub.Datatypes.TouchpadSettings), global::Torritix.TechHub.Datatypes.TouchpadSettings.Parser, new[]{ "CursorSpeed", "TapsEnabled", "TwoFingerTapEnabled", "TapAndDragEnabled", "RightClickZoneEnabled", "TouchpadEnabled", "LeaveTouchpadOnWithMouseConnected", "Sensitivity" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Torritix.TechHub.Datatypes.KeyboardStatus), global::Torritix.TechHub.Datatypes.KeyboardStatus.Parser, new[]{ "NumLockState", "CapsLockState" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Torritix.TechHub.Datatypes.KeyboardSettings), global::Torritix.TechHub.Datatypes.KeyboardSettings.Parser, new[]{ "PreferredLanguages", "CountryOrRegion", "StickyKeysSettings", "FilterKeysSettings", "KeyboardStatus" }, null, null, null, new pbr::GeneratedClrTypeInfo[] { new pbr::GeneratedClrTypeInfo(typeof(global::Torritix.TechHub.Datatypes.KeyboardSettings.Types.LanguagePreference), global::Torritix.TechHub.Datatypes.KeyboardSettings.Types.LanguagePreference.Parser, new[]{ "LanguageTag", "DisplayName", "KeyboardLayouts" }, null, null, null, null)}),
            new pbr::GeneratedClrTypeInfo(typeof(global::Torritix.TechHub.Datatypes.MouseKeysSettings), global::Torritix.TechHub.Datatypes.MouseKeysSettings.Parser, new[]{ "IsEnabled", "OnlyUseWhenNumLockOn", "ShowIconOnTaskbar", "HoldCtrlSpeedShiftSlow", "MouseKeysSpeed", "MouseKeysAcceleration" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Torritix.TechHub.Datatypes.WindowsUserSettingsInfo), global::Torritix.TechHub.Datatypes.WindowsUserSettingsInfo.Parser, new[]{ "TouchpadSettingsInfo", "KeyboardSettingsInfo", "MouseKeysSettingsInfo" }, null, null, null, null)
          }));
    }
    #endregion
  }
}

#endregion Designer generated code
