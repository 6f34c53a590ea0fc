using System.Globalization;
using System.Windows;
using System.Windows.Data;
using SOLTARIX.UI.Plugin.ViewModels;

namespace SOLTARIX.UI.Module.HeadsetAudioSettings
{
    /// <summary>
    /// Shows a collaboration setting's part when its switch is on; the view hands it its view model.
    /// </summary>
    public class CollaborationCheckedToVisibilityConverter : IValueConverter
    {
        public HeadsetViewModel ViewModel { get; set; }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is true ? Visibility.Visible : Visibility.Collapsed;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is Visibility visibility && visibility == Visibility.Visible;
        }
    }
}
