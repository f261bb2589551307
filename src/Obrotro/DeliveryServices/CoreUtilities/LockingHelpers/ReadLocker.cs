using System;
using System.Diagnostics;
using System.Threading;

namespace Obrotro.DeliveryServices.CoreUtilities.LockingHelpers
{
	/// <summary>
	/// Releases a read lock on Dispose, but only if EnterReadLock was called.
	/// </summary>
	public class ReadLocker : IDisposable
	{
		private readonly ReaderWriterLockSlim readerWriterLock;
		private bool needsUnlocking;

		public ReadLocker(ReaderWriterLockSlim readerWriterLock)
		{
			this.readerWriterLock = readerWriterLock;
		}

		public void EnterReadLock()
		{
			// Set before entering, so a failed enter still leads to a logged exit attempt on
			// Dispose.
			needsUnlocking = true;
			readerWriterLock.EnterReadLock();
		}

		public void Dispose()
		{
			if (needsUnlocking)
			{
				try
				{
					readerWriterLock.ExitReadLock();
				}

					// If we get get a SynchronizationLockException for can't exit lock since thread didn't remove enter request, ignore it.
				catch (SynchronizationLockException synchEx)
				{
					Trace.TraceWarning("Failed to exit read lock cleanly (ignoring): {0}", synchEx);
				}

				needsUnlocking = false;
			}
		}
	}
}
