using Google.Protobuf;
using Google.Protobuf.Reflection;
using Google.Protobuf.WellKnownTypes;

namespace Torritix.TechHub.AnalyticsDatatypes
{
    /// <summary>
    /// Holds the file descriptor of BatterySessionAnalysis.proto, built from the fields that the message class
    /// (<see cref="BatterySessionAnalysis"/>) writes: three float and twelve int wrapper fields, numbered in its order,
    /// in the analytics datatypes' package (see <see cref="NumericalStatisticsReflection"/>).
    /// </summary>
    public static class BatterySessionAnalysisReflection
    {
        public static FileDescriptor Descriptor { get; }

        static BatterySessionAnalysisReflection()
        {
            string[] names =
            [
                "HoursOn", "HoursOnAc", "HoursOnBattery", "NumberOfAcInsertion", "NumberOfBatteryInsertion", "NumberOfBatterySession",
                "BatterySession0To30Mins", "BatterySession31MinsTo1Hr", "BatterySession1HrTo2Hrs", "BatterySession2HrsTo3Hrs",
                "BatterySession3HrsTo4Hrs", "BatterySession4HrsTo6Hrs", "BatterySession6HrsTo8Hrs", "BatterySession8HrsTo12Hrs",
                "BatterySessionGreaterThanOrEqualTo12Hrs",
            ];
            var message = new DescriptorProto { Name = nameof(BatterySessionAnalysis) };
            for (int i = 0; i < names.Length; i++)
            {
                message.Field.Add(new FieldDescriptorProto
                {
                    Name = names[i],
                    JsonName = names[i],
                    Number = i + 1,
                    Label = FieldDescriptorProto.Types.Label.Optional,
                    Type = FieldDescriptorProto.Types.Type.Message,
                    TypeName = i < 3 ? ".google.protobuf.FloatValue" : ".google.protobuf.Int32Value",
                });
            }

            var file = new FileDescriptorProto
            {
                Name = "BatterySessionAnalysis.proto",
                Package = NumericalStatisticsReflection.Descriptor.Package,
                Syntax = "proto3",
                Dependency = { "google/protobuf/wrappers.proto" },
                MessageType = { message },
            };
            Descriptor = FileDescriptor.FromGeneratedCode(file.ToByteArray(), [WrappersReflection.Descriptor],
                new GeneratedClrTypeInfo(null, null,
                [
                    new GeneratedClrTypeInfo(typeof(BatterySessionAnalysis), BatterySessionAnalysis.Parser, names, null, null, null, null),
                ]));
        }
    }
}
