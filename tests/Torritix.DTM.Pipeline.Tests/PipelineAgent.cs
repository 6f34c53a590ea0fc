using Torritix.Client.Framework.Agent;
using Torritix.UnifiedAgent.Common;
using Xunit;

namespace Torritix.DTM.Pipeline.Tests;

/// <summary>
/// Runs the agent on the pipeline's plugin assemblies (from the test's folder) until it has started them; the
/// persistent store goes to a folder of the test's own, or to the one given (which the test then deletes).
/// </summary>
public sealed class PipelineAgent : IDisposable
{
    private static readonly TimeSpan Timeout = TimeSpan.FromSeconds(30);
    private readonly Thread _thread;
    private readonly bool _ownsDataFolder;

    public PipelineAgent(params string[] pluginAssemblies)
        : this(Directory.CreateTempSubdirectory("pipeline-tests").FullName, pluginAssemblies) => _ownsDataFolder = true;

    public PipelineAgent(string dataFolder, string[] pluginAssemblies)
    {
        DataFolder = dataFolder;
        Environment.SetEnvironmentVariable("TORRITIX_TECHHUB_DATA", DataFolder);
        Agent = new Agent(new UnifiedAgentConfig(Guid.NewGuid(), Guid.NewGuid())
        {
            ProductName = "Pipeline test agent",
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

    public void Dispose()
    {
        Agent.StopAgent();
        _thread.Join(Timeout);
        Agent.Dispose();
        if (_ownsDataFolder)
        {
            Directory.Delete(DataFolder, true);
        }
    }
}

/// <summary>
/// Hands each value that it is told of to an action.
/// </summary>
internal sealed class Observer<T>(Action<T> onNext) : IObserver<T>
{
    public void OnNext(T value) => onNext(value);

    public void OnError(Exception error) { }

    public void OnCompleted() { }
}
