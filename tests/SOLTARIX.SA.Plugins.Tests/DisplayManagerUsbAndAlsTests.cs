using MonitorStandIn;
using SOLTARIX.SA.Common;
using SOLTARIX.SA.Plugins.User.DisplayManager;
using VcpCore.Common;
using VcpCore.Interfaces;
using VcpCore.Plugins;
using Xunit;

namespace SOLTARIX.SA.Plugins.Tests;

[Collection("resource path")]
public class DisplayManagerUsbAndAlsTests : IDisposable
{
    private readonly PluginHost _host = new PluginHost();
    private readonly MonitorBus _bus = new MonitorBus();
    private readonly IDisplayService _display;
    private readonly VcpCorePlugin _core;
    private readonly List<MonitorInfo> _monitors;

    public DisplayManagerUsbAndAlsTests()
    {
        // The first monitor reports its USB upstream ports in VCP 0xEE: four-bit groups
        // 0000 (USB-B1), 0001 (USB-B2), 1000 (USB-C1) and 1001 (USB-C2), so the highest set bit is bit 8.
        StandInMonitor first = _bus.Monitors[0];
        first.Capabilities = first.Capabilities.Replace(" E9 F1)", " E9 EE F1)");
        first.Features[0xEE] = (0x0189, 0xFFFF);
        _host.Start(agent => new VcpCorePlugin(agent) { Bus = _bus }, agent => new DisplayMangerPlugin(agent));
        _display = _host.FindPlugin<IDisplayService>();
        _core = _host.FindPlugin<VcpCorePlugin>();
        _monitors = _core.GetMonitors().Result;
        // The display manager reads both monitors' light sensor settings in the background.
        Assert.True(SpinWait.SpinUntil(() =>
        {
            try { return AlsConfigs().Count == 2; }
            catch (ArgumentException) { return false; }
        }, 10000));
    }

    public void Dispose()
    {
        _core.OnStopPlugin();
        ((IDisposable)_display).Dispose();
    }

    private List<ALSConfig> AlsConfigs() =>
        DisplayMangerPlugin.AllALSConfig.ToList().Where(c => _monitors.Any(m => ReferenceEquals(m, c?.MoInfo))).ToList();

    [Fact]
    public void Usb_ports_are_read_from_an_ee_value_below_bit_15()
    {
        List<string> ports = _display.GetUSBUpstreamList(_display.GetMonitors().Result[0]).Result;

        Assert.Equal(new[] { "USB-B1", "USB-B2", "USB-C1", "USB-C2" }, ports.OrderBy(p => p));
    }

    [Fact]
    public void Usb_switch_accepts_the_input_listed_first()
    {
        MonitorInfo monitor = _display.GetMonitors().Result[0];
        _display.GetUSBUpstreamList(monitor).Wait();

        // DP1 is the first entry of the monitor's Input Select list; USB-B1 has port code 11, USB-C1 01.
        Assert.True(_display.USBSwitch(monitor, "DP1", "USB-B1", "HDMI1", "USB-C1").Result);
        Assert.Equal(0xC400u, _bus.Monitors[0].Features[0xE7].Value);
    }

    [Fact]
    public void Usb_upstream_is_set_for_the_input_listed_first()
    {
        MonitorInfo monitor = _display.GetMonitors().Result[0];

        // DP1 is the first entry of the monitor's Input Select list; USB-B1 has port code 11.
        Assert.True(_display.SetUSBUpstream(monitor, "DP1", "USB-B1").Result);
        Assert.Equal(0xC000u, _bus.Monitors[0].Features[0xE7].Value);
    }

    [Fact]
    public void Als_sync_keeps_each_monitors_own_edid()
    {
        List<ALSConfig> configs = AlsConfigs();
        EDID secondEdid = configs[1].Edid;

        Assert.True(_display.SynchronizeALSFeatureValue(configs[0]).Result);

        Assert.Same(secondEdid, configs[1].Edid);
        Assert.True(configs[0].isPrimaryMonitorSync);
        Assert.False(configs[1].isPrimaryMonitorSync);
    }

    [Fact]
    public void Als_settings_asked_while_the_background_reading_runs_are_kept_once()
    {
        var bus = new HeldAlsBus();
        // The second monitor has no light sensor, so asking for its settings reads nothing from it.
        bus.Monitors[1].Capabilities = bus.Monitors[1].Capabilities.Replace(" 66(00F2)", "");
        var host = new PluginHost();
        host.Start(agent => new VcpCorePlugin(agent) { Bus = bus }, agent => new DisplayMangerPlugin(agent));
        var core = host.FindPlugin<VcpCorePlugin>();
        var display = host.FindPlugin<IDisplayService>();
        try
        {
            List<MonitorInfo> monitors = core.GetMonitors().Result;
            Assert.True(bus.Reading.Wait(10000));
            Task<ALSConfig> asked = Task.Run(() => display.GetALSFeatureValue(monitors[1], ALSFeatureQueryType.AutoBrightness, 0));
            asked.Wait(500);
            bus.Release.Set();
            Assert.NotNull(asked.Result);

            // Which monitor each config is of, in list order; the background reading adds the
            // second monitor's config after the first's.
            List<int> Order() => DisplayMangerPlugin.AllALSConfig.ToList().Select(c => monitors.FindIndex(m => ReferenceEquals(m, c?.MoInfo))).Where(i => i >= 0).ToList();
            Assert.True(SpinWait.SpinUntil(() =>
            {
                try { List<int> order = Order(); return order.Contains(0) && order.LastIndexOf(1) > order.IndexOf(0); }
                catch (ArgumentException) { return false; }
            }, 10000));
            Assert.Single(Order(), i => i == 1);
        }
        finally
        {
            bus.Release.Set();
            core.OnStopPlugin();
            ((IDisposable)display).Dispose();
        }
    }

    /// <summary>
    /// Holds the first read of the first monitor's light sensor settings (VCP 0x66) until released.
    /// </summary>
    private sealed class HeldAlsBus : MonitorBus, IDdcCiBus
    {
        public ManualResetEventSlim Reading { get; } = new();
        public ManualResetEventSlim Release { get; } = new();

        bool IDdcCiBus.GetVcpFeature(string displayName, byte code, out uint current, out uint maximum)
        {
            if (code == 0x66 && displayName == Monitors[0].DisplayName && !Reading.IsSet)
            {
                Reading.Set();
                Release.Wait();
            }
            return GetVcpFeature(displayName, code, out current, out maximum);
        }
    }
}
