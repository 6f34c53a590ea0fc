using Torritix.TechHub.Common.Attributes;
using Torritix.TechHub.Common.Utilities.BaseClasses;

namespace Torritix.TechHub.Plugins;

[DtpPlugin("{c521ac28-c9a2-4c63-aeb2-06e417bcd3d6}", "Power Management Analyzer Plugin", "Analyze the data related to Power Management")]
public partial class PowerManagementAnalyzer : BaseAnalyzerPlugin
{
}
