/*
 * Groups the sample sequences the power-management analyzer's analyses take as input into
 * dependency records. The battery and lid records share boot, restart/shutdown and service-status
 * samples. The AC record gets no members in this file.
 */
using Torritix.TechHub.Common.Attributes;
using Torritix.TechHub.Common.Utilities.BaseClasses;
using Torritix.TechHub.Common.Utilities.Extensions;
using Torritix.TechHub.Datatypes;
using Torritix.TechHub.Exceptions;
using Torritix.TechHub.Metadata;

namespace Torritix.TechHub.Plugins;

public partial class PowerManagementAnalyzer : BaseAnalyzerPlugin
{   
	/// <summary>
	/// Beyond the three shared inputs, the battery record adds power-source state samples and
	/// power-source change events, where the lid record adds lid state samples and lid change
	/// events.
	/// </summary>
	[AnalysisDependencies]
	private record BatterySessionAnalyzerDependencies(IEnumerable<CollectionSample<OsBootInfo>> OsBootInfo,
			IEnumerable<CollectionSample<OsRestartShutdownInfo>> OsRestartShutdownInfo,
			IEnumerable<CollectionSample<ServiceStatus>> ServiceStatus,
			IEnumerable<CollectionSample<PowerSource>> PowerSource,
			IEnumerable<CollectionSample<PowerSourceChangeEvent>> PowerEvent);
	
	[AnalysisDependencies]
	private partial record LidStateAnalyzerDependencies(IEnumerable<CollectionSample<OsBootInfo>> OsBootInfo,
		IEnumerable<CollectionSample<OsRestartShutdownInfo>> OsRestartShutdownInfo,
		IEnumerable<CollectionSample<ServiceStatus>> ServiceStatus,
		IEnumerable<CollectionSample<LidState>> LidState,
		IEnumerable<CollectionSample<LidStateChangeEvent>> LidEvent);

	private partial record AcSessionAnalyzerDependencies;

}
