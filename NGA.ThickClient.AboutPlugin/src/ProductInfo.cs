/*
 * Observable holder for product details. Each setter goes through SetProperty, which raises
 * PropertyChanged only when the value actually changes, so bound views refresh when
 * ProductInfoService fills the object. Each backing field starts as an empty string, so bindings
 * see text rather than null before the object is filled. The DisplayName attributes give readable
 * labels to code that reflects over the properties.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;

namespace NGA.ThickClient.AboutPlugin;

public class ProductInfo : ObservableObject, IProductInfo
{
    private string _buildDate = string.Empty;
    [DisplayName("Build Date")]
    public string BuildDate
    {
        get => _buildDate;
        set => SetProperty(ref _buildDate, value);
    }

    private string _buildVersion = string.Empty;
    [DisplayName("Build Version")]
    public string BuildVersion
    {
        get => _buildVersion;
        set => SetProperty(ref _buildVersion, value);
    }
    private string _copyright = string.Empty;
    [DisplayName("Copyright")]
    public string Copyright
    {
        get => _copyright;
        set => SetProperty(ref _copyright, value);
    }

    private string _productName = string.Empty;
    [DisplayName("Product Name")]
    public string ProductName
    {
        get => _productName;
        set => SetProperty(ref _productName, value);
    }

    private string _version = string.Empty;
    [DisplayName("Version")]
    public string Version
    {
        get => _version;
        set => SetProperty(ref _version, value);
    }

    private string _automationName = string.Empty;
    [DisplayName("Automation Name")]
    public string AutomationName
    {
        get => _automationName;
        set => SetProperty(ref _automationName, value);
    }
}
