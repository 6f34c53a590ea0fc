using Google.Protobuf;
using Google.Protobuf.Reflection;

namespace Torritix.TechHub.Datatypes
{
    /// <summary>
    /// Holds the file descriptor of the system information datatypes, built from its descriptor message.
    /// </summary>
    public static partial class SystemInformationReflection
    {
        public static FileDescriptor Descriptor { get; }

        static SystemInformationReflection()
        {
            const string package = "Torritix.TechHub.Datatypes";
            var file = new FileDescriptorProto { Name = "SystemInformation.proto", Package = package, Syntax = "proto3" };
            file.Options = new Google.Protobuf.Reflection.FileOptions { CsharpNamespace = package };
            file.MessageType.Add(new DescriptorProto { Name = "SystemInformation", Field = { Field("Hostname", 1), Field("AssetTag", 2) } });
            file.MessageType.Add(new DescriptorProto { Name = "OperatingSystemInfo", Field = { Field("Name", 1), Field("Version", 2) } });

            Descriptor = FileDescriptor.FromGeneratedCode(file.ToByteArray(), [],
                new GeneratedClrTypeInfo(null, null,
                [
                    new GeneratedClrTypeInfo(typeof(SystemInformation), SystemInformation.Parser, ["Hostname", "AssetTag"], null, null, null, null),
                    new GeneratedClrTypeInfo(typeof(OperatingSystemInfo), OperatingSystemInfo.Parser, ["Name", "Version"], null, null, null, null),
                ]));
        }

        private static FieldDescriptorProto Field(string name, int number) =>
            new() { Name = name, Number = number, Type = FieldDescriptorProto.Types.Type.String, JsonName = name, Label = FieldDescriptorProto.Types.Label.Optional };
    }
}
