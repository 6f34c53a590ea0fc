using System.Runtime.CompilerServices;
using DorreTia.Utility;
using Xunit;

namespace DorreTia.Tests
{
    public class CustomDataObjectTests
    {
        [Fact]
        public void A_layout_id_not_in_the_list_gives_an_empty_tile()
        {
            // EAInfo's constructor reads the selected monitor's layout tables: the test fills the lists itself.
            var ea = (EAInfo)RuntimeHelpers.GetUninitializedObject(typeof(EAInfo));
            ea.EAID = new List<int> { 0, 1 };
            ea.EAImgPth = new List<string> { "EA-0.png", "EA-1.png" };
            ea.Status = new List<LayoutStatus> { LayoutStatus.None, LayoutStatus.None };
            ea.LayoutID = new List<int> { 0, 1 };
            ea.imageCt = 2;

            var tile = CustomDataObject.SetEARecentlyUse(ea, 1005, 0);

            Assert.Null(tile.ImageLocation);
        }
    }
}
