using System.Windows;
using System.Windows.Controls;

namespace SOLTARIX.UI.Common;

/// <summary>
/// A button that shows its Caption.
/// </summary>
public class ActionButton : Button
{
    public static readonly DependencyProperty CaptionProperty = DependencyProperty.Register(
        nameof(Caption), typeof(string), typeof(ActionButton),
        new PropertyMetadata(null, (d, e) => ((ActionButton)d).Content = e.NewValue));

    public string Caption
    {
        get => (string)GetValue(CaptionProperty);
        set => SetValue(CaptionProperty, value);
    }
}
