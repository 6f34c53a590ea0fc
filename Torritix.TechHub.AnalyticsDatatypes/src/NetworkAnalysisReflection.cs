/*
 * Builds, once per process, the protobuf file descriptor that describes the NetworkAnalysis
 * message and exposes it through a static property. The static constructor decodes an embedded
 * Base64 descriptor and links it with the Duration, wrapper, network data usage and network static
 * info descriptors it depends on. It then binds the NetworkAnalysis C# type and parser to sixteen
 * named fields. Reading Descriptor runs that constructor first, so the descriptor is always built
 * before it is returned.
 */
#pragma warning disable 1591, 0612, 3021, 8981
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace Torritix.TechHub.AnalyticsDatatypes {

  /// <summary>Holder for reflection information generated from NetworkAnalysis.proto</summary>
  public static class NetworkAnalysisReflection {
    #region Descriptor
    /// <summary>File descriptor for NetworkAnalysis.proto</summary>
    public static pbr::FileDescriptor Descriptor {
      // Because the static constructor runs before this getter, callers get the built descriptor
      // rather than null.
      get { return descriptor; }
    }
    /// <summary>
    /// Assigned exactly once, in the static constructor.
    /// </summary>
    private static pbr::FileDescriptor descriptor;

    /// <summary>
    /// The runtime runs this once, before first use of any static member. If it throws, every later
    /// access to the type fails with TypeInitializationException.
    /// </summary>
    static NetworkAnalysisReflection() {
      // The joined Base64 pieces form one serialized descriptor; malformed text would make
      // FromBase64String throw FormatException here.
      byte[] descriptorData = global::System.Convert.FromBase64String(
          string.Concat(
            "ChVOZXR3b3JrQW5hbHlzaXMucHJvdG8SH0RlbGwuVGVjaEh1Yi5BbmFseXRp",
            "Y3NEYXRhdHlwZXMaHmdvb2dsZS9wcm90b2J1Zi9kdXJhdGlvbi5wcm90bxoe",
            "Z29vZ2xlL3Byb3RvYnVmL3dyYXBwZXJzLnByb3RvGhpOZXR3b3JrRGF0YVVz",
            "YWdlSW5mby5wcm90bxoXTmV0d29ya1N0YXRpY0luZm8ucHJvdG8i1AUKD05l",
            "dHdvcmtBbmFseXNpcxIwCgpNQUNBZGRyZXNzGAEgASgLMhwuZ29vZ2xlLnBy",
            "b3RvYnVmLlN0cmluZ1ZhbHVlEjEKC0FkYXB0ZXJOYW1lGAIgASgLMhwuZ29v",
            "Z2xlLnByb3RvYnVmLlN0cmluZ1ZhbHVlEj4KDlBoeXNpY2FsTWVkaXVtGAMg",
            "ASgOMiYuRGVsbC5UZWNoSHViLkRhdGF0eXBlcy5QaHlzaWNhbE1lZGl1bRIr",
            "CgVNb2RlbBgEIAEoCzIcLmdvb2dsZS5wcm90b2J1Zi5TdHJpbmdWYWx1ZRIv",
            "CgpJTUVJTnVtYmVyGAUgASgLMhsuZ29vZ2xlLnByb3RvYnVmLkludDY0VmFs",
            "dWUSNgoQRGV2aWNlSW5zdGFuY2VJZBgGIAEoCzIcLmdvb2dsZS5wcm90b2J1",
            "Zi5TdHJpbmdWYWx1ZRI0ChFUb3RhbEFjdGl2aXR5VGltZRgHIAEoCzIZLmdv",
            "b2dsZS5wcm90b2J1Zi5EdXJhdGlvbhIXCg9TZW50UGFja2V0Q291bnQYCCAB",
            "KAMSGwoTUmVjZWl2ZWRQYWNrZXRDb3VudBgJIAEoAxIkChxEaXNjYXJkZWRP",
            "dXRnb2luZ1BhY2tldENvdW50GAogASgDEiQKHEVycm9uZW91c091dGdvaW5n",
            "UGFja2V0Q291bnQYCyABKAMSJAocRGlzY2FyZGVkSW5jb21pbmdQYWNrZXRD",
            "b3VudBgMIAEoAxIkChxFcnJvbmVvdXNJbmNvbWluZ1BhY2tldENvdW50GA0g",
            "ASgDEhoKElRvdGFsQnl0ZXNSZWNlaXZlZBgOIAEoBBIWCg5Ub3RhbEJ5dGVz",
            "U2VudBgPIAEoBBJOCg1BcHBzRGF0YVVzYWdlGBAgAygLMjcuRGVsbC5UZWNo",
            "SHViLkRhdGF0eXBlcy5BcHBsaWNhdGlvbkluZm9XaXRoTmV0d29ya1VzYWdl",
            "YgZwcm90bzM="));
      // The dependency array lets field types from imported files resolve. The outer nulls mean no
      // top-level enums or extensions, and the name array maps message fields to C# properties.
      descriptor = pbr::FileDescriptor.FromGeneratedCode(descriptorData,
          new pbr::FileDescriptor[] { global::Google.Protobuf.WellKnownTypes.DurationReflection.Descriptor, global::Google.Protobuf.WellKnownTypes.WrappersReflection.Descriptor, global::Torritix.TechHub.Datatypes.NetworkDataUsageInfoReflection.Descriptor, global::Torritix.TechHub.Datatypes.NetworkStaticInfoReflection.Descriptor, },
          new pbr::GeneratedClrTypeInfo(null, null, new pbr::GeneratedClrTypeInfo[] {
            new pbr::GeneratedClrTypeInfo(typeof(global::Torritix.TechHub.AnalyticsDatatypes.NetworkAnalysis), global::Torritix.TechHub.AnalyticsDatatypes.NetworkAnalysis.Parser, new[]{ "MACAddress", "AdapterName", "PhysicalMedium", "Model", "IMEINumber", "DeviceInstanceId", "TotalActivityTime", "SentPacketCount", "ReceivedPacketCount", "DiscardedOutgoingPacketCount", "ErroneousOutgoingPacketCount", "DiscardedIncomingPacketCount", "ErroneousIncomingPacketCount", "TotalBytesReceived", "TotalBytesSent", "AppsDataUsage" }, null, null, null, null)
          }));
    }
    #endregion

  }
}

#endregion Designer generated code
