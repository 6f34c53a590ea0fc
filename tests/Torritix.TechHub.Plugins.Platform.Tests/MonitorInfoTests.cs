using System.Text;
using Torritix.TechHub.Datatypes;
using Torritix.TechHub.Sdk.Common.Identifiers;
using Torritix.TechHub.Sdk.Common.Utilities.Logging;
using Xunit;

namespace Torritix.TechHub.Plugins.Platform.Tests;

public class MonitorInfoTests
{
    private static byte[] Edid(byte input, bool withTexts)
    {
        var edid = new byte[128];
        byte[] header = [0x00, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0x00, 0x52, 0x58, 0x34, 0x12, 0x78, 0x56, 0x34, 0x12, 12, 33, 1, 4, input, 53, 30, 120, 0x2F];
        header.CopyTo(edid, 0);
        // Preferred timing: 1920x1080, 527 x 296 mm.
        byte[] timing = [0x02, 0x3A, 0x80, 0x18, 0x71, 0x38, 0x2D, 0x40, 0, 0, 0, 0, 0x0F, 0x28, 0x21];
        timing.CopyTo(edid, 54);
        if (withTexts)
        {
            Descriptor(edid, 72, 0xFC, "TRX P2424\n ");
            Descriptor(edid, 90, 0xFF, "CN0ABC123\n");
            Descriptor(edid, 108, 0x01, "\u0001\u0002");
        }

        return edid;
    }

    private static void Descriptor(byte[] edid, int offset, byte tag, string text)
    {
        edid[offset + 3] = tag;
        Encoding.ASCII.GetBytes(text).CopyTo(edid, offset + 5);
    }

    [Fact]
    public void Edid_of_a_digital_monitor_gives_identity_interface_features_and_size()
    {
        var edid = new EdidParser(Edid(0xA5, withTexts: true));

        Assert.Equal(("TRX", true, "TRX P2424", "CN0ABC123", true), (edid.ManufacturerId, edid.TorritixMonitor, edid.ModelName, edid.Serial, edid.HasServiceTag));
        Assert.Equal((12u, 2023u, "12/2023", new Version(1, 4)), (edid.ManufactureWeek, edid.ManufactureYear, edid.ManufacturedWeekYear, edid.EdidVersion));
        Assert.Equal((true, 5, 2, 1, 2.2f), (edid.IsDigital, edid.DviStandardSupportCode, edid.ColorBitDepthCode, edid.ColorEncodingFormatCode, edid.GammaValue));
        Assert.Equal((false, false, true, true, true, true), (edid.IsStandbyModeSupported, edid.IsSuspendModeSupported, edid.IsActiveOffSupported, edid.IsStandardSRgbColorSpace, edid.IsPreferredTimingModeIncludesNativeInformation, edid.IsDisplayContinuousFrequency));
        Assert.Equal(("1920x1080", 527, 296, 23.8), (edid.PreferredHorizontalVerticalPixels, edid.WidthInMillimeters, edid.HeightInMillimeters, edid.DiagonalInInches));
        Assert.Equal("0102" + new string('0', 22), edid.VendorData);
    }

    [Fact]
    public void Edid_of_an_analog_monitor_has_no_digital_codes_and_falls_back_to_the_header_serial()
    {
        var edid = new EdidParser(Edid(0x00, withTexts: false));

        Assert.Equal((false, null, null, "305419896", false), (edid.IsDigital, edid.DviStandardSupportCode, edid.ColorBitDepthCode, edid.Serial, edid.HasServiceTag));
        Assert.Throws<ArgumentException>(() => new EdidParser(new byte[128]));
    }

    private sealed class FakeVcp : IVcpWrapper
    {
        public Dictionary<byte, uint> Values { get; } = new();
        public List<global::PInvoke.Dxva2.PhysicalMonitor> Released { get; } = new();

        public bool GetVCPFeature(nint monitorHandle, byte vcpCode, nint vcpCodeType, out uint currentValue, out uint maxValue)
        {
            maxValue = 0;
            return Values.TryGetValue(vcpCode, out currentValue);
        }

        public int GetNumberOfPhysicalMonitors(nint monitorHandle) => (int)monitorHandle;
        public List<global::PInvoke.Dxva2.PhysicalMonitor> GetPhysicalMonitors(nint monitorHandle, uint monitorCount) =>
            Enumerable.Range(0, (int)monitorCount).Select(i => new global::PInvoke.Dxva2.PhysicalMonitor { hPhysicalMonitor = monitorHandle * 10 + i }).ToList();
        public bool ReleasePhysicalMonitors(List<global::PInvoke.Dxva2.PhysicalMonitor> physicalMonitors)
        {
            Released.AddRange(physicalMonitors);
            return true;
        }

        public bool EnumerateDisplayMonitors(nint deviceContextHandle, nint clipRect, global::PInvoke.User32.MonitorEnumProc enumDelegate, nint paramData) =>
            enumDelegate(1, 0, 0, 0) && enumDelegate(2, 0, 0, 0);
        public global::PInvoke.User32.Monitor GetMonitorInformation(nint monitorHandle) => new() { DeviceName = $@"\\.\DISPLAY{monitorHandle}" };

        // The second display has two physical monitors but only one monitor device.
        public bool EnumerateDisplayDevices(string deviceName, uint modeNum, ref global::PInvoke.User32.DisplayDevice displayDevice, uint flags)
        {
            if (deviceName.EndsWith('2') && modeNum > 0)
            {
                return false;
            }

            displayDevice.DeviceKey = $@"\Registry\Machine\System\CurrentControlSet\Control\Class\{{4d36e96e}}\{deviceName[^1]}{modeNum}";
            return true;
        }
    }

    [Fact]
    public void Vcp_helper_pairs_physical_monitors_with_display_devices_and_decodes_the_identity_codes()
    {
        var vcp = new FakeVcp();
        var helper = new VcpHelper(vcp, DtpLog.Create("test"));

        var monitors = helper.CreateDeviceIdToPhysicalMonitorDictionary();

        Assert.Equal(new nint[] { 10, 20 }, monitors.OrderBy(m => m.Key).Select(m => m.Value.hPhysicalMonitor));
        Assert.Equal(21, Assert.Single(vcp.Released).hPhysicalMonitor);
        Assert.Contains(monitors.Keys, k => k.EndsWith(@"\10"));

        vcp.Values[(byte)VcpCode.OemId] = 0x5258;
        vcp.Values[(byte)VcpCode.FirmwareVersion] = 0x0102;
        vcp.Values[(byte)VcpCode.ScalarIcId] = 0x0005;
        Assert.Equal(("TRX", "0005", "01.02"), (helper.GetSupplier(10), helper.GetDisplayController(10), helper.GetFirmwareVersion(10, "TRX", "0005", "TRX P2424")));
        vcp.Values.Clear();
        Assert.Equal((null, null), (helper.GetSupplier(10), helper.GetFirmwareVersion(10, null, null, null)));
    }

    [Fact]
    public async Task Collector_offers_monitor_info_and_reads_the_monitor_list_from_the_registry_on_windows_only()
    {
        var collector = new PluginHost().Start(agent => new MonitorInfoCollector(agent));

        var datatype = Assert.Single(collector.SupportedDatatypes);
        Assert.Equal(new MonitorInfo().Metadata.DatatypeId, datatype);
        var error = await Assert.ThrowsAnyAsync<Exception>(() => collector.CollectAsync(datatype, ItemId.All, CancellationToken.None));
        Assert.Contains(nameof(Sdk.Common.Utilities.Helpers.RegistryHelper), error.StackTrace);
    }
}
