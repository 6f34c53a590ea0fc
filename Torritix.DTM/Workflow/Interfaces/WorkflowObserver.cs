using Torritix.TechHub.Sdk.Common.Identifiers;
using Torritix.TechHub.Sdk.Common.Utilities.Logging;

namespace Torritix.DTM.Workflow.Interfaces;

/// <summary>
/// What a workflow observer hands each status change on to.
/// </summary>
public interface IWorkflowObserverActionProvider<in T>
{
    void WorkflowStatusChanged(T args);
}

/// <summary>
/// Observes the workflows of a client (registered with <see cref="IWorkflowManager.RegisterObserverAsync"/>) and hands
/// each status change to its provider.
/// </summary>
public class WorkflowObserver(ClientAppId clientAppId, IWorkflowObserverActionProvider<WorkflowStatusChangeEventArgs> provider, IDtpLog log)
    : IObserver<WorkflowStatusChangeEventArgs>
{
    public ClientAppId ClientAppId { get; } = clientAppId;

    public void OnNext(WorkflowStatusChangeEventArgs value) => provider.WorkflowStatusChanged(value);

    public void OnError(Exception error) => log?.Error(error, $"Workflow notifications of client {ClientAppId} failed");

    public void OnCompleted() => log?.Trace($"Workflow notifications of client {ClientAppId} completed");
}
