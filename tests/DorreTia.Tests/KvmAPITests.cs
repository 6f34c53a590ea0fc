using DdmCommon.VCP;
using DorreTia.Monitor;
using DorreTia.Utility;
using Xunit;

namespace DorreTia.Tests
{
    [Collection("Monitor controller")]
    public class KvmAPITests
    {
        /// <summary>
        /// A host's monitor that keeps the VCP values it is given.
        /// </summary>
        private class HostVcp : DdmCommon.VCP.VCP
        {
            public readonly Dictionary<byte, int> Values = new();
            public HostVcp() : base(new Capability("vcp(60(0F 10 11 12) E9 EE)")) { }
            protected override (bool, int) GetValueImpl(byte code) => (Values.TryGetValue(code, out var v), v);
            protected override bool SetValueImpl(byte code, int value) { Values[code] = value; return true; }
        }

        [Fact]
        public void A_new_main_source_keeps_the_sub_windows_sources()
        {
            var vcp = new HostVcp();
            vcp.Values[0x60] = 0x0F;
            vcp.Values[0xE9] = 0x31;
            vcp.Values[0xEE] = (0x12 << 5) | 0x11;
            var controller = ClassMonitorControllerBase.CreateInstance();
            var before = controller.MonitorInfos;
            controller.MonitorInfos = new[] { new MonitorInfo { HostVCP = vcp, bLimitedSW = LimitedSWType.FullAccess, CapsDataMap = new() { ["60"] = new() { "0F", "10", "11", "12" } } } };
            controller.CurrentMonitorIdx = 0;
            try
            {
                KvmAPI.SetPBPosition(0, 0x10);
            }
            finally
            {
                controller.MonitorInfos = before;
            }

            Assert.Equal(0x10, vcp.Values[0x60]);
            Assert.Equal((0x12 << 5) | 0x11, vcp.Values[0xEE]);
        }
    }
}
