using System.Runtime.InteropServices;
using Torritix.TechHub.Sdk.Common.Utilities.Logging;

namespace Torritix.TechHub.Common.Utilities.Helpers;

public interface IModernStandbyStateHelper
{
    bool GetCurrentModernStandbySupportStatus(IDtpLog log);
}

internal static class AcpiWin32API
{
    [DllImport("kernel32.dll", SetLastError = true)]
    internal static extern uint GetSystemFirmwareTable(uint firmwareTableProviderSignature, uint firmwareTableId,
        IntPtr firmwareTableBuffer, uint bufferSize);
}

/// <summary>
/// The start of the ACPI Fixed ACPI Description Table, up to its flags.
/// </summary>
[StructLayout(LayoutKind.Sequential, Pack = 1)]
internal struct AcpiTableFADT
{
    public uint Signature;
    public uint Length;
    public byte Revision;
    public byte Checksum;
    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 6)] public byte[] OemId;
    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)] public byte[] OemTableId;
    public uint OemRevision;
    public uint CreatorId;
    public uint CreatorRevision;
    public uint FirmwareCtrl;
    public uint Dsdt;
    public byte Reserved;
    public byte PreferredPmProfile;
    public ushort SciInterrupt;
    public uint SmiCommandPort;
    public byte AcpiEnable;
    public byte AcpiDisable;
    public byte S4BiosRequest;
    public byte PStateControl;
    public uint Pm1aEventBlock;
    public uint Pm1bEventBlock;
    public uint Pm1aControlBlock;
    public uint Pm1bControlBlock;
    public uint Pm2ControlBlock;
    public uint PmTimerBlock;
    public uint Gpe0Block;
    public uint Gpe1Block;
    public byte Pm1EventLength;
    public byte Pm1ControlLength;
    public byte Pm2ControlLength;
    public byte PmTimerLength;
    public byte Gpe0BlockLength;
    public byte Gpe1BlockLength;
    public byte Gpe1Base;
    public byte CStateControl;
    public ushort WorstC2Latency;
    public ushort WorstC3Latency;
    public ushort FlushSize;
    public ushort FlushStride;
    public byte DutyOffset;
    public byte DutyWidth;
    public byte DayAlarm;
    public byte MonthAlarm;
    public byte Century;
    public ushort BootArchitectureFlags;
    public byte Reserved2;
    public uint Flags;
}
