using System;
using Torritix.Client.Framework.UX.WPF;
using NGA.ThickClient.Interfaces;
using NGA.ThickClient.PreferencesPlugin.Interfaces;

namespace NGA.ThickClient.PreferencesPlugin
{
  /// <summary>
  /// The preferences plugin, holding the services that the telemetry consent pages share with it.
  /// </summary>
  public interface INgaPreferencesPlugin : IConsolePagePlugin, IThickClientPlugin, IDisposable
  {
    IPrivacyHtmlStorage PrivacyHtmlStorage { get; }

    ITelemetryConsentService TelemetryConsentService { get; }

    IDispatcherWrapper DispatcherWrapper { get; }
  }
}
