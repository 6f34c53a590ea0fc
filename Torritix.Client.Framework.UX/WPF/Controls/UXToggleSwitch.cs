using System.Windows.Controls.Primitives;

namespace Torritix.Client.Framework.UX.WPF.Controls;

/// <summary>
/// The framework's on/off switch: a toggle button whose IsChecked is the switch's state.
/// </summary>
public class UXToggleSwitch : ToggleButton
{
}
