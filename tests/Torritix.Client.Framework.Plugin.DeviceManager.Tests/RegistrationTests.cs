using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Text.Json.Nodes;
using Torritix.Client.Framework.Plugin.DeviceManager.Common;
using Torritix.Client.Framework.Plugin.DeviceManager.Common.Discovery;
using Torritix.Client.Framework.Plugin.DeviceManager.Common.Discovery.Interfaces;
using Torritix.Client.Framework.Plugin.DeviceManager.Helpers;
using Torritix.Client.Framework.Plugin.DeviceManager.Interfaces;
using Torritix.Client.Framework.Security.Interfaces;
using Xunit;
using Service = DeviceManagementService.DeviceManagementService;

namespace Torritix.Client.Framework.Plugin.DeviceManager.Tests;

/// <summary>
/// 081 registers with the stand-in of the device management service, started here on a port of its own.
/// </summary>
[Collection("agent")]
public sealed class RegistrationTests : IDisposable
{
    private const string DeviceManager = "Torritix.Client.Framework.Plugin.DeviceManager.dll";
    private const string SecureStorage = "Torritix.Client.Framework.Plugin.SecureStorage.dll";
    private static readonly EnhancedRegistrationResourcePaths Paths = new() { Register = Service.RegisterPath, Challenge = Service.ChallengePath };
    private readonly string _dataFolder = Directory.CreateTempSubdirectory("registration-tests").FullName;

    public void Dispose()
    {
        WmiBiosInfo.Instance = null;
        Directory.Delete(_dataFolder, true);
    }

    /// <summary>
    /// The BIOS that the device properties read the service tag from.
    /// </summary>
    private sealed class Bios(string serialNumber) : IWmiBiosInfo
    {
        public WmiBiosInfo Discover() => new() { SerialNumber = serialNumber, Manufacturer = "Torritix Inc." };

        public WmiBiosInfo Discover(string computerName) => Discover();
    }

    private sealed class Certificates : List<X509Certificate2>, ICertificateStore
    {
        public bool TryGet(Func<X509Certificate2, bool> match, out X509Certificate2 certificate) => (certificate = this.FirstOrDefault(match)) != null;

        public void Dispose()
        {
        }
    }

    /// <summary>
    /// Holds the first registration build until released.
    /// </summary>
    private sealed class HeldBuilders : IDeviceRegistrationBuilderFactory, IDeviceRegistrationBuilder
    {
        private readonly DeviceRegistrationBuilderFactory _factory = new();
        private IDeviceRegistrationBuilder _builder;
        public ManualResetEventSlim Building { get; } = new();
        public ManualResetEventSlim Release { get; } = new();

        public IDeviceRegistrationBuilder Create(string server, EnhancedRegistrationResourcePaths resourcePaths, Tpm2Lib.Tpm2Device tpm2Device)
        {
            _builder = _factory.Create(server, resourcePaths, tpm2Device);
            return this;
        }

        public IDeviceRegistration Build(string serviceTag, bool? isTorritixManufactured, Torritix.Client.Framework.Plugin.SecureStorage.Interfaces.ISecureDataStorageAsync secureStorage, ICertificateStore certificateStore, IDeviceProperties deviceProperties, Torritix.Client.Framework.Plugin.Communication.Interfaces.ICommunicationProvider communicationProvider, Torritix.Client.Framework.Interfaces.IAgent agent, Torritix.Client.Framework.Common.ILog log)
        {
            Building.Set();
            Release.Wait();
            return _builder.Build(serviceTag, isTorritixManufactured, secureStorage, certificateStore, deviceProperties, communicationProvider, agent, log);
        }
    }

    private static byte[] FromBase64Url(string text) => Convert.FromBase64String(text.Replace('-', '+').Replace('_', '/').PadRight((text.Length + 3) / 4 * 4, '='));

    [Fact]
    public async Task AgentsDeviceManagerRegistersAServiceTagAndGetsAJwtThatTheServiceSigns()
    {
        await using Service service = await Service.StartAsync();
        WmiBiosInfo.Instance = new Bios("TST0001");
        using var agent = new DeviceAgent(_dataFolder, [], DeviceManager, SecureStorage);
        var deviceManager = agent.Plugin<IEnhancedDeviceManagerCustom>();
        List<string> pins = [service.Pin];

        Assert.Equal(ReregisterStatus.Success, await deviceManager.Reregister(service.Address, Paths, pins));
        string[] jwt = (await deviceManager.GetJwt(service.Address, Paths, pins, new Dictionary<string, string> { ["app"] = "tests" })).Split('.');

        using X509Certificate2 tenant = X509CertificateLoader.LoadCertificate(Convert.FromBase64String(Assert.Single(await deviceManager.GetTenantCertChain(service.Address, Paths, pins))));
        Assert.True(tenant.GetRSAPublicKey().VerifyData(Encoding.ASCII.GetBytes(jwt[0] + "." + jwt[1]), FromBase64Url(jwt[2]), HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1));
        JsonNode claims = JsonNode.Parse(FromBase64Url(jwt[1]));
        Assert.Equal(await deviceManager.GetAgentId(service.Address, Paths, pins), (string)claims["sub"]);
        Assert.Equal("TST0001", (string)claims["svctag"]);
        Assert.Equal("tests", (string)claims["app"]);
    }

    [Fact]
    public async Task RegistrationKeptInSecureStorageServesANewDeviceManagerWithoutRegisteringAgain()
    {
        await using Service service = await Service.StartAsync();
        using var agent = new DeviceAgent(_dataFolder, [], SecureStorage);
        var certificates = new Certificates();
        List<string> pins = [service.Pin];
        DeviceManagerPlugin Start()
        {
            var plugin = new DeviceManagerPlugin(agent.Agent, new DefaultDeviceProperties(null) { ServiceTag = "TST0002" }, new SmBiosReader(), certificates);
            plugin.OnStartPlugin();
            return plugin;
        }

        string agentId;
        using (DeviceManagerPlugin first = Start())
        {
            Assert.Equal(ReregisterStatus.Success, await first.Reregister(service.Address, Paths, pins));
            agentId = await first.GetAgentId(service.Address, Paths, pins);
        }

        using DeviceManagerPlugin second = Start();
        Assert.Equal(agentId, await second.GetAgentId(service.Address, Paths, pins));
        Assert.NotEmpty(await second.GetJwt(service.Address, Paths, pins));
        Assert.Equal(1, service.Registrations);
    }

    [Fact]
    public async Task EmptyServiceTagIsRefusedAndNothingIsSent()
    {
        await using Service service = await Service.StartAsync();
        WmiBiosInfo.Instance = new Bios(string.Empty);
        using var agent = new DeviceAgent(_dataFolder, [], DeviceManager, SecureStorage);
        var deviceManager = agent.Plugin<IEnhancedDeviceManagerCustom>();
        IRegistrationResponse refusal = null;
        agent.Plugin<IEnhancedDeviceManagerSimple>().RegistrationResponse += (_, e) => refusal = e.Response;

        Assert.Equal(ReregisterStatus.GenericFailure, await deviceManager.Reregister(service.Address, Paths, [service.Pin]));

        Assert.Equal("Failed to retrieve the service tag", refusal?.Message);
        Assert.Equal(0, service.Registrations);
    }

    [Fact]
    public async Task WithoutAServiceTagTheRegistrationReadsAnswerEmpty()
    {
        await using Service service = await Service.StartAsync();
        using var agent = new DeviceAgent(_dataFolder, [], SecureStorage);
        using var plugin = new DeviceManagerPlugin(agent.Agent, new DefaultDeviceProperties(null) { ServiceTag = string.Empty }, new SmBiosReader(), new Certificates());
        plugin.OnStartPlugin();
        List<string> pins = [service.Pin];

        Assert.Equal(string.Empty, await plugin.GetAgentId(service.Address, Paths, pins));
        Assert.Empty(await plugin.GetTenantCertChain(service.Address, Paths, pins));
        Assert.Equal(DeviceValidations.None, await plugin.GetDeviceValidationFlags(service.Address, Paths, pins));
    }

    [Fact]
    public async Task ASecondCallerForTheSameServerWaitsForTheFirstCallersRegistration()
    {
        using var agent = new DeviceAgent(_dataFolder, [], SecureStorage);
        var builders = new HeldBuilders();
        using var plugin = new DeviceManagerPlugin(agent.Agent, new DefaultDeviceProperties(null) { ServiceTag = "TST0003" }, new SmBiosReader(), new Certificates(), deviceRegistrationBuilderFactory: builders);
        plugin.OnStartPlugin();
        const string server = "https://127.0.0.1:1/";

        Task<string> first = Task.Run(() => plugin.GetAgentId(server, Paths, null));
        Assert.True(builders.Building.Wait(TimeSpan.FromSeconds(30)));
        Task<string> second = Task.Run(() => plugin.GetAgentId(server, Paths, null));
        second.ContinueWith(_ => { }).Wait(500);
        builders.Release.Set();

        Assert.Equal(await first, await second);
    }
}
