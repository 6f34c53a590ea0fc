using System.Security.Cryptography.X509Certificates;
using Torritix.Client.Framework.Common.Logging;
using Torritix.Client.Framework.Common.PluginConditions;
using Torritix.Client.Framework.Plugin.DeviceManager.Common.Helpers;
using Torritix.Client.Framework.Plugin.DeviceManager.Interfaces;
using Torritix.Client.Framework.Plugin.SecureStorage.Interfaces;
using Torritix.Client.Framework.Security;
using Torritix.Client.Framework.Security.Interfaces;
using Xunit;

namespace Torritix.Client.Framework.Plugin.DeviceManager.Tests;

[Collection("agent")]
public sealed class SecureStorageTests : IDisposable
{
    private const string DeviceManager = "Torritix.Client.Framework.Plugin.DeviceManager.dll";
    private const string SecureStorage = "Torritix.Client.Framework.Plugin.SecureStorage.dll";
    private static readonly Guid SecureStorageId = new("{AFBAF2B0-9485-418D-9710-D325A8FD1B39}");
    private readonly string _dataFolder = Directory.CreateTempSubdirectory("secure-storage-tests").FullName;

    public void Dispose() => Directory.Delete(_dataFolder, true);

    private static PluginCondition Condition(DeviceAgent agent) =>
        ((IFrameworkPluginConditionNotification)agent.Plugin<IEnhancedDeviceManagerSimple>()).CurrentConditionAsync().Result;

    [Fact]
    public void DeviceManagerRunsOnTheRunningSecureStorageThatAnotherAgentPublishes()
    {
        using var storageAgent = new DeviceAgent(_dataFolder, [SecureStorageId], SecureStorage);
        using var agent = new DeviceAgent(_dataFolder, [], DeviceManager);

        // The device manager takes the published storage's condition off the agent's thread.
        Assert.True(SpinWait.SpinUntil(() => Condition(agent) is PluginRunningCondition, TimeSpan.FromSeconds(30)));
    }

    [Fact]
    public async Task RegistrationValuesOutliveTheAgentEncrypted()
    {
        var server = new Uri("https://devices.example.test/");
        using (var agent = new DeviceAgent(_dataFolder, [], SecureStorage))
        using (var helper = Helper(agent))
        {
            Assert.True(await helper.ExistsAsync(server, "TORRITIX"));
            await helper.StoreServerDefinedServiceTag(server, "TORRITIX", "ABC1234");
        }

        string folder = Path.Combine(_dataFolder, "SecureStorage");
        byte[] stored = File.ReadAllBytes(Path.Combine(folder, "DeviceRegistration_v2.store"));
        Assert.Equal(-1, stored.AsSpan().IndexOf("ABC1234"u8));
        if (!OperatingSystem.IsWindows())
        {
            Assert.Equal(UnixFileMode.UserRead | UnixFileMode.UserWrite, File.GetUnixFileMode(Path.Combine(folder, "StoreKey")));
        }

        using (var agent = new DeviceAgent(_dataFolder, [], SecureStorage))
        using (var helper = Helper(agent))
        {
            Assert.Equal("ABC1234", await helper.LoadServerDefinedServiceTag(server, "TORRITIX"));
        }
    }

    private static SecureStorageHelper Helper(DeviceAgent agent) => new(
        agent.Plugin<ISecureDataStorageAsync>(),
        new FrameworkLog("test"),
        CertificateStoreFactory.Create(new CertificateStoreSettings("DeviceManager", StoreType.User, OpenFlags.ReadWrite)));
}
