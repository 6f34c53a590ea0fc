using Google.Protobuf;
using Google.Protobuf.Reflection;
using Google.Protobuf.WellKnownTypes;

namespace Torritix.TechHub.Datatypes
{
    /// <summary>
    /// Holds the file descriptor of NetworkStaticInfo.proto, which the network analysis's descriptor (077) imports:
    /// the datatypes' package (read off another datatype's descriptor), the <see cref="PhysicalMedium"/> enum that the
    /// analysis names (no file names its values, so it holds only its zero value) and the <see cref="NetworkStaticInfo"/>
    /// message with the field that the privacy plugin (051) hashes.
    /// </summary>
    public static class NetworkStaticInfoReflection
    {
        public static FileDescriptor Descriptor { get; }

        static NetworkStaticInfoReflection()
        {
            var file = new FileDescriptorProto { Name = "NetworkStaticInfo.proto", Package = CpuStaticInfoReflection.Descriptor.Package, Syntax = "proto3" };
            file.Dependency.Add("google/protobuf/wrappers.proto");
            file.EnumType.Add(new EnumDescriptorProto { Name = nameof(PhysicalMedium), Value = { new EnumValueDescriptorProto { Name = "PhysicalMediumUnknown", Number = 0 } } });
            file.MessageType.Add(new DescriptorProto
            {
                Name = nameof(NetworkStaticInfo),
                Field = { new FieldDescriptorProto { Name = "MACAddress", JsonName = "MACAddress", Number = 1, Label = FieldDescriptorProto.Types.Label.Optional, Type = FieldDescriptorProto.Types.Type.Message, TypeName = ".google.protobuf.StringValue" } },
            });
            Descriptor = FileDescriptor.FromGeneratedCode(file.ToByteArray(), [WrappersReflection.Descriptor],
                new GeneratedClrTypeInfo([typeof(PhysicalMedium)], null,
                [
                    new GeneratedClrTypeInfo(typeof(NetworkStaticInfo), NetworkStaticInfo.Parser, ["MACAddress"], null, null, null, null),
                ]));
        }
    }
}
