using System.Text;
using DeviceService.Stub;
using PelneVio.Common.Enums;
using Torritix.TechHub.Commodity.Peripheral;
using Torritix.TechHub.Sdk.Exceptions;

namespace Peripheral.Tests;

/// <summary>
/// The webcam, hub, dock, dongle, speaker, pen and earbuds commodity plugins through the client
/// SDK and the agent, each against a made-up device of the stand-in device service.
/// </summary>
[Collection("device service")]
public class CommodityPluginTests(DeviceServiceFixture fixture)
{
    private static T Await<T>(TaskCompletionSource<T> source) => source.Task.WaitAsync(TimeSpan.FromSeconds(60)).GetAwaiter().GetResult();

    [Fact]
    public void Webcam_mic_enumeration_reads_sets_and_reports()
    {
        StandInObject webcam = null;
        var commodity = fixture.AddAndFind<IWebcamCommodity>("TorritixPeripheral.Webcam", () =>
            webcam = fixture.AddDevice(DeviceType.PhysicalWebcam, DeviceType.Webcam, DeviceInterfaceType.Usb, "Made-up webcam", d => d["deviceSymbolicLink"] = @"\\?\usb#made-up-webcam"));
        var reported = new TaskCompletionSource<bool>();
        commodity.IsMicEnumerationOnChanged += (_, e) => reported.TrySetResult(e.IsMicEnumerationOn);

        Assert.False(commodity.IsMicEnumerationOn);
        commodity.IsMicEnumerationOn = true;

        Assert.Equal(true, webcam["isMicEnumerationOn"]);
        Assert.True(Await(reported));
        Assert.True(commodity.IsMicEnumerationOn);
    }

    [Fact]
    public void Hub_reads_its_ports_and_reports_new_port_info()
    {
        StandInObject hub = null;
        var commodity = fixture.AddAndFind<IPrivevioHubCommodity>("TorritixPeripheral.PrivevioHub", () =>
            hub = fixture.AddDevice(DeviceType.PhysicalWiredHub, DeviceType.RTKHUB, DeviceInterfaceType.HID, "Made-up hub", d => d["portsInfo"] = new byte[] { 1, 2 }));
        var reported = new TaskCompletionSource<byte[]>();
        commodity.PortInfoCallbackSettingsChanged += (_, e) => reported.TrySetResult(e.PortsInfo);

        Assert.Equal(new byte[] { 1, 2 }, commodity.PortsInfo);
        hub.Raise("portInfoCallbackSettingsChanged", new byte[] { 3 });

        Assert.Equal(new byte[] { 3 }, Await(reported));
    }

    [Fact]
    public void Dock_writes_its_service_tag_refuses_a_failed_command_and_reports_firmware()
    {
        StandInObject dock = null;
        var commodity = fixture.AddAndFind<IDockCommodity>("TorritixPeripheral.Dock", () =>
            dock = fixture.AddDevice(DeviceType.PhysicalWiredDock, DeviceType.DockingStation, DeviceInterfaceType.UsbInterface, "Made-up dock", d =>
            {
                d.Method("setDockServiceTag", args =>
                {
                    d["dockServiceTag"] = Encoding.UTF8.GetBytes((string)args[0]);
                    return Encoding.UTF8.GetBytes("{\"ReturnCode\":0}");
                });
                d.Method("lockDevice", args => Encoding.UTF8.GetBytes("{\"ReturnCode\":5}"));
            }));
        var reported = new TaskCompletionSource<string>();
        commodity.FirmwareVersionChanged += (_, e) => reported.TrySetResult(e.FirmwareVersion);

        commodity.SetDockServiceTag = "7XK2M13";
        Assert.Equal("7XK2M13", Encoding.UTF8.GetString(commodity.DockServiceTag));
        Assert.Throws<DtpException>(() => commodity.LockDevice = 1);

        dock["firmwareVersion"] = 0x1A2Bu;
        Assert.Equal("1A2B", Await(reported));
        Assert.Equal("00.00.1A.2B", commodity.FirmwareVersion);
    }

    [Fact]
    public void Audio_dongle_switches_its_active_device_and_reports_it()
    {
        var dongle = BrokerService.NewDevice((int)DeviceType.AudioDongle, (int)DeviceInterfaceType.USB, "Made-up audio dongle");
        dongle["activeRemoteDeviceId"] = Guid.Empty.ToString();
        var commodity = fixture.AddAndFind<IDongleCommodity>("TorritixPeripheral.Dongle", () => fixture.Service.AddPhysicalDevice(dongle));
        var reported = new TaskCompletionSource<string>();
        commodity.ActiveDeviceIdChanged += (_, e) => reported.TrySetResult(e.ActiveDeviceId);
        var headset = Guid.NewGuid().ToString();

        commodity.ActiveDeviceId = headset;

        Assert.Equal(headset, dongle["activeRemoteDeviceId"]);
        Assert.Equal(headset, Await(reported));
        Assert.Equal(headset, commodity.ActiveDeviceId);
    }

    [Fact]
    public void Speaker_noise_suppression_is_stored_for_its_plugin_and_reported()
    {
        var commodity = fixture.AddAndFind<ISpeakerCommodity>("TorritixPeripheral.Speaker", () =>
            fixture.AddDevice(DeviceType.PhysicalWiredAudio, DeviceType.Speakers, DeviceInterfaceType.Audio, "Made-up speaker", d => d["pluginId"] = "made-up-speaker"));
        var reported = new TaskCompletionSource<bool>();
        commodity.IsIMicNSEnabledChanged += (_, e) => reported.TrySetResult(e.IsIMicNSEnabled);

        Assert.False(commodity.IsWiredAudioIMicNSEnable);
        commodity.IsWiredAudioIMicNSEnable = true;

        Assert.Equal("True", fixture.Service.Settings.getDevicePluginSetting("made-up-speaker", "WiredAudioIMicNS"));
        Assert.True(Await(reported));
        Assert.True(commodity.IsWiredAudioIMicNSEnable);
    }

    [Fact]
    public void Pen_tip_sensitivity_is_requested_and_taken_when_the_pen_helper_reports_it()
    {
        var commodity = fixture.AddAndFind<IPenCommodity>("TorritixPeripheral.Pen", () =>
            fixture.AddDevice(DeviceType.Pen, DeviceType.Tablet, DeviceInterfaceType.Any, "Made-up pen"));
        var reported = new TaskCompletionSource<string>();
        commodity.PenSettingChanged += (_, e) => reported.TrySetResult(e.PropertyName);

        commodity.TipSensitivity = 3;
        Assert.Equal("3", fixture.Service.Settings.getVolatileSetting(false, "AppWacomISDTipSensitivitySettingChanged"));
        Assert.Equal(0, commodity.TipSensitivity);

        fixture.Service.Settings.setVolatileSetting(false, "HelperWacomISDTipSensitivitySettingChanged", "3");
        Assert.Equal("TipSensitivity", Await(reported));
        Assert.Equal(3, commodity.TipSensitivity);
    }

    [Fact]
    public void Earbuds_noise_cancellation_reads_sets_and_reports()
    {
        StandInObject earbuds = null;
        var commodity = fixture.AddAndFind<IAirAudioCommodity>("TorritixPeripheral.AirAudio", () =>
            earbuds = fixture.AddDevice(DeviceType.PhysicalBluetoothAudio, DeviceType.SoftwareAirAudioAltadOohma, DeviceInterfaceType.Software, "Made-up earbuds"));
        var reported = new TaskCompletionSource<bool>();
        commodity.MicNoiseCancellationChanged += (_, e) => reported.TrySetResult(e.MicNoiseCancellation);

        Assert.False(commodity.MicNoiseCancellation);
        commodity.MicNoiseCancellation = true;

        Assert.Equal(true, earbuds["micNoiseCancellation"]);
        Assert.True(Await(reported));
    }

    /// <summary>
    /// Of two handlers of one event, removing the second leaves the first one receiving.
    /// </summary>
    [Fact]
    public void Removing_the_second_handler_of_an_event_keeps_the_first_one_receiving()
    {
        var commodity = fixture.AddAndFind<IAirAudioCommodity>("TorritixPeripheral.AirAudio", () =>
            fixture.AddDevice(DeviceType.PhysicalBluetoothAudio, DeviceType.SoftwareAirAudioAltadOohma, DeviceInterfaceType.Software, "Made-up earbuds with two listeners"));
        var first = new TaskCompletionSource<bool>();
        var second = new TaskCompletionSource<bool>();
        EventHandler<MicNoiseCancellationChangedArgs> a = (_, e) => first.TrySetResult(e.MicNoiseCancellation);
        EventHandler<MicNoiseCancellationChangedArgs> b = (_, e) => second.TrySetResult(e.MicNoiseCancellation);
        commodity.MicNoiseCancellationChanged += a;
        commodity.MicNoiseCancellationChanged += b;

        commodity.MicNoiseCancellationChanged -= b;
        commodity.MicNoiseCancellation = true;

        Assert.True(first.Task.Wait(TimeSpan.FromSeconds(20)), "the first handler no longer receives the event");
        Assert.False(second.Task.IsCompleted);
    }

    [Fact]
    public void A_receiver_that_the_service_removes_is_reported_gone_and_its_item_refused()
    {
        var receiver = BrokerService.NewDevice((int)DeviceType.Dongle, (int)DeviceInterfaceType.USB, "Removed receiver");
        var mouse = BrokerService.NewDevice((int)DeviceType.Mouse, (int)DeviceInterfaceType.USB, "Removed mouse");
        var commodity = fixture.AddAndFind<IMouseCommodity>("TorritixPeripheral.Mouse", () =>
        {
            fixture.Service.AddPhysicalDevice(receiver);
            fixture.Service.AddLogicalDevice(receiver, mouse);
        });
        var all = fixture.Sdk.GetCommodityAsync<IMouseCommodity>(new Torritix.TechHub.Sdk.Common.Identifiers.ItemId("TorritixPeripheral.Mouse"), CancellationToken.None).GetAwaiter().GetResult();
        var gone = new TaskCompletionSource<string>();
        all.Disconnected += (_, e) => gone.TrySetResult(e.DeviceId);

        fixture.Service.RemovePhysicalDevice(receiver);

        Assert.Equal(Guid.Parse((string)mouse["id"]), Guid.Parse(Await(gone)));
        Assert.Throws<DtpException>(() => commodity.DpiValue);
    }
}
