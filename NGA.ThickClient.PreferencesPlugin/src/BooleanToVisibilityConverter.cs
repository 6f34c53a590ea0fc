/*
 * Maps a bool binding value to WPF Visibility and back, and acts as its own markup extension so
 * XAML can use it inline.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;

namespace NGA.ThickClient.PreferencesPlugin
{
  /// <summary>
  /// Boolean to visibility converter
  /// </summary>
  [ValueConversion(typeof(bool), typeof(Visibility))]
  public class BooleanToVisibilityConverter : MarkupExtension, IValueConverter
  {
    /// <seealso cref="IValueConverter.Convert"/>
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
      // Null or any non-bool value gives Collapsed, so the element also gives up its layout space.
      return ((value is bool) && (bool)value) ? Visibility.Visible : Visibility.Collapsed;
    }

    /// <seealso cref="IValueConverter.ConvertBack"/>
    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
      // Only Visible maps to true; Hidden, Collapsed and non-Visibility values all give false.
      return ((value is Visibility) && (Visibility)value == Visibility.Visible) ? true : false;
    }

    /// <seealso cref="MarkupExtension.ProvideValue"/>
    public override object ProvideValue(IServiceProvider serviceProvider)
    {
      // Hands back this instance as the converter.
      return this;
    }
  }
}
