/*
 * Acts as the base for handlers reached through the A3 service. Subclasses supply GetInstances,
 * and Execute routes each call to the retriever instance that matches the interface fixed at
 * construction. The handler node and instance set pass unchanged to the shared ExecuteMethod.
 */
using System;
using System.Collections.Generic;

using Torritix.TechHub.Plugins.CommonPlatformServices.Interfaces;
using Torritix.TechHub.Sdk.Common.Utilities.Logging;

namespace Torritix.TechHub.Plugins.CommonPlatformServices
{
	public class A3RequestHandler : BaseDataRetrieveRequestHandler
	{
		public A3RequestHandler(IDataRetrieverMethodsSet methods, object methodInstance, IDtpLog log, SupportedDataRetrievalInterface intf)
			: base(methods, methodInstance, log, intf)
		{
		}

		/// <summary>
		/// Throws unless a subclass overrides it, so this class only works as a base.
		/// </summary>
		public override List<object> GetInstances(LinkedListNode<BaseDataRetrieveRequestHandler> handler)
		{
			throw new NotImplementedException("A3RequestHandler.GetInstances() : Needs to be overridden by successor");
		}

		public override List<object> Execute(LinkedListNode<BaseDataRetrieveRequestHandler> handler, DataRetrieverInstanceSet retrieverInstances, string functionName, params object[] parameters)
		{
			ValidateExecuteParameters(handler, retrieverInstances, functionName, parameters);
			// Wmi, SwSmi and BiosIntf map to their own instances. Any other interface, or a null
			// instance set, yields null, which is still passed on to ExecuteMethod.
			var instanceByInterface = _intf switch
			{
				SupportedDataRetrievalInterface.Wmi => retrieverInstances?.WmiInstance,
				SupportedDataRetrievalInterface.SwSmi => retrieverInstances?.SwSmiInstance,
				SupportedDataRetrievalInterface.BiosIntf => retrieverInstances?.BiosIntfInstance,
				_ => (object?)null,
			};

			return ExecuteMethod(handler, retrieverInstances, instanceByInterface, functionName, parameters);
		}
	}
}
