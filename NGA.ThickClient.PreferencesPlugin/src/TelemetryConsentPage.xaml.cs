using System.Windows.Controls;
using CommunityToolkit.Mvvm.DependencyInjection;

namespace NGA.ThickClient.PreferencesPlugin
{
  /// <summary>
  /// The telemetry consent page; its view model comes from its plugin's container.
  /// </summary>
  public partial class TelemetryConsentPage : UserControl
  {
    public TelemetryConsentPage()
    {
      InitializeComponent();
      DataContext = TelemetryConsentPagePlugin.TelemetryConsentPagePluginIoc.GetService<ITelemetryConsentViewModel>();
    }
  }
}
