/*
 * Plain data holder for one view entry: names, image, brush and limit flag, plus tips that start
 * collapsed with empty text.
 */
using System.Windows;
using System.Windows.Media;

namespace BRANOVIO._0_UX
{
    public class Viewinfo_
    {
        public string name { get; set; }
        public string gname { get; set; }
        public string image { get; set; }
        public SolidColorBrush color { get; set; }
        public bool LimitedSW { get; set; }
        public Visibility TipsVisibility { get; set; } = Visibility.Collapsed;
        public string TipsMainMenu { get; set; } = "";
    }
}
