using System.Runtime.InteropServices;
using System.Text;
using PInvoke;
using Torritix.TechHub.Plugins.SystemNotification.Events;
using Torritix.TechHub.Plugins.SystemNotification.Providers;
using Xunit;
using static PInvoke.RawInputStructures;

namespace Torritix.TechHub.EventPlugins.Tests;

public class RawInputUsageProviderTests
{
    /// <summary>
    /// Answers the raw-input calls as user32 would for made-up devices: the lParam of an input is its device handle.
    /// </summary>
    private sealed class FakeUser32 : IUser32Wrapper
    {
        public Dictionary<IntPtr, (RawInputDeviceType Type, ushort Page, ushort Usage, string Name)> Devices { get; } = new();

        public uint GetRawInputData(IntPtr hRawInput, uint command, IntPtr pData, ref uint pcbSize, uint cbSizeHeader)
        {
            pcbSize = (uint)Marshal.SizeOf<RAWINPUT>();
            if (pData == IntPtr.Zero) return 0;
            Marshal.StructureToPtr(new RAWINPUT { header = new RAWINPUTHEADER { hDevice = hRawInput } }, pData, false);
            return pcbSize;
        }

        public uint GetRawInputDeviceInfo(IntPtr hDevice, uint command, IntPtr pData, ref uint pcbSize)
        {
            var device = Devices[hDevice];
            if (command == RawInput.RIDI_DEVICENAME)
            {
                var name = Encoding.ASCII.GetBytes(device.Name + "\0");
                pcbSize = (uint)name.Length;
                if (pData != IntPtr.Zero) Marshal.Copy(name, 0, pData, name.Length);
                return pData == IntPtr.Zero ? 0 : pcbSize;
            }

            var info = new RID_DEVICE_INFO { cbSize = pcbSize, dwType = (uint)device.Type };
            info.union.hid.usUsagePage = device.Page;
            info.union.hid.usUsage = device.Usage;
            Marshal.StructureToPtr(info, pData, false);
            return pcbSize;
        }

        public void RegisterRawInputDevices(RAWINPUTDEVICE[] pRawInputDevices, uint uiNumDevices, uint cbSize)
        {
        }
    }

    [Fact]
    public void InputIsClassifiedByDeviceAndReportedPerMinute()
    {
        var user32 = new FakeUser32();
        user32.Devices[1] = (RawInputDeviceType.RIM_TYPEMOUSE, 0, 0, @"\\?\HID#Synaptics_Pointer");
        user32.Devices[2] = (RawInputDeviceType.RIM_TYPEHID, 0x0D, 0x04, @"\\?\HID#Panel");
        user32.Devices[3] = (RawInputDeviceType.RIM_TYPEKEYBOARD, 0, 0, @"\\?\ACPI#Keyboard");
        var manager = new RawInputUsageProvider.DeviceManager(user32);

        manager.HandleRawInput(1);
        manager.HandleRawInput(2);
        manager.HandleRawInput(3);
        var usage = manager.Report().TotalTimeOfUsingDevice.ToDictionary(u => u.Item1, u => u.Item2);

        Assert.Equal(TimeSpan.FromMinutes(1), usage[RawInputUsageEvent.DeviceType.Touchpad]);
        Assert.Equal(TimeSpan.FromMinutes(1), usage[RawInputUsageEvent.DeviceType.Touchscreen]);
        Assert.Equal(TimeSpan.FromMinutes(1), usage[RawInputUsageEvent.DeviceType.BuiltInKeyboard]);
        Assert.Equal(TimeSpan.Zero, usage[RawInputUsageEvent.DeviceType.Mouse]);
        Assert.All(manager.Report().TotalTimeOfUsingDevice, u => Assert.Equal(TimeSpan.Zero, u.Item2));
    }

    [Theory]
    [InlineData(RawInputDeviceType.RIM_TYPEKEYBOARD, 0, 0, @"\\?\HID#USB_Keyboard", RawInputUsageEvent.DeviceType.Unknown)]
    [InlineData(RawInputDeviceType.RIM_TYPEHID, 0x01, 0x02, @"\\?\HID#Bluetooth_Mouse", RawInputUsageEvent.DeviceType.Mouse)]
    [InlineData(RawInputDeviceType.RIM_TYPEHID, 0x0D, 0x05, @"\\?\HID#Precision", RawInputUsageEvent.DeviceType.Touchpad)]
    [InlineData(RawInputDeviceType.RIM_TYPEHID, 0x0C, 0x01, @"\\?\HID#Consumer", RawInputUsageEvent.DeviceType.Unknown)]
    public void ClassifierRules(RawInputDeviceType type, ushort page, ushort usage, string name, RawInputUsageEvent.DeviceType expected)
    {
        var user32 = new FakeUser32();
        user32.Devices[7] = (type, page, usage, name);

        Assert.Equal(expected, new RawInputUsageProvider.DeviceClassifier(user32).ClassifyDevice(7));
    }
}
