/*
 * Lets many threads read a shared Dictionary at once while each write runs alone. Every member
 * wraps one call on the inner dictionary in a ReadLocker or WriteLocker over the same
 * ReaderWriterLockSlim, inside a using block so the locker is disposed on return or exception.
 * Read members wait for their lock without a timeout. Enumeration, Keys and Values hand out
 * copies, so callers can keep iterating while other threads write.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Obrotro.DeliveryServices.CoreUtilities.LockingHelpers;

namespace Obrotro.DeliveryServices.CoreUtilities
{
	/// <summary>
	/// Dictionary wrapper guarded by a reader-writer lock. Writes time out after five seconds with
	/// TimeoutException.
	/// </summary>
	public class MultiReadWriteDictionary<TKey, TValue> : IDictionary<TKey, TValue>
	{
		/// <summary>
		/// Touched only while the lock is held, since Dictionary itself is not safe for concurrent
		/// writes.
		/// </summary>
		private readonly Dictionary<TKey, TValue> dictionary;

		/// <summary>
		/// One lock per instance guards every member, so a write blocks all reads and writes of
		/// this dictionary only.
		/// </summary>
		private readonly ReaderWriterLockSlim readerWriterLock;
		private static readonly TimeSpan writeLockTimeout = TimeSpan.FromSeconds(5); // If we can't grab write lock, throw an exception.

		public MultiReadWriteDictionary()
		{
			dictionary = new Dictionary<TKey, TValue>();
			readerWriterLock = new ReaderWriterLockSlim();
		}

		public IEnumerator<KeyValuePair<TKey, TValue>> GetEnumerator()
		{
			using (var readLocker = new ReadLocker(readerWriterLock))
			{
				readLocker.EnterReadLock();
				// The caller walks a copy taken under the lock, so a writer meanwhile changes
				// nothing that it reads.
				return dictionary.ToList().GetEnumerator();
			}
		}

		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
		{
			using (var readLocker = new ReadLocker(readerWriterLock))
			{
				readLocker.EnterReadLock();
				return dictionary.ToList().GetEnumerator();
			}
		}

		public void Add(KeyValuePair<TKey, TValue> item)
		{
			using (var writeLocker = new WriteLocker(readerWriterLock))
			{
				// A false result means the lock was never taken, so throwing here leaves the
				// dictionary unchanged.
				if (!writeLocker.TryEnterWriteLock(writeLockTimeout))
				{
					throw new TimeoutException();
				}
				// Dictionary.Add throws ArgumentException on a duplicate key, and that exception
				// leaves through the using block.
				dictionary.Add(item.Key, item.Value);
			}
		}

		public void Clear()
		{
			using (var writeLocker = new WriteLocker(readerWriterLock))
			{
				if (!writeLocker.TryEnterWriteLock(writeLockTimeout))
				{
					throw new TimeoutException();
				}
				dictionary.Clear();
			}
		}

		public bool Contains(KeyValuePair<TKey, TValue> item)
		{
			using (var locker = new ReadLocker(readerWriterLock))
			{
				locker.EnterReadLock();
				// Matches only when the key is present and its value compares equal under the
				// default equality comparer.
				return dictionary.Contains(item);
			}
		}

		public void CopyTo(KeyValuePair<TKey, TValue>[] array, int arrayIndex)
		{
			using (var locker = new ReadLocker(readerWriterLock))
			{
				// Throws when the array has too little room after arrayIndex, e.g. three entries
				// at index 8 of a length-10 array.
				locker.EnterReadLock();
				((ICollection<KeyValuePair<TKey, TValue>>)dictionary).CopyTo(array, arrayIndex);
			}
		}

		public bool Remove(KeyValuePair<TKey, TValue> item)
		{
			using (var writeLocker = new WriteLocker(readerWriterLock))
			{
				if (!writeLocker.TryEnterWriteLock(writeLockTimeout))
				{
					throw new TimeoutException();
				}
				// Removes the pair only when the key holds that value.
				return ((ICollection<KeyValuePair<TKey, TValue>>)dictionary).Remove(item);
			}
		}

		public int Count
		{
			get
			{
				using (var readLocker = new ReadLocker(readerWriterLock))
				{
					readLocker.EnterReadLock();
					// The count can change as soon as the lock is released, so checking Count and
					// then calling Add is not atomic.
					return dictionary.Count;
				}
			}
		}

		public bool IsReadOnly
		{
			get { return false; }
		}

		public bool ContainsKey(TKey key)
		{
			using (var locker = new ReadLocker(readerWriterLock))
			{
				locker.EnterReadLock();
				return dictionary.ContainsKey(key);
			}
		}

		public void Add(TKey key, TValue value)
		{
			using (var writeLocker = new WriteLocker(readerWriterLock))
			{
				if (!writeLocker.TryEnterWriteLock(writeLockTimeout))
				{
					throw new TimeoutException();
				}
				dictionary.Add(key, value);
			}
		}

		public bool Remove(TKey key)
		{
			using (var writeLocker = new WriteLocker(readerWriterLock))
			{
				if (!writeLocker.TryEnterWriteLock(writeLockTimeout))
				{
					throw new TimeoutException();
				}
				// Returns false for a missing key rather than throwing.
				return dictionary.Remove(key);
			}
		}

		public bool TryGetValue(TKey key, out TValue value)
		{
			using (var locker = new ReadLocker(readerWriterLock))
			{
				locker.EnterReadLock();
				return dictionary.TryGetValue(key, out value);
			}
		}

		public TValue this[TKey key]
		{
			get
			{
				using (var locker = new ReadLocker(readerWriterLock))
				{
					locker.EnterReadLock();
					// A missing key throws KeyNotFoundException; TryGetValue reads without that
					// risk.
					return dictionary[key];
				}
			}
			set
			{
				using (var writeLocker = new WriteLocker(readerWriterLock))
				{
					if (!writeLocker.TryEnterWriteLock(writeLockTimeout))
					{
						throw new TimeoutException();
					}
					// Adds the key or overwrites its value, unlike Add, which throws on a
					// duplicate.
					dictionary[key] = value;
				}
			}
		}

		public ICollection<TKey> Keys
		{
			get
			{
				using (var locker = new ReadLocker(readerWriterLock))
				{
					locker.EnterReadLock();
					// Returns a copy of the keys, as they are read later, outside the lock.
					return dictionary.Keys.ToList();
				}
			}
		}

		public ICollection<TValue> Values
		{
			get
			{
				using (var locker = new ReadLocker(readerWriterLock))
				{
					locker.EnterReadLock();
					// Returns a copy of the values, as they are read later, outside the lock.
					return dictionary.Values.ToList();
				}
			}
		}
	}
}
