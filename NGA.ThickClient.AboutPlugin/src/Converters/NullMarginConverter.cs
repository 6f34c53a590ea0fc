/*
 * Picks one of two margins by whether the bound value is null. The converter parameter must be an
 * array of exactly two Thickness values: index 0 is used for null and index 1 otherwise. Any other
 * parameter throws, and converting back is not supported.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace NGA.ThickClient.AboutPlugin.Converters;
public class NullMarginConverter: IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        if (parameter is Thickness[] margins && margins.Length == 2)
        {
            return value == null ? margins[0] : margins[1];
        }
        throw new ArgumentException("Parameter must be an array of two Thickness objects.");
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        throw new NotSupportedException();
    }
}
