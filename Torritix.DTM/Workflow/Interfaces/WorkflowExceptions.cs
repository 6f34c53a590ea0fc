using Torritix.TechHub.Sdk.Common.Identifiers;
using Torritix.TechHub.Sdk.Exceptions;

namespace Torritix.DTM.Workflow.Interfaces;

/// <summary>
/// A workflow request could not be served.
/// </summary>
public class WorkflowException : DtpException
{
    public WorkflowException(string message) : base(message) { }

    public WorkflowException(Exception innerException) : base(innerException.Message, innerException) { }

    public WorkflowException(string message, Exception innerException) : base(message, innerException) { }
}

/// <summary>
/// A workflow with the same client workflow id and version is not yet in a terminal state.
/// </summary>
public class WorkflowInstanceAlreadyExistsException(WorkflowId workflowInstanceId)
    : WorkflowException($"Workflow {workflowInstanceId} with the same client workflow id and version already exists")
{
    public WorkflowId WorkflowInstanceId { get; } = workflowInstanceId;
}

/// <summary>
/// The client already has a workflow.
/// </summary>
public class WorkflowAppLimitException(string message) : WorkflowException(message);

/// <summary>
/// The workflow definition can't be read or used.
/// </summary>
public class WorkflowConfigurationException : WorkflowException
{
    public WorkflowConfigurationException(string message) : base(message) { }

    public WorkflowConfigurationException(string message, Exception innerException) : base(message, innerException) { }
}

public class WorkflowFailedException(string message) : WorkflowException(message);

public class WorkflowCanceledException(string message) : WorkflowException(message);

public class WorkflowIncompleteException(string message) : WorkflowException(message);

/// <summary>
/// The datatype was not part of the batch that the workflow ran.
/// </summary>
public class NotPartOfBatchExecutionException(string message) : WorkflowException(message);
