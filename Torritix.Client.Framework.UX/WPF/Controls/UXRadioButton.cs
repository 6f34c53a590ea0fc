using System.Windows.Controls;

namespace Torritix.Client.Framework.UX.WPF.Controls;

/// <summary>
/// The framework's radio button.
/// </summary>
public class UXRadioButton : RadioButton
{
}
