using NGA.ThickClient.Interfaces;
using Xunit;

namespace NGA.ThickClient.Tests;

/// <summary>
/// The registration and user-guide plugins add their gear menu items where the product key says,
/// or at their own slot.
/// </summary>
[Collection(TestRegistry.Collection)]
public sealed class GearMenuPluginTests : IDisposable
{
    private readonly TestConsole _console = new TestConsole();

    private readonly TestRegistry _registry = new TestRegistry();

    public GearMenuPluginTests()
    {
        RegistryWrapper.LocalMachine = _registry;
    }

    public void Dispose() => Directory.Delete(_console.ConsoleDataDirectory, true);

    [Fact]
    public void MenuItems_TakeTheRegistryPositionOrTheirDefault()
    {
        _registry.SetRegKeyInt(_console.ProductRegKey, "UserGuidePosition", 7);

        new ProductRegistrationPlugin.ProductRegistrationPlugin(_console, _console);
        new UserGuidesPlugin.UserGuidesPlugin(_console, _console);

        Assert.Collection(_console.GearMenuItems,
            entry =>
            {
                Assert.Equal((NGA.Resources.Resources.ProductRegistration_GearMenuItem, 2), (entry.Item.Header, entry.Position));
                Assert.Equal("ProductRegistrationMenuItemId", entry.Item.AutomationId);
            },
            entry => Assert.Equal((NGA.Resources.Resources.UserGuide_GearMenuItem, 7), (entry.Item.Header, entry.Position)));
    }
}
