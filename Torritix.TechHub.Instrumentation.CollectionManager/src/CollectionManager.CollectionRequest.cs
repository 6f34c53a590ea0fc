/*
 * Binds a client's CollectionRequestData to the owning CollectionManager's data manager, cache
 * updater, log and lock. The constructor looks up the datatype metadata, checks the reason and,
 * for Default requests, the interval and duration against the manager's retention, and picks a
 * collector. FulfillAsync, called by CollectionOperation each round, collects items under a reader
 * lock, stamps them, saves them, pairs the returned row ids with the items and pushes the pairs to
 * the cache. WatchExpiry runs a callback once a finite positive Duration has passed.
 */
using Torritix.TechHub.Common;
using Torritix.TechHub.Common.PluginInterfaces;
using Torritix.TechHub.Common.PluginInterfaces.Instrumentation;
using Torritix.TechHub.Common.Utilities;
using Torritix.TechHub.Common.Utilities.Extensions;
using Torritix.TechHub.Datatypes;
using Torritix.TechHub.Exceptions;
using Torritix.TechHub.Metadata;
using Torritix.TechHub.Sdk.Metadata;
using Torritix.TechHub.Sdk.Common.Identifiers;
using Torritix.TechHub.Sdk.Common.PluginInterfaces.DataManager;
using Torritix.TechHub.Sdk.Common.Utilities;
using Torritix.TechHub.Sdk.Common.Utilities.Logging;
using Torritix.TechHub.Sdk.Exceptions;
using Newtonsoft.Json;

namespace Torritix.TechHub.Instrumentation.CollectionManager
{
	public sealed partial class CollectionManager
	{
		public sealed partial class CollectionRequest : ICollectionRequest
		{
			/// <summary>
			/// Members marked [JsonIgnore] are skipped when Newtonsoft.Json serializes the request.
			/// </summary>
			[JsonIgnore]
			private IDataManager DataManager => CollectionManager._instrumentationDm;
			[JsonIgnore]
			private readonly CollectionManager CollectionManager;
			[JsonIgnore]
			public readonly ICollector Collector;
			[JsonIgnore]
			private Action<DatatypeId, List<ValueTuple<long, ICollectionDatatypeItem>>> UpdateDatatypeCache => CollectionManager._updateDatatypeCache;
			[JsonIgnore]
			private readonly CollectionRequestData _requestData;
			[JsonIgnore]
			private IDtpLog Log => CollectionManager._log;
			[JsonIgnore]
			public readonly ICollectionDatatypeMetadata DatatypeMetadata;
			[JsonIgnore]
			private readonly TimeSpan MaximumSecureFilesystemItemRetention = TimeSpan.FromDays(30);

			[JsonIgnore]
			private ISecureFileStorePlugin SecureFileStorePlugin => CollectionManager._secureFileStore;

			private readonly CancellationTokenSource _cts = new CancellationTokenSource();

			private Task _expirationTask;
			private readonly TimeSpan MimimumCollectionInterval = TimeSpan.FromSeconds(1);
			private readonly TimeSpan MimimumCollectionDuration = TimeSpan.FromSeconds(1);

			public ClientAppId ClientAppId => _requestData.ClientAppId;
			public DatatypeId DatatypeId => _requestData.DatatypeId;
			public ItemId ItemId => _requestData.ItemId;
			public CollectionRequestId RequestId => _requestData.RequestId;

			public DateTimeOffset Received => _requestData.Received;

			public DateTimeOffset Expires => _requestData.Expires;

			public TimeSpan Interval => _requestData.Interval;

			public TimeSpan Duration => _requestData.Duration;

			public CollectionReason Reason => _requestData.Reason;

			/// <summary>
			/// When unset or when it returns null, FulfillAsync saves each item for this request's
			/// ClientAppId alone.
			/// </summary>
			public Func<DatatypeId, ItemId, IEnumerable<ClientAppId>> GetRequestingAppIds { get; set; }

			public CollectionRequest(CollectionManager collectionManager, CollectionRequestData collectionRequest)
			{
				CollectionManager = collectionManager;

				// Metadata comes first because both validation and collector lookup need it; only
				// Default requests carry an interval and duration to check.
				var metadata = GetMetadata(collectionManager, collectionRequest.DatatypeId);

				ValidateReason(metadata, collectionRequest.Reason);
				if (collectionRequest.Reason == CollectionReason.Default)
				{
					ValidateTemporalParams(metadata, collectionRequest.Interval, collectionRequest.Duration, collectionManager._retentionDuration);
				}

				Collector = GetCollector(collectionManager, metadata);

				_requestData = collectionRequest;
				DatatypeMetadata = metadata;
			}

			public async Task<List<ValueTuple<long, ICollectionDatatypeItem>>> FulfillAsync(CancellationToken ct)
			{
				Performance performance = new();
				try
				{
					// The reader lock on this datatype's state is held across collection and
					// saving, so state changes cannot interleave with a fulfillment.
					using var readerAccess = await CollectionManager._datatypeStatesAccess
						.AcquireReaderAsync(DatatypeId, ct);

					// Collect datatype items
					var items = performance.MeasureExecution(CollectAllSourcesAsync);
					// Returns an empty list without saving or touching the cache, so
					// CollectionOperation waits the full interval.
					if (!items.Any())
					{
						return new List<ValueTuple<long, ICollectionDatatypeItem>>();
					}

					// Every item in a round gets the same new CollectionId.
					SetCollectionProperties(items, DatatypeMetadata.PluginId, DatatypeMetadata.PluginVersion, CollectionId.New());
					SetCollectionProperties(items, Interval);

					// Trace response
					Log.Trace(
						_requestData.DatatypeId,
						$"{nameof(FulfillAsync)}: Received {Enum.GetName(typeof(CollectionReason), _requestData.Reason)} result: " + JsonConvert.SerializeObject(items, Formatting.Indented)
					);

					// Save to data store
					ClientAppId[] defaultAppIds = [ClientAppId];
					// Each item gets the app ids returned by GetRequestingAppIds, or just this
					// request's ClientAppId.
					var results = await DataManager.SaveCollectionDatatypeAsync(
						   _requestData.DatatypeId,
						   items.Select(item => new ItemAndAppIds<ICollectionDatatypeItem>(item, GetRequestingAppIds?.Invoke(item.DatatypeId, item.ItemId) ?? defaultAppIds, item.ItemId)),
						   _requestData.Reason,
						   ct
				  ).ConfigureAwait(false);
					// Pairs row ids with items by position; Zip stops at the shorter sequence.
					var lRet = results.Zip(items, (rowId, Item) => (rowId, Item)).ToList();
					UpdateDatatypeCache?.Invoke(_requestData.DatatypeId, lRet);
					Log.Trace(_requestData.DatatypeId, $"{nameof(FulfillAsync)}: Saved {Enum.GetName(typeof(CollectionReason), _requestData.Reason)} {DatatypeMetadata.Name} results to the DataManager.");
					return lRet;
				}
				catch (OperationCanceledException oce) when (oce.CancellationToken == ct)
				{
					Log.Warning(_requestData.DatatypeId, $"request {_requestData.RequestId} has been canceled");
					throw;
				}
				catch (Exception e) when (e is not OperationCanceledException)
				{
					string message = $"Failed to collect ({Enum.GetName(typeof(CollectionReason), _requestData.Reason)} trigger)";
					if (_requestData.RequestId != null)
					{
						message += $" request {_requestData.RequestId}";
					}

					Log.Error(_requestData.DatatypeId, message).Debug(_requestData.DatatypeId, e, message);
					throw;
				}
				finally
				{
					// Runs on every path, including the early empty return.
					Log.Trace(_requestData.DatatypeId, $"{nameof(Performance)}: Execution of collection: {performance.ExecutionTimeSpan.TotalMilliseconds} ms");
				}
			}

			public void WatchExpiry(Func<CollectionRequest, Task> onExpiry)
			{
				ArgumentNullException.ThrowIfNull(onExpiry, nameof(onExpiry));

				// Zero, negative, infinite and MaxValue durations set up no watcher, so such
				// requests never expire here.
				if (Duration > TimeSpan.Zero && Duration != Timeout.InfiniteTimeSpan && Duration != TimeSpan.MaxValue)
				{
					_expirationTask = WatchForeverInternal();
				}

				async Task WatchForeverInternal()
				{
					try
					{
						// Errors from onExpiry are logged at debug level; cancelling _cts ends the
						// watcher without calling onExpiry.
						await Task.Delay(Duration, _cts.Token).ConfigureAwait(false);
						await onExpiry(this).ConfigureAwait(false);
					}
					catch (Exception e) when (e is not OperationCanceledException)
					{
						Log.Debug(e, $"exception in {nameof(WatchExpiry)}");
					}
				}
			}
		}
	}
}
