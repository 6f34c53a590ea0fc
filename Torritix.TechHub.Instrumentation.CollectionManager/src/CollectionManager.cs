using System.Collections.Concurrent;
using Torritix.Client.Framework.Common;
using Torritix.Client.Framework.Common.Annotations;
using Torritix.Client.Framework.Interfaces;
using Torritix.TechHub.Common;
using Torritix.TechHub.Common.Attributes;
using Torritix.TechHub.Common.PluginInterfaces;
using Torritix.TechHub.Common.PluginInterfaces.Instrumentation;
using Torritix.TechHub.Exceptions;
using Torritix.TechHub.Instrumentation.Interfaces;
using Torritix.TechHub.Sdk.Common.Identifiers;
using Torritix.TechHub.Sdk.Common.PluginInterfaces;
using Torritix.TechHub.Sdk.Common.PluginInterfaces.DataManager;
using Torritix.TechHub.Sdk.Common.Utilities.Logging;
using Torritix.TechHub.Sdk.Exceptions;
using Torritix.TechHub.Sdk.Metadata;

namespace Torritix.TechHub.Instrumentation.CollectionManager
{
	/// <summary>
	/// Collects datatypes for the client applications through the collector plugins that support them: on demand,
	/// answering from the last collection while it is younger than the asked age, and on a schedule per request. The
	/// collected items are stored through the data manager.
	/// </summary>
	[DtpPlugin("{a7036587-de7b-46a5-a946-647c1916408d}", "Collection Manager Plugin", "Collects datatypes through the collector plugins")]
	[DtpPublisher]
	[PluginRequires(Id = "{3C9306B7-CFBE-4936-8B45-B60C8ACA7EDC}", Version = "3.6.7.9056", AllowDynamicResolving = true)]
	[PublishedInterface(typeof(ICollectionManager))]
	public sealed partial class CollectionManager : IAgentPlugin, IFrameworkPlugin, ICollectionManager, IDisposable
	{
		private readonly IAgent _agent;
		private readonly IDtpLog _log;
		private readonly IDataManager _instrumentationDm;
		private readonly ISecureFileStorePlugin _secureFileStore;
		private readonly Action<DatatypeId, List<ValueTuple<long, ICollectionDatatypeItem>>> _updateDatatypeCache;
		private readonly KeyedReaderWriterLock<DatatypeId> _datatypeStatesAccess;
		private readonly TimeSpan _retentionDuration = TimeSpan.FromDays(30);
		private readonly ConcurrentDictionary<DatatypeId, List<ICollectionDatatypeItem>> _lastCollected = new();
		private readonly ConcurrentDictionary<CollectionRequestId, CollectionOperation> _operations = new();
		private readonly ConcurrentDictionary<DatatypeId, int> _datatypeStateRequests = new();
		private readonly ConcurrentDictionary<DatatypeId, EventHandler<DatatypeValueChangedArg>> _datatypeValueChangedHandlers = new();
		private readonly CancellationTokenSource _cts = new();

		public CollectionManager(IAgent agent)
		{
			_agent = agent ?? throw new ArgumentNullException(nameof(agent));
			_log = DtpLog.Create("CollectionManager");
			_instrumentationDm = PluginProxy.Create<IDataManager>(agent, _log);
			_secureFileStore = PluginProxy.Create<ISecureFileStorePlugin>(agent, _log);
			_datatypeStatesAccess = new KeyedReaderWriterLock<DatatypeId>(_log);
			_updateDatatypeCache = (datatypeId, rows) => _lastCollected[datatypeId] = rows.Select(row => row.Item2).ToList();
		}

		public Task<IEnumerable<ICollectionDatatypeItem>> CollectDatatypeUsingDefaultAgeAsync(ClientAppId clientAppId, DatatypeId datatypeId, ItemId itemId, CancellationToken ct)
		{
			return CollectDatatypeAsync(clientAppId, datatypeId, itemId, GetMetadata(this, datatypeId).DefaultCollectionInterval, ct);
		}

		public async Task<IEnumerable<ICollectionDatatypeItem>> CollectDatatypeAsync(ClientAppId clientAppId, DatatypeId datatypeId, ItemId itemId, TimeSpan maximumAge, CancellationToken ct)
		{
			// The last collection answers while its oldest item is younger than the asked age.
			if (_lastCollected.TryGetValue(datatypeId, out var last) && last.Count > 0
				&& DateTimeOffset.UtcNow - last.Min(item => item.Timestamp) <= maximumAge)
			{
				var stored = last.Where(item => itemId == null || itemId.IsAll || item.ItemId == itemId).ToList();
				if (stored.Count > 0)
				{
					return stored;
				}
			}

			var request = new CollectionRequest(this, new CollectionRequestData
			{
				ClientAppId = clientAppId,
				DatatypeId = datatypeId,
				ItemId = itemId ?? ItemId.All,
				Reason = CollectionReason.OnDemand,
			});
			using var cts = CancellationTokenSource.CreateLinkedTokenSource(ct, _cts.Token);
			return (await request.FulfillAsync(cts.Token).ConfigureAwait(false)).Select(row => row.Item2).ToList();
		}

		public Task<CollectionRequestId> RequestCollectionAsync(CollectionRequestData request, CancellationToken ct)
		{
			ArgumentNullException.ThrowIfNull(request);
			ct.ThrowIfCancellationRequested();
			var collectionRequest = new CollectionRequest(this, request);
			var operation = new CollectionOperation(collectionRequest, _log, _cts.Token);
			_operations[request.RequestId] = operation;
			collectionRequest.WatchExpiry(expired => CancelCollectionRequestAsync(expired.RequestId, CancellationToken.None));
			operation.Start();
			return Task.FromResult(request.RequestId);
		}

		public Task CancelCollectionRequestAsync(CollectionRequestId requestId, CancellationToken ct)
		{
			ct.ThrowIfCancellationRequested();
			if (_operations.TryRemove(requestId, out var operation))
			{
				operation.Dispose();
			}

			return Task.CompletedTask;
		}

		/// <summary>
		/// The change holds the datatype's state writer lock, so it waits for the fulfillments that hold its reader lock.
		/// While the datatype is on, each value that its collectors report is collected and stored.
		/// </summary>
		public async Task ChangeDatatypeStateAsync(DatatypeId datatypeId, bool active, CancellationToken ct)
		{
			using var writerAccess = await _datatypeStatesAccess.AcquireWriterAsync(datatypeId, ct);
			var requests = _datatypeStateRequests.GetValueOrDefault(datatypeId) + (active ? 1 : -1);
			if (requests == (active ? 1 : 0))
			{
				var onValueChanged = _datatypeValueChangedHandlers.GetOrAdd(datatypeId, id => (_, e) => CollectReportedValue(id, e));
				foreach (var collector in _agent.PluginManager.FindPluginsByType<ICollector>().Where(collector => collector.SupportedDatatypes?.Contains(datatypeId) == true))
				{
					if (active)
					{
						collector.DatatypeValueChanged += onValueChanged;
					}
					else
					{
						collector.DatatypeValueChanged -= onValueChanged;
					}

					await (active ? collector.ActivateAsync(datatypeId, ct) : collector.DeactivateAsync(datatypeId, ct)).ConfigureAwait(false);
				}
			}

			_datatypeStateRequests[datatypeId] = requests;
		}

		/// <summary>
		/// Hands the items collected and stored for a reported value of a datatype that is on to its subscribers.
		/// </summary>
		internal event Action<DatatypeValueChangedArg, IEnumerable<ICollectionDatatypeItem>> ReportedValueCollected;

		internal bool IsDatatypeOn(DatatypeId datatypeId) => _datatypeStateRequests.GetValueOrDefault(datatypeId) > 0;

		/// <summary>
		/// Collects and stores the datatype's values when a collector reports one, and hands them to its subscribers.
		/// </summary>
		private void CollectReportedValue(DatatypeId datatypeId, DatatypeValueChangedArg e)
		{
			if (e.DatatypeId != datatypeId)
			{
				return;
			}

			_ = Task.Run(async () =>
			{
				try
				{
					var items = await CollectDatatypeAsync(null, datatypeId, ItemId.All, TimeSpan.Zero, _cts.Token).ConfigureAwait(false);
					ReportedValueCollected?.Invoke(e, items);
				}
				catch (Exception ex)
				{
					_log.Error(ex, $"{nameof(CollectReportedValue)}: failed to collect {datatypeId}");
				}
			});
		}

		private static ICollectionDatatypeMetadata GetMetadata(CollectionManager collectionManager, DatatypeId datatypeId)
		{
			return DatatypeMetadataVault.Collection.GetMetadata(datatypeId)
				?? throw new DtpException($"{datatypeId} is not a known collection datatype");
		}

		private static ICollector GetCollector(CollectionManager collectionManager, ICollectionDatatypeMetadata metadata)
		{
			return collectionManager._agent.PluginManager.FindPluginsByType<ICollector>()
				.FirstOrDefault(collector => collector.SupportedDatatypes?.Contains(metadata.DatatypeId) == true)
				?? throw new UnavailablePluginDependencyException($"No collector supports {metadata.Name}");
		}

		private static void ValidateReason(ICollectionDatatypeMetadata metadata, CollectionReason reason)
		{
			// Event datatypes are collected when their collector reports a value, not on a schedule.
			if (reason == CollectionReason.Default && metadata.CollectionTrigger == CollectionTrigger.Event)
			{
				throw new ArgumentException($"{metadata.Name} is collected on events and can't be scheduled", nameof(reason));
			}
		}

		private static void ValidateTemporalParams(ICollectionDatatypeMetadata metadata, TimeSpan interval, TimeSpan duration, TimeSpan retentionDuration)
		{
			if (interval <= TimeSpan.Zero)
			{
				throw new ArgumentOutOfRangeException(nameof(interval), interval, $"The collection interval of {metadata.Name} must be positive");
			}

			if (duration != TimeSpan.MaxValue && duration != Timeout.InfiniteTimeSpan && (duration <= TimeSpan.Zero || duration > retentionDuration))
			{
				throw new ArgumentOutOfRangeException(nameof(duration), duration, $"The collection duration of {metadata.Name} must be positive and at most {retentionDuration}");
			}
		}

		public AgentPluginInfo GetAgentPluginInfo() => new()
		{
			PluginName = "Collection Manager Plugin",
			PluginGuid = new Guid("{a7036587-de7b-46a5-a946-647c1916408d}"),
			PluginVersion = "3.6.7.9056",
			PluginDescription = "Collects datatypes through the collector plugins",
			PluginApiVersion = "3.6.7.9056",
			PluginEnabled = true,
		};

		public void OnStartPlugin()
		{
		}

		public void OnStopPlugin() => Dispose();

		public void Dispose()
		{
			_cts.Cancel();
			foreach (var requestId in _operations.Keys)
			{
				CancelCollectionRequestAsync(requestId, CancellationToken.None);
			}

			_datatypeStatesAccess.Dispose();
		}

		public sealed partial class CollectionRequest
		{
			private List<ICollectionDatatypeItem> CollectAllSourcesAsync()
			{
				return Collector.CollectAsync(DatatypeId, ItemId, _cts.Token).GetAwaiter().GetResult()?.ToList() ?? [];
			}

			private static void SetCollectionProperties(List<ICollectionDatatypeItem> items, string pluginId, string pluginVersion, CollectionId collectionId)
			{
				foreach (var item in items)
				{
					item.PluginId = pluginId ?? item.PluginId;
					item.PluginVersion = pluginVersion ?? item.PluginVersion;
					item.CollectionId = collectionId;
				}
			}

			private static void SetCollectionProperties(List<ICollectionDatatypeItem> items, TimeSpan interval)
			{
				foreach (var item in items)
				{
					item.Interval = interval;
				}
			}
		}

		private sealed partial class CollectionOperation
		{
			private readonly IDtpLog _log;
			private readonly List<Task> _fulfillmentOperations;
			private CancellationTokenSource _tokenSource;
			private Task _requestFulfillment;
			private bool _disposed;

			public CollectionRequest Request { get; }

			public string Header { get; }
		}
	}
}
