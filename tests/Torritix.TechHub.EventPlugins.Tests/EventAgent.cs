using Torritix.Client.Framework.Agent;
using Torritix.TechHub.Common;
using Torritix.TechHub.Common.Utilities.BaseClasses;
using Torritix.TechHub.Sdk.Common.Identifiers;
using Torritix.UnifiedAgent.Common;
using Xunit;

namespace Torritix.TechHub.EventPlugins.Tests;

/// <summary>
/// Runs the agent on the plugin assemblies of this test's folder until it has started them.
/// </summary>
public sealed class EventAgent : IDisposable
{
    private static readonly TimeSpan Timeout = TimeSpan.FromSeconds(60);
    private readonly Thread _thread;

    public EventAgent(params string[] pluginAssemblies)
    {
        DataFolder = Directory.CreateTempSubdirectory("event-plugin-tests").FullName;
        Environment.SetEnvironmentVariable("TORRITIX_TECHHUB_DATA", DataFolder);
        Agent = new Agent(new UnifiedAgentConfig(Guid.NewGuid(), Guid.NewGuid())
        {
            ProductName = "Event plugin test agent",
            PluginWildcards = pluginAssemblies,
            AllowUnelevatedExecution = true,
            MultiSessionAgent = true,
            PluginsToPublish = new List<Guid>(),
        });
        using var started = new ManualResetEventSlim();
        Agent.PluginsStarted += (_, _) => started.Set();
        _thread = new Thread(Agent.RunAndBlock);
        _thread.Start();
        Assert.True(started.Wait(Timeout), "the agent did not start its plugins");
    }

    public Agent Agent { get; }

    public string DataFolder { get; }

    public T Plugin<T>() where T : class => Assert.IsAssignableFrom<T>(Agent.PluginManager.FindPluginByType<T>());

    /// <summary>
    /// The values of the datatype that the collector collects (of every item unless one is named).
    /// </summary>
    public static async Task<List<T>> Collect<T>(BaseCollectorPlugin collector, DatatypeId id, ItemId itemId = null) where T : class, Google.Protobuf.IMessage<T>, new() =>
        (await collector.CollectAsync(id, itemId ?? ItemId.All, CancellationToken.None)).Cast<CollectionDatatypeItem<T>>().Select(i => i.Value).ToList();

    public void Dispose()
    {
        Agent.StopAgent();
        _thread.Join(Timeout);
        Agent.Dispose();
        Directory.Delete(DataFolder, true);
    }
}
