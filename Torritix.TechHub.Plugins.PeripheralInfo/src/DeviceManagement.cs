using System.Runtime.InteropServices;

namespace Torritix.TechHub.Plugins;

/// <summary>
/// Reads the present devices of the machine and their properties through SetupAPI (Windows only).
/// </summary>
public static class DeviceManagement
{
    internal static readonly Guid KeyboardClass = new("4d36e96b-e325-11ce-bfc1-08002be10318");
    internal static readonly Guid MouseClass = new("4d36e96f-e325-11ce-bfc1-08002be10318");
    internal static readonly Guid PrinterClass = new("4d36e979-e325-11ce-bfc1-08002be10318");
    internal static readonly Guid CameraClass = new("ca3e7ab9-b4c3-4ae6-8251-579ef933890f");
    internal static readonly Guid ImageClass = new("6bdd1fc6-810f-11d0-bec7-08002be2092f");
    internal static readonly Guid AudioEndpointClass = new("c166523c-fe0c-4a94-a586-f1a80cfbbf3e");
    internal static readonly Guid BluetoothClass = new("e0cbf06c-cd8b-4647-bb8a-263b43f0f974");

    private static readonly Guid DeviceKeys = new("a45c254e-df1c-4efd-8020-67d146a850e0");

    /// <summary>The property keys read from each device, under the names the devices carry them by.</summary>
    private static readonly (string Name, DevPropKey Key)[] PropertyKeys =
    [
        ("DevicePropKeyName", new(new Guid("b725f130-47ef-101a-a5f1-02608c9eebac"), 10)),
        ("DevicePropKeyDeviceDeviceDesc", new(DeviceKeys, 2)),
        ("DevicePropKeyDeviceHardwareIds", new(DeviceKeys, 3)),
        ("DevicePropKeyDeviceService", new(DeviceKeys, 6)),
        ("DevicePropKeyDeviceClass", new(DeviceKeys, 9)),
        ("DevicePropKeyDeviceClassGuid", new(DeviceKeys, 10)),
        ("DevicePropKeyDeviceManufacturer", new(DeviceKeys, 13)),
        ("DevicePropKeyDeviceEnumeratorName", new(DeviceKeys, 24)),
        ("DevicePropKeyDeviceInstanceId", new(new Guid("78c34fc8-104a-4aca-9ea4-524d52996e57"), 256)),
        ("DevicePropKeyDeviceParent", new(new Guid("4340a6c5-93fa-4706-972c-7b648008a5a7"), 8)),
        ("DevicePropKeyDeviceInLocalMachineContainer", new(new Guid("8c7ed206-3f8a-4827-b3ab-ae9e1faefc6c"), 4)),
        ("DevicePropKeyDeviceConfigurationId", new(new Guid("540b947e-8b40-45bc-a8a2-6a0b894cbda2"), 7)),
    ];

    /// <summary>
    /// The present devices of every setup class, of one enumerator ("USB", "BTHENUM", ...) or, for an empty one, of all.
    /// </summary>
    public static List<Device> GetDevices(string enumerator)
    {
        IntPtr set = SetupDiGetClassDevs(IntPtr.Zero, string.IsNullOrEmpty(enumerator) ? null : enumerator, IntPtr.Zero,
            SetupDiGetClassDevsFlags.Present | SetupDiGetClassDevsFlags.AllClasses);
        if (set == new IntPtr(-1))
        {
            throw new InvalidOperationException($"SetupDiGetClassDevs failed, error {Marshal.GetLastPInvokeError()}");
        }

        try
        {
            var devices = new List<Device>();
            var data = new SpDevInfoData { Size = (uint)Marshal.SizeOf<SpDevInfoData>() };
            for (uint index = 0; SetupDiEnumDeviceInfo(set, index, ref data); index++)
            {
                var device = new Device();
                foreach ((string name, DevPropKey key) in PropertyKeys)
                {
                    object value = ReadProperty(set, ref data, key);
                    if (value != null)
                    {
                        device.AvailableProperties[name] = value;
                    }
                }

                devices.Add(device);
            }

            return devices;
        }
        finally
        {
            SetupDiDestroyDeviceInfoList(set);
        }
    }

    private static object ReadProperty(IntPtr set, ref SpDevInfoData data, DevPropKey key)
    {
        SetupDiGetDeviceProperty(set, ref data, ref key, out _, null, 0, out uint size, 0);
        if (size == 0)
        {
            return null;
        }

        var buffer = new byte[size];
        if (!SetupDiGetDeviceProperty(set, ref data, ref key, out uint type, buffer, size, out _, 0))
        {
            return null;
        }

        return type switch
        {
            DevPropTypeString => System.Text.Encoding.Unicode.GetString(buffer).TrimEnd('\0'),
            DevPropTypeStringList => System.Text.Encoding.Unicode.GetString(buffer).Split('\0', StringSplitOptions.RemoveEmptyEntries),
            DevPropTypeBoolean => buffer[0] != 0,
            DevPropTypeGuid => new Guid(buffer),
            DevPropTypeUInt32 => BitConverter.ToUInt32(buffer),
            _ => null
        };
    }

    private const uint DevPropTypeUInt32 = 0x07;
    private const uint DevPropTypeGuid = 0x0D;
    private const uint DevPropTypeBoolean = 0x11;
    private const uint DevPropTypeString = 0x12;
    private const uint DevPropTypeStringList = 0x2012;

    [StructLayout(LayoutKind.Sequential)]
    private struct SpDevInfoData
    {
        public uint Size;
        public Guid ClassGuid;
        public uint DevInst;
        public IntPtr Reserved;
    }

    [StructLayout(LayoutKind.Sequential)]
    private struct DevPropKey(Guid formatId, uint propertyId)
    {
        public Guid FormatId = formatId;
        public uint PropertyId = propertyId;
    }

    [DllImport("setupapi.dll", CharSet = CharSet.Unicode, SetLastError = true)]
    private static extern IntPtr SetupDiGetClassDevs(IntPtr classGuid, string enumerator, IntPtr parent, SetupDiGetClassDevsFlags flags);

    [DllImport("setupapi.dll", SetLastError = true)]
    private static extern bool SetupDiEnumDeviceInfo(IntPtr set, uint index, ref SpDevInfoData data);

    [DllImport("setupapi.dll", EntryPoint = "SetupDiGetDevicePropertyW", SetLastError = true)]
    private static extern bool SetupDiGetDeviceProperty(IntPtr set, ref SpDevInfoData data, ref DevPropKey key, out uint type, byte[] buffer, uint size, out uint requiredSize, uint flags);

    [DllImport("setupapi.dll")]
    private static extern bool SetupDiDestroyDeviceInfoList(IntPtr set);
}
