using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;

using Torritix.TechHub.Plugins.CommonPlatformServices.Exceptions;
using Torritix.TechHub.Plugins.CommonPlatformServices.Interfaces;
using Torritix.TechHub.Sdk.Common;
using Torritix.TechHub.Sdk.Exceptions;

using Interfaces = Torritix.TechHub.Plugins.CommonPlatformServices.Interfaces;

namespace Torritix.TechHub.Plugins.CommonPlatformServices
{
	public class A3BatteryRequestHandler : A3RequestHandler
	{
		public A3BatteryRequestHandler(Interfaces.IDataRetrieverMethodsSet methods, object methodInstance, Torritix.TechHub.Sdk.Common.Utilities.Logging.IDtpLog log, Interfaces.SupportedDataRetrievalInterface intf) : base(methods, methodInstance, log, intf)
		{
		}

		public override List<object> GetInstances(LinkedListNode<BaseDataRetrieveRequestHandler> handler)
		{
			uint buffSize = 32U;
			var batteries = new List<object>();

			// Arm64 goes to its own path, which checks the OS battery count first and uses a
			// larger buffer.
			if (OSArchitecture.GetOSArchitecture() == Architecture.Arm64)
			{
				return GetInstancesArm(handler);
			}

			// Every enum location except Unknown is probed in enum order with a 32-byte return
			// buffer.
			foreach (Interfaces.BatteryLocation location in Enum.GetValues(typeof(Interfaces.BatteryLocation)))
			{
				if (location != Interfaces.BatteryLocation.Unknown)
				{
					var regs = new Regs();
					regs.H.Al = 0xa3; // service type
					regs.H.Ah = 0x21; // get smbios info
					regs.H.Bl = (byte)location;
					regs.H.Bh = 0x1c;

					regs.D.Ecx = buffSize;

					((IA3Caller)RetrieverInstance!).SendA3WithRetBuff(ref regs, buffSize);

					// 0xFFFE means the return buffer was too small; this aborts the whole scan,
					// not just one location.
					if (regs.W.Ax == 0xfffe)
					{
						throw new DtpException("The buffer was not large enough to store all the data.");
					}

					// 0xFFFF marks a removed battery, and that location is skipped.
					const int BatteryRemoved = 0xFFFF;

					if (regs.W.Ax != BatteryRemoved)
					{
						// 0x21A3 marks an empty slot; it is skipped on this path and on the
						// Arm path.
						const int BatteryEmpty = 0x21A3;
						if (regs.W.Ax == BatteryEmpty)
						{
							continue;
						}

						// If the location has no entry in the lookup table, TryGetValue leaves
						// index at 0.
						EcRamAccessBattery.BatteryIndexLUT.TryGetValue(location, out var index);

						batteries.Add(new BatteryProxy(index, location, null, _methodsSet, handler, _log));
					}
				}
			}

			var total = batteries.Count;

			_log?.Debug($"Got total {total} batteries from A3Battery WMI/SwSMI.");

			// Finding no battery is an error on this path, so callers never get an empty list from
			// it.
			if (total == 0)
			{
				throw new RetrievalMethodNullResultException("Error initializing A3Battery via WMI/SwSMI.");
			}

			return batteries;
		}

		/// <summary>
		/// Reads the number of batteries available from the system by checking Windows battery classes.
		///
		/// The goal is to:
		/// -Avoid querying for existing batteries using A3 fucntion 0x28, because this function can return
		/// results for batteries that have are not present / not populated.
		/// -Prevent relying on SMBIOS needing to support type 22 to report the correct number of batteries
		/// (or no batteries, as it seen on most systems).
		///
		/// </summary>
		/// <returns>
		/// Returns a possitive number greater than 0 if 1 or more batteries has been found.
		/// Returns -1 if there was an error reading battery information.
		/// </returns>
		private int GetTotalAvailableBatteryCount()
		{
			try
			{
				// Use Windows classes to see if a battery is present/populated.
				using var instances = new SmarterWmiHelper("root\\wmi", "BatteryStaticData").Get();
				return instances.Count();
			}
			catch (Exception ex)
			{
				_log.Debug("Failed to get total available battery count from BatteryStaticData: " + ex.Message);
			}

			return -1;
		}


		/// <summary>
		/// Returns null, not an empty list, when the OS count fails or reports zero; callers must
		/// handle null.
		/// </summary>
		private List<object> GetInstancesArm(LinkedListNode<BaseDataRetrieveRequestHandler> handler)
		{
			int totalAvailableBatteries = GetTotalAvailableBatteryCount();

			//------------------------------------------------------------------------
			// Special case #1 : GetTotalAvailableBatteryCount returned an error.
			// Can mean the battery classes in the OS are not supported or working .
			//------------------------------------------------------------------------
			if (totalAvailableBatteries == -1)
			{
				return null;
			}

			//------------------------------------------------------------------------
			// Special case #2: GetTotalAvailableBatteryCount returned 0.
			// Means the OS says there are no batteries, so clearly we can skip checking / querying.
			//------------------------------------------------------------------------
			if (totalAvailableBatteries == 0)
			{
				return null;
			}

			// Track the number of batteries found, so we can exit early when the total number
			// of batteries has been found. We can exit sooner and not have to go through the
			// whole loop.
			int totalBatteriesFound = 0;

			var batteries = new List<object>();

			// A larger buffer than on x64, 256 bytes rather than 32.
			const uint buffSize = 256U;

			foreach (Interfaces.BatteryLocation location in Enum.GetValues(typeof(Interfaces.BatteryLocation)))
			{
				if (location != Interfaces.BatteryLocation.Unknown)
				{
					var regs = new Regs();
					regs.H.Al = 0xa3; // service type
					regs.H.Ah = 0x21; // get smbios info
					regs.H.Bl = (byte)location;
					regs.H.Bh = 0x1c;

					regs.D.Ecx = buffSize;

					((IA3Caller)RetrieverInstance!).SendA3WithRetBuff(ref regs, buffSize);

					if (regs.W.Ax == 0xfffe)
					{
						throw new DtpException("The buffer was not large enough to store all the data.");
					}

					const int BatteryRemoved = 0xFFFF;

					// Any code other than 0xFFFF or the empty-slot code counts as present
					// here.
					if (regs.W.Ax != BatteryRemoved)
					{
						const int BatteryEmpty = 0x21A3;
						if (regs.W.Ax == BatteryEmpty)
						{
							continue;
						}

						EcRamAccessBattery.BatteryIndexLUT.TryGetValue(location, out var index);
						batteries.Add(new BatteryProxy(index, location, null, _methodsSet, handler, _log));
						totalBatteriesFound++;

						// Explicit check for break when number of batteries found equal total from the OS.
						// Since we know the full number of batteries now, we can exit the loop early.
						if (totalBatteriesFound == totalAvailableBatteries)
						{
							// Stops once the OS count is reached; for example, with an OS count of
							// 1, only the first present location is returned.
							break;
						}
					}
				}
			}

			var total = batteries.Count;

			_log?.Info($"Got total {total} batteries from A3Battery BiosIntf.");

			if (total == 0)
			{
				throw new RetrievalMethodNullResultException("Error initializing A3Battery via BiosIntf");
			}

			return batteries;
		}
	}
}
