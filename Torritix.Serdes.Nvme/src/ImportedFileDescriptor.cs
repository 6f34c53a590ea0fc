using Google.Protobuf;
using Google.Protobuf.Reflection;

namespace Torritix.Serdes
{
    /// <summary>
    /// Builds a file that a held descriptor imports and no part holds (the Gugid, Prelude, ePpid and HealthInfo
    /// files). Its name is the importing descriptor's import at that index, its package the one of the fields that
    /// name the message, and it holds that one message with no field, as no file of this program names one.
    /// </summary>
    internal static class ImportedFileDescriptor
    {
        internal static FileDescriptor Build(byte[] importer, int index, Type message, MessageParser parser)
        {
            var file = FileDescriptorProto.Parser.ParseFrom(importer);
            var typeName = Fields(file.MessageType).Select(f => f.TypeName).First(t => t.EndsWith("." + message.Name, StringComparison.Ordinal));
            var imported = new FileDescriptorProto { Name = file.Dependency[index], Package = typeName[1..typeName.LastIndexOf('.')], Syntax = "proto3" };
            imported.MessageType.Add(new DescriptorProto { Name = message.Name });
            return FileDescriptor.FromGeneratedCode(imported.ToByteArray(), [],
                new GeneratedClrTypeInfo(null, null, [new GeneratedClrTypeInfo(message, parser, [], null, null, null, null)]));
        }

        private static IEnumerable<FieldDescriptorProto> Fields(IEnumerable<DescriptorProto> messages) =>
            messages.SelectMany(m => m.Field.Concat(Fields(m.NestedType)));
    }
}
