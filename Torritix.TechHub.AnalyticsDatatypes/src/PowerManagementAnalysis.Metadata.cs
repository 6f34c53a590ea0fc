using Torritix.TechHub.Datatypes;
using Torritix.TechHub.Metadata;
using Torritix.TechHub.Metadata.Interfaces;
using Torritix.TechHub.Sdk.Common.Identifiers;
using Torritix.TechHub.Sdk.Metadata;
using System;
using System.Collections.Generic;

namespace Torritix.TechHub.AnalyticsDatatypes
{
    /// <summary>
    /// The metadata of the analyses that the power management analyzer (015) computes. Each lists the collection
    /// datatypes of its analysis method's dependencies; the AC session analysis, like the battery session analysis,
    /// needs one ServiceStatus sample.
    /// </summary>
    public sealed partial class AcSessionAnalysis : IMetadataProvider<AnalysisDatatypeMetadata>
    {
        private static readonly AnalysisDatatypeMetadata _metadata =
            new AnalysisDatatypeMetadata
                (
                datatypeId: new DatatypeId("{79555277-9de4-4a23-9e72-1875bdbdd255}"),
                datatypeName: "AcSessionAnalysis",
                typeVersion: new Version(1, 0, 0, 0),
                commodityType: CommodityType.Analysis,
                datatypeState: DatatypeState.Preliminary,
                filename: "AcSessionAnalysis.proto",
                dependencyRules: new List<DependencyRulesBase>()
                    {
                        new CollectionDependencyRule<OsBootInfo>(RetrievalOptions.Last24Hours, 0),
                        new CollectionDependencyRule<OsRestartShutdownInfo>(RetrievalOptions.Last24Hours, 0),
                        new CollectionDependencyRule<ServiceStatus>(RetrievalOptions.LastFile, 1),
                        new CollectionDependencyRule<PowerSource>(RetrievalOptions.LastFile, 0),
                        new CollectionDependencyRule<PowerSourceChangeEvent>(RetrievalOptions.Last24Hours, 0),
                        new CollectionDependencyRule<PowerPlan>(RetrievalOptions.LastFile, 0),
                        new CollectionDependencyRule<EffectivePowerModeEvent>(RetrievalOptions.Last24Hours, 0),
                        new CollectionDependencyRule<BiosIqGenericEvent>(RetrievalOptions.Last24Hours, 0),
                        new CollectionDependencyRule<BiosAttributes>(RetrievalOptions.LastFile, 0),
                        new CollectionDependencyRule<ChargerBiosEventInfo>(RetrievalOptions.Last24Hours, 0),
                    }
                )
            { Description = "AC session data analysis" };

        public AnalysisDatatypeMetadata Metadata => _metadata;
    }

    public sealed partial class LidStateAnalysis : IMetadataProvider<AnalysisDatatypeMetadata>
    {
        private static readonly AnalysisDatatypeMetadata _metadata =
            new AnalysisDatatypeMetadata
                (
                datatypeId: new DatatypeId("{cee9aee7-25f3-406a-8ff3-1acc03e054eb}"),
                datatypeName: "LidStateAnalysis",
                typeVersion: new Version(1, 0, 0, 0),
                commodityType: CommodityType.Analysis,
                datatypeState: DatatypeState.Preliminary,
                filename: "PowerManagementAnalysis.proto",
                dependencyRules: new List<DependencyRulesBase>()
                    {
                        new CollectionDependencyRule<OsBootInfo>(RetrievalOptions.Last24Hours, 0),
                        new CollectionDependencyRule<OsRestartShutdownInfo>(RetrievalOptions.Last24Hours, 0),
                        new CollectionDependencyRule<ServiceStatus>(RetrievalOptions.LastFile, 0),
                        new CollectionDependencyRule<LidState>(RetrievalOptions.LastFile, 0),
                        new CollectionDependencyRule<LidStateChangeEvent>(RetrievalOptions.Last24Hours, 0),
                    }
                )
            { Description = "Lid state data analysis" };

        public AnalysisDatatypeMetadata Metadata => _metadata;
    }

    public sealed partial class SuspendAndShutdownAnalysis : IMetadataProvider<AnalysisDatatypeMetadata>
    {
        private static readonly AnalysisDatatypeMetadata _metadata =
            new AnalysisDatatypeMetadata
                (
                datatypeId: new DatatypeId("{08f03af0-64c9-4f4d-8416-287cbb9c011c}"),
                datatypeName: "SuspendAndShutdownAnalysis",
                typeVersion: new Version(1, 0, 0, 0),
                commodityType: CommodityType.Analysis,
                datatypeState: DatatypeState.Preliminary,
                filename: "PowerManagementAnalysis.proto",
                dependencyRules: new List<DependencyRulesBase>()
                    {
                        new CollectionDependencyRule<SuspendResumeEvent>(RetrievalOptions.Last24Hours, 0),
                        new CollectionDependencyRule<OsBootInfo>(RetrievalOptions.Last24Hours, 0),
                        new CollectionDependencyRule<OsRestartShutdownInfo>(RetrievalOptions.Last24Hours, 0),
                    }
                )
            { Description = "Modern standby, suspend and shutdown data analysis" };

        public AnalysisDatatypeMetadata Metadata => _metadata;
    }
}
