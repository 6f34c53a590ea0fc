using Torritix.UnifiedAgent.Common;
using Xunit;

namespace Torritix.Client.Framework.Plugin.DeviceManager.Tests;

/// <summary>
/// Runs the agent on plugin assemblies of the test's folder until it has started them, with the SDK's data folder
/// (where the secure storage keeps its stores) set to the test's own; it publishes the plugins named.
/// </summary>
public sealed class DeviceAgent : IDisposable
{
    private static readonly TimeSpan Timeout = TimeSpan.FromSeconds(30);
    private readonly Thread _thread;

    public DeviceAgent(string dataFolder, List<Guid> pluginsToPublish, params string[] pluginAssemblies)
    {
        Environment.SetEnvironmentVariable("TORRITIX_TECHHUB_DATA", dataFolder);
        Agent = new Torritix.Client.Framework.Agent.Agent(new UnifiedAgentConfig(Guid.NewGuid(), Guid.NewGuid())
        {
            ProductName = "Device manager test agent",
            PluginWildcards = pluginAssemblies,
            AllowUnelevatedExecution = true,
            MultiSessionAgent = true,
            PluginsToPublish = pluginsToPublish,
        });
        using var started = new ManualResetEventSlim();
        Agent.PluginsStarted += (_, _) => started.Set();
        _thread = new Thread(Agent.RunAndBlock);
        _thread.Start();
        Assert.True(started.Wait(Timeout), "the agent did not start its plugins");
    }

    public Torritix.Client.Framework.Agent.Agent Agent { get; }

    public T Plugin<T>() where T : class => Assert.IsAssignableFrom<T>(Agent.PluginManager.FindPluginByType<T>());

    public void Dispose()
    {
        Agent.StopAgent();
        _thread.Join(Timeout);
        Agent.Dispose();
    }
}
