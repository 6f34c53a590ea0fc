using System;
using System.Collections.Generic;

using Torritix.TechHub.Plugins.CommonPlatformServices.Exceptions;
using Torritix.TechHub.Plugins.CommonPlatformServices.Interfaces;

namespace Torritix.TechHub.Plugins.CommonPlatformServices
{
	/// <summary>Reads one EC RAM byte.</summary>
	public interface IEcRamAccessor
	{
		byte ReadByte(uint address);
	}

	/// <summary>A battery read from EC RAM; building one probes that the slot is there.</summary>
	public class EcRamAccessBattery
	{
		/// <summary>The EC RAM battery index of each location.</summary>
		public static readonly Dictionary<BatteryLocation, uint> BatteryIndexLUT = new()
		{
			{ BatteryLocation.Primary, 0x01 },
			{ BatteryLocation.Secondary, 0x02 },
		};

		public EcRamAccessBattery(object ecRamAccessor, uint index, uint offset)
		{
			if (ecRamAccessor is not IEcRamAccessor accessor)
			{
				throw new NotSupportedException("EC RAM access is not available.");
			}
			Accessor = accessor;
			Index = index;
			// The first byte of a battery's block reads 0xFF when the slot is not populated.
			if (accessor.ReadByte((index << 8) + offset) == 0xFF)
			{
				throw new NotSupportedException($"EC RAM battery {index} is not supported.");
			}
		}

		public IEcRamAccessor Accessor { get; }
		public uint Index { get; }
	}

	/// <summary>The payload of an EC MMIO answer.</summary>
	public record EcMmioPayload(byte[] Data);

	/// <summary>An EC MMIO answer.</summary>
	public record EcMmioResponse(EcMmioPayload Data);

	/// <summary>The battery requests sent over EC MMIO.</summary>
	public static class EcMmioBatteryRequest
	{
		private const byte InstallCheck = 0x01;
		private const byte NumericData = 0x02;

		public static EcMmioResponse SendBatteryInstallCheckRequest(IMmioCaller caller) => Send(caller, [InstallCheck]);

		public static EcMmioResponse SendBatteryNumericDataRequest(IMmioCaller caller, byte[] arguments) => Send(caller, [NumericData, .. arguments]);

		private static EcMmioResponse Send(IMmioCaller caller, byte[] request)
		{
			byte[] answer = caller.SendRequest(request);
			if (answer is null || answer.Length == 0)
			{
				throw new RetrievalMethodNullResultException($"EC MMIO request 0x{request[0]:X2} gave no data.");
			}
			return new EcMmioResponse(new EcMmioPayload(answer));
		}
	}

	/// <summary>Reads the install bits of the battery install check: bit 0 primary, bit 1 secondary.</summary>
	public static class EcMmioBatteryHelper
	{
		public static bool GetPrimaryInstallCheck(byte[] data) => (data[0] & 0x01) != 0;

		public static bool GetSecondaryInstallCheck(byte[] data) => (data[0] & 0x02) != 0;
	}
}
