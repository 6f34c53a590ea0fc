/*
 * Builds an AC power session analysis for a time window. Dependency samples are first turned into
 * one measurement per event and passed to the state-time estimator. Each AC session the estimator
 * finds is then enriched with the power mode events and charger BIOS events that fall inside it.
 * BIOS attribute and BIOS IQ error data are added after all sessions are built, and active power
 * plan samples are added last, only when any power plan samples exist.
 */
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

public partial class PowerManagementAnalyzer 
{
    /// <summary>
    /// Identifies the AC power sessions within the specified timeframe, and classifies the sessions by PowerMode, adapter Wattage and chargerBiosEventInfo
    /// </summary>
    /// <param name="dependencies"></param>
    /// <param name="fromTime"></param>
    /// <param name="toTime"></param>
    /// <returns></returns>
    AcSessionAnalysis Analyze(AcSessionAnalyzerDependencies dependencies, DateTimeOffset fromTime, DateTimeOffset toTime)
    {
        AcSessionAnalysis analysis = new();

        // The ServiceStatus default collection interval is passed to Estimate as the time step for
        // the event series.
        var deltaTime = new Datatypes.ServiceStatus().Metadata.DefaultCollectionInterval;

        //Convert dependecy samples to one measurement per event
        var events = ConvertSamples(dependencies, fromTime, toTime);

        //estimate the AC power condition states from the events
        void logMessage(string msg) => _log.Trace($"{BaseAcSessionAnalyzerDependencies.Category}: " + msg);
        // Sessions are read from the first returned state, and logMessage prefixes each trace with
        // the dependency category.
        var (acPowerConditionState, estimatedAcPowerConditionState, unknownAcPowerConditionState) = Estimate(fromTime, toTime, events, deltaTime, logMessage);

        //extract all the AC power sesssions and populate AcSessions in analysis
        foreach (Torritix.TechHub.Common.Utilities.Helpers.StateTimeEstimationHelper.StateContext.Session session in acPowerConditionState.Sessions)
        {
            // Both filters below use inclusive bounds, so an event stamped exactly where one
            // session ends and the next begins is attached to both sessions.
            AcSession acPowerSession = new()
            {
                StartTime = session.StartTime.ToTimestamp(),
                EndTime = session.EndTime.ToTimestamp(),
            };

            //fill acpower session with power mode data for this session
            acPowerSession.PowerModes.AddRange(dependencies.EffectivePowerModeEvent
                .Where(x => x.Timestamp >= session.StartTime && x.Timestamp <= session.EndTime)
                ?.Select(x => new PowerMode
                {
                    CollectionTimestamp = x.Timestamp.ToTimestamp(),
                    EffectivePowerMode = x.Data.EffectivePowerMode
                }) ?? []);

            //fill charger bios events
            var chargerBiosEvents = dependencies.ChargerBiosEventInfo
                .Where(x => x.Timestamp >= session.StartTime && x.Timestamp <= session.EndTime)
                ?.OrderByDescending(x => x.Timestamp);
            if (chargerBiosEvents is not null)
            {
                // Events are sorted newest first, so the null-or-zero checks below keep the latest
                // non-zero wattage. For example, an older event with 65 and a newer one with 90
                // yield 90; if the newer one reports 0, the older 65 is used.
                foreach (ChargerBiosEventInfo chargerBiosEventInfo in chargerBiosEvents.Where(x => x?.Data is not null)?.Select(x => x.Data) ?? new List<ChargerBiosEventInfo>())
                {
                    //choose the latest value for both the wattage values 
                    if ((acPowerSession.InsertedAdaptorWattage is null or 0))
                    {
                        // An older event fills this only if every newer event left it null or 0.
                        acPowerSession.InsertedAdaptorWattage = chargerBiosEventInfo.AttachedAdapterWattage;
                    }
                    if ((acPowerSession.MinimumRequiredWattage is null or 0))
                    {
                        acPowerSession.MinimumRequiredWattage = chargerBiosEventInfo.MinimumRequiredAdapterWattage;
                    }

                    //append causes that haven't been added yet
                    if (chargerBiosEventInfo.Causes?.Any() == true)
                    {
                        // Except drops causes already recorded and also repeats within this
                        // event's list, so each cause appears once, in newest-event-first order.
                        var newCauses = chargerBiosEventInfo.Causes?.Except(acPowerSession.ChargerEventCauses);
                        if (newCauses is not null)
                        {
                            acPowerSession.ChargerEventCauses.AddRange(newCauses);
                        }
                    }
                }
            }           
            // Sessions are added in the order the estimator returns them.
            analysis.AcSessions.Add(acPowerSession);
        }

        FilterAndPopulateBiosAttributes(analysis, dependencies);
        analysis.BiosIqErrorInfos.AddRange(DiagnosticsBiosIqGenericEvent(dependencies, fromTime, toTime));

        // When PowerPlan is null or empty, the analysis is returned without power plan settings.
        if (!(dependencies.PowerPlan?.Any() == true))
        {
            return analysis;
        }

        // Only samples whose data is marked active are kept, each with its own collection
        // timestamp. For example, three samples with one active yield one setting.
        analysis.PowerPlanSettings.AddRange(
            dependencies.PowerPlan.Where(x => x.Data?.Active == true).Select(x => new PowerPlanSetting()
            {
                CollectionTimestamp = x.Timestamp.ToTimestamp(),
                PowerPlans = x.Data
            }));

        return analysis;
    }

}
