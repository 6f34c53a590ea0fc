using System.Windows.Controls;

namespace BRANOVIO._0_UX.UIComponent
{
    public partial class NavigationWindowTmp
    {
        /// <summary>
        /// A navigation window shows its pages itself and holds no grids of its own, so a resize
        /// finds none and sizes the window from the screen (CalculWindowSize).
        /// </summary>
        public Grid MainGrid => null;

        public Grid content_main_grid => null;
    }
}
