using System.Reflection;
using System.Security.Cryptography;
using App.Kvm;
using AuthHandlers;
using Microsoft.DevTunnels.Ssh.Algorithms;
using Xunit;

namespace SeamlessKVM.Tests;

public class TrustTests : IDisposable
{
    private readonly string _userFolder = Directory.CreateTempSubdirectory("kvm-user").FullName;
    private readonly string _systemFolder = Directory.CreateTempSubdirectory("kvm-system").FullName;

    public void Dispose()
    {
        Directory.Delete(_userFolder, true);
        Directory.Delete(_systemFolder, true);
    }

    private static string NewPublicKey()
    {
        using var rsa = RSA.Create(2048);
        var keyPair = new Rsa.KeyPair();
        keyPair.ImportParameters(rsa.ExportParameters(false));
        return keyPair.GetPublicKeyBytes(keyPair.KeyAlgorithmName).ToBase64();
    }

    /// <summary>The logon helper's handler, or the desktop engine's security manager.</summary>
    private T Handler<T>(Func<IAppController, ISKvmSystemManager, ISKvmSettings, T> create) where T : ClusterHost.SecurityControllerBase
    {
        var settings = Fake.Create<ISKvmSettings>(a =>
        {
            a["AuthenticationUserFolder"] = _ => _userFolder;
            a["AuthenticationSystemFolder"] = _ => _systemFolder;
            a["LocalClientId"] = _ => "client-local";
        });
        var core = Fake.Create<IAppController>(a => a["HasClient"] = args => (string)args[0] == "client-1");
        var handler = create(core, Fake.Create<ISKvmSystemManager>(), settings);
        handler.RefreshSecurityState();
        return handler;
    }

    [Fact]
    public void OnlyKeysAndHostsOnFileAreTrusted()
    {
        string trusted = NewPublicKey(), stranger = NewPublicKey(), host = NewPublicKey();
        File.WriteAllText(Path.Combine(_systemFolder, "authorized_keys"), $"ssh-rsa {trusted} {{client-1}}\n");
        File.WriteAllText(Path.Combine(_userFolder, "known_hosts"), $"[127.0.0.1]:7000 ssh-rsa {host} {{client-1}}\n");

        var handler = Handler((core, system, settings) => new SshKeyAuthHandler(core, system, settings));

        Assert.True(handler.IsKeyAuthorized("SKvm_Multiple", "ssh-rsa", trusted));
        Assert.False(handler.IsKeyAuthorized("SKvm_Multiple", "ssh-rsa", stranger));
        Assert.True(handler.IsKeyAuthorizedForClient("SKvm_Multiple", "ssh-rsa", trusted));
        Assert.True(handler.SendDataPacket("127.0.0.1", 7000, "ssh-rsa", Convert.FromBase64String(host)));
        Assert.False(handler.SendDataPacket("127.0.0.1", 7000, "ssh-rsa", Convert.FromBase64String(stranger)));
        Assert.False(handler.SendDataPacket("127.0.0.1", 7001, "ssh-rsa", Convert.FromBase64String(host)));
    }

    [Fact]
    public void CleanedClientIsNoLongerTrustedAfterRestart()
    {
        string key = NewPublicKey(), other = NewPublicKey();
        File.WriteAllText(Path.Combine(_systemFolder, "authorized_keys"), $"ssh-rsa {key} {{client-1}}\nssh-rsa {other} {{client-2}}\n");
        File.WriteAllText(Path.Combine(_userFolder, "known_hosts"), $"[127.0.0.1]:7002 ssh-rsa {key} {{client-1}}\n");

        Handler((core, system, settings) => new SecurityManager(core, system, settings)).CleanAccessKeys(new List<string> { "client-1" });
        var restarted = Handler((core, system, settings) => new SecurityManager(core, system, settings));

        Assert.False(restarted.IsKeyAuthorized("SKvm_Multiple", "ssh-rsa", key));
        Assert.True(restarted.IsKeyAuthorized("SKvm_Multiple", "ssh-rsa", other));
        Assert.False(restarted.SendDataPacket("127.0.0.1", 7002, "ssh-rsa", Convert.FromBase64String(key)));
    }

    [Fact]
    public void KeysLeftOnlyInTheBackupSurviveAnotherRestart()
    {
        string key = NewPublicKey();
        File.WriteAllText(Path.Combine(_systemFolder, "authorized_keys.bak"), $"ssh-rsa {key} {{client-1}}\n");

        Handler((core, system, settings) => new SshKeyAuthHandler(core, system, settings));
        var restarted = Handler((core, system, settings) => new SshKeyAuthHandler(core, system, settings));

        Assert.True(restarted.IsKeyAuthorized("SKvm_Multiple", "ssh-rsa", key));
    }

    [Fact]
    public void SecurityLockBeyondTheTimerCapOutlastsTheTimerFiringAtTheCap()
    {
        var handler = Handler((core, system, settings) => new SshKeyAuthHandler(core, system, settings));
        handler.OnSecurityLockChanged(this, DateTime.Now.AddDays(30));

        typeof(ClusterHost.SecurityControllerBase).GetMethod("TimeIsUpPleaseUnlock", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(handler, new object[] { null, null });

        Assert.True(handler.IsSecurityLocked());
        handler.ClearSecurityLock();
    }
}
