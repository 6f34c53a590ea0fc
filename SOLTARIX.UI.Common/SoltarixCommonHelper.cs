using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using DCF.Common;
using Microsoft.Win32;
using SOLTARIX.SA.Common;
using SOLTARIX.UI.Common.ViewModels;

namespace SOLTARIX.UI.Common;

/// <summary>
/// What the UI's pages and modules share: the service side's device manager, the UI log, the
/// app view model, the theme, and helpers for resources, tooltips, the visual tree and the registry.
/// </summary>
public static class SoltarixCommonHelper
{
    /// <summary>
    /// The window width below which the views stack their steps.
    /// </summary>
    public const int BreakPoints = 1050;

    /// <summary>
    /// The service side's device manager, set by the page plugin that found it.
    /// </summary>
    public static IDeviceManagerSA DeviceManagerSA { get; set; }

    public static AppViewModel SharedAppViewModel { get; set; } = new AppViewModel();

    public static OSThemeEnum PreviousOsTheme { get; set; } = OSThemeEnum.Light;

    public static void WriteUILog(string message)
    {
        Trace.WriteLine($"{DateTime.Now:yyyy-MM-dd HH:mm:ss.fff} [UI] {message}");
    }

    public static int GetBreakPoints() => BreakPoints;

    /// <summary>
    /// An image of the named assembly's resources, e.g. "Resources/Images/SpeakerOn.png"; null
    /// when it can't be loaded.
    /// </summary>
    public static ImageSource GetImageSourceFromCommonResource(string path, string assemblyName)
    {
        try
        {
            return new BitmapImage(new Uri($"pack://application:,,,/{assemblyName};component/{path}"));
        }
        catch (Exception ex)
        {
            WriteUILog($"[SoltarixCommonHelper] GetImageSourceFromCommonResource {path}: {ex.Message}");
            return null;
        }
    }

    /// <summary>
    /// A 24 x 24 canvas that draws the side-bar icon.
    /// </summary>
    public static Canvas CanvasIconCreator(VbarIcon icon)
    {
        string data = icon switch
        {
            VbarIcon.AudioSwitch => "M3,9 H7 L12,4 V20 L7,15 H3 Z M15,8 A5,5 0 0 1 15,16",
            _ => "M4,5 H20 V15 H4 Z M9,19 H15",
        };
        var canvas = new Canvas { Width = 24, Height = 24 };
        canvas.Children.Add(new Path { Data = Geometry.Parse(data), Stroke = Brushes.Gray, StrokeThickness = 1.5 });
        return canvas;
    }

    /// <summary>
    /// The value of a boolean IT setting in the event; null when the event doesn't hold it.
    /// </summary>
    public static bool? GetUINotifyPropertyValue_Boolean(string name, ITSettingEventArgs e)
    {
        if (e?.ChangedSettings == null || !e.ChangedSettings.TryGetValue(name, out object value) || value == null)
        {
            return null;
        }
        return value is bool flag ? flag : bool.TryParse(value.ToString(), out bool parsed) ? parsed : null;
    }

    /// <summary>
    /// Keeps a text block's tooltip open only when its text is cut off.
    /// </summary>
    public static void HandleTooltipOpened(object sender, RoutedEventArgs e, FrameworkElement owner)
    {
        if (sender is ToolTip toolTip && toolTip.PlacementTarget is TextBlock textBlock)
        {
            textBlock.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
            if (textBlock.DesiredSize.Width <= textBlock.ActualWidth)
            {
                toolTip.IsOpen = false;
            }
        }
    }

    public static T FindVisualParent<T>(DependencyObject child) where T : class
    {
        DependencyObject parent = child == null ? null : VisualTreeHelper.GetParent(child);
        while (parent != null && parent is not T)
        {
            parent = VisualTreeHelper.GetParent(parent);
        }
        return parent as T;
    }

    public static void WriteRegistryData(DCF.Common.RegistryHive hive, string path, string key, object value)
    {
        using RegistryKey baseKey = RegistryKey.OpenBaseKey((Microsoft.Win32.RegistryHive)hive, RegistryView.Default);
        using RegistryKey subKey = baseKey.CreateSubKey(path);
        subKey.SetValue(key, value);
    }
}
