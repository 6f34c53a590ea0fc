using Newtonsoft.Json;
using SoltarixJsonCommon;
using Xunit;

namespace SoltarixJsonCommon.Tests
{
    public class MessageTests
    {
        [Fact]
        public void A_command_read_back_from_its_json_keeps_a_valid_checksum_and_its_type()
        {
            var sent = new SET_VCP { cid = 7, MonitorIndex = 1, VcpCode = 0x60, Value = 0x11 };
            sent.UpdateChecksum();
            var json = sent.ToJson();

            Assert.Contains("\"type\":\"SET_VCP\"", json);
            var received = new SET_VCP();
            JsonConvert.PopulateObject(json, received);
            Assert.True(received.IsChecksumValid());
            Assert.Equal(0x11, received.Value);

            received.Value = 0x12;
            Assert.False(received.IsChecksumValid());
        }

        [Fact]
        public void A_message_without_a_checksum_is_not_valid()
        {
            Assert.False(new GET_MONITOR_INFO().IsChecksumValid());
        }
    }
}
