/*
 * Declares the collected sample streams that the AC session analysis draws on: boot, restart and
 * shutdown, service status, power source and its change events, power plan, effective power mode
 * events, BIOS generic events, BIOS attributes, and charger BIOS events. Each stream is an
 * enumerable of CollectionSample wrappers, bundled into a record that carries the
 * analysis-dependencies attribute.
 */
namespace Torritix.TechHub.Plugins
{
    using System.Collections.Generic;
    using Torritix.TechHub.Common;
    using Torritix.TechHub.Common.Attributes;
    using Torritix.TechHub.Common.Utilities.BaseClasses;
    using Torritix.TechHub.Datatypes;
    using Torritix.TechHub.Sdk.Common;
    using Torritix.TechHub.Sdk.Common.Identifiers;

    /// <summary>
    /// Part of the Power Management Analyzer Plugin
    /// * Perform analysis on the AcSessionAnalysis
    /// </summary>
    public partial class PowerManagementAnalyzer
    {
        [BaseAnalyzer.AnalysisDependencies]
        private partial record AcSessionAnalyzerDependencies(
            IEnumerable<CollectionSample<OsBootInfo>> OsBootInfo,
            IEnumerable<CollectionSample<OsRestartShutdownInfo>> OsRestartShutdownInfo,
            IEnumerable<CollectionSample<ServiceStatus>> ServiceStatus,
            IEnumerable<CollectionSample<PowerSource>> PowerSource,
            IEnumerable<CollectionSample<PowerSourceChangeEvent>> PowerSourceChangeEvent,
            IEnumerable<CollectionSample<PowerPlan>> PowerPlan,
            IEnumerable<CollectionSample<EffectivePowerModeEvent>> EffectivePowerModeEvent,
            IEnumerable<CollectionSample<BiosIqGenericEvent>> BiosIqGenericEvent,
            IEnumerable<CollectionSample<BiosAttributes>> BiosAttributes,
            IEnumerable<CollectionSample<ChargerBiosEventInfo>> ChargerBiosEventInfo);
        /// <summary>
        /// AC session messages go to the shared logger at trace level only.
        /// </summary>
        private void LogAcSession(string s) => this._log.Trace(s);
    }
}
