/*
 * Supplies the descriptive metadata for the ApplicationAnalysis datatype through the
 * IMetadataProvider interface. It builds one static metadata object with the datatype's
 * identifier, name, version, commodity type, state, proto filename and the list of datatypes it
 * depends on, then returns that object from every instance.
 */
using Torritix.TechHub.Datatypes;
using Torritix.TechHub.Metadata;
using Torritix.TechHub.Metadata.Interfaces;
using Torritix.TechHub.Sdk.Common.Identifiers;
using Torritix.TechHub.Sdk.Metadata;
using System;
using System.Collections.Generic;

namespace Torritix.TechHub.AnalyticsDatatypes
{
    public partial class ApplicationAnalysis : IMetadataProvider<Torritix.TechHub.Metadata.AnalysisDatatypeMetadata>
    {
        /// <summary>
        /// The dependency list pairs each datatype with a retrieval option: Last for process and
        /// foreground-application data, LastDay for crash, hang and AI accelerator data. The
        /// integer argument is 1 only for ProcessInformationSet. Description is set by the object
        /// initializer after the constructor runs.
        /// </summary>
        private static Torritix.TechHub.Metadata.AnalysisDatatypeMetadata _metadata =
            new AnalysisDatatypeMetadata
                (
                datatypeId: new DatatypeId("{0f204b0f-5ae5-4ddb-b5e2-7b1015dfc105}"),
                datatypeName: "ApplicationAnalysis",
                typeVersion: new Version(1, 1, 0, 0),
                commodityType: CommodityType.ReliabilityAvailablilityServiceability,
                datatypeState: DatatypeState.PilotReady,
                filename: "ApplicationAnalysis.proto",
                dependencyRules: new List<DependencyRulesBase>()
                    {
                        new CollectionDependencyRule<ProcessInformationSet>        (Torritix.TechHub.Metadata.Interfaces.RetrievalOptions.Last   , 1),
                        new CollectionDependencyRule<ForegroundApplicationInfo>    (Torritix.TechHub.Metadata.Interfaces.RetrievalOptions.Last   , 0),
                        new CollectionDependencyRule<ApplicationCrashEvent>        (Torritix.TechHub.Metadata.Interfaces.RetrievalOptions.LastDay, 0),
                        new CollectionDependencyRule<ApplicationHangEvent>         (Torritix.TechHub.Metadata.Interfaces.RetrievalOptions.LastDay, 0),
                        new CollectionDependencyRule<AIAcceleratorStaticInfo>      (Torritix.TechHub.Metadata.Interfaces.RetrievalOptions.LastDay, 0),
                    }
                )
            { Description = "Application data analysis" };

        /// <summary>
        /// Every instance returns the same static object, so the result does not depend on any
        /// instance state.
        /// </summary>
        public Torritix.TechHub.Metadata.AnalysisDatatypeMetadata Metadata => _metadata;
    }
}
