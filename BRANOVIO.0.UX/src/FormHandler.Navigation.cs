using System.Windows;
using BRANOVIO._0_UX.UIComponent;

namespace BRANOVIO._0_UX
{
    public partial class FormHandler
    {
        /// <summary>The navigation window opened last, or null when none is open.</summary>
        public NavigationWindowTmp FullNavigationWindow =>
            Application.Current?.Windows.OfType<NavigationWindowTmp>().LastOrDefault();
    }
}
