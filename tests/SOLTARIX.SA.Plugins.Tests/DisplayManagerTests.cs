using MonitorStandIn;
using SOLTARIX.SA.Common;
using SOLTARIX.SA.Common.Settings;
using SOLTARIX.SA.Plugins.SettingsManager;
using SOLTARIX.SA.Plugins.User.DisplayManager;
using VcpCore.Common;
using VcpCore.Plugins;
using Xunit;

namespace SOLTARIX.SA.Plugins.Tests;

[Collection("resource path")]
public class DisplayManagerTests : IDisposable
{
    private readonly PluginHost _host = new PluginHost();
    private readonly MonitorBus _bus = new MonitorBus();
    private readonly IDisplayService _display;
    private readonly VcpCorePlugin _core;

    public DisplayManagerTests()
    {
        _host.Start(agent => new VcpCorePlugin(agent) { Bus = _bus }, agent => new DisplayMangerPlugin(agent));
        _display = _host.FindPlugin<IDisplayService>();
        _core = _host.FindPlugin<VcpCorePlugin>();
        // Once the core has started, the display manager subscribes to its events and then reads
        // both monitors' light sensor settings in the background (into a list all instances share).
        var monitors = _core.GetMonitors().Result;
        // The list is copied while the background reading may still add to it; a torn copy is read again.
        Assert.True(SpinWait.SpinUntil(() =>
        {
            try { return DisplayMangerPlugin.AllALSConfig.ToList().Count(c => monitors.Any(m => ReferenceEquals(m, c?.MoInfo))) == 2; }
            catch (ArgumentException) { return false; }
        }, 10000));
    }

    public void Dispose()
    {
        _core.OnStopPlugin();
        ((IDisposable)_display).Dispose();
    }

    private MonitorInfo Monitor(int index) => _display.GetMonitors().Result[index];

    [Fact]
    public void Monitors_are_listed_with_edid_and_capabilities()
    {
        var monitors = _display.GetMonitors().Result;

        Assert.Equal(new[] { @"\\.\DISPLAY1", @"\\.\DISPLAY2" }, monitors.Select(m => m.DisplayName));
        Assert.Equal("ST0001A", monitors[0].edid.ServiceTag);
        Assert.Equal("U2725QE", monitors[0].modelName);
        Assert.Equal(new[] { "0F", "10", "11", "12", "1B" }, monitors[0].CapabilityDic["60"]);
    }

    [Fact]
    public void Vcp_value_set_is_read_back_and_named_input_resolves()
    {
        Assert.True(_display.SetVCPCapability(Monitor(0), 0x10, 40u).Result);

        Assert.Equal(40u, _display.GetVCPCapability(Monitor(0), (byte)0x10).Result.value);
        Assert.Equal(40u, _bus.Monitors[0].Features[0x10].Value);
        Assert.Equal("DP1", _display.GetCurrentInput(Monitor(0)).Result);
        Assert.Equal(new[] { "DP1", "DP2", "HDMI1", "HDMI2", "USB-C" }, _display.GetInputSourcelist(Monitor(0)).Result.Keys);
    }

    [Fact]
    public void Vcp_write_beyond_the_maximum_is_refused()
    {
        Assert.False(_display.SetVCPCapability(Monitor(0), 0x10, 101u).Result);
        Assert.Equal(75u, _bus.Monitors[0].Features[0x10].Value);
    }

    [Fact]
    public void Capabilities_are_kept_in_the_model_cache_per_model_and_firmware()
    {
        string home = Path.Combine(Path.GetTempPath(), "sa-cache-" + Guid.NewGuid().ToString("N"));
        string oldHome = Environment.GetEnvironmentVariable("HOME");
        Environment.SetEnvironmentVariable("HOME", home);
        try
        {
            string caps = _display.GetCapabilitiesString(Monitor(0)).Result;
            Monitor(1).CapabilityString = "(vcp(10))";

            // The second monitor is of the same model and firmware, so its capabilities come from the cache.
            Assert.Equal(caps, _display.GetCapabilitiesString(Monitor(1)).Result);
            Assert.Single(Directory.GetFiles(home, "U2725QE_0101.json", SearchOption.AllDirectories));
        }
        finally
        {
            Environment.SetEnvironmentVariable("HOME", oldHome);
            if (Directory.Exists(home))
            {
                Directory.Delete(home, true);
            }
        }
    }

    [Fact]
    public void Osd_orientation_change_writes_vcp_AA()
    {
        Assert.True(_display.SetOSDOrientation(Monitor(0), "Portrait").Result);

        Assert.Equal(2u, _bus.Monitors[0].Features[0xAA].Value);
        Assert.Equal("Portrait", _display.GetOSDOrientation(Monitor(0)).Result);
    }

    [Fact]
    public void Primary_monitor_brightness_is_synced_to_second_monitor()
    {

        Assert.True(_display.SyncPrimaryMonitorBrightnessAndColorTemp(Monitor(0), Monitor(1), "67", "30").Result);

        Assert.Equal(30u, _bus.Monitors[1].Features[0x67].Value);
        Assert.Equal(0u, _bus.Monitors[0].Features[0x67].Value);
    }

    [Fact]
    public void Auto_rotation_is_kept_per_monitor_by_the_settings_manager_that_starts_beside()
    {
        GlobalDefinitions.ResourcePath = Path.Combine(Path.GetTempPath(), "sa-rotation-" + Guid.NewGuid().ToString("N"));
        _host.Start(agent => new SettingsManagerPlugin(agent));

        Assert.True(_display.SetAutoRotation(Monitor(1), true).Result);

        Assert.True(_display.GetAutoRotation(Monitor(1)).Result);
        Assert.False(_display.GetAutoRotation(Monitor(0)).Result);
        SOLTARIXMonitorSettings stored = Assert.Single(_host.FindPlugin<ISettingsManagerDev>().ReloadMonitorSettings("U2725QE").Result);
        Assert.Equal((Monitor(1).edid.ServiceTag, true), (stored.ServiceTag, stored.IsEnableAutoRotation));
        Directory.Delete(GlobalDefinitions.ResourcePath, true);
    }

    [Fact]
    public void Change_made_on_the_monitor_is_reported_through_vcp_52()
    {
        var events = new System.Collections.Concurrent.ConcurrentQueue<VCPchangedEventArgs>();
        _display.VCPchanged += (_, e) => events.Enqueue(e);

        _bus.ChangeOnMonitor(@"\\.\DISPLAY2", 0x12, 60);
        _core.Poll52();

        // The display manager passes the event on to its listeners on the thread pool.
        Assert.True(SpinWait.SpinUntil(() => events.Any(e => e.vcpcode == "12" && e.value == "60" && e.monitor.DisplayName == @"\\.\DISPLAY2"), 10000));
    }

    [Fact]
    public void Monitor_plugged_in_later_reaches_the_display_manager()
    {
        var events = new System.Collections.Concurrent.ConcurrentQueue<DisplaychangedEventArgs>();
        _display.Displaychanged += (_, e) => events.Enqueue(e);

        _bus.Plug(MonitorBus.Create(@"\\.\DISPLAY3", "U2725QE", "ST0003C", 0x4100));
        _core.Poll52();

        Assert.True(SpinWait.SpinUntil(() => events.Any(e => e.count == 3 && e.monitors.Any(m => m.edid.ServiceTag == "ST0003C" && m.CapabilityDic.ContainsKey("60"))), 10000));
    }

    [Fact]
    public void Ddc_ci_turned_off_and_on_on_the_monitor_is_reported()
    {
        var core = new System.Collections.Concurrent.ConcurrentQueue<DDCCIchangedEventArgs>();
        var forwarded = new System.Collections.Concurrent.ConcurrentQueue<EventArgs>();
        _core.DDCCIStatuschanged += (_, e) => core.Enqueue(e);
        _display.DDCCIStatuschanged += (_, e) => forwarded.Enqueue(e);
        _display.MonitorinfoUpdated += (_, e) => forwarded.Enqueue(e);

        // A code that the monitor lacks fails too, but the monitor still answers.
        Assert.False(_display.GetVCPCapability(Monitor(1), (byte)0xEA).Result.result);
        Assert.Empty(core);

        _bus.Monitors[1].DdcCi = false;
        _core.Poll52();
        Assert.True(SpinWait.SpinUntil(() => forwarded.OfType<DDCCIchangedEventArgs>().Any(e => !e.DDCisON && e.monitors.DisplayName == @"\\.\DISPLAY2"), 10000));

        _bus.Monitors[1].Features[0xC9] = (0x0102, 0xFFFF);
        _bus.Monitors[1].DdcCi = true;
        _core.Poll52();
        Assert.True(SpinWait.SpinUntil(() => forwarded.OfType<DDCCIchangedEventArgs>().Any(e => e.DDCisON), 10000));
        Assert.True(SpinWait.SpinUntil(() => forwarded.OfType<MonitorinfoUpdateEventArgs>().Any(e => e.monitor.FwVersion == "0102"), 10000));
        Assert.Equal(new[] { false, true }, core.Select(e => e.DDCisON));
    }
}
