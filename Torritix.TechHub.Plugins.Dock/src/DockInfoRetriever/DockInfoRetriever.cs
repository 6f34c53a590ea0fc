using System.Runtime.InteropServices;
using Microsoft.Win32.SafeHandles;
using Torritix.Client.Framework.Interfaces;
using Torritix.TechHub.Datatypes;
using Torritix.TechHub.Sdk.Common.Utilities.Logging;

namespace Torritix.TechHub.Plugins.DockInfoRetriever;

/// <summary>
/// Reads the docks that the dock retriever asks for.
/// </summary>
public interface IDockInfoRetriever
{
    /// <summary>
    /// The info of every dock connected now; null when the docks can't be read.
    /// </summary>
    List<IDockRetriever.DockInfoRaisedEventArgs> CollectDockInfoEvents();

    /// <summary>
    /// The device interface path of the first dock connected now; null when there is none.
    /// </summary>
    string GetDockDeviceInterfacePath();
}

/// <summary>
/// Finds the docks among the present HID device interfaces by their hardware id, and reads each one's product string
/// as its marketing name. Needs Windows (setupapi, hid).
/// </summary>
public class DockInfoRetriever(IAgent agent, IDtpLog log, CancellationToken cancellationToken = default) : IDockInfoRetriever
{
    /// <summary>
    /// The hardware id of the docks' HID interface, as it stands in the device interface path.
    /// </summary>
    private const string DockHardwareId = "HID#VID_413C&PID_B06E";

    private static readonly Guid GUID_DEVINTERFACE_HID = new("4D1E55B2-F16F-11CF-88CB-001111000030");

    public List<IDockRetriever.DockInfoRaisedEventArgs> CollectDockInfoEvents()
    {
        try
        {
            DateTimeOffset now = DateTimeOffset.UtcNow;
            return DockInterfacePaths().Select(path =>
            {
                var info = new DockInfo { DevicePath = path, MarketingName = ReadProductString(path) ?? string.Empty };
                return new IDockRetriever.DockInfoRaisedEventArgs(DockRetriever.ToDockInfoItemId(info.MarketingName), info, now);
            }).ToList();
        }
        catch (Exception ex)
        {
            log.Error($"{nameof(DockInfoRetriever)}.{nameof(CollectDockInfoEvents)}: reading the docks failed: {ex.Message}");
            return null;
        }
    }

    public string GetDockDeviceInterfacePath()
    {
        try
        {
            return DockInterfacePaths().FirstOrDefault();
        }
        catch (Exception ex)
        {
            log.Error($"{nameof(DockInfoRetriever)}.{nameof(GetDockDeviceInterfacePath)}: reading the docks failed: {ex.Message}");
            return null;
        }
    }

    private List<string> DockInterfacePaths()
    {
        var paths = new List<string>();
        Guid hid = GUID_DEVINTERFACE_HID;
        IntPtr set = SetupDiGetClassDevs(ref hid, null, IntPtr.Zero, DIGCF_PRESENT | DIGCF_DEVICEINTERFACE);
        if (set == new IntPtr(-1))
        {
            throw new InvalidOperationException($"SetupDiGetClassDevs failed, error {Marshal.GetLastPInvokeError()}");
        }

        try
        {
            var data = new SP_DEVICE_INTERFACE_DATA { cbSize = (uint)Marshal.SizeOf<SP_DEVICE_INTERFACE_DATA>() };
            for (uint index = 0; !cancellationToken.IsCancellationRequested && SetupDiEnumDeviceInterfaces(set, IntPtr.Zero, ref hid, index, ref data); index++)
            {
                SetupDiGetDeviceInterfaceDetail(set, ref data, IntPtr.Zero, 0, out uint size, IntPtr.Zero);
                IntPtr detail = Marshal.AllocHGlobal((int)size);
                try
                {
                    // SP_DEVICE_INTERFACE_DETAIL_DATA_W: its cbSize is that of the fixed part, the path follows it.
                    Marshal.WriteInt32(detail, IntPtr.Size == 8 ? 8 : 6);
                    if (SetupDiGetDeviceInterfaceDetail(set, ref data, detail, size, out _, IntPtr.Zero))
                    {
                        string path = Marshal.PtrToStringUni(detail + 4);
                        if (path != null && path.Contains(DockHardwareId, StringComparison.OrdinalIgnoreCase))
                        {
                            paths.Add(path);
                        }
                    }
                }
                finally
                {
                    Marshal.FreeHGlobal(detail);
                }
            }
        }
        finally
        {
            SetupDiDestroyDeviceInfoList(set);
        }

        return paths;
    }

    private string ReadProductString(string path)
    {
        using SafeFileHandle device = CreateFile(path, 0, FILE_SHARE_READ | FILE_SHARE_WRITE, IntPtr.Zero, OPEN_EXISTING, 0, IntPtr.Zero);
        if (device.IsInvalid)
        {
            log.Debug($"{nameof(DockInfoRetriever)}: {path} can't be opened, error {Marshal.GetLastPInvokeError()}");
            return null;
        }

        var buffer = new byte[256];
        return HidD_GetProductString(device, buffer, (uint)buffer.Length)
            ? System.Text.Encoding.Unicode.GetString(buffer).TrimEnd('\0')
            : null;
    }

    private const uint DIGCF_PRESENT = 0x2;
    private const uint DIGCF_DEVICEINTERFACE = 0x10;
    private const uint FILE_SHARE_READ = 0x1;
    private const uint FILE_SHARE_WRITE = 0x2;
    private const uint OPEN_EXISTING = 3;

    [StructLayout(LayoutKind.Sequential)]
    private struct SP_DEVICE_INTERFACE_DATA
    {
        public uint cbSize;
        public Guid InterfaceClassGuid;
        public uint Flags;
        public IntPtr Reserved;
    }

    [DllImport("setupapi.dll", CharSet = CharSet.Unicode, SetLastError = true)]
    private static extern IntPtr SetupDiGetClassDevs(ref Guid classGuid, string enumerator, IntPtr parent, uint flags);

    [DllImport("setupapi.dll", SetLastError = true)]
    private static extern bool SetupDiEnumDeviceInterfaces(IntPtr set, IntPtr deviceInfo, ref Guid classGuid, uint index, ref SP_DEVICE_INTERFACE_DATA data);

    [DllImport("setupapi.dll", CharSet = CharSet.Unicode, SetLastError = true)]
    private static extern bool SetupDiGetDeviceInterfaceDetail(IntPtr set, ref SP_DEVICE_INTERFACE_DATA data, IntPtr detail, uint detailSize, out uint requiredSize, IntPtr deviceInfo);

    [DllImport("setupapi.dll")]
    private static extern bool SetupDiDestroyDeviceInfoList(IntPtr set);

    [DllImport("kernel32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
    private static extern SafeFileHandle CreateFile(string name, uint access, uint share, IntPtr security, uint creation, uint flags, IntPtr template);

    [DllImport("hid.dll")]
    private static extern bool HidD_GetProductString(SafeFileHandle device, byte[] buffer, uint length);
}
