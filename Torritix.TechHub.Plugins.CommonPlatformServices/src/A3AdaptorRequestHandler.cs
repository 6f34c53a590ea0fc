/*
 * Hands the A3 request path one adaptor proxy. Calls run through the A3RequestHandler base, which
 * picks the retriever instance by interface.
 */
using System.Collections.Generic;

using Torritix.TechHub.Sdk.Common.Utilities.Logging;

using Interfaces = Torritix.TechHub.Plugins.CommonPlatformServices.Interfaces;

namespace Torritix.TechHub.Plugins.CommonPlatformServices
{
	public class A3AdaptorRequestHandler : A3RequestHandler
	{
		public A3AdaptorRequestHandler(Interfaces.IDataRetrieverMethodsSet methods, object methodInstance, IDtpLog log, Interfaces.SupportedDataRetrievalInterface intf) : base(methods, methodInstance, log, intf)
		{
		}

		/// <summary>
		/// Always returns a one-item list built from the shared methods set and this handler node,
		/// with no logger.
		/// </summary>
		public override List<object> GetInstances(LinkedListNode<BaseDataRetrieveRequestHandler> handler)
		{
			var newInstances = new List<object>
			{
				new AdaptorProxy(_methodsSet, handler)
			};

			return newInstances;
		}
	}
}
