using DorreTia.Utility;
using Xunit;

namespace DorreTia.Tests
{
    public class SerializationTests
    {
        [Fact]
        public void A_type_named_in_the_json_is_not_created_and_what_Serialize_writes_reads_back()
        {
            var named = Serialization.Deserialize<object>("{\"$type\":\"DorreTia.Utility.EAModeData, DorreTia\",\"AppName\":\"Mail\"}");
            Assert.IsNotType<EAModeData>(named);

            var written = Serialization.Serialize(new Dictionary<string, MonitorEAModeData> { ["DEL1"] = new MonitorEAModeData(true, new List<EAModeData> { new EAModeData("Mail", "", "mail.exe", "") }) });
            var read = Serialization.Deserialize<Dictionary<string, MonitorEAModeData>>(written);
            Assert.True(read["DEL1"].bEAMode);
            Assert.Equal("mail.exe", Assert.Single(read["DEL1"].eaModeData).AppExeName);
        }
    }
}
