using Microsoft.Win32;
using NGA.Manager.Interfaces;
using Torritix.Client.Framework.Common.Annotations;
using Torritix.Client.Framework.Interfaces;
using Torritix.TechHub.Sdk.Common.Utilities.Helpers;

namespace Torritix.NGA.Manager;

/// <summary>
/// Answers whether the user consented to telemetry: the value that the client's preferences store
/// (HKLM\SOFTWARE\Torritix\DCFShared\Telemetry, TelemetryConsent). While the plugin runs, the value is read again every
/// <see cref="ConfigurationManager.WatchInterval"/>, as the SDK's configuration manager watches its values; a read that
/// finds another value than the last one raises <see cref="TelemetryConsentChanged"/>.
/// </summary>
[Plugin("{3B0E026C-40B7-4914-9067-42BEDCE5609F}", "Telemetry Consent Plugin", Version = "3.6.7.9056", Description = "Provides the user's telemetry consent")]
[PublishedInterface(typeof(ITelemetryConsent))]
public class TelemetryConsent : BaseAgentPlugin, ITelemetryConsent
{
    internal const string TelemetryKey = "SOFTWARE\\Torritix\\DCFShared\\Telemetry";
    internal const string ConsentValue = "TelemetryConsent";

    private readonly Func<bool> _readConsent;
    private readonly object _sync = new();
    private bool? _lastConsent;
    private Timer _watch;
    private bool _readFailing;

    public TelemetryConsent(IAgent agent)
        : this(agent, ReadRegistryConsent)
    {
    }

    internal TelemetryConsent(IAgent agent, Func<bool> readConsent)
        : base(agent, "TelemetryConsent")
    {
        _readConsent = readConsent;
    }

    public event EventHandler TelemetryConsentChanged;

    public Task<TelemetryConsentResult> GetTelemetryConsentAsync(CancellationToken ct = default)
    {
        ct.ThrowIfCancellationRequested();
        bool consent;
        try
        {
            consent = _readConsent();
        }
        catch (Exception e)
        {
            throw new GetTelemetryConsentException("The telemetry consent could not be read", e);
        }

        bool? previous;
        lock (_sync)
        {
            previous = _lastConsent;
            _lastConsent = consent;
        }

        if (previous.HasValue && previous != consent)
        {
            Log.Info("Telemetry consent changed to {0}", consent);
            TelemetryConsentChanged?.Invoke(this, EventArgs.Empty);
        }

        return Task.FromResult(new TelemetryConsentResult(consent));
    }

    protected override void OnPluginStarting()
    {
        _watch = new Timer(_ => ReadAgain(), null, TimeSpan.Zero, ConfigurationManager.WatchInterval);
    }

    protected override void OnPluginStopping()
    {
        _watch?.Dispose();
    }

    /// <summary>
    /// A read that fails is logged once until a read succeeds again.
    /// </summary>
    private void ReadAgain()
    {
        try
        {
            GetTelemetryConsentAsync();
            _readFailing = false;
        }
        catch (GetTelemetryConsentException e)
        {
            if (!_readFailing)
            {
                Log.Warning(e, "The telemetry consent could not be read; its changes are not seen until it can");
            }

            _readFailing = true;
        }
    }

    private static bool ReadRegistryConsent()
    {
        using RegistryKey key = Registry.LocalMachine.OpenSubKey(TelemetryKey);
        return key?.GetValue(ConsentValue) switch
        {
            int number => number != 0,
            string text when bool.TryParse(text, out bool flag) => flag,
            string text when int.TryParse(text, out int number) => number != 0,
            _ => false,
        };
    }
}
