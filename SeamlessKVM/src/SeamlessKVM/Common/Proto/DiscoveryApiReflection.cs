/*
 * Builds the protobuf FileDescriptor for the discovery protocol, holding CommandPing, CommandPong
 * and the BaseDiscoveryCommand envelope with its nested Type enum. The static constructor decodes
 * the embedded descriptor bytes once and links each message to its C# class, parser and property
 * names. The message classes use Descriptor for reflection and for parsing.
 */
#pragma warning disable 1591, 0612, 3021, 8981
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace SeamlessKVM.Common.Proto {

  /// <summary>Holder for reflection information generated from DiscoveryApi.proto</summary>
  public static partial class DiscoveryApiReflection {

    #region Descriptor
    /// <summary>File descriptor for DiscoveryApi.proto</summary>
    public static pbr::FileDescriptor Descriptor {
      get { return descriptor; }
    }
    /// <summary>
    /// Assigned once in the static constructor, which the runtime runs before the first read of
    /// Descriptor.
    /// </summary>
    private static pbr::FileDescriptor descriptor;

    static DiscoveryApiReflection() {
      // The base64 text is the serialized descriptor. Its pieces must be concatenated in this
      // exact order before decoding.
      byte[] descriptorData = global::System.Convert.FromBase64String(
          string.Concat(
            "ChJEaXNjb3ZlcnlBcGkucHJvdG8SGFNlYW1sZXNzS1ZNLkNvbW1vbi5Qcm90",
            "byKLAQoLQ29tbWFuZFBpbmcSHgoWcHJvdG9jb2xfbWFqb3JfdmVyc2lvbhgB",
            "IAEoDRIeChZwcm90b2NvbF9taW5vcl92ZXJzaW9uGAIgASgNEhQKDGhhc19j",
            "cml0ZXJpYRgDIAEoCBISCgptb25pdG9yX2lkGAQgASgJEhIKCmNsaWVudF9p",
            "ZHMYBSADKAkiiQEKC0NvbW1hbmRQb25nEhEKCWNsaWVudF9pZBgBIAEoCRIT",
            "CgtjbGllbnRfbmFtZRgCIAEoCRISCgpjbHVzdGVyX2lkGAMgASgJEhQKDGNs",
            "dXN0ZXJfbmFtZRgEIAEoCRIRCglpc19vbmxpbmUYBSABKAgSFQoNaXNTYW1l",
            "TW9uaXRvchgGIAEoCCKcAgoUQmFzZURpc2NvdmVyeUNvbW1hbmQSEgoKcmVw",
            "b3J0X3RhZxgBIAEoCRJBCgR0eXBlGAIgASgOMjMuU2VhbWxlc3NLVk0uQ29t",
            "bW9uLlByb3RvLkJhc2VEaXNjb3ZlcnlDb21tYW5kLlR5cGUSOAoEcGluZxgD",
            "IAEoCzIlLlNlYW1sZXNzS1ZNLkNvbW1vbi5Qcm90by5Db21tYW5kUGluZ0gA",
            "iAEBEjgKBHBvbmcYBCABKAsyJS5TZWFtbGVzc0tWTS5Db21tb24uUHJvdG8u",
            "Q29tbWFuZFBvbmdIAYgBASInCgRUeXBlEgsKB0lOVkFMSUQQABIICgRQSU5H",
            "EAESCAoEUE9ORxACQgcKBV9waW5nQgcKBV9wb25nYgZwcm90bzM="));
      // The empty dependency array means the descriptor imports no other proto files. Each
      // GeneratedClrTypeInfo lists a message's C# properties, and the BaseDiscoveryCommand entry
      // also names Ping and Pong as oneofs and registers its Type enum.
      descriptor = pbr::FileDescriptor.FromGeneratedCode(descriptorData,
          new pbr::FileDescriptor[] { },
          new pbr::GeneratedClrTypeInfo(null, null, new pbr::GeneratedClrTypeInfo[] {
            new pbr::GeneratedClrTypeInfo(typeof(global::SeamlessKVM.Common.Proto.CommandPing), global::SeamlessKVM.Common.Proto.CommandPing.Parser, new[]{ "ProtocolMajorVersion", "ProtocolMinorVersion", "HasCriteria", "MonitorId", "ClientIds" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::SeamlessKVM.Common.Proto.CommandPong), global::SeamlessKVM.Common.Proto.CommandPong.Parser, new[]{ "ClientId", "ClientName", "ClusterId", "ClusterName", "IsOnline", "IsSameMonitor" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::SeamlessKVM.Common.Proto.BaseDiscoveryCommand), global::SeamlessKVM.Common.Proto.BaseDiscoveryCommand.Parser, new[]{ "ReportTag", "Type", "Ping", "Pong" }, new[]{ "Ping", "Pong" }, new[] { typeof(global::SeamlessKVM.Common.Proto.BaseDiscoveryCommand.Types.Type) }, null, null)
          }));
    }
    #endregion

  }
}

#endregion Designer generated code
