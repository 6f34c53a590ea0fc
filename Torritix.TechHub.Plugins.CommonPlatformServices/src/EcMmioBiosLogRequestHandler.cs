/*
 * Serves BIOS log data over the EC MMIO path. GetInstances returns a single BiosLogProxy that
 * carries the logger, and Execute validates its arguments before running the call on the set's
 * ECMmioInstance.
 */
using System.Collections.Generic;

using Torritix.TechHub.Plugins.CommonPlatformServices.Interfaces;

namespace Torritix.TechHub.Plugins.CommonPlatformServices
{
	public class EcMmioBiosLogRequestHandler : BaseDataRetrieveRequestHandler
	{
		public EcMmioBiosLogRequestHandler(IDataRetrieverMethodsSet methods, object methodInstance, Torritix.TechHub.Sdk.Common.Utilities.Logging.IDtpLog log, SupportedDataRetrievalInterface intf)
			: base(methods, methodInstance, log, intf)
		{
		}

		public override List<object> Execute(LinkedListNode<BaseDataRetrieveRequestHandler> handler, DataRetrieverInstanceSet retrieverInstances, string functionName, params object[] parameters)
		{
			ValidateExecuteParameters(handler, retrieverInstances, functionName, parameters);
			// The instance is always ECMmioInstance, whatever interface value was given to the
			// constructor.
			return ExecuteMethod(handler, retrieverInstances, retrieverInstances?.ECMmioInstance, functionName, parameters);
		}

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
