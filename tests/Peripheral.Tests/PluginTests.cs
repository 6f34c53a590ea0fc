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
    private static T Await<T>(TaskCompletionSource<T> source) => source.Task.WaitAsync(TimeSpan.FromSeconds(60)).GetAwaiter().GetResult();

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

    [Fact]
    public void The_client_sdk_converts_values_refuses_unknown_members_and_items_gone()
    {
        var commodity = fixture.AddAndFind<IMouseCommodity>("TorritixPeripheral.Mouse", () =>
            fixture.AddDevice(DeviceType.Dongle, DeviceType.Mouse, DeviceInterfaceType.USB, "Second mouse"));

        Assert.Equal(DeviceInterfaceType.USB, commodity.InterfaceType);
        var support = (Torritix.TechHub.Commodity.ICommodityMemberSupport)commodity;
        Assert.True(support.IsPropertySupportedAsync(nameof(IMouseCommodity.DpiValue)).GetAwaiter().GetResult());
        Assert.False(support.IsPropertySupportedAsync("NoSuchMember").GetAwaiter().GetResult());

        var gone = fixture.Sdk.GetCommodityAsync<IMouseCommodity>(new Torritix.TechHub.Sdk.Common.Identifiers.ItemId("TorritixPeripheral.Mouse.99"), CancellationToken.None).GetAwaiter().GetResult();
        Assert.Throws<Torritix.TechHub.Sdk.Exceptions.DtpException>(() => gone.DpiValue);
    }
}

[Collection("device service")]
public class GlobalAndHeadsetPluginTests(DeviceServiceFixture fixture)
{
    private static T Await<T>(TaskCompletionSource<T> source) => source.Task.WaitAsync(TimeSpan.FromSeconds(60)).GetAwaiter().GetResult();

    [Fact]
    public void Global_switch_reads_sets_and_reports_through_the_client_sdk()
    {
        var commodity = fixture.Sdk.GetCommodityAsync<IGlobalPeripheralCommodity>(new Torritix.TechHub.Sdk.Common.Identifiers.ItemId("TorritixPeripheral.GlobalPeripheral"), CancellationToken.None).GetAwaiter().GetResult();
        var reported = new TaskCompletionSource<bool>();
        commodity.IsQuickAccessMenuEnabledChanged += (_, e) => reported.TrySetResult(e.IsQuickAccessMenuEnabled);

        Assert.True(commodity.IsQuickAccessMenuEnabled);
        commodity.IsQuickAccessMenuEnabled = false;

        Assert.Equal("False", fixture.Service.Settings.getVolatileSetting(true, "IsQuickAccessMenuEnabled"));
        Assert.False(Await(reported));
        Assert.False(commodity.IsQuickAccessMenuEnabled);
    }

    [Fact]
    public void Headset_busy_light_reads_sets_and_reports_through_the_client_sdk()
    {
        StandInObject headset = null;
        var commodity = fixture.AddAndFind<IHeadsetCommodity>("TorritixPeripheral.Headset", () =>
            headset = fixture.AddDevice(DeviceType.PhysicalWired, DeviceType.Headset, DeviceInterfaceType.Usb, "Made-up headset", d =>
            {
                d["isBusyLightSupported"] = true;
                d["busyLight"] = false;
            }));
        var reported = new TaskCompletionSource<bool>();
        commodity.BusyLightChanged += (_, e) => reported.TrySetResult(e.BusyLight);

        Assert.False(commodity.BusyLight);
        commodity.BusyLight = true;

        Assert.Equal(true, headset["busyLight"]);
        Assert.True(Await(reported));
    }
}

[Collection("device service")]
public class KeyboardPluginTests(DeviceServiceFixture fixture)
{
    [Fact]
    public void Keyboard_backlight_reads_sets_and_reports_through_the_client_sdk()
    {
        StandInObject keyboard = null;
        var commodity = fixture.AddAndFind<IKeyboardCommodity>("TorritixPeripheral.Keyboard", () =>
            keyboard = fixture.AddDevice(DeviceType.Dongle, DeviceType.Keyboard, DeviceInterfaceType.USB, "Made-up keyboard", d =>
            {
                d["isIlluminationSupported"] = true;
                d["backLightingLevel"] = 1;
            }));
        var reported = new TaskCompletionSource<int>();
        commodity.BackLightingLevelChanged += (_, e) => reported.TrySetResult(e.BackLightingLevel);

        Assert.Equal(1, commodity.BackLightingLevel);
        commodity.BackLightingLevel = 2;

        Assert.Equal(2, keyboard["backLightingLevel"]);
        Assert.Equal(2, reported.Task.WaitAsync(TimeSpan.FromSeconds(60)).GetAwaiter().GetResult());
    }
}
