global using Xunit;
using System.Reflection;
using DeviceService.Stub;
using JalraRix.DPeM.Broker;
using PelneVio.Common.Enums;

namespace Peripheral.Tests;

/// <summary>
/// Starts the broker client once against the stand-in device service, as the plugins start it.
/// The broker's log reads its settings from the Windows registry, so it is marked initialized
/// here; everything after that runs as in the program.
/// </summary>
public sealed class DeviceServiceFixture
{
    private static readonly Lazy<(IClient, BrokerService)> _started = new(Start);

    public IClient Client => _started.Value.Item1;
    public BrokerService Service => _started.Value.Item2;

    private static (IClient, BrokerService) Start()
    {
        typeof(Client).GetField("_isLogInitialized", BindingFlags.NonPublic | BindingFlags.Static)!.SetValue(null, true);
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
        var result = connected.Task.WaitAsync(TimeSpan.FromSeconds(10)).GetAwaiter().GetResult();
        return (result, BrokerService.Current);
    }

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
        var deadline = DateTime.UtcNow.AddSeconds(5);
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
