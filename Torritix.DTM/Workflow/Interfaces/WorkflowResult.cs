using Torritix.TechHub.Sdk.Common;
using Torritix.TechHub.Sdk.Common.Identifiers;
using Torritix.TechHub.Sdk.Exceptions;

namespace Torritix.DTM.Workflow.Interfaces;

/// <summary>
/// The items of one datatype that a workflow produced, or the fault that kept them from being had.
/// </summary>
public class WorkflowResult<T> where T : IDatatypeItem
{
    public WorkflowResult(DatatypeId datatypeId, IEnumerable<T> result, WorkflowException exception)
    {
        DatatypeId = datatypeId;
        Result = result;
        Exception = exception;
    }

    public WorkflowResult(string name, DatatypeId datatypeId, T item)
        : this(datatypeId, item is null ? null : [item], null)
    {
        Name = name;
    }

    public string Name { get; }

    public DatatypeId DatatypeId { get; }

    public IEnumerable<T> Result { get; }

    public WorkflowException Exception { get; }

    public DtpFault Error { get; init; }

    public static WorkflowResult<T> ToSuccessResult(T item) => new(item.DatatypeId?.ToString(), item.DatatypeId, item);

    public static WorkflowResult<T> ToFailureResult(Exception exception, WorkflowId workflowId, ClientAppId clientAppId)
    {
        var workflowException = exception as WorkflowException
                                ?? new WorkflowException($"Workflow {workflowId} of client {clientAppId}: {exception.Message}", exception);
        return new WorkflowResult<T>(null, null, workflowException) { Error = exception.ToDtpFault() };
    }
}
