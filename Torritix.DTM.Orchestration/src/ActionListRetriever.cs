using Newtonsoft.Json;
using Torritix.TechHub.Common;
using Torritix.TechHub.Platform.Common;
using Torritix.TechHub.Sdk.Common.Utilities.Helpers;
using Torritix.TechHub.Sdk.Common.Utilities.Logging;

namespace Torritix.DTM.Orchestration;

/// <summary>
/// Finds the datatypes that the orchestrator acts on at a time of day.
/// </summary>
public interface IActionListRetriever
{
    Task<(IEnumerable<ActionElement> DataTypes, ActionPriority? Priority)> RetrieveAsync(ActionType action, ActionTime time, CancellationToken ct);
}

/// <summary>
/// Reads the orchestrator's action list, the embedded <c>ActionList.json</c>: entries of an action, a time, the
/// datatypes' names and an optional priority. An action at a time that no entry names has no datatypes.
/// </summary>
public class ActionListRetriever(IDtpLog log) : IActionListRetriever
{
    private const string ActionListResource = "ActionList.json";
    private readonly Lazy<List<Entry>> _entries = new(() => Load(new AssemblyResourceHelper(typeof(ActionListRetriever).Assembly)));

    public Task<(IEnumerable<ActionElement> DataTypes, ActionPriority? Priority)> RetrieveAsync(ActionType action, ActionTime time, CancellationToken ct)
    {
        ct.ThrowIfCancellationRequested();
        var entries = _entries.Value.Where(e => e.Action == action && e.Time == time).ToList();
        IEnumerable<ActionElement> datatypes = entries
            .SelectMany(e => e.Datatypes)
            .Select(name => new ActionElement(DatatypeMetadataVault.GetDatatypeId(name), Torritix.TechHub.Sdk.Common.Identifiers.ItemId.All))
            .ToList();
        log?.Trace($"{action} at {time}: {string.Join(", ", entries.SelectMany(e => e.Datatypes))}");
        return Task.FromResult((datatypes, entries.Select(e => e.Priority).FirstOrDefault(p => p.HasValue)));
    }

    private static List<Entry> Load(IAssemblyResourceHelper resources)
    {
        using var stream = resources.GetStream(ActionListResource) ?? throw new InvalidOperationException($"Resource '{ActionListResource}' not found");
        using var reader = new StreamReader(stream);
        return JsonConvert.DeserializeObject<List<Entry>>(reader.ReadToEnd());
    }

    private sealed record Entry(ActionType Action, ActionTime Time, List<string> Datatypes, ActionPriority? Priority);
}
