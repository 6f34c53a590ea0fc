using System.Windows;
using System.Windows.Controls;

namespace SOLTARIX.UI.Plugin.Common;

/// <summary>
/// A 417 x 196 dialog that asks a question; OK closes it with true, Cancel with false.
/// </summary>
public class ConfirmModalDialog : Window
{
    public ConfirmModalDialog(string title, string message)
    {
        Title = title;
        Width = 417;
        Height = 196;
        ResizeMode = ResizeMode.NoResize;
        WindowStartupLocation = WindowStartupLocation.CenterOwner;
        var ok = new Button { Content = "OK", Width = 80, Margin = new Thickness(4), IsDefault = true };
        ok.Click += (sender, e) => DialogResult = true;
        var cancel = new Button { Content = "Cancel", Width = 80, Margin = new Thickness(4), IsCancel = true };
        var buttons = new StackPanel { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Right };
        buttons.Children.Add(ok);
        buttons.Children.Add(cancel);
        var panel = new DockPanel { Margin = new Thickness(16) };
        DockPanel.SetDock(buttons, Dock.Bottom);
        panel.Children.Add(buttons);
        panel.Children.Add(new TextBlock { Text = message, TextWrapping = TextWrapping.Wrap });
        Content = panel;
    }
}

/// <summary>
/// Asks before the settings go back to their defaults.
/// </summary>
public class RestoreModalDialog : ConfirmModalDialog
{
    public RestoreModalDialog()
        : base("Restore defaults", "Restore the default settings?")
    {
    }
}

/// <summary>
/// The popup that a module's menus open in.
/// </summary>
public class PopupBase : System.Windows.Controls.Primitives.Popup
{
}
