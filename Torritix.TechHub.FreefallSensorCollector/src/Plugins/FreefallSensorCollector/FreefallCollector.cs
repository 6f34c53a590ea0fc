/*
 * A collector plugin that buffers freefall sensor events and hands them to the host on collection.
 * OnStart creates the sensor in the background, and Activate subscribes OnReadingChanged. A
 * Starting status records the start time, buffers a reading, raises an info notification and arms
 * a timer that emits Ongoing readings. An Ended status stops the timer and buffers the final
 * reading. Collect drains the buffer, which is guarded by a semaphore, while the start timestamp
 * is shared with the timer under a lock. CollectConfiguration succeeds only once per info
 * notification.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Torritix.TechHub.Common;
using Torritix.TechHub.Common.Attributes;
using Torritix.TechHub.Common.PluginInterfaces.Instrumentation;
using Torritix.TechHub.Common.Utilities.BaseClasses;
using Torritix.TechHub.Datatypes;
using Torritix.TechHub.Devices;
using Torritix.TechHub.Sdk.Common;
using Torritix.TechHub.Sdk.Common.Identifiers;
using Torritix.TechHub.Sdk.Common.Utilities.Extensions;
using Torritix.TechHub.Sdk.Exceptions;
using Google.Protobuf.WellKnownTypes;
using Timestamp = Google.Protobuf.WellKnownTypes.Timestamp;
using Torritix.Client.Framework.Interfaces;
using Torritix.TechHub.Sdk.Metadata;

namespace Torritix.TechHub.Plugins.FreefallSensorCollector;

[DtpPlugin(Id, Name, Description)]
public class FreefallCollector : BaseCollectorPlugin
{
	const string Id = "{5c165106-d19a-4957-8cb4-4937f693719b}";
	const string Name = "Freefall Collector Plugin";

	private const string LogId = "FreefallCollect";

	const string Description = "Collect Freefall Sensor Reading and Configuration datatypes";

	/// <summary>
	/// Set by Activate and cleared by Deactivate, so events arriving after deactivation are
	/// dropped. It also lets OnStart complete an activation that happened before the sensor
	/// existed.
	/// </summary>
	private bool _activated;
	private FreefallSensor? _sensor;
	/// <summary>
	/// Holds default while no freefall is in progress. It is set on Starting, cleared on Ended and
	/// guarded by _freefallStartTimestampAccess.
	/// </summary>
	private DateTimeOffset _freefallStartTimestamp;
	private readonly Timer _ongoingReadingTimer;
	/// <summary>
	/// Gives the delay and period of the first Ongoing readings after a Starting status.
	/// </summary>
	private TimeSpan _initialOngoingReadingTimerInterval;
	private FreefallSensor Sensor
	{
		get => _sensor ?? throw new NullReferenceException("Freefall Sensor");
		set => _sensor = value;
	}

	private bool SensorIsValid => _sensor != null;
	private const int MaxRetryCount = 10;
	/// <summary>
	/// Because the field is static, every FreefallCollector instance shares it. It counts down on
	/// incomplete sensor configuration or an unknown status, and reaching 0 stops the collector.
	/// </summary>
	private static int RetryInvalidSensorCounter = MaxRetryCount;
	private readonly ItemId _itemId = new("FreefallSensorData");
	private readonly ItemId _infoItemId = new("FreefallSensorInfo");
	private readonly TimeSpan HundredMilliseconds = TimeSpan.FromMilliseconds(100);
	private readonly TimeSpan OneSecond = TimeSpan.FromSeconds(1);
	private readonly TimeSpan FiveSeconds = TimeSpan.FromSeconds(5);
	private readonly DatatypeId _datatypeId = new FreefallSensorReading().Metadata.DatatypeId;
	private readonly DatatypeId _infoDatatypeId = new FreefallSensorInfo().Metadata.DatatypeId;
	private readonly CancellationTokenSource _cts = new();
	/// <summary>
	/// A single-slot semaphore that serializes the event handler and timer, which append to
	/// _readings, with Collect, which swaps it out.
	/// </summary>
	private readonly SemaphoreSlim _readingsExclusiveAccess = new(1, 1);
	private List<FreefallSensorReading> _readings = [];
	private readonly TimeSpan _readingsAccessTimeOut = TimeSpan.FromSeconds(5);
	private object _freefallStartTimestampAccess = new();
	/// <summary>
	/// Set when Ongoing generation stops. The timer callback checks it first, so a callback already
	/// queued when the timer was disabled emits nothing.
	/// </summary>
	private readonly ManualResetEventSlim _stopOngoingReadingTimerInterval = new(false);
	private object _readInfoLock = new();
	/// <summary>
	/// While true, GetFreefallSensorInfo throws. RaiseInfoEvent clears it and GetFreefallSensorInfo
	/// sets it back, so each info notification permits one info collection.
	/// </summary>
	private bool _isOnDemandReadingInfo = true;

	public FreefallCollector(IAgent agent) : base(LogId)
	{
		// Both due time and period are infinite, so the timer stays idle until
		// ScheduleOngoingReadingGeneration arms it.
		_ongoingReadingTimer = new(OngoingReadingGenerator, null, Timeout.InfiniteTimeSpan, Timeout.InfiniteTimeSpan);
	}

	public override void OnStart()
	{
		// Sensor creation runs on the thread pool so OnStart returns at once. Stopping the plugin
		// cancels it through _cts.
		_ = Task.Run(async () =>
		{
			try
			{
				_sensor = await FreefallSensor.CreateAsync(_log, _cts.Token).ConfigureAwait(false);
				// If Activate ran before the sensor existed, it returned early, so it runs again
				// here to set the interval and attach the handler.
				if (_activated)
					Activate(_cts.Token);
			}
			catch (Exception e)
			{
				_log.Error($"Error during initialization of the {Name}: \"{e}\"").Debug(e);
			}
		}, _cts.Token);
	}

	public override void OnStop()
	{
		// Deactivate runs before cancellation and disposal so the handler is detached and the
		// timer stopped while the sensor still exists.
		Deactivate(_cts.Token);
		_cts.Cancel();

		_sensor?.Dispose();
		_sensor = null;
		_ongoingReadingTimer.Dispose();
	}

	[CollectionMethod]
	private List<CollectionDatatypeItem<FreefallSensorReading>> Collect(ItemId itemId, CancellationToken cancellationToken)
	{
		// The Sensor getter throws if initialization has not created the sensor yet.
		if (Sensor.IsExceptionCountExceeded)
		{
			_log.Error("Stopping Freefall collector due to an excessive number of exceptions occurring while reading sensor data.");
			OnStop();
			return new List<CollectionDatatypeItem<FreefallSensorReading>>();
		}

		var now = DateTimeOffset.UtcNow;
		// The linked token lets either a plugin stop or the caller's cancellation abort the wait
		// for the readings lock.
		using var linkedTokenSource = _cts.LinkToken(cancellationToken);
		var ct = linkedTokenSource.Token;
		if (itemId.IsSpecific && itemId != _itemId)
			throw new ArgumentException($"{itemId}", nameof(itemId));

		List<FreefallSensorReading>? tmp = null;
		// Swapping in a new list instead of copying it means readings added later land in the new
		// list, so each reading is returned once. Every item gets the same collection time, now.
		using (LockAccessToReadings(ct))
		{
			tmp = _readings;
			_readings = [];
		}

		return tmp
			.Select(o => new CollectionDatatypeItem<FreefallSensorReading>(o, _itemId, now))
			.ToList();
	}

	[CollectionMethod]
	private List<CollectionDatatypeItem<FreefallSensorInfo>> CollectConfiguration(ItemId itemId, CancellationToken cancellationToken)
	{
		// Unlike Collect, only the all-items id or this exact id is accepted.
		if (!itemId.IsAll && itemId != _infoItemId)
			throw new ArgumentException($"{itemId}", nameof(itemId));

		return
		[
			new CollectionDatatypeItem<FreefallSensorInfo>(GetFreefallSensorInfo(), _infoItemId, DateTimeOffset.UtcNow)
		];
	}

	private FreefallSensorInfo GetFreefallSensorInfo()
	{
		lock (_readInfoLock)
		{
			if (_isOnDemandReadingInfo)
			{
				throw new DtpException("FreefallSensorInfo does not support OnDemand collection!");
			}

			// Resetting the flag makes the next call throw until another info notification
			// arrives.
			_isOnDemandReadingInfo = true;
			if (!SensorIsValid)
			{
				return new FreefallSensorInfo
				{
					State = FreefallSensorState.Unavailable,
				};
			}
		}

		try
		{
			// Once the retry budget is exhausted, Unavailable is reported without touching the
			// sensor.
			if (RetryInvalidSensorCounter <= 0)
			{
				return new FreefallSensorInfo
				{
					State = FreefallSensorState.Unavailable,
				};
			}

			// The return value is discarded; only the sensor properties read below are used.
			Sensor.GetCurrentReading();
			var freefallSensorInfo = new FreefallSensorInfo
			{
				State = FreefallSensorState.Available,
				Manufacturer = Sensor.Manufacturer,
				Model = Sensor.Model,
				AccelerometerOutputDataRateInHertz = Sensor.AccelerometerOdr,
				ThresholdInMilligravity = Sensor.Threshold,
				ConfiguredDurationInMillisecond = Sensor.ConfiguredDuration,
			};
			// A complete configuration restores the budget to 10, and any missing value costs one
			// retry. For example, three consecutive incomplete results leave 7.
			if (Sensor.AccelerometerOdr != null && Sensor.Threshold != null && Sensor.ConfiguredDuration != null)
			{
				RetryInvalidSensorCounter = MaxRetryCount;
				return freefallSensorInfo;
			}

			--RetryInvalidSensorCounter;
			return new FreefallSensorInfo
			{
				State = FreefallSensorState.Unavailable,
			};
		}
		catch (Exception e)
		{
			_log.Error(e, "Creating a FreefallSensorInfo");
			// The counter is clamped so it never drops below 0.
			RetryInvalidSensorCounter = RetryInvalidSensorCounter > 0 ? RetryInvalidSensorCounter - 1 : 0;
			return new FreefallSensorInfo
			{
				State = FreefallSensorState.Unavailable,
			};
		}
		finally
		{
			// Runs on every exit from the try, including the early return. At 0 it logs "retry 0
			// times" and stops the collector.
			if (RetryInvalidSensorCounter < MaxRetryCount)
			{
				_log.Error(
					$"The Freefall sensor might not be supported, will retry {(RetryInvalidSensorCounter <= 0 ? 0 : RetryInvalidSensorCounter)} times. [threshold={Sensor.Threshold}, duration={Sensor.ConfiguredDuration}].");
				if (RetryInvalidSensorCounter <= 0)
				{
					_log.Error("Stopping the collector due to the Freefall sensor not being supported.");
					OnStop();
				}
			}
		}
	}

	[Activate(typeof(FreefallSensorReading))]
	private void Activate(CancellationToken cancellationToken)
	{
		// The flag is set before the sensor check so OnStart can finish a pending activation
		// later.
		_activated = true;
		// The 10 ms fallback is used only when activation happens before the sensor exists; the
		// handler is then attached once initialization creates the sensor.
		_initialOngoingReadingTimerInterval = SensorIsValid ? Sensor.MinimumReportInterval : TimeSpan.FromMilliseconds(10);
		if (!SensorIsValid)
			return;

		Sensor.ReportInterval = Sensor.MinimumReportInterval;
		// Removing the handler before adding it keeps a single subscription when Activate runs
		// from both OnStart and the host.
		Sensor.ReadingChanged -= OnReadingChanged;
		Sensor.ReadingChanged += OnReadingChanged;
	}

	[Deactivate(typeof(FreefallSensorReading))]
	private void Deactivate(CancellationToken cancellationToken)
	{
		_activated = false;
		StopOngoingReadingGeneration();
		if (!SensorIsValid)
			return;

		Sensor.ReadingChanged -= OnReadingChanged;
		Sensor.ReportInterval = TimeSpan.Zero;
	}

	private void OnReadingChanged(object? sender, FreefallReading reading)
	{
		if (!_activated)
			return;

		// The lock is shared with OngoingReadingGenerator, so changes to the start timestamp and
		// timer never interleave with an Ongoing reading.
		lock (_freefallStartTimestampAccess)
		{
			switch (reading.Status)
			{
				case Devices.FreefallSensorStatus.Starting:
					// Only the first Starting of a freefall raises the info notification. A
					// repeated Starting still resets the start time and restarts the timer.
					if (_freefallStartTimestamp == default)
						RaiseInfoEvent(_cts.Token);
					else
						_log.Warning("Two Starts follow each other!");
					_freefallStartTimestamp = reading.Timestamp;
					RaiseEvent(reading);
					ScheduleOngoingReadingGeneration(_initialOngoingReadingTimerInterval);
					break;
				case Devices.FreefallSensorStatus.Ended:
					// An Ended status without a preceding Starting buffers nothing.
					if (_freefallStartTimestamp == default)
					{
						_log.Info("Spurious sensor status");
						break;
					}

					// The timer is stopped and the start time cleared, so a pending timer callback
					// emits no Ongoing reading after Ended.
					StopOngoingReadingGeneration();
					RaiseEvent(reading);
					_freefallStartTimestamp = default;
					break;
				default:
					_log.Error($"Unknown {reading.Status} sensor status");
					// An unknown status draws on the same retry budget as incomplete sensor
					// configuration.
					--RetryInvalidSensorCounter;
					if (RetryInvalidSensorCounter <= 0)
					{
						_log.Error("Stopping the collector due to the Freefall sensor not being supported.");
						OnStop();
					}

					break;
			}
		}
	}

	private void RaiseEvent(FreefallReading reading)
	{
		FreefallSensorReading CreateFreefallSensorReading(FreefallReading o)
		{
			Datatypes.FreefallSensorStatus GetStatus(FreefallReading freefallReading)
			{
				// Statuses other than Ended and Starting map to Unknown.
				return freefallReading.Status switch
				{
					Devices.FreefallSensorStatus.Ended => Datatypes.FreefallSensorStatus.Ended,
					Devices.FreefallSensorStatus.Starting => Datatypes.FreefallSensorStatus.Starting,
					_ => Datatypes.FreefallSensorStatus.Unknown
				};
			}

			return new FreefallSensorReading
			{
				Timestamp = o.Timestamp.ToTimestamp(),
				Status = GetStatus(o),
				Duration = Duration.FromTimeSpan(o.Duration)
			};
		}

		// The notification carries the time of raising, while the reading keeps the sensor's own
		// timestamp.
		var now = DateTimeOffset.UtcNow;
		RaiseEvent(now, CreateFreefallSensorReading(reading), _cts.Token);
	}

	private void RaiseEvent(DateTimeOffset timestamp, FreefallSensorReading freefallSensorReading, CancellationToken ct)
	{
		// The reading is buffered before notifying, so a Collect triggered by the notification
		// finds it.
		using (LockAccessToReadings(ct))
			_readings.Add(freefallSensorReading);

		// The notification runs on the thread pool so the sensor handler and timer are not
		// blocked.
		_ = Task.Run(() => OnDatatypeValueChanged(new DatatypeValueChangedArg(timestamp, _datatypeId, _itemId)), ct);
	}

	private void RaiseInfoEvent(CancellationToken ct)
	{
		lock (_readInfoLock)
		{
			// Clearing the flag permits the info collection this notification triggers. The lock
			// orders it against GetFreefallSensorInfo.
			_isOnDemandReadingInfo = false;
			_ = Task.Run(
				() => OnDatatypeValueChanged(new DatatypeValueChangedArg(DateTimeOffset.UtcNow, _infoDatatypeId, _infoItemId)), ct);
		}
	}

	/// <summary>
	/// Waits on the single-slot semaphore with a 5-second timeout and the given token. Callers
	/// dispose the result in a using block to end their exclusive access.
	/// </summary>
	private Disposable LockAccessToReadings(CancellationToken ct) => _readingsExclusiveAccess.DisposableWait(_readingsAccessTimeOut, ct);

	private void ScheduleOngoingReadingGeneration(TimeSpan interval)
	{
		// The old schedule is cancelled before the stop event is reset, then the timer is armed
		// with equal due time and period.
		StopOngoingReadingGeneration();
		_stopOngoingReadingTimerInterval.Reset();
		_ongoingReadingTimer.Change(interval, interval);
	}

	private void StopOngoingReadingGeneration()
	{
		_stopOngoingReadingTimerInterval.Set();
		_ongoingReadingTimer.Change(Timeout.InfiniteTimeSpan, Timeout.InfiniteTimeSpan);
	}

	/// <summary>
	/// With a 50 ms minimum interval, Ongoing readings come every 50 ms for the first second, then
	/// every 100 ms up to 5 seconds, then stop until the next Starting.
	/// </summary>
	private void OngoingReadingGenerator(object? o)
	{
		// Wait(0) polls the stop event without blocking.
		if (_stopOngoingReadingTimerInterval.Wait(0))
			return;

		var timestamp = DateTime.UtcNow;
		if (!_activated)
			return;

		lock (_freefallStartTimestampAccess)
		{
			// Default means Ended has already cleared the freefall.
			if (_freefallStartTimestamp == default)
				return;

			var statusInProgress = new FreefallSensorReading
			{
				Timestamp = timestamp.ToTimestamp(),
				Status = Datatypes.FreefallSensorStatus.Ongoing,
				Duration = (timestamp - _freefallStartTimestamp).ToDuration()
			};
			RaiseEvent(timestamp, statusInProgress, _cts.Token);
			var elapsed = DateTimeOffset.UtcNow - _freefallStartTimestamp;
			if (elapsed > FiveSeconds)
				StopOngoingReadingGeneration();
			else if (elapsed > OneSecond)
				ScheduleOngoingReadingGeneration(HundredMilliseconds);
		}
	}
}
