/*
 * Discovers batteries through three channels and wraps each one found in a BatteryProxy. The EC
 * RAM handler probes each location in the battery index table. The OS API handler lists WMI
 * BatteryStaticData entries by instance name. The EC MMIO handler reads an install-check buffer
 * and, if that read fails, probes indices 0x01 and 0x02 one at a time.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Torritix.TechHub.Plugins.CommonPlatformServices.Exceptions;
using Torritix.TechHub.Plugins.CommonPlatformServices.Interfaces;
using Torritix.TechHub.Sdk.Common;
using Torritix.TechHub.Sdk.Common.Utilities.Logging;

using Newtonsoft.Json.Linq;

using Interfaces = Torritix.TechHub.Plugins.CommonPlatformServices.Interfaces;

namespace Torritix.TechHub.Plugins.CommonPlatformServices
{
	public class ECRamAccessBatteryRequestHandler : ECRamAccessRequestHandler
	{
		public ECRamAccessBatteryRequestHandler(Interfaces.IDataRetrieverMethodsSet methods, IDtpLog log) : base(methods, log)
		{
		}

		public override List<object> GetInstances(LinkedListNode<BaseDataRetrieveRequestHandler> handler)
		{
			var batteries = new List<object>();

			// Both lambdas share index: Where fills it through TryGetValue and Select reads it.
			// This only works because LINQ streams each location through Where and then Select
			// before taking the next one. Buffering the filtered locations first would give every
			// proxy the last index.
			uint index = 0;
			batteries.AddRange(Enum.GetValues<BatteryLocation>()
									.Where(location => location != BatteryLocation.Unknown && EcRamAccessBattery.BatteryIndexLUT.TryGetValue(location, out index))
									.Select(location =>
									{
										try
										{
											// The battery object is built only as a probe and then
											// discarded. A NotSupportedException from its
											// constructor marks the index as unsupported, and that
											// location becomes null and is filtered out.
											EcRamAccessBattery __ = new EcRamAccessBattery(_methodsSet.EcRamAccessor, index, 0);

											return new BatteryProxy(index, location, null, _methodsSet, handler, _log);
										}
										catch (System.NotSupportedException)
										{
											_log?.Debug($"data of index-{index} is not supported.");
											return null;
										}
									})
									.Where(battery => battery != null)
									.ToList());

			_log?.Debug($"Got total {batteries.Count} batteries from EC RAM access WMI.");

			// Finding no battery gives an empty list, not an exception.
			return batteries;
		}
	}

	public class OsApiBatteryRequestHandler : BaseDataRetrieveRequestHandler
	{
		public OsApiBatteryRequestHandler(Interfaces.IDataRetrieverMethodsSet methods, Torritix.TechHub.Sdk.Common.Utilities.Logging.IDtpLog log) : base(methods, methods.OsApiCaller, log, Interfaces.SupportedDataRetrievalInterface.OsApi)
		{
		}

		public override List<object> Execute(LinkedListNode<BaseDataRetrieveRequestHandler> handler, DataRetrieverInstanceSet retrieverInstances, string functionName, params object[] parameters)
		{
			ValidateExecuteParameters(handler, retrieverInstances, functionName, parameters);
			return ExecuteMethod(handler, retrieverInstances, retrieverInstances?.OsApiInstance, functionName, parameters);
		}

		public override List<object> GetInstances(LinkedListNode<BaseDataRetrieveRequestHandler> handler)
		{
			var batteries = new List<object>();

			// If the retriever instance is not an IOsApiCaller, or the query returns null, the
			// list comes back empty.
			if (RetrieverInstance is IOsApiCaller osApiCaller)
			{
				using DisposableEnumerable<System.Management.ManagementObject> batteryInformationResults = osApiCaller.MakeOsWmiQuery(@"root\wmi", "BatteryStaticData");
				if (batteryInformationResults is not null)
				{
					foreach (var item in batteryInformationResults)
					{
						var batteryInstanceName = item["InstanceName"] as string;

						// Entries with a null or empty InstanceName are skipped. The rest get
						// index 0 and location Unknown, so each battery is identified by its
						// instance name.
						if (batteryInstanceName is not null && !batteryInstanceName.Equals(""))
						{
							batteries.Add(new BatteryProxy(0, BatteryLocation.Unknown, batteryInstanceName, _methodsSet, handler, _log));
						}
					}
				}
			}

			return batteries;
		}
	}

	public class ECMmioBatteryRequestHandler : BaseDataRetrieveRequestHandler
	{
		public ECMmioBatteryRequestHandler(Interfaces.IDataRetrieverMethodsSet methods, Torritix.TechHub.Sdk.Common.Utilities.Logging.IDtpLog log) : base(methods, methods.EcMmioCaller, log, Interfaces.SupportedDataRetrievalInterface.EcMmio)
		{
		}

		public override List<object> Execute(LinkedListNode<BaseDataRetrieveRequestHandler> handler, DataRetrieverInstanceSet retrieverInstances, string functionName, params object[] parameters)
		{
			return ExecuteMethod(handler, retrieverInstances, retrieverInstances?.ECMmioInstance, functionName, parameters);
		}

		public override List<object> GetInstances(LinkedListNode<BaseDataRetrieveRequestHandler> handler)
		{
			var retrieverInstance = RetrieverInstance as IMmioCaller;
			var batteries = new List<object>();

			try
			{
				// Presence of both batteries comes from the same install-check buffer, with 0x01
				// for primary and 0x02 for secondary. If the check succeeds but reports neither,
				// an empty list is returned and the fallback never runs.
				var installBuffer = EcMmioBatteryRequest.SendBatteryInstallCheckRequest(retrieverInstance);
				if (EcMmioBatteryHelper.GetPrimaryInstallCheck(installBuffer.Data.Data))
				{
					batteries.Add(new BatteryProxy(0x01, BatteryLocation.Primary, null, _methodsSet, handler, _log));
				}

				if (EcMmioBatteryHelper.GetSecondaryInstallCheck(installBuffer.Data.Data))
				{
					batteries.Add(new BatteryProxy(0x02, BatteryLocation.Secondary, null, _methodsSet, handler, _log));
				}

				_log?.Debug($"Got total {batteries.Count} batteries from EC MMIO.");

				return batteries;
			}
			catch (System.NullReferenceException ex)
			{
				// A NullReferenceException during the install check ends discovery as
				// RetrievalMethodNullResultException. Any other failure is only logged and falls
				// through to the index queries below.
				throw new RetrievalMethodNullResultException("Error initializing EcMmio", ex);
			}
			catch
			{
				_log?.Debug("Unable to perform battery install check using EcMmio");
			}

			// fail over to battery index query discovery.

			_log?.Debug("Perform data query to detect presence of the batteries.");

			var batteriesQueried = new List<object>();

			try
			{
				// A request that returns without throwing counts as a present battery.
				// RetrievalMethodNullResultException is rethrown, so that failure on 0x01 also
				// skips the 0x02 probe. Any other exception just means the battery was not
				// detected.
				EcMmioBatteryRequest.SendBatteryNumericDataRequest(retrieverInstance, [0x01]);
				batteriesQueried.Add(new BatteryProxy(0x01, BatteryLocation.Primary, null, _methodsSet, handler, _log));
			}
			catch (Torritix.TechHub.Plugins.CommonPlatformServices.Exceptions.RetrievalMethodNullResultException nullEx)
			{
				_log.Debug(nullEx, $"Exception happened when SendBatteryNumericDataRequest(0x1) - {nullEx.Message}");
				throw;
			}
			catch
			{
				_log?.Debug("Primary battery is not detected.");
			}

			try
			{
				EcMmioBatteryRequest.SendBatteryNumericDataRequest(retrieverInstance, [0x02]);
				batteriesQueried.Add(new BatteryProxy(0x02, BatteryLocation.Secondary, null, _methodsSet, handler, _log));
			}
			catch (Torritix.TechHub.Plugins.CommonPlatformServices.Exceptions.RetrievalMethodNullResultException nullEx)
			{
				_log.Debug(nullEx, $"Exception happened when SendBatteryNumericDataRequest(0x2) - {nullEx.Message}");
				throw;
			}
			catch
			{
				_log?.Debug("Secondary battery is not detected.");
			}

			_log?.Debug($"Got total {batteriesQueried.Count} batteries from EC MMIO.");

			// Holds zero, one or two proxies, depending on which probes succeeded.
			return batteriesQueried;
		}
	}
}
