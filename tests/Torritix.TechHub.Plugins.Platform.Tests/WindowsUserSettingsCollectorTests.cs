using Torritix.TechHub.Datatypes;
using Torritix.TechHub.Sdk.Common.Identifiers;
using Xunit;

namespace Torritix.TechHub.Plugins.Platform.Tests;

public class WindowsUserSettingsCollectorTests
{
    [Fact]
    public async Task Offers_the_user_settings_and_reads_them_from_the_user_session_on_windows_only()
    {
        var collector = new PluginHost().Start(agent => new WindowsUserSettingsCollector(agent));

        var datatype = Assert.Single(collector.SupportedDatatypes);
        Assert.Equal(Common.DatatypeMetadataVault.GetDatatypeId(nameof(WindowsUserSettingsInfo)), datatype);
        // The snapshot's item id is the Windows user's SID, and its settings live in HKCU and user32.
        await Assert.ThrowsAsync<PlatformNotSupportedException>(() => collector.CollectAsync(datatype, ItemId.All, CancellationToken.None));
    }
}
