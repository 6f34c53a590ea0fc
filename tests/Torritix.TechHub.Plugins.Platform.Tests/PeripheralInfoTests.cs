using System.Reflection;
using System.Runtime.CompilerServices;
using Torritix.TechHub.Datatypes;
using Torritix.TechHub.Sdk.Common.Identifiers;
using Torritix.TechHub.Sdk.Common.Utilities.Logging;
using Xunit;

namespace Torritix.TechHub.Plugins.Platform.Tests;

public class PeripheralInfoTests
{
    private static Device Dev(string instanceId, Guid? classGuid = null, string parent = null, bool? local = null, string configurationId = null, string name = null)
    {
        var device = new Device();
        device.AvailableProperties["DevicePropKeyDeviceInstanceId"] = instanceId;
        if (classGuid != null) device.AvailableProperties["DevicePropKeyDeviceClassGuid"] = classGuid.Value;
        if (parent != null) device.AvailableProperties["DevicePropKeyDeviceParent"] = parent;
        if (local != null) device.AvailableProperties["DevicePropKeyDeviceInLocalMachineContainer"] = local.Value;
        if (configurationId != null) device.AvailableProperties["DevicePropKeyDeviceConfigurationId"] = configurationId;
        if (name != null) device.AvailableProperties["DevicePropKeyName"] = name;
        return device;
    }

    [Fact]
    public void Retrievers_take_the_devices_of_their_setup_classes_and_bluetooth_only_its_device_nodes()
    {
        List<Device> devices =
        [
            Dev(@"HID\VID_1&PID_2\1", DeviceManagement.KeyboardClass, local: true, name: "Keyboard"),
            Dev(@"HID\VID_3&PID_4\1", DeviceManagement.MouseClass),
            Dev(@"USB\VID_5&PID_6&MI_00\1", DeviceManagement.CameraClass, name: "Camera"),
            Dev(@"USB\VID_7&PID_8\1", DeviceManagement.ImageClass),
            Dev(@"SWD\PRINTENUM\{1}", DeviceManagement.PrinterClass),
            Dev(@"SWD\MMDEVAPI\{0.0.1.00000000}.{2}", DeviceManagement.AudioEndpointClass, name: "Microphone"),
            Dev(@"BTHENUM\DEV_001A7DDA7113\7&1&0&BLUETOOTHDEVICE_001A7DDA7113", DeviceManagement.BluetoothClass, name: "Headset"),
            Dev(@"BTHENUM\{0000110B-0000-1000-8000-00805F9B34FB}_LOCALMFG&0002\7&2&0&001A7DDA7113_C00000000", DeviceManagement.BluetoothClass),
            Dev(@"PCI\VEN_1&DEV_2\3")
        ];

        var keyboard = Assert.Single(KeyboardRetriever.GetKeyboardData(devices)).Data;
        Assert.Equal((@"HID\VID_1&PID_2\1", "Keyboard", true, true), (keyboard.DeviceID, keyboard.Name, keyboard.IsPresent, keyboard.IsIntegrated));
        Assert.Equal(@"HID\VID_3&PID_4\1", Assert.Single(MouseRetriever.GetMouseData(devices)).Data.DeviceID);
        Assert.Equal([@"USB\VID_5&PID_6&MI_00\1", @"USB\VID_7&PID_8\1"], CameraRetriever.GetCameraData(devices).Select(c => c.Data.DeviceInstanceId));
        Assert.Equal("", Assert.Single(PrinterRetriever.GetPrinterData(devices)).Data.Name);
        Assert.Equal("Microphone", Assert.Single(AudioInputOutputRetriever.GetAudioInputOutputData(devices)).Data.Name);
        var bluetooth = Assert.Single(ConnectedBluetoothRetriever.GetConnectedBluetoothData(devices)).Data.ConnectedBluetoothInfo;
        Assert.Equal(("Headset", "001A7DDA7113"), (bluetooth.Name, bluetooth.MacAddress));
    }

    private static PeripheralRetriever RetrieverOver(List<Device> devices)
    {
        var retriever = (PeripheralRetriever)RuntimeHelpers.GetUninitializedObject(typeof(PeripheralRetriever));
        typeof(PeripheralRetriever).GetField("allDevices", BindingFlags.NonPublic | BindingFlags.Instance)!.SetValue(retriever, devices);
        return retriever;
    }

    private static object Call(PeripheralRetriever retriever, string method, object argument) =>
        typeof(PeripheralRetriever).GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance)!.Invoke(retriever, [argument]);

    [Fact]
    public void Usb_tree_hangs_each_device_under_its_parent_and_every_node_is_tagged_by_its_container()
    {
        List<Device> devices =
        [
            Dev(@"USB\ROOT_HUB30\4&1", parent: @"PCI\VEN_1&DEV_2\3", local: true),
            Dev(@"USB\VID_1&PID_1\HUB", parent: @"usb\root_hub30\4&1", local: false),
            Dev(@"USB\VID_2&PID_2\DONGLE", parent: @"USB\VID_1&PID_1\HUB", local: false, configurationId: "NO_DRV_LOCAL"),
            Dev(@"USB\VID_3&PID_3\CAM", parent: @"USB\ROOT_HUB30\4&1", local: true)
        ];
        var retriever = RetrieverOver(devices);

        var root = Assert.Single(UsbRetriever.GetUsbData(devices)).Data;
        Assert.Equal([@"USB\VID_1&PID_1\HUB", @"USB\VID_3&PID_3\CAM"], root.UsbPorts.Select(p => p.DeviceInstanceId));
        var node = new UsbPeripheralData { UsbData = root };
        Call(retriever, "SetUsbPortConnectionType", node);
        Call(retriever, "ClearUsbPorts", node);

        Assert.Equal(DeviceConnection.InternalDevice, node.ConnectionType);
        Assert.Equal([DeviceConnection.ExternalDevice, DeviceConnection.InternalDevice], node.UsbPorts.Select(p => p.ConnectionType));
        Assert.Equal(DeviceConnection.VirtualDevice, Assert.Single(node.UsbPorts[0].UsbPorts).ConnectionType);
        Assert.Empty(node.UsbData.UsbPorts);
        Assert.Empty(node.UsbPorts[0].UsbData.UsbPorts);
    }

    [Fact]
    public void Connection_is_found_by_instance_id_or_name_and_unknown_for_a_device_not_listed()
    {
        var retriever = RetrieverOver([Dev("DISPLAY\\TRX1234\\1", name: @"\\?\DISPLAY#TRX1234#1", local: false)]);

        Assert.Equal(DeviceConnection.ExternalDevice, Call(retriever, "GetDeviceConnection", "display\\trx1234\\1"));
        Assert.Equal(DeviceConnection.ExternalDevice, Call(retriever, "GetDeviceConnection", @"\\?\display#TRX1234#1"));
        Assert.Equal(DeviceConnection.UnknownDevice, Call(retriever, "GetDeviceConnection", "USB\\OTHER"));
    }

    [Fact]
    public void Connection_of_a_device_without_the_local_machine_container_key_is_not_local()
    {
        var retriever = RetrieverOver([Dev(@"USB\VID_9&PID_9\1"), Dev(@"USB\VID_9&PID_9\2", configurationId: "NO_DRV_LOCAL")]);

        Assert.Equal(DeviceConnection.ExternalDevice, Call(retriever, "GetDeviceConnection", @"USB\VID_9&PID_9\1"));
        Assert.Equal(DeviceConnection.VirtualDevice, Call(retriever, "GetDeviceConnection", @"USB\VID_9&PID_9\2"));
    }

    [Fact]
    public async Task Collector_offers_peripheral_info_and_reads_the_device_list_through_setupapi_on_windows_only()
    {
        var collector = new PluginHost().Start(agent => new PeripheralInfoCollector(agent));

        var datatype = Assert.Single(collector.SupportedDatatypes);
        Assert.Equal(new PeripheralInfo().Metadata.DatatypeId, datatype);
        var error = await Assert.ThrowsAnyAsync<Exception>(() => collector.CollectAsync(datatype, ItemId.All, CancellationToken.None));
        Assert.Contains(nameof(DeviceManagement), error.StackTrace);
    }
}
