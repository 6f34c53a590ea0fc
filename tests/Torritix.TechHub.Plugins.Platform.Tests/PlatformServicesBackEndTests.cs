using Torritix.TechHub.Plugins.CommonPlatformServices;
using Torritix.TechHub.Plugins.CommonPlatformServices.Exceptions;
using Torritix.TechHub.Plugins.CommonPlatformServices.Interfaces;
using Torritix.TechHub.Plugins.CommonPlatformServices.Utilities;
using Torritix.TechHub.Sdk.Common.Utilities.Logging;
using Torritix.TechHub.Sdk.Exceptions;
using Xunit;

namespace Torritix.TechHub.Plugins.Platform.Tests;

public class PlatformServicesBackEndTests
{
    private sealed class FakeA3Caller(Action<Regs> answer) : IA3Caller
    {
        public List<Regs> Sent { get; } = new();
        public void ExecSmi(ref Regs regs) { Sent.Add(regs); answer(regs); regs = Answer; }
        public void SendA3WithRetBuff(ref Regs regs, uint bufferSize) => ExecSmi(ref regs);
        public bool IsCommandSuccess(ushort ax) => ax == 0;
        public Regs Answer;
    }

    private sealed class FakeMmio(Func<byte[], byte[]> answer) : IMmioCaller
    {
        public byte[] SendRequest(byte[] request) => answer(request);
    }

    private sealed class Methods(object ecMmio) : IDataRetrieverMethodsSet
    {
        public object EcRamAccessor => null;
        public object OsApiCaller => null;
        public object EcMmioCaller => ecMmio;
    }

    private sealed class FakeCpuMmio(Dictionary<int, long> registers) : ICpuMmioCaller
    {
        public uint ReadCpuMmio32(int offset) => (uint)registers[offset];
        public long ReadCpuMmio64(int offset) => registers.GetValueOrDefault(offset);
    }

    private static readonly IDtpLog Log = DtpLog.Create("test");

    [Fact]
    public void A3_thermal_reading_is_signed_and_an_unknown_sensor_gives_none()
    {
        var caller = new FakeA3Caller(_ => { });
        caller.Answer.H.Al = 0xF6; caller.Answer.H.Bl = 20; caller.Answer.H.Bh = 90;
        var thermal = new A3CallerThermal(3, ThermalType.Cpu, "CPU", caller, Log);

        Assert.Equal(new TemperatureInfo(-10, 20, 90), thermal.GetCurrentTemperatureReading());
        Assert.Equal((0xA3, 0x10, 3), (caller.Sent[0].H.Al, caller.Sent[0].H.Ah, caller.Sent[0].H.Bl));

        caller.Answer = default;
        caller.Answer.W.Ax = 0xFFFF;
        Assert.Null(thermal.GetCurrentTemperatureReading());
        Assert.Throws<DtpException>(() => thermal.ControlTemperatureZoneReadings(ZoneCommand.Start));
        Assert.Equal((0x01, (byte)ZoneCommand.Start), (caller.Sent[^1].H.Bl, caller.Sent[^1].H.Bh));
    }

    [Fact]
    public void Cpu_mmio_power_limits_are_decoded_and_a_missing_tdp_level_is_not_supported()
    {
        // PL1 = 0x78 enabled, PL2 = 0x1F4 enabled, locked.
        long pl = unchecked((long)((1UL << 63) | (1UL << 47) | (0x1F4UL << 32) | (1UL << 15) | 0x78UL));
        var tapp = new CpuMmioTapp(new FakeCpuMmio(new() { [22944] = pl, [22908] = 0x1234_5642 }));

        var limit = tapp.PackagePowerLimit;
        Assert.Equal((0x78u, true, 0x1F4u, true, true), (limit.PowerLimit1, limit.PowerLimit1Enabled, limit.PowerLimit2, limit.PowerLimit2Enabled, limit.Locked));
        Assert.Equal(0x42u, tapp.PrimaryPlane0Temperature);
        Assert.Throws<NotSupportedException>(() => tapp.ConfigurableTDPLevel1);
    }

    [Fact]
    public void Ec_mmio_batteries_come_from_the_install_check_or_else_from_probing_each_index()
    {
        var chain = new LinkedList<BaseDataRetrieveRequestHandler>();
        var installed = new ECMmioBatteryRequestHandler(new Methods(new FakeMmio(r => r[0] == 0x01 ? [0x03] : null)), Log);
        Assert.Equal(2, installed.GetInstances(chain.AddLast(installed)).Count);

        // The install check fails; index 1 answers and index 2 does not.
        var probed = new ECMmioBatteryRequestHandler(new Methods(new FakeMmio(r => r[0] == 0x01 ? throw new IOException() : r[1] == 1 ? [0x10] : throw new IOException())), Log);
        var battery = (BatteryProxy)Assert.Single(probed.GetInstances(chain.AddLast(probed)));
        Assert.Equal(BatteryLocation.Primary, battery.Location);

        var missing = new ECMmioBatteryRequestHandler(new Methods(null), Log);
        Assert.Throws<RetrievalMethodNullResultException>(() => missing.GetInstances(chain.AddLast(missing)));
    }
}
