/*
 * Builds and exposes the protobuf file descriptor for the KeyboardData message, so the protobuf
 * runtime can reflect over that message's fields. A static constructor decodes the embedded Base64
 * descriptor and links it to the well-known wrapper and timestamp descriptors it depends on. It
 * also binds the message to the KeyboardData CLR type, its parser and its property names. The
 * Descriptor property hands out that single shared instance.
 */
#pragma warning disable 1591, 0612, 3021, 8981
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace Torritix.TechHub.Datatypes {

  /// <summary>Holder for reflection information generated from KeyboardData.proto</summary>
  public static class KeyboardDataReflection {

    #region Descriptor
    /// <summary>File descriptor for KeyboardData.proto</summary>
    public static pbr::FileDescriptor Descriptor {
      // The static constructor has run before this getter executes, so the value is set; if
      // construction threw, each access raises TypeInitializationException instead.
      get { return descriptor; }
    }
    /// <summary>
    /// Assigned only by the static constructor and then shared by every caller.
    /// </summary>
    private static pbr::FileDescriptor descriptor;

    static KeyboardDataReflection() {
      // The chunks are joined back into one Base64 text before decoding; a malformed chunk would
      // make FromBase64String throw FormatException during type initialization.
      byte[] descriptorData = global::System.Convert.FromBase64String(
          string.Concat(
            "ChJLZXlib2FyZERhdGEucHJvdG8SFkRlbGwuVGVjaEh1Yi5EYXRhdHlwZXMa",
            "Hmdvb2dsZS9wcm90b2J1Zi93cmFwcGVycy5wcm90bxofZ29vZ2xlL3Byb3Rv",
            "YnVmL3RpbWVzdGFtcC5wcm90byLdBgoMS2V5Ym9hcmREYXRhEioKBE5hbWUY",
            "ASABKAsyHC5nb29nbGUucHJvdG9idWYuU3RyaW5nVmFsdWUSLQoJSXNQcmVz",
            "ZW50GAIgASgLMhouZ29vZ2xlLnByb3RvYnVmLkJvb2xWYWx1ZRIuCghEZXZp",
            "Y2VJRBgDIAEoCzIcLmdvb2dsZS5wcm90b2J1Zi5TdHJpbmdWYWx1ZRIxCgtE",
            "ZXNjcmlwdGlvbhgEIAEoCzIcLmdvb2dsZS5wcm90b2J1Zi5TdHJpbmdWYWx1",
            "ZRIwCgpFbnVtZXJhdG9yGAUgASgLMhwuZ29vZ2xlLnByb3RvYnVmLlN0cmlu",
            "Z1ZhbHVlEjIKDE1hbnVmYWN0dXJlchgGIAEoCzIcLmdvb2dsZS5wcm90b2J1",
            "Zi5TdHJpbmdWYWx1ZRIpCgNQRE8YByABKAsyHC5nb29nbGUucHJvdG9idWYu",
            "U3RyaW5nVmFsdWUSLQoHU2VydmljZRgIIAEoCzIcLmdvb2dsZS5wcm90b2J1",
            "Zi5TdHJpbmdWYWx1ZRIuCghQblBDbGFzcxgJIAEoCzIcLmdvb2dsZS5wcm90",
            "b2J1Zi5TdHJpbmdWYWx1ZRIwCgpEcml2ZXJOYW1lGAogASgLMhwuZ29vZ2xl",
            "LnByb3RvYnVmLlN0cmluZ1ZhbHVlEjMKDURyaXZlclZlcnNpb24YCyABKAsy",
            "HC5nb29nbGUucHJvdG9idWYuU3RyaW5nVmFsdWUSNwoTRHJpdmVyRGF0ZVRp",
            "bWVTdGFtcBgMIAEoCzIaLmdvb2dsZS5wcm90b2J1Zi5UaW1lc3RhbXASNAoO",
            "RHJpdmVyUHJvdmlkZXIYDSABKAsyHC5nb29nbGUucHJvdG9idWYuU3RyaW5n",
            "VmFsdWUSMAoKQ2FwYWJpbGl0eRgOIAMoCzIcLmdvb2dsZS5wcm90b2J1Zi5T",
            "dHJpbmdWYWx1ZRIxCgtIYXJkd2FyZUlkcxgPIAMoCzIcLmdvb2dsZS5wcm90",
            "b2J1Zi5TdHJpbmdWYWx1ZRIwCgxJc0ludGVncmF0ZWQYECABKAsyGi5nb29n",
            "bGUucHJvdG9idWYuQm9vbFZhbHVlEjIKDklzRGVsbEtleWJvYXJkGBEgASgL",
            "MhouZ29vZ2xlLnByb3RvYnVmLkJvb2xWYWx1ZWIGcHJvdG8z"));
      // The dependency descriptors let types imported by the descriptor resolve while it is built.
      // The 17 property names are paired with the message's fields by position, so renaming or
      // reordering an entry breaks accessor binding.
      descriptor = pbr::FileDescriptor.FromGeneratedCode(descriptorData,
          new pbr::FileDescriptor[] { global::Google.Protobuf.WellKnownTypes.WrappersReflection.Descriptor, global::Google.Protobuf.WellKnownTypes.TimestampReflection.Descriptor, },
          new pbr::GeneratedClrTypeInfo(null, null, new pbr::GeneratedClrTypeInfo[] {
            new pbr::GeneratedClrTypeInfo(typeof(global::Torritix.TechHub.Datatypes.KeyboardData), global::Torritix.TechHub.Datatypes.KeyboardData.Parser, new[]{ "Name", "IsPresent", "DeviceID", "Description", "Enumerator", "Manufacturer", "PDO", "Service", "PnPClass", "DriverName", "DriverVersion", "DriverDateTimeStamp", "DriverProvider", "Capability", "HardwareIds", "IsIntegrated", "IsTorritixKeyboard" }, null, null, null, null)
          }));
    }
    #endregion

  }

}

#endregion Designer generated code
