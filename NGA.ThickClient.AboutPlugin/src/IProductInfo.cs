/*
 * Product details shown on the About page; ProductInfoService sets every property.
 */
namespace NGA.ThickClient.AboutPlugin;

public interface IProductInfo
{
    string ProductName { get; set; }
    string Copyright { get; set; }
    string BuildVersion { get; set; }
    string BuildDate { get; set; }
    string Version { get; set; }
    string AutomationName { get; set; }
}
