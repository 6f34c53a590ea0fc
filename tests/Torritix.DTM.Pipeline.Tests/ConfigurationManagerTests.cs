using Torritix.DTM.ConfigurationManager.Interfaces;
using Torritix.TechHub.Common;
using Xunit;

namespace Torritix.DTM.Pipeline.Tests;

[Collection("agent")]
public class ConfigurationManagerTests
{
    private const string Flags = """
        { "Profile": { "Orchestrator": {
            "MidnightTransmission": "Enabled", "RealtimeTransmission": "False", "TransmissionRequired": "true" } } }
        """;

    [Fact]
    public async Task SupportAssistFlagConfigurationIsApplied()
    {
        using var agent = new PipelineAgent("Torritix.DTM.Pipeline.Tests.dll", "Torritix.NGA.Manager.dll");
        var configuration = agent.Plugin<IConfigurationRequestHandler>();
        await configuration.ApplyFlagConfiguration(ApplicationContracts.ApplicationGuid("SupportAssist"), Flags, CancellationToken.None);

        var flags = agent.Plugin<ISupportAssistTransmissionFlagsProvider>();
        Assert.True(await flags.IsMidnightTransmissionEnabledAsync(CancellationToken.None));
        Assert.False(await flags.IsRealtimeTransmissionEnabledAsync(CancellationToken.None));
        Assert.True(await flags.IsTransmissionRequiredAsync(CancellationToken.None));
    }

    [Fact]
    public async Task FlagConfigurationOfAnotherAppIsRefused()
    {
        using var agent = new PipelineAgent("Torritix.DTM.Pipeline.Tests.dll", "Torritix.NGA.Manager.dll");
        var configuration = agent.Plugin<IConfigurationRequestHandler>();

        await Assert.ThrowsAsync<UnsupportedAppException>(() =>
            configuration.ApplyFlagConfiguration(ApplicationContracts.ApplicationGuid("DDVLite"), Flags, CancellationToken.None));
        Assert.False(await agent.Plugin<ISupportAssistTransmissionFlagsProvider>().IsTransmissionRequiredAsync(CancellationToken.None));
    }

    [Fact]
    public async Task AppConfigurationIsAppliedClearedAndValidated()
    {
        using var agent = new PipelineAgent("Torritix.DTM.Pipeline.Tests.dll", "Torritix.NGA.Manager.dll");
        var configuration = agent.Plugin<IConfigurationRequestHandler>();
        var app = ApplicationContracts.ApplicationGuid("DDVLite");

        await configuration.ApplyAppConfigurationAsync(app, """{ "Collection": { "Interval": "01:00:00" } }""", CancellationToken.None);
        Assert.Contains(app, await configuration.GetClientsWithCustomAppConfigProfilesAsync(CancellationToken.None));

        await configuration.ClearAppConfigurationAsync(app, CancellationToken.None);
        Assert.Empty(await configuration.GetClientsWithCustomAppConfigProfilesAsync(CancellationToken.None));

        await Assert.ThrowsAsync<ConfigurationException>(() =>
            configuration.ValidateAppConfigurationAsync(app, "{ not json", CancellationToken.None));
    }
}
