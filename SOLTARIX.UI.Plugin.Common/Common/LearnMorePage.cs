using System.Windows;
using System.Windows.Controls;

namespace SOLTARIX.UI.Plugin.Common;

/// <summary>
/// A dialog of the owner's size that tells more about the device: the topic, its model and
/// firmware. Closing it hands the topic back as Parameter.
/// </summary>
public class LearnMorePage : Window
{
    public LearnMorePage(double width, double height, string modalInfo, string model, string firmwareVersion)
    {
        Title = modalInfo;
        Width = width;
        Height = height;
        var close = new Button { Content = "Close", Width = 80, HorizontalAlignment = HorizontalAlignment.Right, IsDefault = true, IsCancel = true };
        close.Click += (sender, e) =>
        {
            Parameter = modalInfo;
            DialogResult = true;
        };
        var panel = new StackPanel { Margin = new Thickness(24) };
        panel.Children.Add(new TextBlock { Text = modalInfo, FontSize = 18, TextWrapping = TextWrapping.Wrap });
        panel.Children.Add(new TextBlock { Text = model, Margin = new Thickness(0, 8, 0, 0) });
        panel.Children.Add(new TextBlock { Text = firmwareVersion });
        panel.Children.Add(close);
        Content = panel;
    }

    public string Parameter { get; private set; }
}
