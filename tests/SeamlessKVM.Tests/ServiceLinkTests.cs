using System.Diagnostics;
using System.IO.Pipes;
using System.Reflection;
using System.Text;
using App.Kvm;
using Ipc;
using ShareMouseUtility;
using ShareMouseUtility.KVM;
using ShareMouseUtility.Pipe;
using ShareMouseUtility.Security;
using Xunit;

namespace SeamlessKVM.Tests;

/// <summary>
/// The helpers' ends of the display manager's links (MouseHandler under PipeNames.LOGON with its key
/// management, as 037 starts it, and under PipeNames.DESKTOP, as ShareMouse starts it), with the display manager's end played here as
/// ServicePipeManager plays it. 047's pipes, which check the peer process, and the input hooks are
/// Windows-only: the hooks count as set, and a process under the display manager's name stands in
/// for the display manager that the helper looks up.
/// </summary>
public class ServiceLinkTests : IDisposable
{
    /// <summary>As SKvmKeyManagement does with expired keys: Start renews them at once and tells.</summary>
    private sealed class ExpiredKeys : IKeyManagement
    {
        public event EventHandler<DateTime> Renewed;
        public DateTime RenewedAt;
        public void Start() => Renewed?.Invoke(this, RenewedAt = DateTime.Now);
    }

    private readonly string _folder = Directory.CreateTempSubdirectory("kvm-ddm").FullName;
    private readonly Process _displayManager;

    public ServiceLinkTests()
    {
        var ddm = Path.Combine(_folder, KeySimulatorProcess.DisplayManager);
        File.CreateSymbolicLink(ddm, "/bin/sleep");
        _displayManager = Process.Start(ddm, "600");
    }

    public void Dispose()
    {
        _displayManager.Kill();
        _displayManager.WaitForExit();
        Directory.Delete(_folder, true);
    }

    private static void Write(Stream pipe, string text)
    {
        var body = Encoding.Default.GetBytes(text);
        pipe.Write(BitConverter.GetBytes(body.Length));
        pipe.Write(body);
        pipe.Flush();
    }

    private static string Read(Stream pipe)
    {
        var read = Task.Run(() =>
        {
            var length = new byte[4];
            pipe.ReadExactly(length);
            var body = new byte[BitConverter.ToInt32(length)];
            pipe.ReadExactly(body);
            return Encoding.Default.GetString(body);
        });
        Assert.True(read.Wait(TimeSpan.FromSeconds(30)));
        return read.Result;
    }

    /// <summary>
    /// Starts the helper under the key, its hooks counted as set, and links to it as the display
    /// manager does; returns the display manager's ends, with the helper's first text still unread.
    /// </summary>
    private async Task<(NamedPipeServerStream Events, NamedPipeClientStream Commands)> Link(MouseHandler helper, string key, string folder = null)
    {
        foreach (var name in new[] { "_mouseHooker", "_keyboardHooker" })
        {
            var hooker = typeof(MouseHandler).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(helper);
            hooker.GetType().GetField("_hook", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(hooker, (nint)1);
        }
        var events = new NamedPipeServerStream($@"{key}\{_displayManager.Id}", PipeDirection.In, 1, PipeTransmissionMode.Byte, PipeOptions.WriteThrough);
        helper.Start(key, folder);

        var commands = new NamedPipeClientStream(".", $@"{key}\{Environment.ProcessId}", PipeDirection.Out);
        commands.Connect(30000);
        Write(commands, HashUtils.ComputeSha256Hex("display manager"));
        await events.WaitForConnectionAsync().WaitAsync(TimeSpan.FromSeconds(30));
        return (events, commands);
    }

    /// <summary>The helper serves until its process ends; stopped here, it takes its pipe down once the display manager's end closes.</summary>
    private static void Stop(MouseHandler helper, Stream events, Stream commands)
    {
        typeof(MouseHandler).GetField("_running", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(helper, false);
        commands.Dispose();
        events.Dispose();
    }

    /// <summary>The input helper, started as ShareMouse starts it, names itself as 047's pipe server checks the desktop link's helper.</summary>
    [Fact]
    public async Task DesktopHelperNamesItselfByTheFolderThatThePipeServerChecks()
    {
        var helper = new MouseHandler(null);
        var (events, commands) = await Link(helper, PipeNames.DESKTOP, SessionHelper.DesktopFolder);

        var checkedFolder = SessionHelper.GetClientFolder(BinaryCheckHelper.GetRegInstallPath(), SessionHelper.DesktopDir);
        Assert.Equal(SessionHelper.ComputeClientHash(checkedFolder, Process.GetCurrentProcess()), Read(events));
        Stop(helper, events, commands);
    }

    [Fact]
    public async Task LogonHelperTradesTheSessionKeyRenewsTheKeysAndForwardsInputWhileRedirected()
    {
        var keys = new ExpiredKeys();
        var helper = new MouseHandler(keys);
        keys.Renewed += helper.OnKeysRenewed;
        var (events, commands) = await Link(helper, PipeNames.LOGON);

        // The helper names itself as 047's pipe server checks a helper in the helper's folder.
        Assert.Equal(SessionHelper.ComputeClientHash(AppContext.BaseDirectory.ToLower(), Process.GetCurrentProcess()), Read(events));
        using var rsa = RsaKeyProvider.GenerateRsaKey();
        Write(commands, rsa.ToXmlString(false));
        var session = new SessionCipher();
        Assert.True(session.SetKey(Convert.FromBase64String(Read(events)), rsa.ToXmlString(true)));

        // Redirect on, then the keys' expiry, as ServicePipeManager sends them.
        Assert.False(helper.MouseMove(5, 7));
        Write(commands, session.Encrypt("1:65024,0,0,0"));
        Write(commands, session.Encrypt($"1:257,0,0,{DateTimeUtils.ToString(DateTime.Now.AddDays(30))}"));
        var renewal = session.Decrypt(Read(events));
        Assert.Equal($"false,257,0,0,{DateTimeUtils.ToString(keys.RenewedAt)}", renewal);
        Assert.True(helper.MouseMove(5, 7));
        Assert.Equal("false,32768,5,7,0", session.Decrypt(Read(events)));
        Stop(helper, events, commands);
    }
}
