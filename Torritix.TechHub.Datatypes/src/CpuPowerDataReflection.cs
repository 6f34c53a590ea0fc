#pragma warning disable 1591, 0612, 3021, 8981
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace Torritix.TechHub.Datatypes {

  /// <summary>Holder for reflection information generated from CpuPowerData.proto</summary>
  public static class CpuPowerDataReflection {

    #region Descriptor
    /// <summary>File descriptor for CpuPowerData.proto</summary>
    public static pbr::FileDescriptor Descriptor {
      // Returns the field set by the static constructor, so a caller never sees it unassigned. If
      // that constructor throws, this access and every later one in the same process fail with a
      // TypeInitializationException rather than returning null.
      get { return descriptor; }
    }
    /// <summary>
    /// Written only once, in the static constructor, and never reassigned, so every caller shares
    /// the same descriptor instance.
    /// </summary>
    private static pbr::FileDescriptor descriptor;

    /// <summary>
    /// The runtime runs this once per process and blocks other threads until it finishes. Decoding
    /// and building the descriptor therefore happens lazily on first access, not at assembly load.
    /// </summary>
    static CpuPowerDataReflection() {
      // The chunks are joined into a single string before decoding, so the split points carry no
      // meaning; only the whole string is valid base64. Any change to these bytes changes the
      // message definitions, and the type list passed below must then be updated to match, or
      // descriptor building will fail.
      byte[] descriptorData = global::System.Convert.FromBase64String(
          string.Concat(
            "ChJDcHVQb3dlckRhdGEucHJvdG8SFkRlbGwuVGVjaEh1Yi5EYXRhdHlwZXMa",
            "Hmdvb2dsZS9wcm90b2J1Zi93cmFwcGVycy5wcm90byK9AgoSQ3B1U3RhdGlj",
            "UG93ZXJEYXRhEjcKElBhY2thZ2VQb3dlckxpbWl0MRgBIAEoCzIbLmdvb2ds",
            "ZS5wcm90b2J1Zi5GbG9hdFZhbHVlEjcKElBhY2thZ2VQb3dlckxpbWl0MhgC",
            "IAEoCzIbLmdvb2dsZS5wcm90b2J1Zi5GbG9hdFZhbHVlEjcKElBhY2thZ2VQ",
            "b3dlckxpbWl0NBgDIAEoCzIbLmdvb2dsZS5wcm90b2J1Zi5GbG9hdFZhbHVl",
            "Ej0KGVBhY2thZ2VQb3dlckxpbWl0MUVuYWJsZWQYBCABKAsyGi5nb29nbGUu",
            "cHJvdG9idWYuQm9vbFZhbHVlEj0KGVBhY2thZ2VQb3dlckxpbWl0MkVuYWJs",
            "ZWQYBSABKAsyGi5nb29nbGUucHJvdG9idWYuQm9vbFZhbHVlIssBCg1CbG9j",
            "a0NhdGVnb3J5EjAKCkh5c3RlcmVzaXMYASABKAsyHC5nb29nbGUucHJvdG9i",
            "dWYuRG91YmxlVmFsdWUSLAoGSXBCdXN5GAIgASgLMhwuZ29vZ2xlLnByb3Rv",
            "YnVmLkRvdWJsZVZhbHVlEi0KB0xhdGVuY3kYAyABKAsyHC5nb29nbGUucHJv",
            "dG9idWYuRG91YmxlVmFsdWUSKwoFVGltZXIYBCABKAsyHC5nb29nbGUucHJv",
            "dG9idWYuRG91YmxlVmFsdWUilAEKEEJsb2NrZWRSZXNpZGVuY3kSKQoDUGM2",
            "GAEgASgLMhwuZ29vZ2xlLnByb3RvYnVmLkRvdWJsZVZhbHVlEikKA1BjOBgC",
            "IAEoCzIcLmdvb2dsZS5wcm90b2J1Zi5Eb3VibGVWYWx1ZRIqCgRQYzEwGAMg",
            "ASgLMhwuZ29vZ2xlLnByb3RvYnVmLkRvdWJsZVZhbHVlIt4BCglSZXNpZGVu",
            "Y3kSKAoCQzIYASABKAsyHC5nb29nbGUucHJvdG9idWYuRG91YmxlVmFsdWUS",
            "KAoCQzMYAiABKAsyHC5nb29nbGUucHJvdG9idWYuRG91YmxlVmFsdWUSKAoC",
            "QzYYAyABKAsyHC5nb29nbGUucHJvdG9idWYuRG91YmxlVmFsdWUSKAoCQzgY",
            "BCABKAsyHC5nb29nbGUucHJvdG9idWYuRG91YmxlVmFsdWUSKQoDQzEwGAUg",
            "ASgLMhwuZ29vZ2xlLnByb3RvYnVmLkRvdWJsZVZhbHVlIp4CChBEZXZpY2VC",
            "bG9ja0NhdXNlEioKBENvcmUYASABKAsyHC5nb29nbGUucHJvdG9idWYuRG91",
            "YmxlVmFsdWUSLAoGTWVtb3J5GAIgASgLMhwuZ29vZ2xlLnByb3RvYnVmLkRv",
            "dWJsZVZhbHVlEikKA1BjaBgDIAEoCzIcLmdvb2dsZS5wcm90b2J1Zi5Eb3Vi",
            "bGVWYWx1ZRIpCgNQZWcYBCABKAsyHC5nb29nbGUucHJvdG9idWYuRG91Ymxl",
            "VmFsdWUSKwoFUHVuaXQYBSABKAsyHC5nb29nbGUucHJvdG9idWYuRG91Ymxl",
            "VmFsdWUSLQoHVW5rbm93bhgGIAEoCzIcLmdvb2dsZS5wcm90b2J1Zi5Eb3Vi",
            "bGVWYWx1ZSKYAQoQTGF0ZW5jeVRvbGVyYW5jZRItCgdEaXNwbGF5GAEgASgL",
            "MhwuZ29vZ2xlLnByb3RvYnVmLkRvdWJsZVZhbHVlEikKA1BjaBgCIAEoCzIc",
            "Lmdvb2dsZS5wcm90b2J1Zi5Eb3VibGVWYWx1ZRIqCgRQY2llGAMgASgLMhwu",
            "Z29vZ2xlLnByb3RvYnVmLkRvdWJsZVZhbHVlIqIDCgpXYWtlU291cmNlEioK",
            "BENvcmUYASABKAsyHC5nb29nbGUucHJvdG9idWYuRG91YmxlVmFsdWUSKQoD",
            "RGZ4GAIgASgLMhwuZ29vZ2xlLnByb3RvYnVmLkRvdWJsZVZhbHVlEi0KB0Rp",
            "c3BsYXkYAyABKAsyHC5nb29nbGUucHJvdG9idWYuRG91YmxlVmFsdWUSKQoD",
            "SW9wGAQgASgLMhwuZ29vZ2xlLnByb3RvYnVmLkRvdWJsZVZhbHVlEi4KCE5v",
            "bnNub29wGAUgASgLMhwuZ29vZ2xlLnByb3RvYnVmLkRvdWJsZVZhbHVlEiwK",
            "BlBlZ0RtaRgGIAEoCzIcLmdvb2dsZS5wcm90b2J1Zi5Eb3VibGVWYWx1ZRIq",
            "CgRSaW5nGAcgASgLMhwuZ29vZ2xlLnByb3RvYnVmLkRvdWJsZVZhbHVlEiwK",
            "BlJpbmdDZhgIIAEoCzIcLmdvb2dsZS5wcm90b2J1Zi5Eb3VibGVWYWx1ZRIr",
            "CgVUaW1lchgJIAEoCzIcLmdvb2dsZS5wcm90b2J1Zi5Eb3VibGVWYWx1ZSK7",
            "AwoGQ1N0YXRlEjwKDUJsb2NrQ2F0ZWdvcnkYASABKAsyJS5EZWxsLlRlY2hI",
            "dWIuRGF0YXR5cGVzLkJsb2NrQ2F0ZWdvcnkSQgoQQmxvY2tlZFJlc2lkZW5j",
            "eRgCIAEoCzIoLkRlbGwuVGVjaEh1Yi5EYXRhdHlwZXMuQmxvY2tlZFJlc2lk",
            "ZW5jeRI0CglSZXNpZGVuY3kYAyABKAsyIS5EZWxsLlRlY2hIdWIuRGF0YXR5",
            "cGVzLlJlc2lkZW5jeRJCChBEZXZpY2VCbG9ja0NhdXNlGAQgASgLMiguRGVs",
            "bC5UZWNoSHViLkRhdGF0eXBlcy5EZXZpY2VCbG9ja0NhdXNlEjkKE0xsY0Zs",
            "dXNoZWRSZXNpZGVuY3kYBSABKAsyHC5nb29nbGUucHJvdG9idWYuRG91Ymxl",
            "VmFsdWUSQgoQTGF0ZW5jeVRvbGVyYW5jZRgGIAEoCzIoLkRlbGwuVGVjaEh1",
            "Yi5EYXRhdHlwZXMuTGF0ZW5jeVRvbGVyYW5jZRI2CgpXYWtlU291cmNlGAcg",
            "ASgLMiIuRGVsbC5UZWNoSHViLkRhdGF0eXBlcy5XYWtlU291cmNlIrAMChND",
            "cHVEeW5hbWljUG93ZXJEYXRhEl0KFENvcmVQZXJmTGltaXRSZWFzb25zGAEg",
            "AygOMj8uRGVsbC5UZWNoSHViLkRhdGF0eXBlcy5DcHVEeW5hbWljUG93ZXJE",
            "YXRhLkNvcmVQZXJmTGltaXRSZWFzb24SRwofQmVsb3dNYXhpbXVtRWZmaWNp",
            "ZW5jeUZyZXF1ZW5jeRgCIAEoCzIaLmdvb2dsZS5wcm90b2J1Zi5Cb29sVmFs",
            "dWVCAhgBEjIKDVBsYXRmb3JtUG93ZXIYAyABKAsyGy5nb29nbGUucHJvdG9i",
            "dWYuRmxvYXRWYWx1ZRIwCgtJQUNvcmVQb3dlchgEIAEoCzIbLmdvb2dsZS5w",
            "cm90b2J1Zi5GbG9hdFZhbHVlEjAKC0dUQ29yZVBvd2VyGAUgASgLMhsuZ29v",
            "Z2xlLnByb3RvYnVmLkZsb2F0VmFsdWUSMQoMUGFja2FnZVBvd2VyGAYgASgL",
            "MhsuZ29vZ2xlLnByb3RvYnVmLkZsb2F0VmFsdWUSPgoZTWluaW11bVBhY2th",
            "Z2VQb3dlckxldmVsMRgHIAEoCzIbLmdvb2dsZS5wcm90b2J1Zi5GbG9hdFZh",
            "bHVlEj4KGU1heGltdW1QYWNrYWdlUG93ZXJMZXZlbDEYCCABKAsyGy5nb29n",
            "bGUucHJvdG9idWYuRmxvYXRWYWx1ZRI6ChVDb25maWd1cmFibGVUZHBMZXZl",
            "bDEYCSABKAsyGy5nb29nbGUucHJvdG9idWYuRmxvYXRWYWx1ZRI5ChNUZHBS",
            "YXRpb0xldmVsMUluTUh6GAogASgLMhwuZ29vZ2xlLnByb3RvYnVmLlVJbnQz",
            "MlZhbHVlEj4KGU1pbmltdW1QYWNrYWdlUG93ZXJMZXZlbDIYCyABKAsyGy5n",
            "b29nbGUucHJvdG9idWYuRmxvYXRWYWx1ZRI+ChlNYXhpbXVtUGFja2FnZVBv",
            "d2VyTGV2ZWwyGAwgASgLMhsuZ29vZ2xlLnByb3RvYnVmLkZsb2F0VmFsdWUS",
            "OgoVQ29uZmlndXJhYmxlVGRwTGV2ZWwyGA0gASgLMhsuZ29vZ2xlLnByb3Rv",
            "YnVmLkZsb2F0VmFsdWUSOQoTVGRwUmF0aW9MZXZlbDJJbk1IehgOIAEoCzIc",
            "Lmdvb2dsZS5wcm90b2J1Zi5VSW50MzJWYWx1ZRI3ChJQYWNrYWdlUG93ZXJM",
            "aW1pdDEYDyABKAsyGy5nb29nbGUucHJvdG9idWYuRmxvYXRWYWx1ZRI3ChJQ",
            "YWNrYWdlUG93ZXJMaW1pdDIYECABKAsyGy5nb29nbGUucHJvdG9idWYuRmxv",
            "YXRWYWx1ZRI9ChlQYWNrYWdlUG93ZXJMaW1pdDFFbmFibGVkGBEgASgLMhou",
            "Z29vZ2xlLnByb3RvYnVmLkJvb2xWYWx1ZRI9ChlQYWNrYWdlUG93ZXJMaW1p",
            "dDJFbmFibGVkGBIgASgLMhouZ29vZ2xlLnByb3RvYnVmLkJvb2xWYWx1ZRIu",
            "CgZDU3RhdGUYEyABKAsyHi5EZWxsLlRlY2hIdWIuRGF0YXR5cGVzLkNTdGF0",
            "ZSKXAwoTQ29yZVBlcmZMaW1pdFJlYXNvbhIQCgxOb3RTcGVjaWZpZWQQABIL",
            "CgdQUk9DSE9UEAESEAoMVGhlcm1hbEV2ZW50EAISDgoKUGFja2FnZVBMMRAD",
            "Eg4KClBhY2thZ2VQTDIQBBIZChFDb3JlUG93ZXJMaW1pdGluZxAFGgIIARIQ",
            "CgxWUlRoZXJtQWxlcnQQBhIRCg1NYXhUdXJib0xpbWl0EAcSHQoVRWxlY3Ry",
            "aWNhbERlc2lnblBvaW50EAgaAggBEh4KGlR1cmJvVHJhbnNpdGlvbkF0dGVu",
            "dWF0aW9uEAkSHAoYUmVzaWRlbmN5U3RhdGVSZWd1bGF0aW9uEAoSHgoaUnVu",
            "bmluZ0F2ZXJhZ2VUaGVybWFsTGltaXQQCxIYChRWUlRoZXJtRGVzaWduQ3Vy",
            "cmVudBAMEjUKMUZ1bGx5SW50ZWdyYXRlZFZvbHRhZ2VSZWd1bGF0b3JUaGVy",
            "bURlc2lnbkN1cnJlbnQQDRIWChJUdXJib1ZlbG9jaXR5Qm9vc3QQDhIJCgVP",
            "dGhlchAPIlIKF0NwdUR5bmFtaWNQb3dlckRhdGFMaXRlEjcKElBhY2thZ2VQ",
            "b3dlckxpbWl0MRgBIAEoCzIbLmdvb2dsZS5wcm90b2J1Zi5GbG9hdFZhbHVl",
            "YgZwcm90bzM="));
      // The dependency array must list the descriptor of every file the embedded descriptor
      // imports; here that is only the wrapper types. In the outer GeneratedClrTypeInfo, the two
      // nulls mean there are no top-level enums and no extensions. The ten inner entries must
      // follow the order in which the messages appear in the descriptor. In each entry, the
      // property names must match that message's fields in count and order; CpuStaticPowerData
      // lists five names, so its message must declare exactly five fields, and CpuDynamicPowerData
      // lists nineteen. The four nulls or arrays after the names stand for oneof names, nested
      // enums, extensions and nested messages. Only CpuDynamicPowerData fills one of these slots,
      // passing its nested CorePerfLimitReason enum as the nested-enum array.
      descriptor = pbr::FileDescriptor.FromGeneratedCode(descriptorData,
          new pbr::FileDescriptor[] { global::Google.Protobuf.WellKnownTypes.WrappersReflection.Descriptor, },
          new pbr::GeneratedClrTypeInfo(null, null, new pbr::GeneratedClrTypeInfo[] {
            new pbr::GeneratedClrTypeInfo(typeof(global::Torritix.TechHub.Datatypes.CpuStaticPowerData), global::Torritix.TechHub.Datatypes.CpuStaticPowerData.Parser, new[]{ "PackagePowerLimit1", "PackagePowerLimit2", "PackagePowerLimit4", "PackagePowerLimit1Enabled", "PackagePowerLimit2Enabled" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Torritix.TechHub.Datatypes.BlockCategory), global::Torritix.TechHub.Datatypes.BlockCategory.Parser, new[]{ "Hysteresis", "IpBusy", "Latency", "Timer" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Torritix.TechHub.Datatypes.BlockedResidency), global::Torritix.TechHub.Datatypes.BlockedResidency.Parser, new[]{ "Pc6", "Pc8", "Pc10" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Torritix.TechHub.Datatypes.Residency), global::Torritix.TechHub.Datatypes.Residency.Parser, new[]{ "C2", "C3", "C6", "C8", "C10" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Torritix.TechHub.Datatypes.DeviceBlockCause), global::Torritix.TechHub.Datatypes.DeviceBlockCause.Parser, new[]{ "Core", "Memory", "Pch", "Peg", "Punit", "Unknown" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Torritix.TechHub.Datatypes.LatencyTolerance), global::Torritix.TechHub.Datatypes.LatencyTolerance.Parser, new[]{ "Display", "Pch", "Pcie" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Torritix.TechHub.Datatypes.WakeSource), global::Torritix.TechHub.Datatypes.WakeSource.Parser, new[]{ "Core", "Dfx", "Display", "Iop", "Nonsnoop", "PegDmi", "Ring", "RingCf", "Timer" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Torritix.TechHub.Datatypes.CState), global::Torritix.TechHub.Datatypes.CState.Parser, new[]{ "BlockCategory", "BlockedResidency", "Residency", "DeviceBlockCause", "LlcFlushedResidency", "LatencyTolerance", "WakeSource" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Torritix.TechHub.Datatypes.CpuDynamicPowerData), global::Torritix.TechHub.Datatypes.CpuDynamicPowerData.Parser, new[]{ "CorePerfLimitReasons", "BelowMaximumEfficiencyFrequency", "PlatformPower", "IACorePower", "GTCorePower", "PackagePower", "MinimumPackagePowerLevel1", "MaximumPackagePowerLevel1", "ConfigurableTdpLevel1", "TdpRatioLevel1InMHz", "MinimumPackagePowerLevel2", "MaximumPackagePowerLevel2", "ConfigurableTdpLevel2", "TdpRatioLevel2InMHz", "PackagePowerLimit1", "PackagePowerLimit2", "PackagePowerLimit1Enabled", "PackagePowerLimit2Enabled", "CState" }, null, new[]{ typeof(global::Torritix.TechHub.Datatypes.CpuDynamicPowerData.Types.CorePerfLimitReason) }, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Torritix.TechHub.Datatypes.CpuDynamicPowerDataLite), global::Torritix.TechHub.Datatypes.CpuDynamicPowerDataLite.Parser, new[]{ "PackagePowerLimit1" }, null, null, null, null)
          }));
    }
    #endregion

  }
}
#endregion Designer generated code
