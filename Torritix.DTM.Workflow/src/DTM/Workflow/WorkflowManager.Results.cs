using System.Runtime.CompilerServices;
using Torritix.DTM.Workflow.Interfaces;
using Torritix.TechHub.Common.PluginInterfaces.Analytics;
using Torritix.TechHub.Common.PluginInterfaces.Instrumentation;
using Torritix.TechHub.Sdk.Common;
using Torritix.TechHub.Sdk.Common.Identifiers;
using Torritix.TechHub.Sdk.Common.PluginInterfaces.DataManager;

namespace Torritix.DTM.Workflow;

public partial class WorkflowManager
{
    /// <summary>
    /// The stored items that the client's workflow produced, of all its datatypes or of the given ones, read by the
    /// plugin's retrieve function from the rows the workflow saved for them.
    /// </summary>
    private IAsyncEnumerable<T> RetrieveDatatypesAsync<T>(ClientAppId clientAppId, WorkflowId workflowId, string pluginId,
        Func<IDataManager, IEnumerable<long>, CancellationToken, IAsyncEnumerable<T>> retrieveSavedData, CancellationToken ct)
        where T : IDatatypeItem =>
        RetrieveDatatypesAsync(clientAppId, workflowId, pluginId, null, retrieveSavedData, ct);

    private async IAsyncEnumerable<T> RetrieveDatatypesAsync<T>(ClientAppId clientAppId, WorkflowId workflowId, string pluginId,
        IEnumerable<DatatypeId> datatypeIds, Func<IDataManager, IEnumerable<long>, CancellationToken, IAsyncEnumerable<T>> retrieveSavedData,
        [EnumeratorCancellation] CancellationToken ct)
        where T : IDatatypeItem
    {
        var workflowRecord = await RetrieveWorkflowAsync(clientAppId, workflowId, ct).ConfigureAwait(false);
        EnsureWorkflowIsComplete(workflowRecord);
        var rowId = workflowRecord.RowId ?? throw new WorkflowException($"Workflow {workflowId} does not have a row identifier!");

        var ids = datatypeIds?.ToList();
        var requested = typeof(T) == typeof(ICollectionDatatypeItem) ? _dataManager.GetRequestedInstrumentationResultsAsync(rowId, ids, ct)
            : typeof(T) == typeof(IAlertDatatypeItem) ? _dataManager.GetRequestedAlertResultsAsync(rowId, ids, ct)
            : _dataManager.GetRequestedAnalysisResultsAsync(rowId, ids, ct);
        var rowIds = await requested.Where(r => r.rowId.HasValue).Select(r => r.rowId.Value).Distinct().ToListAsync(ct).ConfigureAwait(false);
        _log?.Trace($"Workflow {workflowId}: {rowIds.Count} rows of plugin {pluginId} to read back");

        await foreach (var item in retrieveSavedData(_dataManager, rowIds, ct).ConfigureAwait(false))
        {
            yield return item;
        }
    }
}

/// <summary>
/// The folder of the workflow manager's sources, which its log lines name.
/// </summary>
internal static class ProjectSourcePath
{
    public static string Value { get; } = Folder();

    private static string Folder([CallerFilePath] string path = "") => Path.GetDirectoryName(path);
}
