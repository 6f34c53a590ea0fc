using System.Collections.Concurrent;
using Torritix.Client.Framework.Common;
using Torritix.Client.Framework.Interfaces;
using Torritix.DTM.ConfigurationManager.Interfaces;
using Torritix.DTM.Workflow.Interfaces;
using Torritix.DTM.Workflow.Loading;
using Torritix.TechHub.Analytics;
using Torritix.TechHub.Common;
using Torritix.TechHub.Common.Attributes;
using Torritix.TechHub.Exceptions;
using Torritix.TechHub.Instrumentation;
using Torritix.TechHub.Sdk.Common;
using Torritix.TechHub.Sdk.Common.Identifiers;
using Torritix.TechHub.Sdk.Common.PluginInterfaces;
using Torritix.TechHub.Sdk.Common.Utilities;
using Torritix.TechHub.Sdk.Common.Utilities.Extensions;
using Torritix.TechHub.Sdk.Common.Utilities.Helpers;
using Torritix.TechHub.Sdk.Common.Utilities.Logging;
using Torritix.TechHub.Sdk.Exceptions;
using Torritix.TechHub.Transmission;

namespace Torritix.DTM.Workflow;

/// <summary>
///     Plugin that provides workflow management and pushes workflow messages to
///     the inbound data processor.
/// </summary>
[DtpPlugin("{689DA439-A15C-4DD5-BB45-5D3732EF6DC0}", "Workflow Manager Plugin", "Provides access to workflow management")]
[PluginRequires(Id = "{8328a7f0-21b0-41cd-85bf-7e019afd273d}", Version = "3.6.7.9056", AllowDynamicResolving = true)]
[PluginRequires(Id = "{e42712de-b325-4513-961f-46d454d00e43}", Version = "3.6.7.9056", AllowDynamicResolving = true)]
[PluginRequires(Id = "{ee7a4e17-f8e0-4e69-b7c3-3ee7f245880a}", Version = "3.6.7.9056", AllowDynamicResolving = true)]
[PluginRequires(Id = "{3C9306B7-CFBE-4936-8B45-B60C8ACA7EDC}", Version = "3.6.7.9056", AllowDynamicResolving = false)]
public partial class WorkflowManager : IAgentPlugin, IFrameworkPlugin, IWorkflowManager, IInitializationNotificationSupport, IDisposable
{
	#region Constants

	private const string Name = "Workflow Manager Plugin";
	private const string LogId = "WorkflowMgr";
	private const string Description = "Provides access to workflow management";

	#endregion

	#region Fields

	private readonly IAgent _agent;
	private readonly IDtpLog _log;
	private readonly DebugEx _debugEx;
	private IDataManager _dataManager;
	private readonly Torritix.TechHub.Instrumentation.IClientRequestHandler _instrumentationCRH;
	private readonly Torritix.TechHub.Analytics.IClientRequestHandler _analyticsCRH;

	/// <summary>
	/// The AppId that the workflow manager will use to interface with Instrumentation client instances
	/// </summary>
	private readonly ClientAppId _workflowManagerAppId = ApplicationContracts.ApplicationGuid("DTMWorkflowManager");

	/// <summary>
	/// Dictionary with the following entries: ClientAppId to (WorkflowId, Workflow)
	/// </summary>
	private readonly ConcurrentDictionary<ClientAppId, (WorkflowId WorkflowId, Workflow Workflow)> _clientAppIdToDefinitionsDictionary = new();

	/// <summary>
	/// Dictionary with the following entries: WorkflowId to WorkflowTask
	/// </summary>
	private readonly ConcurrentDictionary<WorkflowId, CancellableTask> _workflowIdToTask = new();

	/// <summary>
	///  Mapping of Workflow observers to their respective client (<typeparamref key="ClientAppId"/>). This allows us to notify the
	///  Client application of changes in the workflow status.
	/// </summary>
	private readonly ConcurrentDictionary<ClientAppId, IObserver<WorkflowStatusChangeEventArgs>> _clientAppIdToWorkflowStatusObserverDictionary = new();

	/// <summary>
	/// Dictionary that stores a hashSet of workflow ID's that any given client subscribed to.
	/// </summary>
	private readonly ConcurrentDictionary<ClientAppId, HashSet<WorkflowId>> _workflowSubscriptions = new();

	/// <summary>
	///  Mapping of WorkflowIds to their current <see cref="WorkflowStatus"/>. This allows us to return a cached status
	///  if the Workflow is running inside this Manager
	/// </summary>
	private readonly ConcurrentDictionary<WorkflowId, WorkflowStatus> _workflowIdToCurrentWorkflowStatusDictionary = new();

	/// <summary>
	/// Semaphore used for thread synchronization
	/// </summary>
	private readonly SemaphoreSlim _workflowLock = new(1, 1);

	/// <summary>
	/// Event to block processing until initialization is complete
	/// </summary>
	private readonly ManualResetEventSlim _initializationEvent = new(false);
	private readonly InitializationNotificationSupport _notificationSupport;

	/// <summary>
	/// Workflow manager performance helper
	/// </summary>
	private readonly Performance _performance = new();
	private readonly TransmissionHelper _transmissionHelper;

	/// <summary>
	/// Cancelling this source cancels every operation that links its token through LinkToken.
	/// </summary>
	private readonly CancellationTokenSource _tokenSource = new();
	private readonly IWorkflowLoader _workflowLoader;

	#endregion

	#region Constructors

	/// <summary>
	/// Class constructor. Required for the plugin to get loaded by the Plugin manager.
	/// </summary>
	public WorkflowManager(IAgent agent) :
		this(agent, WorkflowLoaderFactory.Instance)
	{
	}

	public WorkflowManager(IAgent agent, IWorkflowLoaderFactory workflowLoaderFactory)
	{
		// Use client application logging.
		_log = DtpLog.Create(LogId);
		_debugEx = new DebugEx(_log);

		_agent = agent;
		_workflowLoader = workflowLoaderFactory.Create(_log);

		_analyticsCRH = PluginProxy.Create<Torritix.TechHub.Analytics.IClientRequestHandler>(agent);
		_instrumentationCRH = PluginProxy.Create<Torritix.TechHub.Instrumentation.IClientRequestHandler>(agent);
		Torritix.TechHub.Transmission.IClientRequestHandler transmissionCRH = PluginProxy.Create<Torritix.TechHub.Transmission.IClientRequestHandler>(agent);
		ITelemetryAuditFlagsProvider telemetryAuditFlagsProvider = PluginProxy.Create<ITelemetryAuditFlagsProvider>(agent);

		// Initialization completes only when the data manager, instrumentation handler and
		// analytics handler are all present. The data manager is assigned later in OnStartPlugin,
		// so the first condition is false until then.
		_notificationSupport = new InitializationNotificationSupport(this, _log, new Func<bool>[]
				{
					() => _dataManager is not null,
					() => _instrumentationCRH is not null,
					() => _analyticsCRH is not null
				});
		_notificationSupport.InitializationStateNotification += (s, e) =>
		{
			InitializationStateNotification.SafeInvoke(s, e);
			// The event is set after subscribers are notified; WaitForInitialization callers are
			// released only from here.
			_initializationEvent.Set();
		};

		_transmissionHelper = new(transmissionCRH, telemetryAuditFlagsProvider, _log);

		InitAllCollectionDatatypeIdToTypeDictionary();
		InitAllAlertDatatypeIdToTypeDictionary();
		InitAllAnalysisDatatypeIdToTypeDictionary();

		// Subscribed in the constructor so the startup notification is not missed even if plugins
		// start before OnStartPlugin runs.
		_agent.PluginManager.PluginsStarted += PluginsStarted;
	}

	#endregion

	#region IAgentPlugin Interface Methods

	/// <summary>
	/// Returns information about this plugin.
	/// </summary>
	public AgentPluginInfo GetAgentPluginInfo()
	{
		return new AgentPluginInfo
		{
			PluginName = Name,
			PluginGuid = Torritix.TechHub.Common.PluginInformation.Workflow.Manager.Guid,
			PluginVersion = "3.6.7.9056",
			PluginDescription = Description,
			PluginEnabled = true,
			PluginApiVersion = "3.6.7.9056",
		};
	}

	/// <summary>
	/// Called to start the Agent plugin.
	/// </summary>
	public void OnStartPlugin()
	{
		using IDisposable _ = _debugEx.TraceEntryAndExit();

		// Get a reference to the Data Manager
		_dataManager = _agent.PluginManager.FindPluginByType<IDataManager>();
		TransmissionRecordsContext.DataManager = _dataManager;
	}

	/// <summary>
	///     Called to stop the Agent plugin.
	/// </summary>
	public void OnStopPlugin()
	{
		using IDisposable _ = _debugEx.TraceEntryAndExit();
	}

	#endregion IAgentPlugin Methods


	/// <inheritdoc />
	public event EventHandler<InitializationStateEventArgs> InitializationStateNotification;

	/// <inheritdoc />
	public async ValueTask<InitializationState> GetCurrentInitializationStateAsync()
	{
		return await _notificationSupport.GetCurrentInitializationStateAsync().ConfigureAwait(false);
	}

	/// <summary>
	///     This method is invoked by clients to subscribe to a workflow status change.
	/// </summary>
	/// <param name="clientAppId">AppId of the client</param>
	/// <param name="statusObserver">The client workflow status observer</param>
	/// <returns>Unsubscriber interface</returns>
	public async Task<IDisposable> RegisterObserverAsync(ClientAppId clientAppId,
		IObserver<WorkflowStatusChangeEventArgs> statusObserver, CancellationToken cancellationToken)
	{
		cancellationToken.ThrowIfCancellationRequested();
		// Only one observer is kept per client; registering a second replaces the first and logs a
		// warning.
		_clientAppIdToWorkflowStatusObserverDictionary.AddOrUpdate(
			clientAppId,
			_ => statusObserver,
			(_, oldObserver) =>
			{
				_log?.Warning($"Client {clientAppId} is already registered for workflow status notifications. Overriding with new observer.");
				return statusObserver;
			});

		_log?.Trace($"Client {clientAppId} registered for workflow status notifications");

		// Search the database for workflows that the client needs notifications for
		try
		{
			// Non-terminal workflows from the client's full request history, from the earliest
			// time up to now, are resubscribed, so a client that registers again keeps receiving
			// status changes for workflows still in flight. A failure here is logged and does not
			// undo the observer registration.
			IAsyncEnumerable<WorkflowRecord> results =
				_dataManager.RetrieveClientWorkflowHistoryAsync(clientAppId,
					new TimeRange(DateTimeOffset.MinValue, DateTimeOffset.Now), cancellationToken);
			await foreach (WorkflowRecord result in results.ConfigureAwait(false))
			{
				if (!IsWorkflowInTerminalState(result.Status))
				{
					await SubscribeForNotificationAsync(clientAppId, result.WorkflowId, cancellationToken);
				}
			}
		}
		catch (Exception ex)
		{
			_log?.Error(ex, $"Failed to subscribe for notifications for client {clientAppId}");
		}

		return new Unsubscriber(clientAppId, _clientAppIdToWorkflowStatusObserverDictionary, statusObserver,
				_log);
	}

	/// <summary>
	///     This method is to subscribe a specific client for workflow <see cref="WorkflowId"/> notification. It will subscribe both
	///     the client who does not have an entry and for client that already have subscribed to previous workflows and want to subscribe
	///     for a new workflow too.
	/// </summary>
	/// <param name="clientAppId">The client app id</param>
	/// <param name="workflowId">The workflow id</param>
	/// <param name="cancellationToken">The cancellation token</param>
	/// <exception cref="WorkflowException"></exception>
	public Task SubscribeForNotificationAsync(ClientAppId clientAppId, WorkflowId workflowId,
		CancellationToken cancellationToken)
	{
		// Subscribing requires an observer registered first with RegisterObserverAsync; without
		// one there is nobody to deliver the notification to.
		if (!_clientAppIdToWorkflowStatusObserverDictionary.ContainsKey(clientAppId))
		{
			throw new WorkflowException($"Client {clientAppId} does not have a registered workflow status observer");
		}

		// The set is changed in place inside the update delegate. AddOrUpdate can run that
		// delegate more than once under contention, which is harmless here because adding an
		// existing id again leaves the set unchanged.
		_workflowSubscriptions.AddOrUpdate(
			clientAppId,
			_ => new HashSet<WorkflowId>() {workflowId},
			(_, set) =>
			{
				//add the workflow id to this client's notification list
				set.Add(workflowId);
				return set;
			});

		_log?.Trace($"Client {clientAppId} subscribed to workflow {workflowId}");

		return Task.CompletedTask;
	}

	/// <summary>
	/// Gets the status for the given Client application and Workflow, retrieving it first from the cache if available.
	/// </summary>
	/// <param name="clientAppId">The Client application to check.</param>
	/// <param name="workflowId">The WorkflowId to check.</param>
	/// <exception cref="WorkflowException">Raised when there are errors identifying the status of the given workflow.</exception>
	public async Task<WorkflowStatus> GetStatusAsync(ClientAppId clientAppId, WorkflowId workflowId, CancellationToken cancellationToken)
	{
		if (_dataManager is null) throw new WorkflowException("Data manager is not initialized");

		if (!_workflowIdToCurrentWorkflowStatusDictionary.TryGetValue(workflowId, out WorkflowStatus status))
		{
			WorkflowRecord workflow = await _dataManager.GetWorkflowAsync(workflowId, cancellationToken).ConfigureAwait(false)
			                          ?? throw new WorkflowException($"Workflow {workflowId} does not exist");

			if (workflow.ClientAppId != clientAppId)
			{
				throw new WorkflowException($"Workflow {workflowId} does not belong to client {clientAppId}");
			}

			status = workflow.Status;
		}

		// A record whose status is null is reported as unknown rather than returned as null.
		return status ?? new WorkflowUnknownStatus("Failed to get workflow status from database");
	}

	/// <summary>
	///     This method publishes notifications to the client about the workflows that needs to notify
	/// </summary>
	/// <param name="clientAppId">AppId of the client</param>
	/// <exception cref="DtpException"></exception>
	public async Task PublishPendingNotificationsForClientAsync(ClientAppId clientAppId, CancellationToken cancellationToken)
	{
		using CancellationTokenSource cts = _tokenSource.LinkToken(cancellationToken);
		CancellationToken ct = cts.Token;
		ct.ThrowIfCancellationRequested();

		// Publish the missed notification
		try
		{
			var workflowMissedNotification = await _dataManager.GetWorkflowMissedNotificationAsync(clientAppId, ct)
				.ConfigureAwait(false);
			//Publish notifications
			foreach ((WorkflowId Id, WorkflowStatus Status) notification in workflowMissedNotification)
			{
				// The status update uses the manager-wide token, not the linked token, so a caller
				// cancelling mid-loop does not stop a notification that has already begun. The
				// missed entry is deleted only after the client has been notified, so a failure in
				// between leaves it to be published again next time.
				await UpdateWorkflowStatusAndNotifyClientAsync(clientAppId, notification.Id, notification.Status, _tokenSource.Token)
					.ConfigureAwait(false);
				if (await _dataManager.DeleteWorkflowMissedNotificationAsync(clientAppId, notification.Id, ct)
					    .ConfigureAwait(false))
				{
					_log?.Info($"Deleted missed notifications after publishing to client for clientAppId {clientAppId} and workflowId {notification.Id}");
				}
				else
				{
					_log?.Info($"Could not delete missed notifications after publishing to client for clientAppId {clientAppId} and workflowId {notification.Id}");
				}
			}
		}
		catch (Exception ex)
		{
			// Any failure is logged and swallowed, so the remaining missed notifications wait for
			// the next call instead of failing the caller.
			_log?.Error($"Unable to publish missed notifications for client with AppId  {clientAppId}").Error(ex);
		}
	}

	public async Task<WorkflowId> CreateOrGetWorkflowAsync(ClientAppId clientAppId, ClientInformation clientInformation, string workflowJson, CancellationToken cancellationToken)
	{
		using CancellationTokenSource cts = _tokenSource.LinkToken(cancellationToken);
		CancellationToken ct = cts.Token;
		ct.ThrowIfCancellationRequested();

		try
		{
			// A second create request for a non-terminal workflow with the same ClientWorkflowId
			// and version returns the existing id instead of throwing, which makes this call
			// idempotent for that pair.
			return await CreateWorkflowAsync(clientAppId, clientInformation, workflowJson, ct).ConfigureAwait(false);
		}
		catch (WorkflowInstanceAlreadyExistsException ex)
		{
			return ex.WorkflowInstanceId;
		}
	}

	/// <summary>
	///     This method creates a new workflow and add it to the Workflow definition dictionary. It then subscribes the client for the
	///     specific workflow's notification.
	/// </summary>
	/// <param name="clientAppId">         AppId of the client </param>
	/// <param name="clientInformation">   Client information </param>
	/// <param name="workflowJson">        The workflow Json </param>
	/// <param name="cancellationToken">   The cancellation token</param>
	/// <exception cref="ClientAppException">
	///     If client app did not register using method <see cref="SubscribeForNotificationAsync">SubscribeForNotificationAsync</see>
	///     prior to this call
	/// </exception>
	/// <exception cref="WorkflowInstanceAlreadyExistsException">
	///     If a workflow request in a non terminal state (e.g. Pending, Running, Done) with same ClientWorkflowId and Version
	///     already exists
	/// </exception>
	/// <exception cref="WorkflowAppLimitException">
	///     If a workflow for the client has already been created, and the client is not cleaned up
	/// </exception>
	/// <exception cref="WorkflowSchemaValidationException">If the JSON does not conform to the schema</exception>
	/// <exception cref="WorkflowConfigurationException">If there are workflow definition errors</exception>
	/// <exception cref="DuplicateTelemetryTypeException">If there are duplicate telemetry types</exception>
	/// <exception cref="DuplicateTelemetryInstanceException">If there are duplicate telemetry instances </exception>
	/// <exception cref="Torritix.TechHub.Exceptions.InvalidAlertActionException">
	///     If the alert definition does not conform to the internal
	///     rules
	/// </exception>
	/// <exception cref="Torritix.TechHub.Exceptions.IncludedEventTypesAreNotSupportedExceptions">
	///     if the Included events
	///     are used for existing telemetry types (not supported for the current functionality)
	/// </exception>
	/// <returns>Task of the created workflow ID</returns>
	public async Task<WorkflowId> CreateWorkflowAsync(ClientAppId clientAppId, ClientInformation clientInformation,
		string workflowJson, CancellationToken cancellationToken)
	{
		using IDisposable _ = _debugEx.TraceEntryAndExit($"{nameof(WorkflowManager)}.{nameof(CreateWorkflowAsync)}");

		using CancellationTokenSource cts = _tokenSource.LinkToken(cancellationToken);
		CancellationToken ct = cts.Token;
		ct.ThrowIfCancellationRequested();
		
		// Blocks until the initialization notification has fired, which happens once the data
		// manager and the client request handlers are present.
		WaitForInitialization(ct);

		using Disposable workflowLock =
			await _workflowLock.DisposableWaitAsync(TimeSpan.FromMinutes(5), ct).ConfigureAwait(false);
		
		Workflow workflowConfiguration;
		try
		{
			// Parsed before any duplicate or limit check, so invalid JSON is always reported as a
			// configuration error, even for a client that would otherwise hit the limit.
			workflowConfiguration = _workflowLoader.Load(workflowJson, DateTimeOffset.Now);
		}
		catch (Exception ex)
		{
			throw new WorkflowConfigurationException(
				"Unable to parse workflow configuration json. See inner exception for more details.", ex);
		}

		// A fresh id is generated for every create; duplicates are detected by ClientWorkflowId
		// and version, never by this id.
		WorkflowId workflowId = GuidIdentifier<WorkflowId>.New();
		WorkflowId clientWorkflowId = workflowConfiguration.Telemetry.Header.ClientWorkflowId;
		string version = workflowConfiguration.Telemetry.Header.Version;

		// Check for existing row with same Clientworkflowid and version
		await foreach (WorkflowRecord workflow in _dataManager
			               .RetrieveClientWorkflowHistoryAsync(clientAppId, clientWorkflowId, version, ct)
			               .ConfigureAwait(false))
		{
			// Only terminal history rows allow a new instance with the same ClientWorkflowId and
			// version; any live row stops the create and carries its id back to the caller.
			if (!IsWorkflowInTerminalState(workflow.Status))
			{
				throw new WorkflowInstanceAlreadyExistsException(workflow.WorkflowId);
			}
		}

		// Check if client has an entry in the _clientAppIdToDefinitionsDictionary
		if (_clientAppIdToDefinitionsDictionary.ContainsKey(clientAppId))
		{
			throw new WorkflowAppLimitException(
				$"Client Application ({clientAppId}) has reached the maximum number of workflows!");
		}

		// The record is persisted before the client is subscribed and before the definition entry
		// is added, so if the write fails, no subscription or limit entry is left behind.
		long persistedWorkflowRecordId = await _dataManager.CreateWorkflowAsync(new WorkflowRecord(workflowId,
					clientAppId, workflowJson, null, null, null, null,
					clientWorkflowId, version, clientInformation.ClientName, clientInformation.ClientVersion)
				, ct).ConfigureAwait(false);

		_log?.Info($"Workflow {workflowId} created with rowId {persistedWorkflowRecordId}");

		// Register the client app to receive notifications on this workflow
		await SubscribeForNotificationAsync(clientAppId, workflowId, ct).ConfigureAwait(false);

		// Add an entry for this client in the _clientAppIdToDefinitionsDictionary
		_clientAppIdToDefinitionsDictionary.TryAdd(clientAppId, (workflowId, workflowConfiguration));
		// The pending status is published last, after the subscription exists, so the client
		// receives it.
		await UpdateWorkflowStatusAndNotifyClientAsync(clientAppId, workflowId, new WorkflowPendingStatus(), ct).ConfigureAwait(false);

		return workflowId;
	}

	/// <summary>
	///     Creates and Starts a new WorkFlow
	/// </summary>
	/// <param name="clientAppId">         AppId of the client </param>
	/// <param name="clientInformation">   Client information </param>
	/// <param name="workflowJson">        The workflow Json </param>
	/// <param name="cancellationToken">   The cancellation token</param>
	/// <exception cref="ClientAppException">
	///     If client app did not register using method <see cref="SubscribeForNotificationAsync">SubscribeForNotificationAsync</see>
	///     prior to this call
	/// </exception>
	/// <exception cref="WorkflowInstanceAlreadyExistsException">
	///     If a workflow request in a non terminal state (e.g. Pending, Running, Done) with same ClientWorkflowId and Version
	///     already exists
	/// </exception>
	/// <exception cref="WorkflowAppLimitException">
	///     If a workflow for the client has already been created, and the client is not cleaned up
	/// </exception>
	/// <exception cref="WorkflowSchemaValidationException">If the JSON does not conform to the schema</exception>
	/// <exception cref="WorkflowConfigurationException">If there are workflow definition errors</exception>
	/// <exception cref="DuplicateTelemetryTypeException">If there are duplicate telemetry types</exception>
	/// <exception cref="DuplicateTelemetryInstanceException">If there are duplicate telemetry instances </exception>
	/// <exception cref="Torritix.TechHub.Exceptions.InvalidAlertActionException">
	///     If the alert definition does not conform to the internal
	///     rules
	/// </exception>
	/// <exception cref="Torritix.TechHub.Exceptions.IncludedEventTypesAreNotSupportedExceptions">
	///     if the Included events
	///     are used for existing telemetry types (not supported for the current functionality)
	/// </exception>
	/// <returns>Task of the created workflow ID</returns>
	public async Task<WorkflowId> StartWorkflowAsync(ClientAppId clientAppId, ClientInformation clientInformation,
		string workflowJson, CancellationToken cancellationToken)
	{
		// Both steps take the workflow lock separately, so another caller can act on the workflow
		// between create and start.
		WorkflowId workflowId =
			await CreateWorkflowAsync(clientAppId, clientInformation, workflowJson, cancellationToken)
				.ConfigureAwait(false);
		await StartWorkflowAsync(clientAppId, workflowId, cancellationToken).ConfigureAwait(false);
		return workflowId;
	}

	/// <summary>
	///     Starts a workflow that was already created.
	/// </summary>
	/// <param name="clientAppId">         AppId of the client </param>
	/// <param name="workflowId">          Workflow id returned from a prior create workflow instance </param>
	/// <param name="cancellationToken">   The cancellation token</param>
	/// <exception cref="WorkflowException">An error occurred while initializing the Workflow</exception>
	/// <exception cref="WorkflowConfigurationException">Something was wrong with the Workflow definition</exception>
	/// <exception cref="AggregateException">One or more exceptions occurred processing the workflow.</exception>
	public async Task StartWorkflowAsync(ClientAppId clientAppId, WorkflowId workflowId,
		CancellationToken cancellationToken)
	{
		using var _ = _debugEx.TraceEntryAndExit($"{nameof(WorkflowManager)}.{nameof(StartWorkflowAsync)}");

		using CancellationTokenSource cts = _tokenSource.LinkToken(cancellationToken);
		CancellationToken ct = cts.Token;
		ct.ThrowIfCancellationRequested();

		WaitForInitialization(ct);

		Workflow workflowConfiguration;

		using Disposable workflowLock =
			await _workflowLock.DisposableWaitAsync(TimeSpan.FromMinutes(5), ct).ConfigureAwait(false);

		// This read uses the caller's token rather than the linked one, so it is not cut short by
		// manager shutdown.
		WorkflowRecord workflow = await _dataManager.GetWorkflowAsync(workflowId, cancellationToken).ConfigureAwait(false)
			?? throw new WorkflowException($"Workflow {workflowId} does not exist");

		if (workflow.ClientAppId != clientAppId)
		{
			throw new WorkflowException($"Workflow {workflowId} does not belong to client {clientAppId}");
		}

		// A terminal workflow cannot be restarted, while a running one is skipped silently; a
		// start request is repeatable but cannot revive a finished workflow.
		if (IsWorkflowInTerminalState(workflow.Status))
		{
			throw new WorkflowException($"Workflow {workflowId} reached in terminal state");
		}

		if (workflow.Status is WorkflowRunningStatus)
		{
			_log?.Info($"Workflow {workflowId} is already running. Skipping... ");
			return;
		}

		workflowConfiguration = null;

		// subscribe client app to all workflow actions
		await SubAgentsRegisterAsync(new HashSet<ClientAppId> { clientAppId }, ct).ConfigureAwait(false);

		try
		{
			workflowConfiguration = _workflowLoader.Load(workflow.Json, DateTimeOffset.Now);
		}
		catch (Exception ex)
		{
			throw new WorkflowConfigurationException(
				"Unable to parse workflow configuration json. See inner exception for more details.", ex);
		}

		// Execution runs on its own cancellable task. The lock is released when this method
		// returns, not when the workflow finishes. TryAdd leaves an existing task entry for the
		// same id in place.
		if (_workflowIdToTask.ContainsKey(workflowId))
		{
			_log?.Info($"Workflow {workflowId} is already started. Skipping... ");
			return;
		}

		var workflowTask = new CancellableTask(token => StartWorkflowExecutionAsync(workflow, workflowConfiguration, token).ConfigureAwait(false));
		_workflowIdToTask.TryAdd(workflowId, workflowTask);
		workflowTask.Start();
	}

	/// <summary>
	///     Cancels a workflow that's already been started.
	/// </summary>
	/// <param name="clientAppId">         AppId of the client </param>
	/// <param name="workflowId">          Workflow id returned from a prior create workflow instance </param>
	/// <param name="cancellationToken">   The cancellation token</param>
	/// <exception cref="ClientAppException">
	///     If client app did not register using method <see cref="SubscribeForNotificationAsync">SubscribeForNotificationAsync</see>
	///     prior to this call
	/// </exception>
	/// <exception cref="WorkflowException">An error occurred cancelling the Workflow</exception>
	public async Task CancelWorkflowAsync(ClientAppId clientAppId, WorkflowId workflowId,
		CancellationToken cancellationToken)
	{
		using IDisposable _ = _debugEx.TraceEntryAndExit();

		using CancellationTokenSource cts = _tokenSource.LinkToken(cancellationToken);
		CancellationToken ct = cts.Token;
		ct.ThrowIfCancellationRequested();

		WaitForInitialization(ct);

		WorkflowRecord workflow = await RetrieveWorkflowAsync(clientAppId, workflowId, ct).ConfigureAwait(false);
		ArgumentNullException.ThrowIfNull(workflow, nameof(workflow));
		ArgumentNullException.ThrowIfNull(workflow.RowId);

		// Remove workflow definition from dictionary
		if (!_clientAppIdToDefinitionsDictionary.TryRemove(clientAppId, out var _))
		{
			throw new WorkflowException($"Client {clientAppId} does not have a workflow running!");
		}

		// Remove workflow task from dictionary
		if (_workflowIdToTask.TryRemove(workflowId, out CancellableTask workflowTask))
		{
			try
			{
				// Cancel the thread processing
				workflowTask.Cancel();
				// Waits for the task to stop before writing the canceled status, so a late status
				// write from the running workflow cannot overwrite it.
				await workflowTask.WaitForCompletionAsync().ConfigureAwait(false);

				// Update the workflow status and record in DB
				var status = new WorkflowCanceledStatus("Workflow has been canceled.");
				await _dataManager.SetWorkflowStatusAsync(workflowId, status, ct).ConfigureAwait(false);
				await _dataManager.CancelWorkflowAsync(workflow.RowId.Value, ct).ConfigureAwait(false);
				await UpdateWorkflowStatusAndNotifyClientAsync(clientAppId, workflowId, status, ct).ConfigureAwait(false);
			}
			finally
			{
				// The task is disposed even when a database update or notification fails.
				workflowTask.Dispose();
			}
		}
	}
}
