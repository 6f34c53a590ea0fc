using System.Runtime.InteropServices;
using Torritix.Client.Framework.Interfaces;
using Torritix.TechHub.Common;
using Torritix.TechHub.Common.Attributes;
using Torritix.TechHub.Common.Utilities.BaseClasses;
using Torritix.TechHub.Datatypes;
using Torritix.TechHub.Sdk.Common.Identifiers;

namespace Torritix.TechHub.Plugins;

/// <summary>
/// Collects the machine's name and its operating system, which the transmitters tell the server.
/// </summary>
[DtpPlugin("{0d6b3f2e-5c41-4a87-9b1e-7f3a2c8d6e50}", "System Information Collector", "Collects the system and operating system information")]
public class SystemInformationCollector : BaseCollectorPlugin
{
    public SystemInformationCollector(IAgent agent) : base("SysInfoCollector")
    {
        _agent = agent;
    }

    [CollectionMethod]
    public List<CollectionDatatypeItem<SystemInformation>> CollectSystemInformation(ItemId itemId, CancellationToken cancellationToken)
    {
        var value = new SystemInformation { Hostname = Environment.MachineName };
        return [new CollectionDatatypeItem<SystemInformation>(value, ItemId.System, DateTimeOffset.UtcNow)];
    }

    [CollectionMethod]
    public List<CollectionDatatypeItem<OperatingSystemInfo>> CollectOperatingSystemInfo(ItemId itemId, CancellationToken cancellationToken)
    {
        var value = new OperatingSystemInfo { Name = RuntimeInformation.OSDescription, Version = Environment.OSVersion.Version.ToString() };
        return [new CollectionDatatypeItem<OperatingSystemInfo>(value, ItemId.System, DateTimeOffset.UtcNow)];
    }
}
