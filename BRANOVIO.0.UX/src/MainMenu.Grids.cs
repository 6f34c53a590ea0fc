using System.Windows.Controls;

namespace BRANOVIO._0_UX
{
    public partial class MainMenu
    {
        /// <summary>The grid that the pages are shown in (gdframe), whose size a resize checks.</summary>
        public Grid main_content_grid => gdframe;
    }
}
