global using Xunit;
using DeviceService.Stub;
using JalraRix.DPeM.Broker;
using PelneVio.Common.Enums;
using Torritix.Client.Framework.Agent;
using Torritix.TechHub.Commodity;
using Torritix.TechHub.Sdk.Common.Identifiers;
using Torritix.UnifiedAgent.Common;

namespace Peripheral.Tests;

/// <summary>
/// Starts the broker client once against the stand-in device service, as the plugins start it.
/// </summary>
public sealed class DeviceServiceFixture
{
    private static readonly Lazy<(IClient, BrokerService)> _started = new(Start);

    private static readonly Lazy<(Agent, ICommodityClientSdk)> _agent = new(StartAgent);

    public IClient Client => _started.Value.Item1;

    /// <summary>
    /// The commodity client SDK of an agent that runs the commodity plugins and their request
    /// handler, loaded from the test's folder as the agent's start loads them.
    /// </summary>
    public ICommodityClientSdk Sdk => _agent.Value.Item2;
    public Agent Agent => _agent.Value.Item1;
    public BrokerService Service => _started.Value.Item2;

    private static (IClient, BrokerService) Start()
    {
        RuntimeHelpers.EnsureLoaded();
        var connected = new TaskCompletionSource<IClient>();
        JalraRix.DPeM.Broker.Client.StatusEvent += (status, client) =>
        {
            if (status == ClientStatus.Connected && client != null)
            {
                connected.TrySetResult(client);
            }
        };
        JalraRix.DPeM.Broker.Client.StartImpersonator();
        var result = connected.Task.WaitAsync(TimeSpan.FromSeconds(60)).GetAwaiter().GetResult();
        return (result, BrokerService.Current);
    }

    private static (Agent, ICommodityClientSdk) StartAgent()
    {
        _ = _started.Value;
        var config = new UnifiedAgentConfig(Guid.NewGuid(), Guid.NewGuid())
        {
            ProductName = "Peripheral test agent",
            PluginWildcards = new[] { "Torritix.TechHub.Commodity.dll", "Torritix.TechHub.Plugins.*Commodity.dll" },
            AllowUnelevatedExecution = true,
            MultiSessionAgent = true,
            PluginsToPublish = new List<Guid>(),
        };
        var agent = new Agent(config);
        using var started = new ManualResetEventSlim();
        agent.PluginsStarted += (_, _) => started.Set();
        new Thread(agent.RunAndBlock) { IsBackground = true }.Start();
        Assert.True(started.Wait(TimeSpan.FromSeconds(120)), "the agent did not start its plugins");
        var sdk = agent.FindPlugin<ICommodityClientSdk>();
        sdk.InitializeAsync(new ClientAppId("peripheral-tests"), TimeSpan.FromSeconds(60), CancellationToken.None).GetAwaiter().GetResult();
        return (agent, sdk);
    }

    /// <summary>
    /// Adds a device through the stand-in and gives the commodity of the given interface for the
    /// item that the plugin lists for it.
    /// </summary>
    public T AddAndFind<T>(string peripheralItem, Action addDevice) where T : class, ICommodity
    {
        int before = Items<T>(peripheralItem).Count;
        addDevice();
        WaitUntil(() => Items<T>(peripheralItem).Count > before);
        return Sdk.GetCommodityAsync<T>(new ItemId(peripheralItem + "." + before), CancellationToken.None).GetAwaiter().GetResult();
    }

    private List<ItemId> Items<T>(string peripheralItem) where T : class, ICommodity
        => Sdk.GetCommodityAsync<T>(CancellationToken.None).GetAwaiter().GetResult()
            .Select(c => c.ItemId).Where(i => i.ToString().StartsWith(peripheralItem + ".")).ToList();

    private static class RuntimeHelpers
    {
        // The stand-in's assembly must be loaded for the broker to find its ProgId.
        public static void EnsureLoaded() => _ = typeof(BrokerService).Assembly;
    }

    /// <summary>
    /// Adds a physical device with one logical device of the given kind; returns the logical one.
    /// </summary>
    public StandInObject AddDevice(DeviceType physicalType, DeviceType logicalType, DeviceInterfaceType interfaceType, string name, Action<StandInObject> setUp = null)
    {
        var physical = BrokerService.NewDevice((int)physicalType, (int)interfaceType, name + " receiver");
        var logical = BrokerService.NewDevice((int)logicalType, (int)interfaceType, name);
        setUp?.Invoke(logical);
        Service.AddPhysicalDevice(physical);
        Service.AddLogicalDevice(physical, logical);
        return logical;
    }

    public static void WaitUntil(Func<bool> condition)
    {
        var deadline = DateTime.UtcNow.AddSeconds(30);
        while (!condition() && DateTime.UtcNow < deadline)
        {
            Thread.Sleep(10);
        }
        Assert.True(condition());
    }
}

[CollectionDefinition("device service")]
public class DeviceServiceCollection : ICollectionFixture<DeviceServiceFixture>
{
}
