#pragma warning disable 1591, 0612, 3021
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace Torritix.Serdes.Nvme {

  /// <summary>Holder for reflection information generated from torritix/serdes/nvme/log_page/persistent_event.proto</summary>
  public static partial class PersistentEventReflection {

    #region Descriptor
    /// <summary>File descriptor for torritix/serdes/nvme/log_page/persistent_event.proto</summary>
    public static pbr::FileDescriptor Descriptor {
      // Every caller receives the same instance. The static constructor fills it before this
      // getter can run, so it is never null here.
      get { return descriptor; }
    }
    /// <summary>
    /// This is assigned once in the static constructor and never reassigned, so every message type
    /// in this namespace shares one descriptor.
    /// </summary>
    private static pbr::FileDescriptor descriptor;

    /// <summary>
    /// The runtime runs this constructor once, before the first access to Descriptor. If anything
    /// in it throws, the runtime wraps the error in a TypeInitializationException. Every later
    /// access to this type then fails the same way for the life of the process.
    /// </summary>
    static PersistentEventReflection() {
      // The text is the serialized descriptor for the whole file, split into chunks and joined
      // before base64 decoding. It must stay byte-for-byte as it is. A bad base64 character makes
      // FromBase64String throw a FormatException. Changed but still valid bytes make the runtime
      // descriptor disagree with the message classes.
      byte[] descriptorData = DescriptorData.Bytes;
      // Reading each imported Descriptor here runs that holder's own static initialization first,
      // so imports are always built before this file. Each GeneratedClrTypeInfo entry is matched
      // to the descriptor's message and enum definitions by position, not by name. Each
      // property-name array lists a message's fields in declaration order. PersistentEvent, for
      // example, has five property names, one oneof named Event, and one nested enum.
      // NvmHardwareErrorEvent has two oneofs, so it has two oneof names. Adding, removing or
      // reordering a field in the bytes therefore needs the matching change here, or binding fails
      // during initialization.
      descriptor = pbr::FileDescriptor.FromGeneratedCode(descriptorData,
          new pbr::FileDescriptor[] { global::Torritix.Serdes.GugidReflection.Descriptor, global::Torritix.Serdes.Nvme.HealthInfoReflection.Descriptor, global::Torritix.Serdes.PreludeReflection.Descriptor, global::Google.Protobuf.WellKnownTypes.TimestampReflection.Descriptor, },
          new pbr::GeneratedClrTypeInfo(null, new pbr::GeneratedClrTypeInfo[] {
            new pbr::GeneratedClrTypeInfo(typeof(global::Torritix.Serdes.Nvme.PersistentEvent), global::Torritix.Serdes.Nvme.PersistentEvent.Parser, new[]{ "FHealthSnapshotEvent", "FirmwarecommitEvent", "FTimestampChangeEvent", "FPowerOnOrResetEvent", "FNvmHardwareErrorEvent" }, new[]{ "Event" }, new[]{ typeof(global::Torritix.Serdes.Nvme.PersistentEvent.Types.PersistentEventType) }, null, new pbr::GeneratedClrTypeInfo[] {
              new pbr::GeneratedClrTypeInfo(typeof(global::Torritix.Serdes.Nvme.PersistentEvent.Types.Header), global::Torritix.Serdes.Nvme.PersistentEvent.Types.Header.Parser, new[]{ "EventType", "EventTypeRevision", "EventHeaderLength", "ControllerIdentifier", "EventTimestamp", "VendorSpecificInfoLength", "EventLength" }, null, null, null, null),
              new pbr::GeneratedClrTypeInfo(typeof(global::Torritix.Serdes.Nvme.PersistentEvent.Types.HealthSnapshotEvent), global::Torritix.Serdes.Nvme.PersistentEvent.Types.HealthSnapshotEvent.Parser, new[]{ "Header", "EventData" }, null, null, null, null),
              new pbr::GeneratedClrTypeInfo(typeof(global::Torritix.Serdes.Nvme.PersistentEvent.Types.FirmwareCommitEvent), global::Torritix.Serdes.Nvme.PersistentEvent.Types.FirmwareCommitEvent.Parser, new[]{ "Header", "OldFirmwareRevision", "NewFirmwareRevision", "FirmwareCommitAction", "FirmwareSlot", "StatusCodeType", "StatusReturned", "VendorAssignedFirmwareCommitResultCode" }, null, null, null, null),
              new pbr::GeneratedClrTypeInfo(typeof(global::Torritix.Serdes.Nvme.PersistentEvent.Types.TimestampChangeEvent), global::Torritix.Serdes.Nvme.PersistentEvent.Types.TimestampChangeEvent.Parser, new[]{ "Header", "PreviousTimestamp", "MillisecondsSinceReset" }, null, null, null, null),
              new pbr::GeneratedClrTypeInfo(typeof(global::Torritix.Serdes.Nvme.PersistentEvent.Types.PowerOnOrResetEvent), global::Torritix.Serdes.Nvme.PersistentEvent.Types.PowerOnOrResetEvent.Parser, new[]{ "Header", "FirmwareRevision", "FControllerResetInfo" }, null, null, null, new pbr::GeneratedClrTypeInfo[] { new pbr::GeneratedClrTypeInfo(typeof(global::Torritix.Serdes.Nvme.PersistentEvent.Types.PowerOnOrResetEvent.Types.ControllerResetInfo), global::Torritix.Serdes.Nvme.PersistentEvent.Types.PowerOnOrResetEvent.Types.ControllerResetInfo.Parser, new[]{ "ControllerId", "FirmwareActivation", "OperationInProgress", "ControllerPowerCycle", "PowerOnMilliseconds", "ControllerTimestamp" }, null, null, null, null)}),
              new pbr::GeneratedClrTypeInfo(typeof(global::Torritix.Serdes.Nvme.PersistentEvent.Types.NvmHardwareErrorEvent), global::Torritix.Serdes.Nvme.PersistentEvent.Types.NvmHardwareErrorEvent.Parser, new[]{ "Header", "EventCode", "UnsafeShutdown", "UnsafeShutdownApproximate" }, new[]{ "AdditionalHardwareErrorInfo", "AdditionalHardwareErrorInfoApproximate" }, new[]{ typeof(global::Torritix.Serdes.Nvme.PersistentEvent.Types.NvmHardwareErrorEvent.Types.NvmHardwareErrorEventCode) }, null, null)
            }),
            new pbr::GeneratedClrTypeInfo(typeof(global::Torritix.Serdes.Nvme.PersistentEventLog), global::Torritix.Serdes.Nvme.PersistentEventLog.Parser, new[]{ "FHeader", "Event" }, null, null, null, new pbr::GeneratedClrTypeInfo[] { new pbr::GeneratedClrTypeInfo(typeof(global::Torritix.Serdes.Nvme.PersistentEventLog.Types.Header), global::Torritix.Serdes.Nvme.PersistentEventLog.Types.Header.Parser, new[]{ "LogIdentifier", "TotalNumberOfEvents", "TotalLogLength", "LogRevision", "LogHeaderLength", "Timestamp", "PowerOnHours", "PowerCycleCount", "PciVendorId", "PciSubsystemVendorId", "SerialNumber", "ModelNumber", "NvmSubsystemNvmeQualifiedName", "SupportedEventsBitmap", "PowerOnHoursApproximate" }, null, null, null, null)}),
            new pbr::GeneratedClrTypeInfo(typeof(global::Torritix.Serdes.Nvme.PersistentEventLogLore), global::Torritix.Serdes.Nvme.PersistentEventLogLore.Parser, new[]{ "Prelude", "PersistentEventLog" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Torritix.Serdes.Nvme.PersistentEventLogCrate), global::Torritix.Serdes.Nvme.PersistentEventLogCrate.Parser, new[]{ "Lore" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Torritix.Serdes.Nvme.PersistentEventNews), global::Torritix.Serdes.Nvme.PersistentEventNews.Parser, new[]{ "PageHeader", "HealthSnapshotEvent", "FirmwarecommitEvent", "TimestampChangeEvent", "PowerOnOrResetEvent", "NvmHardwareErrorEvent" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Torritix.Serdes.Nvme.PersistentEventNewsSample), global::Torritix.Serdes.Nvme.PersistentEventNewsSample.Parser, new[]{ "Data", "Gugid" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Torritix.Serdes.Nvme.PersistentEventNewsSamples), global::Torritix.Serdes.Nvme.PersistentEventNewsSamples.Parser, new[]{ "Samples" }, null, null, null, null)
          }));
    }

    /// <summary>
    /// The serialized descriptor, apart from the constructor, so that the holders of the files it imports can read
    /// their names off it before this class is initialized.
    /// </summary>
    internal static class DescriptorData {
      /// <summary>
      /// A readonly static field only pins the array reference; its elements can still be written.
      /// The constructor passes this same array to the runtime, so any write to it would change
      /// what later readers see. DescriptorData has no static constructor, so the runtime may run
      /// this initializer at any point before Bytes is first read, and it runs at most once. The
      /// chunks are joined at run time by string.Concat and then base64-decoded.
      /// </summary>
      internal static readonly byte[] Bytes = global::System.Convert.FromBase64String(
          string.Concat(
            "CjBkZWxsL3NlcmRlcy9udm1lL2xvZ19wYWdlL3BlcnNpc3RlbnRfZXZlbnQu",
            "cHJvdG8SEGRlbGwuc2VyZGVzLm52bWUaF2RlbGwvc2VyZGVzL2d1Z2lkLnBy",
            "b3RvGitkZWxsL3NlcmRlcy9udm1lL2xvZ19wYWdlL2hlYWx0aF9pbmZvLnBy",
            "b3RvGhlkZWxsL3NlcmRlcy9wcmVsdWRlLnByb3RvGh9nb29nbGUvcHJvdG9i",
            "dWYvdGltZXN0YW1wLnByb3RvIvEaCg9QZXJzaXN0ZW50RXZlbnQSVQoURkhl",
            "YWx0aFNuYXBzaG90RXZlbnQYASABKAsyNS5kZWxsLnNlcmRlcy5udm1lLlBl",
            "cnNpc3RlbnRFdmVudC5IZWFsdGhTbmFwc2hvdEV2ZW50SAASVAoTRmlybXdh",
            "cmVjb21taXRFdmVudBgCIAEoCzI1LmRlbGwuc2VyZGVzLm52bWUuUGVyc2lz",
            "dGVudEV2ZW50LkZpcm13YXJlQ29tbWl0RXZlbnRIABJXChVGVGltZXN0YW1w",
            "Q2hhbmdlRXZlbnQYAyABKAsyNi5kZWxsLnNlcmRlcy5udm1lLlBlcnNpc3Rl",
            "bnRFdmVudC5UaW1lc3RhbXBDaGFuZ2VFdmVudEgAElUKFEZQb3dlck9uT3JS",
            "ZXNldEV2ZW50GAQgASgLMjUuZGVsbC5zZXJkZXMubnZtZS5QZXJzaXN0ZW50",
            "RXZlbnQuUG93ZXJPbk9yUmVzZXRFdmVudEgAElkKFkZOdm1IYXJkd2FyZUVy",
            "cm9yRXZlbnQYBSABKAsyNy5kZWxsLnNlcmRlcy5udm1lLlBlcnNpc3RlbnRF",
            "dmVudC5Odm1IYXJkd2FyZUVycm9yRXZlbnRIABqdAgoGSGVhZGVyEkgKCUV2",
            "ZW50VHlwZRgBIAEoDjI1LmRlbGwuc2VyZGVzLm52bWUuUGVyc2lzdGVudEV2",
            "ZW50LlBlcnNpc3RlbnRFdmVudFR5cGUSGQoRRXZlbnRUeXBlUmV2aXNpb24Y",
            "AiABKAUSGQoRRXZlbnRIZWFkZXJMZW5ndGgYAyABKAUSHAoUQ29udHJvbGxl",
            "cklkZW50aWZpZXIYBSABKAUSMgoORXZlbnRUaW1lc3RhbXAYBiABKAsyGi5n",
            "b29nbGUucHJvdG9idWYuVGltZXN0YW1wEiAKGFZlbmRvclNwZWNpZmljSW5m",
            "b0xlbmd0aBgNIAEoBRITCgtFdmVudExlbmd0aBgOIAEoBUoECAQQBUoECAcQ",
            "DRqAAQoTSGVhbHRoU25hcHNob3RFdmVudBI4CgZIZWFkZXIYASABKAsyKC5k",
            "ZWxsLnNlcmRlcy5udm1lLlBlcnNpc3RlbnRFdmVudC5IZWFkZXISLwoJRXZl",
            "bnREYXRhGAIgASgLMhwuZGVsbC5zZXJkZXMubnZtZS5IZWFsdGhJbmZvGp0C",
            "ChNGaXJtd2FyZUNvbW1pdEV2ZW50EjgKBkhlYWRlchgBIAEoCzIoLmRlbGwu",
            "c2VyZGVzLm52bWUuUGVyc2lzdGVudEV2ZW50LkhlYWRlchIbChNPbGRGaXJt",
            "d2FyZVJldmlzaW9uGAIgASgJEhsKE05ld0Zpcm13YXJlUmV2aXNpb24YAyAB",
            "KAkSHAoURmlybXdhcmVDb21taXRBY3Rpb24YBCABKAUSFAoMRmlybXdhcmVT",
            "bG90GAUgASgFEhYKDlN0YXR1c0NvZGVUeXBlGAYgASgFEhYKDlN0YXR1c1Jl",
            "dHVybmVkGAcgASgFEi4KJlZlbmRvckFzc2lnbmVkRmlybXdhcmVDb21taXRS",
            "ZXN1bHRDb2RlGAggASgFGqcBChRUaW1lc3RhbXBDaGFuZ2VFdmVudBI4CgZI",
            "ZWFkZXIYASABKAsyKC5kZWxsLnNlcmRlcy5udm1lLlBlcnNpc3RlbnRFdmVu",
            "dC5IZWFkZXISNQoRUHJldmlvdXNUaW1lc3RhbXAYAiABKAsyGi5nb29nbGUu",
            "cHJvdG9idWYuVGltZXN0YW1wEh4KFk1pbGxpc2Vjb25kc1NpbmNlUmVzZXQY",
            "AyABKAMaswMKE1Bvd2VyT25PclJlc2V0RXZlbnQSOAoGSGVhZGVyGAEgASgL",
            "MiguZGVsbC5zZXJkZXMubnZtZS5QZXJzaXN0ZW50RXZlbnQuSGVhZGVyEhgK",
            "EEZpcm13YXJlUmV2aXNpb24YAiABKAkSZwoURkNvbnRyb2xsZXJSZXNldElu",
            "Zm8YAyADKAsySS5kZWxsLnNlcmRlcy5udm1lLlBlcnNpc3RlbnRFdmVudC5Q",
            "b3dlck9uT3JSZXNldEV2ZW50LkNvbnRyb2xsZXJSZXNldEluZm8a3gEKE0Nv",
            "bnRyb2xsZXJSZXNldEluZm8SFAoMQ29udHJvbGxlcklkGAEgASgFEhoKEkZp",
            "cm13YXJlQWN0aXZhdGlvbhgCIAEoBRIbChNPcGVyYXRpb25JblByb2dyZXNz",
            "GAMgASgFEhwKFENvbnRyb2xsZXJQb3dlckN5Y2xlGBAgASgNEhsKE1Bvd2Vy",
            "T25NaWxsaXNlY29uZHMYESABKAMSNwoTQ29udHJvbGxlclRpbWVzdGFtcBgS",
            "IAEoCzIaLmdvb2dsZS5wcm90b2J1Zi5UaW1lc3RhbXBKBAgEEBAa+gcKFU52",
            "bUhhcmR3YXJlRXJyb3JFdmVudBI4CgZIZWFkZXIYASABKAsyKC5kZWxsLnNl",
            "cmRlcy5udm1lLlBlcnNpc3RlbnRFdmVudC5IZWFkZXISZAoJRXZlbnRDb2Rl",
            "GAIgASgOMlEuZGVsbC5zZXJkZXMubnZtZS5QZXJzaXN0ZW50RXZlbnQuTnZt",
            "SGFyZHdhcmVFcnJvckV2ZW50Lk52bUhhcmR3YXJlRXJyb3JFdmVudENvZGUS",
            "GAoOVW5zYWZlU2h1dGRvd24YJiABKAxIABIjChlVbnNhZmVTaHV0ZG93bkFw",
            "cHJveGltYXRlGCcgASgBSAEiuAUKGU52bUhhcmR3YXJlRXJyb3JFdmVudENv",
            "ZGUSKQolTlZNX0hBUkRXQVJFX0VSUk9SX0VWRU5UX0NPREVfVU5LTk9XThAA",
            "EjgKNE5WTV9IQVJEV0FSRV9FUlJPUl9FVkVOVF9DT0RFX1BDSUVfQ09SUkVD",
            "VEFCTEVfRVJST1IQARJECkBOVk1fSEFSRFdBUkVfRVJST1JfRVZFTlRfQ09E",
            "RV9QQ0lFX1VOQ09SUkVDVEFCTEVfTk9OX0ZBVEFMX0VSUk9SEAISQAo8TlZN",
            "X0hBUkRXQVJFX0VSUk9SX0VWRU5UX0NPREVfUENJRV9VTkNPUlJFQ1RBQkxF",
            "X0ZBVEFMX0VSUk9SEAMSOQo1TlZNX0hBUkRXQVJFX0VSUk9SX0VWRU5UX0NP",
            "REVfUENJRV9MSU5LX1NUQVRVU19DSEFOR0UQBBI2CjJOVk1fSEFSRFdBUkVf",
            "RVJST1JfRVZFTlRfQ09ERV9QQ0lFX0xJTktfTk9UX0FDVElWRRAFEjwKOE5W",
            "TV9IQVJEV0FSRV9FUlJPUl9FVkVOVF9DT0RFX0NSSVRJQ0FMX1dBUk5JTkdf",
            "Q09ORElUSU9OEAYSTApITlZNX0hBUkRXQVJFX0VSUk9SX0VWRU5UX0NPREVf",
            "RU5EVVJBTkNFX0dST1VQX0NSSVRJQ0FMX1dBUk5JTkdfQ09ORElUSU9OEAcS",
            "MQotTlZNX0hBUkRXQVJFX0VSUk9SX0VWRU5UX0NPREVfVU5TQUZFX1NIVVRE",
            "T1dOEAgSOQo1TlZNX0hBUkRXQVJFX0VSUk9SX0VWRU5UX0NPREVfQ09OVFJP",
            "TExFUl9GQVRBTF9TVEFUVVMQCRJBCj1OVk1fSEFSRFdBUkVfRVJST1JfRVZF",
            "TlRfQ09ERV9NRURJQV9BTkRfREFUQV9JTlRFR1JJVFlfU1RBVFVTEApCHQob",
            "QWRkaXRpb25hbEhhcmR3YXJlRXJyb3JJbmZvQigKJkFkZGl0aW9uYWxIYXJk",
            "d2FyZUVycm9ySW5mb0FwcHJveGltYXRlIvwEChNQZXJzaXN0ZW50RXZlbnRU",
            "eXBlEiEKHVBFUlNJU1RFTlRfRVZFTlRfVFlQRV9VTktOT1dOEAASKQolUEVS",
            "U0lTVEVOVF9FVkVOVF9UWVBFX0hFQUxUSF9TTkFQU0hPVBABEikKJVBFUlNJ",
            "U1RFTlRfRVZFTlRfVFlQRV9GSVJNV0FSRV9DT01NSVQQAhIqCiZQRVJTSVNU",
            "RU5UX0VWRU5UX1RZUEVfVElNRVNUQU1QX0NIQU5HRRADEisKJ1BFUlNJU1RF",
            "TlRfRVZFTlRfVFlQRV9QT1dFUl9PTl9PUl9SRVNFVBAEEiwKKFBFUlNJU1RF",
            "TlRfRVZFTlRfVFlQRV9OVk1fSEFSRFdBUkVfRVJST1IQBRIqCiZQRVJTSVNU",
            "RU5UX0VWRU5UX1RZUEVfQ0hBTkdFX05BTUVTUEFDRRAGEioKJlBFUlNJU1RF",
            "TlRfRVZFTlRfVFlQRV9GT1JNQVRfTlZNX1NUQVJUEAcSLworUEVSU0lTVEVO",
            "VF9FVkVOVF9UWVBFX0ZPUk1BVF9OVk1fQ09NUExFVElPThAIEigKJFBFUlNJ",
            "U1RFTlRfRVZFTlRfVFlQRV9TQU5JVElaRV9TVEFSVBAJEi0KKVBFUlNJU1RF",
            "TlRfRVZFTlRfVFlQRV9TQU5JVElaRV9DT01QTEVUSU9OEAoSJQohUEVSU0lT",
            "VEVOVF9FVkVOVF9UWVBFX1NFVF9GRUFUVVJFEAsSLworUEVSU0lTVEVOVF9F",
            "VkVOVF9UWVBFX1RFTEVNRVRSWV9MT0dfQ1JFQVRFRBAMEisKJ1BFUlNJU1RF",
            "TlRfRVZFTlRfVFlQRV9USEVSTUFMX0VYQ1VSU0lPThANQgcKBWV2ZW50Ir4E",
            "ChJQZXJzaXN0ZW50RXZlbnRMb2cSPAoHRkhlYWRlchgBIAEoCzIrLmRlbGwu",
            "c2VyZGVzLm52bWUuUGVyc2lzdGVudEV2ZW50TG9nLkhlYWRlchIwCgVFdmVu",
            "dBgCIAMoCzIhLmRlbGwuc2VyZGVzLm52bWUuUGVyc2lzdGVudEV2ZW50GrcD",
            "CgZIZWFkZXISFQoNTG9nSWRlbnRpZmllchgBIAEoBRIbChNUb3RhbE51bWJl",
            "ck9mRXZlbnRzGAUgASgNEhYKDlRvdGFsTG9nTGVuZ3RoGAYgASgEEhMKC0xv",
            "Z1JldmlzaW9uGAcgASgFEhcKD0xvZ0hlYWRlckxlbmd0aBgJIAEoBRItCglU",
            "aW1lc3RhbXAYCiABKAsyGi5nb29nbGUucHJvdG9idWYuVGltZXN0YW1wEhQK",
            "DFBvd2VyT25Ib3VycxgLIAEoDBIXCg9Qb3dlckN5Y2xlQ291bnQYDCABKAQS",
            "EwoLUGNpVmVuZG9ySWQYDSABKAUSHAoUUGNpU3Vic3lzdGVtVmVuZG9ySWQY",
            "DiABKAUSFAoMU2VyaWFsTnVtYmVyGA8gASgJEhMKC01vZGVsTnVtYmVyGBAg",
            "ASgJEiUKHU52bVN1YnN5c3RlbU52bWVRdWFsaWZpZWROYW1lGBEgASgJEh0K",
            "FVN1cHBvcnRlZEV2ZW50c0JpdG1hcBh+IAEoDBIfChdQb3dlck9uSG91cnNB",
            "cHByb3hpbWF0ZRh/IAEoAUoECAIQBUoECAgQCUoECBIQfiKBAQoWUGVyc2lz",
            "dGVudEV2ZW50TG9nTG9yZRIlCgdQcmVsdWRlGAEgASgLMhQuZGVsbC5zZXJk",
            "ZXMuUHJlbHVkZRJAChJQZXJzaXN0ZW50RXZlbnRMb2cYAiABKAsyJC5kZWxs",
            "LnNlcmRlcy5udm1lLlBlcnNpc3RlbnRFdmVudExvZyJRChdQZXJzaXN0ZW50",
            "RXZlbnRMb2dDcmF0ZRI2CgRMb3JlGAEgAygLMiguZGVsbC5zZXJkZXMubnZt",
            "ZS5QZXJzaXN0ZW50RXZlbnRMb2dMb3JlIoAEChNQZXJzaXN0ZW50RXZlbnRO",
            "ZXdzEj8KClBhZ2VIZWFkZXIYASABKAsyKy5kZWxsLnNlcmRlcy5udm1lLlBl",
            "cnNpc3RlbnRFdmVudExvZy5IZWFkZXISUgoTSGVhbHRoU25hcHNob3RFdmVu",
            "dBgfIAEoCzI1LmRlbGwuc2VyZGVzLm52bWUuUGVyc2lzdGVudEV2ZW50Lkhl",
            "YWx0aFNuYXBzaG90RXZlbnQSUgoTRmlybXdhcmVjb21taXRFdmVudBggIAEo",
            "CzI1LmRlbGwuc2VyZGVzLm52bWUuUGVyc2lzdGVudEV2ZW50LkZpcm13YXJl",
            "Q29tbWl0RXZlbnQSVAoUVGltZXN0YW1wQ2hhbmdlRXZlbnQYISABKAsyNi5k",
            "ZWxsLnNlcmRlcy5udm1lLlBlcnNpc3RlbnRFdmVudC5UaW1lc3RhbXBDaGFu",
            "Z2VFdmVudBJSChNQb3dlck9uT3JSZXNldEV2ZW50GCIgASgLMjUuZGVsbC5z",
            "ZXJkZXMubnZtZS5QZXJzaXN0ZW50RXZlbnQuUG93ZXJPbk9yUmVzZXRFdmVu",
            "dBJWChVOdm1IYXJkd2FyZUVycm9yRXZlbnQYIyABKAsyNy5kZWxsLnNlcmRl",
            "cy5udm1lLlBlcnNpc3RlbnRFdmVudC5Odm1IYXJkd2FyZUVycm9yRXZlbnQi",
            "cwoZUGVyc2lzdGVudEV2ZW50TmV3c1NhbXBsZRIzCgREYXRhGAEgASgLMiUu",
            "ZGVsbC5zZXJkZXMubnZtZS5QZXJzaXN0ZW50RXZlbnROZXdzEiEKBUd1Z2lk",
            "GAIgASgLMhIuZGVsbC5zZXJkZXMuR3VnaWQiWgoaUGVyc2lzdGVudEV2ZW50",
            "TmV3c1NhbXBsZXMSPAoHU2FtcGxlcxgBIAMoCzIrLmRlbGwuc2VyZGVzLm52",
            "bWUuUGVyc2lzdGVudEV2ZW50TmV3c1NhbXBsZUITqgIQRGVsbC5TZXJkZXMu",
            "TnZtZWIGcHJvdG8z"));
    }
    #endregion
  }
}
#endregion Designer generated code
