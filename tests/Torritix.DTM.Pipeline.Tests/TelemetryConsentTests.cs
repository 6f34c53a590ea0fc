using Torritix.NGA.Manager;
using Xunit;

namespace Torritix.DTM.Pipeline.Tests;

public class TelemetryConsentTests
{
    [Fact]
    public void AChangeOfTheStoredConsentIsToldWhileNobodyAsks()
    {
        bool stored = false;
        using var read = new ManualResetEventSlim();
        using var changed = new ManualResetEventSlim();
        var plugin = new TelemetryConsent(null, () =>
        {
            // The value is taken before the test is told, so the first read never sees the change.
            bool value = Volatile.Read(ref stored);
            read.Set();
            return value;
        });
        plugin.TelemetryConsentChanged += (_, _) => changed.Set();
        plugin.OnStartPlugin();
        try
        {
            Assert.True(read.Wait(TimeSpan.FromSeconds(30)), "the consent was not read on start");
            Volatile.Write(ref stored, true);

            Assert.True(changed.Wait(TimeSpan.FromSeconds(30)), "the change was not told");
        }
        finally
        {
            plugin.OnStopPlugin();
        }
    }
}
