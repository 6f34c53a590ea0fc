#pragma warning disable 1591, 0612, 3021, 8981
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
using pbwkt = global::Google.Protobuf.WellKnownTypes;
namespace Torritix.TechHub.Datatypes {

  /// <summary>Holder for reflection information generated from MonitorInfo.proto</summary>
  public static class MonitorInfoReflection {

    #region Descriptor
    /// <summary>File descriptor for MonitorInfo.proto</summary>
    public static pbr::FileDescriptor Descriptor {
      // C# runs the static constructor before the first access to any static member, so this
      // getter only returns after the descriptor has been assigned. If that constructor threw,
      // every access raises TypeInitializationException instead of returning null.
      get { return descriptor; }
    }
    /// <summary>
    /// Assigned exactly once, inside the static constructor, and never written anywhere else.
    /// Callers reach it only through Descriptor.
    /// </summary>
    private static pbr::FileDescriptor descriptor;

    /// <summary>
    /// The runtime runs this constructor at most once and serializes concurrent first accesses, so
    /// no locking is needed around the assignment below. Any exception from decoding or descriptor
    /// building leaves the whole class permanently unusable for the rest of the process.
    /// </summary>
    static MonitorInfoReflection() {
      // The concatenated text is the serialized descriptor for the proto file, encoded as base64.
      // Its pieces must stay byte-for-byte intact and in order, because any edit either makes
      // Convert.FromBase64String throw FormatException or produces bytes that fail to parse as a
      // descriptor.
      byte[] descriptorData = global::System.Convert.FromBase64String(
          string.Concat(
            "ChFNb25pdG9ySW5mby5wcm90bxIWRGVsbC5UZWNoSHViLkRhdGF0eXBlcxoe",
            "Z29vZ2xlL3Byb3RvYnVmL3dyYXBwZXJzLnByb3RvGh9nb29nbGUvcHJvdG9i",
            "dWYvdGltZXN0YW1wLnByb3RvIqAUCgtNb25pdG9ySW5mbxIxCg1Jc0RlbGxN",
            "b25pdG9yGAEgASgLMhouZ29vZ2xlLnByb3RvYnVmLkJvb2xWYWx1ZRIvCglN",
            "b2RlbE5hbWUYAiABKAsyHC5nb29nbGUucHJvdG9idWYuU3RyaW5nVmFsdWUS",
            "MgoMU2VyaWFsTnVtYmVyGAMgASgLMhwuZ29vZ2xlLnByb3RvYnVmLlN0cmlu",
            "Z1ZhbHVlEjEKDUhhc1NlcnZpY2VUYWcYBCABKAsyGi5nb29nbGUucHJvdG9i",
            "dWYuQm9vbFZhbHVlEjgKElZlbmRvclNwZWNpZmljRGF0YRgFIAEoCzIcLmdv",
            "b2dsZS5wcm90b2J1Zi5TdHJpbmdWYWx1ZRIzCg1Ecml2ZXJWZXJzaW9uGAYg",
            "ASgLMhwuZ29vZ2xlLnByb3RvYnVmLlN0cmluZ1ZhbHVlEjcKEldpZHRoSW5N",
            "aWxsaW1ldGVycxgHIAEoCzIbLmdvb2dsZS5wcm90b2J1Zi5JbnQzMlZhbHVl",
            "EjgKE0hlaWdodEluTWlsbGltZXRlcnMYCCABKAsyGy5nb29nbGUucHJvdG9i",
            "dWYuSW50MzJWYWx1ZRI2ChBEaWFnb25hbEluSW5jaGVzGAkgASgLMhwuZ29v",
            "Z2xlLnByb3RvYnVmLkRvdWJsZVZhbHVlEi8KCkdhbW1hVmFsdWUYCiABKAsy",
            "Gy5nb29nbGUucHJvdG9idWYuRmxvYXRWYWx1ZRIsCgdUZXh0RHBpGAsgASgL",
            "MhsuZ29vZ2xlLnByb3RvYnVmLkludDMyVmFsdWUSOgoUTWFudWZhY3R1cmVk",
            "V2Vla1llYXIYDCABKAsyHC5nb29nbGUucHJvdG9idWYuU3RyaW5nVmFsdWUS",
            "OQoTUHJlZmVycmVkVGltaW5nTW9kZRgNIAEoCzIcLmdvb2dsZS5wcm90b2J1",
            "Zi5TdHJpbmdWYWx1ZRI2CgpTaWduYWxUeXBlGA4gASgOMiIuRGVsbC5UZWNo",
            "SHViLkRhdGF0eXBlcy5TaWduYWxUeXBlEkYKEkR2aVN0YW5kYXJkU3VwcG9y",
            "dBgPIAEoDjIqLkRlbGwuVGVjaEh1Yi5EYXRhdHlwZXMuRHZpU3RhbmRhcmRT",
            "dXBwb3J0EjwKDUNvbG9yQml0RGVwdGgYECABKA4yJS5EZWxsLlRlY2hIdWIu",
            "RGF0YXR5cGVzLkNvbG9yQml0RGVwdGgSSgoURGlzcGxheUZyZXF1ZW5jeVR5",
            "cGUYESABKA4yLC5EZWxsLlRlY2hIdWIuRGF0YXR5cGVzLkRpc3BsYXlGcmVx",
            "dWVuY3lUeXBlElIKLklzUHJlZmVycmVkVGltaW5nTW9kZUluY2x1ZGVzTmF0",
            "aXZlSW5mb3JtYXRpb24YEiABKAsyGi5nb29nbGUucHJvdG9idWYuQm9vbFZh",
            "bHVlEjwKGElzU3RhbmRhcmRTUmdiQ29sb3JTcGFjZRgTIAEoCzIaLmdvb2ds",
            "ZS5wcm90b2J1Zi5Cb29sVmFsdWUSSAoTQ29sb3JFbmNvZGluZ0Zvcm1hdBgU",
            "IAEoDjIrLkRlbGwuVGVjaEh1Yi5EYXRhdHlwZXMuQ29sb3JFbmNvZGluZ0Zv",
            "cm1hdBI4ChRJc0FjdGl2ZU9mZlN1cHBvcnRlZBgVIAEoCzIaLmdvb2dsZS5w",
            "cm90b2J1Zi5Cb29sVmFsdWUSOgoWSXNTdXNwZW5kTW9kZVN1cHBvcnRlZBgW",
            "IAEoCzIaLmdvb2dsZS5wcm90b2J1Zi5Cb29sVmFsdWUSOgoWSXNTdGFuZGJ5",
            "TW9kZVN1cHBvcnRlZBgXIAEoCzIaLmdvb2dsZS5wcm90b2J1Zi5Cb29sVmFs",
            "dWUSMQoLRWRpZFZlcnNpb24YGCABKAsyHC5nb29nbGUucHJvdG9idWYuU3Ry",
            "aW5nVmFsdWUSMAoKRHJpdmVyUGF0aBgZIAEoCzIcLmdvb2dsZS5wcm90b2J1",
            "Zi5TdHJpbmdWYWx1ZRIuCgpEcml2ZXJEYXRlGBogASgLMhouZ29vZ2xlLnBy",
            "b3RvYnVmLlRpbWVzdGFtcBI0Cg5Ecml2ZXJQcm92aWRlchgbIAEoCzIcLmdv",
            "b2dsZS5wcm90b2J1Zi5TdHJpbmdWYWx1ZRIvCglEZXZpY2VLZXkYHCABKAsy",
            "HC5nb29nbGUucHJvdG9idWYuU3RyaW5nVmFsdWUSMAoKSGFyZHdhcmVJZBgd",
            "IAEoCzIcLmdvb2dsZS5wcm90b2J1Zi5TdHJpbmdWYWx1ZRI6ChRIb3Jpem9u",
            "dGFsUmVzb2x1dGlvbhgeIAEoCzIcLmdvb2dsZS5wcm90b2J1Zi5VSW50MzJW",
            "YWx1ZRI4ChJWZXJ0aWNhbFJlc29sdXRpb24YHyABKAsyHC5nb29nbGUucHJv",
            "dG9idWYuVUludDMyVmFsdWUSMgoMQml0c1BlclBpeGVsGCAgASgLMhwuZ29v",
            "Z2xlLnByb3RvYnVmLlVJbnQzMlZhbHVlEjoKFERpc3BsYXlGcmVxdWVuY3lJ",
            "bkh6GCEgASgLMhwuZ29vZ2xlLnByb3RvYnVmLlVJbnQzMlZhbHVlEjAKCkNh",
            "cGFiaWxpdHkYIiADKAsyHC5nb29nbGUucHJvdG9idWYuU3RyaW5nVmFsdWUS",
            "KgoETmFtZRgjIAEoCzIcLmdvb2dsZS5wcm90b2J1Zi5TdHJpbmdWYWx1ZRIx",
            "CgtEZXNjcmlwdGlvbhgkIAEoCzIcLmdvb2dsZS5wcm90b2J1Zi5TdHJpbmdW",
            "YWx1ZRIvCglNb25pdG9ySWQYJSABKAsyHC5nb29nbGUucHJvdG9idWYuU3Ry",
            "aW5nVmFsdWUSNgoQTWFudWZhY3R1cmVyTmFtZRgmIAEoCzIcLmdvb2dsZS5w",
            "cm90b2J1Zi5TdHJpbmdWYWx1ZRI2ChBNYW51ZmFjdHVyZWRZZWFyGCcgASgL",
            "MhwuZ29vZ2xlLnByb3RvYnVmLlVJbnQzMlZhbHVlEjYKEE1hbnVmYWN0dXJl",
            "ZFdlZWsYKCABKAsyHC5nb29nbGUucHJvdG9idWYuVUludDMyVmFsdWUSMQoL",
            "UHJvZHVjdENvZGUYKSABKAsyHC5nb29nbGUucHJvdG9idWYuU3RyaW5nVmFs",
            "dWUSNgoQVXNlckZyaWVuZGx5TmFtZRgqIAEoCzIcLmdvb2dsZS5wcm90b2J1",
            "Zi5TdHJpbmdWYWx1ZRI1ChFJc0ludGVybmFsTW9uaXRvchgrIAEoCzIaLmdv",
            "b2dsZS5wcm90b2J1Zi5Cb29sVmFsdWUSNQoPRmlybXdhcmVWZXJzaW9uGCwg",
            "ASgLMhwuZ29vZ2xlLnByb3RvYnVmLlN0cmluZ1ZhbHVlEjcKEURpc3BsYXlD",
            "b250cm9sbGVyGC0gASgLMhwuZ29vZ2xlLnByb3RvYnVmLlN0cmluZ1ZhbHVl",
            "Ei4KCFN1cHBsaWVyGC4gASgLMhwuZ29vZ2xlLnByb3RvYnVmLlN0cmluZ1Zh",
            "bHVlKjwKClNpZ25hbFR5cGUSFQoRU2lnbmFsVHlwZVVua25vd24QABIKCgZB",
            "bmFsb2cQARILCgdEaWdpdGFsEAIq7wEKE0NvbG9yRW5jb2RpbmdGb3JtYXQS",
            "HgoaQ29sb3JFbmNvZGluZ0Zvcm1hdFVua25vd24QABIeChpNb25vY2hyb21l",
            "R3JheXNjYWxlRGlzcGxheRABEhUKEVJHQkNvbG9yZWREaXNwbGF5EAISGAoU",
            "Tm9uUmdiQ29sb3JlZERpc3BsYXkQAxIYChREaXNwbGF5VHlwZVVuZGVmaW5l",
            "ZBAEEgoKBlJHQjQ0NBALEhIKDlJHQjQ0NFlDckNiNDQ0EAwSEQoNUkdCNDQ0",
            "Q3JDYjQyMhANEhoKFlJHQjQ0NFlDckNiNDQ0WUNyQ2I0MjIQDiq5AQoSRHZp",
            "U3RhbmRhcmRTdXBwb3J0Eh0KGUR2aVN0YW5kYXJkU3VwcG9ydFVua25vd24Q",
            "ABITCg9EdmlJc05vdERlZmluZWQQARISCg5EdmlJc1N1cHBvcnRlZBACEhQK",
            "EEhETUlBSXNTdXBwb3J0ZWQQAxIUChBIRE1JQklzU3VwcG9ydGVkEAQSEwoP",
            "TURESUlzU3VwcG9ydGVkEAUSGgoWRGlzcGxheVBvcnRJc1N1cHBvcnRlZBAG",
            "KvEBCg1Db2xvckJpdERlcHRoEhgKFENvbG9yQml0RGVwdGhVbmtub3duEAAS",
            "EAoMSXNOb3REZWZpbmVkEAESGgoWU2l4Qml0c1BlclByaW1hcnlDb2xvchAC",
            "EhwKGEVpZ2h0Qml0c1BlclByaW1hcnlDb2xvchADEhoKFlRlbkJpdHNQZXJQ",
            "cmltYXJ5Q29sb3IQBBIdChlUd2VsdmVCaXRzUGVyUHJpbWFyeUNvbG9yEAUS",
            "HwobRm91cnRlZW5CaXRzUGVyUHJpbWFyeUNvbG9yEAYSHgoaU2l4dGVlbkJp",
            "dHNQZXJQcmltYXJ5Q29sb3IQBypZChREaXNwbGF5RnJlcXVlbmN5VHlwZRIf",
            "ChtEaXNwbGF5RnJlcXVlbmN5VHlwZVVua25vd24QABIQCgxOb25Db250aW5v",
            "dXMQARIOCgpDb250aW51b3VzEAJiBnByb3RvMw=="));
      // FromGeneratedCode resolves the file's imports against the dependency array, so the wrapper
      // and timestamp descriptors must be built first; reading their Descriptor properties
      // triggers their own static constructors. The enum type array is matched by position to the
      // enums declared in the descriptor, so the order must be SignalType, ColorEncodingFormat,
      // DviStandardSupport, ColorBitDepth, DisplayFrequencyType. The null after it means the file
      // declares no extensions. The single message entry links MonitorInfo to its Parser and to 46
      // property names, which are matched by position to the message's fields in declaration
      // order. Reordering, adding or dropping a name would therefore bind accessors to the wrong
      // fields. The four trailing nulls state that the message has no oneofs, nested enums,
      // extensions or nested message types.
      descriptor = pbr::FileDescriptor.FromGeneratedCode(descriptorData,
          new pbr::FileDescriptor[] { global::Google.Protobuf.WellKnownTypes.WrappersReflection.Descriptor, global::Google.Protobuf.WellKnownTypes.TimestampReflection.Descriptor, },
          new pbr::GeneratedClrTypeInfo(new[] {typeof(global::Torritix.TechHub.Datatypes.SignalType), typeof(global::Torritix.TechHub.Datatypes.ColorEncodingFormat), typeof(global::Torritix.TechHub.Datatypes.DviStandardSupport), typeof(global::Torritix.TechHub.Datatypes.ColorBitDepth), typeof(global::Torritix.TechHub.Datatypes.DisplayFrequencyType), }, null, new pbr::GeneratedClrTypeInfo[] {
            new pbr::GeneratedClrTypeInfo(typeof(global::Torritix.TechHub.Datatypes.MonitorInfo), global::Torritix.TechHub.Datatypes.MonitorInfo.Parser, new[]{ "IsTorritixMonitor", "ModelName", "SerialNumber", "HasServiceTag", "VendorSpecificData", "DriverVersion", "WidthInMillimeters", "HeightInMillimeters", "DiagonalInInches", "GammaValue", "TextDpi", "ManufacturedWeekYear", "PreferredTimingMode", "SignalType", "DviStandardSupport", "ColorBitDepth", "DisplayFrequencyType", "IsPreferredTimingModeIncludesNativeInformation", "IsStandardSRgbColorSpace", "ColorEncodingFormat", "IsActiveOffSupported", "IsSuspendModeSupported", "IsStandbyModeSupported", "EdidVersion", "DriverPath", "DriverDate", "DriverProvider", "DeviceKey", "HardwareId", "HorizontalResolution", "VerticalResolution", "BitsPerPixel", "DisplayFrequencyInHz", "Capability", "Name", "Description", "MonitorId", "ManufacturerName", "ManufacturedYear", "ManufacturedWeek", "ProductCode", "UserFriendlyName", "IsInternalMonitor", "FirmwareVersion", "DisplayController", "Supplier" }, null, null, null, null)
          }));
    }
    #endregion

  }

}

#endregion Designer generated code
