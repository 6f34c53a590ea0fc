using SOLTARIX.SA.Common.Settings;
using SOLTARIX.SA.Plugins.SettingsManager;
using Xunit;

namespace SOLTARIX.SA.Plugins.Tests;

[Collection("resource path")]
public class TemporaryResourceTests
{
    [Fact]
    public void List_is_newest_first_without_duplicates_and_survives_reload()
    {
        GlobalDefinitions.ResourcePath = Path.Combine(Path.GetTempPath(), "sa-res-" + Guid.NewGuid().ToString("N"));
        var host = new PluginHost();
        host.Start(agent => new SettingsManagerPlugin(agent));

        Assert.True(TemporaryResource.AddToTemporaryResourceList("a", out _));
        Assert.True(TemporaryResource.AddToTemporaryResourceList("b", out _));
        Assert.True(TemporaryResource.AddToTemporaryResourceList("a", out _));
        Assert.Equal(new[] { "a", "b" }, TemporaryResource.GetTemporaryResourceList());

        Assert.True(TemporaryResource.RemoveItem("a", out _));
        TemporaryResource.AddToTemporaryResourceList("c", out _);
        TemporaryResource.Initialize();

        Assert.Equal(new[] { "c", "b" }, TemporaryResource.GetTemporaryResourceList());
        Directory.Delete(GlobalDefinitions.ResourcePath, true);
    }
}
