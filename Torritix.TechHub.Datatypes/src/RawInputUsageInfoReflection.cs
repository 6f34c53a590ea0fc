using Google.Protobuf;
using Google.Protobuf.Reflection;
using Google.Protobuf.WellKnownTypes;

namespace Torritix.TechHub.Datatypes
{
    /// <summary>
    /// Holds the file descriptor of the raw-input usage datatypes, built from its descriptor message.
    /// </summary>
    public static partial class RawInputUsageInfoReflection
    {
        public static FileDescriptor Descriptor { get; }

        static RawInputUsageInfoReflection()
        {
            const string package = "Torritix.TechHub.Datatypes";
            var file = new FileDescriptorProto { Name = "RawInputUsageInfo.proto", Package = package, Syntax = "proto3" };
            file.Dependency.Add("google/protobuf/duration.proto");
            file.Options = new Google.Protobuf.Reflection.FileOptions { CsharpNamespace = package };
            var inputType = new EnumDescriptorProto { Name = "RawInputType" };
            string[] names = ["RawinputUndefined", "RawinputKeyboard", "RawinputMouse", "RawinputPen", "RawinputTouch"];
            for (int i = 0; i < names.Length; i++)
            {
                inputType.Value.Add(new EnumValueDescriptorProto { Name = names[i], Number = i });
            }

            file.EnumType.Add(inputType);
            file.MessageType.Add(new DescriptorProto
            {
                Name = "RawInputUsageData",
                Field =
                {
                    Field("Type", 1, FieldDescriptorProto.Types.Type.Enum, "." + package + ".RawInputType"),
                    Field("TotalUsage", 2, FieldDescriptorProto.Types.Type.Message, ".google.protobuf.Duration"),
                },
            });
            var data = Field("Data", 2, FieldDescriptorProto.Types.Type.Message, "." + package + ".RawInputUsageData");
            data.Label = FieldDescriptorProto.Types.Label.Repeated;
            file.MessageType.Add(new DescriptorProto
            {
                Name = "RawInputUsageInfo",
                Field = { Field("SamplingInterval", 1, FieldDescriptorProto.Types.Type.Message, ".google.protobuf.Duration"), data },
            });

            Descriptor = FileDescriptor.FromGeneratedCode(file.ToByteArray(), [DurationReflection.Descriptor],
                new GeneratedClrTypeInfo([typeof(RawInputType)], null,
                [
                    new GeneratedClrTypeInfo(typeof(RawInputUsageData), RawInputUsageData.Parser, ["Type", "TotalUsage"], null, null, null, null),
                    new GeneratedClrTypeInfo(typeof(RawInputUsageInfo), RawInputUsageInfo.Parser, ["SamplingInterval", "Data"], null, null, null, null),
                ]));
        }

        private static FieldDescriptorProto Field(string name, int number, FieldDescriptorProto.Types.Type type, string typeName) =>
            new() { Name = name, Number = number, Type = type, TypeName = typeName, JsonName = name, Label = FieldDescriptorProto.Types.Label.Optional };
    }
}
