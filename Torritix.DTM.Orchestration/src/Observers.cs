using Torritix.TechHub.Common;
using Torritix.TechHub.Common.PluginInterfaces.Analytics;
using Torritix.TechHub.Instrumentation;
using Torritix.TechHub.Sdk.Common.Utilities.Logging;

namespace Torritix.DTM.Orchestration;

/// <summary>
/// Uploads each alert of its datatype as it is raised, as that day's alert bundle.
/// </summary>
public class RealtimeAlertObserver(
    Type datatypeType,
    Func<IEnumerable<AlertDatatypeWithItem>, BundleType, DateOnly, CancellationToken, Task> upload,
    IDtpLog log,
    CancellationToken ct) : IObserver<IAlertDatatypeItem>
{
    public void OnCompleted()
    {
    }

    public void OnError(Exception error) => log?.Error(error, $"{nameof(RealtimeAlertObserver)}({datatypeType.Name})");

    public async void OnNext(IAlertDatatypeItem value)
    {
        try
        {
            await upload([new AlertDatatypeWithItem(datatypeType, value)], BundleType.Alert, DateOnly.FromDateTime(DateTime.Now), ct).ConfigureAwait(false);
        }
        catch (Exception ex)
        {
            log?.Error(ex, $"{nameof(RealtimeAlertObserver)}({datatypeType.Name}): upload failed");
        }
    }
}

/// <summary>
/// Hands the suspend and resume events that the instrumentation streams to the orchestrator.
/// </summary>
public class SuspendResumeEventObserver(Action<DatatypeStreamingArg> onNext) : IObserver<DatatypeStreamingArg>
{
    public void OnCompleted()
    {
    }

    public void OnError(Exception error)
    {
    }

    public void OnNext(DatatypeStreamingArg value) => onNext(value);
}
