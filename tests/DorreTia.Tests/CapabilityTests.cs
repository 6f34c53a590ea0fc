using DdmCommon.VCP;
using Xunit;

namespace DorreTia.Tests
{
    public class CapabilityTests
    {
        private const string Caps = "(prot(monitor)type(LCD)model(X2700)cmds(01 02 03)vcp(02 10 12 14(05 08 0B) 60(0F 11 1B) E9(00 23 24))mccs_ver(2.1))";

        [Fact]
        public void Codes_and_their_values_are_read_from_the_vcp_section()
        {
            var capability = new Capability(Caps);

            Assert.True(capability.IsSupportedCode(0x10));
            Assert.Equal(new[] { 0x0F, 0x11, 0x1B }, capability.GetSupportedValues(0x60));
            Assert.True(capability.IsSupportedValue(0x14, 0x08));
            Assert.False(capability.IsSupportedValue(0x14, 0x06));
            Assert.False(capability.IsSupportedValue(0x10, 0x10));
            Assert.False(capability.IsSupportedCode(0x03));
        }

        [Theory]
        [InlineData("(prot(monitor)vcp(10 12 60(0F 11)")]
        [InlineData("(vcp(10 60(0F (11)))")]
        [InlineData("(vcp((0F)))")]
        [InlineData("(prot(monitor)type(LCD))")]
        public void A_truncated_or_badly_nested_string_gives_no_codes(string caps)
        {
            Assert.Empty(new CapabilityStringParser().ParseVcp(caps));
        }
    }
}
