using System.Windows.Controls;

namespace Torritix.Client.Framework.UX.WPF.Controls;

/// <summary>
/// The framework's slider.
/// </summary>
public class UXSlider : Slider
{
}
