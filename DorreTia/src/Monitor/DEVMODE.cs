using System.Runtime.InteropServices;

namespace DorreTia.Monitor
{
    /// <summary>
    /// The Win32 display DEVMODE (EnumDisplaySettings, ChangeDisplaySettingsEx).
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
    public struct DEVMODE
    {
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)] public string dmDeviceName;
        public short dmSpecVersion;
        public short dmDriverVersion;
        public short dmSize;
        public short dmDriverExtra;
        public int dmFields;
        public int dmPositionX;
        public int dmPositionY;
        public int dmDisplayOrientation;
        public int dmDisplayFixedOutput;
        public short dmColor;
        public short dmDuplex;
        public short dmYResolution;
        public short dmTTOption;
        public short dmCollate;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)] public string dmFormName;
        public short dmLogPixels;
        public int dmBitsPerPel;
        public int dmPelsWidth;
        public int dmPelsHeight;
        public int dmDisplayFlags;
        public int dmDisplayFrequency;
        public int dmICMMethod;
        public int dmICMIntent;
        public int dmMediaType;
        public int dmDitherType;
        public int dmReserved1;
        public int dmReserved2;
        public int dmPanningWidth;
        public int dmPanningHeight;
    }
}

namespace DorreTia.Monitor
{
    /// <summary>
    /// DEVMODE.dmFields flags.
    /// </summary>
    public static class DM
    {
        public const int BitsPerPixel = 0x40000;
        public const int PelsWidth = 0x80000;
        public const int PelsHeight = 0x100000;
        public const int DisplayFlags = 0x200000;
        public const int DisplayFrequency = 0x400000;
    }

    /// <summary>
    /// DEVMODE.dmDisplayFlags flags.
    /// </summary>
    public static class DmDisplayFlags
    {
        public const int DM_GRAYSCALE = 0x1;
        public const int DM_INTERLACED = 0x2;
    }
}
