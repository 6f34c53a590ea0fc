using System.Diagnostics;
using System.Reflection;
using Torritix.Client.Framework.Agent;
using Torritix.UnifiedAgent.Common;

namespace Torritix.UnifiedAgent.Starter;

/// <summary>
/// Runs the agent on the plugin assemblies (Torritix.*.dll) in this program's folder until
/// Ctrl+C. The plugins are not checked for a signature: this start names no certificates.
/// </summary>
internal static class Program
{
    private const string ProductName = "Torritix Unified Agent";
    private const string ServiceName = "TorritixUnifiedAgent";

    /// <summary>
    /// Unique GUID of the agent
    /// </summary>
    private static readonly Guid UniqueAgentGuid = new Guid("{4D4081B1-50E5-4FF8-9833-ADCC16F81721}");

    /// <summary>
    /// Unique GUID that's used for user process mutex
    /// </summary>
    private static readonly Guid UserProcessMutexGuid = new Guid("{DCA96033-B7B5-4FFD-882D-AF185366D966}");

    private static void Main(string[] args)
    {
        var agentConfig = new UnifiedAgentConfig(UniqueAgentGuid, UserProcessMutexGuid)
        {
            CompanyName = "Torritix",
            ProductName = ProductName,
            ProductVersion = FileVersionInfo.GetVersionInfo(Assembly.GetExecutingAssembly().Location).FileVersion,
            ServiceName = ServiceName,
            PluginWildcards = new[] { "Torritix.*.dll" },
            AllowUnelevatedExecution = true,
            MultiSessionAgent = true,
            // The device manager plugin (081).
            PluginsToPublish = new List<Guid>() { new Guid("{2E6DC8A0-2976-4FB1-8EC2-53FCF5C56916}") },
            LogPrefixName = ServiceName
        };

        using var agent = new Agent(agentConfig);
        agent.DynamicValueSet("args", args);
        Console.CancelKeyPress += (_, e) =>
        {
            e.Cancel = true;
            agent.StopAgent();
        };
        agent.RunAndBlock();
    }
}
