using DeviceService.Stub;
using PelneVio.Common.Enums;
using Torritix.TechHub.Commodity.Peripheral;

namespace Peripheral.Tests;

/// <summary>
/// Each commodity plugin through the client SDK and the agent, against a made-up device of the
/// stand-in device service: a get, a set, and an event.
/// </summary>
[Collection("device service")]
public class PluginTests(DeviceServiceFixture fixture)
{
    private static T Await<T>(TaskCompletionSource<T> source) => source.Task.WaitAsync(TimeSpan.FromSeconds(10)).GetAwaiter().GetResult();

    [Fact]
    public void Mouse_dpi_reads_sets_and_reports_through_the_client_sdk()
    {
        StandInObject mouse = null;
        var commodity = fixture.AddAndFind<IMouseCommodity>("TorritixPeripheral.Mouse", () =>
            mouse = fixture.AddDevice(DeviceType.Dongle, DeviceType.Mouse, DeviceInterfaceType.USB, "Made-up mouse", d =>
            {
                d["isDPIValueSupported"] = true;
                d["dpiValue"] = 800;
            }));
        var reported = new TaskCompletionSource<int>();
        commodity.DPIValueChanged += (_, e) => reported.TrySetResult(e.DpiValue);

        Assert.Equal(800, commodity.DpiValue);
        commodity.DpiValue = 1600;

        Assert.Equal(1600, mouse["dpiValue"]);
        Assert.Equal(1600, Await(reported));
    }
}
