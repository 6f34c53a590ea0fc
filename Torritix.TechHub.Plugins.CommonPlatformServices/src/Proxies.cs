using System.Collections.Generic;

using Torritix.TechHub.Plugins.CommonPlatformServices.Interfaces;
using Torritix.TechHub.Sdk.Common.Utilities.Logging;

namespace Torritix.TechHub.Plugins.CommonPlatformServices
{
	/// <summary>A discovered battery, read through the handler chain that found it.</summary>
	public class BatteryProxy(uint index, BatteryLocation location, string? instanceName, IDataRetrieverMethodsSet methodsSet, LinkedListNode<BaseDataRetrieveRequestHandler> handler, IDtpLog log)
	{
		public uint Index { get; } = index;
		public BatteryLocation Location { get; } = location;
		public string? InstanceName { get; } = instanceName;
	}

	/// <summary>The AC adaptor, read through the handler chain.</summary>
	public class AdaptorProxy(IDataRetrieverMethodsSet methodsSet, LinkedListNode<BaseDataRetrieveRequestHandler> handler);

	/// <summary>The charger, read through the handler chain.</summary>
	public class ChargerProxy(IDataRetrieverMethodsSet methodsSet, LinkedListNode<BaseDataRetrieveRequestHandler> handler);

	/// <summary>The BIOS log, read through the handler chain.</summary>
	public class BiosLogProxy(IDataRetrieverMethodsSet methodsSet, LinkedListNode<BaseDataRetrieveRequestHandler> handler, IDtpLog log);
}
