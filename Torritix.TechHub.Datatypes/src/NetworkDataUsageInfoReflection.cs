using Google.Protobuf;
using Google.Protobuf.Reflection;
using Google.Protobuf.WellKnownTypes;

namespace Torritix.TechHub.Datatypes
{
    /// <summary>
    /// Holds the file descriptor of NetworkDataUsageInfo.proto, which the network analysis's descriptor (077) imports:
    /// the datatypes' package (read off another datatype's descriptor), the per-application usage that the analysis
    /// repeats and the <see cref="NetworkDataUsageInfo"/> message, with the fields that the privacy plugin (051) masks.
    /// </summary>
    public static class NetworkDataUsageInfoReflection
    {
        public static FileDescriptor Descriptor { get; }

        static NetworkDataUsageInfoReflection()
        {
            var package = CpuStaticInfoReflection.Descriptor.Package;
            var file = new FileDescriptorProto { Name = "NetworkDataUsageInfo.proto", Package = package, Syntax = "proto3" };
            file.Dependency.Add("google/protobuf/wrappers.proto");
            file.MessageType.Add(new DescriptorProto
            {
                Name = nameof(ApplicationInfoWithNetworkUsage),
                Field = { new FieldDescriptorProto { Name = "ModulePath", JsonName = "ModulePath", Number = 1, Label = FieldDescriptorProto.Types.Label.Optional, Type = FieldDescriptorProto.Types.Type.Message, TypeName = ".google.protobuf.StringValue" } },
            });
            file.MessageType.Add(new DescriptorProto
            {
                Name = nameof(NetworkDataUsageInfo),
                Field = { new FieldDescriptorProto { Name = "AppDataUsage", JsonName = "AppDataUsage", Number = 1, Label = FieldDescriptorProto.Types.Label.Repeated, Type = FieldDescriptorProto.Types.Type.Message, TypeName = $".{package}.{nameof(ApplicationInfoWithNetworkUsage)}" } },
            });
            Descriptor = FileDescriptor.FromGeneratedCode(file.ToByteArray(), [WrappersReflection.Descriptor],
                new GeneratedClrTypeInfo(null, null,
                [
                    new GeneratedClrTypeInfo(typeof(ApplicationInfoWithNetworkUsage), ApplicationInfoWithNetworkUsage.Parser, ["ModulePath"], null, null, null, null),
                    new GeneratedClrTypeInfo(typeof(NetworkDataUsageInfo), NetworkDataUsageInfo.Parser, ["AppDataUsage"], null, null, null, null),
                ]));
        }
    }
}
