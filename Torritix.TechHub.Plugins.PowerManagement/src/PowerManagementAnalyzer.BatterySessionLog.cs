namespace Torritix.TechHub.Plugins
{
    using Torritix.TechHub.Common;
    using Torritix.TechHub.Common.Attributes;
    using Torritix.TechHub.Common.Utilities.BaseClasses;
    using Torritix.TechHub.Datatypes;
    using Torritix.TechHub.Sdk.Common;
    using Torritix.TechHub.Sdk.Common.Identifiers;

    /// <summary>
    /// Part of the Power Management Analyzer Plugin
    /// * Perform analysis on the BatterySessionAnalysis
    /// </summary>
    public partial class PowerManagementAnalyzer
    {
        /// <summary>
        /// Battery-session trace messages are written at trace level to the same log as the other
        /// analyses.
        /// </summary>
        private void LogBatterySession(string s) => this._log.Trace(s);
    }
}
