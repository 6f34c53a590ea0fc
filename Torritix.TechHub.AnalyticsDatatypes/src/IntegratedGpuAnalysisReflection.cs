/*
 * Builds the protobuf file descriptor for IntegratedGpuAnalysis.proto once and exposes it through
 * a static property. The static constructor decodes embedded Base64 bytes, links them to the
 * NumericalStatistics descriptor, and registers the IntegratedGpuAnalysis type with its parser and
 * three property names.
 */
#pragma warning disable 1591, 0612, 3021, 8981
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
using Torritix.TechHub.Metadata;
using Torritix.TechHub.Metadata.Interfaces;
using Torritix.TechHub.Sdk.Common.Identifiers;
using Torritix.TechHub.Sdk.Metadata;

namespace Torritix.TechHub.AnalyticsDatatypes {

  /// <summary>Holder for reflection information generated from IntegratedGpuAnalysis.proto</summary>
  public static partial class IntegratedGpuAnalysisReflection {
    #region Descriptor
    /// <summary>File descriptor for IntegratedGpuAnalysis.proto</summary>
    public static pbr::FileDescriptor Descriptor {
      // The static constructor has already run when this getter executes, so the field is already
      // set.
      get { return descriptor; }
    }
    /// <summary>
    /// Assigned only by the static constructor.
    /// </summary>
    private static pbr::FileDescriptor descriptor;

    /// <summary>
    /// The CLR runs this once, before the first access to any static member of the class.
    /// </summary>
    static IntegratedGpuAnalysisReflection() {
      // The pieces join into one Base64 string; any edited piece changes the bytes handed to
      // FromGeneratedCode.
      byte[] descriptorData = global::System.Convert.FromBase64String(
          string.Concat(
            "ChtJbnRlZ3JhdGVkR3B1QW5hbHlzaXMucHJvdG8SH0RlbGwuVGVjaEh1Yi5B",
            "bmFseXRpY3NEYXRhdHlwZXMaGU51bWVyaWNhbFN0YXRpc3RpY3MucHJvdG8i",
            "tgIKFUludGVncmF0ZWRHcHVBbmFseXNpcxJcCh5HZnhFbmdpbmVVdGlsaXph",
            "dGlvblN0YXRpc3RpY3MYASABKAsyNC5EZWxsLlRlY2hIdWIuQW5hbHl0aWNz",
            "RGF0YXR5cGVzLk51bWVyaWNhbFN0YXRpc3RpY3MSXgogTWVkaWFFbmdpbmVV",
            "dGlsaXphdGlvblN0YXRpc3RpY3MYAiABKAsyNC5EZWxsLlRlY2hIdWIuQW5h",
            "bHl0aWNzRGF0YXR5cGVzLk51bWVyaWNhbFN0YXRpc3RpY3MSXwohUmVuZGVy",
            "RW5naW5lVXRpbGl6YXRpb25TdGF0aXN0aWNzGAMgASgLMjQuRGVsbC5UZWNo",
            "SHViLkFuYWx5dGljc0RhdGF0eXBlcy5OdW1lcmljYWxTdGF0aXN0aWNzYgZw",
            "cm90bzM="));
      // The dependency array lets type references in the encoded data resolve. The property-name
      // order must match the field order, because reflection pairs them by position.
      descriptor = pbr::FileDescriptor.FromGeneratedCode(descriptorData,
          new pbr::FileDescriptor[] { global::Torritix.TechHub.AnalyticsDatatypes.NumericalStatisticsReflection.Descriptor, },
          new pbr::GeneratedClrTypeInfo(null, null, new pbr::GeneratedClrTypeInfo[] {
            new pbr::GeneratedClrTypeInfo(typeof(global::Torritix.TechHub.AnalyticsDatatypes.IntegratedGpuAnalysis), global::Torritix.TechHub.AnalyticsDatatypes.IntegratedGpuAnalysis.Parser, new[]{ "GfxEngineUtilizationStatistics", "MediaEngineUtilizationStatistics", "RenderEngineUtilizationStatistics" }, null, null, null, null)
          }));
    }
    #endregion
  }
}

#endregion Designer generated code
