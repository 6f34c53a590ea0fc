/*
 * Acts as the Windows-only base for handlers that read through EC RAM access. The EcRamAccessor
 * from the methods set becomes the retriever instance, and subclasses supply GetInstances. Execute
 * validates its arguments, then runs the call on the EcRamAccessInstance of the given set.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Versioning;

using Torritix.TechHub.Plugins.CommonPlatformServices.Interfaces;
using Torritix.TechHub.Sdk.Common.Utilities.Logging;

namespace Torritix.TechHub.Plugins.CommonPlatformServices
{
	[SupportedOSPlatform("windows")]
	public class ECRamAccessRequestHandler : BaseDataRetrieveRequestHandler
	{
		public ECRamAccessRequestHandler(IDataRetrieverMethodsSet methods, IDtpLog log)
			: base(methods, methods.EcRamAccessor, log, SupportedDataRetrievalInterface.EcRamAccess)
		{
		}

		/// <summary>
		/// Throws unless overridden, as ECRamAccessBatteryRequestHandler does.
		/// </summary>
		public override List<object> GetInstances(LinkedListNode<BaseDataRetrieveRequestHandler> handler)
		{
			throw new NotImplementedException("ECRamAccessRequestHandler.GetInstances() : Needs to be overridden by successor");
		}

		/// <summary>
		/// A null instance set passes a null instance on to ExecuteMethod.
		/// </summary>
		public override List<object> Execute(LinkedListNode<BaseDataRetrieveRequestHandler> handler, DataRetrieverInstanceSet retrieverInstances, string functionName, params object[] parameters)
		{
			ValidateExecuteParameters(handler, retrieverInstances, functionName, parameters);
			return ExecuteMethod(handler, retrieverInstances, retrieverInstances?.EcRamAccessInstance, functionName, parameters);
		}
	}
}
