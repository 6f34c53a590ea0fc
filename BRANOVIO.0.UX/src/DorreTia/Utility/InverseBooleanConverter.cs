/*
 * A WPF value converter that negates a boolean for one-way bindings; ConvertBack throws, so a
 * binding that writes back to its source fails.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace BRANOVIO._0_UX.DorreTia.Utility
{
    class InverseBooleanConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The bound target property must be exactly bool. The value must also be a boxed bool,
            // since a null or any other type makes the unboxing cast throw.
            if (targetType != typeof(bool))
                throw new InvalidOperationException("The target must be a boolean");

            return !(bool)value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
