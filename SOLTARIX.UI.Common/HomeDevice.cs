namespace SOLTARIX.UI.Common.Models;

/// <summary>
/// The device selected on a page, as its modules see it.
/// </summary>
public class HomeDevice
{
    public string ID { get; set; }

    public string Name { get; set; }
}
