using Torritix.Client.Framework.Common;
using Torritix.Client.Framework.Security;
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

    /// <summary>
    /// Runs the action with the console captured and returns what was written; the action can
    /// read what is written so far.
    /// </summary>
    private static string CaptureLog(Action<Func<string>> action)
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
            action(Text);
        }
        finally
        {
            Console.SetOut(original);
        }

        return Text();
    }

    [Fact]
    public void BradburySubAgentRefusesUnsignedPluginAssemblies()
    {
        string log = CaptureLog(text =>
        {
            var thread = new Thread(BradburyAPISubAgent.StartSubAgent);
            thread.Start();
            Assert.True(SpinWait.SpinUntil(() => text().Contains("plugin(s) started") || !thread.IsAlive, Timeout));
            BradburyAPISubAgent.StoptSubAgent();
            Assert.True(thread.Join(Timeout));
        });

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

    [Fact]
    public void AgentRefusesSignedAssemblyWhoseContentChanged()
    {
        // The runtime's own assemblies carry an Authenticode signature in Microsoft's builds of .NET.
        string signed = Path.Combine(Path.GetDirectoryName(typeof(object).Assembly.Location), "System.Runtime.dll");
        var verifier = new PeAuthenticodeVerifier();
        using (var fileLock = new FileLock(signed))
        {
            if (verifier.Verify(fileLock, false) != PeAuthenticodeVerifier.Valid)
            {
                return; // a runtime built without signatures: nothing signed to check against
            }
        }

        string folder = Directory.CreateTempSubdirectory().FullName;
        File.Copy(signed, Path.Combine(folder, "Torritix.Signed.dll"));
        byte[] changed = File.ReadAllBytes(signed);
        changed[changed.Length / 3] ^= 0xFF;
        File.WriteAllBytes(Path.Combine(folder, "Torritix.Changed.dll"), changed);
        UnifiedAgentConfig config = Config("Torritix.*.dll");
        config.ValidCertificateHashes = new[] { verifier.SignerCertificate.GetCertHash() };

        string log = CaptureLog(_ =>
        {
            using var agent = new Agent(config) { PluginDirectory = folder };
            RunUntilStarted(agent);
        });

        Assert.Contains($"Torritix.Changed.dll refused: not signed by a valid certificate (verification result {PeAuthenticodeVerifier.DigestMismatch})", log);
        Assert.DoesNotContain("Torritix.Signed.dll refused", log);
    }
}
