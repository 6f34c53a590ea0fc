using System.Net;
using System.Net.Sockets;
using Torritix.DTM.Common;
using Torritix.TechHub.Common;
using Torritix.TechHub.Sdk.Common;
using Torritix.TechHub.Sdk.Common.Identifiers;
using Torritix.TechHub.Sdk.Common.PluginInterfaces;
using Torritix.TechHub.Transmission;
using Torritix.TechHub.Transmission.Astra;
using Xunit;

namespace Torritix.DTM.Pipeline.Tests;

[Collection("agent")]
public class TransmitterTests
{
    private const string Transmitter = "Torritix.TechHub.Transmission.Astra.dll";
    private const string ServerConfig = "Torritix.TechHub.Plugins.AstraPreProd.Config.dll";

    private sealed class OpenNetwork : NetworkSettings
    {
        public override NetworkTrafficRules AllowedNetworkTraffic => NetworkTrafficRules.TorritixCommunicationsOnly;

        public override IWebProxy WebProxy => null;
    }

    private static TransmissionDataUnit<TransmissionData> DataUnit()
    {
        var item = new DatatypeItem { DatatypeId = new DatatypeId("{8E6F5A52-0000-4000-8000-000000000001}"), ItemId = ItemId.System,
            Timestamp = DateTimeOffset.UtcNow, SerializedBlob = [1, 2, 3] };
        var data = new TransmissionData(new ClientInformation(ApplicationContracts.ApplicationGuid("DDVLite"), "DDVLite", "1.0"),
            new TransmissionConfiguration(7, "1.0", DataClassificationId.Pseudo, Priority.Normal, null, TransmissionOptions.None),
            [new PayloadUnit(item.DatatypeId, [item]) { Status = new PayloadUnit.Success() }]);
        return (TransmissionDataUnit<TransmissionData>)TransmissionDataUnit.Create(data, DateTimeOffset.UtcNow);
    }

    private static string FreePrefix()
    {
        using var socket = new TcpListener(IPAddress.Loopback, 0);
        socket.Start();
        return $"http://localhost:{((IPEndPoint)socket.LocalEndpoint).Port}/telemetry/";
    }

    [Fact]
    public async Task DataUnitReachesTheTelemetryServerAndIsRetriedLaterWhileItIsDown()
    {
        string folder = Directory.CreateTempSubdirectory("telemetry-server").FullName;
        using var server = new TelemetryServer.TelemetryServer(FreePrefix(), folder);
        Environment.SetEnvironmentVariable(AstraTransmitter.ServerSetting, server.Prefix);
        using var agent = new PipelineAgent(Transmitter, ServerConfig);
        var transmitter = agent.Plugin<ITransmitter>();
        transmitter.Initialize(new SystemEnvelope(null, null), new OpenNetwork());
        var unit = DataUnit();

        var result = await transmitter.TransmitDataAsync(unit, CancellationToken.None);

        Assert.IsType<TransmissionAction.Success>(result);
        Assert.Equal(unit.Id.Value, Assert.Single(server.ReceivedBundles), StringComparer.OrdinalIgnoreCase);
        Assert.Contains("DDVLite", server.ReadBundle(unit.Id.Value));

        server.Unavailable = true;
        var retry = Assert.IsType<TransmissionAction.RetryLater>(await transmitter.TransmitDataAsync(DataUnit(), CancellationToken.None));
        Assert.True(retry.MinimumWaitTime > TimeSpan.Zero);
        Assert.Single(server.ReceivedBundles);
        Directory.Delete(folder, true);
    }

    [Fact]
    public void WithoutTheSettingTheTransmitterUploadsToTheAstraServerOfTheConfigPlugin()
    {
        var setting = Environment.GetEnvironmentVariable(AstraTransmitter.ServerSetting);
        Environment.SetEnvironmentVariable(AstraTransmitter.ServerSetting, null);
        try
        {
            using var agent = new PipelineAgent(Transmitter, ServerConfig);
            Assert.Equal(new Uri("https://agent.astra-stage.example/"), Assert.IsType<AstraTransmitter>(agent.Plugin<ITransmitter>()).ServerUri);
        }
        finally
        {
            Environment.SetEnvironmentVariable(AstraTransmitter.ServerSetting, setting);
        }
    }
}
