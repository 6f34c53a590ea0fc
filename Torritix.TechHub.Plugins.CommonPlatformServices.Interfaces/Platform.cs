using System.Runtime.InteropServices;

namespace Torritix.TechHub.Plugins.CommonPlatformServices.Interfaces;

/// <summary>
/// The x86 register file handed to a BIOS call: the same bytes seen as dwords (D), words (W) and
/// bytes (H), as the firmware reads them.
/// </summary>
[StructLayout(LayoutKind.Explicit)]
public struct Regs
{
	[FieldOffset(0)] public DwordRegs D;
	[FieldOffset(0)] public WordRegs W;
	[FieldOffset(0)] public ByteRegs H;
}

[StructLayout(LayoutKind.Explicit)]
public struct DwordRegs
{
	[FieldOffset(0)] public uint Eax;
	[FieldOffset(4)] public uint Ebx;
	[FieldOffset(8)] public uint Ecx;
	[FieldOffset(12)] public uint Edx;
}

[StructLayout(LayoutKind.Explicit)]
public struct WordRegs
{
	[FieldOffset(0)] public ushort Ax;
	[FieldOffset(4)] public ushort Bx;
	[FieldOffset(8)] public ushort Cx;
	[FieldOffset(12)] public ushort Dx;
}

[StructLayout(LayoutKind.Explicit)]
public struct ByteRegs
{
	[FieldOffset(0)] public byte Al;
	[FieldOffset(1)] public byte Ah;
	[FieldOffset(4)] public byte Bl;
	[FieldOffset(5)] public byte Bh;
	[FieldOffset(8)] public byte Cl;
	[FieldOffset(9)] public byte Ch;
	[FieldOffset(12)] public byte Dl;
	[FieldOffset(13)] public byte Dh;
}

/// <summary>Sends A3 BIOS calls (SMI or the BIOS interface).</summary>
public interface IA3Caller
{
	void ExecSmi(ref Regs regs);

	void SendA3WithRetBuff(ref Regs regs, uint bufferSize);

	bool IsCommandSuccess(ushort ax);
}

public enum ThermalType
{
	Unknown,
	Cpu,
	Gpu,
	Ambient,
	Skin,
}

/// <summary>Commands of the temperature zone trending; any but Stop goes to the firmware as its value.</summary>
public enum ZoneCommand : byte
{
	Stop = 0,
	Start = 1,
}

/// <summary>One reading of a sensor: its current, lowest and highest temperature in degrees Celsius.</summary>
public record TemperatureInfo(int Current, int Minimum, int Maximum);

/// <summary>One thermal sensor.</summary>
public interface IThermal
{
	int Index { get; }
	ThermalType Type { get; }
	string Name { get; }
	TemperatureInfo? GetCurrentTemperatureReading();
	int? ReadTemperatureZone();
	void ControlTemperatureZoneReadings(ZoneCommand command);
}

/// <summary>Where a battery sits; the value is the location code of the A3 battery calls.</summary>
public enum BatteryLocation : byte
{
	Unknown = 0,
	Primary = 1,
	Secondary = 2,
}

/// <summary>The ways platform data can be read.</summary>
public enum SupportedDataRetrievalInterface
{
	Wmi,
	SwSmi,
	BiosIntf,
	EcRamAccess,
	OsApi,
	EcMmio,
}

/// <summary>The callers that the platform services read platform data through.</summary>
public interface IDataRetrieverMethodsSet
{
	object EcRamAccessor { get; }
	object OsApiCaller { get; }
	object EcMmioCaller { get; }
}

/// <summary>Reads EC memory-mapped registers.</summary>
public interface IMmioCaller
{
	byte[] SendRequest(byte[] request);
}

/// <summary>Queries the operating system's WMI classes.</summary>
public interface IOsApiCaller
{
	Torritix.TechHub.Sdk.Common.DisposableEnumerable<System.Management.ManagementObject> MakeOsWmiQuery(string wmiNamespace, string className);
}
