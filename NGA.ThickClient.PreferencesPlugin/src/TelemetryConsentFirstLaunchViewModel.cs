using System.Windows.Input;
using CommunityToolkit.Mvvm.Input;
using Torritix.Client.Framework.Common;
using NGA.ThickClient.PreferencesPlugin.Interfaces;

namespace NGA.ThickClient.PreferencesPlugin
{
  /// <summary>
  /// The consent page shown at the first launch; continuing leaves it for the home page, and
  /// leaving it stores the choice.
  /// </summary>
  public class TelemetryConsentFirstLaunchViewModel : TelemetryConsentViewModelBase
  {
    private readonly IConsole _console;

    public TelemetryConsentFirstLaunchViewModel(IConsole console, ITelemetryConsentService telemetryConsentService, IPrivacyHtmlStorage privacyHtmlStorage)
      : base(telemetryConsentService, privacyHtmlStorage)
    {
      _console = console;
      ContinueCommand = new RelayCommand(_console.ShowHomePage);
      GetTelemetryPreferences();
    }

    public ICommand ContinueCommand { get; }
  }
}
