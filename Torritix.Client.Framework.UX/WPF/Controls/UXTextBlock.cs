using System.Windows;
using System.Windows.Controls;

namespace Torritix.Client.Framework.UX.WPF.Controls;

/// <summary>
/// The framework's text block: DisplayText sets the text, TextLineTrimming its trimming, Printable whether it is printed.
/// </summary>
public class UXTextBlock : TextBlock
{
    public static readonly DependencyProperty DisplayTextProperty = DependencyProperty.Register(
        nameof(DisplayText), typeof(string), typeof(UXTextBlock),
        new PropertyMetadata(null, (d, e) => ((UXTextBlock)d).Text = (string)e.NewValue));

    public static readonly DependencyProperty TextLineTrimmingProperty = DependencyProperty.Register(
        nameof(TextLineTrimming), typeof(TextTrimming), typeof(UXTextBlock),
        new PropertyMetadata(TextTrimming.None, (d, e) => ((UXTextBlock)d).TextTrimming = (TextTrimming)e.NewValue));

    public static readonly DependencyProperty PrintableProperty = DependencyProperty.Register(
        nameof(Printable), typeof(bool), typeof(UXTextBlock), new PropertyMetadata(true));

    public string DisplayText
    {
        get => (string)GetValue(DisplayTextProperty);
        set => SetValue(DisplayTextProperty, value);
    }

    public TextTrimming TextLineTrimming
    {
        get => (TextTrimming)GetValue(TextLineTrimmingProperty);
        set => SetValue(TextLineTrimmingProperty, value);
    }

    public bool Printable
    {
        get => (bool)GetValue(PrintableProperty);
        set => SetValue(PrintableProperty, value);
    }
}
