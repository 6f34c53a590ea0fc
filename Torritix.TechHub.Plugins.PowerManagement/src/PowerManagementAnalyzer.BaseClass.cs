using Torritix.TechHub.Common.Attributes;
using Torritix.TechHub.Common.Utilities.BaseClasses;

namespace Torritix.TechHub.Plugins;

public partial class PowerManagementAnalyzer : BaseAnalyzerPlugin
{
}
