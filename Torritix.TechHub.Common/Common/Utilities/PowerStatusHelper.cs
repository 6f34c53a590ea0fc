using System.Runtime.InteropServices;
using Torritix.TechHub.Datatypes;

namespace Torritix.TechHub.Common.Utilities.Helpers;

/// <summary>Tells whether the machine runs on AC power or on its battery (kernel32's system power status).</summary>
public static class PowerStatusHelper
{
    [StructLayout(LayoutKind.Sequential)]
    private struct SystemPowerStatus
    {
        public byte ACLineStatus;
        public byte BatteryFlag;
        public byte BatteryLifePercent;
        public byte SystemStatusFlag;
        public int BatteryLifeTime;
        public int BatteryFullLifeTime;
    }

    [DllImport("kernel32.dll", SetLastError = true)]
    [return: MarshalAs(UnmanagedType.Bool)]
    private static extern bool GetSystemPowerStatus(out SystemPowerStatus status);

    public static PowerStatus GetCurrentPowerStatus() =>
        !GetSystemPowerStatus(out var status) ? PowerStatus.Unknown : status.ACLineStatus switch
        {
            0 => PowerStatus.Dc,
            1 => PowerStatus.Ac,
            _ => PowerStatus.Unknown,
        };
}
