using System.Windows.Controls;
using System.Windows.Media;
using SOLTARIX.UI.Interfaces;

namespace SOLTARIX.UI.Common;

/// <summary>
/// One entry of a page's side bar: its name and icon, and the modules shown under their headers.
/// </summary>
public class ModuleGroup
{
    public string GroupName { get; set; }

    public ImageSource GroupIcon { get; set; }

    public Canvas GroupIconCanvas { get; set; }

    public List<string> Headers { get; } = new List<string>();

    public List<ISoltarixModule> Modules { get; } = new List<ISoltarixModule>();

    public void AddHeader(string header, ISoltarixModule module)
    {
        Headers.Add(header);
        Modules.Add(module);
    }
}
