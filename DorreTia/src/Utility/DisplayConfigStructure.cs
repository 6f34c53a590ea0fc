using System.Runtime.InteropServices;

namespace DorreTia.Utility
{
    /// <summary>
    /// The Win32 display-configuration types (QueryDisplayConfig, SetDisplayConfig).
    /// </summary>
    public static partial class DisplayConfigStructure
    {
        public const int ENUM_CURRENT_SETTINGS = -1;

        public enum StatusCode : uint
        {
            Success = 0, ERROR_SUCCESS = 0,
            InvalidParameter = 87,
            NotSupported = 50,
            AccessDenied = 5,
            GenFailure = 31,
            BadConfiguration = 1610,
            InSufficientBuffer = 122,
        }

        [Flags]
        public enum QueryDisplayFlags : uint
        {
            Zero = 0,
            AllPaths = 1,
            OnlyActivePaths = 2, QDC_ONLY_ACTIVE_PATHS = 2,
            DatabaseCurrent = 4, QDC_DATABASE_CURRENT = 4,
            QDC_INCLUDE_HMD = 0x20,
        }

        [Flags]
        public enum SdcFlags : uint
        {
            Zero = 0,
            TopologyInternal = 1, TopologyClone = 2, TopologyExtend = 4, TopologyExternal = 8,
            UseSuppliedDisplayConfig = 0x20,
            Validate = 0x40,
            Apply = 0x80,
            SaveToDatabase = 0x200,
            AllowChanges = 0x400,
        }

        [Flags]
        public enum ChangeDisplaySettings : uint
        {
            NEED_RESTART = 0x2,
            WILL_NEED_RESTART = 0x4,
        }

        public enum DisplayConfigTopologyId : uint
        {
            Zero = 0,
            DISPLAYCONFIG_TOPOLOGY_INTERNAL = 1,
            DISPLAYCONFIG_TOPOLOGY_CLONE = 2,
            DISPLAYCONFIG_TOPOLOGY_EXTEND = 4,
            DISPLAYCONFIG_TOPOLOGY_EXTERNAL = 8,
        }

        public enum DisplayConfigRotation : uint
        {
            Zero = 0,
            Identity = 1,
            Rotate90 = 2, VERTICAL = 2,
            Rotate180 = 3,
            Rotate270 = 4, VERTICAL_180 = 4,
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct LUID
        {
            public uint LowPart;
            public int HighPart;
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct DisplayConfigRational
        {
            public uint numerator;
            public uint denominator;
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct DisplayConfigPathSourceInfo
        {
            public LUID adapterId;
            public uint id;
            public uint modeInfoIdx;
            public uint statusFlags;
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct DisplayConfigPathTargetInfo
        {
            public LUID adapterId;
            public uint id;
            public uint modeInfoIdx;
            public uint outputTechnology;
            public DisplayConfigRotation rotation;
            public uint scaling;
            public DisplayConfigRational refreshRate;
            public uint scanLineOrdering;
            public bool targetAvailable;
            public uint statusFlags;
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct DisplayConfigPathInfo
        {
            public DisplayConfigPathSourceInfo sourceInfo;
            public DisplayConfigPathTargetInfo targetInfo;
            public uint flags;
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct DisplayConfig2DRegion
        {
            public uint cx;
            public uint cy;
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct DisplayConfigVideoSignalInfo
        {
            public ulong pixelRate;
            public DisplayConfigRational hSyncFreq;
            public DisplayConfigRational vSyncFreq;
            public DisplayConfig2DRegion activeSize;
            public DisplayConfig2DRegion totalSize;
            public uint videoStandard;
            public uint scanLineOrdering;
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct DisplayConfigTargetMode
        {
            public DisplayConfigVideoSignalInfo targetVideoSignalInfo;
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct PointL
        {
            public int x;
            public int y;
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct DisplayConfigSourceMode
        {
            public uint width;
            public uint height;
            public uint pixelFormat;
            public PointL position;
        }

        [StructLayout(LayoutKind.Explicit)]
        public struct DisplayConfigModeInfoUnion
        {
            [FieldOffset(0)] public DisplayConfigTargetMode targetMode;
            [FieldOffset(0)] public DisplayConfigSourceMode sourceMode;
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct DisplayConfigModeInfo
        {
            public uint infoType;
            public uint id;
            public LUID adapterId;
            public DisplayConfigModeInfoUnion modeInfo;
        }
    }
}
