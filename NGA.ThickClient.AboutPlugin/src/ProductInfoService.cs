using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Resources;
using NGA.ThickClient.Interfaces;

namespace NGA.ThickClient.AboutPlugin;

using Resources = NGA.Resources.Resources;

public class ProductInfoService : IProductInfoService
{
    private readonly IProductInfo _productInfo;

    public ProductInfoService(IProductInfo productInfo)
    {
        _productInfo = productInfo;
    }

    public IProductInfo GetProductInfo()
    {
        var assembly = Assembly.GetExecutingAssembly();
        var applicationName = LocalizationManager.Instance?.ResourceManager?.GetString("ApplicationName");
        // The product-name format resource gets the application name at {0}, or an empty string
        // when the lookup returns null.
        _productInfo.ProductName = string.Format(Resources.MYDELL_CONSOLE, applicationName);
        // A missing LegalCopyright becomes an empty string, so the bound text is never null.
        _productInfo.Copyright = FileVersionInfo.GetVersionInfo(assembly.Location).LegalCopyright ?? string.Empty;
        _productInfo.BuildVersion = FileVersionInfo.GetVersionInfo(assembly.Location).FileVersion ?? string.Empty;
        _productInfo.Version = LocalizationManager.Instance?.ResourceManager?.GetString("AboutView_Version_Text") ?? Resources.AboutView_Version_Text;
        _productInfo.AutomationName = LocalizationManager.Instance?.ResourceManager?.GetString("AboutView_Version_Name") ?? Resources.AboutView_Version_Name;
        //add the built time to product info
        var fileInfo = new FileInfo(assembly.Location);
        // The date is taken from the file's last write time in local time, not from a value stored
        // inside the assembly, so copying or touching the file changes it.
        DateTime BuildDate = fileInfo.LastWriteTime;
        // The fixed en-US culture gives the same date format whatever the user's culture.
        _productInfo.BuildDate = BuildDate.ToString(new CultureInfo("en-US"));
        return _productInfo;
    }

}
