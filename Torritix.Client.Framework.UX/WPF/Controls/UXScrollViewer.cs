using System.Windows.Controls;

namespace Torritix.Client.Framework.UX.WPF.Controls;

/// <summary>
/// The framework's scroll viewer.
/// </summary>
public class UXScrollViewer : ScrollViewer
{
}
