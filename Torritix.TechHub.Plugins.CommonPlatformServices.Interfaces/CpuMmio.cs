namespace Torritix.TechHub.Plugins.CommonPlatformServices.Interfaces;

/// <summary>Reads the CPU's memory-mapped registers (MCHBAR offsets).</summary>
public interface ICpuMmioCaller
{
	uint ReadCpuMmio32(int offset);
	long ReadCpuMmio64(int offset);
}

/// <summary>Marks a thermal and power data provider.</summary>
public interface ITappMarker
{
}

/// <summary>The CPU's thermal and power registers, decoded.</summary>
public interface ICpuMmioTapp
{
	ThermalStatus ThermalStatusGT { get; }
	TemperatureTarget TemperatureTarget { get; }
	uint PrimaryPlane0Temperature { get; }
	PackagePowerLimit PackagePowerLimit { get; }
	ConfigurableTDPLevel ConfigurableTDPLevel1 { get; }
	ConfigurableTDPLevel ConfigurableTDPLevel2 { get; }
}

internal static class Bits
{
	public static uint Get(ulong value, int low, int length) => (uint)((value >> low) & ((1UL << length) - 1));
}

/// <summary>A thermal status register: status and log bits, and the digital readout below the throttle point (bits 22:16).</summary>
public class ThermalStatus(byte[] bytes)
{
	private readonly uint _value = System.BitConverter.ToUInt32(bytes, 0);
	public bool ThermalStatusActive => Bits.Get(_value, 0, 1) == 1;
	public bool ThermalStatusLog => Bits.Get(_value, 1, 1) == 1;
	public uint DigitalReadout => Bits.Get(_value, 16, 7);
}

/// <summary>The temperature target register: the throttle temperature (bits 23:16) and its offset (bits 29:24).</summary>
public class TemperatureTarget(byte[] bytes)
{
	private readonly uint _value = System.BitConverter.ToUInt32(bytes, 0);
	public uint RefTemperature => Bits.Get(_value, 16, 8);
	public uint TjMaxOffset => Bits.Get(_value, 24, 6);
}

/// <summary>The package power limits: PL1 in bits 14:0 (enable 15, window 23:17), PL2 in bits 46:32 (enable 47), lock in 63.</summary>
public class PackagePowerLimit(ulong value)
{
	public uint PowerLimit1 => Bits.Get(value, 0, 15);
	public bool PowerLimit1Enabled => Bits.Get(value, 15, 1) == 1;
	public uint PowerLimit1TimeWindow => Bits.Get(value, 17, 7);
	public uint PowerLimit2 => Bits.Get(value, 32, 15);
	public bool PowerLimit2Enabled => Bits.Get(value, 47, 1) == 1;
	public bool Locked => Bits.Get(value, 63, 1) == 1;
}

/// <summary>A configurable TDP level: power in bits 14:0, ratio in 23:16, maximum power in 46:32, minimum power in 62:48.</summary>
public class ConfigurableTDPLevel(ulong value)
{
	public uint TdpPower => Bits.Get(value, 0, 15);
	public uint TdpRatio => Bits.Get(value, 16, 8);
	public uint MaximumPower => Bits.Get(value, 32, 15);
	public uint MinimumPower => Bits.Get(value, 48, 15);
}
