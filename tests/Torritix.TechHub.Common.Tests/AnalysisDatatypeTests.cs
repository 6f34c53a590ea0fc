using Google.Protobuf;
using Torritix.TechHub.AnalyticsDatatypes;
using Torritix.TechHub.Datatypes;
using Torritix.TechHub.Metadata.Interfaces;
using Xunit;

namespace Torritix.TechHub.Common.Tests;

public class AnalysisDatatypeTests
{
    [Fact]
    public void The_battery_and_application_analyses_name_their_collected_dependencies_and_round_trip()
    {
        var battery = new BatterySessionAnalysis { HoursOn = 7.5f, NumberOfBatterySession = 3 };

        var parsed = BatterySessionAnalysis.Parser.ParseFrom(battery.ToByteArray());

        Assert.Equal(battery, parsed);
        var serviceStatus = Assert.Single(battery.Metadata.DependencyRules, r => r.DatatypeType == typeof(ServiceStatus));
        Assert.Equal((new ServiceStatus().Metadata.DatatypeId, RetrievalOptions.LastFile, 1),
            (serviceStatus.DatatypeId, serviceStatus.RetrievalOption, serviceStatus.MinimumSamples));
        Assert.Equal(battery.Metadata.DatatypeId, DatatypeMetadataVault.GetDatatypeId(nameof(BatterySessionAnalysis)));
        var application = new ApplicationAnalysis().Metadata;
        Assert.Equal(application.DatatypeId, DatatypeMetadataVault.GetDatatypeId(nameof(ApplicationAnalysis)));
        Assert.Contains(application.DependencyRules, r => r.DatatypeType == typeof(ProcessInformationSet) && r.MinimumSamples == 1);
    }
}
