using Torritix.TechHub.AnalyticsDatatypes;

namespace Torritix.TechHub.Plugins
{
    public partial class PowerManagementAnalyzer
    {
        /// <summary>
        /// Base of the AC session analysis's dependencies; its category heads the analysis's trace messages.
        /// </summary>
        private abstract record BaseAcSessionAnalyzerDependencies
        {
            public const string Category = nameof(AcSessionAnalysis);
        }

        private partial record AcSessionAnalyzerDependencies : BaseAcSessionAnalyzerDependencies;
    }
}
