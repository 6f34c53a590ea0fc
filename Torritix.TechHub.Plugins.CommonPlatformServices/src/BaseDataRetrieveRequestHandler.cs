using System;
using System.Collections.Generic;
using System.Reflection;

using Torritix.TechHub.Plugins.CommonPlatformServices.Interfaces;
using Torritix.TechHub.Sdk.Common.Utilities.Logging;

namespace Torritix.TechHub.Plugins.CommonPlatformServices
{
	/// <summary>
	/// The retriever instances of each interface, that a call is executed on.
	/// </summary>
	public class DataRetrieverInstanceSet
	{
		public object? WmiInstance { get; set; }
		public object? SwSmiInstance { get; set; }
		public object? BiosIntfInstance { get; set; }
		public object? EcRamAccessInstance { get; set; }
		public object? OsApiInstance { get; set; }
		public object? ECMmioInstance { get; set; }
	}

	/// <summary>
	/// One link of a chain of data retrieval handlers: discovers instances and executes a named
	/// method on its retriever; where that retriever is missing or fails, the next handler in the
	/// chain is asked.
	/// </summary>
	public abstract class BaseDataRetrieveRequestHandler
	{
		protected readonly IDataRetrieverMethodsSet _methodsSet;
		protected readonly IDtpLog _log;
		protected readonly SupportedDataRetrievalInterface _intf;

		protected BaseDataRetrieveRequestHandler(IDataRetrieverMethodsSet methods, object methodInstance, IDtpLog log, SupportedDataRetrievalInterface intf)
		{
			_methodsSet = methods;
			RetrieverInstance = methodInstance;
			_log = log;
			_intf = intf;
		}

		public object? RetrieverInstance { get; }

		public abstract List<object> GetInstances(LinkedListNode<BaseDataRetrieveRequestHandler> handler);

		public abstract List<object> Execute(LinkedListNode<BaseDataRetrieveRequestHandler> handler, DataRetrieverInstanceSet retrieverInstances, string functionName, params object[] parameters);

		protected void ValidateExecuteParameters(LinkedListNode<BaseDataRetrieveRequestHandler> handler, DataRetrieverInstanceSet retrieverInstances, string functionName, object[] parameters)
		{
			ArgumentNullException.ThrowIfNull(handler);
			ArgumentException.ThrowIfNullOrEmpty(functionName);
		}

		/// <summary>
		/// Calls functionName on the instance; a missing instance or method, or a failed call, is
		/// passed on to the next handler, and the last one rethrows.
		/// </summary>
		protected List<object> ExecuteMethod(LinkedListNode<BaseDataRetrieveRequestHandler> handler, DataRetrieverInstanceSet retrieverInstances, object? instance, string functionName, object[] parameters)
		{
			try
			{
				MethodInfo? method = instance?.GetType().GetMethod(functionName);
				if (method is not null)
				{
					return [method.Invoke(instance, parameters)!];
				}
				_log?.Debug($"{_intf}: {functionName} is not available.");
			}
			catch (TargetInvocationException e) when (handler.Next is not null)
			{
				_log?.Debug($"{_intf}: {functionName} failed: {e.InnerException?.Message}");
			}

			if (handler.Next is null)
			{
				throw new NotSupportedException($"{functionName} is not supported by any data retrieval interface.");
			}
			return handler.Next.Value.Execute(handler.Next, retrieverInstances, functionName, parameters);
		}
	}
}
