using Xunit;

namespace SOLTARIX.Resources.Tests;

public class ResourceTests
{
    [Fact]
    public void DesignerClassesReadTheirKeys()
    {
        Assert.Equal("About", SOLTARIX.UI.Resources.Resources.About);
        Assert.Equal("4th Click", SOLTARIX.UI.Resources.Resources._4thClick);
        Assert.Equal("Content 1", SOLTARIX.UI.Resources.ThirdPartyLicense.Content1);
        Assert.Equal("Content 1", SOLTARIX.UI.Resources.ThirdPartyLicense_NKVM.Content1);
        Assert.Equal("App Name", SOLTARIX.SA.Resources.Resources.App_Name);
    }
}
