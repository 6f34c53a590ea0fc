using DorreTia.Utility;
using Xunit;

namespace DorreTia.Tests
{
    public class EDIDParserTests
    {
        [Fact]
        public void An_edid_without_a_service_tag_descriptor_gives_no_service_tag()
        {
            // A 128-byte base block whose descriptors are a timing, a name, a range limit and a
            // dummy one, but no service-tag (FF) descriptor.
            const string edid =
                "00FFFFFFFFFFFF0010AC42A14C3330300F1E0104B53C22783AEE95A3544C99260F5054A54B00" +
                "714F8180A9C0D1C00101010101010101" +
                "565E00A0A0A029503020350055502100001A" +
                "000000FC0044454C4C205532373230510A20" +
                "000000FD00184B1E8C36010A202020202020" +
                "000000100000000000000000000000000000" +
                "0000";

            Assert.Equal("", new EDIDParser().GetServiceTag(edid));
            Assert.Equal("", new EDIDParser().GetServiceTag(""));
        }
    }
}
