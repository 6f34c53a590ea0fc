/*
 * Wraps an object of interface type T in a DispatchProxy so that each interface call is logged and
 * then forwarded to the wrapped target through reflection. COM failures are logged and rethrown as
 * the original COMException rather than the reflection wrapper.
 */
using System;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using PelneVio.Common;

namespace JalraRix.DPeM.Broker
{
    internal class COMProxy<T> : DispatchProxy where T : class
    {
        private T Target { get; set; }

        protected override object? Invoke(MethodInfo? targetMethod, object[]? args)
        {
            try
            {
                Logger.LogDebug("Invoking method " + targetMethod?.Name);
                return targetMethod?.Invoke(Target, args);
            }
            catch (TargetInvocationException ex) when (ex.InnerException is COMException comEx)
            {
                Logger.LogError(comEx.ToString());
                // Rethrows the inner COMException with its original stack trace, so callers see it
                // instead of TargetInvocationException; the throw after it is never reached.
                ExceptionDispatchInfo.Capture(comEx).Throw();
                throw;
            }
            catch (COMException ex)
            {
                Logger.LogError(ex.ToString());
                throw;
            }
        }

        public static T CreateProxy(T target)
        {
            // Creates a dynamic proxy object which implements the interface
            COMProxy<T>? proxy = Create<T, COMProxy<T>>() as COMProxy<T>;
            if (proxy != null)
            {
                proxy.Target = target;
                T? result = proxy as T;
                if (result != null)
                {
                    return result;
                }
            }
            throw new Exception("Failed to create proxy");
        }
    }
}
