using System;
using System.Collections.Concurrent;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Torritix.TechHub.Sdk.Common.Utilities.Logging;
using DotNext.Threading;
using Timeout = System.Threading.Timeout;

namespace Torritix.TechHub.Common;

/// <summary>
/// <para>
/// This class is used to store/retrieve locks based on a key.
/// Used for instances where a "Per Device" lock needs to be used instead of a global lock.
/// </para>
/// <para>
/// Example: There is a dictionary of client->collectCommand. If each client can have their
/// collect command change event at any time (while being multi-threaded), we need a way to atomically
/// get/update the collect command of each client without ever blocking another client in the process.
/// 
/// We can create a <see cref="KeyedReaderWriterLock{TKey}"/> where the <see cref="TKey"/> is the client id,
/// then we will have 1 <see cref="AsyncReaderWriterLock"/> per client (even for ones that we currently do not know about)
/// With this, the only thing that 2 clients would be competing for getting a lock is grabbing the lock in the dictionary
/// (accomplished through <see cref="AcquireWriterAsync"/>). All future updates/accesses to each client
/// will not make the other client lock unless they try to acquire the lock with the same key (ie client id is "one" will
/// not lock anything for client "two")
/// </para>
/// </summary>
/// <typeparam name="TKey">Key used to store/retrieve locks (ie a lock per key, identity (need lock per [media type || collect command].</typeparam>
public class KeyedReaderWriterLock<TKey> : IDisposable
{
	/// <summary>
	/// Logging instance.
	/// </summary>
	private IDtpLog _log;

	/// <summary>
	/// Result if this instance has already been disposed.
	/// </summary>
	private bool _disposedValue;

	/// <summary>
	/// Object containing all locks with the associated source/id.
	/// </summary>
	private ConcurrentDictionary<TKey, Lazy<AsyncReaderWriterLock>> _accessors = new();

	/// <summary>
	/// Initializes a new instance of the <see cref="KeyedReaderWriterLock{T}"/> class.
	/// </summary>
	/// <param name="source">List of initial keys to create when creating the instance.</param>
	/// <param name="log">Logging instance.</param>
	/// <remarks>
	/// Use this constructor when a user knows the key to use and wants to predefine the keys instead of waiting for the
	/// read/write lock is used.
	/// </remarks>
	public KeyedReaderWriterLock(TKey[] source, IDtpLog log)
		: this(log)
	{
		// A null or empty array leaves the map empty, and locks are then created on first use.
		if (source?.Any() == true)
		{
			// Predefined all the locks needed
			foreach (var tKey in source)
			{
				// With TryAdd, duplicate keys keep their first entry. Wrapping in Lazy defers
				// creating each lock until it is first used.
				_accessors.TryAdd(tKey, new Lazy<AsyncReaderWriterLock>(() => new AsyncReaderWriterLock()));
			}
		}
	}

	/// <summary>
	/// Initializes a new instance of the <see cref="KeyedReaderWriterLock{T}"/> class.
	/// </summary>
	/// <param name="log">Logging instance.</param>
	public KeyedReaderWriterLock(IDtpLog log)
	{
		this._log = log;
	}

	/// <summary>
	/// Retrieves (or creates) the specific <see cref="AsyncReaderWriterLock"/> based on the key.
	/// </summary>
	/// <param name="key">Key that is used to differentiate between different read/write locks.</param>
	/// <param name="ct">Cancellation token.</param>
	/// <returns>Disposable lock for use in a using statement.</returns>
	public async ValueTask<IReaderWriterDisposable> AcquireReaderAsync(TKey key, CancellationToken ct)
	{
		// With an infinite timeout, the wait ends only on entry or on cancellation.
		return await this.AcquireAsync(key, LockType.Read,
			rw => rw.TryEnterReadLockAsync(Timeout.InfiniteTimeSpan, ct),
			rw => rw.Release());
	}

	/// <summary>
	/// Retrieves (or creates) the specific <see cref="AsyncReaderWriterLock"/> based on the key.
	/// </summary>
	/// <remarks>
	/// This acquires an upgradable reader, it can be upgraded to a writer at any time with the <see cref="IReaderWriterDisposable.UpgradeAsync(CancellationToken)"/>
	/// method.
	/// </remarks>
	/// <param name="key">Key that is used to differentiate between different read/write locks.</param>
	/// <param name="ct">Cancellation token.</param>
	/// <returns>Disposable lock for use in a using statement.</returns>
	public async ValueTask<IReaderWriterDisposable> AcquireUpgradeableReaderAsync(TKey key, CancellationToken ct)
	{
		// This enters an ordinary read lock. It differs from a plain reader only by its LockType,
		// which is what UpgradeAsync checks.
		return await this.AcquireAsync(key, LockType.Upgradeable,
			rw => rw.TryEnterReadLockAsync(Timeout.InfiniteTimeSpan, ct),
			rw => rw.Release());
	}

	/// <summary>
	/// Retrieves (or creates) the specific <see cref="AsyncReaderWriterLock"/> based on the key.
	/// </summary>
	/// <param name="key">Key that is used to differentiate between different read/write locks.</param>
	/// <param name="ct">Cancellation token.</param>
	/// <returns>Disposable lock for use in a using statement.</returns>
	public async ValueTask<IReaderWriterDisposable> AcquireWriterAsync(TKey key, CancellationToken ct)
	{
		return await this.AcquireAsync(key, LockType.Write,
			rw => rw.TryEnterWriteLockAsync(Timeout.InfiniteTimeSpan, ct),
			rw => rw.Release());
	}

	/// <summary>
	/// Retrieves (or creates) the specific <see cref="AsyncReaderWriterLock"/> based on the key and either reader/writer/upgradeable reader.
	/// </summary>
	/// <param name="key">Key that is used to differentiate between different read/write locks.</param>
	/// <param name="lockType">Lock type.</param>
	/// <param name="enterPredicate">Method used to enter the read/write lock.</param>
	/// <param name="exit">Method used to exit the read/write lock.</param>
	/// <returns>Disposable lock for use in a using statement.</returns>
	private async ValueTask<IReaderWriterDisposable> AcquireAsync(TKey key, LockType lockType,
		Func<AsyncReaderWriterLock, ValueTask<bool>> enterPredicate,
		Action<AsyncReaderWriterLock> exit)
	{
		// Retrieve or create the lock for the given key.
		var rw = this._accessors.GetOrAdd(
			key,
			new Lazy<AsyncReaderWriterLock>(() => new AsyncReaderWriterLock()));

		// GetOrAdd may build a spare Lazy under a race, but only the stored one is returned. The
		// discarded Lazy never creates a lock, so all callers of a key share one lock.
		if (!await enterPredicate.Invoke(rw.Value))
		{
			throw new TimeoutException("Failed to acquire the lock in the specified amount of time");
		}

		// The release closure captures the same Lazy, so disposing the handle releases exactly the
		// lock that was entered. Entries are never removed per key, so the map grows with each
		// distinct key until Dispose.
		return new ReaderWriterDisposable(key, lockType, () => exit.Invoke(rw.Value), this, this._log);
	}

	/// <summary>
	/// This is an internal utility used to transforming a lock from read only to read/write atomically.
	/// </summary>
	/// <param name="key">Key of the lock to upgrade.</param>
	/// <param name="timeout">Timeout.</param>
	/// <param name="ct">Cancellation token.</param>
	/// <returns>Result of this operation.</returns>
	internal async Task<bool> UpgradeReaderAsync(TKey key, TimeSpan timeout, CancellationToken ct)
	{
		// Retrieve or create the lock for the given key.
		var rw = this._accessors.GetOrAdd(
			key,
			new Lazy<AsyncReaderWriterLock>(() => new AsyncReaderWriterLock()));

		try
		{
			// Any exception, including cancellation, becomes false. The handle then reports it as
			// InvalidOperationException.
			return await rw.Value.TryUpgradeToWriteLockAsync(timeout, ct);
		}
		catch (Exception)
		{
			return false;
		}
	}

	#region IDisposable

	/// <summary>
	/// Helper class to dispose of the read/write lock when done using a using statement.
	/// </summary>
	private class ReaderWriterDisposable(TKey key,
		LockType type,
		Action onDisposal,
		KeyedReaderWriterLock<TKey> l,
		IDtpLog log)
		: IReaderWriterDisposable
	{
		/// <summary>
		/// Logging instance.
		/// </summary>
		private IDtpLog _log = log;

		/// <summary>
		/// Action to invoke when the instance is disposed.
		/// </summary>
		private Action _onDisposal = onDisposal;

		/// <summary>
		/// Key used to identify lock in parent class.
		/// </summary>
		private TKey _key = key;

		/// <summary>
		/// Type of reader-writer lock acquired.
		/// </summary>
		private LockType _type = type;

		/// <summary>
		/// Parent class. Used to call upgrade when this instance is read only and an upgradeable reader lock.
		/// </summary>
		private KeyedReaderWriterLock<TKey> _parent = l;

		/// <summary>
		/// Result if this instance has already been disposed.
		/// </summary>
		private bool _disposedValue;

		public async ValueTask UpgradeAsync(CancellationToken ct)
		{
			await this.UpgradeAsync(Timeout.InfiniteTimeSpan, ct);
		}

		public async ValueTask UpgradeAsync(TimeSpan timeout, CancellationToken ct)
		{
			if (this._disposedValue)
			{
				throw new ObjectDisposedException("Cannot upgrade a released lock");
			}

			if (this._type != LockType.Upgradeable)
			{
				throw new InvalidOperationException($"Cannot upgrade a lock of type {this._type}");
			}

			// Because UpgradeReaderAsync swallows exceptions, a cancelled upgrade reaches the
			// caller as InvalidOperationException, not OperationCanceledException.
			if (!await this._parent.UpgradeReaderAsync(this._key, timeout, ct))
			{
				throw new InvalidOperationException("Failed to upgrade the lock");
			}
		}

		public bool IsUpgradeable()
		{
			if (this._disposedValue)
			{
				throw new ObjectDisposedException("The lock has already been released");
			}

			return this._type == LockType.Upgradeable;
		}

		/// <summary>
		/// Invokes the disposal action on this instance.
		/// </summary>
		/// <param name="disposing">Result if being called from a dispose method.</param>
		protected virtual void Dispose(bool disposing)
		{
			// A second Dispose does nothing, so the lock is released at most once through Dispose.
			if (!this._disposedValue)
			{
				if (disposing)
				{
					this.InvokeAction();
				}

				this._disposedValue = true;
			}
		}

		private void InvokeAction()
		{
			try
			{
				this._onDisposal.Invoke();
			}
			catch (Exception e)
			{
				// Errors are logged rather than rethrown, so neither Dispose nor the finalizer
				// ever throws.
				this._log.Error(e, "Failed to call on disposal");
			}
		}

		/// <inheritdoc />
		public void Dispose()
		{
			// Do not change this code. Put cleanup code in 'Dispose(bool disposing)' method
			this.Dispose(disposing: true);
			// Suppressing finalization stops the finalizer from releasing the lock a second time.
			GC.SuppressFinalize(this);
		}

		~ReaderWriterDisposable()
		{
			// This releases a handle that was never disposed. It runs on the finalizer thread, not
			// on the thread that acquired the lock.
			this.InvokeAction();
		}
	}

	/// <summary>
	/// Type of lock requested.
	/// </summary>
	private enum LockType
	{
		/// <summary>
		/// Reader lock.
		/// </summary>
		Read = 1,
		/// <summary>
		/// Upgradeable lock.
		/// </summary>
		Upgradeable = 2,

		/// <summary>
		/// Writer lock.
		/// </summary>
		Write = 3
	}

	/// <summary>
	/// Disposes all the locks held by this instance.
	/// </summary>
	/// <param name="disposing">Result if being called from a dispose method.</param>
	protected virtual void Dispose(bool disposing)
	{
		// Repeated Dispose calls are no-ops.
		if (this._disposedValue)
		{
			return;
		}

		// Locks are disposed only on explicit Dispose. On the finalizer path they may already have
		// been finalized.
		if (disposing)
		{
			foreach (var accessor in this._accessors.Values)
			{
				// Reading Value creates locks that were predefined but never used, just so they
				// can be disposed.
				accessor.Value.Dispose();
			}

			this._accessors.Clear();
			this._accessors = null;
		}

		this._disposedValue = true;
	}

	~KeyedReaderWriterLock()
	{
		// False is passed so the finalizer leaves the contained locks alone.
		this.Dispose(disposing: false);
	}

	/// <inheritdoc />
	public void Dispose()
	{
		// Do not change this code. Put cleanup code in 'Dispose(bool disposing)' method
		this.Dispose(disposing: true);
		GC.SuppressFinalize(this);
	}

	#endregion
}
