using System.Windows.Controls;

namespace Torritix.Client.Framework.UX.WPF.Controls;

/// <summary>
/// The framework's button.
/// </summary>
public class UxButton : Button
{
}
