using System.Windows.Controls;

namespace SOLTARIX.UI.Common.UserControls;

/// <summary>
/// The headers of the modules shown in a page's right frame; the first is selected.
/// </summary>
public class RightViewHeader : ListBox
{
    public void SetHeaders(string[] headers)
    {
        ItemsSource = headers;
        SelectedIndex = headers.Length > 0 ? 0 : -1;
    }
}
