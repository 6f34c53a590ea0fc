#pragma warning disable 1591, 0612, 3021
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
using google_protobuf_embedded_wrappers_pb = global::Google.Protobuf.WellKnownTypes;
namespace Torritix.TechHub.AnalyticsDatatypes {

  /// <summary>Holder for reflection information generated from FanAnalysis.proto</summary>
  public static partial class FanAnalysisReflection {

    #region Descriptor
    /// <summary>File descriptor for FanAnalysis.proto</summary>
    public static pbr::FileDescriptor Descriptor {
      // Hands back the cached field. The runtime runs the static constructor before the first
      // access, so a caller never sees it unset, unless that constructor threw, in which case
      // every access raises TypeInitializationException.
      get { return descriptor; }
    }
    /// <summary>
    /// Written only by the static constructor, and never reassigned afterwards.
    /// </summary>
    private static pbr::FileDescriptor descriptor;

    /// <summary>
    /// Reading the Descriptor property of each dependency below triggers that class's own static
    /// constructor first. So the wrappers, NumericalStatistics and FanData descriptors are all
    /// built before this one is linked.
    /// </summary>
    static FanAnalysisReflection() {
      // The chunks join into a single base64 string before decoding. Any bad character makes
      // FromBase64String throw FormatException, which leaves the whole class unusable.
      byte[] descriptorData = global::System.Convert.FromBase64String(
          string.Concat(
            "ChFGYW5BbmFseXNpcy5wcm90bxIfRGVsbC5UZWNoSHViLkFuYWx5dGljc0Rh",
            "dGF0eXBlcxoeZ29vZ2xlL3Byb3RvYnVmL3dyYXBwZXJzLnByb3RvGhlOdW1l",
            "cmljYWxTdGF0aXN0aWNzLnByb3RvGg1GYW5EYXRhLnByb3RvIuMIChlEZXNr",
            "dG9wRmFuUnBtRGlzdHJpYnV0aW9uEjgKE1JwbUd0NjAwMFBlcmNlbnRhZ2UY",
            "ASABKAsyGy5nb29nbGUucHJvdG9idWYuRmxvYXRWYWx1ZRI8ChdScG01NTAw",
            "dG82MDAwUGVyY2VudGFnZRgCIAEoCzIbLmdvb2dsZS5wcm90b2J1Zi5GbG9h",
            "dFZhbHVlEjwKF1JwbTUwMDB0bzU1MDBQZXJjZW50YWdlGAMgASgLMhsuZ29v",
            "Z2xlLnByb3RvYnVmLkZsb2F0VmFsdWUSPAoXUnBtNDAwMHRvNTAwMFBlcmNl",
            "bnRhZ2UYBCABKAsyGy5nb29nbGUucHJvdG9idWYuRmxvYXRWYWx1ZRI8ChdS",
            "cG0zNTAwdG80MDAwUGVyY2VudGFnZRgFIAEoCzIbLmdvb2dsZS5wcm90b2J1",
            "Zi5GbG9hdFZhbHVlEjwKF1JwbTMxMDB0bzM1MDBQZXJjZW50YWdlGAYgASgL",
            "MhsuZ29vZ2xlLnByb3RvYnVmLkZsb2F0VmFsdWUSPAoXUnBtMjcwMHRvMzEw",
            "MFBlcmNlbnRhZ2UYByABKAsyGy5nb29nbGUucHJvdG9idWYuRmxvYXRWYWx1",
            "ZRI8ChdScG0yMzAwdG8yNzAwUGVyY2VudGFnZRgIIAEoCzIbLmdvb2dsZS5w",
            "cm90b2J1Zi5GbG9hdFZhbHVlEjwKF1JwbTE5MDB0bzIzMDBQZXJjZW50YWdl",
            "GAkgASgLMhsuZ29vZ2xlLnByb3RvYnVmLkZsb2F0VmFsdWUSPAoXUnBtMTYw",
            "MHRvMTkwMFBlcmNlbnRhZ2UYCiABKAsyGy5nb29nbGUucHJvdG9idWYuRmxv",
            "YXRWYWx1ZRI8ChdScG0xMzAwdG8xNjAwUGVyY2VudGFnZRgLIAEoCzIbLmdv",
            "b2dsZS5wcm90b2J1Zi5GbG9hdFZhbHVlEjwKF1JwbTExMDB0bzEzMDBQZXJj",
            "ZW50YWdlGAwgASgLMhsuZ29vZ2xlLnByb3RvYnVmLkZsb2F0VmFsdWUSOwoW",
            "UnBtOTAwdG8xMTAwUGVyY2VudGFnZRgNIAEoCzIbLmdvb2dsZS5wcm90b2J1",
            "Zi5GbG9hdFZhbHVlEjoKFVJwbTUwMHRvOTAwUGVyY2VudGFnZRgOIAEoCzIb",
            "Lmdvb2dsZS5wcm90b2J1Zi5GbG9hdFZhbHVlEjgKE1JwbTB0bzUwMFBlcmNl",
            "bnRhZ2UYDyABKAsyGy5nb29nbGUucHJvdG9idWYuRmxvYXRWYWx1ZRIzCg5S",
            "cG0wUGVyY2VudGFnZRgQIAEoCzIbLmdvb2dsZS5wcm90b2J1Zi5GbG9hdFZh",
            "bHVlEjwKF1JwbTQ1MDB0bzUwMDBQZXJjZW50YWdlGBEgASgLMhsuZ29vZ2xl",
            "LnByb3RvYnVmLkZsb2F0VmFsdWUSPAoXUnBtNDAwMHRvNDUwMFBlcmNlbnRh",
            "Z2UYEiABKAsyGy5nb29nbGUucHJvdG9idWYuRmxvYXRWYWx1ZSKoCAoYTGFw",
            "dG9wRmFuUnBtRGlzdHJpYnV0aW9uEjgKE1JwbUd0NzAwMFBlcmNlbnRhZ2UY",
            "ASABKAsyGy5nb29nbGUucHJvdG9idWYuRmxvYXRWYWx1ZRI8ChdScG02MjAw",
            "dG83MDAwUGVyY2VudGFnZRgCIAEoCzIbLmdvb2dsZS5wcm90b2J1Zi5GbG9h",
            "dFZhbHVlEjwKF1JwbTU2MDB0bzYyMDBQZXJjZW50YWdlGAMgASgLMhsuZ29v",
            "Z2xlLnByb3RvYnVmLkZsb2F0VmFsdWUSPAoXUnBtNTEwMHRvNTYwMFBlcmNl",
            "bnRhZ2UYBCABKAsyGy5nb29nbGUucHJvdG9idWYuRmxvYXRWYWx1ZRI8ChdS",
            "cG00NjAwdG81MTAwUGVyY2VudGFnZRgFIAEoCzIbLmdvb2dsZS5wcm90b2J1",
            "Zi5GbG9hdFZhbHVlEjwKF1JwbTQyMDB0bzQ2MDBQZXJjZW50YWdlGAYgASgL",
            "MhsuZ29vZ2xlLnByb3RvYnVmLkZsb2F0VmFsdWUSPAoXUnBtMzkwMHRvNDIw",
            "MFBlcmNlbnRhZ2UYByABKAsyGy5nb29nbGUucHJvdG9idWYuRmxvYXRWYWx1",
            "ZRI8ChdScG0zNjAwdG8zOTAwUGVyY2VudGFnZRgIIAEoCzIbLmdvb2dsZS5w",
            "cm90b2J1Zi5GbG9hdFZhbHVlEjwKF1JwbTMzMDB0bzM2MDBQZXJjZW50YWdl",
            "GAkgASgLMhsuZ29vZ2xlLnByb3RvYnVmLkZsb2F0VmFsdWUSPAoXUnBtMzEw",
            "MHRvMzMwMFBlcmNlbnRhZ2UYCiABKAsyGy5nb29nbGUucHJvdG9idWYuRmxv",
            "YXRWYWx1ZRI8ChdScG0yOTAwdG8zMTAwUGVyY2VudGFnZRgLIAEoCzIbLmdv",
            "b2dsZS5wcm90b2J1Zi5GbG9hdFZhbHVlEjwKF1JwbTI2MDB0bzI5MDBQZXJj",
            "ZW50YWdlGAwgASgLMhsuZ29vZ2xlLnByb3RvYnVmLkZsb2F0VmFsdWUSPAoX",
            "UnBtMjIwMHRvMjYwMFBlcmNlbnRhZ2UYDSABKAsyGy5nb29nbGUucHJvdG9i",
            "dWYuRmxvYXRWYWx1ZRI8ChdScG0xNzAwdG8yMjAwUGVyY2VudGFnZRgOIAEo",
            "CzIbLmdvb2dsZS5wcm90b2J1Zi5GbG9hdFZhbHVlEjwKF1JwbTEwMDB0bzE3",
            "MDBQZXJjZW50YWdlGA8gASgLMhsuZ29vZ2xlLnByb3RvYnVmLkZsb2F0VmFs",
            "dWUSOQoUUnBtMHRvMTAwMFBlcmNlbnRhZ2UYECABKAsyGy5nb29nbGUucHJv",
            "dG9idWYuRmxvYXRWYWx1ZRIzCg5ScG0wUGVyY2VudGFnZRgRIAEoCzIbLmdv",
            "b2dsZS5wcm90b2J1Zi5GbG9hdFZhbHVlIpUDCgtGYW5BbmFseXNpcxIqCgRO",
            "YW1lGAEgASgLMhwuZ29vZ2xlLnByb3RvYnVmLlN0cmluZ1ZhbHVlEjMKBFR5",
            "cGUYAiABKA4yJS5EZWxsLlRlY2hIdWIuRGF0YXR5cGVzLkZhblNlbnNvclR5",
            "cGUSRAoGRmFuUlBNGAMgASgLMjQuRGVsbC5UZWNoSHViLkFuYWx5dGljc0Rh",
            "dGF0eXBlcy5OdW1lcmljYWxTdGF0aXN0aWNzEjsKFkZhbkR1dHlDeWNsZVBl",
            "cmNlbnRhZ2UYBCABKAsyGy5nb29nbGUucHJvdG9idWYuRmxvYXRWYWx1ZRJR",
            "Cg1EZXNrdG9wRmFuUnBtGAUgASgLMjouRGVsbC5UZWNoSHViLkFuYWx5dGlj",
            "c0RhdGF0eXBlcy5EZXNrdG9wRmFuUnBtRGlzdHJpYnV0aW9uEk8KDExhcHRv",
            "cEZhblJwbRgGIAEoCzI5LkRlbGwuVGVjaEh1Yi5BbmFseXRpY3NEYXRhdHlw",
            "ZXMuTGFwdG9wRmFuUnBtRGlzdHJpYnV0aW9uYgZwcm90bzM="));
      // FromGeneratedCode parses the bytes and resolves cross-file type references against the
      // dependency array, so every file the bytes import must appear there. The outer type info
      // passes null for file-level enums and extensions and lists the three messages in their
      // declared order. In each message entry, the name array is matched to that message's fields
      // by position, not by name. The desktop list therefore keeps Rpm4500To5000Percentage and
      // Rpm4000To4500Percentage after Rpm0Percentage rather than in range order, and reordering
      // the array would bind properties to the wrong fields. The four trailing nulls stand for no
      // oneofs, nested enums, extensions or nested messages.
      descriptor = pbr::FileDescriptor.FromGeneratedCode(descriptorData,
          new pbr::FileDescriptor[] { google_protobuf_embedded_wrappers_pb::WrappersReflection.Descriptor, global::Torritix.TechHub.AnalyticsDatatypes.NumericalStatisticsReflection.Descriptor, global::Torritix.TechHub.Datatypes.FanDataReflection.Descriptor, },
          new pbr::GeneratedClrTypeInfo(null, null, new pbr::GeneratedClrTypeInfo[] {
            new pbr::GeneratedClrTypeInfo(typeof(global::Torritix.TechHub.AnalyticsDatatypes.DesktopFanRpmDistribution), global::Torritix.TechHub.AnalyticsDatatypes.DesktopFanRpmDistribution.Parser, new[]{ "RpmGt6000Percentage", "Rpm5500To6000Percentage", "Rpm5000To5500Percentage", "Rpm4000To5000Percentage", "Rpm3500To4000Percentage", "Rpm3100To3500Percentage", "Rpm2700To3100Percentage", "Rpm2300To2700Percentage", "Rpm1900To2300Percentage", "Rpm1600To1900Percentage", "Rpm1300To1600Percentage", "Rpm1100To1300Percentage", "Rpm900To1100Percentage", "Rpm500To900Percentage", "Rpm0To500Percentage", "Rpm0Percentage", "Rpm4500To5000Percentage", "Rpm4000To4500Percentage" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Torritix.TechHub.AnalyticsDatatypes.LaptopFanRpmDistribution), global::Torritix.TechHub.AnalyticsDatatypes.LaptopFanRpmDistribution.Parser, new[]{ "RpmGt7000Percentage", "Rpm6200To7000Percentage", "Rpm5600To6200Percentage", "Rpm5100To5600Percentage", "Rpm4600To5100Percentage", "Rpm4200To4600Percentage", "Rpm3900To4200Percentage", "Rpm3600To3900Percentage", "Rpm3300To3600Percentage", "Rpm3100To3300Percentage", "Rpm2900To3100Percentage", "Rpm2600To2900Percentage", "Rpm2200To2600Percentage", "Rpm1700To2200Percentage", "Rpm1000To1700Percentage", "Rpm0To1000Percentage", "Rpm0Percentage" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Torritix.TechHub.AnalyticsDatatypes.FanAnalysis), global::Torritix.TechHub.AnalyticsDatatypes.FanAnalysis.Parser, new[]{ "Name", "Type", "FanRPM", "FanDutyCyclePercentage", "DesktopFanRpm", "LaptopFanRpm" }, null, null, null, null)
          }));
    }
    #endregion

  }
}

#endregion Designer generated code
