/*
 * Reads CPU MMIO registers through an ICpuMmioCaller and wraps the raw values in typed register
 * objects. Every property access performs a fresh read, and nothing is cached.
 */
using System;

using Torritix.TechHub.Plugins.CommonPlatformServices.Interfaces;

namespace Torritix.TechHub.Plugins.CommonPlatformServices.Utilities;

public class CpuMmioTapp : ICpuMmioTapp, ITappMarker
{
	private ICpuMmioCaller mmioCaller;

	/// <summary>
	/// The 32-bit value is split into bytes in the machine's byte order before it is wrapped.
	/// </summary>
	public ThermalStatus ThermalStatusGT => new ThermalStatus(BitConverter.GetBytes(mmioCaller.ReadCpuMmio32(22976)));

	public TemperatureTarget TemperatureTarget => new TemperatureTarget(BitConverter.GetBytes(mmioCaller.ReadCpuMmio32(22940)));

	/// <summary>
	/// Keeps only the low 8 bits of the 32-bit value.
	/// </summary>
	public uint PrimaryPlane0Temperature => mmioCaller.ReadCpuMmio32(22908) & 0xFF;

	public PackagePowerLimit PackagePowerLimit => new PackagePowerLimit((ulong)mmioCaller.ReadCpuMmio64(22944));

	public ConfigurableTDPLevel ConfigurableTDPLevel1 => new ConfigurableTDPLevel(ReadAndCheckMmio64(24384));

	public ConfigurableTDPLevel ConfigurableTDPLevel2 => new ConfigurableTDPLevel(ReadAndCheckMmio64(24392));

	public CpuMmioTapp(ICpuMmioCaller mmioCaller)
	{
		this.mmioCaller = mmioCaller;
	}

	/// <summary>
	/// A zero read counts as unsupported and throws. The message shows the offset as four hex
	/// digits, so 24384 appears as MCHBAR+5F40h.
	/// </summary>
	private ulong ReadAndCheckMmio64(int offset)
	{
		long num = mmioCaller.ReadCpuMmio64(offset);
		if (num != 0L)
		{
			return (ulong)num;
		}
		throw new NotSupportedException($"MCHBAR+{offset:X04}h is not supported on this SKU");
	}
}
