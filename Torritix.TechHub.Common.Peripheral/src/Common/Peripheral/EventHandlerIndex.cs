/*
 * Keeps event subscriptions keyed by item and event name, and dispatches events to them. Adding a
 * handler creates a new subscription id, records it in a set under the (item text, event name)
 * pair and stores the handler under that id. Removing reverses both steps and drops a pair once
 * its set is empty. Both maps change only under a lock on the handler map. InvokeEvent copies the
 * handlers for a pair under that lock and starts each on its own task, so handlers run
 * concurrently and may still be running after the call returns.
 */
using Torritix.TechHub.Sdk.Common.Identifiers;
using Torritix.TechHub.Sdk.Common.Utilities.Extensions;
using Torritix.TechHub.Sdk.Common.Utilities.Logging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Torritix.TechHub.Common.Peripheral;
public class EventHandlerIndex {

	public EventHandlerIndex(IDtpLog log) => _log = log;

	/// <summary>
	/// The work is done synchronously, and a failure is returned as a faulted task rather than
	/// thrown.
	/// </summary>
	public Task<CommodityEventSubscriptionId> AddEventAsync(ItemId item, string eventName, EventHandler<EventArgs> eventHandler) {

		_log.Info($"Subscribing event {item}:{eventName}");
		try {
			return Task.FromResult(AddHandler(item, eventName, eventHandler));
		}
		catch ( Exception e ) {
			return Task.FromException<CommodityEventSubscriptionId>(e);
		}
	}

	public Task RemoveEventAsync(CommodityEventSubscriptionId subscription) {

		_log.Info($"Removing subscription {subscription}");
		try {
			RemoveHandler(subscription);
			return Task.CompletedTask;
		}
		catch ( Exception e ) {
			return Task.FromException(e);
		}
	}

	public void InvokeEvent<TEventArgs>(ItemId item, String eventName, TEventArgs eventArgs)
		where TEventArgs : EventArgs {
		_log.Info($"Invoking event {item}:{eventName}");
		// An item and event with no subscriptions makes Lookup throw, which is caught here and
		// logged as an error.
		try {
			foreach ( var eventHandler in Lookup(item, eventName) )
				Task.Run(() => eventHandler.SafeInvokeAsync(this, eventArgs));
		}
		catch ( Exception e ) {
			_log.Error(e.Message);
		}
	}

	public void InvokeEvent<TEventArgs>(PeripheralItemId pItem, String eventName, TEventArgs eventArgs)
		where TEventArgs : EventArgs {
			InvokeEvent(pItem.ToItemId(), eventName, eventArgs);
	}

	private CommodityEventSubscriptionId AddHandler(ItemId item, string eventName, EventHandler<EventArgs> eventHandler) {
		// Items are keyed by their string form, so two ItemId objects with the same text share
		// subscriptions.
		var eInfo = new ValueTuple<string, string>(item!.ToString(), eventName);
		lock (_eventHandlers) {
			if (!_eventInfoToSubIdMap.TryGetValue(eInfo, out var idSet)) {
				idSet = new();
				_eventInfoToSubIdMap.Add(eInfo, idSet);
			}

			var id = CommodityEventSubscriptionId.New();
			_log.Info($"Generated subscription id: {id}");
			if (idSet.Add(id)) {
				_eventHandlers[id] = new EventSubscriptionInfo(item, eventName, eventHandler);
				return id;
			}
			else {
				throw new NotSupportedException($"Generated subscription id is duplicate: {id}");
			}
		}
	}

	private void RemoveHandler(CommodityEventSubscriptionId id) {
		lock (_eventHandlers) {
			if (_eventHandlers.TryGetValue(id, out var subscriptionInfo)) {
				var eInfo = new ValueTuple<string, string>(subscriptionInfo.Item.ToString(), subscriptionInfo.EventName);
				_log.Info($"Removing subscription under event info: {eInfo}");
				// The set is dropped only when this id was in it and the set is now empty.
				if (_eventInfoToSubIdMap[eInfo].Remove(id) && !_eventInfoToSubIdMap[eInfo].Any()) {
					_eventInfoToSubIdMap.Remove(eInfo);
				}

				_eventHandlers.Remove(id);
			}
			else {
				throw new ArgumentException($"Invalid Event Subscription identifier: {id}");
			}
		}
	}

	private IEnumerable<EventHandler<EventArgs>> Lookup(ItemId item, string eventName) {
		var eInfo = new ValueTuple<string, string>(item!.ToString(), eventName);
		lock (_eventHandlers) {
			if ( _eventInfoToSubIdMap.TryGetValue(eInfo, out var idSet) ) {
				// The list is built inside the lock, so invokers iterate a copy that later changes
				// don't affect.
				return idSet.Select(id => _eventHandlers[id].EventHandler).ToList();
			}
			else {
				throw new ArgumentException($"Invalid event: {item}:{eventName}");
			}
		}
	}

	private IDtpLog _log;

	private record EventSubscriptionInfo(ItemId Item, string EventName, EventHandler<EventArgs> EventHandler);

	private Dictionary<ValueTuple<String, String>, HashSet<CommodityEventSubscriptionId>> _eventInfoToSubIdMap = new();
	private readonly Dictionary<CommodityEventSubscriptionId, EventSubscriptionInfo> _eventHandlers = new Dictionary<CommodityEventSubscriptionId, EventSubscriptionInfo>();

}
