/*
 * Builds the protobuf file descriptor for CpuStaticInfo.proto once, in the static constructor,
 * from embedded base64 bytes. It links that descriptor to the wrappers well-known types descriptor
 * and maps its message to the CpuStaticInfo class, its parser and its property names.
 * Reflection-based protobuf features such as JSON formatting and descriptor lookups then resolve
 * fields through it.
 */
using Google.Protobuf.Reflection;

namespace Torritix.TechHub.Datatypes
{
    /// <summary>
    /// Holder for reflection information generated from CpuStaticInfo.proto
    /// </summary>
    public static class CpuStaticInfoReflection
    {
        #region Descriptor
        /// <summary>File descriptor for CpuStaticInfo.proto</summary>
        public static FileDescriptor Descriptor
        {
            // The runtime runs the static constructor before the first access, so this never
            // returns an unbuilt descriptor.
            get { return descriptor; }
        }
        /// <summary>
        /// Assigned only in the static constructor and never changed afterwards.
        /// </summary>
        private static FileDescriptor descriptor;

        /// <summary>
        /// If decoding or building fails here, the type fails to initialize, and every later read
        /// of Descriptor throws TypeInitializationException.
        /// </summary>
        static CpuStaticInfoReflection()
        {
            // The concatenated chunks form one base64 text of the serialized descriptor, and the
            // split into chunks does not change the decoded bytes.
            byte[] descriptorData = global::System.Convert.FromBase64String(
                string.Concat(
                  "ChNDcHVTdGF0aWNJbmZvLnByb3RvEhZEZWxsLlRlY2hIdWIuRGF0YXR5cGVz",
                  "Gh5nb29nbGUvcHJvdG9idWYvd3JhcHBlcnMucHJvdG8inwkKDUNwdVN0YXRp",
                  "Y0luZm8SMgoMTWFudWZhY3R1cmVyGAEgASgLMhwuZ29vZ2xlLnByb3RvYnVm",
                  "LlN0cmluZ1ZhbHVlEioKBE5hbWUYAiABKAsyHC5nb29nbGUucHJvdG9idWYu",
                  "U3RyaW5nVmFsdWUSNwoRU29ja2V0RGVzaWduYXRpb24YAyABKAsyHC5nb29n",
                  "bGUucHJvdG9idWYuU3RyaW5nVmFsdWUSMQoLUHJvY2Vzc29ySWQYBCABKAsy",
                  "HC5nb29nbGUucHJvdG9idWYuU3RyaW5nVmFsdWUSNgoQTWF4Q2xvY2tTcGVl",
                  "ZE1IehgFIAEoCzIcLmdvb2dsZS5wcm90b2J1Zi5VSW50MzJWYWx1ZRIzCg1O",
                  "dW1iZXJPZkNvcmVzGAYgASgLMhwuZ29vZ2xlLnByb3RvYnVmLlVJbnQzMlZh",
                  "bHVlEjoKFE51bWJlck9mRW5hYmxlZENvcmVzGAcgASgLMhwuZ29vZ2xlLnBy",
                  "b3RvYnVmLlVJbnQzMlZhbHVlEj8KGU51bWJlck9mTG9naWNhbFByb2Nlc3Nv",
                  "cnMYCCABKAsyHC5nb29nbGUucHJvdG9idWYuVUludDMyVmFsdWUSMAoKR2Vu",
                  "ZXJhdGlvbhgJIAEoCzIcLmdvb2dsZS5wcm90b2J1Zi5VSW50MzJWYWx1ZRIb",
                  "ChNMZXZlbDFDYWNoZVNpemVJbktiGAogAygNEjkKE0xldmVsMkNhY2hlU2l6",
                  "ZUluS2IYCyABKAsyHC5nb29nbGUucHJvdG9idWYuVUludDMyVmFsdWUSOQoT",
                  "TGV2ZWwzQ2FjaGVTaXplSW5LYhgMIAEoCzIcLmdvb2dsZS5wcm90b2J1Zi5V",
                  "SW50MzJWYWx1ZRI7ChVOdW1iZXJPZkV4dGVuZGVkQ29yZXMYDSABKAsyHC5n",
                  "b29nbGUucHJvdG9idWYuVUludDMyVmFsdWUSQgocTnVtYmVyT2ZFbmFibGVk",
                  "RXh0ZW5kZWRDb3JlcxgOIAEoCzIcLmdvb2dsZS5wcm90b2J1Zi5VSW50MzJW",
                  "YWx1ZRJHCiFOdW1iZXJPZkV4dGVuZGVkTG9naWNhbFByb2Nlc3NvcnMYDyAB",
                  "KAsyHC5nb29nbGUucHJvdG9idWYuVUludDMyVmFsdWUSMAoKQ2FwYWJpbGl0",
                  "eRgQIAMoCzIcLmdvb2dsZS5wcm90b2J1Zi5TdHJpbmdWYWx1ZRI7ChVCaW9z",
                  "TWljcm9jb2RlUmV2aXNpb24YESABKAsyHC5nb29nbGUucHJvdG9idWYuVUlu",
                  "dDMyVmFsdWUSPgoYQ3VycmVudE1pY3JvY29kZVJldmlzaW9uGBIgASgLMhwu",
                  "Z29vZ2xlLnByb3RvYnVmLlVJbnQzMlZhbHVlEjEKC0Rlc2NyaXB0aW9uGBMg",
                  "ASgLMhwuZ29vZ2xlLnByb3RvYnVmLlN0cmluZ1ZhbHVlEjIKDkNQVVZQcm9T",
                  "dXBwb3J0GBQgASgLMhouZ29vZ2xlLnByb3RvYnVmLkJvb2xWYWx1ZRIzCg1C",
                  "YXNlRnJlcXVlbmN5GBUgASgLMhwuZ29vZ2xlLnByb3RvYnVmLlVJbnQzMlZh",
                  "bHVlYgZwcm90bzM="));
            // FromGeneratedCode resolves imported types only through the dependency array, so the
            // wrappers descriptor must be listed. The property names must follow the descriptor's
            // field order, since each name is paired with the field at the same position. The
            // trailing nulls register no oneofs, nested enums, extensions or nested types.
            descriptor = FileDescriptor.FromGeneratedCode(descriptorData,
                new FileDescriptor[] { global::Google.Protobuf.WellKnownTypes.WrappersReflection.Descriptor, },
                new GeneratedClrTypeInfo(null, null, new GeneratedClrTypeInfo[] {
                    new GeneratedClrTypeInfo(typeof(global::Torritix.TechHub.Datatypes.CpuStaticInfo), global::Torritix.TechHub.Datatypes.CpuStaticInfo.Parser, new[]{ "Manufacturer", "Name", "SocketDesignation", "ProcessorId", "MaxClockSpeedMHz", "NumberOfCores", "NumberOfEnabledCores", "NumberOfLogicalProcessors", "Generation", "Level1CacheSizeInKb", "Level2CacheSizeInKb", "Level3CacheSizeInKb", "NumberOfExtendedCores", "NumberOfEnabledExtendedCores", "NumberOfExtendedLogicalProcessors", "Capability", "BiosMicrocodeRevision", "CurrentMicrocodeRevision", "Description", "CPUVProSupport", "BaseFrequency" }, null, null, null, null)
                }));
        }
        #endregion
    }
}
