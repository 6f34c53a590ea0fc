namespace Torritix.TechHub.Plugins
{
    using Torritix.TechHub.Common.Attributes;

    /// <summary>
    /// Part of the Power Management Analyzer Plugin
    /// * Perform analysis on the Lid state
    /// </summary>
    public partial class PowerManagementAnalyzer
    {
        /// <summary>
        /// Lid-state trace messages use the shared analyzer log at trace level.
        /// </summary>
        private void LogLidState(string s) => this._log.Trace(s);
    }
}
