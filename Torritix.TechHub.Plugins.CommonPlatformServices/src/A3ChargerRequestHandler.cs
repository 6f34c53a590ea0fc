/*
 * Supplies the A3 path with one charger proxy and inherits execution from A3RequestHandler.
 */
using System.Collections.Generic;

using Torritix.TechHub.Plugins.CommonPlatformServices.Interfaces;
using Torritix.TechHub.Sdk.Common.Utilities.Logging;

namespace Torritix.TechHub.Plugins.CommonPlatformServices
{
	public class A3ChargerRequestHandler : A3RequestHandler
	{
		public A3ChargerRequestHandler(IDataRetrieverMethodsSet methods, object methodInstance, IDtpLog log, SupportedDataRetrievalInterface intf) : base(methods, methodInstance, log, intf)
		{
		}

		/// <summary>
		/// Returns a one-item list built from the shared methods set and the given handler node,
		/// with no logger.
		/// </summary>
		public override List<object> GetInstances(LinkedListNode<BaseDataRetrieveRequestHandler> handler)
		{
			var newInstances = new List<object>
			{
				new ChargerProxy(_methodsSet, handler)
			};

			return newInstances;
		}
	}
}
