using Torritix.TechHub.Datatypes;
using Torritix.TechHub.Sdk.Common.Utilities.Logging;

namespace Torritix.TechHub.Plugins;

/// <summary>The present audio inputs and outputs: the devices of the audio endpoint class.</summary>
public class AudioInputOutputRetriever(IDtpLog log)
{
    public List<AudioInputOutputDataEx> GetAllAudioInputOutputData() =>
        log.Counted(nameof(GetAllAudioInputOutputData), GetAudioInputOutputData(DeviceManagement.GetDevices("")));

    internal static List<AudioInputOutputDataEx> GetAudioInputOutputData(IEnumerable<Device> devices) =>
        devices.Where(d => d.IsOfClass(DeviceManagement.AudioEndpointClass))
            .Select(d => new AudioInputOutputDataEx { Data = new AudioInputOutputData { DeviceInstanceId = d.InstanceId(), Name = d.Name(), Manufacturer = d.Manufacturer() } })
            .ToList();
}

public class AudioInputOutputDataEx
{
    public AudioInputOutputData Data { get; init; }
}

/// <summary>The present cameras: the devices of the camera class and of the older imaging class.</summary>
public class CameraRetriever(IDtpLog log)
{
    public List<CameraDataEx> GetAllCameraData() => log.Counted(nameof(GetAllCameraData), GetCameraData(DeviceManagement.GetDevices("")));

    internal static List<CameraDataEx> GetCameraData(IEnumerable<Device> devices) =>
        devices.Where(d => d.IsOfClass(DeviceManagement.CameraClass, DeviceManagement.ImageClass))
            .Select(d => new CameraDataEx { Data = new CameraData { DeviceInstanceId = d.InstanceId(), Name = d.Name(), Manufacturer = d.Manufacturer() } })
            .ToList();
}

public class CameraDataEx
{
    public CameraData Data { get; init; }
}

/// <summary>The present printers.</summary>
public class PrinterRetriever(IDtpLog log)
{
    public List<PrinterDataEx> GetAllPrinterData() => log.Counted(nameof(GetAllPrinterData), GetPrinterData(DeviceManagement.GetDevices("")));

    internal static List<PrinterDataEx> GetPrinterData(IEnumerable<Device> devices) =>
        devices.Where(d => d.IsOfClass(DeviceManagement.PrinterClass))
            .Select(d => new PrinterDataEx { Data = new PrinterData { DeviceInstanceId = d.InstanceId(), Name = d.Name(), Manufacturer = d.Manufacturer() } })
            .ToList();
}

public class PrinterDataEx
{
    public PrinterData Data { get; init; }
}

/// <summary>The present keyboards; one in the machine's own container is the integrated one.</summary>
public class KeyboardRetriever(IDtpLog log)
{
    public List<KeyboardDataEx> GetAllKeyboardData() => log.Counted(nameof(GetAllKeyboardData), GetKeyboardData(DeviceManagement.GetDevices("")));

    internal static List<KeyboardDataEx> GetKeyboardData(IEnumerable<Device> devices) =>
        devices.Where(d => d.IsOfClass(DeviceManagement.KeyboardClass))
            .Select(d => new KeyboardDataEx
            {
                Data = new KeyboardData
                {
                    Name = d.Name(),
                    IsPresent = true,
                    DeviceID = d.InstanceId(),
                    Description = d.GetString("DevicePropKeyDeviceDeviceDesc"),
                    Enumerator = d.GetString("DevicePropKeyDeviceEnumeratorName"),
                    Manufacturer = d.Manufacturer(),
                    Service = d.GetString("DevicePropKeyDeviceService"),
                    PnPClass = d.GetString("DevicePropKeyDeviceClass"),
                    HardwareIds = { d.AvailableProperties.GetValueOrDefault("DevicePropKeyDeviceHardwareIds") as string[] ?? [] },
                    IsIntegrated = d.AvailableProperties.GetValueOrDefault("DevicePropKeyDeviceInLocalMachineContainer") as bool? ?? false
                }
            })
            .ToList();
}

public class KeyboardDataEx
{
    public KeyboardData Data { get; init; }
}

/// <summary>The present mice and other pointing devices.</summary>
public class MouseRetriever(IDtpLog log)
{
    public List<MouseDataEx> GetAllMouseData() => log.Counted(nameof(GetAllMouseData), GetMouseData(DeviceManagement.GetDevices("")));

    internal static List<MouseDataEx> GetMouseData(IEnumerable<Device> devices) =>
        devices.Where(d => d.IsOfClass(DeviceManagement.MouseClass))
            .Select(d => new MouseDataEx { Data = new MouseData { DeviceID = d.InstanceId() } })
            .ToList();
}

public class MouseDataEx
{
    public MouseData Data { get; init; }
}

/// <summary>
/// The Bluetooth devices connected to the machine: the device nodes that the Bluetooth enumerators (classic and low
/// energy) hold, not the nodes of the services each device offers. Their address stands in their instance id after "DEV_".
/// </summary>
public class ConnectedBluetoothRetriever(IDtpLog log)
{
    public List<ConnectedBluetoothStaticDataEx> GetAllConnectedBluetoothData() =>
        log.Counted(nameof(GetAllConnectedBluetoothData), GetConnectedBluetoothData(DeviceManagement.GetDevices("BTHENUM").Concat(DeviceManagement.GetDevices("BTHLE"))));

    internal static List<ConnectedBluetoothStaticDataEx> GetConnectedBluetoothData(IEnumerable<Device> devices) =>
        devices.Where(d => d.IsOfClass(DeviceManagement.BluetoothClass))
            .Select(d => (Device: d, Id: d.InstanceId()))
            .Where(d => d.Id.Split('\\').ElementAtOrDefault(1)?.StartsWith("DEV_", StringComparison.OrdinalIgnoreCase) == true)
            .Select(d => new ConnectedBluetoothStaticDataEx
            {
                Data = new ConnectedBluetoothStaticData
                {
                    ConnectedBluetoothInfo = new ConnectedBluetoothInfo { DeviceInstanceId = d.Id, Name = d.Device.Name(), MacAddress = d.Id.Split('\\')[1][4..] }
                }
            })
            .ToList();
}

public class ConnectedBluetoothStaticDataEx
{
    public ConnectedBluetoothStaticData Data { get; init; }
}

/// <summary>
/// The USB device tree: each device that the USB enumerator holds, under the device it hangs from; the devices whose
/// parent is not a USB device (the root hubs) are the roots.
/// </summary>
public class UsbRetriever(IDtpLog log)
{
    public List<UsbDataEx> GetAllUSBData() => log.Counted(nameof(GetAllUSBData), GetUsbData(DeviceManagement.GetDevices("USB")));

    internal static List<UsbDataEx> GetUsbData(IEnumerable<Device> devices)
    {
        List<Device> usbDevices = devices.Where(d => d.InstanceId() != "").ToList();
        var ids = usbDevices.Select(d => d.InstanceId()).ToHashSet(StringComparer.OrdinalIgnoreCase);
        ILookup<string, Device> children = usbDevices.ToLookup(d => d.GetString("DevicePropKeyDeviceParent") ?? "", StringComparer.OrdinalIgnoreCase);

        UsbData Build(Device device) => new()
        {
            DeviceInstanceId = device.InstanceId(),
            Name = device.Name(),
            Manufacturer = device.Manufacturer(),
            UsbPorts = { children[device.InstanceId()].Select(Build) }
        };

        return usbDevices.Where(d => !ids.Contains(d.GetString("DevicePropKeyDeviceParent") ?? ""))
            .Select(d => new UsbDataEx { Data = Build(d) })
            .ToList();
    }
}

public class UsbDataEx
{
    public UsbData Data { get; init; }
}

internal static class DeviceRetrieverExtensions
{
    internal static string InstanceId(this Device device) => device.GetString("DevicePropKeyDeviceInstanceId") ?? "";

    internal static string Name(this Device device) => device.GetString("DevicePropKeyName") ?? "";

    internal static string Manufacturer(this Device device) => device.GetString("DevicePropKeyDeviceManufacturer") ?? "";

    /// <summary>Logs how many devices a retriever found and hands them on.</summary>
    internal static List<T> Counted<T>(this IDtpLog log, string retriever, List<T> found)
    {
        log.Info($"{retriever}: {found.Count} found.");
        return found;
    }
}
