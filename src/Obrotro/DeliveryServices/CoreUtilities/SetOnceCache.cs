using System;
using System.Collections.Generic;
using System.Threading;

namespace Obrotro.DeliveryServices.CoreUtilities
{
	/// <summary>
	/// Caches one value per key, each built at most once through Lazy. The write lock is never held
	/// while the value is being built.
	/// </summary>
	public class SetOnceCache<TKey, TValue>
		where TValue : class
	{
		private readonly Dictionary<TKey, Lazy<TValue>> cacheValues = new Dictionary<TKey, Lazy<TValue>>();
		private readonly ReaderWriterLockSlim cacheLock = new ReaderWriterLockSlim();
		private const int defaultTimeoutMillisec = 100;

		public TValue GetOrCreate(TKey key, Func<TValue> creator)
		{
			// A 100 ms lock wait by default.
			return GetOrCreate(key, creator, defaultTimeoutMillisec);
		}

		public TValue GetOrCreate(TKey key, Func<TValue> creator, int timeoutMillisec)
		{
			if (key == null)
			{
				throw new ArgumentNullException("key");
			}
			if (creator == null)
			{
				throw new ArgumentNullException("creator");
			}

			TValue result;
			if (!TryFetch(key, creator, timeoutMillisec, out result))
			{
				// if we run out of time for any reason, just create the object on the thread of this backup caller.
				result = creator();
			}

			return result;
		}

		public bool TryFetch(TKey key, Func<TValue> creator, int timeoutMilliseconds, out TValue value)
		{
			if (key == null)
			{
				throw new ArgumentNullException("key");
			}
			if (creator == null)
			{
				throw new ArgumentNullException("creator");
			}

			value = default(TValue);

			bool failedToAcquireLock;
			Lazy<TValue> valueHolder;

			// Step 1 - as a reader, if the value exists, return.
			if (TryReadValue(key, timeoutMilliseconds, out failedToAcquireLock, out valueHolder))
			{
				// May block on another thread's creator inside Lazy, outside the cache lock.
				value = valueHolder.Value;
				return true;
			}

			if (failedToAcquireLock)
			{
				return false;
			}
			
			if (TryWriteValue(key, creator, timeoutMilliseconds, out failedToAcquireLock, out valueHolder))
			{
				value = valueHolder.Value;
				return true;
			}
			
			return false;
		}

		private bool TryWriteValue(TKey key, Func<TValue> creator, int timeout, out bool failedToAcquireLock, out Lazy<TValue> value)
		{
			value = null;
			failedToAcquireLock = true;

			try
			{
				failedToAcquireLock = !cacheLock.TryEnterWriteLock(timeout);
				if (failedToAcquireLock)
				{
					return false;
				}

				// Step 2 - as a writer, check if we are still behind the read-lock (someone may have snuck in between locks)
				if (cacheValues.TryGetValue(key, out value))
				{
					return true;
				}

				// Step 3 - create the lazy holder for our new value and then release the lock.
				value = new Lazy<TValue>(creator);
				// Only the cheap holder is added under the lock. Creation happens later in Value,
				// so slow creators don't block other keys.
				cacheValues.Add(key, value);
			}
			finally
			{
				if (!failedToAcquireLock)
				{
					cacheLock.ExitWriteLock();
				}
			}
			
			 // Step 4 - back outside of the lock, we are free to create the object.
			return true;
		}

		private bool TryReadValue(TKey key, int timeout, out bool failedToAcquireLock, out Lazy<TValue> value)
		{
			value = null;
			failedToAcquireLock = true;
			try
			{
				failedToAcquireLock = !cacheLock.TryEnterReadLock(timeout);
				if (failedToAcquireLock)
				{
					return false;
				}

				return cacheValues.TryGetValue(key, out value);
			}
			finally
			{
				if (!failedToAcquireLock)
				{
					cacheLock.ExitReadLock();
				}
			}
		}
	}
}
