/*
 * Serves BIOS log data on the A3 path as a single BiosLogProxy. Execution is inherited from
 * A3RequestHandler, which chooses the Wmi, SwSmi or BiosIntf instance.
 */
using System.Collections.Generic;

using Torritix.TechHub.Plugins.CommonPlatformServices.Interfaces;
using Torritix.TechHub.Sdk.Common.Utilities.Logging;

using Interfaces = Torritix.TechHub.Plugins.CommonPlatformServices.Interfaces;

namespace Torritix.TechHub.Plugins.CommonPlatformServices
{
	public class A3BiosLogRequestHandler : A3RequestHandler
	{
		public A3BiosLogRequestHandler(IDataRetrieverMethodsSet methods, object methodInstance, IDtpLog log, SupportedDataRetrievalInterface intf)
			: base(methods, methodInstance, log, intf)
		{
		}

		/// <summary>
		/// Returns exactly one proxy. Unlike the adaptor and charger handlers, this one also hands
		/// the proxy the logger.
		/// </summary>
		public override List<object> GetInstances(LinkedListNode<BaseDataRetrieveRequestHandler> handler)
		{
			var newInstances = new List<object>
			{
				new BiosLogProxy(_methodsSet, handler, _log)
			};

			return newInstances;
		}
	}
}
