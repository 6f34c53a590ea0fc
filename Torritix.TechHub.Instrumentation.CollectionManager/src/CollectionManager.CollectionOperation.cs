/*
 * Runs one request's repeated collection on a background task until a caller cancels it, a timer
 * fires after the request's duration, or it is disposed. The constructor links a token source to
 * the caller's token, and Start launches FulfillRequest, which sends Default-reason requests into
 * the interval loop. Each round runs the request's FulfillAsync on a task, tracks it in a list,
 * awaits it, and then waits out what remains of the interval. The timer, the loop's finally block,
 * Cancel and Dispose all act on that one token source.
 */
using Torritix.TechHub.Common;
using Torritix.TechHub.Common.PluginInterfaces.Instrumentation;
using Torritix.TechHub.Common.Utilities.Extensions;
using Torritix.TechHub.Instrumentation.Interfaces;
using Torritix.TechHub.Sdk.Common.Utilities.Helpers;
using Torritix.TechHub.Sdk.Common.Utilities.Logging;

namespace Torritix.TechHub.Instrumentation.CollectionManager
{
	public sealed partial class CollectionManager
	{
		private sealed partial class CollectionOperation : DebugExProperty, IDisposable
		{
			/// <summary>
			/// Reads the task assigned by Start, so Start must have run first.
			/// </summary>
			public bool IsCompleted => _requestFulfillment.IsCompleted;

			public CollectionOperation(CollectionRequest request, IDtpLog log, CancellationToken cancellationToken) : base(log)
			{
				// Throws ArgumentException for a null log, a null request or a default token
				// before any field is assigned.
				ValidateOperationParams(request, log, cancellationToken);
				Request = request;
				Header = $"Request {Request.RequestId}: ";
				_log = log;
				_fulfillmentOperations = new List<Task>();
				// The first token is default and never cancels, so only the caller's token can
				// cancel this source from outside, while Cancel here never cancels the caller's
				// token.
				_tokenSource = CancellationTokenSource.CreateLinkedTokenSource(new CancellationToken(), cancellationToken);
			}

			public void Start()
			{
				// The token only stops the task from starting if it is already canceled; once
				// running, the loop checks the token itself.
				_requestFulfillment = Task.Run(FulfillRequest, _tokenSource.Token);
			}

			/// <summary>
			/// Called from the timer callback, the loop's finally block and Dispose; any exception
			/// from Cancel is logged rather than thrown, so those callers carry on.
			/// </summary>
			public void Cancel(string header = "")
			{
				_log.Trace($"{Header} {header} entering {nameof(Cancel)} with {nameof(_tokenSource)} {(_tokenSource == null ? "" : "not ")}null");
				try
				{
					if (_tokenSource != null)
					{
						_tokenSource?.Cancel();
					}
				}
				catch (Exception e)
				{
					_log.Trace($"{Header} {header} error calling {nameof(CancellationTokenSource)}.{nameof(_tokenSource.Cancel)}(): {e.Message}")
						.Debug(e, $"{Header} {header}");
				}
			}

			private async Task FulfillRequest()
			{
				_log.Trace($"Fulfilling request {Request}");
				// For Default, loop errors are only logged; the other reasons throw, which faults
				// the task held by IsCompleted.
				switch (Request.Reason)
				{
					case CollectionReason.Default:
						try
						{
							await FulfillIntervalRequest().ConfigureAwait(false);
						}
						catch (Exception e)
						{
							_log.Error($"{Header}error fulfilling request: {e.Message}").Debug(e, $"{Header}.");
						}
						break;
					case CollectionReason.OnDemand:
						throw new NotImplementedException($"{Header}this should not be called, as event-based collection has no definition as of yet.");
					case CollectionReason.EventBased:
					default:
						throw new NotImplementedException($"{Header}there is no default or on-demand mechanism defined within {nameof(FulfillRequest)}. On-demand" +
																				$" collection should be triggered through the {nameof(ICollectionManager.CollectDatatypeAsync)} method.");
				}
			}

			private async Task FulfillIntervalRequest()
			{
				int count = 0, successfulCount = 0;
				bool timerCancellation = false;
				// TimeSpan.MaxValue is beyond what System.Threading.Timer accepts, so it becomes
				// the infinite timeout and the timer never fires.
				TimeSpan cancelDuration = Request.Duration != TimeSpan.MaxValue ? Request.Duration : Timeout.InfiniteTimeSpan;
				string header = string.Empty;

				try
				{
					var metadata = Request.DatatypeMetadata;
					string datatype = DatatypeMetadataVault.Collection.GetMetadata(metadata.DatatypeId)?.Name;
					string headerFormat = Header + "#{0}, ";
					using Timer timer = new((d) =>
					{
						// Set before Cancel so the cancellation catch can report the timer as the
						// cause.
						timerCancellation = true;
						Cancel("(timer's lambda) - ");
					}, null, cancelDuration, Timeout.InfiniteTimeSpan);
					// Also ends the loop once Dispose has set the source to null, because the null
					// comparison yields false.
					while (_tokenSource?.IsCancellationRequested == false)
					{
						List<ValueTuple<long, ICollectionDatatypeItem>> rowsAndItems = null;
						TimeSpan remainingInterval = Request.Interval;
						try
						{
							// count goes up for every attempt and successfulCount only when the
							// task returns, so the final trace might read "3 out of 5".
							header = string.Format(headerFormat, ++count);
							Trace("scheduling fulfillment Task");
							var task = Task.Run(async () =>
								{
									return await Request.FulfillAsync(_tokenSource.Token).ConfigureAwait(false);
								}
								, _tokenSource.Token);
							_fulfillmentOperations.Add(task);
							// Removes finished tasks so the list does not grow from round to round
							// and the finally block waits only on tasks still running.
							_fulfillmentOperations.RemoveAll(x => x.IsCompleted || x.IsCanceled || x.IsFaulted);

							Trace("waiting for fulfillment Task completion");
							_log.Trace(metadata.DatatypeId, $"Collecting data as scheduled for client {Request.ClientAppId} per request {Request.RequestId}.");
							rowsAndItems = await task.ConfigureAwait(false);
							++successfulCount;
							Trace("fulfillment Task completed");
						}
						catch (Exception e) when (e is not OperationCanceledException)
						{
							// Other failures end only this round, while cancellation skips this
							// handler and leaves the loop.
							_log.Warning($"{header}threw but execution is continuing: {e.Message}").Debug(e, $"{header}exception");
						}

						// With a 60 s interval and the earliest item stamped 10 s ago, the wait is
						// 50 s; at 70 s ago it is −10 s and the wait is skipped. Null or empty
						// results keep the full interval.
						if (rowsAndItems?.Count > 0)
						{
							/*
							 If the fulfillment task completes far in advance of the Interval time, then the wait time
							 becomes "Interval - [time since last request fulfillment]", otherwise, if the fulfillment
							 takes longer than the interval, then the wait time becomes zero, i.e. the loop start absolute
							 time becomes the anchor around which the Interval is measured.
							*/
							TimeSpan sinceLastRequestFulfillmentCompleted = DateTimeOffset.UtcNow -
																															rowsAndItems.Min(o => o.Item2.Timestamp);
							remainingInterval = Request.Interval - sinceLastRequestFulfillmentCompleted;
						}

						if (remainingInterval > TimeSpan.Zero)
						{
							Trace($"waiting {remainingInterval}");
							await Task.Delay(remainingInterval, _tokenSource.Token).ConfigureAwait(false);
							Trace($"done waiting {remainingInterval}");
						}
						else
						{
							Trace($"skipping wait as the computed interval is {remainingInterval}");
						}
					}
				}
				catch (OperationCanceledException)
				{
					Trace($"{(timerCancellation ? $"{nameof(Timer)} triggered {nameof(OperationCanceledException)} after {cancelDuration}" : $"received {nameof(OperationCanceledException)}")}." +
								$" {successfulCount} out of {count} collections were successful");
				}
				catch (Exception e)
				{
					_log.Warning($"{header}failed, ({successfulCount}/{count} successful collections): {e.Message}").Debug(e, $"{header}exception");
				}
				finally
				{
					// Cancels first so tasks still running see the token before they are awaited;
					// exceptions from them pass up to FulfillRequest's handler.
					Cancel("(finally block) - ");
					Trace($"waiting for {_fulfillmentOperations.Count} fulfillment operations to be done");
					await Task.WhenAll(_fulfillmentOperations).ConfigureAwait(false);
					Trace($"done waiting for {_fulfillmentOperations.Count} fulfillment operations to be done");
					_fulfillmentOperations.Clear();
				}

				// Uses the latest round's header, since the local function reads the variable when
				// it runs.
				void Trace(string message)
				{
					_log.Trace(header + message);
				}
			}

			/// <summary>
			/// A null log is checked first because the other failures are logged through it before
			/// being thrown; CancellationToken.None equals default, so it is rejected too.
			/// </summary>
			private void ValidateOperationParams(CollectionRequest request, IDtpLog log, CancellationToken cancellationToken)
			{
				string message;
				if (log == null)
				{
					message = $"{Header}the log object can't be null.";
					throw new ArgumentException(message, nameof(log));
				}
				else
				{
					if (request == null)
					{
						message = $"{Header}the request object was null.";
						log.Error(nameof(ValidateOperationParams) + ": " + message);
						throw new ArgumentException(message, nameof(request));
					}

					if (cancellationToken == default)
					{
						message = $"{Header}invalid default cancellation token.";
						log.Error(nameof(ValidateOperationParams) + ": " + message);
						throw new ArgumentException(message, nameof(cancellationToken));
					}
				}
			}

			#region Dispose Pattern
			~CollectionOperation()
			{
				Dispose(disposing: false);
			}

			public void Dispose()
			{
				Dispose(disposing: true);

				GC.SuppressFinalize(this);
			}

			/// <summary>
			/// Idempotent through _disposed; the finalizer path only sets the flag. The token
			/// source is disposed in a finally block even if Cancel throws, and then set to null,
			/// which later Cancel calls and the loop test both check.
			/// </summary>
			private void Dispose(bool disposing)
			{
				if (_disposed)
				{
					return;
				}

				_log.Trace($"{Header}in {nameof(Dispose)}({disposing})");

				if (disposing)
				{
					try
					{
						Cancel("(from Dispose)");
						_fulfillmentOperations?.Clear();
						_requestFulfillment = null;
					}
					finally
					{
						_log.Trace($"{Header}disposing CTS ({(_tokenSource == null ? "" : "not ")}null)");
						_tokenSource?.Dispose();

						_log.Trace($"{Header}setting CTS to null");
						_tokenSource = null;
					}
				}

				_disposed = true;
			}
			#endregion
		}
	}
}
