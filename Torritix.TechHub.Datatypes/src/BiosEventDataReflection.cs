using Google.Protobuf;
using Google.Protobuf.Reflection;
using Google.Protobuf.WellKnownTypes;

namespace Torritix.TechHub.Datatypes
{
    /// <summary>
    /// Holds the file descriptor of BiosEventData.proto, built from its descriptor message.
    /// </summary>
    public static partial class BiosEventDataReflection
    {
        public static FileDescriptor Descriptor { get; }

        static BiosEventDataReflection()
        {
            const string package = "Torritix.TechHub.Datatypes";
            var file = new FileDescriptorProto { Name = "BiosEventData.proto", Package = package, Syntax = "proto3" };
            file.Options = new Google.Protobuf.Reflection.FileOptions { CsharpNamespace = package };
            file.Dependency.Add("google/protobuf/timestamp.proto");
            file.Dependency.Add("google/protobuf/wrappers.proto");
            file.EnumType.Add(Enum("ChargerEventCause", ("Unknown", 0), ("LessThanSysMin", 1), ("LessThanExpCharge", 2), ("LessThanSysNvdc", 3), ("DockLessThanSysMin", 4), ("NbLessThanSysMin", 5), ("DockLessThanExpCharge", 6), ("NbLessThanExpCharge", 7), ("DockUnknonw", 8), ("NbUnknown", 9), ("NonPdPort", 10), ("OverPowerRequest", 11), ("DockOnNonPowerPort", 12), ("OverCurrent", 13), ("MultiplePowerSources", 14)));
            file.EnumType.Add(Enum("SystemImpact", ("UnknownImpact", 0), ("NotEnoughPowerToRun", 1), ("BatteryNoCharge", 2), ("SystemThrottled", 3), ("BatteryChargeSlow", 4), ("NoExpressCharge", 5)));
            var biosEventData = new DescriptorProto { Name = "BiosEventData" };
            biosEventData.Field.Add(Field("Type", 1, FieldDescriptorProto.Types.Type.Enum, ".Torritix.TechHub.Datatypes.BiosEventData.EventType", FieldDescriptorProto.Types.Label.Optional));
            biosEventData.Field.Add(Field("RawData", 2, FieldDescriptorProto.Types.Type.Bytes, null, FieldDescriptorProto.Types.Label.Optional));
            biosEventData.Field.Add(Field("TimeStamp", 3, FieldDescriptorProto.Types.Type.Message, ".google.protobuf.Timestamp", FieldDescriptorProto.Types.Label.Optional));
            biosEventData.EnumType.Add(Enum("EventType", ("Unknown", 0), ("Acsti", 1), ("SystemEvent", 2)));
            file.MessageType.Add(biosEventData);
            var chargerBiosEventInfo = new DescriptorProto { Name = "ChargerBiosEventInfo" };
            chargerBiosEventInfo.Field.Add(Field("Timestamp", 1, FieldDescriptorProto.Types.Type.Message, ".google.protobuf.Timestamp", FieldDescriptorProto.Types.Label.Optional));
            chargerBiosEventInfo.Field.Add(Field("AttachedAdapterWattage", 2, FieldDescriptorProto.Types.Type.Message, ".google.protobuf.UInt32Value", FieldDescriptorProto.Types.Label.Optional));
            chargerBiosEventInfo.Field.Add(Field("MinimumRequiredAdapterWattage", 3, FieldDescriptorProto.Types.Type.Message, ".google.protobuf.UInt32Value", FieldDescriptorProto.Types.Label.Optional));
            chargerBiosEventInfo.Field.Add(Field("Impacts", 4, FieldDescriptorProto.Types.Type.Enum, ".Torritix.TechHub.Datatypes.SystemImpact", FieldDescriptorProto.Types.Label.Repeated));
            chargerBiosEventInfo.Field.Add(Field("Causes", 5, FieldDescriptorProto.Types.Type.Enum, ".Torritix.TechHub.Datatypes.ChargerEventCause", FieldDescriptorProto.Types.Label.Repeated));
            file.MessageType.Add(chargerBiosEventInfo);

            Descriptor = FileDescriptor.FromGeneratedCode(file.ToByteArray(), [TimestampReflection.Descriptor, WrappersReflection.Descriptor],
                new GeneratedClrTypeInfo([typeof(ChargerEventCause), typeof(SystemImpact)], null,
                [
                    new GeneratedClrTypeInfo(typeof(BiosEventData), BiosEventData.Parser, ["Type", "RawData", "TimeStamp"], null, [typeof(BiosEventData.Types.EventType)], null, null),
                    new GeneratedClrTypeInfo(typeof(ChargerBiosEventInfo), ChargerBiosEventInfo.Parser, ["Timestamp", "AttachedAdapterWattage", "MinimumRequiredAdapterWattage", "Impacts", "Causes"], null, null, null, null),
                ]));
        }

        private static EnumDescriptorProto Enum(string name, params (string Name, int Number)[] values)
        {
            var type = new EnumDescriptorProto { Name = name };
            foreach (var (valueName, number) in values)
            {
                type.Value.Add(new EnumValueDescriptorProto { Name = valueName, Number = number });
            }

            return type;
        }

        private static FieldDescriptorProto Field(string name, int number, FieldDescriptorProto.Types.Type type, string typeName, FieldDescriptorProto.Types.Label label)
        {
            var field = new FieldDescriptorProto { Name = name, Number = number, Type = type, JsonName = name, Label = label };
            if (typeName != null)
            {
                field.TypeName = typeName;
            }

            return field;
        }
    }
}