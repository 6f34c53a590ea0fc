using Google.Protobuf;
using Google.Protobuf.Reflection;

namespace Torritix.TechHub.AnalyticsDatatypes
{
    /// <summary>
    /// Holds the file descriptor of NumericalStatistics.proto, which the fan, GPU and memory analyses' descriptors
    /// import. Its package sits beside the datatypes' package (read off a datatype's descriptor), as those descriptors
    /// name it; the <see cref="NumericalStatistics"/> message holds no field that a file of this program names.
    /// </summary>
    public static class NumericalStatisticsReflection
    {
        public static FileDescriptor Descriptor { get; }

        static NumericalStatisticsReflection()
        {
            var datatypes = Torritix.TechHub.Datatypes.CpuStaticInfoReflection.Descriptor.Package;
            var file = new FileDescriptorProto
            {
                Name = "NumericalStatistics.proto",
                Package = datatypes[..datatypes.LastIndexOf('.')] + ".AnalyticsDatatypes",
                Syntax = "proto3",
            };
            file.MessageType.Add(new DescriptorProto { Name = nameof(NumericalStatistics) });
            Descriptor = FileDescriptor.FromGeneratedCode(file.ToByteArray(), [],
                new GeneratedClrTypeInfo(null, null,
                [
                    new GeneratedClrTypeInfo(typeof(NumericalStatistics), NumericalStatistics.Parser, [], null, null, null, null),
                ]));
        }
    }
}
