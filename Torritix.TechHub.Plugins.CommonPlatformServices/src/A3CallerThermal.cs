/*
 * Wraps one indexed thermal sensor around an IA3Caller. Each method fills a fresh Regs with _A3Al
 * in AL, a ThermalRequest code in AH and sub-arguments in BL and BH, then calls ExecSmi and
 * decodes the registers it gets back. The two reading methods log failures and return null, while
 * the zone control method throws.
 */
using System;
using System.Runtime.Versioning;
using Torritix.TechHub.Plugins.CommonPlatformServices.Interfaces;
using Torritix.TechHub.Plugins.CommonPlatformServices.Utilities;
using Torritix.TechHub.Sdk.Common.Utilities.Logging;
using Torritix.TechHub.Sdk.Exceptions;

namespace Torritix.TechHub.Plugins.CommonPlatformServices;

[SupportedOSPlatform("windows")]
public class A3CallerThermal : IThermal
{
    /// <summary>
    /// These values go in AH to pick the operation. ZoneTemperature is shared by the zone read and
    /// the zone start/stop calls, which then differ by the ZoneRequest placed in BL.
    /// </summary>
    private enum ThermalRequest
    {
        CurrentTemperature = 0x10,
        ZoneTemperature = 0x12,
    }

    private enum ZoneRequest
    {
        Clear = 0x00,
        StartStopTrending = 0x01,
        Read = 0x02,
    }

    private readonly IA3Caller _caller;
    private readonly byte _A3Al = 0xa3;
    private readonly IDtpLog? _log;

    public int Index { get; }
    public ThermalType Type { get; }
    public string Name { get; }

    public A3CallerThermal(int index, ThermalType type, string name, IA3Caller caller, IDtpLog? log)
    {
        Index = index;
        Type = type;
        Name = name;
        _caller = caller;
        _log = log;
    }

    /// <summary>
    /// Index is cast to byte, so only its low 8 bits reach BL. An AX of 0xFFFF after the call is
    /// taken as an invalid sensor, and any exception is logged and also yields null.
    /// </summary>
    public TemperatureInfo? GetCurrentTemperatureReading()
    {
        Regs regs = new();

        regs.H.Al = _A3Al;
        regs.H.Ah = (byte)ThermalRequest.CurrentTemperature;
        regs.H.Bl = (byte)Index;

        try
        {
            _caller.ExecSmi(ref regs);

            if (regs.W.Ax == ushort.MaxValue)
            {
                _log?.Debug($"{nameof(GetCurrentTemperatureReading)},Index-{Index}: Invalid sensor index");
                return null;
            }

            // Each returned byte is reinterpreted as signed, so 0xF6 becomes -10 and readings
            // below zero are kept.
            return new((sbyte)regs.H.Al, (sbyte)regs.H.Bl, (sbyte)regs.H.Bh);
        }
        catch(Exception e)
        {
            _log?.Debug($"{nameof(GetCurrentTemperatureReading)},Index-{Index}: Unexpected exception is thrown: {e}");
        }

        return null;
    }

    public int? ReadTemperatureZone()
    {
        Regs regs = new();

        regs.H.Al = _A3Al;
        regs.H.Ah = (byte)ThermalRequest.ZoneTemperature;
        regs.H.Bl = (byte)ZoneRequest.Read;
        regs.H.Bh = (byte)Index;

        try
        {
            _caller.ExecSmi(ref regs);

            if(regs.W.Ax == ushort.MaxValue)
            {
                _log?.Debug($"{nameof(ReadTemperatureZone)},Index-{Index}: Invalid sensor index");
                return null;
            }
            // Only the low byte of AX is kept, read as signed; for example, AX 0x00FE gives -2.
            return (sbyte)regs.W.Ax;
        }
        catch (Exception e)
        {
            _log?.Debug($"{nameof(ReadTemperatureZone)},Index-{Index}: Unexpected exception is thrown: {e}");
        }

        return null;
    }

    /// <summary>
    /// Unlike the readers, this lets ExecSmi exceptions propagate and throws DtpException when
    /// IsCommandSuccess rejects AX. For Stop, BH stays 0. Any other command goes in BH as its byte
    /// value, with StartStopTrending in BL.
    /// </summary>
    public void ControlTemperatureZoneReadings(ZoneCommand command)
    {
        Regs regs = new();

        regs.H.Al = _A3Al;
        regs.H.Ah = (byte)ThermalRequest.ZoneTemperature;
        regs.H.Bl = (byte)ZoneRequest.Clear; // Stop zone temp polling

        if(command != ZoneCommand.Stop)
        {
            regs.H.Bl = (byte)ZoneRequest.StartStopTrending;
            regs.H.Bh = (byte)command;
        }

        _caller.ExecSmi(ref regs);

        if (!_caller.IsCommandSuccess(regs.W.Ax))
        {
            throw new DtpException($"A3 error occurred (AX is 0x{regs.W.Ax:X})");
        }
    }
}
