using System.Windows.Controls;
using CommunityToolkit.Mvvm.DependencyInjection;

namespace NGA.ThickClient.PreferencesPlugin
{
  /// <summary>
  /// The telemetry consent page shown at the first launch; its view model comes from its plugin's
  /// container.
  /// </summary>
  public partial class TelemetryConsentFirstLaunch : UserControl
  {
    public TelemetryConsentFirstLaunch()
    {
      InitializeComponent();
      DataContext = TelemetryConsentFirstLaunchPlugin.TelemetryConsentFirstLaunchPluginIoc.GetService<ITelemetryConsentViewModel>();
    }
  }
}
