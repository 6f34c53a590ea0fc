using Torritix.Client.Framework.Common;
using Torritix.LORVENIA.UA.Bradbury.API.SubAgent;
using Torritix.TechHub.Common.PluginInterfaces.Transmission.Interfaces;
using Torritix.TechHub.Plugins.AstraPreProd.Config;
using Torritix.UnifiedAgent.Common;
using Xunit;

namespace Torritix.Client.Framework.Agent.Tests;

/// <summary>
/// The agent runs on its own thread in these tests; they run one after the other (one class)
/// because they share the console and AgentInstance.Current.
/// </summary>
public class AgentTests
{
    private static readonly TimeSpan Timeout = TimeSpan.FromSeconds(30);

    private static UnifiedAgentConfig Config(params string[] wildcards) => new UnifiedAgentConfig(Guid.NewGuid(), Guid.NewGuid())
    {
        ProductName = "Test agent",
        PluginWildcards = wildcards,
        AllowUnelevatedExecution = true,
        MultiSessionAgent = true,
        PluginsToPublish = new List<Guid>(),
    };

    /// <summary>
    /// Runs the agent until its plugins have started and returns those, then stops it.
    /// </summary>
    private static IReadOnlyList<object> RunUntilStarted(Agent agent)
    {
        IReadOnlyList<object> started = null;
        using var startedEvent = new ManualResetEventSlim();
        agent.PluginsStarted += (_, e) =>
        {
            started = e.ChangedPlugins;
            startedEvent.Set();
        };
        var thread = new Thread(agent.RunAndBlock);
        thread.Start();
        Assert.True(startedEvent.Wait(Timeout), "the agent did not start its plugins");
        agent.StopAgent();
        Assert.True(thread.Join(Timeout));
        return started;
    }

    [Fact]
    public void AgentStartsRequiredPluginFirstAndRefusesPluginWhoseRequiredPluginIsAbsent()
    {
        StartLog.Started.Clear();
        using var agent = new Agent(Config("Torritix.Client.Framework.Agent.Tests.dll"));

        IReadOnlyList<object> started = RunUntilStarted(agent);

        Assert.Equal(new[] { nameof(NeededPlugin), nameof(DependentPlugin) }, StartLog.Started);
        Assert.DoesNotContain(started, p => p is OrphanPlugin);
        Assert.Equal(2, started.Count);
    }

    [Fact]
    public void AgentLoadsAstraPreProdConfigPluginWhichAnswersItsServers()
    {
        using var agent = new Agent(Config("Torritix.TechHub.Plugins.AstraPreProd.Config.dll"));

        IReadOnlyList<object> started = RunUntilStarted(agent);

        Assert.IsType<AstraPreProdConfigPlugin>(Assert.Single(started));
        (Uri astra, Uri coreServices) = agent.PluginManager.FindPluginByType<IAstraServerConfig>().GetServerUri();
        Assert.Equal("https://agent.astra-stage.example/", astra.ToString());
        Assert.Equal("https://core-services.example", coreServices.ToString());
    }

    [Fact]
    public void BradburySubAgentRefusesUnsignedPluginAssemblies()
    {
        var output = new StringWriter();
        TextWriter original = Console.Out;
        // The synchronized writer locks on itself, so the text is read under the same lock.
        TextWriter synchronizedOutput = TextWriter.Synchronized(output);
        string Text()
        {
            lock (synchronizedOutput)
            {
                return output.ToString();
            }
        }

        Console.SetOut(synchronizedOutput);
        try
        {
            var thread = new Thread(BradburyAPISubAgent.StartSubAgent);
            thread.Start();
            Assert.True(SpinWait.SpinUntil(() => Text().Contains("plugin(s) started") || !thread.IsAlive, Timeout));
            BradburyAPISubAgent.StoptSubAgent();
            Assert.True(thread.Join(Timeout));
        }
        finally
        {
            Console.SetOut(original);
        }

        string log = Text();
        if (Environment.IsPrivilegedProcess)
        {
            Assert.Contains("Torritix.Client.Framework.Agent.Tests.dll refused: not signed by a valid certificate", log);
            Assert.Contains(" 0 plugin(s) loaded", log);
        }
        else
        {
            // 025 does not allow unelevated execution.
            Assert.Contains("must run with administrator rights", log);
        }
    }
}
