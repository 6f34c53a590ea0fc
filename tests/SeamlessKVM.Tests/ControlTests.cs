using App.Kvm;
using SeamlessKVM.Common;
using SeamlessKVM.Common.Proto;
using SeamlessKVM.Keyboard;
using SeamlessKVM.Utils;
using Xunit;

namespace SeamlessKVM.Tests;

/// <summary>
/// The display manager's side as SKvmControl sees it: one monitor, no picture-by-picture, no events.
/// </summary>
class MonitorSystemManager : SKvmSystemManager
{
    public override void RefreshBoundarys() { }
    public override string ModelName => "Monitor U2725";
    public override string SerialNumber => "SN1";
    public override string ServiceTag => "TAG1234";
    public override int PbpLayout => 0;
    public override int PbpLayoutCount => 0;
    public override int PbpWindow => 0;
    public override int PcInputSource => 1;
    public override int PrimarySource => 1;
    public override int[] GetPBPPosition(int Source) => new int[0];
    public override void Update() { }
    public override void StopScreenSaver() { }
    public override int[] GetInputSources() => new[] { 1 };
    public override SKVMLanguages changeLanguage(SKVMLanguages language, bool save = true) => language;
    public override string GetLocalizationString(string key, SKVMLanguages language) => key;
    public override string FindResourceString(string key) => key;
    public override int MonitorCt => 1;
    public override uint MonitorCountAll => 1;
    public override string DeviceName => "Monitor";
    public override uint SupportMoniterCount => 1;
    public override bool LimitedSW => false;
    public override void SetPipPbpMode(int pipPbpMode) { }
    public override void SetPipPbpSources(int[] pipPbpSources) { }
    public override void SwapSingleDisplayPositions(int X, int Y) { }
    public override void SetMainSource(int mainSource) { }
    public override void PipPbpSourcesIsChanged(int[] pipPbpSources) { }
    public override void PipPbpModeIsChanged(int pipPbpMode) { }
    public override Dictionary<string, int> GetEventHandlersSubscribeCount() => new();
    public override List<HotkeyInfo> SkipOcuppiedHotkeys(List<HotkeyInfo> hotkeyInfos) => hotkeyInfos;
    public override bool IsMstOn() => false;
    public override bool IsHybridPBP() => false;
    public override void NetworkIsChanged(NetworkItem e) { }
    public override event EventHandler DDMOnline;
    public override event EventHandler DDMOffline;
    public override event EventHandler Disconnect;
    public override event EventHandler<NetworkItem> NetworkChanged;
    public override event EventHandler<DisplayChangedItem> DisplayChanged;
    public override event EventHandler<bool> SOLTARIXConnectChanged;
    public override event EventHandler SOLTARIXMonitorInfoGot;
    public override event EventHandler SOLTARIXReady;
    public override event EventHandler UpdateAll;
    public override void UpdateVCP() { }
    public void GoOnline() => DDMOnline?.Invoke(this, EventArgs.Empty);
}

public class ControlTests
{
    [Fact]
    public void DisplayManagerStartBuildsTheControlWithoutHooks()
    {
        var folder = Directory.CreateTempSubdirectory("kvm-control").FullName;
        var settings = Fake.Create<ISKvmSettings>(a =>
        {
            a["LocalClientId"] = _ => "client-local";
            a["LocalSystemClientId"] = _ => "system-local";
            a["LogFolder"] = _ => folder;
            a["LogFilePrefix"] = _ => "kvm";
            a["AuthenticationUserFolder"] = _ => folder;
            a["AuthenticationSystemFolder"] = _ => folder;
            a["NetworkPort"] = _ => 25567;
            a["NetworkWritePort"] = _ => 25566;
            a["ContentTransferPort"] = _ => 25568;
        });

        SKvmControl.Initialize(settings, new MonitorSystemManager());
        var control = SKvmControl.GetInstance();

        Assert.Equal("client-local", control.LocalClientId());
        Assert.False(control.IsRunning());
        Assert.Equal(SetupType.Invalid, control.GetSetupType());
        Assert.Throws<InvalidOperationException>(() => SKvmControl.Initialize(settings, new MonitorSystemManager()));
    }
}
