/*
 * Maps an on/off boolean to a colour resource from the application resources for a WPF binding.
 * True picks the normal text colour; false picks the disabled colour.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows;

namespace SOLTARIX.UI.Module.HeadsetDeviceForSL525Settings
{
    public class AutoOffForegroundConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A null or non-boolean value falls through to the disabled resource, so an unset
            // binding shows as off.
            if (value is bool)
            {
                bool isOn = (bool)value;
                if (!isOn)
                {
                    return Application.Current.Resources["SoltarixCB_FgColor_Disabled"];
                }
                else
                {
                    return Application.Current.Resources["TextBlock_ForegroundColor"];
                }    
            }
            else
            {
                return Application.Current.Resources["SoltarixCB_FgColor_Disabled"];
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return Application.Current.Resources["SoltarixCB_FgColor_Disabled"];
        }
    }
}
