/*
 * Holds a ReaderWriterLockSlim write lock for a using block. Entering marks the lock as held, and
 * Dispose releases it, logging and ignoring SynchronizationLockException.
 */
using System;
using System.Diagnostics;
using System.Threading;

namespace Obrotro.DeliveryServices.CoreUtilities.LockingHelpers
{
	public class WriteLocker : IDisposable
	{
		private readonly ReaderWriterLockSlim readerWriterLock;
		private bool needsUnlocking;

		public WriteLocker(ReaderWriterLockSlim readerWriterLock)
		{
			this.readerWriterLock = readerWriterLock;
		}

		public void EnterWriteLock()
		{
			needsUnlocking = true;
			readerWriterLock.EnterWriteLock();
		}

		public bool TryEnterWriteLock(TimeSpan timeout)
		{
			// Only a successful timed attempt marks the lock for release, so disposing after a
			// timeout does nothing.
			needsUnlocking = readerWriterLock.TryEnterWriteLock(timeout);
			return needsUnlocking;
		}

		public void Dispose()
		{
			if (needsUnlocking)
			{
				try
				{
					readerWriterLock.ExitWriteLock();
				}

					// If we get get a SynchronizationLockException for can't exit lock since thread didn't remove enter request, ignore it.
				catch (SynchronizationLockException synchEx)
				{
					Trace.TraceWarning("Failed to exit write lock cleanly (ignoring): {0}", synchEx);
				}

				// Clearing the flag makes later Dispose calls do nothing.
				needsUnlocking = false;
			}
		}
	}
}
