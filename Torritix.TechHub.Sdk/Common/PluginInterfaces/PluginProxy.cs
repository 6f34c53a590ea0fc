using System.Reflection;
using Torritix.Client.Framework.Common;
using Torritix.Client.Framework.Interfaces;
using Torritix.TechHub.Sdk.Common.Utilities.Logging;
using Torritix.TechHub.Sdk.Exceptions;

namespace Torritix.TechHub.Sdk.Common.PluginInterfaces;

/// <summary>
/// Stands for a plugin interface before the plugin that implements it is found: every call looks the plugin up
/// through the agent's plugin manager, and fails with <see cref="PluginNotReadyException"/> while there is none.
/// </summary>
public class PluginProxy : DispatchProxy
{
    private Func<object> _find;
    private object _target;
    private Type _interface;

    public static T Create<T>(IAgent agent, IDtpLog log = null) where T : class
    {
        ArgumentNullException.ThrowIfNull(agent);
        object proxy = Create<T, PluginProxy>();
        var pluginProxy = (PluginProxy)proxy;
        pluginProxy._interface = typeof(T);
        pluginProxy._find = () => agent.PluginManager?.FindPluginByType<T>();
        return (T)proxy;
    }

    /// <summary>
    /// Whether the plugin behind the proxy has been found.
    /// </summary>
    public bool IsReady() => Target != null;

    private object Target => _target ??= _find();

    protected override object Invoke(MethodInfo targetMethod, object[] args)
    {
        var target = Target ?? throw new PluginNotReadyException($"No plugin implementing {_interface.Name} is available");
        try
        {
            return targetMethod.Invoke(target, args);
        }
        catch (TargetInvocationException e) when (e.InnerException != null)
        {
            System.Runtime.ExceptionServices.ExceptionDispatchInfo.Throw(e.InnerException);
            throw;
        }
    }
}
