using Google.Protobuf;
using Google.Protobuf.Reflection;

namespace Torritix.TechHub.Datatypes
{
    /// <summary>
    /// The kind of a fan's sensor; the fan analysis (077) names it. No file of this program names its values: it holds
    /// the zero value that a descriptor's enum must have, named as the datatypes name theirs.
    /// </summary>
    public enum FanSensorType
    {
        [OriginalName("FanSensorTypeUnknown")] Unknown = 0,
    }

    /// <summary>
    /// Holds the file descriptor of FanData.proto as the fan analysis's descriptor imports it: the datatypes' package
    /// (read off another datatype's descriptor) with the <see cref="FanSensorType"/> enum.
    /// </summary>
    public static class FanDataReflection
    {
        public static FileDescriptor Descriptor { get; }

        static FanDataReflection()
        {
            var file = new FileDescriptorProto { Name = "FanData.proto", Package = CpuStaticInfoReflection.Descriptor.Package, Syntax = "proto3" };
            file.EnumType.Add(new EnumDescriptorProto { Name = nameof(FanSensorType), Value = { new EnumValueDescriptorProto { Name = "FanSensorTypeUnknown", Number = 0 } } });
            Descriptor = FileDescriptor.FromGeneratedCode(file.ToByteArray(), [], new GeneratedClrTypeInfo([typeof(FanSensorType)], null, null));
        }
    }
}
