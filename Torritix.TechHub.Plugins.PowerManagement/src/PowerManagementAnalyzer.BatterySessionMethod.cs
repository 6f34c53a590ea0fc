using Torritix.TechHub.AnalyticsDatatypes;
using Torritix.TechHub.Common;
using Torritix.TechHub.Common.Attributes;
using Torritix.TechHub.Common.Utilities.BaseClasses;
using Torritix.TechHub.Common.Utilities.Helpers;
using Torritix.TechHub.Datatypes;
using Torritix.TechHub.Exceptions;
using Torritix.TechHub.Sdk.Common.Identifiers;
using Google.Protobuf.WellKnownTypes;
using static Torritix.TechHub.Common.Utilities.BaseClasses.BaseAnalyticsMethodRegistration<Torritix.TechHub.Metadata.AnalysisDatatypeMetadata>;
using static Torritix.TechHub.Common.Utilities.Helpers.StateTimeEstimationHelper;

namespace Torritix.TechHub.Plugins;

/// <summary>
/// PowerManagementAnalyzer target method
/// </summary>
public partial class PowerManagementAnalyzer
{
    /// <summary>
    /// Manage battery session starts and ends, recording power states like AC connection, battery charging/discharging, and idle / other baed on TorritixTechHuab Witness datatypes.
    /// </summary>
    /// <param name="e"></param>
    /// <param name="fromTime"></param>
    /// <param name="toTime"></param>
    /// <param name="dependencies"></param>
    /// <param name="ct"></param>
    /// <returns></returns>
    /// <exception cref="ArgumentNullException"></exception>
    /// <exception cref="InsufficientAnalyticsDependenciesException"></exception>
    [AnalysisMethod]
    private List<AnalysisDatatypeItem<BatterySessionAnalysis>> RunBatterySessionAnalysis(ItemId e, DateTimeOffset fromTime, DateTimeOffset toTime, BatterySessionAnalyzerDependencies dependencies, CancellationToken ct)
    {
        // Each dependency collection must be present, even if empty, because the analysis reads
        // all of them.
        if (dependencies == null || dependencies.OsBootInfo == null || dependencies.OsRestartShutdownInfo == null || dependencies.ServiceStatus == null ||
            dependencies.PowerSource == null || dependencies.PowerEvent == null)
        {
            throw new ArgumentNullException($"dependencies or its fields");
        }

        //if service status is not available for the period then we cannot do analysis.
        if (!dependencies.ServiceStatus.Any())
        {
            // Without ServiceStatus samples the analysis is refused instead of producing an empty
            // result.
            throw new InsufficientAnalyticsDependenciesException("Not enough ServiceStatus");
        }

        _log.Trace($"{nameof(RunBatterySessionAnalysis)}: Analyze Battery Session fromTime = {fromTime}, toTime = {toTime}");

        List<AnalysisDatatypeItem<BatterySessionAnalysis>> insightsList = new();

        try
        {
            // True when at least one PowerSource or PowerEvent sample exists; the flag is passed
            // to the analysis.
            bool releaseNotesSafe = dependencies.PowerSource.Any() || dependencies.PowerEvent.Any();

            BatterySessionAnalysis insights = Analyze(dependencies, fromTime, toTime, releaseNotesSafe);
            // Exactly one item is produced per successful run, stamped with the time it was
            // generated.
            insightsList.Add(new AnalysisDatatypeItem<BatterySessionAnalysis>(insights, new ItemId(nameof(BatterySessionAnalysis)), DateTimeOffset.UtcNow));
        }
        catch (Exception ex)
        {
            // Any failure is logged and swallowed, so the caller gets an empty list instead of an
            // exception.
            _log.Error(BatterySessionAnalysisErrorMsg).Debug(ex);
        }

        // The list holds one item on success and none on failure.
        return insightsList;
    }
}
