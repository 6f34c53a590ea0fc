using System.Globalization;
using System.Reflection;
using NGA.ThickClient.AboutPlugin;
using NGA.ThickClient.Interfaces;
using Xunit;

namespace NGA.ThickClient.Tests;

public class ProductInfoServiceTests
{
    [Fact]
    public void GetProductInfo_ReadsTheAboutPluginAssembly()
    {
        LocalizationManager.Instance = new LocalizationManager(NGA.Resources.Resources.ResourceManager);
        Assembly assembly = typeof(ProductInfoService).Assembly;

        IProductInfo info = new ProductInfoService(new ProductInfo()).GetProductInfo();

        Assert.Equal("MyTorritix console", info.ProductName);
        Assert.Equal(assembly.GetCustomAttribute<AssemblyCopyrightAttribute>().Copyright, info.Copyright);
        Assert.Equal(assembly.GetCustomAttribute<AssemblyFileVersionAttribute>().Version, info.BuildVersion);
        Assert.Equal(File.GetLastWriteTime(assembly.Location).ToString(new CultureInfo("en-US")), info.BuildDate);
        Assert.Equal(NGA.Resources.Resources.AboutView_Version_Text, info.Version);
    }
}
