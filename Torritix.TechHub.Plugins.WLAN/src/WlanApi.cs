using System.Runtime.InteropServices;

namespace Torritix.TechHub.Plugins.PInvoke
{
    /// <summary>The Native Wifi calls (wlanapi.dll) and structures that <see cref="WlanClient"/> uses.</summary>
    public static class WlanApi
    {
        public const uint ERROR_SUCCESS = 0;

        public enum WlanIntfOpcode
        {
            AutoConfEnabled = 1,
            BackgroundScanEnabled,
            MediaStreamingMode,
            RadioState,
        }

        public enum WlanInterfaceState
        {
            NotReady,
            Connected,
            AdHocNetworkFormed,
            Disconnecting,
            Disconnected,
            Associating,
            Discovering,
            Authenticating,
        }

        public enum Dot11RadioState
        {
            Unknown,
            On,
            Off,
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct WlanInterfaceInfoListHeader
        {
            public uint NumberOfItems;
            public uint Index;
        }

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        public struct WlanInterfaceInfo
        {
            public Guid InterfaceGuid;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
            public string InterfaceDescription;
            public WlanInterfaceState IsState;
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct WlanPhyRadioState
        {
            public int PhyIndex;
            public Dot11RadioState Dot11SoftwareRadioState;
            public Dot11RadioState Dot11HardwareRadioState;
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct WlanRadioState
        {
            public int NumberOfPhys;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)]
            public WlanPhyRadioState[] PhyRadioState;
        }

        [DllImport("wlanapi.dll")]
        public static extern uint WlanOpenHandle(uint clientVersion, IntPtr reserved, out uint negotiatedVersion, out IntPtr clientHandle);

        [DllImport("wlanapi.dll")]
        public static extern uint WlanCloseHandle(IntPtr clientHandle, IntPtr reserved);

        [DllImport("wlanapi.dll")]
        public static extern int WlanEnumInterfaces(IntPtr clientHandle, IntPtr reserved, out IntPtr interfaceList);

        [DllImport("wlanapi.dll")]
        public static extern int WlanQueryInterface(IntPtr clientHandle, ref Guid interfaceGuid, WlanIntfOpcode opCode, IntPtr reserved, out uint dataSize, ref IntPtr data, IntPtr opcodeValueType);

        [DllImport("wlanapi.dll")]
        public static extern void WlanFreeMemory(IntPtr memory);
    }
}
