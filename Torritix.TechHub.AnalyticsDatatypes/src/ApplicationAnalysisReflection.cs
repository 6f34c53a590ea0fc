using Google.Protobuf;
using Google.Protobuf.Reflection;
using Google.Protobuf.WellKnownTypes;

namespace Torritix.TechHub.AnalyticsDatatypes
{
    /// <summary>
    /// Holds the file descriptor of ApplicationAnalysis.proto, in the analytics datatypes' package (see
    /// <see cref="NumericalStatisticsReflection"/>), with the one field that a file of this program names: the image
    /// path that the privacy plugin (051) masks.
    /// </summary>
    public static class ApplicationAnalysisReflection
    {
        public static FileDescriptor Descriptor { get; }

        static ApplicationAnalysisReflection()
        {
            var file = new FileDescriptorProto
            {
                Name = "ApplicationAnalysis.proto",
                Package = NumericalStatisticsReflection.Descriptor.Package,
                Syntax = "proto3",
                Dependency = { "google/protobuf/wrappers.proto" },
                MessageType =
                {
                    new DescriptorProto
                    {
                        Name = nameof(ApplicationAnalysis),
                        Field = { new FieldDescriptorProto { Name = "ImagePath", JsonName = "ImagePath", Number = 1, Label = FieldDescriptorProto.Types.Label.Optional, Type = FieldDescriptorProto.Types.Type.Message, TypeName = ".google.protobuf.StringValue" } },
                    },
                },
            };
            Descriptor = FileDescriptor.FromGeneratedCode(file.ToByteArray(), [WrappersReflection.Descriptor],
                new GeneratedClrTypeInfo(null, null,
                [
                    new GeneratedClrTypeInfo(typeof(ApplicationAnalysis), ApplicationAnalysis.Parser, ["ImagePath"], null, null, null, null),
                ]));
        }
    }
}
